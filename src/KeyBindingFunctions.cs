/// <summary>
/// Gamepad buttons of the world map, as indexes into KeyBinding's actions (AllButtons order).
/// </summary>
public static class KeyBindingFunctions
{
    public const int GamepadA = (int)AllButtons.Confirm;
    public const int GamepadB = (int)AllButtons.Cancel;
    public const int GamepadRB = (int)AllButtons.NextSlot;
}
