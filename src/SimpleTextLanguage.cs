/*
 * On each enable, sets the Text to txt_EN when the saved "lang" is 0 or unset, and to txt_RU for
 * any other value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleTextLanguage : MonoBehaviour {

    [TextArea(2, 6)]
    public string txt_RU;
    [TextArea(2, 6)]
    public string txt_EN;

    private void OnEnable() {
        ChangeLanguage();
    }

    public void ChangeLanguage() {
        gameObject.GetComponent<Text>().text = FileBasedPrefs.GetInt("lang", 0) == 0 ? txt_EN : txt_RU;
    }
}
