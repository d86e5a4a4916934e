// Working replacement for the InControl input library: a set of a player's actions (the game's PlayerActions
// derives from it). Whenever the game reads an action, it reads the engine's Input: which kind of binding was
// used last, and, while an action listens for a new binding, which key was pressed.
// Save/Load write and read the bindings as text: one line per action, "Name=Key:W;Mouse:LeftButton;Device:Action1".
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new();
        BindingSourceType lastInputType = BindingSourceType.None;
        BindingSource replacing;
        readonly HashSet<Key> heldWhenListeningStarted = new();

        protected PlayerActionSet()
        {
            Actions = actions.AsReadOnly();
        }

        /// <summary>The actions in the order they were created.</summary>
        public ReadOnlyCollection<PlayerAction> Actions { get; }

        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();

        /// <summary>No gamepad is attached here: an empty device.</summary>
        public InputDevice ActiveDevice => InputDevice.Null;

        /// <summary>The kind of binding that was held most recently (None before any input).</summary>
        public BindingSourceType LastInputType
        {
            get
            {
                Update();
                return lastInputType;
            }
        }

        internal PlayerAction ListeningAction { get; private set; }

        public bool IsDestroyed { get; private set; }

        protected PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction(name, this);
            actions.Add(action);
            return action;
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY) =>
            new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);

        /// <summary>Every action's bindings back to its defaults.</summary>
        public void Reset()
        {
            foreach (var action in actions) action.ResetBindings();
        }

        public string Save()
        {
            var text = new StringBuilder();
            foreach (var action in actions)
                text.Append(action.Name).Append('=').Append(string.Join(";", action.Bindings.Select(b => b.Save()))).Append('\n');
            return text.ToString();
        }

        /// <summary>Takes the bindings of the actions named in the text (as Save wrote it); other actions keep theirs.</summary>
        public void Load(string data)
        {
            if (string.IsNullOrEmpty(data)) return;
            foreach (string line in data.Split('\n'))
            {
                int equals = line.IndexOf('=');
                if (equals < 0) continue;
                var action = actions.FirstOrDefault(a => a.Name == line.Substring(0, equals));
                if (action == null) continue;
                action.LoadBindings(line.Substring(equals + 1).Split(';', StringSplitOptions.RemoveEmptyEntries)
                    .Select(BindingSource.Load).Where(b => b is not null));
            }
        }

        public void Destroy()
        {
            StopListening();
            IsDestroyed = true;
        }

        internal void StartListening(PlayerAction action, BindingSource binding)
        {
            ListeningAction = action;
            replacing = binding;
            heldWhenListeningStarted.Clear();
            foreach (var key in KeyBindingSource.ReadableKeys)
                if (Input.GetKey(key.Value)) heldWhenListeningStarted.Add(key.Key);
        }

        internal void StopListening()
        {
            ListeningAction = null;
            replacing = null;
        }

        /// <summary>Reads the current frame's input: which kind of binding is held, and, while an action listens,
        /// whether a new key was pressed. It only looks at the input of this frame, so reading it several times in
        /// a frame gives the same result.</summary>
        internal void Update()
        {
            foreach (var action in actions)
                foreach (var binding in action.Bindings)
                    if (binding.IsHeld) lastInputType = binding.BindingSourceType;

            // The first key pressed after listening started is the new binding; keys already held then (e.g.
            // the one that chose the slot) count only once released and pressed again.
            if (ListeningAction != null)
                foreach (var key in KeyBindingSource.ReadableKeys)
                {
                    if (!Input.GetKey(key.Value))
                        heldWhenListeningStarted.Remove(key.Key);
                    else if (!heldWhenListeningStarted.Contains(key.Key))
                    {
                        BindingFound(new KeyBindingSource(key.Key));
                        break;
                    }
                }
        }

        void BindingFound(BindingSource binding)
        {
            var action = ListeningAction;
            if (ListenOptions.OnBindingFound != null && !ListenOptions.OnBindingFound(action, binding))
                return;

            if (action.HasBinding(binding))
            {
                bool same = binding == replacing;
                StopListening();
                if (!same) ListenOptions.OnBindingRejected?.Invoke(action, binding, BindingSourceRejectionType.DuplicateBindingOnAction);
                return;
            }

            if (ListenOptions.UnsetDuplicateBindingsOnSet)
                foreach (var other in actions)
                    if (other != action) other.RemoveBinding(binding);

            action.SetBinding(binding, replacing, ListenOptions.MaxAllowedBindings);
            StopListening();
            ListenOptions.OnBindingAdded?.Invoke(action, binding);
        }
    }
}
