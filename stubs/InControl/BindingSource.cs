// Working replacement for the InControl input library: bindings of an action to a key (combination), a mouse
// button or a gamepad control, read from the engine's Input each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace InControl
{
    public abstract class BindingSource : IEquatable<BindingSource>
    {
        /// <summary>The text shown for the binding (e.g. "Left Shift").</summary>
        public abstract string Name { get; }

        /// <summary>The device it reads (Keyboard, Mouse, Controller).</summary>
        public abstract string DeviceName { get; }

        public abstract BindingSourceType BindingSourceType { get; }

        /// <summary>Held in this frame.</summary>
        internal abstract bool IsHeld { get; }

        /// <summary>Held in the frame before.</summary>
        internal abstract bool WasHeld { get; }

        /// <summary>The binding as text, as PlayerActionSet.Save writes it.</summary>
        internal abstract string Save();

        /// <summary>
        /// Reads one binding from text in the form "Kind:Value", such as "Key:LeftShift+A", where
        /// InControl reads a binding from binary data instead. Text with no colon, an unknown kind,
        /// or any part that is not a member of the enum gives null.
        /// </summary>
        internal static BindingSource Load(string text)
        {
            int colon = text.IndexOf(':');
            if (colon < 0) return null;
            string kind = text.Substring(0, colon), value = text.Substring(colon + 1);
            switch (kind)
            {
                case "Key":
                    var keys = new List<Key>();
                    foreach (string part in value.Split('+'))
                    {
                        if (!Enum.TryParse(part, out Key key)) return null;
                        keys.Add(key);
                    }
                    return new KeyBindingSource(keys.ToArray());
                case "Mouse":
                    return Enum.TryParse(value, out Mouse button) ? new MouseBindingSource(button) : null;
                case "Device":
                    return Enum.TryParse(value, out InputControlType control) ? new DeviceBindingSource(control) : null;
            }
            return null;
        }

        public bool Equals(BindingSource other) => other is not null && Save() == other.Save();

        public override bool Equals(object obj) => Equals(obj as BindingSource);

        public override int GetHashCode() => Save().GetHashCode();

        public static bool operator ==(BindingSource a, BindingSource b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);

        /// <summary>"LeftShift" -> "Left Shift".</summary>
        internal static string Spaced(string name)
        {
            var text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) text.Append(' ');
                text.Append(name[i]);
            }
            return text.ToString();
        }
    }

    public class KeyBindingSource : BindingSource
    {
        static readonly Dictionary<Key, KeyCode> keyCodes = new();

        static KeyBindingSource()
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
                if (key != Key.None && Enum.TryParse(key.ToString(), out KeyCode code))
                    keyCodes[key] = code;
        }

        /// <summary>Every key that the engine's Input can report, with its KeyCode.</summary>
        internal static IEnumerable<KeyValuePair<Key, KeyCode>> ReadableKeys => keyCodes;

        readonly Key[] keys;

        /// <summary>A key, or a combination of keys that are all held together.</summary>
        public KeyBindingSource(params Key[] keys)
        {
            this.keys = keys;
        }

        public override string Name => string.Join(" + ", keys.Select(KeyName));

        public override string DeviceName => "Keyboard";

        public override BindingSourceType BindingSourceType => BindingSourceType.KeyBindingSource;

        internal override bool IsHeld => keys.Length > 0 && keys.All(k => keyCodes.TryGetValue(k, out var code) && Input.GetKey(code));

        internal override bool WasHeld => keys.Length > 0 && keys.All(k => keyCodes.TryGetValue(k, out var code)
            && ((Input.GetKey(code) && !Input.GetKeyDown(code)) || Input.GetKeyUp(code)));

        /// <summary>
        /// Writes the binding as text, joining a combination's keys with '+' (for example
        /// "Key:LeftShift+A"), where InControl writes bindings as binary data. Equals and
        /// GetHashCode compare this text.
        /// </summary>
        internal override string Save() => "Key:" + string.Join("+", keys);

        static string KeyName(Key key)
        {
            string name = key.ToString();
            if (name.StartsWith("Alpha")) return name.Substring(5);
            return Spaced(name);
        }
    }

    public class MouseBindingSource : BindingSource
    {
        readonly Mouse button;

        public MouseBindingSource(Mouse button)
        {
            this.button = button;
        }

        public override string Name => Spaced(button.ToString()).Replace("Button", "Mouse Button");

        public override string DeviceName => "Mouse";

        public override BindingSourceType BindingSourceType => BindingSourceType.MouseBindingSource;

        internal override bool IsHeld => button != Mouse.None && Input.GetMouseButton((int)button);

        internal override bool WasHeld => button != Mouse.None
            && ((Input.GetMouseButton((int)button) && !Input.GetMouseButtonDown((int)button)) || Input.GetMouseButtonUp((int)button));

        internal override string Save() => "Mouse:" + button;
    }

    /// <summary>A gamepad control. No gamepad is attached here, so it is never held.</summary>
    public class DeviceBindingSource : BindingSource
    {
        readonly InputControlType control;

        public DeviceBindingSource(InputControlType control)
        {
            this.control = control;
        }

        public override string Name => Spaced(control.ToString());

        public override string DeviceName => "Controller";

        public override BindingSourceType BindingSourceType => BindingSourceType.DeviceBindingSource;

        internal override bool IsHeld => false;

        internal override bool WasHeld => false;

        internal override string Save() => "Device:" + control;
    }
}
