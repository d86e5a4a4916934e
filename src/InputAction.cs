/// <summary>
/// Menu buttons of the base screens, as indexes into KeyBinding's actions (AllButtons order).
/// </summary>
public static class InputAction
{
    public const int MenuSelect = (int)AllButtons.Confirm;
    public const int MenuCancel = (int)AllButtons.Cancel;
    public const int MenuBack = (int)AllButtons.Cancel;
    public const int MenuDelete = (int)AllButtons.Attack_Spec;
    public const int MenuR = (int)AllButtons.NextSlot;
    public const int MenuL = (int)AllButtons.PrevSlot;
    public const int MenuHelpSkip = (int)AllButtons.GetTarget;
}
