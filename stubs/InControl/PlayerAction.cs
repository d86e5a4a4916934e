// Working replacement for the InControl input library: one action of a player (e.g. "Attack_Spd") and its
// bindings. Its state is read from the engine's Input in the current frame: IsPressed while a binding is
// held, WasPressed in the frame it starts being held, WasReleased in the frame it stops.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace InControl
{
    public class PlayerAction
    {
        readonly List<BindingSource> defaultBindings = new();
        readonly List<BindingSource> bindings = new();

        public string Name { get; }

        public PlayerActionSet Owner { get; }

        public ReadOnlyCollection<BindingSource> Bindings { get; }

        internal PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            Bindings = bindings.AsReadOnly();
        }

        public void AddDefaultBinding(Key key) => AddDefaultBinding(new KeyBindingSource(key));

        public void AddDefaultBinding(Mouse button) => AddDefaultBinding(new MouseBindingSource(button));

        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));

        void AddDefaultBinding(BindingSource binding)
        {
            if (defaultBindings.Contains(binding)) return;
            defaultBindings.Add(binding);
            if (!bindings.Contains(binding)) bindings.Add(binding);
        }

        public bool IsPressed
        {
            get
            {
                Owner.Update();
                return bindings.Any(b => b.IsHeld);
            }
        }

        bool WasHeld => bindings.Any(b => b.WasHeld);

        public bool WasPressed => IsPressed && !WasHeld;

        public bool WasReleased => !IsPressed && WasHeld;

        /// <summary>1 while pressed, else 0.</summary>
        public float Value => IsPressed ? 1f : 0f;

        /// <summary>The next key pressed is added as a binding.</summary>
        public void ListenForBinding() => Owner.StartListening(this, null);

        /// <summary>The next key pressed takes the place of that binding.</summary>
        public void ListenForBindingReplacing(BindingSource binding) => Owner.StartListening(this, binding);

        public void StopListeningForBinding()
        {
            if (Owner.ListeningAction == this) Owner.StopListening();
        }

        public bool IsListeningForBinding
        {
            get
            {
                Owner.Update();
                return Owner.ListeningAction == this;
            }
        }

        internal bool HasBinding(BindingSource binding) => bindings.Contains(binding);

        internal void RemoveBinding(BindingSource binding) => bindings.RemoveAll(b => b == binding);

        /// <summary>Puts the binding in the place of `replacing` (when the action has it), else adds it.</summary>
        internal void SetBinding(BindingSource binding, BindingSource replacing, uint maxAllowed)
        {
            int index = replacing is null ? -1 : bindings.IndexOf(replacing);
            if (index >= 0)
            {
                bindings[index] = binding;
                return;
            }
            if (maxAllowed > 0 && bindings.Count >= maxAllowed) bindings.RemoveAt(0);
            bindings.Add(binding);
        }

        internal void ResetBindings()
        {
            bindings.Clear();
            bindings.AddRange(defaultBindings);
        }

        internal void LoadBindings(IEnumerable<BindingSource> loaded)
        {
            bindings.Clear();
            foreach (var binding in loaded)
                if (!bindings.Contains(binding)) bindings.Add(binding);
        }
    }
}
