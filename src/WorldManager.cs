/*
 * Drives the world-map scene. Awake may redirect to the catacombs, localizes every active Text
 * whose name is a localization key, rebuilds the location buttons and the opened count, restores
 * the saved location and tab, and draws its details. Starting a run charges a percentage of saved
 * money, after a warning when that amount is 500 or more. It then stores CurLocation and the
 * Endless flag in FileBasedPrefs and fades to the floor scene. Update routes input to the warning
 * dialog first, then the help box, then the map buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SmartLocalization;

 
public class WorldManager : MonoBehaviour {

	public bool skipIfCatacombsOnly;

	[Header("UI")]
	public GameObject WarningGo;
	public GameObject TutorialWarning;
	public GameObject TutButton;

	public Text locationsCounter;

	public Image[] worldButtons;
	public Image Icon;
	public Text locationTitle;
	public Text locationDesc;
	public Text locationPrice;

	public Image Icon2;
	public Text locationTitle2;

	public Text maxCoins;
	public Text maxGems;

	[Header("Gamepad")]
	public Scrollbar VerticalMap;

	[Header("Audio")]
	public AudioClip ClickSFX;
	SFXController SFX;

	public LocationsClass[] locationsList;
	public int locationIndex;

	int openedCount;

	private void Awake() {
		if (skipIfCatacombsOnly) {
			// SceneManager.LoadScene completes on a later frame, so the rest of Awake still runs
			// here.
			if (FileBasedPrefs.GetInt("catacombsBoss", 0) == 0 && FileBasedPrefs.GetInt("cryptEndless", 0) == 0)
				SceneManager.LoadScene("floor_catacombs");
		}

		// The flag is cleared on every map visit; in this class only ButContinue on an Endless
		// location sets it back to 1.
		FileBasedPrefs.SetInt("Endless", 0);

		UpdateTranslation();

		// This must come before UpdateWorld, whose DrawLocationIcon reads
		// locationsList[locationIndex].
		locationIndex = FileBasedPrefs.GetInt("CurLocation");

		UpdateWorld();

		// Tab 2 opens only for an Endless location with 5 or more cleared floors stored under its
		// location name plus Endless, and only while Ultimate is 1.
		if (locationsList[locationIndex].Endless && FileBasedPrefs.GetInt(locationsList[locationIndex].location.ToString() + "Endless") >= 5 && FileBasedPrefs.GetInt("Ultimate") == 1)
			FindObjectOfType<WorldMap_Tabs>().SelectTab(2);
		else
			FindObjectOfType<WorldMap_Tabs>().SelectTab(0);

		DrawDetails();

		WarningGo.SetActive(false);

		SFX = FindObjectOfType<SFXController>();

		TutButton.SetActive(false);
		TutorialWarning.SetActive(false);

		// The total is worldButtons.Length - 1, matching openedCount, which leaves out the last
		// location. For example, 8 buttons read as N out of 7.
		locationsCounter.text = LanguageManager.Instance.GetTextValue("ui_locationsAll") + " " + openedCount.ToString() + " " + LanguageManager.Instance.GetTextValue("_outOf") + " " + (worldButtons.Length - 1);
	}


	private void Update() {
		if (WarningGo.activeInHierarchy)
		{

			if (Input.GetKeyDown(KeyCode.Escape))
				ButBackWarning();

			if (KeyBinding.GetButtonDown(KeyBindingFunctions.GamepadB) && GameObject.Find("ButtonCancel").GetComponent<Button>().interactable && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
				ButBackWarning();

			if (KeyBinding.GetButtonDown(KeyBindingFunctions.GamepadA) && GameObject.Find("ButtonContinue").GetComponent<Button>().interactable)
				ButContinue();
		}
		else
		{
			// With the help box closed, Escape satisfies both back checks below in the same frame.
			// The second ButBack call finds ButtonBack non-interactable and does nothing.
			if (Help.Instance.TextBox.activeInHierarchy)
			{
				// Operator precedence makes this condition Escape, or GamepadB while the input
				// type is gamepad.
				if (Input.GetKeyDown(KeyCode.Escape) || KeyBinding.GetButtonDown(KeyBindingFunctions.GamepadB) && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
				Help.Instance.HelpClose();
			}
			else
			{

				//=====|Клавы|=====
				if (Input.GetKeyDown(KeyCode.Escape))
					ButBack();

				//=====|Геймпады|=====
				if (Input.GetKeyDown(KeyCode.Escape) || (KeyBinding.GetButtonDown(KeyBindingFunctions.GamepadB, true) && GameObject.Find("ButtonBack").GetComponent<Button>().interactable && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD))
					ButBack();

				// Gamepad RB starts a run only while ButtonNext is interactable, and ButContinue
				// clears that flag.
				if (KeyBinding.GetButtonDown(KeyBindingFunctions.GamepadRB, true) && GameObject.Find("ButtonNext").GetComponent<Button>().interactable && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
					ButStartGame();
			}
		}			
	}

	public void GamepadSelectLocation(float yPos) {
		StopAllCoroutines();
		// The scrollbar target is yPos / 10, so an input of 7 gives 0.7.
		StartCoroutine(VerticalLerp(yPos / 10));
	}

	System.Collections.IEnumerator VerticalLerp(float yPos) {
		// Lerp only nears the target, so the loop ends once within 0.001 of it; a new call stops
		// any running coroutine first.
		while (Mathf.Abs(VerticalMap.value - yPos) > 0.001f) {
			// Each frame closes 5 * deltaTime of the remaining gap, which is 0.1 of it at 50 fps.
			VerticalMap.value = Mathf.Lerp(VerticalMap.value, yPos, 5 * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
	}

	private void DrawDetails () {
		// Values below 10 are shown as plain numbers because the 0,0 format pads single digits,
		// turning 5 into 05. A value of 12345 shows as 12,345 with the culture's group separator.
		maxCoins.text = FileBasedPrefs.GetInt("money") < 10 ? FileBasedPrefs.GetInt("money").ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money"));
		maxGems.text = FileBasedPrefs.GetInt("gems") < 10 ? FileBasedPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems"));

		Icon.sprite = locationsList[locationIndex].icon;
		locationTitle.text = locationsList[locationIndex].Name;
		locationDesc.text = locationsList[locationIndex].Description;
		locationPrice.text = locationsList[locationIndex].Price;

		Icon2.sprite = locationsList[locationIndex].icon;
		locationTitle2.text = locationsList[locationIndex].Name + "\n(" + LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + FileBasedPrefs.GetInt(locationsList[locationIndex].location.ToString() + "Endless") + ")";

		FindObjectOfType<EventSystem>().SetSelectedGameObject(locationsList[locationIndex].gameObject);
	}

	private void UpdateWorld() {
		// worldButtons is indexed in parallel with locationsList, so it needs at least as many
		// entries.
		for (int i = 0; i < locationsList.Length; i++) {
			locationsList[i].Init();
				
			if (locationsList[i].Opened) {
				DrawLocationIcon(worldButtons[i].transform, locationsList[i].icon);

				if (i < locationsList.Length - 1)
					openedCount++;
			}
			else {
				locationsList[i].iconImage.gameObject.SetActive(false);
				worldButtons[i].gameObject.SetActive(false);
			}
		}
	}

	private void DrawLocationIcon(Transform parent, Sprite icon) {
		//Если произошла ошибка и иконка с индексом [i] отсутствует - НЕ рисуем иконку
		if (icon == null) {
			// A missing icon leaves the image fully transparent.
			parent.GetComponent<LocationsClass>().iconImage.color = new Color(0f, 0f, 0f, 0f);
			return;
		}

		if (locationsList[locationIndex].Opened) {
			parent.GetComponent<LocationsClass>().iconImage.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
			parent.GetComponent<LocationsClass>().iconImage.sprite = icon;
		}
	}

	void UpdateTranslation () {

		LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang") == 0 ? "en-US" : "ru-RU");

		// FindObjectsOfType returns only active objects, so Texts inside inactive UI keep their
		// text. Names that are not keys are left alone.
		Text[] textObjects = FindObjectsOfType<Text>();

		for (int i = 0; i < textObjects.Length; i++) {
			if (LanguageManager.Instance.HasKey(textObjects[i].name))
				textObjects[i].text = LanguageManager.Instance.GetTextValue(textObjects[i].name);
		} 
	}

	//кнопки
	public void ButtonLocation(int index) {

		locationIndex = index;

		// Unlike the tab choice in Awake, this one has no Ultimate check.
		if (locationsList[locationIndex].Endless && FileBasedPrefs.GetInt(locationsList[locationIndex].location.ToString() + "Endless") >= 5)
			FindObjectOfType<WorldMap_Tabs>().SelectTab(2);
		else
			FindObjectOfType<WorldMap_Tabs>().SelectTab(0);

		DrawDetails();

		if (SFX)
			SFX.PlaySFX(ClickSFX, SFX.transform.position);
	}

	public void ButStartGame () {

		// The cost is money times pricePercents / 100, truncated. For example, 2000 at 30% gives
		// 600, which shows the warning. Endless locations skip the warning.
		if ((int)(FileBasedPrefs.GetInt("money") * (float)locationsList[locationIndex].pricePercents / 100.0f) < 500f || locationsList[locationIndex].Endless) {
			ButContinue();
		}
		else {
			WarningGo.SetActive(true);
			WarningGo.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_worldWarn1") + " " + ((int)(FileBasedPrefs.GetInt("money") * (float)locationsList[locationIndex].pricePercents / 100.0f)).ToString() + " " + LanguageManager.Instance.GetTextValue("ui_worldWarn2");
		}
	}

	public void ButBackWarning () {
		WarningGo.SetActive(false);
	}

	public void ButtonShowTutWarning() {
		TutorialWarning.SetActive(true);
	}

	public void ButtonSkipTutorial() {
		TutorialWarning.SetActive(false);
	}

	public void ButtonStartTutorial() {
		FileBasedPrefs.SetInt("Endless", 0);
		Fading.LoadScene("_tutorial_light", false, true);
	}

	public void ButContinue() {

		if (locationsList[locationIndex].Endless) {
			FileBasedPrefs.SetInt("Endless", 1);
		}
		else {
			// Charges the same truncated cost that ButStartGame showed, so 2000 leaves 1400.
			// Endless runs are free and only set the flag.
			FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money") - (int)(FileBasedPrefs.GetInt("money") * (float)locationsList[locationIndex].pricePercents / 100.0f));
		}

		FileBasedPrefs.SetInt("CurLocation", locationIndex);

		// Disabling both buttons stops Update's gamepad checks from starting another run during
		// the fade.
		GameObject.Find("ButtonNext").GetComponent<Button>().interactable = false;
		if (GameObject.Find("ButtonContinue"))
			GameObject.Find("ButtonContinue").GetComponent<Button>().interactable = false;

		// The scene name is floor_ plus the name of the location value.
		Fading.LoadScene("floor_" + locationsList[locationIndex].location.ToString(), false, true);

		if (SFX)
			SFX.PlaySFX(ClickSFX, SFX.transform.position);
	}

	public void ButBack() {

		if (GameObject.Find("ButtonBack").GetComponent<Button>().interactable) {

			FileBasedPrefs.SetInt("CurLocation", locationIndex);

			GameObject.Find("ButtonBack").GetComponent<Button>().interactable = false;

			
			Fading.LoadScene("characters");

			if (SFX)
				SFX.PlaySFX(ClickSFX, SFX.transform.position);
		}
	}

	//для бочек
	public void ButtonStartDeep(int floor) {
		// The floor is stored before ButContinue, which then charges and loads as usual.
		FileBasedPrefs.SetInt("curDeep", floor);
		ButContinue();
	}
}
