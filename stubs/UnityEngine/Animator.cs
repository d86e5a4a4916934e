// Stand-in for the Unity engine: Animator (stored parameters and the host's animation-event table), Animation, AnimationClip, Motion, WrapMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion { }

    public class Animator : Behaviour
    {
        // An entry of Host.AddAnimationEvent; copied with the Animator by Instantiate.
        [Serializable]
        internal class AnimationEvent
        {
            public string trigger, method;
            public float time;
            public object argument;
            // Set instead of a method: the clip turns this object on (a curve on its active state).
            public GameObject activate;
        }

        internal List<AnimationEvent> events = new List<AnimationEvent>();
        [NonSerialized] readonly List<KeyValuePair<AnimationEvent, float>> pending = new List<KeyValuePair<AnimationEvent, float>>();
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { parameters[name] = true; Fire(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; if (value) Fire(name); }
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;

        // Back to the default state: pending animation events are dropped (parameters keep their values),
        // and the default state's own events (trigger "") start again, as they do when the Animator is enabled.
        public void Rebind() { pending.Clear(); Fire(""); }
        void OnEnable() => Fire("");

        void Fire(string trigger)
        {
            foreach (AnimationEvent e in events)
                if (e.trigger == trigger) pending.Add(new KeyValuePair<AnimationEvent, float>(e, e.time));
        }

        // Advances the pending events by the frame's scaled time (times speed) and calls those that are due.
        internal void Advance(float dt)
        {
            if (pending.Count == 0 || destroyed || !enabled || !gameObject.inScene || !gameObject.activeInHierarchy) return;
            var due = new List<AnimationEvent>();
            for (int i = 0; i < pending.Count; i++)
            {
                float left = pending[i].Value - dt * speed;
                if (left <= 0f) due.Add(pending[i].Key);
                pending[i] = new KeyValuePair<AnimationEvent, float>(pending[i].Key, left);
            }
            pending.RemoveAll(p => p.Value <= 0f);
            foreach (AnimationEvent e in due)
            {
                if (destroyed || !gameObject.activeInHierarchy) return;
                if (e.activate != null) { e.activate.SetActive(true); continue; }
                object[] args = e.argument == null ? Array.Empty<object>() : new[] { e.argument };
                if (!Runtime.Send(gameObject, e.method, args))
                    Debug.LogError("AnimationEvent '" + e.method + "' has no receiver! Are you missing a component?");
            }
        }
    }

    public sealed class Animation : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationClip GetClip(string name)
        {
            if (!clips.TryGetValue(name, out AnimationClip c)) clips[name] = c = new AnimationClip { name = name };
            return c;
        }
        public bool Play() => clip != null;
        public bool Play(string animation) => true;
        public void Stop() { }
    }
}
