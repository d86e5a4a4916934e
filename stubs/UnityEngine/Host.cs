// Stand-in for the Unity engine: Host, the hooks through which the host program (or a test) plays the part of Unity's player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        // Scenes: SceneManager.LoadScene(name) destroys the scene's objects (not DontDestroyOnLoad ones) and calls the
        // builder registered for that name (or the one SceneResolver returns). While a builder runs Awake/OnEnable/Start
        // are deferred; afterwards Awake+OnEnable run for all active objects, then OnLevelWasLoaded(int) is sent.
        public static void RegisterScene(string name, Action build)
        {
            if (!Runtime.sceneIndex.ContainsKey(name)) Runtime.sceneIndex[name] = Runtime.sceneIndex.Count;
            Runtime.scenes[name] = build;
        }
        public static Func<string, Action> SceneResolver;
        public static string ActiveScene => Runtime.activeScene;

        // Assets: a prefab is a GameObject outside any scene: no messages, not found by Find*, survives scene loads.
        public static GameObject NewPrefab(string name) => new GameObject(name) { isPrefab = true };
        public static void RegisterResource(string path, Object asset) => Runtime.resources[path] = asset;

        // Frame loop on simulated time.
        public static float FrameTime = 1f / 60f;
        public static void Frame() => Runtime.Frame();
        public static void Frames(int n) { for (int i = 0; i < n; i++) Runtime.Frame(); }
        public static void Wait(float seconds)
        {
            double until = Time.s_UnscaledTime + seconds - 1e-6;
            while (Time.s_UnscaledTime < until) Runtime.Frame();
        }

        // Input fed by the host or the tests.
        public static void SetKey(KeyCode key, bool held) { if (held) Input.held.Add(key); else Input.held.Remove(key); }
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetMouse(Vector3 position) => Input.s_MousePosition = position;
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);

        // Animation events: when `animator` gets SetTrigger(trigger) (or SetBool(trigger, true)), after `time` seconds of
        // animation (scaled time times Animator.speed) `method` is called by name on the animator's GameObject.
        // The trigger "" stands for the default state, entered when the Animator is enabled (and on Rebind).
        public static void AddAnimationEvent(Animator animator, string trigger, float time, string method, object argument = null) =>
            animator.events.Add(new Animator.AnimationEvent { trigger = trigger, time = time, method = method, argument = argument });
        // Likewise a clip that turns `target` on.
        public static void AddAnimationActivation(Animator animator, string trigger, float time, GameObject target) =>
            animator.events.Add(new Animator.AnimationEvent { trigger = trigger, time = time, activate = target });

        // Quit / reset.
        public static bool QuitRequested { get; internal set; }
        public static void Reset() => Runtime.Reset();
    }
}
