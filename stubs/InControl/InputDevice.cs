// Working replacement for the InControl input library: the active gamepad. No gamepad is attached here,
// so the active device is an empty one whose sticks read zero.
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        /// <summary>The device used when no gamepad is attached.</summary>
        public static readonly InputDevice Null = new InputDevice("None");

        public string Name { get; }

        public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();

        public InputDevice(string name)
        {
            Name = name;
        }
    }

    /// <summary>A stick: two axes, read as a Vector2.</summary>
    public class TwoAxisInputControl
    {
        public float X { get; internal set; }
        public float Y { get; internal set; }

        public Vector2 Value => new Vector2(X, Y);

        public static implicit operator Vector2(TwoAxisInputControl control) => control.Value;
    }
}
