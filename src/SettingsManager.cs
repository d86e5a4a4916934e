using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The settings screen's game options: blood, automatic pick-up of drops, shadows, other lights and
/// the poison screen effect. Each toggle is saved under its own name in FileBasedPrefs (1 on,
/// 0 off) and all are on by default. It also holds the input type the other screens ask for.
/// GameManager calls Awake itself, because the screen may start inactive.
/// </summary>
public class SettingsManager : MonoBehaviour {

    public static SettingsManager Instance;

    [Header("Main")]
    public Toggle main_blood;
    public Toggle main_autoGetDrop;

    [Header("Video")]
    public Toggle vid_shadows;
    public Toggle vid_otherLight;
    public Toggle vid_efPoisn;

    [Header("Screens")]
    public GameObject warningGo;
    public GameObject def_settings;
    public GameObject inp_keyBindingScreen;

    GameManager.InputTypes inputType;

    /// <summary>
    /// In a dungeon the GameManager's input type is the one in use (the pause menu changes it);
    /// elsewhere it is the one loaded from prefs.
    /// </summary>
    public GameManager.InputTypes input_type {
        get {
            return GameManager.Instance ? GameManager.Instance.inputType : inputType;
        }
    }

    /// <summary>
    /// The input type is the one last chosen in the pause menu (FileBasedPrefs "input"), or else
    /// the one chosen in the main menu (PlayerPrefs "input"), or else PC.
    /// </summary>
    public void Awake() {
        Instance = this;

        inputType = (GameManager.InputTypes)FileBasedPrefs.GetInt("input", PlayerPrefs.GetInt("input", (int)GameManager.InputTypes.PC));
        if (GameManager.Instance) {
            GameManager.Instance.inputType = inputType;
        }

        LoadSettings();
    }

    /// <summary>
    /// Called each time the screen is shown: the toggles show the saved values again.
    /// </summary>
    public void OnEnableMethod() {
        LoadSettings();
        warningGo.SetActive(false);
    }

    void OnDisable() {
        ChangeSettings();
    }

    void LoadSettings() {
        // Each toggle that changes saves all five (ChangeSettings), so all are read before any is set.
        bool blood = FileBasedPrefs.GetInt("main_blood", 1) == 1;
        bool autoGetDrop = FileBasedPrefs.GetInt("main_autoGetDrop", 1) == 1;
        bool shadows = FileBasedPrefs.GetInt("vid_shadows", 1) == 1;
        bool otherLight = FileBasedPrefs.GetInt("vid_otherLight", 1) == 1;
        bool efPoisn = FileBasedPrefs.GetInt("vid_efPoisn", 1) == 1;
        main_blood.isOn = blood;
        main_autoGetDrop.isOn = autoGetDrop;
        vid_shadows.isOn = shadows;
        vid_otherLight.isOn = otherLight;
        vid_efPoisn.isOn = efPoisn;
    }

    /// <summary>
    /// Saves the toggles (each toggle's value-changed event calls this; closing the screen does too).
    /// Blood, pick-up and the poison effect are read where they are used; shadows and other lights
    /// are applied to creatures and lights as they appear.
    /// </summary>
    public void ChangeSettings() {
        FileBasedPrefs.SetInt("main_blood", main_blood.isOn ? 1 : 0);
        FileBasedPrefs.SetInt("main_autoGetDrop", main_autoGetDrop.isOn ? 1 : 0);
        FileBasedPrefs.SetInt("vid_shadows", vid_shadows.isOn ? 1 : 0);
        FileBasedPrefs.SetInt("vid_otherLight", vid_otherLight.isOn ? 1 : 0);
        FileBasedPrefs.SetInt("vid_efPoisn", vid_efPoisn.isOn ? 1 : 0);
    }

    /// <summary>
    /// The reset button only asks; WarningConfirm resets.
    /// </summary>
    public void ResetAllSettings() {
        warningGo.SetActive(true);
    }

    public void WarningClose() {
        warningGo.SetActive(false);
        if (EventSystem.current) {
            EventSystem.current.SetSelectedGameObject(def_settings);
        }
    }

    public void WarningConfirm() {
        StaticResetAllSettings();
        LoadSettings();
        WarningClose();
    }

    /// <summary>
    /// Writes the defaults (every toggle on) and forgets the pause-menu input type, so from the next
    /// scene on the one chosen in the main menu applies again. The main menu calls it before a new
    /// game.
    /// </summary>
    public static void StaticResetAllSettings() {
        FileBasedPrefs.SetInt("main_blood", 1);
        FileBasedPrefs.SetInt("main_autoGetDrop", 1);
        FileBasedPrefs.SetInt("vid_shadows", 1);
        FileBasedPrefs.SetInt("vid_otherLight", 1);
        FileBasedPrefs.SetInt("vid_efPoisn", 1);
        FileBasedPrefs.DeleteKey("input");
    }
}
