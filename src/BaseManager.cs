/*
 * Runs the base screen between raids, where buildings are bought and upgraded and daily rewards
 * are collected. Awake and Start set the language, reset window visibility, refresh money,
 * buildings and hourly gold, and then open the daily XP and daily quest panels. UpdateDefGamepad
 * stores a ScreenStates value that tells Update which gamepad and keyboard handling to run each
 * frame, and it moves EventSystem focus to match. Most persistent state lives in FileBasedPrefs
 * keys such as money, gems, the quest day and the XP streak; the gold collection timestamp is kept
 * in PlayerPrefs instead. Save and load go through a SavingData asset loaded from Resources, and
 * coroutines poll each cloud step in 0.05 s realtime waits until a fixed count runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BaseManager : MonoBehaviour {
	/// <summary>
	/// Each value names the window that currently owns input; _default is the building screen.
	/// Update switches on this value, and UpdateDefGamepad chooses a focus target per value.
	/// </summary>
	public enum ScreenStates {
		_default = 0,
		ult = 1,
		quests = 2,
		invGP = 3,
		invVK = 4,
		changelog = 5,
		settings = 6,
		comun = 7,
		help = 8,
		exit = 9
	};
	/// <summary>
	/// Written only at the end of UpdateDefGamepad. It starts as _default, which is 0.
	/// </summary>
	private ScreenStates screenState;

	[Header("UI")]
	public Text txt_coins;
	public Text txt_gems;
	/// <summary>
	/// Order sets the indices that ButtBuilding and ButBuy use, and the level of entry 0 sets the
	/// hourly gold rate in UpdateGold.
	/// </summary>
	public List<Building> buildingsDB;
	/// <summary>
	/// Rebuilt at the end of Awake from the Button on each buildingsDB entry, in the same order.
	/// </summary>
	public Button[] buildButtonsDB;
	/// <summary>
	/// Set together with selectedIndex in ButtBuilding; ButBuy works from selectedIndex.
	/// </summary>
	private Building selectedBuilding;
	private int selectedIndex;

	//Building selection Window
	public Text nameText;
	public Text descText;
	public Text updText;
	public Image iconImage;
	public Text butBuyText;
	public Text butPriceText;
	public Text butTimeText;

	public Toggle togVibr;
	public Toggle togStick;
	public Toggle togStickRun;
	public Toggle togAutosave;

	//Windows
	public GameObject Warning;
	public GameObject ExitWindow;
	public GameObject InviteWindow;
	public GameObject InviteInd;
	public GameObject LoadGameWarning;
	public GameObject LoadGameNotFoundWarning;
	public GameObject SaveGameCompleteWarning;
	public GameObject SetComunityScreen;
	public GameObject LockScreen;
	public GameObject InviteRateWindow;
	public GameObject InviteRateInd;

	[Header("Gamepad")]
	public EventSystem ES;

	/// <summary>
	/// Focus targets that UpdateDefGamepad passes to the EventSystem for the matching screen state.
	/// </summary>
	public GameObject def_building;
	public GameObject def_dailyQuestClose;
	public GameObject def_changelogClose;
	public GameObject def_UltGo;

	public GameObject def_invGP;
	public GameObject def_invVK;

	public GameObject def_helpClose;
	public GameObject def_comunClose;

	public Scrollbar scroll_ult;

	[Header("DailyXP")]
	public GameObject DailyXP_go;
	/// <summary>
	/// DrawDailyToday indexes days and bonuses with the same i, so bonuses needs at least as many
	/// entries as days.
	/// </summary>
	public Text[] days;
	public Text[] bonuses;
	public Color dayNormal;
	public Color dayToday;
	public Color xpNormal;
	public Color xpToday;

	//GOLD 
	[Header("GoldTime")]
	public Button btnGold;
	public Image imgGold;
	public Text txtGold;
	/// <summary>
	/// Cap in hours; a full gold tank holds maxGoldTime * perHGold, e.g. 8 * 100 = 800 at building
	/// level 2.
	/// </summary>
	private int maxGoldTime = 8;
	public GameObject goldGo;
	/// <summary>
	/// Filled with inactive coin objects by GoldPool and activated from the back by CoinsSpawn.
	/// </summary>
	private List<GameObject> goldPool = new List<GameObject>();

	//sounds
	[Header("Sounds")]
	public AudioClip UI_effect;

	//other
	[Header("Other")]
	public GameObject InviteUltimate;

	public GameObject UltimateButton;
	public GameObject canvasGO;

	public Sprite butImageClosed;
	public Sprite butImageOpened;

	public TutorialManager Tutor;
	public bool skipBase = false;

	private SFXController SFX;

	/// <summary>
	/// Set by UpdateGold from the level of buildingsDB[0], e.g. level 3 gives 200.
	/// </summary>
	private int perHGold; //2x per hour
	/// <summary>
	/// Collectable gold. UpdateGold computes it and GetCurGold sets it back to zero.
	/// </summary>
	private int curGold;

	/// <summary>
	/// ComunityConfirm uses these hosts when called with index -1, prefixed with https.
	/// </summary>
	private const string siteFB = "www.facebook.com/PocketRogues";
	private const string siteVK = "vk.com/pocketrogues";
	private const string site4PDA = "4pda.ru/forum/index.php?showtopic=802454";

	public Scrollbar Changelog;
	public Scrollbar BuildDescr;

	public GameObject SettingsGO;
	/// <summary>
	/// Assigned in Awake, so it points to the most recently awakened BaseManager.
	/// </summary>
	public static BaseManager Instance;

	//Quests
	[Header("DailyQuests")]
	public GameObject QuestGO_Prefab;

	public Transform QuestsContainer;
	public Transform QuestsListObject;
	public Text EverydayQuestsText;
	public GameObject NewQuestGo;
	public GameObject CompleteGo;
	public int today;

	/// <summary>
	/// Set to false by LocalLoad and to true by CloudLoad; LoadComplete reads it to pick the load
	/// path.
	/// </summary>
	private bool cloud;

	private void Awake () {
		// Set first so that methods called during Awake, and other components, can reach this
		// instance.
		Instance = this;
		// A stored lang of 0 selects en-US; any other value selects ru-RU.
		LanguageManager.Instance.ChangeLanguage (FileBasedPrefs.GetInt ("lang", 0) == 0 ? "en-US" : "ru-RU");
		// Runs while the windows still have their scene states. UpdateTranslation briefly
		// activates the settings, warning and exit windows itself and then restores them.
		UpdateTranslation ();
		ButResetWarning (false);
		// ShowSettings(true) switches screenState to settings, and the later ShowSettings(false)
		// does not switch it back. Start resets the state because it calls ShowDailyQuests on
		// every path.
		ShowSettings (true);
		ExitWindow.SetActive (false);
		InviteUltimate.SetActive (false);
		canvasGO.SetActive (false);
		canvasGO.SetActive(true);
		ShowSettings(false);
		LockScreen.SetActive (false);
		UpdateMoneyText ();
		UpdateBuildStates ();
		UpdateGold ();
		// Entering the base resets the dungeon depth to 1 and clears the newDungeon flag.
		FileBasedPrefs.SetInt ("curDeep", 1);
		FileBasedPrefs.SetInt("newDungeon", 0);
		// A stored SeedJSON switches the music to the main menu state, if a MusicController
		// exists, and the key is then deleted.
		if (FileBasedPrefs.HasKey("SeedJSON")) {
			if(FindObjectOfType<MusicController>()) FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.MAIN_MENU);
			FileBasedPrefs.DeleteKey("SeedJSON");
		}

		// On iOS, which runs ahead-of-time compiled code, this Mono variable selects the
		// reflection-based serializer.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");
		}

		// Each button comes from its Building's GameObject, so buildButtonsDB[i] belongs to
		// buildingsDB[i].
		buildButtonsDB = new Button[buildingsDB.Count];
		for (int i = 0; i < buildingsDB.Count; i++) {
			buildButtonsDB[i] = buildingsDB[i].GetComponent<Button>();
		}
	}

	private IEnumerator Start () {

		CloseLoadWarning ();
		// The ultimate button stays visible only while the Ultimate flag is 0.
		UltimateButton.SetActive (FileBasedPrefs.GetInt ("Ultimate", 0) == 0);
		
		InviteRateWindow.SetActive (false);
		CloseUltimateInvite ();
		SaveGameCompleteWarning.SetActive (false);

		// CheckEveryday has to run first because it updates dailyXP, which DrawDailyToday
		// highlights.
		CheckEveryday ();
		DrawDailyToday ();

		// Quests are offered only once maxRaids reaches 7. On a new day the panel opens and
		// CheckTodayQuestsToList generates quests. On the same day, one button is built per
		// existing quest and the panel opens only if one of them is ready.
		if (FileBasedPrefs.GetInt ("maxRaids") > 6) {
			if (DateTime.Now.DayOfYear != FileBasedPrefs.GetInt ("radiantQuest_DAY")) ShowDailyQuests (true);
			else {
				bool newQ = false;
				List<Quest> curQuests = FindObjectOfType<QuestManager> ().GetRadiantQuestsList ();
				if (curQuests.Count > 0) {
					foreach (Quest q in curQuests) {
						if (q.IsReady) newQ = true;
						// These instantiated buttons are appended to QuestsContainer.
						// CheckTodayQuestsToList later destroys every child past the first three.
						Instantiate (QuestGO_Prefab, QuestsContainer).GetComponent<QuestBaseMenuButton> ().Initialize (q);
					}
					NewQuestGo.GetComponentInChildren<Text> ().text = curQuests.Count.ToString ();
				} else NewQuestGo.SetActive (false);

				ShowDailyQuests (newQ);
			}
		} else {
			ShowDailyQuests (false);
			// Below the raid threshold, the whole badge that holds the quest counter is hidden.
			NewQuestGo.transform.parent.gameObject.SetActive (false);
		}

		// Autosave is turned on one time for players whose guildLvl is above 10. The
		// AutosaverCheck key stops this from repeating, so a later change to Autosave stays in
		// place.
		if (!FileBasedPrefs.HasKey ("AutosaverCheck") && FileBasedPrefs.GetInt ("guildLvl") > 10) {
			FileBasedPrefs.SetInt ("AutosaverCheck", 1);
			FileBasedPrefs.SetInt ("Autosave", 1);
		}
		UpdateBuildStates ();
		// Selecting building 0 fills the detail panel so it is not empty on the first frame.
		ButtBuilding (0);
		yield return null;
	}

	/// <summary>
	/// A value of 1 selects the help state; any other value returns to _default.
	/// </summary>
	public void _UpdDefGamepad(int i) {
		if (i == 1) UpdateDefGamepad(ScreenStates.help, false);
		else UpdateDefGamepad(ScreenStates._default, false);
	}

	/// <summary>
	/// Moves focus to the control for the given state. Only _default also closes every window,
	/// closes the help box, and closes the changelog when thisIsChangelog is true. The settings
	/// state leaves focus unchanged. The new state is stored last, so Update reacts to it from the
	/// next frame on.
	/// </summary>
	public void UpdateDefGamepad (ScreenStates screenState, bool thisIsChangelog=false) {
		Debug.Log ("CHANGE BASE STATE");
		// Looked up lazily when the field was not assigned in the inspector.
		if (!ES) ES = FindObjectOfType<EventSystem>();
		switch (screenState)
		{
			case ScreenStates.ult:
				ES.SetSelectedGameObject(null);
				break;
			case ScreenStates.quests:
				ES.SetSelectedGameObject(def_dailyQuestClose);
				break;
			case ScreenStates.invGP:
				ES.SetSelectedGameObject(null);
				break;
			case ScreenStates.invVK:
				ES.SetSelectedGameObject(null);
				break;
			case ScreenStates.changelog:
				ES.SetSelectedGameObject(null);
				break;
			case ScreenStates.settings:
				break;
			case ScreenStates.comun:
				ES.SetSelectedGameObject(def_comunClose);
				break;
			case ScreenStates.help:
				ES.SetSelectedGameObject(null);
				break;
			case ScreenStates.exit:
				ES.SetSelectedGameObject(null);
				break;
			default:
				ES.SetSelectedGameObject(def_building);

				// Returning to _default closes every base window, so any path back to the building
				// screen leaves nothing open.
				Warning.SetActive(false);
				ExitWindow.SetActive(false);
				InviteWindow.SetActive(false);
				InviteInd.SetActive(false);
				LoadGameWarning.SetActive(false);
				LoadGameNotFoundWarning.SetActive(false);
				SaveGameCompleteWarning.SetActive(false);
				SetComunityScreen.SetActive(false);
				LockScreen.SetActive(false);
				QuestsListObject.gameObject.SetActive(false);

				// Hiding settings here also re-enables the building buttons and the Help button
				// and plays the UI sound.
				ShowSettings(false);

				// The help box is closed only while its text box is active.
				if (FindObjectOfType<Help>() && FindObjectOfType<Help>().TextBox.activeInHierarchy)
					FindObjectOfType<Help>().HelpClose();
				if (FindObjectOfType<BaseChangelog>() && FindObjectOfType<BaseChangelog>().ChangelogOBJ.activeInHierarchy && thisIsChangelog) FindObjectOfType<BaseChangelog>().Okay();
				break;
		}
		this.screenState = screenState;
	}
	void Update () {
		switch (screenState)
		{
			case ScreenStates.ult:
				if (KeyBinding.GetButtonDown(InputAction.MenuCancel, true)) UpdateDefGamepad(ScreenStates._default, false);
				if (KeyBinding.GetButtonDown(InputAction.MenuSelect, true)) {
					GoToGooglePlayUltimate();
					UpdateDefGamepad(ScreenStates._default, false);
				}
				// The stick scrolls the ultimate panel at 0.3 of the scrollbar range per second at
				// full tilt.
				scroll_ult.value += Input.GetAxis("StickVertical") * 0.3f * Time.deltaTime;
				break;
			case ScreenStates.quests:
				// The quests state reacts when the button is released; the other states react when
				// it is pressed.
				if(KeyBinding.GetButtonUp(InputAction.MenuCancel, true)) UpdateDefGamepad(ScreenStates._default, false);
				else if(KeyBinding.GetButtonUp(InputAction.MenuDelete, true)) {
					// MenuDelete claims the reward of every ready quest. It takes container child
					// i to be the button for quest i, which holds while the list keeps the order
					// used when the buttons were built.
					List<Quest> curQuests = FindObjectOfType<QuestManager>().GetRadiantQuestsList();
					if(curQuests.Count > 0) {
						for (int i = 0; i < curQuests.Count; i++) {
							Debug.Log("list "+i+" is ready: "+curQuests[i].IsReady);
							if (curQuests[i].IsReady) {
								QuestsContainer.GetChild(i).GetComponent<QuestBaseMenuButton>().GetReward(false);
							}
						}
						// Closing and reopening rebuilds the list through CheckTodayQuestsToList
						// and leaves screenState at quests.
						Instance.ShowDailyQuests(false);
						Instance.ShowDailyQuests(true);
					}
				}
				break;
			case ScreenStates.invGP:
				if (KeyBinding.GetButtonDown(InputAction.MenuCancel, true)) UpdateDefGamepad(ScreenStates._default, false);
				if (KeyBinding.GetButtonDown(InputAction.MenuSelect, true)) {
					InviteRateContinue();
					UpdateDefGamepad(ScreenStates._default, false);
				}
				break;
			case ScreenStates.invVK:
				if (KeyBinding.GetButtonDown(InputAction.MenuCancel, true)) UpdateDefGamepad(ScreenStates._default, false);
				if (KeyBinding.GetButtonDown(InputAction.MenuSelect, true)) {
					InviteContinue();
					UpdateDefGamepad(ScreenStates._default, false);
				}
				break;
			case ScreenStates.changelog:
				// Either Cancel or Select closes the changelog, passing true so that _default also
				// calls BaseChangelog.Okay.
				if (KeyBinding.GetButtonDown(InputAction.MenuCancel, true) || KeyBinding.GetButtonDown(InputAction.MenuSelect, true)) UpdateDefGamepad(ScreenStates._default, true);
				Changelog.value += Input.GetAxis("StickVertical") * 0.3f * Time.deltaTime;
				break;
			case ScreenStates.settings:
				// Back closes the settings warning first if it is open, and otherwise leaves
				// settings. Delete resets settings only while no warning is shown, and Select
				// confirms only while one is shown.
				if (KeyBinding.GetButtonDown(InputAction.MenuBack, true)) {
					Debug.Log("Settings: close (warning active is "+SettingsManager.Instance.warningGo.activeInHierarchy+")");
					if(SettingsManager.Instance.warningGo.activeInHierarchy) SettingsManager.Instance.WarningClose();
					else UpdateDefGamepad(ScreenStates._default, false);
				}
				else if (KeyBinding.GetButtonDown(InputAction.MenuDelete, true) && !SettingsManager.Instance.warningGo.activeInHierarchy) {
					Debug.Log("Settings: reset!");
					SettingsManager.Instance.ResetAllSettings();
				}
				else if (KeyBinding.GetButtonDown(InputAction.MenuSelect, true) && SettingsManager.Instance.warningGo.activeInHierarchy) SettingsManager.Instance.WarningConfirm();
				break;
			case ScreenStates.comun:
				if (KeyBinding.GetButtonDown(InputAction.MenuCancel, true)) UpdateDefGamepad(ScreenStates._default, false);
				if (KeyBinding.GetButtonDown(InputAction.MenuSelect, true)) {
					ComunityConfirm();
					UpdateDefGamepad(ScreenStates._default, false);
				}
				break;
			case ScreenStates.help:
				// Cancel or Select both leave help for the building screen.
				if (KeyBinding.GetButtonDown(InputAction.MenuCancel, true) || KeyBinding.GetButtonDown(InputAction.MenuSelect, false))  UpdateDefGamepad(ScreenStates._default, false);
				break;
			case ScreenStates.exit:
				if (KeyBinding.GetButtonDown(InputAction.MenuCancel, true)) ExitCancel ();
				if (KeyBinding.GetButtonDown(InputAction.MenuSelect, true))  ExitButton ();
				break;
			default:
				// On the building screen, R goes on to the next scene through ButNext.
				if (KeyBinding.GetButtonDown(InputAction.MenuR, true)) ButNext ();

				// L buys only when the buy button is both visible and interactable, which matches
				// what the panel shows.
				if (KeyBinding.GetButtonDown(InputAction.MenuL, true) && butBuyText.transform.parent.gameObject.activeInHierarchy && butBuyText.transform.parent.gameObject.GetComponent<Button>().interactable)
					ButBuy ();

				// Gold can be collected only while its button is interactable, which UpdateGold
				// and GetCurGold tie to curGold > 0.
				if (KeyBinding.GetButtonDown(InputAction.MenuDelete, false) && btnGold.interactable) GetCurGold ();

				if (KeyBinding.GetButtonDown(InputAction.MenuHelpSkip, false)) FindObjectOfType<BaseChangelog>().ShowChangelog();

				// Escape is read as a raw key and opens the exit confirmation.
				if (Input.GetKeyDown (KeyCode.Escape)) ButtonShowExitWarning ();

				// The building description scrolls at the full stick rate, without the 0.3 factor
				// used on other panels.
				BuildDescr.value += Input.GetAxis ("StickVertical") * Time.deltaTime;
				break;
		}
	}

	public void UpdateMoneyText () {
		// Values below 10 are printed plainly. Larger values use "{0:0,0}", which adds group
		// separators, e.g. 12345 becomes "12,345". The split keeps 5 from showing as "05", since
		// that format has two digit places.
		txt_coins.text = FileBasedPrefs.GetInt ("money", 0) < 10 ? FileBasedPrefs.GetInt ("money", 0).ToString () : string.Format ("{0:0,0}", FileBasedPrefs.GetInt ("money", 0));
		txt_gems.text = FileBasedPrefs.GetInt ("gems", 0) < 10 ? FileBasedPrefs.GetInt ("gems", 0).ToString () : string.Format ("{0:0,0}", FileBasedPrefs.GetInt ("gems", 0));

		// Each money threshold is compared with a strict greater-than, and the unlock calls repeat
		// on every refresh while the amount stays above it.
		if (SteamManager.Initialized) {
			if (FileBasedPrefs.GetInt ("money", 0) > 25000)
				SteamStatsAndAchievements.UnlockAchievement (
					"ACHIEVEMENT_ID_MONEY_25000");
			if (FileBasedPrefs.GetInt ("money", 0) > 50000)
				SteamStatsAndAchievements.UnlockAchievement (
					"ACHIEVEMENT_ID_MONEY_50000");
			if (FileBasedPrefs.GetInt ("money", 0) > 200000)
				SteamStatsAndAchievements.UnlockAchievement (
					"ACHIEVEMENT_ID_MONEY_200000");
			if (FileBasedPrefs.GetInt ("money", 0) > 1000000)
				SteamStatsAndAchievements.UnlockAchievement (
					"ACHIEVEMENT_ID_MONEY_1000000");
		}
	}

	/// <summary>
	/// Looks up the SFXController on each physics step until one is found. Callers guard their
	/// sound calls with if (SFX) until then.
	/// </summary>
	private void FixedUpdate () {
		if (!SFX) SFX = FindObjectOfType<SFXController> ();
	}

	/// <summary>
	/// Shows the ultimate invite and records that it was shown. A further flag is set only when
	/// DateTime.Now falls inside a fixed calendar window.
	/// </summary>
	public void ShowUltimateInvite () {
		InviteUltimate.SetActive (true);
		FileBasedPrefs.SetInt ("CheckUltimate", 1);
		FileBasedPrefs.SetInt ("CheckUltimate_disc", 1);
		if (DateTime.Now.Year == 2018 && DateTime.Now.Month == 6 && DateTime.Now.Day >= 12 && DateTime.Now.Day <= 19) 
			FileBasedPrefs.SetInt ("CheckUltimate_disc_JUNE2018_2", 1);
		UpdateDefGamepad(ScreenStates.ult, false);
	}

	public void CloseUltimateInvite () {
		InviteUltimate.SetActive (false);
	}

	public void GoToGooglePlayUltimate () {
	}

	/// <summary>
	/// Marks quests complete by setting their value to their condition value, and skips quests that
	/// are already ready. When all is false, it stops after the first quest it changes.
	/// </summary>
	public void CompleteQuests (bool all) {
		List<Quest> curQuests = FindObjectOfType<QuestManager> ().GetRadiantQuestsList ();
		foreach (Quest q in curQuests) {
			if (!q.IsReady) {
				q.SetValue (q.conditionValue);
				if (!all) return;
			}
		}
	}

	/// <summary>
	/// Stores the argument, then changes the saved quest day so it no longer equals today's
	/// DayOfYear. This makes the next CheckTodayQuestsToList generate a new set. -1 stores 0, which
	/// no DayOfYear equals; other values store the saved day minus one.
	/// </summary>
	public void GenerateNewQuests (int today) {
		this.today = today;
		if (today == -1) FileBasedPrefs.SetInt ("radiantQuest_DAY", 0);
		else FileBasedPrefs.SetInt ("radiantQuest_DAY", FileBasedPrefs.GetInt ("radiantQuest_DAY") - 1);
	}

	/// <summary>
	/// Works out the daily streak, regenerates quests on a new day, and then binds up to three
	/// container children to the quests and links their gamepad navigation.
	/// </summary>
	public void CheckTodayQuestsToList () {
		List<Quest> curQuests = new List<Quest> ();
		QuestManager QM = FindObjectOfType<QuestManager> ();
		// Stays 1 when the streak was broken and the saved counters are reset.
		int consectutiveToday = 1;

		print("consecutive: "+FileBasedPrefs.GetInt("consecutive"));
		print("Today: "+DateTime.Now.DayOfYear);
		print("radiantQuest_DAY_COMPLETED: "+FileBasedPrefs.GetInt("radiantQuest_DAY_COMPLETED"));

		// The streak goes on if the last completed day was yesterday by day of year (31 December
		// before 1 January too); it resets otherwise.
		if(FileBasedPrefs.GetInt("radiantQuest_DAY_COMPLETED") == DateTime.Now.AddDays(-1).DayOfYear) {
			// E.g. last completed yesterday with consecutive 3 shows day 4. When the last
			// completion was today, the saved value is shown unchanged.
			consectutiveToday = FileBasedPrefs.GetInt("consecutive") + 1;
		} else if(FileBasedPrefs.GetInt("radiantQuest_DAY_COMPLETED") == DateTime.Now.DayOfYear) {
			consectutiveToday = FileBasedPrefs.GetInt("consecutive");
		} else {
			FileBasedPrefs.SetInt("consecutive", 0);
			FileBasedPrefs.SetInt("radiantQuest_DAY_COMPLETED", 0);
		}

		// Sets the list header to the localized quests title followed by the streak day.
		EverydayQuestsText.text = LanguageManager.Instance.GetTextValue("questEverydayQuests")+" ("+LanguageManager.Instance.GetTextValue("daily_dayCAPS")+" "+consectutiveToday.ToString()+")";

		if (DateTime.Now.DayOfYear != FileBasedPrefs.GetInt ("radiantQuest_DAY")) {
			string all_quests = string.Empty;
			// Quests left over from the previous day that are ready pay out their gems before
			// being deleted. CheckQuestsOnGemsSpawn is cleared so that GemsSpawn does not re-enter
			// this method during the loop, and it is set back after each quest.
			if (QM.GetRadiantQuestsList().Count > 0) {
                foreach (Quest q in QM.GetRadiantQuestsList())
                {
                    if (q.IsReady)
                    {
						CheckQuestsOnGemsSpawn = false;
                        GemsSpawn(QuestGO_Prefab.GetComponent <QuestBaseMenuButton>().FloatGemPREFAB, QuestsContainer.position, q.rewardValue);
                    }
                    q.DeleteQuest();
					CheckQuestsOnGemsSpawn = true;
                }
            }
			for (int i = 0; i < 3; i++) {
				// Difficulty tier is the streak minus one, clamped to 0–9, e.g. day 1 gives 0 and
				// day 15 gives 9.
				Quest newQ = QM.GenerateQuest (Mathf.Clamp((consectutiveToday - 1), 0, 9));
				curQuests.Add (newQ);
				// Each slot id is saved separately and also joined with '*' into radiantToday,
				// e.g. "a*b*c".
				FileBasedPrefs.SetString ("questInList" + i, newQ.questID);
				all_quests += newQ.questID + (i != 2 ? "*" : string.Empty);
			}
			// Marking today keeps the generation branch from running again until DayOfYear
			// changes.
			FileBasedPrefs.SetInt ("radiantQuest_DAY", DateTime.Now.DayOfYear);
			FileBasedPrefs.SetString ("radiantToday", all_quests);
			FileBasedPrefs.SetInt ("todayCompleted", 0);
		} else if (FileBasedPrefs.GetString ("radiantToday") != string.Empty && FileBasedPrefs.GetString ("radiantToday") != "**") {
			// On the same day, the saved list is used unless radiantToday is blank or holds only
			// the two separators.
			curQuests = QM.GetRadiantQuestsList ();
		}

		// Children past index 2, such as the buttons Start instantiated, are destroyed so that
		// only the three slot buttons remain.
		if (QuestsContainer.childCount > 3) {
			for (int i = QuestsContainer.childCount - 1; i >= 3; i--) {
				Destroy (QuestsContainer.GetChild (i).gameObject);
			}
		}

		if (curQuests.Count > 0) {
			for (int i = 0; i < curQuests.Count; i++) {
				if(i<curQuests.Count) {
					QuestsContainer.GetChild (i).gameObject.SetActive (true);
					QuestsContainer.GetChild (i).GetComponent<QuestBaseMenuButton> ().Initialize (curQuests[i]);

					// A ready quest after the first one links down to the next ready quest within
					// two slots, and otherwise to the close button. E.g. with slots 1 and 2 ready,
					// 1 goes down to 2 and 2 goes down to close.
					if (i > 0 && curQuests[i].IsReady) {
						Navigation navi = QuestsContainer.GetChild (i).GetComponentInChildren<Button> ().navigation;
						if (i + 1 < curQuests.Count && curQuests[i+1].IsReady) navi.selectOnDown = QuestsContainer.GetChild (i + 1).GetComponentInChildren<Button> ();
						else if (i + 2 < curQuests.Count && curQuests[i + 2].IsReady) navi.selectOnDown = QuestsContainer.GetChild(i + 2).GetComponentInChildren<Button>();
						else navi.selectOnDown = def_dailyQuestClose.GetComponent<Button> ();
						QuestsContainer.GetChild (i).GetComponentInChildren<Button> ().navigation = navi;
					}
				} else {
					QuestsContainer.GetChild (i).gameObject.SetActive (false);
				}
			}
			// Up from the close button goes to the last ready quest slot, or nowhere if none is
			// ready.
			Navigation navi2 = def_dailyQuestClose.GetComponent<Button> ().navigation;
			if (curQuests.Count >= 3 && curQuests[2].IsReady) navi2.selectOnUp = QuestsContainer.GetChild (2).GetComponentInChildren<Button> ();
            else if (curQuests.Count >= 2 && curQuests[1].IsReady) navi2.selectOnUp = QuestsContainer.GetChild(1).GetComponentInChildren<Button>();
            else if (curQuests.Count >= 1 && curQuests[0].IsReady) navi2.selectOnUp = QuestsContainer.GetChild(0).GetComponentInChildren<Button>();
			else navi2.selectOnUp = null;
			def_dailyQuestClose.GetComponent<Button> ().navigation = navi2;
			
			// The badge counts every quest in the list, ready or not.
			NewQuestGo.GetComponentInChildren<Text> ().text = curQuests.Count.ToString ();
			CompleteGo.SetActive (false);
		} else {
			// With no quests left, the badge is hidden and the completed notice is shown.
			NewQuestGo.SetActive (false);
			CompleteGo.SetActive (true);
			Navigation navi2 = def_dailyQuestClose.GetComponent<Button> ().navigation;
			navi2.selectOnUp = null;
			def_dailyQuestClose.GetComponent<Button> ().navigation = navi2;
		}
	}

	/// <summary>
	/// Switches input state as well as panel visibility, and plays the UI sound both when showing
	/// and when hiding.
	/// </summary>
	public void ShowDailyQuests (bool show) {
		if (show) {
			CheckTodayQuestsToList ();
			UpdateDefGamepad (ScreenStates.quests, false);
		} else {
			UpdateDefGamepad (ScreenStates._default, false);
		}
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
		QuestsListObject.gameObject.SetActive (show);
	}

	/// <summary>
	/// Same panel refresh, but screenState and focus are left as they are.
	/// </summary>
	public void ShowDailyQuestsWithoutChangeState (bool show) {
		if (show) {
			CheckTodayQuestsToList ();
		}
		QuestsListObject.gameObject.SetActive (show);
	}

	/// <summary>
	/// Cleared by CheckTodayQuestsToList while it pays out old quests, so that GemsSpawn skips its
	/// list refresh during that loop.
	/// </summary>
	bool CheckQuestsOnGemsSpawn = true;

	public void GemsSpawn (GameObject go, Vector2 position, int times) {
		// StartCoroutine runs the coroutine up to its first yield at once, so the first gem exists
		// before the list refresh below.
		StartCoroutine (GemsSpawnCoroutine (go, position, times));
		// Refreshes the quest list after a reward, unless the caller cleared the flag.
		if(CheckQuestsOnGemsSpawn) CheckTodayQuestsToList ();
	}

	/// <summary>
	/// Spawns one gem for each count under the first Canvas found, 0.05 s realtime apart, e.g. 10
	/// gems over about half a second.
	/// </summary>
	private IEnumerator GemsSpawnCoroutine (GameObject go, Vector2 position, int times)
    {
		Transform canvas = FindObjectOfType<Canvas> ().transform;
		while (times > 0) {
			GameObject gem = Instantiate (go, canvas);
			// The same random integer in -60..59 is used for x and y, so each gem lands on a
			// diagonal from the start position.
			gem.transform.position = position + Vector2.one * UnityEngine.Random.Range (-60, 60); 
			gem.GetComponent<BaseCoinsUpper> ().active = true;
			gem.GetComponent<BaseCoinsUpper> ().Initialize ();
			times--;
			yield return new WaitForSecondsRealtime (0.05f);
		}
	}

	private bool CheckInvite () {
		// invite is 0 before any answer, 1 after InviteCancel and -1 after ComunityConfirm has
		// paid the reward. The indicator stays visible until -1, and the method returns true only
		// for 0.
		InviteInd.SetActive (FileBasedPrefs.GetInt ("invite", 0) != -1);
		return FileBasedPrefs.GetInt ("invite", 0) == 0;
	}

	/// <summary>
	/// rate is 0 until InviteRateCancel sets 1 or SupportConfirm sets -1; only 0 shows the rate
	/// invite.
	/// </summary>
	private bool CheckRateInvite () {
		return FileBasedPrefs.GetInt ("rate", 0) == 0;
	}

	private void ShowInvite (bool value) {
		InviteWindow.SetActive (value);
		if (value) UpdateDefGamepad(ScreenStates.invVK, false);
	}

	private void ShowRateInvite (bool value) {
		InviteRateWindow.SetActive (value);
		if (value) UpdateDefGamepad(ScreenStates.invGP, false);
	}

	/// <summary>
	/// Setting 1 means Comunity opens the community screen directly next time, while the indicator
	/// stays visible.
	/// </summary>
	public void InviteCancel () {
		FileBasedPrefs.SetInt ("invite", 1);
		InviteWindow.SetActive (false);
        UpdateDefGamepad(ScreenStates._default, false);
    }

	public void InviteRateCancel () {
		FileBasedPrefs.SetInt ("rate", 1);
		InviteRateWindow.SetActive (false);
		UpdateDefGamepad(ScreenStates._default, false);
    }

	public void InviteContinue () {
		ComunityConfirm ();
        UpdateDefGamepad(ScreenStates._default, false);
    }

	public void InviteRateContinue () {
		SupportConfirm ();
        UpdateDefGamepad(ScreenStates._default, false);
    }

	/// <summary>
	/// Prefs are flushed before the save file is written. If writing fails, the exception text is
	/// shown in the same completion window.
	/// </summary>
	public void LocalSave () {
		FileBasedPrefs.ManualySave ();
		try {
			((SavingData)Resources.Load ("Save")).CreateSave ();
			SaveGameCompleteWarning.SetActive (true);
			SaveGameCompleteWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_SaveComplete") + "\n(" + Application.dataPath + "/PocketRogues Saves/PRogues.prs)";
		} catch (Exception ex) {
			SaveGameCompleteWarning.SetActive (true);
			SaveGameCompleteWarning.gameObject.GetComponentInChildren<Text>().text = ex.ToString ();
			Debug.LogException(ex);
		}
		// The window's button is re-enabled on both the success and the failure path.
		SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
	}

	/// <summary>
	/// Only reads the local save to build a confirmation message; LoadComplete performs the actual
	/// load.
	/// </summary>
	public void LocalLoad () {
		cloud = false;
		try {
			SavingDataClass SD = SavingData.GetDATA;
			LoadGameWarning.SetActive (true);
			// Minutes below 10 are zero-padded, e.g. 7 becomes "07", so the time reads 14:07.
			LoadGameWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadWarning1") + " " +
				SD.date_day + "/" + SD.date_month + "/" + SD.date_year + " " + SD.date_hour + ":" + (SD.date_minute < 10 ? "0" + SD.date_minute.ToString () : SD.date_minute.ToString ()) +
				"\n (" + LanguageManager.Instance.GetTextValue ("cloudSave_LoadWarning2") + ": " + SD.guildLvl + ")?\n" +
				LanguageManager.Instance.GetTextValue ("cloudSave_LoadWarning3");
            foreach (Button b in LoadGameWarning.GetComponentsInChildren<Button>())
                b.interactable = true;
		} catch (Exception ex) {
			LoadGameNotFoundWarning.SetActive (true);
			Debug.LogException(ex);
		}
	}

	public void Autosave () {
		try {
			// Writes the local save and then starts a cloud save. Any exception is discarded, so a
			// failed autosave shows nothing.
			FileBasedPrefs.ManualySave();
			((SavingData)Resources.Load("Save")).CreateSave();
			((SavingData)Resources.Load("Save")).SaveDataCloud();
		} catch {}
	}

	/// <summary>
	/// The try only guards starting the coroutine; failures after that are handled inside
	/// CloudSaveCoroutine.
	/// </summary>
	public void CloudSave () {
		mainCloudCounter++;
		FileBasedPrefs.ManualySave ();
		try {
			SaveGameCompleteWarning.SetActive(true);
			StartCoroutine(CloudSaveCoroutine((SavingData)Resources.Load("Save")));
		} catch (Exception ex) {
			SaveGameCompleteWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveFail");
			SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
			LockScreen.SetActive(false);
			Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Counts cloud save and load attempts since CloseLoadWarning last reset it.
	/// CloudLoadCheckCoroutine reads it to retry a load once before reporting that nothing was
	/// found.
	/// </summary>
	private int mainCloudCounter = 0;

	private IEnumerator CloudSaveCoroutine (SavingData SD) {
		SD.saveComplete = false;
		SaveGameCompleteWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_SaveProcess");
        SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = false;
		SD.SaveDataCloud ();
		LockScreen.SetActive (true);
		int counter = 0;

		// Waits for both the save callback and authentication. After 120 waits of 0.05 s, about 6
		// seconds, it shows the failure text and unlocks the screen.
		while (!SD.saveComplete || !Social.localUser.authenticated) {
			counter++;
			if(counter > 120) {
				SaveGameCompleteWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_SaveFail");
				SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
                LockScreen.SetActive(false);
                yield break;
			}
			yield return new WaitForSecondsRealtime (0.05f);
		}

		SaveGameCompleteWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_SaveComplete");
        SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
		LockScreen.SetActive (false);
	}

	public void CloudLoad () {
		cloud = true;
		try {
			mainCloudCounter++;
			LoadGameWarning.SetActive (true);
			// Stops every coroutine on this component, including a pending save or load check and
			// any gem or coin spawning, before a new check starts.
			StopAllCoroutines ();
			StartCoroutine (CloudLoadCheckCoroutine ((SavingData)Resources.Load ("Save")));
		} catch (Exception ex) {
			LockScreen.SetActive (false);
			LoadGameWarning.SetActive (false);
			LoadGameNotFoundWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadFail");
			LoadGameNotFoundWarning.SetActive (true);
			Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Authenticates if needed and waits up to 80 ticks, about 4 s, for that. It then waits up to
	/// 25 ticks, about 1.25 s, for cloud data before retrying once or giving up, and finally fills
	/// in the confirmation text.
	/// </summary>
	private IEnumerator CloudLoadCheckCoroutine (SavingData SD) {
		LoadGameWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadProcess");
		LockScreen.SetActive (true);
		foreach (Button b in LoadGameWarning.GetComponentsInChildren<Button>())
			b.interactable = false;

		int counter = 0;
		bool haveInternet = true;

		// The callback can run later than this check. The check below sees false only when the
		// callback has already reported a failure; otherwise the wait loop's timeout handles it.
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate (delegate (bool authenticated) {
				if (!authenticated) {
					LockScreen.SetActive (false);
					LoadGameWarning.SetActive (false);
					LoadGameNotFoundWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadFail");
					LoadGameNotFoundWarning.SetActive (true);
					haveInternet = false;
				}
			});
		}

		if (!haveInternet) yield break;

		while (!Social.localUser.authenticated) {
			yield return new WaitForSecondsRealtime (0.05f);
			counter++;
			if (counter > 80) {
				LockScreen.SetActive (false);
				LoadGameWarning.SetActive (false);
				LoadGameNotFoundWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadFail");
				LoadGameNotFoundWarning.SetActive (true);
				yield break;
			}
		}

		counter = 0;
		// Fetched once; the loop waits on isCloudDataLoaded and exits only if this first result
		// was not null.
		SavingDataClass data = SD.GetDATA_Cloud ();
		while (!SD.isCloudDataLoaded || data == null) {
			counter++;
			if (counter > 25) {
				// The first user call makes the counter 1 and the retry makes it 2, so a second
				// timeout reports not found. A cloud save made earlier without CloseLoadWarning in
				// between also raises it, which skips the retry.
				if (mainCloudCounter >= 2) {
					LockScreen.SetActive (false);
					LoadGameWarning.SetActive (false);
					LoadGameNotFoundWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadNotFound");
					LoadGameNotFoundWarning.SetActive (true);
				} else
					CloudLoad ();
				yield break;
			}
			yield return new WaitForSecondsRealtime (0.05f);
		}

		Debug.Log ("Load complete; Try to update text...");

		LoadGameWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadWarning1") 
			+ " " + data.date_day + "/" + data.date_month + "/" + data.date_year + " " + data.date_hour + ":" + (data.date_minute < 10 ? "0" 
			+ data.date_minute.ToString () : data.date_minute.ToString ()) + "\n (" + LanguageManager.Instance.GetTextValue ("cloudSave_LoadWarning2")+ ": " 
			+ data.guildLvl + ")?\n" + LanguageManager.Instance.GetTextValue ("cloudSave_LoadWarning3");
		LockScreen.SetActive (false);
		foreach (Button b in LoadGameWarning.GetComponentsInChildren<Button>())
			b.interactable = true;


    }

	public void CloseLoadWarning () {
		LoadGameNotFoundWarning.SetActive (false);
		LoadGameWarning.SetActive (false);
		SaveGameCompleteWarning.SetActive (false);
        mainCloudCounter = 0;
    }

	/// <summary>
	/// Called when the player confirms a load. The cloud path hands off to LoadFromCloudCoroutine.
	/// The local path wipes prefs only if the save can be read, then loads it and reloads the main
	/// menu. Both paths then add a one-time 150 gem bonus when Ultimate is owned and bld_bers is
	/// above 0, recorded in CheckUltimateBonus.
	/// </summary>
	public void LoadComplete () {

		try {
			if (cloud) {
				LoadGameWarning.SetActive (true);
				StartCoroutine (LoadFromCloudCoroutine ());
			} else {
				// Prefs are cleared only when the save file can be read, so a missing save does
				// not wipe the current progress.
				if (SavingData.GetDATA != null) FileBasedPrefs.DeleteAll ();
				SavingData SD = (SavingData)Resources.Load ("Save");
				SD.LoadData ();
				Fading.LoadScene ("mainMenu", true, false);
			}

			Debug.Log ("CheckUltimateBonus: " + FileBasedPrefs.GetInt ("CheckUltimateBonus", 0));
			if (FileBasedPrefs.GetInt ("Ultimate", 0) == 1 && FileBasedPrefs.GetInt ("CheckUltimateBonus", 0) == 0) {
				Debug.Log ("BERS: " + FileBasedPrefs.GetInt ("bld_bers", 0));
				if (FileBasedPrefs.GetInt ("bld_bers", 0) > 0) 
					FileBasedPrefs.SetInt ("gems", FileBasedPrefs.GetInt ("gems", 0) + 150);
				FileBasedPrefs.SetInt ("CheckUltimateBonus", 1);
			}
		} catch (Exception ex) {
			LockScreen.SetActive (false);
			LoadGameWarning.SetActive (false);
			LoadGameNotFoundWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadNotFound");
			LoadGameNotFoundWarning.SetActive (true);
			Debug.LogException(ex);
		}
	}

	private IEnumerator LoadFromCloudCoroutine () {
		SavingData SD = (SavingData)Resources.Load ("Save");
		SD.LoadDataCloud(true);

		LockScreen.SetActive (true);
		LoadGameWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadProcess");
		int counter = 0;

		// A separate one-time 150 gem bonus, recorded in CheckUltimate, is applied before the
		// cloud data arrives.
		if (FileBasedPrefs.GetInt ("CheckUltimate", 0) == 0) {
			if (FileBasedPrefs.GetInt ("bld_bers", 0) > 0)
				FileBasedPrefs.SetInt ("gems", FileBasedPrefs.GetInt ("gems", 0) + 150);
			FileBasedPrefs.SetInt ("CheckUltimate", 1);
		}

		// Waits up to 120 × 0.05 s, about 6 seconds, for the cloud data, then reports the load as
		// failed and lifts the lock screen.
		while (!SD.isCloudDataLoaded) {
			counter++;
			if (counter > 120) {
				LockScreen.SetActive (false);
				LoadGameWarning.SetActive (false);
				LoadGameNotFoundWarning.GetComponentInChildren<Text> ().text = LanguageManager.Instance.GetTextValue ("cloudSave_LoadFail");
				LoadGameNotFoundWarning.SetActive (true);
				yield break;
			}
			yield return new WaitForSecondsRealtime (0.05f);
		}
		Fading.LoadScene ("mainMenu", true, false);
	}

	/// <summary>
	/// Keeps the daily XP streak, from 1 to 5, and shows the daily window. A stored day or month
	/// that differs from today clears the shown-today flag. Missing keys default to today, so a
	/// first run counts as the same day.
	/// </summary>
	private void CheckEveryday () {
		if (DateTime.Now.Day != FileBasedPrefs.GetInt ("dailyXP_day", DateTime.Now.Day) || DateTime.Now.Month != FileBasedPrefs.GetInt ("dailyXP_month", DateTime.Now.Month))
			FileBasedPrefs.SetInt ("dailyXP_today", 0);
		// Apart from the 1st, only the day numbers are compared. A gap of 1 raises the streak,
		// clamped to 1..5; a gap of 0 shows the window once without changing it; a gap above 1
		// resets it to 1. A negative gap matches none of these, so nothing changes.
		if (DateTime.Now.Day != 1) {
			if (DateTime.Now.Day - FileBasedPrefs.GetInt ("dailyXP_day", DateTime.Now.Day) == 1) {
				FileBasedPrefs.SetInt ("dailyXP_day", DateTime.Now.Day);
				FileBasedPrefs.SetInt ("dailyXP_month", DateTime.Now.Month);
				DailyXP_go.SetActive (true);
				FileBasedPrefs.SetInt ("dailyXP_today", 1);
				FileBasedPrefs.SetInt ("dailyXP", Mathf.Clamp (FileBasedPrefs.GetInt ("dailyXP", 0) + 1, 1, 5));
			} else if (DateTime.Now.Day - FileBasedPrefs.GetInt ("dailyXP_day", DateTime.Now.Day) == 0 && FileBasedPrefs.GetInt ("dailyXP_today", 0) == 0) {
				FileBasedPrefs.SetInt ("dailyXP_day", DateTime.Now.Day);
				FileBasedPrefs.SetInt ("dailyXP_month", DateTime.Now.Month);
				DailyXP_go.SetActive (true);
				FileBasedPrefs.SetInt ("dailyXP_today", 1);
			} else if (DateTime.Now.Day - FileBasedPrefs.GetInt ("dailyXP_day", DateTime.Now.Day) > 1) {
				FileBasedPrefs.SetInt ("dailyXP_day", DateTime.Now.Day);
				FileBasedPrefs.SetInt ("dailyXP_month", DateTime.Now.Month);
				DailyXP_go.SetActive (true);
				FileBasedPrefs.SetInt ("dailyXP_today", 1);
				FileBasedPrefs.SetInt ("dailyXP", 1);
			}
		} else {
			// On the 1st, the streak continues only if the stored day was the last day of the
			// stored month, e.g. stored 31 with month 3 on 1 April raises it. Otherwise it resets
			// to 1.
			if (FileBasedPrefs.GetInt ("dailyXP_day", DateTime.Now.Day) == maxInMonth (FileBasedPrefs.GetInt ("dailyXP_month", DateTime.Now.Month))) {
				FileBasedPrefs.SetInt ("dailyXP_day", DateTime.Now.Day);
				FileBasedPrefs.SetInt ("dailyXP_month", DateTime.Now.Month);
				DailyXP_go.SetActive (true);
				FileBasedPrefs.SetInt ("dailyXP_today", 1);
				FileBasedPrefs.SetInt ("dailyXP", Mathf.Clamp (FileBasedPrefs.GetInt ("dailyXP", 0) + 1, 1, 5));
			} else {
				FileBasedPrefs.SetInt ("dailyXP_day", DateTime.Now.Day);
				FileBasedPrefs.SetInt ("dailyXP_month", DateTime.Now.Month);
				DailyXP_go.SetActive (true);
				FileBasedPrefs.SetInt ("dailyXP_today", 1);
				FileBasedPrefs.SetInt ("dailyXP", 1);
			}
		}
	}

	private void DrawDailyToday () {
		for (int i = 0; i < days.Length; i++) {
			// Highlights the entry at index dailyXP - 1 at 1.5× scale, e.g. dailyXP 3 highlights
			// day 3 with ×150%.
			if (i == FileBasedPrefs.GetInt ("dailyXP", 0) - 1) {
				days[i].color = dayToday;
				days[i].text = LanguageManager.Instance.GetTextValue ("daily_today");
				days[i].transform.localScale = Vector3.one * 1.5f;
				bonuses[i].color = xpToday;
				bonuses[i].text = "×" + XP_Bonus (i+1).ToString () + "%";
				bonuses[i].transform.localScale = Vector3.one * 1.5f;
			} else {
				days[i].color = dayNormal;
				days[i].text = LanguageManager.Instance.GetTextValue ("daily_day") + " " + (i + 1).ToString ();
				days[i].transform.localScale = Vector3.one;
				bonuses[i].color = xpNormal;
				bonuses[i].text = "×" + XP_Bonus (i + 1).ToString () + "%";
				bonuses[i].transform.localScale = Vector3.one;
			}
		}
		// Runs last, so any of these Text objects whose name is a localization key gets the key's
		// text instead.
		UpdateTranslation ();
	}

	/// <summary>
	/// Maps a streak day to its XP percent: 2→120, 3→150, 4→170, 5→200, and any other value to 100.
	/// </summary>
	private int XP_Bonus (int i) {
		switch (i) {
			case 2:
				return 120;
			case 3:
				return 150;
			case 4:
				return 170;
			case 5:
				return 200;
			default:
				return 100;
		}
	}

	public void DailyClose () {
		DailyXP_go.SetActive (false);
	}

	/// <summary>
	/// The rate comes from the level of building 0, for levels 1–10; other levels leave perHGold as
	/// it was.
	/// </summary>
	private void UpdateGold () {
		switch (buildingsDB[0].lvl) {
			case 1:
				perHGold = 50; break;
			case 2:
				perHGold = 100; break;
			case 3:
				perHGold = 200; break;
			case 4:
				perHGold = 300; break;
			case 5:
				perHGold = 400; break;
			case 6:
				perHGold = 500; break;
			case 7:
				perHGold = 600; break;
			case 8:
				perHGold = 700; break;
			case 9:
				perHGold = 800; break;
			case 10:
				perHGold = 1000; break;
		}
		int offset;
		// Missing PlayerPrefs keys read as 0, so year 0 differs from the current year and the
		// first run starts with a full tank.
		if (needCount (PlayerPrefs.GetInt ("hour"), PlayerPrefs.GetInt ("day"), PlayerPrefs.GetInt ("month"), PlayerPrefs.GetInt ("year"), out offset)) {
			// E.g. 100 per hour and 3 hours elapsed gives 300, shown as "+300" with fill 300/800 =
			// 0.375.
			if (offset > 0) curGold = offset * perHGold;
			else curGold = 0;
		} else curGold = maxGoldTime * perHGold;
		txtGold.text = (curGold > 0 ? "+" : string.Empty) + curGold.ToString ();
		imgGold.fillAmount = (float)curGold / (maxGoldTime * perHGold);
		btnGold.interactable = curGold > 0;
		btnGold.GetComponent<Animator> ().SetBool ("Ready", btnGold.interactable);

		// Coin objects are built ahead of time only while there is gold to collect.
		if (btnGold.interactable) GoldPool ();
	}

	/// <summary>
	/// Releases one pooled coin per half hour's worth of gold, e.g. 300 / (100 / 2) = 6 coins. It
	/// then stamps the current hour into PlayerPrefs as the start of the next accumulation.
	/// </summary>
	public void GetCurGold () {
		StartCoroutine (CoinsSpawn (curGold / (perHGold / 2)));
		curGold = 0;
		UpdateMoneyText ();
		txtGold.text = (curGold > 0 ? "+" : string.Empty) + curGold.ToString ();
		imgGold.fillAmount = (float)(curGold / (maxGoldTime * perHGold));
		btnGold.interactable = false;
		PlayerPrefs.SetInt ("year", DateTime.Now.Year);
		PlayerPrefs.SetInt ("month", DateTime.Now.Month);
		PlayerPrefs.SetInt ("day", DateTime.Now.Day);
		PlayerPrefs.SetInt ("hour", DateTime.Now.Hour);
		btnGold.GetComponent<Animator> ().SetBool ("Ready", btnGold.interactable);
	}

	private void GoldPool () {
		Transform canvas = FindObjectOfType<Canvas> ().transform;
		// Each coin carries half the hourly rate, matching the divisor GetCurGold uses for the
		// coin count.
		int value = perHGold / 2;
		for (int i = 0; i < curGold / value; i++) {
			goldPool.Add (Instantiate (goldGo));
			goldPool[goldPool.Count - 1].transform.SetParent (canvas);
			goldPool[goldPool.Count - 1].transform.localPosition = coinsMainPosition + Vector2.one * UnityEngine.Random.Range (-30, 30);
			goldPool[goldPool.Count - 1].GetComponent<BaseCoinsUpper> ().value = value;
			goldPool[goldPool.Count - 1].SetActive (false);
		}
	}

	public Vector2 coinsMainPosition;

	private IEnumerator CoinsSpawn (int times) {
		while (times > 0) {
			// Activates coins from index times - 1 down to 0, so goldPool must already hold at
			// least that many entries.
			goldPool[times - 1].SetActive (true);
			goldPool[times - 1].GetComponent<BaseCoinsUpper> ().active = true;
			goldPool[times - 1].GetComponent<BaseCoinsUpper> ().Initialize ();
			times--;
			yield return new WaitForSecondsRealtime (0.05f);
		}
	}

	/// <summary>
	/// Gives the day count per month, with February always 28; used for month rollovers in
	/// CheckEveryday and needCount.
	/// </summary>
	private int maxInMonth (int month) {
		switch (month) {
			case 1:
			case 3:
			case 5:
			case 7:
			case 8:
			case 10:
			case 12:
				return 31;
			case 2:
				return 28;
			default:
				return 30;
		}
	}

	/// <summary>
	/// Returns true with offset = hours since the last collection, or false when that gap is
	/// maxGoldTime (8) hours or more, which the caller treats as a full tank. Example: stored 22:00
	/// yesterday, now 03:00 gives hourOffset 2, 3 &lt; 8 - 2, so offset 5.
	/// </summary>
	private bool needCount (int hour, int day, int month, int year, out int offset) {
		offset = 0;
		// Any change of year counts as the full 8 hours.
		if (year != DateTime.Now.Year) {
			return false;
		}
		if (DateTime.Now.Month - month == 0) {
			if (DateTime.Now.Day - day == 0) {
				// Same day: the hour gap is the offset while it is below 8.
				if (DateTime.Now.Hour - hour < maxGoldTime) {
					offset = DateTime.Now.Hour - hour;
					return true;
				} else return false;
			} else if (DateTime.Now.Day - day == 1) {
				// Previous day counts only if it was stored after 18:00 and it is now before noon.
				// The hours left in the stored day plus the current hour must stay under 8.
				if (DateTime.Now.Hour < 12 && hour > 18) {
					int hourOffset = 24 - hour;
					if (DateTime.Now.Hour < (maxGoldTime - hourOffset)) {
						offset = hourOffset + DateTime.Now.Hour;
						return true;
					} else return false;
				} else return false;
			} else if (DateTime.Now.Day - day > 1) {
				return false;
			}
		} else {
			if (DateTime.Now.Month - month == 1) {
				// Next month counts only when the stored day was the last of its month and today
				// is the 1st. E.g. stored 30 April at 23:00 and now 1 May 04:00 gives -29 = -(30 -
				// 1) and an offset of 1 + 4 = 5.
				if (DateTime.Now.Day - day == -(maxInMonth (month) - 1)) {
					int hourOffset = 24 - hour;
					if (DateTime.Now.Hour < (maxGoldTime - hourOffset)) {
						offset = hourOffset + DateTime.Now.Hour;
						return true;
					} else return false;
				}
				else return false;
			} else if (DateTime.Now.Month - month > 1) {
				return false;
			}
		}
		// Reached when the stored day or month is later in the same year than now, with offset
		// still 0, so UpdateGold gives no gold.
		return true;
	}

	/// <summary>
	/// FindObjectsOfType skips inactive objects, so the three windows are activated while texts are
	/// gathered and then set back to their earlier states. Every Text whose GameObject name is a
	/// localization key gets that key's value.
	/// </summary>
	private void UpdateTranslation () {
		bool settingsIsOpen = SettingsGO.activeInHierarchy;
		bool WarningIsOpen = Warning.activeInHierarchy;
		bool ExitWindowIsOpen = ExitWindow.activeInHierarchy;

		SettingsGO.SetActive (true);
		Warning.SetActive (true);
		ExitWindow.SetActive (true);

		Text[] texts = FindObjectsOfType<Text> ();
		for (int i = 0; i < texts.Length; i++) {
			if (LanguageManager.Instance.HasKey (texts[i].name))
				texts[i].text = LanguageManager.Instance.GetTextValue (texts[i].name);
		}

		SettingsGO.SetActive (settingsIsOpen);
		Warning.SetActive (WarningIsOpen);
		ExitWindow.SetActive (ExitWindowIsOpen);
	}

	/// <summary>
	/// Plays the selected building's icon size effect.
	/// </summary>
	public void ButtBuildingAnimation (int index) {
		buildingsDB[index].GetComponent<Building> ().SizeOfIcon ();
	}

	/// <summary>
	/// Plays the UI sound, selects the building and fills the detail panel. Level 0 shows a buy
	/// offer in gems or coins, a level below levels.Length shows an upgrade in coins, and the last
	/// level hides the button.
	/// </summary>
	public void ButtBuilding (int index) {
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
		selectedBuilding = buildingsDB[index];
		selectedIndex = index;
		if (!selectedBuilding) return;
		if (LanguageManager.Instance.HasKey ("bld_" + selectedBuilding.nameID)) {
			nameText.text = LanguageManager.Instance.GetTextValue ("bld_" + selectedBuilding.nameID);
			// The level suffix appears only for built buildings that can still be upgraded.
			if (selectedBuilding.lvl > 0 && selectedBuilding.lvl < selectedBuilding.levels.Length) {
				nameText.text += " (" + selectedBuilding.lvl.ToString () + " " + LanguageManager.Instance.GetTextValue ("main_lvl_short") + ")";
			}
		} else Debug.LogWarning ("Name " + index + " not found");
		descText.text = LanguageManager.Instance.GetTextValue ("bld_dsc_" + selectedBuilding.nameID);

		iconImage.sprite = selectedBuilding.icon;
		if (selectedBuilding.lvl == 0) {
			// A numeric building at level 0 previews +3, the first step of 3 per level.
			if (selectedBuilding.updType == Building.UpdTypes.numeric) updText.text = " +" + 3 + LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + "_value");
			else updText.text = LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + selectedBuilding.lvl);

			butBuyText.transform.parent.gameObject.SetActive (true);
			butBuyText.text = LanguageManager.Instance.GetTextValue ("ui_buyBut");
			if (selectedBuilding.FirstByGems) {
				butBuyText.transform.parent.GetComponent<Button>().interactable =
					FileBasedPrefs.GetInt ("gems", 0) >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].gems;
				butPriceText.text = selectedBuilding.levels[selectedBuilding.lvl].gems.ToString () + " " + LanguageManager.Instance.GetTextValue ("ui_gemsCaps");
			} else {
				butBuyText.transform.parent.GetComponent<Button>().interactable =
					FileBasedPrefs.GetInt ("money", 0) >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price;
				// A price of 0 shows plain "0". Others use separators and the coins label, e.g.
				// 1500 shows "1,500" followed by it.
				butPriceText.text = selectedBuilding.levels[selectedBuilding.lvl].price == 0 ? "0" : string.Format ("{0:0,0}", selectedBuilding.levels[selectedBuilding.lvl].price) + " " + LanguageManager.Instance.GetTextValue ("ui_coinsCaps");
			}

			if (selectedBuilding.FirstByGems && FileBasedPrefs.GetInt ("gems", 0) >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].gems) {
				butBuyText.color = new Color (0.8f, 0.8f, 0.8f);
				butPriceText.color = new Color (0.6f, 0.8f, 0.1f);
			} else if (!selectedBuilding.FirstByGems && FileBasedPrefs.GetInt ("money", 0) >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price) {
				butBuyText.color = new Color (0.8f, 0.8f, 0.8f);
				butPriceText.color = new Color (0.8f, 0.8f, 0.8f);
			} else if (selectedBuilding.FirstByGems) {
				butBuyText.color = new Color (0.4f, 0.4f, 0.4f);
				butPriceText.color = new Color (0.3f, 0.4f, 0f);
			} else {
				butBuyText.color = new Color (0.4f, 0.4f, 0.4f);
				butPriceText.color = new Color (0.4f, 0.4f, 0.4f);
			}
		} else {
			if (selectedBuilding.lvl < selectedBuilding.levels.Length) {
				// Numeric upgrades preview (lvl + 1) * 3, e.g. level 2 shows +9. Manual types and
				// level 1 use the per-level key bld_dsc_<id><lvl>; the rest show the generic text
				// with the next level.
				if (selectedBuilding.updType == Building.UpdTypes.numeric) updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ":  +" + ((selectedBuilding.lvl + 1) * 3) + LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + "_value");
				else if(selectedBuilding.updType == Building.UpdTypes.manual || selectedBuilding.lvl == 1) updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ": " + LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + selectedBuilding.lvl);
				else updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ": " + LanguageManager.Instance.GetTextValue("bld_dsc_char") + " " + (selectedBuilding.lvl + 1);

				butBuyText.transform.parent.gameObject.SetActive (true);
				butBuyText.transform.parent.GetComponent<Button>().interactable =
					FileBasedPrefs.GetInt ("money", 0) >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price;
				butBuyText.text = LanguageManager.Instance.GetTextValue ("ui_updBut");
				butPriceText.text = selectedBuilding.levels[selectedBuilding.lvl].price == 0 ? "0" : string.Format ("{0:0,0}", selectedBuilding.levels[selectedBuilding.lvl].price) + " " + LanguageManager.Instance.GetTextValue ("ui_coinsCaps");
				if (FileBasedPrefs.GetInt ("money", 0) >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price) {
					butBuyText.color = new Color (0.8f, 0.8f, 0.8f);
					butPriceText.color = new Color (0.8f, 0.8f, 0.8f);
				} else {
					butBuyText.color = new Color (0.4f, 0.4f, 0.4f);
					butPriceText.color = new Color (0.4f, 0.4f, 0.4f);
				}

			} else {
				butBuyText.transform.parent.gameObject.SetActive (false);
				if (selectedBuilding.updType == Building.UpdTypes.numeric) updText.text = "+" + (selectedBuilding.lvl * 3) + LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + "_value");
				else updText.text = LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + (selectedBuilding.lvl - 1));

				updText.text = LanguageManager.Instance.GetTextValue ("ui_skills_max");
			}
		}

		// Reloads the selected building after the panel is filled.
		selectedBuilding.LoadBuilding ();
	}

	/// <summary>
	/// Gems are charged only for the first purchase of a FirstByGems building; every upgrade costs
	/// coins. Affordability is checked again here rather than trusted from the button state. The
	/// order is: pay, raise the level, reload all buildings, then refresh the panel, icon and money
	/// text.
	/// </summary>
	public void ButBuy () {
		bool byFirstGems = buildingsDB[selectedIndex].FirstByGems && buildingsDB[selectedIndex].lvl == 0;
		int price = byFirstGems ? buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].gems :
			buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price;
		if (byFirstGems ? FileBasedPrefs.GetInt ("gems", 0) >= price : FileBasedPrefs.GetInt ("money", 0) >= price) {
			if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
			if (byFirstGems) FileBasedPrefs.SetInt ("gems", FileBasedPrefs.GetInt ("gems", 0) - price);
			else FileBasedPrefs.SetInt ("money", FileBasedPrefs.GetInt ("money", 0) - price);
			buildingsDB[selectedIndex].UpBuilding ();
			UpdateBuildStates ();
			ButtBuilding (selectedIndex);
			ButtBuildingAnimation (selectedIndex);
			UpdateMoneyText ();
		}
	}

	private void UpdateBuildStates () {
		foreach (Building b in buildingsDB)
			b.LoadBuilding ();
	}

	/// <summary>
	/// The button is found by name and disabled so that repeated presses do not start more loads.
	/// guildLvl is the sum of building levels, e.g. 3 + 2 + 0 = 5, and Start reads it for the
	/// autosave rule.
	/// </summary>
	public void ButNext () {
		GameObject.Find("ButtonNext").GetComponent<Button>().interactable = false;
		Fading.LoadScene("characters", false, false);
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
		int guildLvlInt=0;
		foreach(Building b in buildingsDB) {
			guildLvlInt += b.lvl;
		}
		FileBasedPrefs.SetInt("guildLvl", guildLvlInt);
	}

	/// <summary>
	/// Clears both stores, including the gold timestamp in PlayerPrefs, and reloads the main menu.
	/// </summary>
	public void ButResetAll () {
		FileBasedPrefs.DeleteAll ();
		PlayerPrefs.DeleteAll ();

		Fading.LoadScene("mainMenu", true, false);
	}

	/// <summary>
	/// Focus is cleared while the reset warning is open and returns to the settings default when it
	/// closes.
	/// </summary>
	public void ButResetWarning (bool show) {
		Warning.SetActive(show);
		ES.SetSelectedGameObject(show ? null : SettingsManager.Instance.def_settings);
	}

	/// <summary>
	/// Starts authentication when needed with a callback that does nothing, then opens the
	/// achievements UI straight away without waiting for it.
	/// </summary>
	public void ShowAchievements () {
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate (delegate (bool authenticated) {
			});
		} Social.ShowAchievementsUI ();
	}

	public void ShowLeadership () {
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate (delegate (bool authenticated) {
			});
		}

		Social.ShowLeaderboardUI ();
	}

	/// <summary>
	/// Opening settings switches the input state; closing does not, so callers have to set it.
	/// Building buttons and the Help button are disabled while settings are open.
	/// </summary>
	public void ShowSettings (bool show) {
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
		if(show) UpdateDefGamepad(ScreenStates.settings, false);
		SettingsGO.SetActive (show);
		foreach (Button b in buildButtonsDB) b.enabled = !show;
		FindObjectOfType<Help> ().GetComponentInChildren<Button> ().enabled = !show;
	}

	/// <summary>
	/// The first visit, with invite at 0, shows the invite window; later visits open the community
	/// screen after 0.1 s realtime.
	/// </summary>
	public void Comunity () {
		if (CheckInvite ()) {
			ShowInvite (true);
            UpdateDefGamepad(ScreenStates.comun, false);
        } else {
			StartCoroutine(ComunityCoroutine());
		}
	}

	private IEnumerator ComunityCoroutine() {
		yield return new WaitForSecondsRealtime (0.1f);
		SetComunityScreen.SetActive (true);
		UpdateDefGamepad(ScreenStates.comun, false);
	}

	/// <summary>
	/// Index -1 picks a site from the language, with lang 1 choosing siteVK and any other value
	/// siteFB; 0–3 open fixed pages. The 25 gem reward is paid once, guarded by invite becoming -1,
	/// even for an index that opens nothing.
	/// </summary>
	public void ComunityConfirm (int index=-1) {
		switch(index) {
			case -1:
                Application.OpenURL("https://" + (FileBasedPrefs.GetInt("lang") == 1 ? siteVK : siteFB));
                break;
			case 0:
				Application.OpenURL ("https://www.facebook.com/PocketRogues");
				break;
			case 1:
				Application.OpenURL ("https://vk.com/pocketrogues");
				break;
			case 2:
				Application.OpenURL("https://4pda.ru/forum/index.php?showtopic=802454");
				break;
			case 3:
				Application.OpenURL("https://www.reddit.com/r/pocketrogues/");
				break;
		}
		if (FileBasedPrefs.GetInt ("invite", 0) != -1) {
			FileBasedPrefs.SetInt ("gems", FileBasedPrefs.GetInt ("gems", 0) + 25);
			UpdateMoneyText ();
			FileBasedPrefs.SetInt ("invite", -1);
		}
		CheckInvite ();
		InviteWindow.SetActive (false);

		SetComunityScreen.SetActive (false);
		UpdateDefGamepad(ScreenStates._default, false);
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
	}

	public void ComunityClose () {
		SetComunityScreen.SetActive (false);
		UpdateDefGamepad(ScreenStates._default, false);
        if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
	}

	/// <summary>
	/// The first call, with rate at 0, shows the rate invite; after that it goes straight to
	/// SupportConfirm.
	/// </summary>
	public void SupportMessage () {
		if (CheckRateInvite ()) {
			ShowRateInvite (true);
		} else {
			SupportConfirm ();
		}
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
	}

	/// <summary>
	/// Only marks rate as answered with -1 and closes the window; no reward is given.
	/// </summary>
	private void SupportConfirm () {
		if (FileBasedPrefs.GetInt ("rate", 0) != -1) {
			FileBasedPrefs.SetInt ("rate", -1);
		}
		CheckRateInvite ();
		InviteRateWindow.SetActive (false);
	}

	public void ButtonShowExitWarning () {
		ExitWindow.SetActive (true);
		UpdateDefGamepad(ScreenStates.exit, false);
	}

	public void ExitCancel () {
		ExitWindow.SetActive (false);
		UpdateDefGamepad(ScreenStates._default, false);
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
	}

	/// <summary>
	/// Saves prefs and shuts down the Steam API before quitting.
	/// </summary>
	public void ExitButton () {
		if (SFX) SFX.PlaySFX (UI_effect, SFX.transform.position);
		Debug.Log ("EXIT");
		FileBasedPrefs.ManualySave ();
		SteamAPI.Shutdown ();
		Application.Quit ();
	}

	/// <summary>
	/// Also saves when the application closes without going through ExitButton.
	/// </summary>
	private void OnApplicationQuit () {
		FileBasedPrefs.ManualySave ();
	}
}
