/*
 * Shows the pages of a tutorial ID that has not been completed, with time paused, and advances
 * through them on tap. Completion is stored in FileBasedPrefs under that ID, so each tutorial
 * shows only once. A lang value of 0 selects en-US; any other value selects ru-RU.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

[System.Serializable]
public class Tutorial
{
	public string tutID;

	[TextArea(2,5)]
	public string[] tutTexts;
}


public class TutorialManager : MonoBehaviour {

	public Text tutorialTextObj;
	public Tutorial[] tuts;

	//для дебаг-сцен
	public bool show;

	private int curTutIndex;
	private int curStringIndex;

	Animator anim;

	private void Awake () {
		anim = GetComponent<Animator>();
		LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang") == 0 ? "en-US" : "ru-RU");
	}

	public void ShowTutorial(string tutID) {
		if (!show)
			return;

		if (GetTutorial(tutID) && FileBasedPrefs.GetInt(tutID) == 0) {

			Time.timeScale = 0;

			anim.SetTrigger("Show");
			curStringIndex = 0;

			// English pages come from localization keys such as tuts_move0 and tuts_move1 for the
			// ID move. Other languages read tutTexts directly. In both cases TutorialTap takes the
			// page count from tutTexts.Length.
			if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "en-US")
				tutorialTextObj.text = LanguageManager.Instance.GetTextValue("tuts_" + tuts[curTutIndex].tutID + curStringIndex);
			else
				tutorialTextObj.text = tuts[curTutIndex].tutTexts[curStringIndex];	
		}
	}

	public void ChangeText() {
		curStringIndex += 1;

		if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "en-US")
			tutorialTextObj.text = LanguageManager.Instance.GetTextValue("tuts_" + tuts[curTutIndex].tutID + curStringIndex);
		else
			tutorialTextObj.text = tuts[curTutIndex].tutTexts[curStringIndex];
	}
	
	public void TutorialTap() {
		if (curStringIndex < tuts[curTutIndex].tutTexts.Length - 1) {
			anim.SetTrigger("Update");
		}
		else {
			Time.timeScale = 1;
			anim.SetTrigger("Hide");

			FileBasedPrefs.SetInt(tuts[curTutIndex].tutID, 1);
		}
	}

	public void UpdateRaycast(int canRaycast) {
		// A value of 1 enables raycasts on the text; any other value disables them.
		tutorialTextObj.raycastTarget = canRaycast == 1 ? true : false;
	}

	//find
	private bool GetTutorial(string tutID) {
		for (int i = 0; i < tuts.Length; i++) {
			if (tuts[i].tutID == tutID) {
				// Sets curTutIndex as a side effect; the first entry with a matching ID wins.
				curTutIndex = i;
				return true;
			}
		}

		return false;
	}
}
