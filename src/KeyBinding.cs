/*
 * Wraps an InControl PlayerActions set behind static button queries. OnEnable registers the
 * instance, builds the default bindings, and overlays any saved "Bindings" string. A one-time flag
 * key resets the bindings to defaults once. SaveBindings writes the current bindings back to
 * FileBasedPrefs.
 */
using InControl;
using UnityEngine;

public class KeyBinding : MonoBehaviour {

  public static KeyBinding Instance;
  public PlayerActions playerActions;

  public static class Buttons
  {
    public const int HelpF1 = (int)AllButtons.GetTarget;
    public const int Run = (int)AllButtons.Run;
  }

  string saveData;

  void OnEnable()
  {
    Instance = this;
    playerActions = PlayerActions.CreateWithDefaultBindings();
    LoadBindings();

    // Runs only while the flag key is missing, so later enables load the saved bindings without
    // resetting them.
    if (!FileBasedPrefs.HasKey("resetKeys_1.21.2b"))
    {
      Button_RemoveBinding();
      FileBasedPrefs.SetInt("resetKeys_1.21.2b", 1);
    }
  }

  void OnDisable()
  {
    // The action set is rebuilt on every OnEnable, so it is destroyed here to pair with that.
    playerActions.Destroy();
  }

  public void SaveBindings()
  {
    saveData = playerActions.Save();
    FileBasedPrefs.SetString("Bindings", saveData);
  }

  void LoadBindings()
  {
    if (FileBasedPrefs.HasKey("Bindings"))
    {
      saveData = FileBasedPrefs.GetString("Bindings", string.Empty);
      playerActions.Load(saveData);
    }
  }

  void OnApplicationQuit()
  {
    FileBasedPrefs.ManualySave();
  }

  public void Button_RemoveBinding()
  {
    playerActions.Reset();
  }


  public static bool GetButtonDown(int button, bool onlyGamepad = false)
  {
    // All three getters return false when no instance exists, or when onlyGamepad is set and the
    // last input did not come from a device. The button value indexes Actions directly, so it must
    // be a valid position in that list.
    if (! Instance || (onlyGamepad && Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)) return false;

    return Instance.playerActions.Actions[button].WasPressed;
  }

  public static bool GetButton(int button, bool onlyGamepad = false)
  {
    if (!Instance || (onlyGamepad && Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)) return false;

    return Instance.playerActions.Actions[button].IsPressed;
  }

  public static bool GetButtonUp(int button, bool onlyGamepad = false)
  {
    if (!Instance || (onlyGamepad && Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)) return false;

    return Instance.playerActions.Actions[button].WasReleased;
  }


}
