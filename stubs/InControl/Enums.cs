// Working replacement for the InControl input library: the enums the game's bindings use.
namespace InControl
{
    /// <summary>Keyboard keys a binding can name. Each reads the engine's KeyCode of the same name.</summary>
    public enum Key
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Space, Return, Escape, Tab, Backspace, Delete, Insert, Home, End, PageUp, PageDown,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, CapsLock,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter, KeypadPlus, KeypadMinus, KeypadMultiply, KeypadDivide, KeypadPeriod,
        Minus, Equals, LeftBracket, RightBracket, Semicolon, Quote, BackQuote, Comma, Period, Slash, Backslash,
    }

    /// <summary>Mouse buttons a binding can name (engine mouse buttons 0, 1, 2).</summary>
    public enum Mouse
    {
        None = -1,
        LeftButton = 0,
        RightButton = 1,
        MiddleButton = 2,
    }

    /// <summary>Gamepad controls a binding can name. No gamepad is attached here: they read as released.</summary>
    public enum InputControlType
    {
        None,
        Action1, Action2, Action3, Action4,
        LeftBumper, RightBumper, LeftTrigger, RightTrigger,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftStickButton, RightStickButton,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        Start, Back,
    }

    /// <summary>Where a binding reads from.</summary>
    public enum BindingSourceType
    {
        None,
        DeviceBindingSource,
        KeyBindingSource,
        MouseBindingSource,
    }

    /// <summary>Why a binding found while listening was not taken.</summary>
    public enum BindingSourceRejectionType
    {
        None,
        DuplicateBindingOnAction,
    }
}
