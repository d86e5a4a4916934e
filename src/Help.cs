/*
 * Shows and hides a modal help box. HelpShow plays the click sound when an SFXController was
 * found, fills the box from a localization key and freezes game time; HelpClose hides it and sets
 * the time scale back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class Help : MonoBehaviour
{
    public GameObject TextBox;

    public AudioClip ClickSound;
    SFXController SFX;

    public static Help Instance;

    // Use this for initialization
    void Start()
    {
        TextBox.SetActive(false);

        SFX = FindObjectOfType<SFXController>();
        
        Instance = this;
    }

    private void Update()
    {
    }

    public void HelpShow(string helpID)
    {
        if (SFX)
            SFX.PlaySFX(ClickSound, SFX.transform.position);
        TextBox.SetActive(true);
        // An empty key falls back to the helpID of the scene's Character, if there is one.
        if (helpID == string.Empty && FindObjectOfType<Character>())
            helpID = FindObjectOfType<Character>().helpID;
        TextBox.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue(helpID);
        Time.timeScale = 0f;
    }

    public void HelpClose()
    {
        if (SFX)
            SFX.PlaySFX(ClickSound, SFX.transform.position);
        TextBox.SetActive(false);
        Time.timeScale = 1f;
    }
}
