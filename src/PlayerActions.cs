/*
 * Builds the game's input action set on InControl. The constructor registers each named action and
 * joins the four move directions into one two-axis action. CreateWithDefaultBindings adds the
 * keyboard, mouse and controller defaults and sets the rules for rebinding. While it listens for a
 * new binding, an action takes up to four bindings, a duplicate is removed from other actions,
 * unknown controllers are accepted and Escape is refused.
 */
using InControl;
using UnityEngine;

// This class defines all actions available to a player (actions that don't involve movement)
public class PlayerActions : PlayerActionSet
{
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerTwoAxisAction Move;
    public PlayerAction Confirm;
    public PlayerAction Cancel;

    public PlayerAction NextSlot;
    public PlayerAction PrevSlot;
    public PlayerAction UseItem;
    public PlayerAction NextRightMenu;

    public PlayerAction Attack_Spd;
    public PlayerAction Attack_Str;
    public PlayerAction Attack_Spec;

    public PlayerAction Run;

    public PlayerAction Pause;
    public PlayerAction Inventory;
    public PlayerAction GetTarget;
    public bool isBind = false;

    public PlayerActions()
    {
        // Each action is created under a name unique within this set.
        Confirm = CreatePlayerAction("Confirm");
        Cancel = CreatePlayerAction("Cancel");

        NextSlot = CreatePlayerAction("NextSlot");
        PrevSlot = CreatePlayerAction("PrevSlot");
        UseItem = CreatePlayerAction("UseItem");
        NextRightMenu = CreatePlayerAction("NextRightMenu");

        Attack_Spd = CreatePlayerAction("Attack_Spd");
        Attack_Str = CreatePlayerAction("Attack_Str");
        Attack_Spec = CreatePlayerAction("Attack_Spec");

        Run = CreatePlayerAction("Run");

        Pause = CreatePlayerAction("Pause");
        Inventory = CreatePlayerAction("Inventory");
        GetTarget = CreatePlayerAction("GetTarget");

        Left = CreatePlayerAction("Move Left");
        Right = CreatePlayerAction("Move Right");
        Up = CreatePlayerAction("Move Up");
        Down = CreatePlayerAction("Move Down");
        // The argument order is negative X, positive X, negative Y, positive Y, so Left and Right
        // form the horizontal axis and Down and Up the vertical one.
        Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
    }

    public static PlayerActions CreateWithDefaultBindings()
    {
        PlayerActions playerActions = new PlayerActions();

        // Only the movement keys are set here; the left stick bindings for the same actions are
        // added at the end.
        playerActions.Up.AddDefaultBinding(Key.W);

        playerActions.Right.AddDefaultBinding(Key.D);

        playerActions.Down.AddDefaultBinding(Key.S);

        playerActions.Left.AddDefaultBinding(Key.A);

        // Each attack gets a mouse button, a face button and shoulder controls; Attack_Spec takes
        // both triggers.
        playerActions.Attack_Spd.AddDefaultBinding(Mouse.LeftButton);
        playerActions.Attack_Spd.AddDefaultBinding(InputControlType.Action3);
        playerActions.Attack_Str.AddDefaultBinding(Mouse.RightButton);
        // Action2 also drives Cancel below, so one press reports both Attack_Str and Cancel.
        playerActions.Attack_Str.AddDefaultBinding(InputControlType.Action2);
        playerActions.Attack_Spec.AddDefaultBinding(Mouse.MiddleButton);
        playerActions.Attack_Spec.AddDefaultBinding(InputControlType.Action4);
        playerActions.Attack_Spd.AddDefaultBinding(InputControlType.LeftBumper);
        playerActions.Attack_Str.AddDefaultBinding(InputControlType.RightBumper);
        playerActions.Attack_Spec.AddDefaultBinding(InputControlType.LeftTrigger);
        playerActions.Attack_Spec.AddDefaultBinding(InputControlType.RightTrigger);

        playerActions.Confirm.AddDefaultBinding(Key.Space);
        playerActions.Confirm.AddDefaultBinding(InputControlType.Action1);
        playerActions.Cancel.AddDefaultBinding(Key.Escape);
        playerActions.Cancel.AddDefaultBinding(InputControlType.Action2);

        // The arrow keys and D-pad left and right step through slots; D-pad up and down feed
        // UseItem and NextRightMenu, which the dialogue also reads as previous and next answer.
        playerActions.NextSlot.AddDefaultBinding(Key.RightArrow);
        playerActions.NextSlot.AddDefaultBinding(InputControlType.DPadRight);
        playerActions.PrevSlot.AddDefaultBinding(Key.LeftArrow);
        playerActions.PrevSlot.AddDefaultBinding(InputControlType.DPadLeft);
        playerActions.UseItem.AddDefaultBinding(InputControlType.DPadUp);
        playerActions.NextRightMenu.AddDefaultBinding(InputControlType.DPadDown);

        playerActions.Run.AddDefaultBinding(Key.LeftShift);
        playerActions.Run.AddDefaultBinding(InputControlType.LeftStickButton);

        // Escape is bound to both Cancel and Pause; the listen rule below refuses Escape when
        // players rebind.
        playerActions.Pause.AddDefaultBinding(Key.Escape);
        playerActions.Pause.AddDefaultBinding(InputControlType.Start);
        playerActions.Inventory.AddDefaultBinding(Key.Tab);
        playerActions.Inventory.AddDefaultBinding(InputControlType.Back);

        playerActions.GetTarget.AddDefaultBinding(Key.F);
        playerActions.GetTarget.AddDefaultBinding(InputControlType.RightStickButton);

        playerActions.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
        playerActions.Right.AddDefaultBinding(InputControlType.LeftStickRight);
        playerActions.Up.AddDefaultBinding(InputControlType.LeftStickUp);
        playerActions.Down.AddDefaultBinding(InputControlType.LeftStickDown);

        // Lets controllers without a known profile supply bindings when listening.
        playerActions.ListenOptions.IncludeUnknownControllers = true;

        // Allow a maximum of 4 bindings per action.
        playerActions.ListenOptions.MaxAllowedBindings = 4;

        // Make all new bindings unique within the entire PlayerActionSet by unbinding existing bindings when
        // assigning a new binding.
        playerActions.ListenOptions.UnsetDuplicateBindingsOnSet = true;

        // Don't allow Escape key to be bound.
        playerActions.ListenOptions.OnBindingFound = (action, binding) =>
        {
            // Returning false discards the found binding, and stopping listening first ends the
            // rebinding attempt rather than waiting for another input.
            if (binding == new KeyBindingSource(Key.Escape))
            {
                action.StopListeningForBinding();
                return false;
            }
            return true;
        };

        playerActions.ListenOptions.OnBindingAdded += (action, binding) =>
        {
            Debug.Log("Binding added... " + binding.DeviceName + ": " + binding.Name);
        };

        playerActions.ListenOptions.OnBindingRejected += (action, binding, reason) =>
        {
            Debug.Log("Binding rejected... " + reason);
        };
        Debug.Log("playerActions is done.");
        return playerActions;
    }
}
