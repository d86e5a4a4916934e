/*
 * Switches the world map between the location, quests and endless screens. SelectTab, or the
 * Attack_Spec button, sets _tab. UpdateScreen then activates the matching screen, colours the tab
 * buttons, disables the next button on the endless tab and refreshes the floor-start buttons. The
 * endless tab button is shown only when the current location has Endless set.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class WorldMap_Tabs : MonoBehaviour
{
	//button index
	public enum tabs { location, quests, endless };
	public tabs _tab;

	public GameObject LocationScreen, QuestsScreen, EndlessDescription;
	public GameObject but_next;
	public AudioClip SFX_click;
	public Button[] buttons;
	public Color but_normal, but_pressed, text_normal, text_pressed;
	public Color but_en, but_dis;

	WorldManager WM;

	public Button but5, but10, but25, but50;

	private void Awake()
	{
		WM = FindObjectOfType<WorldManager>();
		UpdateScreen();
	}

	public void SelectTab(int i)
	{
		// Hidden or out-of-range tabs fall back to location, so repeated Attack_Spec presses cycle
		// through the visible tabs.
		if (i < buttons.Length && buttons[i].gameObject.activeInHierarchy)
			_tab = (tabs)i;
		else
			_tab = tabs.location;
		Debug.Log(i + ": " + _tab);
		UpdateScreen();
		if (FindObjectOfType<SFXController>())
			FindObjectOfType<SFXController>().PlaySFX(SFX_click);
	}

	private void Update()
	{
		if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spec))
        {
			Debug.Log(_tab);
			SelectTab((int)_tab + 1);
		}
	}
	void UpdateFloors()
	{
		// The value saved under the location name plus "Endless" must reach the floor number. For
		// example, 12 enables the 5 and 10 buttons but not 25 or 50.
		but5.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless", 0) >= 5;
		but5.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("floorStart_5");

		// With Ultimate at 0, the button is forced off and its label greyed with an extra
		// ui_exitSaveUltimate line, whatever the endless value.
		if (FileBasedPrefs.GetInt("Ultimate", 0) == 0)
        {
			but5.interactable = false;
			but5.GetComponentInChildren<Text>().text = "<color=Grey>" +LanguageManager.Instance.GetTextValue("floorStart_5") + "</color>\n" + LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
        }
		// Enabled buttons get text_pressed, and disabled ones get text_normal.
		but5.GetComponentInChildren<Text>().color = but5.interactable ? text_pressed : text_normal;

		but10.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless", 0) >= 10;
		but10.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("floorStart_10");

		if (FileBasedPrefs.GetInt("Ultimate", 0) == 0)
		{
			but10.interactable = false;
			but10.GetComponentInChildren<Text>().text = "<color=Grey>" +LanguageManager.Instance.GetTextValue("floorStart_10") + "</color>\n" + LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
		}
		but10.GetComponentInChildren<Text>().color = but10.interactable ? text_pressed : text_normal;

		but25.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless", 0) >= 25;
		but25.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("floorStart_25");

		if (FileBasedPrefs.GetInt("Ultimate", 0) == 0)
		{
			but25.interactable = false;
			but25.GetComponentInChildren<Text>().text = "<color=Grey>" + LanguageManager.Instance.GetTextValue("floorStart_25") + "</color>\n" + LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
		}
		but25.GetComponentInChildren<Text>().color = but25.interactable ? text_pressed : text_normal;

		but50.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless", 0) >= 50;
		but50.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("floorStart_50");

		if (FileBasedPrefs.GetInt("Ultimate", 0) == 0)
		{
			but50.interactable = false;
			but50.GetComponentInChildren<Text>().text = "<color=Grey>" + LanguageManager.Instance.GetTextValue("floorStart_50") + "</color>\n" + LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
		}
		but50.GetComponentInChildren<Text>().color = but50.interactable ? text_pressed : text_normal;

	}

	void UpdateScreen()
    {
		// WM is looked up again if it is missing or destroyed.
		if (!WM)
			WM = FindObjectOfType<WorldManager>();
		
		// buttons[2] is the endless tab button, matching tabs.endless.
		buttons[2].gameObject.SetActive(WM.locationsList[WM.locationIndex].Endless);
		// GetComponentInChildren also checks but_next itself.
		but_next.GetComponentInChildren<Button>().interactable = (_tab != tabs.endless);

		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].GetComponent<Image>().color = (i == (int)_tab) ? but_pressed : but_normal;
			buttons[i].GetComponentInChildren<Text>().color = (i == (int)_tab) ? text_pressed : text_normal;
		}
		
		EndlessDescription.SetActive(_tab == tabs.endless);
		LocationScreen.SetActive(_tab == tabs.location);
		QuestsScreen.SetActive(_tab == tabs.quests);

		UpdateFloors();
	}

}
