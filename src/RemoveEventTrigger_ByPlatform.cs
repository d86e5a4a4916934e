/*
 * When enabled, removes this object's EventTrigger unless the input type is gamepad.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RemoveEventTrigger_ByPlatform : MonoBehaviour {

    private void OnEnable() {
        // && binds before ||, so a saved "input" value other than gamepad removes the trigger even
        // when SettingsManager reports gamepad.
        if (SettingsManager.Instance && SettingsManager.Instance.input_type != GameManager.InputTypes.GAMEPAD || PlayerPrefs.GetInt("input") != (int)GameManager.InputTypes.GAMEPAD) {
            if (GetComponent<EventTrigger>()) {
                Destroy(GetComponent<EventTrigger>());
            }
        }
    }
}
