/*
 * Runs one dungeon, town, shop or boss-arena scene as a singleton MonoBehaviour, and keeps run
 * progress in FileBasedPrefs keys. Awake wires scene references, picks music, loads prefs and
 * records the run's starting baselines. Start shows the floor title and schedules the quest
 * notice. After that, Update and FixedUpdate tick every registered mob AI, drain the money counter
 * and route input by screenState. ChangeState sets Time.timeScale and panel visibility for each
 * screen state, and most menu methods go through it. Kills flow into CheckMobsOnFloor, which
 * detects a cleared floor; player death flows into ReloadDungeon, which leads either to a
 * resurrection or to the DeathScreen tally, and leaving calls SavePrefs then ExitPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public partial class GameManager : MonoBehaviour {
  /// <summary>
  /// Assigned in Awake to the GameManager that woke most recently; the rest of the game reaches the
  /// manager through this static.
  /// </summary>
  public static GameManager Instance;
  /// <summary>
  /// MAP and PLAYER_INPUT never stay in screenState: ChangeState sends them straight on to OTHER
  /// and GAME.
  /// </summary>
  public enum ScreenStates {GAME, PAUSE, INVENTORY, DEATHSCREEN, INPUT_SETTINGS, OTHER, MAP, PLAYER_INPUT}
  public ScreenStates screenState;

		/// <summary>
		/// Each value's index selects the matching entry of settinsScreens and settinsButtons in
		/// UpdateSettingsScreen.
		/// </summary>
		public enum SettingsStates {MAIN, INPUT, SOUND}
		public SettingsStates setState;

		/// <summary>
		/// The index is saved as "input". ChangeInputType treats 2 and 3 (GAMEPAD and PC) as the
		/// gamepad-style UI branch and 0 and 1 as the ones with their own inputGO panel.
		/// </summary>
		public enum InputTypes {STICK, ARROWS, GAMEPAD, PC, _ALL}
		public InputTypes inputType;

	public bool isTutorial;

	public bool ShowLocationTitle = true;

	public bool petsCanTeleport = true;

	public Vector2 resolution = new Vector2(1280, 800);

	/// <summary>
	/// Prefab created in Awake only when the scene has no MusicController. Awake then looks a
	/// MusicController up again straight away, so this prefab must bring one along.
	/// </summary>
	public GameObject CAMERA;
	public GameObject AudioListenerGO;

	[Header("Usable Objects")]
	public Button UseButton;
	public Text UseButtonText;
	public Text UseButtonTextTip;
	/// <summary>
	/// Only one of usableObjectTarget and itemDropTarget is set at a time: SetIUO clears the drop
	/// and UO_GetItem clears the usable object. UseIUO acts on whichever one is set.
	/// </summary>
	public UsableObject usableObjectTarget;
  public GameObject TextBox;

  [Header("Misc")]
  public Text curMoneyText;
  public Text moneyModText;
  /// <summary>
  /// Cached in Awake from moneyModText; Update and AddMoney drive its "Up" and "Update" parameters.
  /// </summary>
  Animator moneyModAnim;

  public Text messageText;
  Animator messageAnim;

  public Text locationName;
  public Text locationNameDeath;
  public Text locationCleared;

  /// <summary>
  /// The true balance is curMoney + moneyMod. Gains and costs land in moneyMod first, and Update
  /// moves them into curMoney a step at a time, so SavePrefs and DeathScreen always use the sum.
  /// </summary>
  public int curMoney;
  public int moneyMod;
  /// <summary>
  /// Read back from the "moneyDefault" pref in DeathScreen. Awake stores that pref at the start of
  /// a run, so the difference from it is the money gained this run.
  /// </summary>
  int moneyDefault;
  public int gemsDefault;
  public int curGems;
  public int curDungLvl = 1;
  /// <summary>
  /// Set by LoadPrefs to the lvl of the scene's Boss when BossArena is on and a Boss exists, and to
  /// 0 otherwise.
  /// </summary>
  public int curBossLvl;

  public Locations location;
  /// <summary>
  /// When set, Awake builds a WorldGrid from the two fields below, the camera is not given control,
  /// save-and-exit is disabled, and floor titles leave out the level number.
  /// </summary>
  public bool BossArena;
  public Vector2 bossArenaMinPosition;
  public Vector2 bossArenaGridSize;

  public Character playerChar;

  /// <summary>
  /// Update does not drain moneyMod until Time.time passes this. AddMoney pushes it 0.5 s ahead on
  /// every gain, so the counter pauses briefly after each pickup.
  /// </summary>
  float nextMoney;
  /// <summary>
  /// While true, OnApplicationQuit also runs ExitPrefs and ends the run. ButtonSaveAndExit clears
  /// it, and so does losing focus in Ultimate mode; regaining focus sets it again.
  /// </summary>
  bool deleteKey = true;

  [HideInInspector] public List<GameObject> bloodsGo = new List<GameObject>();
  /// <summary>
  /// AddMob fills this and mobsAI together. Only mobsGo decides whether a floor is clear, while
  /// Update and FixedUpdate tick the AIs in mobsAI.
  /// </summary>
  public List<GameObject> mobsGo = new List<GameObject>();
  public List<AIController> mobsAI = new List<AIController>();
  /// <summary>
  /// Pool of special items that CreateLoot can drop. An entry is removed once it has been dropped,
  /// so each one drops at most once per floor.
  /// </summary>
  public List<ItemDrop> dropOnThisFloor;

  public GameObject gemGo;
  /// <summary>
  /// Chance per CreateLoot call of rolling an item from dropOnThisFloor; 0.005 is about one roll in
  /// 200 mob deaths that already carry loot.
  /// </summary>
  public float chanceGenerate = 0.005f;

  /// <summary>
  /// Total of counted mobs on the floor, excluding those flagged uncheckInGM. It is the "of" figure
  /// in the mob counter and decides in DeathScreen whether the current floor counts as unfinished.
  /// </summary>
  public int mobsCount;
  public bool floatValues;
  public Vector2 mouseWorldPosition;

	[Header("UI")]
  public GameObject StairsArrow;
  public GameObject PauseGO;
  public GameObject InventoryGO;

  public Animator DeathScreenAnim;

  /// <summary>
  /// Result rows that DeathScreen fills in order, one for each section it shows (skills, money,
  /// items, gems, floors). Sections with nothing to show are skipped, so rows are used in order
  /// without gaps.
  /// </summary>
  public Text[] deathResults;

  public Button ButRes;
  public Button ButLeave;

  public GameObject LeaveWarning;

  public GameObject HelloWorldGo;

  public GameObject SaveWarning;
  public Button ButtonExitAndSave;
  public PetUI_container PetUI;

  public GameObject BlackScreen;

  UI_RightTopBar rightBar;

	[Header("Settings")]
	public bool toMouseRotation;
	public bool autoTarget = false;
	public bool cursorTarget;
	public GameObject SettingsGO;
		public Image ButENGLISH;
		public Image ButRUSSIAN;
		public GameObject[] settinsScreens;
		public Animator[] settinsButtons;
		public Slider brightnessSlider;
		public Image[] inputTypesButtons;
		public GameObject[] inputTypesScreens;
		public GameObject[] inputGO;
		public Toggle toggleImEffects;
		public Toggle toggleShowFPS;
		public Toggle togglePopups;
		public Toggle toggleHideUI;
		public Toggle toggleMinUI;
		public Toggle toggleHideUI2;
		public Toggle toggleMinUI2;
		public bool MobsCounter;
		public Toggle toggleCamOffset;
		public Toggle toggleFPS_limit;
		public Toggle toggleCamShake;
		public Toggle toggleFloats;
		public Toggle toggleDirArrow;
		public Toggle toggleAutoTarget;
		public Toggle toggleMouseTarget;
		public Toggle toggleTargetCursor;
		public Slider sliderSensivity;
		public Slider sliderArrowsSize;
		public Slider sliderCamSmooth;
		public Slider sliderCamScroll;
  public Text mobCountText;

  public InventoryManager Inventory;
  public GameObject InvNew;

  public GameObject HealButton;

  public TutorialManager Tutor;

  [Header("Audio")]
  public AudioClip[] ScoreSound;
  public AudioClip UseStairsSFX;
  public AudioClip ShowFloorNameSound;
  public SFXController SFX;

  public PlayerInputManager PIM;

  public bool showFPS;
  public Text fpsText;
  /// <summary>
  /// Length of one FPS averaging window in seconds. accum, frames and timeleft hold the running
  /// window that Update fills and resets.
  /// </summary>
  float updateInterval = 0.5f;

  float accum;
  int frames;
  float timeleft;

  public Debuff AttackDebuff;

  public WorldGrid WG;
  AnalyticsManager analyticsManager;
  public QuestManager QM;

  [HideInInspector] public Door doorObj;
  public int activeLoot;

  public Dictionary <Vector4, bool> raycastsCash;

	[Header("Gamepad")]
  public SettingsManager settings;
  public GameObject DefPause;
  public GameObject DefInventory;
  public GameObject PauseMenuContainer;
  public Image B_Long;

  EventSystem ES;

  /// <summary>
  /// Set in Start. CheckMobsOnFloor compares the time since then with 45 s for a fast-clear
  /// achievement.
  /// </summary>
  float timeFloorStart;
  /// <summary>
  /// Set by mouse presses on the death screen. Each DeathScreen count-up loop consumes it to jump
  /// straight to its final figure.
  /// </summary>
  bool InputPress;

  /// <summary>
  /// Track a held Confirm in GAME state: holding it for 1 s while HealButton is shown heals, and a
  /// release under 0.2 s uses the current target.
  /// </summary>
  float b_time;
  bool b_press;

	[Header("Other")]
  string format;

  [HideInInspector] public bool showInvNew;
  public bool deathOnce;

  ItemDrop itemDropTarget;

  public GameObject HiringScreen;
  public Creature hiringPet;

  MovementArrows MA;
  public CameraController CC;

  public Slider skillsButtonsSize;
  public Slider skillsButtonsAlpha;
  public Text skillsButtonsSizeText;
  public Text skillsButtonsAlphaText;
  public GameObject stickSetComplete;
  public Image[] skillsButtons;
  public Image[] skillsButtonsIcons;
  public float defaultSkillScale;
  public float defaultSkillAlpha;

  [Header("CHEATS")]
  public bool showCheats;
  public Toggle imTog;
  public Toggle opTog;

  /// <summary>
  /// The order matters here: Instance and cached references come first, music is settled before
  /// anything reads MusicController, and LoadPrefs activates the settings sub-screens before
  /// settings.Awake runs.
  /// </summary>
  void Awake () {
		Instance = this;
    PIM = GetComponent <PlayerInputManager>();
    analyticsManager = FindObjectOfType<AnalyticsManager>();

    rightBar = GetComponentInChildren <UI_RightTopBar>();

    ES = FindObjectOfType <EventSystem>();

    raycastsCash = new Dictionary<Vector4, bool>();

    // Creates the camera prefab when no music controller exists yet, so the lookup that follows
    // finds the one that came with it.
    if (FindObjectOfType<MusicController>() == null) {
      Instantiate(CAMERA);
    }

    // Music is only chosen when the controller is idle (NONE); otherwise whatever the previous
    // scene left playing carries on. Catacombs, crypt and any unlisted location fall to DUNGEON.
    if (FindObjectOfType<MusicController>().MusicState == MusicController.MUSIC_STATE.NONE) {
      switch (location) {
        case Locations.catacombs:
        case Locations.crypt:
        default:
          MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
          break;
        case Locations.catacombsBoss:
        case Locations.prisonBoss:
        case Locations.altarBoss:
          MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
          break;
        case Locations._shop:
        case Locations.town:
          MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.CAMP);
          break;
        case Locations._ambush:
          MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON_EVENT);
          break;
      }

      // Init runs on the MusicController under the CameraController, after its state has been set
      // above.
      FindObjectOfType<CameraController>().GetComponentInChildren<MusicController>().Init();
    }

    FindObjectOfType<CameraController>().enabled = true;

    QM = FindObjectOfType<QuestManager>();

    LeaveWarning.SetActive(false);

    SaveWarning.SetActive(false);
    // The exit-and-save label is localized first. With "Ultimate" at 0 a grey note is appended and
    // the button is disabled; only otherwise is the boss-arena note checked, so at most one note
    // appears. UpdateTranslation repeats these rules because it rewrites the label.
    ButtonExitAndSave.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_exitSave");

    if (FileBasedPrefs.GetInt("Ultimate", 0) == 0) {
      var g = ButtonExitAndSave.GetComponentInChildren<Text>();
      g.text += "\n<size=18><color=GREY>" + LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate") + "\n</color></size>";
      ButtonExitAndSave.interactable = false;
    } else
    if (BossArena) {
      var g = ButtonExitAndSave.GetComponentInChildren<Text>();
      g.text += "\n<size=18><color=GREY>" + LanguageManager.Instance.GetTextValue("ui_exitSaveBossArena") + "\n</color></size>";
      ButtonExitAndSave.interactable = false;
    }

    // Makes sure "CurLocation" exists, with a default of 0.
    if (!FileBasedPrefs.HasKey("CurLocation")) {
      FileBasedPrefs.SetInt("CurLocation", 0);
    }

    UseButton.gameObject.SetActive(false);

    moneyModAnim = moneyModText.GetComponent <Animator>();
    messageAnim = messageText.GetComponent <Animator>();

    DeathScreenAnim.gameObject.SetActive(false);

    // LoadPrefs restores money, depth, gems and language and activates every settings panel;
    // settings.Awake then runs, and the settings root is hidden afterwards.
    LoadPrefs();
    settings.Awake();

    SettingsGO.SetActive(false);

    HealButton.SetActive(false);

    stickSetComplete.SetActive(false);

    CheckDoors();

    // "FirstAwakeTime" is written only while "FirstAwake" is 0, and ExitPrefs resets that flag to
    // 0 at the end of a run.
    if (FileBasedPrefs.GetInt("FirstAwake", 0) == 0) {
      FileBasedPrefs.SetFloat("FirstAwakeTime", Time.time);
    }

    // The arena grid is sized from bossArenaGridSize and placed at bossArenaMinPosition, both cast
    // to int; for example a size of (20.7, 10) gives InitGrid(20, 10).
    if (BossArena) {
      WG = GetComponent <WorldGrid>();
      WG.InitGrid((int)bossArenaGridSize.x, (int)bossArenaGridSize.y);
      WG.GenerateGrid((int)bossArenaMinPosition.x, (int)bossArenaMinPosition.y,
        (int)bossArenaGridSize.x, (int)bossArenaGridSize.y);
    } else {
      FindObjectOfType<CameraController>().controled = true;
    }

    PetUI = GetComponentInChildren <PetUI_container>();

    // Color.clear means "no override". Any other cameraAmbient from the GenerationManager replaces
    // the SFRenderer ambient light.
    if (GetComponentInChildren<GenerationManager>().cameraAmbient != Color.clear) {
      FindObjectOfType<SFRenderer>().ambientLight = GetComponentInChildren<GenerationManager>().cameraAmbient;
    }

    // Restores the new-item badge flag, which FixedUpdate turns into the InvNew object's
    // visibility.
    showInvNew = FileBasedPrefs.GetInt("NewItem", 0) == 1;

    // Looked up by the "Player" tag. If no player exists yet, Update retries the lookup every
    // frame.
    if (GameObject.FindGameObjectWithTag("Player")) {
      playerChar = GameObject.FindGameObjectWithTag("Player").GetComponent <Character>();
      ChangeImEffects();

      // "newDungeon" at 0 marks the first floor of a run. The player level and money are stored as
      // baselines for the DeathScreen gains, and the flag is set to 1 so later floors keep them;
      // ExitPrefs resets it.
      if (FileBasedPrefs.GetInt("newDungeon", 0) == 0) {
        FileBasedPrefs.SetInt("skillsDefault", playerChar.lvl);
        FileBasedPrefs.SetInt("moneyDefault", curMoney);
        FileBasedPrefs.SetInt("newDungeon", 1);

        if (analyticsManager) {
          analyticsManager.StartTimer();
        }
      }
    }
  }

  void Start() {
    // Toggling the inventory on and off a few times lets its children run their Awake and OnEnable
    // before the player opens it.
    for (int i = 0; i < 5; i++) {
      InventoryGO.SetActive(true);
      InventoryGO.SetActive(false);
    }

    // The title is the localized "locations_" plus enum name, then, outside the boss arena, the
    // short level label and curDungLvl; the same string is rebuilt for the pause and death
    // screens.
    locationName.text = LanguageManager.Instance.GetTextValue("locations_" + location.ToString()) + (BossArena ? string.Empty : " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + curDungLvl);

    // The greeting shows only in town, only when its object exists, and only if it has never been
    // shown and no raid has finished. Time runs at 0.025 rather than 0, and the state is left
    // unchanged until HelloWorldClose calls ChangeState(GAME).
    if (location == Locations.town && HelloWorldGo != null && FileBasedPrefs.GetInt("helloWorld", 0) == 0 && FileBasedPrefs.GetInt("maxRaids", 0) == 0) {
      HelloWorldGo.SetActive(true);
      Time.timeScale = 0.025f;
      FileBasedPrefs.SetInt("helloWorld", 1);
      ES.SetSelectedGameObject(HelloWorldGo.GetComponentInChildren<Button>().gameObject);
    } else {
      if (HelloWorldGo != null) {
        HelloWorldGo.SetActive(false);
      }

      ChangeState(ScreenStates.GAME);
    }

    // Per-floor clear flag. CheckMobsOnFloor sets it to 1 and DeathScreen reads it to decide
    // whether this floor counts.
    FileBasedPrefs.SetInt("thisIsClear", 0);
    timeFloorStart = Time.time;
    timeleft = updateInterval;

    if (location == Locations._shop) {
      FindObjectOfType<PlayerController>().LoadPets();
    }

    // Invoke runs on scaled time, so the 0.6 s title delay and the next 3 s quest delay both
    // stretch while the greeting holds timeScale at 0.025.
    Invoke("StartInv1", 0.6f);
    SFX = SFXController.Instance;

    if (!BossArena) {
      // Snaps the camera onto the player everywhere except the boss arena, where the camera is not
      // given control.
      CameraController.Instance.transform.position = GameObject.FindGameObjectWithTag("Player").transform.position;
    }
  }

  void StartInv1() {
    if (ShowLocationTitle) {
      ShowMessage(LanguageManager.Instance.GetTextValue("locations_" + location.ToString()) + (BossArena ? string.Empty : " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + curDungLvl), ShowFloorNameSound);
    }

    Invoke("StartInv2", 3f);
  }

  void StartInv2() {
    // Reports arrival on this floor to quests, keyed by the location name and floor number.
    QM.SendCondition(QuestTypes.MOVE_TO_FLOOR, location.ToString(), curDungLvl);
  }

  public void HelloWorldClose() {
    // Undoes the greeting's slowed time and returns to normal play.
    HelloWorldGo.SetActive(false);
    Time.timeScale = 1f;
    ChangeState(ScreenStates.GAME);
  }

  /// <summary>
  /// Handles the FPS readout, death-screen input, mob AI ticks, the money drain and per-state
  /// input, in that order. Only the gamepad press on the death screen returns early and skips the
  /// rest of the frame.
  /// </summary>
  void Update() {
    if (fpsText != null) {
      timeleft -= Time.deltaTime;
      // Since Time.deltaTime is scaled, timeScale/deltaTime is roughly the real frame rate. At 60
      // FPS with timeScale 0.5, deltaTime is 1/120 and each frame adds 60.
      accum += Time.timeScale/Time.deltaTime;
      ++frames;

      if (!fpsText.gameObject.activeInHierarchy) {
        fpsText.gameObject.SetActive(true);
      }

      // At the end of each 0.5 s window the average sets the text and its colour: under 10 red,
      // under 25 yellow, otherwise green. For example, 30 frames summing 1500 give 50, shown
      // green.
      if (timeleft <= 0.0) {
        float fps = accum / frames;

        if (showFPS) {
          format = string.Format("{0:F0}", fps);
          fpsText.text = format;

          if (fps < 10) {
            fpsText.color = Color.red;
          } else {
            if (fps < 25) {
              fpsText.color = Color.yellow;
            } else {
              fpsText.color = Color.green;
            }
          }
        } else {
          fpsText.text = string.Empty;
        }

        timeleft = updateInterval;
        accum = 0.0f;
        frames = 0;
      }
    }

    // On the death screen the mouse button state feeds InputPress for skipping the tally. Gamepad
    // button 0 or 1 leaves only if the Leave button is visible, but the frame ends early either
    // way.
    if (screenState == ScreenStates.DEATHSCREEN) {
      if (Input.GetMouseButtonDown(0)) {
        InputPress = true;
      } else
      if (Input.GetMouseButtonUp(0)) {
        InputPress = false;
      }

      if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.JoystickButton1)) {
        if (ButLeave.gameObject.activeInHierarchy) {
          ButtonLeave();
        }

        return;
      }
    }

    // Mob AI runs from here rather than in each mob's own Update. Destroyed or inactive entries
    // are skipped but are not removed here.
    for (int i = 0; i < mobsAI.Count; i++) {
      if (mobsAI[i] && mobsAI[i].gameObject.activeInHierarchy) {
        mobsAI[i]._creature.UpdateTick();
      }
    }

    if (!playerChar && GameObject.FindGameObjectWithTag("Player")) {
      playerChar = GameObject.FindGameObjectWithTag("Player").GetComponent <Character>();
    }

    // Moves one unit per frame, or a tenth of moneyMod while its size is over 100, keeping the
    // sign. For example, 250 moves 25 and leaves 225, then 22 moves; once at 100 or below it goes
    // one per frame. curMoney + moneyMod stays constant throughout.
    if (moneyMod != 0 && Time.time > nextMoney) {
      curMoney += (int)Mathf.Sign(moneyMod) * (Mathf.Abs(moneyMod) > 100 ? Mathf.Abs(moneyMod) / 10 : 1);
      moneyMod -= (int)Mathf.Sign(moneyMod) * (Mathf.Abs(moneyMod) > 100 ? Mathf.Abs(moneyMod) / 10 : 1);
    }

    // The "Up" flag is only set while the counter's grandparent panel is active.
    if (moneyModText.transform.parent.parent.gameObject.activeInHierarchy) {
      moneyModAnim.SetBool("Up", moneyMod != 0);
    }

    // Values under 10 skip the "0,0" pattern, which would pad 5 as "05"; larger values get group
    // separators, so 1234 shows as "1,234" under an English culture.
    curMoneyText.text = curMoney < 10 ? curMoney.ToString() : string.Format("{0:0,0}", curMoney);
    // Positive values get a "+" prefix; negative values already carry their sign, and 0 shows as
    // "0".
    moneyModText.text = (moneyMod > 0 ? "+" : string.Empty) + moneyMod.ToString();

    
    if (screenState == ScreenStates.INVENTORY) {
      // In the inventory, the Inventory key or Escape closes it again.
      if (KeyBinding.GetButtonDown((int)AllButtons.Inventory, false) || Input.GetKeyDown(KeyCode.Escape)) {
        ShowInventory(false);
      }
    } else
    if (screenState == ScreenStates.PAUSE) {
      // Back presses close only the innermost open layer: the settings warning, then settings
      // unless the key-binding screen is open, then the leave warning, the save warning and the
      // hiring screen. With none of these open the press does nothing.
      if (KeyBinding.GetButtonDown((int)AllButtons.Pause, false) || KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, false) || Input.GetKeyDown(KeyCode.Escape)) {
        if (SettingsGO.activeInHierarchy) {
          if (SettingsManager.Instance.warningGo.activeInHierarchy) {
            SettingsManager.Instance.WarningClose();
          } else if (!SettingsManager.Instance.inp_keyBindingScreen.activeInHierarchy) {
            ShowSettings(false);
          }
        } else if (LeaveWarning.activeInHierarchy) {
          ButtonLeaveWarning(false);
        } else if (SaveWarning.activeInHierarchy) {
          ButtonSaveAndExitCancel();
        } else if (HiringScreen.activeInHierarchy) {
          ShowHiringScreen(false);
        }
      } else if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, false)) {
        if (LeaveWarning.activeInHierarchy) {
          ButtonLeave();
        } else if (SaveWarning.activeInHierarchy) {
          ButtonSaveAndExit();
        } else if (SettingsManager.Instance.warningGo.activeInHierarchy) {
          SettingsManager.Instance.WarningConfirm();
        }
      }
    } else
    if (screenState == ScreenStates.GAME) {
      // Pause or Escape opens the pause menu; only if neither was pressed does the Inventory key
      // open the inventory, so at most one opens per frame.
      if (KeyBinding.GetButtonDown((int)AllButtons.Pause, false) || Input.GetKeyDown(KeyCode.Escape)) {
        ShowPauseMenu(true);
      } else
      if (KeyBinding.GetButtonDown((int)AllButtons.Inventory, false)) {
        ShowInventory(true);
      }

      // The long-press logic runs only while no UI element is selected; otherwise the timer and
      // fill are reset every frame.
      if (ES.currentSelectedGameObject == null) {
        //BUTTON LONG PRESS
        if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, false)) {
          b_press = true;
          B_Long.fillAmount = 0;
          b_time = 0;
        } else
        if (KeyBinding.GetButtonUp((int)AllButtons.Confirm, false)) {
          b_press = false;
          B_Long.fillAmount = 0;
        }

        // b_time grows only while HealButton is shown. At 1 s HealMe hides the button, which stops
        // the growth; before that the fill shows progress, for example 0.4 s shows 0.4.
        if (b_press) {
          if (HealButton.activeInHierarchy) {
            b_time += Time.deltaTime;

            if (b_time >= 1f) {
              HealMe();
            } else {
              B_Long.fillAmount = b_time;
            }
          }
        } else {
          // This release branch runs only after b_press has been cleared, which happens in the
          // same frame as GetButtonUp above; b_time still holds the press's length here.
          if (KeyBinding.GetButtonUp((int)AllButtons.Confirm, false)) {
            if (usableObjectTarget || itemDropTarget) {
              // When HealButton is hidden b_time stays 0, so any press length counts as a tap.
              // When it is shown, a 0.15 s tap uses the target and a 0.5 s press does nothing on
              // release.
              if (UseButton.interactable && b_time < 0.2f) {
                UseIUO();
              }
            }
          }
          // The press state is cleared on every frame without a press, so the next press starts
          // from zero.
          b_press = false;
          B_Long.fillAmount = 0;
          b_time = 0;
        }
      }  else {
        b_press = false;
        B_Long.fillAmount = 0;
        b_time = 0;
      }
    } else if (screenState == ScreenStates.OTHER) {
      // In OTHER state, Attack_Str or Cancel closes the hiring screen first, otherwise the text
      // box, otherwise the full-screen map.
      if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, false) || KeyBinding.GetButtonDown((int)AllButtons.Cancel, false)) {
        if (HiringScreen.activeInHierarchy) {
          ShowHiringScreen(false);
        } else {
          if (TextBox.activeInHierarchy) {
            HelpClose();
            return;
          }

          if (rightBar.MapFullscreen.gameObject.activeInHierarchy) {
            rightBar.ShowMapScreen(false);
            return;
          }
        }
      } else if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, false)) {
        if (HiringScreen.activeInHierarchy) {
          // On the hiring screen Confirm buys only when a pet is selected and curMoney covers its
          // mobPrice; elsewhere it closes the same layers as the back press.
          if (hiringPet && curMoney >= hiringPet.mobPrice) HiringBuy();
        } else {
          if (TextBox.activeInHierarchy) {
            HelpClose();
            return;
          }

          if (rightBar.MapFullscreen.gameObject.activeInHierarchy) {
            rightBar.ShowMapScreen(false);
            return;
          }
        }
      }
    }
  }

  /// <summary>
  /// Runs at the physics rate: keeps the new-item badge in step with showInvNew, refreshes the mob
  /// counter and runs FixedUpdateTick on live mob AIs.
  /// </summary>
  void FixedUpdate () {
    
		if (!InvNew.activeInHierarchy && showInvNew) {
      InvNew.SetActive(true);
    } else
		if (InvNew.activeInHierarchy && !showInvNew) {
      InvNew.SetActive(false);
    }

    // Shows "remaining/total", for example "7/12", only when the counter is enabled, mobs remain
    // and this is not the boss arena; otherwise the text is blanked.
    if (MobsCounter && mobsGo.Count > 0 && !BossArena) {
      mobCountText.text = mobsGo.Count + "/" + mobsCount;
    } else {
      mobCountText.text = string.Empty;
    }

    for (int i = 0; i < mobsAI.Count; i++) {
      if (mobsAI [i] && mobsAI [i].gameObject.activeInHierarchy) {
        mobsAI [i].FixedUpdateTick ();
      }
    }
  }

  /// <summary>
  /// Restores run state from prefs: money, depth (default 1), current and total gems, and language.
  /// curBossLvl comes from the scene's Boss only in the boss arena.
  /// </summary>
  void LoadPrefs () {
    curMoney = FileBasedPrefs.GetInt("money", 0);
    curDungLvl = FileBasedPrefs.GetInt("curDeep", 1);
    curBossLvl = BossArena && FindObjectOfType<Boss> () ? FindObjectOfType<Boss> ().lvl : 0;
    curGems = FileBasedPrefs.GetInt("curGems", 0);
	  gemsDefault = FileBasedPrefs.GetInt("gems", 0);

		// ChangeLang also writes "lang" back and refreshes every active text.
		ChangeLang(FileBasedPrefs.GetInt("lang", 0));

		// A missing toggleShowFPS skips this block. Otherwise every settings screen, input panel
		// and input-type screen is switched on; UpdateSettingsScreen and ChangeInputType later
		// leave only the selected ones on.
		if (toggleShowFPS != null) {
			foreach (GameObject _go in settinsScreens) {
				_go.SetActive(true);
			}

			foreach (GameObject _go in inputGO) {
				_go.SetActive(true);
			}

			foreach (GameObject _go in inputTypesScreens) {
				_go.SetActive(true);
			}

			if (CC == null) {
				CC = FindObjectOfType<CameraController> ();
			}
		}
  }

  /// <summary>
  /// Restores skill button size and alpha, falling back to the Inspector defaults. Buttons use size
  /// + 0.5 and alpha − 0.2, icons use size and alpha + 0.3; for example size 1 and alpha 0.6 give
  /// buttons 1.5 / 0.4 and icons 1 / 0.9.
  /// </summary>
  public void LoadStickSettings() {
    skillsButtonsSize.value = FileBasedPrefs.GetFloat("butSkillScale", defaultSkillScale);
    skillsButtonsAlpha.value = FileBasedPrefs.GetFloat("butSkillAlpha", defaultSkillAlpha);
    skillsButtonsSizeText.text = skillsButtonsSize.value.ToString();
    skillsButtonsAlphaText.text = skillsButtonsAlpha.value.ToString();
    foreach (Image skillButton in skillsButtons) {
      skillButton.transform.localScale = new Vector3(
      skillsButtonsSize.value + 0.5f, skillsButtonsSize.value + 0.5f, skillsButtonsSize.value + 0.5f);
      skillButton.color = new Color(skillButton.color.r, skillButton.color.g, skillButton.color.b, skillsButtonsAlpha.value - 0.2f);
      // OnEnable is called by hand after each button is rescaled.
      skillButton.gameObject.GetComponent<UI_move>().OnEnable();
    }
    foreach (Image icon in skillsButtonsIcons) {
      icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, skillsButtonsAlpha.value + 0.3f);
      icon.transform.localScale = new Vector3(
      skillsButtonsSize.value, skillsButtonsSize.value, skillsButtonsSize.value);
    }
    stickSetComplete.SetActive(false);
  }

  /// <summary>
  /// Writes curMoney + moneyMod, so an undrained counter is not lost. The level is saved per class
  /// as "curPoints" plus the class number, then the prefs are flushed; playerChar must be set.
  /// </summary>
  public void SavePrefs () {
		FileBasedPrefs.SetInt("money", curMoney + moneyMod);
    FileBasedPrefs.SetInt("curGems", curGems);

    FileBasedPrefs.SetInt("curPoints" + (int)playerChar.charClass,  playerChar.lvl);

		FileBasedPrefs.ManualySave();
  }

  /// <summary>
  /// Ends a run. It counts the raid, clears the new-item and clears-list flags, updates depth and
  /// endless records, turns the inventory into gold and resets the run keys. ButtonLeave and
  /// OnApplicationQuit call it after SavePrefs, so the gold adds onto the money saved there.
  /// </summary>
  void ExitPrefs () {
    FileBasedPrefs.SetInt("maxRaids", FileBasedPrefs.GetInt("maxRaids", 0) + 1);
    FileBasedPrefs.SetInt("NewItem", 0);
    FileBasedPrefs.SetInt("clearsList", 0);

    // realDeep is zero-based, so +1 is the number of floors reached; realDeep 4 stores 5 when it
    // beats the current "maxDeep".
    if (FileBasedPrefs.GetInt("realDeep", 0) + 1 > FileBasedPrefs.GetInt("maxDeep", 0)) {
      FileBasedPrefs.SetInt("maxDeep", FileBasedPrefs.GetInt("realDeep", 0) + 1);
    }

    // In endless mode each location keeps its best clearFloors under the location name plus
    // "Endless".
    if (FileBasedPrefs.GetInt("Endless", 0) == 1) {
      if (FileBasedPrefs.GetInt("clearFloors", 0) > FileBasedPrefs.GetInt(location.ToString() + "Endless", 0)) {
        FileBasedPrefs.SetInt(location.ToString() + "Endless", FileBasedPrefs.GetInt("clearFloors", 0));
      }
    }

    // Checks a full-inventory achievement unless the "housewifely" key exists. Any exception is
    // swallowed so the exit carries on.
    try {
      if (SteamManager.Initialized) {
        if (playerChar.inventory.Count == (int)playerChar.invSize + playerChar.inv_mod) {
          if (!FileBasedPrefs.HasKey("housewifely")) {
            SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQHA");
          }
        }
      }
    } catch {}

    // Trash counts at full price, equipment at a fifth (integer division: 99 gives 19), and
    // non-passive usables at price × count, but only while their per-name pref is at most 1. For
    // example, trash 10, equipment 50 and 3 usables at 5 give 10 + 10 + 15 = 35. DeathScreen uses
    // the same formula.
    int totalGold = 0;

		for (int i = 0; i < playerChar.inventory.Count; i++) {
			if (playerChar.inventory[i] is SO_ItemTrash) {
        totalGold += playerChar.inventory[i].Price;
			} else if (playerChar.inventory[i] is SO_ItemEquip) {
        totalGold += playerChar.inventory[i].Price / 5;
			} else if (playerChar.inventory[i] is SO_ItemUsable) {
        if (!((SO_ItemUsable)playerChar.inventory[i]).passive && FileBasedPrefs.GetInt(playerChar.inventory [i].Name, 0) <= 1) {
          totalGold += playerChar.inventory[i].Price * ((SO_ItemUsable)playerChar.inventory[i]).count;
        }
			}
		}

    // The ternary applies to the whole sum, so money + totalGold is stored when above 0 and 0
    // otherwise; -20 + 5 stores 0.
    FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) + totalGold > 0 ? FileBasedPrefs.GetInt("money", 0) + totalGold : 0);

    // Resets the run keys and drops "SeedJSON", so no saved floor is resumed.
    FileBasedPrefs.SetInt("curDeep", 1);
    FileBasedPrefs.SetInt("clearFloors", 0);
    FileBasedPrefs.SetInt("newDungeon", 0);
    FileBasedPrefs.SetInt("realDeep", 0);
    FileBasedPrefs.SetInt("FirstAwake", 0);
    FileBasedPrefs.DeleteKey("SeedJSON");

    FileBasedPrefs.ManualySave();
  }

  /// <summary>
  /// Called once for each spawned AI. A null _creature is still counted; otherwise _creature is
  /// read as a Mob and counted unless uncheckInGM is set.
  /// </summary>
  public void AddMob (AIController ai) {
    mobsAI.Add(ai);
    mobsGo.Add(ai.gameObject);

    if (!(ai._creature) || !((Mob)ai._creature).uncheckInGM) {
      mobsCount++;
    }
  }

  /// <summary>
  /// Central state switch. GAME runs time at 1 and hides the pause, inventory, text box, full map
  /// and hiring screen; PAUSE freezes time, refreshes texts and floor stats and selects DefPause
  /// for gamepads; INVENTORY freezes time and opens tab 0; DEATHSCREEN, INPUT_SETTINGS and OTHER
  /// only freeze time.
  /// </summary>
  public void ChangeState (ScreenStates state) {
    screenState = state;

    switch (screenState) {
      case ScreenStates.GAME:
        Time.timeScale = 1;
        PauseGO.SetActive(false);
        InventoryGO.SetActive(false);
        TextBox.SetActive(false);

        if (rightBar) {
          rightBar.MapFullscreen.SetActive(false);
        }

        // The EventSystem is looked up again if the cached one is gone.
        if (!ES) {
          ES = FindObjectOfType <EventSystem>();
        }
        ES.SetSelectedGameObject(null);

        // ShowHiringScreen(false) only calls ChangeState(GAME) when the state is not already GAME,
        // and screenState was set above, so there is no recursion.
        ShowHiringScreen(false);
      break;

      case ScreenStates.PAUSE:
        Time.timeScale = 0;
        PauseGO.SetActive(true);
        PauseMenuContainer.SetActive(true);
        SettingsGO.SetActive(false);
        InventoryGO.SetActive(false);

        UpdateTranslation();
        // The pause screen shows the saved "clearFloors" count and a freshly built floor title.
        locationCleared.text = LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + FileBasedPrefs.GetInt("clearFloors", 0);
        locationName.text = LanguageManager.Instance.GetTextValue("locations_" + location.ToString()) + (BossArena ? string.Empty : " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + curDungLvl);

        ES.SetSelectedGameObject(DefPause);
      break;

      case ScreenStates.INVENTORY:
        Time.timeScale = 0;
        InventoryGO.SetActive(true);
        PauseGO.SetActive(false);
        GetComponentInChildren <InventoryTabs>().ChangeTab(0);

        ES.SetSelectedGameObject(DefInventory);
      break;

      case ScreenStates.DEATHSCREEN:
      case ScreenStates.INPUT_SETTINGS:
      case ScreenStates.OTHER:
        Time.timeScale = 0;
      break;

      // These two states recurse once, so screenState ends up as OTHER or GAME.
      case ScreenStates.MAP:
        ChangeState(ScreenStates.OTHER);
      break;

      case ScreenStates.PLAYER_INPUT:
        ChangeState(ScreenStates.GAME);
      break;
    }
  }

  /// <summary>
  /// Brings timeScale into line with screenState. GAME with time frozen unfreezes it and closes the
  /// panels; any other state with time at exactly 1 freezes it and opens the pause or inventory
  /// panel.
  /// </summary>
  void UpdateScreen () {
    print("timeScale: " + Time.timeScale);
    if (screenState == ScreenStates.GAME) {
      if (Time.timeScale == 0) {
        Time.timeScale = 1;
        PauseGO.SetActive(false);
        InventoryGO.SetActive(false);
        HelpClose();
        rightBar.ShowMapScreen(false);
      }
    } else if (Time.timeScale == 1) {
        Time.timeScale = 0;

        if (screenState == ScreenStates.PAUSE) {
          PauseGO.SetActive(true);
          SettingsGO.SetActive(false);
          InventoryGO.SetActive(false);

          UpdateTranslation();
        } else if (screenState == ScreenStates.INVENTORY) {
          InventoryGO.SetActive(true);
          PauseGO.SetActive(false);
          GetComponentInChildren <InventoryTabs>().ChangeTab(0);
        }
    }
  }

  /// <summary>
  /// Any Text whose GameObject name is a localization key gets that key's value. FindObjectsOfType
  /// returns only active objects, so hidden texts keep their old wording, which is why ChangeLang
  /// briefly activates stickSetComplete.
  /// </summary>
  public void UpdateTranslation () {
    Text[] texts = FindObjectsOfType <Text>();
    
    for (int i = 0; i < texts.Length; i++) {
      if (LanguageManager.Instance.HasKey(texts[i].name)) {
        texts[i].text = LanguageManager.Instance.GetTextValue(texts[i].name);
      }
    }

    // The exit-and-save label is rebuilt after the loop with the same Ultimate and boss-arena
    // rules as in Awake.
    ButtonExitAndSave.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_exitSave");

    if (FileBasedPrefs.GetInt("Ultimate", 0) == 0) {
      var q = ButtonExitAndSave.GetComponentInChildren<Text>();
      q.text += "\n<size=18><color=GREY>" + LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate") + "\n</color></size>";
      ButtonExitAndSave.interactable = false;
    } else
    if (BossArena) {
      var q = ButtonExitAndSave.GetComponentInChildren<Text>();
      q.text += "\n<size=18><color=GREY>" + LanguageManager.Instance.GetTextValue("ui_exitSaveBossArena") + "\n</color></size>";
      ButtonExitAndSave.interactable = false;
    }
  }

  /// <summary>
  /// With useMod the gold modifier is applied as a percent and truncated: 40 at +25 gives 50. The
  /// amount goes to moneyMod, the drain is delayed 0.5 s, and the pop animation fires if its text
  /// is active.
  /// </summary>
  public void AddMoney (int count, bool useMod = true) {
    if (useMod) {
      count = (int)(count * (1f + playerChar.getGoldModEffect / 100f));
    }

    moneyMod += count;
    nextMoney = Time.time + 0.5f;

    if (moneyModText.gameObject.activeInHierarchy) {
      moneyModAnim.SetTrigger("Update");
    }
  }

  public void AddCrystall (int i) {
    // Adds to the saved "gems" total directly; curGems is left unchanged.
    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + i);
  }

  public void ShowMessage (string message, AudioClip sound = null) {
		Debug.Log("Instance : " + Instance + " (this is " + gameObject.name + "; this == Instance: " + (Instance.gameObject == gameObject));
    Debug.Log("message: " + messageText);
    Debug.Log("message.Text: " + messageText.text);
    // Sets the banner text and triggers its "Show" animation; a sound is played only when one is
    // given and an SFXController exists.
    messageText.text = message;

    messageAnim.SetTrigger("Show");

    if (sound && SFXController.Instance) {
      SFXController.Instance.PlaySFX(sound, SFX.transform.position);
    }
  }

  /// <summary>
  /// Always saves. The run is ended only if deleteKey is still set, so a save-and-exit or an
  /// Ultimate focus-loss save leaves the run resumable.
  /// </summary>
  void OnApplicationQuit () {
    SavePrefs();
    if (deleteKey) {
      ExitPrefs();
    }
  }

  void ActivateSpawners(bool enable) {
    // Enables or disables every Spawner in the scene; a floor clear calls this with false.
    Spawner[] spawners = FindObjectsOfType <Spawner>();
    for (int i = 0; i < spawners.Length; i++) {
      spawners[i].enabled = enable;
    }
  }

  public void UpdateBloodList () {
    if (bloodsGo.Count > 0) {
      // Walks backwards so RemoveAt does not skip the entry that moves into the freed slot; only
      // destroyed entries are dropped.
      for (int j = bloodsGo.Count - 1; j >= 0; j--) {
        if (bloodsGo[j] == null) {
          bloodsGo.RemoveAt(j);
        }
      }
    }
  }

  public void BloodListClear() {
    if (bloodsGo.Count > 0) {
      for (int j = bloodsGo.Count - 1; j >= 0; j--) {
        // Destroys and removes blood objects whose CircleCollider2D is disabled; each entry is
        // expected to be alive and to have that collider.
        if (!bloodsGo[j].GetComponent<CircleCollider2D>().enabled) {
          Destroy(bloodsGo[j].gameObject);
          bloodsGo.RemoveAt(j);
        }
      }
    }
  }

  /// <summary>
  /// Called with the object of a creature that died; anything without a Mob is ignored. It records
  /// kill stats, updates the mob lists, detects a boss kill or floor clear, counts priority kills,
  /// checks achievement thresholds, then notifies quests and analytics.
  /// </summary>
  public void CheckMobsOnFloor (GameObject mob) {
    Mob _mob = mob.GetComponent<Mob> ();

    if (!_mob) {
      return;
    }

    //ACHIEVEMENT UNLOCK
    try {
      if (SteamManager.Initialized) {
        SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQEA");
      }

      if (_mob.mobClass == Mob.MobClassess.undead) {
        FileBasedPrefs.SetInt("undeadKiller", FileBasedPrefs.GetInt("undeadKiller", 0) + 1);
      }
    } catch {}
    
    // Null and inactive entries are pruned first, so the count reflects living mobs. A mob that
    // was already deactivated is pruned here and is not counted as a kill below.
    mobsGo.RemoveAll(item => item == null);
    mobsGo.RemoveAll(item => !item.activeInHierarchy);

    // The kill is counted and the AI removed only while the mob is still listed, so a second call
    // for the same mob counts nothing.
    if (mobsGo.Contains(mob)) {
      FileBasedPrefs.SetInt("KilledMonsters", FileBasedPrefs.GetInt("KilledMonsters", 0) + 1);

      if (mobsAI.Contains(_mob.ctrl as AIController)) {
        mobsAI.Remove(_mob.ctrl as AIController);
      }

      mobsGo.Remove(mob);
    }
    
    // A boss kill clears the floor whatever else remains, always spawns the stairs arrow (ignoring
    // "dirArrow") and heals the player.
    if (_mob.mobPriority == Mob.MobPriority.boss) {
      ShowMessage(LanguageManager.Instance.GetTextValue("GiantFallCaps"));
      FileBasedPrefs.SetInt("godslayer", FileBasedPrefs.GetInt("godslayer", 0) + 1);

      FileBasedPrefs.SetInt("clearFloors", FileBasedPrefs.GetInt("clearFloors", 0) + 1);
      FileBasedPrefs.SetInt("thisIsClear", 1);
      Instantiate(StairsArrow, playerChar.transform.position, Quaternion.identity);
      HealMe();
    } else if (mobsGo.Count == 0) {
      if (!BossArena || location == Locations._ambush) {
				if (!BossArena) {
	        ShowMessage(LanguageManager.Instance.GetTextValue("FloorCleanedCaps"));
				} else
				if (location == Locations._ambush) {
					ShowMessage(LanguageManager.Instance.GetTextValue("FloorClearedAmbush"));
				}
        FileBasedPrefs.SetInt("clearFloors", FileBasedPrefs.GetInt("clearFloors", 0) + 1);
        FileBasedPrefs.SetInt("thisIsClear", 1);

        // The stairs arrow respects the "dirArrow" setting, which defaults to on.
        if (FileBasedPrefs.GetInt("dirArrow", 1) == 1) {
          Instantiate(StairsArrow, playerChar.transform.position, Quaternion.identity);
        }

        try {
          if (SteamManager.Initialized) {
            if (!BossArena || location == Locations._ambush) {
              // Measured from Start, so the 45 s window includes the title delay.
              if ((Time.time - timeFloorStart) <= 45f) {
                SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQEQ");
              }

              if (FileBasedPrefs.GetInt("normalAttack", 0) == 0) {
                SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQFA");
              }

              if (FileBasedPrefs.GetInt("clearsList", 0) >= 9) {
                SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQEg");
              }
            }
          }
        } catch (System.Exception e) {
          Debug.Log(e);
        }

        // Spawners stop and HealButton appears, which lets the long press in Update heal.
        ActivateSpawners(false);

        HealButton.SetActive(true);
      }
    }

    // Runs whether or not the floor was cleared; the mini-boss message uses "mobMiniBoss_" plus
    // the creature ID.
    if (_mob.mobPriority == Mob.MobPriority.miniBoss) {
      ShowMessage(LanguageManager.Instance.GetTextValue("mobMiniBoss_" + _mob.creatureID) + " " + LanguageManager.Instance.GetTextValue("FloorClearedMiniBoss"));
      FileBasedPrefs.SetInt("monsterHunter", FileBasedPrefs.GetInt("monsterHunter", 0) + 1);
    } else if (_mob.mobPriority == Mob.MobPriority.elite) {
      FileBasedPrefs.SetInt("giantHunter", FileBasedPrefs.GetInt("giantHunter", 0) + 1);
    }

    // Every achievement threshold is rechecked on each kill; failures are logged and do not
    // interrupt the kill handling.
    try {
      if (SteamManager.Initialized) {
        if (FileBasedPrefs.GetInt("undeadKiller", 0) >= 300) {
          SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQAA");
        }

        if (FileBasedPrefs.GetInt("KilledMonsters", 0) >= 200) {
          SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQFw");
        }

        if (FileBasedPrefs.GetInt("KilledMonsters", 0) >= 800) {
          SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQGA");
        }

        if (FileBasedPrefs.GetInt("KilledMonsters", 0) >= 2000) {
          SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQGQ");
        }

        if (FileBasedPrefs.GetInt("KilledMonsters", 0) >= 10000) {
          SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQGg");
        }

        if (FileBasedPrefs.GetInt("godslayer", 0) >= 50) {
          SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQBg");
        }

        if (FileBasedPrefs.GetInt("monsterHunter", 0) >= 50) {
          SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQBQ");
        }

        if (FileBasedPrefs.GetInt("giantHunter", 0) >= 50) {
          SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQBA");
        }
      }
    } catch (System.Exception e) {
      Debug.Log(e);
    }

    // Quests are notified once by creature ID and once by mob class name.
    QM.SendCondition(QuestTypes.KILLING_MONSTERS, _mob.creatureID, 0);
    QM.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, _mob.mobClass.ToString(), 0);

    if (analyticsManager) {
      analyticsManager.OnKillingMob(_mob);
    }
  }

  /// <summary>
  /// fixedDeltaTime is scaled with timeScale so physics keeps 50 steps per real second: at 0.6 the
  /// step is 0.012. WaitForSeconds runs on scaled time, so a 1 s wait lasts about 1.67 real
  /// seconds.
  /// </summary>
  IEnumerator SlowMo (float time) {
    Time.timeScale = 0.6f;
    Time.fixedDeltaTime = Time.timeScale * 0.02f;

    yield return new WaitForSeconds(time);

    Time.timeScale = 1;
    Time.fixedDeltaTime = Time.timeScale * 0.02f;
  }

  /// <summary>
  /// deathOnce blocks repeated handling until RessurectionCoroutine or Ressurect clears it. The
  /// first usable item with a Ressurection effect is consumed, and the loop breaks right after
  /// Remove so the changed list is not enumerated further.
  /// </summary>
  public void ReloadDungeon () {
    if (deathOnce == false) {
      playerChar.CreateBlood();
      playerChar.CreateBlood();

      deathOnce = true;
      bool ressurect = false;
      foreach (SO_Item _item in playerChar.inventory) {
        if (_item is SO_ItemUsable && ((SO_ItemUsable)_item).effect.buffType == BuffTypes.Ressurection) {
          ressurect = true;
          playerChar.inventory.Remove(_item);
          playerChar.RemoveEffect(((SO_ItemUsable)_item).effect);
          break;
        }
      }

      // Mobs within 5 units on the player's target layers that are targeting the player lose that
      // target.
      Collider2D[] nearby = Physics2D.OverlapCircleAll(playerChar.transform.position, 5f, playerChar.ctrl.targets);
      foreach (var collider in nearby) {
        if (collider.GetComponent <AIController> () && collider.GetComponent <AIController> ()._target == playerChar.transform) {
          collider.GetComponent <AIController> ()._target = null;
        }
      }

      // With a revive item the coroutine brings the player back; otherwise the player is hidden
      // and the death screen starts.
      if (ressurect) {
        StartCoroutine(RessurectionCoroutine());
      } else {
        try {
          if (SteamManager.Initialized) {
            SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQEA");
          }
        } catch {}

        playerChar.gameObject.SetActive(false);

        StartCoroutine(DeathScreen());
      }
    }
  }

  /// <summary>
  /// Uses realtime waits because timeScale is lowered. The player vanishes for 1.5 real seconds at
  /// 0.2 speed, returns dealing 50 damage to Mobs within 1.5 units, is healed, then time runs at
  /// 0.5 for 0.3 s; deathOnce is cleared last.
  /// </summary>
  IEnumerator RessurectionCoroutine() {
    Destroy(Instantiate(playerChar.bloodParticle, playerChar.transform.position - playerChar.transform.forward, Quaternion.identity), 1f);
    playerChar.gameObject.SetActive(false);
    Time.timeScale = 0.2f;

    yield return new WaitForSecondsRealtime(1.5f);

    playerChar.gameObject.SetActive(true);

    Collider2D[] colls = Physics2D.OverlapCircleAll(playerChar.transform.position, 1.5f);
    foreach (var c in colls) {
      if (c.GetComponent <Mob>()) {
        c.GetComponent <Mob>().SetDamage(50f, 1f, false);
      }
    }

    HealMe();

    Time.timeScale = 0.5f;

    yield return new WaitForSecondsRealtime(0.3f);

    Time.timeScale = 1f;
    deathOnce = false;
    playerChar.alive = true;
  }

  /// <summary>
  /// Dropping "SeedJSON" stops the run from being resumed. After 2 real seconds at 0.15 speed the
  /// panel appears with fully transparent text and image for its animation to fade in, and time is
  /// then frozen. Every later wait is realtime so the tally still runs.
  /// </summary>
  IEnumerator DeathScreen () {
    Time.timeScale = 0.15f;
    FileBasedPrefs.DeleteKey("SeedJSON");

    yield return new WaitForSecondsRealtime(2f);

    DeathScreenAnim.gameObject.SetActive(true);

    DeathScreenAnim.GetComponentInChildren<Text>().color = new Color(1, 0, 0, 0);
    DeathScreenAnim.GetComponentInChildren<Image>().color = new Color(0, 0, 0, 0);
    DeathScreenAnim.SetBool("Show", true);

    ChangeState(ScreenStates.DEATHSCREEN);

    CameraController.Instance.Stop();

    locationNameDeath.text = LanguageManager.Instance.GetTextValue("locations_" + location.ToString()) + (BossArena ? string.Empty : " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + curDungLvl);

    Time.timeScale = 0;

    DeathScreenAnim.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("YOU_DIE");
    ButLeave.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_leave");

    // index moves to the next result row only after a section has been shown, so rows fill in
    // order with no gaps.
    int index = 0;

    float value = 0;

    yield return new WaitForSecondsRealtime(0.9f);

    //Skills GAIN
    int skillsGain = playerChar.lvl - FileBasedPrefs.GetInt("skillsDefault", 0);

    if (skillsGain > 0) {
      yield return new WaitForSecondsRealtime(0.2f);
      deathResults[index].text = string.Empty;
      deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);
      int classIndex = FileBasedPrefs.GetInt("curChar", 0);

      yield return new WaitForSecondsRealtime(0.4f);

      while (value < skillsGain) {
        if (InputPress) {
          deathResults[index].text = "+" + skillsGain + " " + LanguageManager.Instance.GetTextValue("ui_skills_points") + " " + charClass(classIndex);
          InputPress = false;
          break;
        }

        SFX.PlaySFX(ScoreSound[Random.Range(0, ScoreSound.Length)], SFX.transform.position);
        deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
        value++;

        deathResults[index].text = "+" + value + " " + LanguageManager.Instance.GetTextValue("ui_skills_points") + " " + charClass(classIndex);
        yield return new WaitForEndOfFrame();
      }

      index++;
    }

    //MONEY GAIN
    moneyDefault = FileBasedPrefs.GetInt("moneyDefault", 0);

    // The gain is added to the lifetime "MoneyFullTime" before it is animated.
    if (curMoney + moneyMod - moneyDefault > 0) {
      FileBasedPrefs.SetInt("MoneyFullTime", FileBasedPrefs.GetInt("MoneyFullTime", 0) + curMoney + moneyMod - moneyDefault);

      yield return new WaitForSecondsRealtime(0.2f);
      deathResults[index].text = string.Empty;
      deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);
      // The step makes the count finish in at most 25 frames: a gain of 260 gives a step of 11,
      // and the 24th frame clamps to 260.
      float step = Mathf.CeilToInt((curMoney + moneyMod - moneyDefault) / 25f);

      yield return new WaitForSecondsRealtime(0.4f);

      value = 0;
      while (value < (curMoney + moneyMod - moneyDefault)) {
        if (InputPress) {
          deathResults[index].text = "+" + (curMoney + moneyMod - moneyDefault < 10 ? (curMoney + moneyMod - moneyDefault).ToString() : string.Format("{0:0,0}", curMoney + moneyMod - moneyDefault)) + " " + LanguageManager.Instance.GetTextValue("ui_coins");
          InputPress = false;
          break;
        }

        SFX.PlaySFX(ScoreSound[Random.Range(0, ScoreSound.Length)], SFX.transform.position);
        deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
        value = Mathf.Clamp(value + step, 0, curMoney + moneyMod - moneyDefault);

        deathResults[index].text = "+" + (value < 10 ? value.ToString() : string.Format("{0:0,0}", value)) + " " + LanguageManager.Instance.GetTextValue("ui_coins");
        yield return null;
      }

      index++;
    }

    //ITEMS GAIN
    int itemsPrice = 0;

    // Same valuation as ExitPrefs, so the figure shown here matches the gold added when leaving.
    for (int i = 0; i < playerChar.inventory.Count; i++) {
			if (playerChar.inventory[i] is SO_ItemTrash) {
        itemsPrice += playerChar.inventory[i].Price;
			} else if (playerChar.inventory[i] is SO_ItemEquip) {
        itemsPrice += playerChar.inventory[i].Price / 5;
			} else if (playerChar.inventory[i] is SO_ItemUsable) {
        if (!((SO_ItemUsable)playerChar.inventory[i]).passive && FileBasedPrefs.GetInt(playerChar.inventory [i].Name, 0) <= 1) {
          itemsPrice += playerChar.inventory[i].Price * ((SO_ItemUsable)playerChar.inventory[i]).count;
        }
			}
		}

    if (itemsPrice > 0) {
      FileBasedPrefs.SetInt("MoneyFullTime", FileBasedPrefs.GetInt("MoneyFullTime", 0) + itemsPrice);

      yield return new WaitForSecondsRealtime(0.2f);
      deathResults[index].text = string.Empty;
      deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);
      // Same 25-step count-up as the money row, clamped to the total.
      float step = Mathf.CeilToInt(itemsPrice/25f);

      yield return new WaitForSecondsRealtime(0.4f);

      value = 0;
      while (value < itemsPrice) {
        if (InputPress) {
          deathResults[index].text = "+" + (itemsPrice < 10 ? itemsPrice.ToString() : string.Format("{0:0,0}", itemsPrice)) + " " + LanguageManager.Instance.GetTextValue("ui_coinsItems");
          InputPress = false;
          break;
        }

        SFX.PlaySFX(ScoreSound[Random.Range(0, ScoreSound.Length)], SFX.transform.position);
        deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
        value = Mathf.Clamp(value + step, 0, itemsPrice);

        deathResults[index].text = "+" + (value < 10 ? ((int)value).ToString() : string.Format("{0:0,0}", (int)value)) + " " + LanguageManager.Instance.GetTextValue("ui_coinsItems");
        yield return null;
      }

      index++;
    }

    //GETMS GAIN
    if (curGems > 0) {
      yield return new WaitForSecondsRealtime(0.2f);
      deathResults[index].text = string.Empty;
      deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);

      yield return new WaitForSecondsRealtime(0.4f);

      value = 0;
      while (value < curGems) {
        if (InputPress) {
          deathResults[index].text = "+" + (curGems < 10 ? curGems.ToString() : string.Format("{0:0,0}", curGems.ToString())) + " " + LanguageManager.Instance.GetTextValue("ui_gems");
          InputPress = false;
          break;
        }

        SFX.PlaySFX(ScoreSound[Random.Range(0, ScoreSound.Length)], SFX.transform.position);
        deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
        value++;

        deathResults[index].text = "+" + (value < 10 ? ((int)value).ToString() : string.Format("{0:0,0}", ((int)value).ToString())) + " " + LanguageManager.Instance.GetTextValue("ui_gems");
        yield return new WaitForEndOfFrame();
      }

      index++;
    }

    //FLOORS GAIN
    int all = FileBasedPrefs.GetInt("realDeep", 0) + 1;
    int clears = FileBasedPrefs.GetInt("clearFloors", 0);
    // If any mob was counted on this floor and it was not cleared, the current floor is treated as
    // unfinished, so clears is capped at floors passed rather than floors reached. Example:
    // realDeep 2 and mobsCount > 0 cap clears at 2 out of 3.
    clears = Mathf.Clamp(clears, 0, mobsCount > 0 && FileBasedPrefs.GetInt("thisIsClear") == 0 ? all - 1 : all);

    // The floors row shows the running count "of" all floors; a skip shows "clears/all". It is the
    // last section, so index is not advanced.
    if (clears > 0) {
      yield return new WaitForSecondsRealtime(0.2f);
      deathResults[index].text = string.Empty;
      deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);

      yield return new WaitForSecondsRealtime(0.4f);

      value = 0;
      while (value < clears) {
        if (InputPress) {
          deathResults[index].text = LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + clears + "/" + all;
          InputPress = false;
          break;
        }

        SFX.PlaySFX(ScoreSound[Random.Range(0, ScoreSound.Length)], SFX.transform.position);
        deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
        value++;

        deathResults[index].text = LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + value + " " + LanguageManager.Instance.GetTextValue("_outOf") + " " + all;
        yield return new WaitForEndOfFrame();
      }
    }

    yield return new WaitForSecondsRealtime(0.8f);

    // Triggers the closing animation of the death screen.
    DeathScreenAnim.SetTrigger("ShowEnd");
  }

  public void CheckPetsUiRightButton () {
    if (rightBar && playerChar) {
      // Shows the pets button according to whether the player controller has pets.
      rightBar.HasPets(((PlayerController)playerChar.ctrl).HasPets());
    }
  }

  /// <summary>
  /// Maps the saved "curChar" index to a localized class name; any other value gives "???".
  /// </summary>
  string charClass (int index) {
    if (index == (int)CharacterClasses.WARRIOR) {
      return LanguageManager.Instance.GetTextValue("WARRIOR");
    } else if (index == (int)CharacterClasses.ARCHER) {
      return LanguageManager.Instance.GetTextValue("ARCHER");
    } else if (index == (int)CharacterClasses.WIZARD) {
      return LanguageManager.Instance.GetTextValue("WIZARD");
    } else if (index == (int)CharacterClasses.HUNTER) {
      return LanguageManager.Instance.GetTextValue("HUNTER");
    } else if (index == (int)CharacterClasses.BERSERKER) {
      return LanguageManager.Instance.GetTextValue("BERSERKER");
    } else if (index == (int)CharacterClasses.NECROM) {
      return LanguageManager.Instance.GetTextValue("NECROMANCER");
    } else {
      return "???";
    }
  }

  /// <summary>
  /// Called after the rewarded video. It hides the death panel, reactivates the player and
  /// reassigns playerChar from FindObjectOfType, clears the attack trail colour, returns to GAME,
  /// refills HP, clears deathOnce and starts the immortality coroutine.
  /// </summary>
  void Ressurect () {
    DeathScreenAnim.SetBool("Show", false);
    playerChar.gameObject.SetActive(true);

    playerChar = FindObjectOfType <Character>();
    GameObject.FindGameObjectWithTag("AttackTrail").GetComponent<SpriteRenderer>().color = Color.clear;

    ChangeState(ScreenStates.GAME);

    DeathScreenAnim.GetComponentInChildren<Text>().color = new Color(1, 0, 0, 0);
    DeathScreenAnim.GetComponentInChildren<Image>().color = new Color(0, 0, 0, 0);

    ButLeave.transform.parent.gameObject.SetActive(false);
    DeathScreenAnim.gameObject.SetActive(false);

    playerChar.HP_cur = playerChar.HP_max;
    deathOnce = false;
    playerChar.alive = true;

    Time.timeScale = 1;

    StartCoroutine(playerChar.ImmortalCoroutine());
  }

  /// <summary>
  /// Losing focus always pauses. In Ultimate mode it also saves the floor and clears deleteKey, so
  /// a quit while unfocused keeps the run. Regaining focus sets deleteKey again.
  /// </summary>
  void OnApplicationFocus (bool hasFocus) {
    if (!hasFocus) {
      if (FileBasedPrefs.GetInt("Ultimate", 0) == 1) {
        deleteKey = false;
        GetComponent<DungeonSaving> ().SaveFloor ();
        FileBasedPrefs.ManualySave ();
      }

      ChangeState(ScreenStates.PAUSE);
    } else if (hasFocus) {
      deleteKey = true;
    }
  }

  /// <summary>
  /// A special item is rolled only when both the pool and loot are non-empty. With one entry index
  /// 0 is used, otherwise a random index. The item is added, and the entry removed, only while its
  /// per-name pref is 0. The last loot element is then hidden; LootCoroutine activates every entry
  /// later.
  /// </summary>
  public void CreateLoot (List<GameObject> loot, Mob mob) {
    if (dropOnThisFloor.Count > 0 && loot.Count > 0) {
      if (Random.value < chanceGenerate) {
        Debug.Log("drop count: " + dropOnThisFloor.Count);

        if (dropOnThisFloor.Count == 1) {
          if (FileBasedPrefs.GetInt(dropOnThisFloor[0].item.Name, 0) == 0) {
            loot.Add(dropOnThisFloor[0].item.CreateDrop(ItemDrop.DropEffect.EVENT));
            loot[loot.Count - 1].GetComponentInChildren<SpriteRenderer>().sprite = dropOnThisFloor[0].item.Icon;
            dropOnThisFloor.RemoveAt(0);
          }
        } else {
          int i = Random.Range(0, dropOnThisFloor.Count);

          if (FileBasedPrefs.GetInt(dropOnThisFloor[i].item.Name, 0) == 0) {
            loot.Add(dropOnThisFloor[i].item.CreateDrop(ItemDrop.DropEffect.EVENT));
            loot[loot.Count - 1].GetComponentInChildren<SpriteRenderer>().sprite = dropOnThisFloor[i].item.Icon;
            dropOnThisFloor.RemoveAt(i);
          }
        }

        loot[loot.Count - 1].SetActive(false);
      }
    }

    // For non-normal mobs, i is 1.5 × the priority value, truncated; a creature with no pref key
    // yet doubles it, clamped to 2..12. Random.Range on ints excludes the maximum, so i = 6 gives
    // −2..5 gems (bosses add their lvl), and zero or less drops nothing.
    if (mob.mobPriority != Mob.MobPriority.normal) {
      int i = (int)(1.5f * (int)mob.mobPriority);

      if (!FileBasedPrefs.HasKey(mob.creatureID)) {
        i *= 2;
        i = Mathf.Clamp(i, 2, 12);
      }

      int gems = Random.Range(-8 + i, i + (mob.mobPriority == Mob.MobPriority.boss ? mob.lvl : 0));

      // Ultimate rerolls non-positive results from the priority and then multiplies by 1.3 and
      // rounds up: 4 becomes 6. A reroll that is still negative gives no gems.
      if (FileBasedPrefs.GetInt("Ultimate", 0) == 1) {
        if (gems <= 0) {
          gems = (int)(1.3f * (int)mob.mobPriority + Random.Range(-5, 3));
        }

        gems = Mathf.CeilToInt(gems * 1.3f);
      }

      if (gems > 0) {
        for (int j = 0; j < gems; j++) {
          loot.Add(Instantiate(gemGo));
          loot[loot.Count - 1].SetActive(false);
        }
      }
    }

    StartCoroutine(LootCoroutine(loot, mob.transform.position));
  }

  public void CreateLoot(List<GameObject> loot, Vector2 position) {
    StartCoroutine(LootCoroutine(loot, position));
  }

  /// <summary>
  /// Places each loot object at the position and activates it. With GetGoldNow, gold drops are
  /// credited through AddMoney; everything else gets Init with 0.1 at a 30% chance and 0 otherwise.
  /// It yields after every second item, so 6 items spread over 3 frames.
  /// </summary>
  IEnumerator LootCoroutine (List<GameObject> loot, Vector2 position) {
    float i = 0;

    if (loot == null || loot.Count == 0) {
      yield break;
    }

    foreach(var item in loot) {
      item.transform.position = position;
      item.SetActive(true);

      if (playerChar.GetGoldNow && item.GetComponent<ItemDrop>().effect == ItemDrop.DropEffect.ADD_GOLD) {
        AddMoney(item.GetComponent<ItemDrop>().Value);
      } else {
        item.GetComponent<ItemDrop>().Init(Random.value < 0.3f? 0.1f : 0);
      }

      i++;

      if (i % 2 == 0) {
        yield return new WaitForEndOfFrame();
      }
    }
  }

  /// <summary>
  /// Matches by Name, and equipment must also match Quality; a mismatched quality is skipped. It
  /// scans from the end, so the last match is removed, and removeAll removes every match.
  /// </summary>
  public static void RemoveItemFromList (ref List <SO_Item> list, SO_Item obj, bool removeAll = false) {
    if (list.Count == 0) {
      return;
    }

    for (int i = list.Count - 1; i >= 0; i--) {
      if (list[i].Name == obj.Name) {
        if (obj is SO_ItemEquip && list[i] is SO_ItemEquip) {
          SO_ItemEquip wanted = (SO_ItemEquip)obj;
          SO_ItemEquip listed = (SO_ItemEquip)list[i];

          if (listed.Quality == wanted.Quality) {
            list.RemoveAt(i);
          } else {
            continue;
          }
        } else {
          list.RemoveAt(i);
        }

        if (!removeAll) {
          return;
        }
      }
    }
  }

  /// <summary>
  /// Same matching rule as RemoveItemFromList. Null entries and a null obj never match.
  /// </summary>
  public static bool ListContainsItem (List<SO_Item> list, SO_Item obj) {
    foreach(SO_Item item in list) {
      if (item && obj && item.Name == obj.Name) {
        if (obj is SO_ItemEquip && item is SO_ItemEquip) {
          SO_ItemEquip wanted = (SO_ItemEquip)obj;
          SO_ItemEquip listed = (SO_ItemEquip)item;

          if (listed.Quality == wanted.Quality) {
            return true;
          }
        } else {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Overload for equipment lists, using the same Name and Quality rule but with no null checks.
  /// </summary>
  public static bool ListContainsItem (List<SO_ItemEquip> list, SO_Item obj) {
    foreach(SO_Item item in list) {
      if (item.Name == obj.Name) {
        if (obj is SO_ItemEquip && item is SO_ItemEquip) {
          SO_ItemEquip wanted = (SO_ItemEquip)obj;
          SO_ItemEquip listed = (SO_ItemEquip)item;

          if (listed.Quality == wanted.Quality) {
            return true;
          }
        } else {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// A usable object is used and stays targeted unless disableButtonOnUse. A drop fires the
  /// FIND_ITEM quest unless the player dropped it, goes into the inventory with its sound, lowers
  /// activeLoot, and is hidden and untargeted.
  /// </summary>
  public void UseIUO () {
    if (usableObjectTarget) {
      usableObjectTarget.OnUse();

      if (usableObjectTarget.disableButtonOnUse) {
        usableObjectTarget = null;
        UseButton.gameObject.SetActive(false);
      }
    } else
    if (itemDropTarget) {
      if (!itemDropTarget.isPlayerDrop) {
        QM.SendCondition(QuestTypes.FIND_ITEM, itemDropTarget.item.Name, 0);
      }

      playerChar.AddItem(itemDropTarget.item, itemDropTarget.SFX_OnGet);
      activeLoot--;

      itemDropTarget.gameObject.SetActive(false);
      itemDropTarget = null;
      UseButton.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// The Use button shows the object's icon with no title and is always interactable. On PC input
  /// the tip shows the space key, in English when "lang" is 0 and in Russian otherwise.
  /// </summary>
  public void SetIUO (UsableObject target) {
    itemDropTarget = null;
    usableObjectTarget = target;

    UseButton.image.sprite = target.Icon;
    UseButton.gameObject.SetActive(usableObjectTarget != null);
    UseButton.interactable = true;
    UseButtonText.text = string.Empty;
    UseButton.transform.GetChild (0).GetComponent<Image>().raycastTarget = false;

    if (SettingsManager.Instance.input_type == InputTypes.PC) {
      UseButtonTextTip.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? "- SPACE -" : "- ПРОБЕЛ -";
    } else {
      UseButtonTextTip.text = string.Empty;
    }
  }

  /// <summary>
  /// The button is cleared only if the object leaving is the current target, so leaving an older
  /// object does not hide a newer one.
  /// </summary>
  public void CheckIUO (UsableObject target) {
    if (usableObjectTarget == target) {
      DisableIUO();
    }
  }

  public void DisableIUO () {
    usableObjectTarget = null;
    UseButton.gameObject.SetActive(false);
  }

  public void CheckDoors () {
  }

  /// <summary>
  /// An empty helpID falls back to the player's helpID. Entering OTHER freezes time until
  /// HelpClose.
  /// </summary>
  public void HelpShow (string helpID) {
    TextBox.SetActive(true);
    if (helpID == string.Empty && playerChar.helpID != string.Empty) {
      helpID = playerChar.helpID;
    }
    TextBox.GetComponentInChildren <Text>().text = LanguageManager.Instance.GetTextValue(helpID);
    ChangeState(ScreenStates.OTHER);
  }

  public void HelpClose () {
    TextBox.SetActive(false);
    ChangeState(ScreenStates.GAME);
  }

  /// <summary>
  /// The title comes from GetItemTitleAndColor, which also sets drop.item.itemColor through its out
  /// parameter. With the inventory full (count at invSize + inv_mod) the text is dimmed by 0.1 per
  /// channel at alpha 0.7 and the button is disabled, so a tap in Update does nothing.
  /// </summary>
  public void UO_GetItem (ItemDrop drop) {
    usableObjectTarget = null;
    itemDropTarget = drop;

    UseButton.image.sprite = drop.item.Icon;
    UseButton.gameObject.SetActive(itemDropTarget != null);
    UseButtonText.text = GetItemTitleAndColor(drop.item, out drop.item.itemColor);

    if (SettingsManager.Instance.input_type == InputTypes.PC) {
      UseButtonTextTip.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? "- SPACE -" : "- ПРОБЕЛ -";
    } else {
      UseButtonTextTip.text = string.Empty;
    }
    
    UseButtonText.color = drop.item.itemColor;

    if (playerChar.inventory.Count < (int)playerChar.invSize + playerChar.inv_mod) {
      UseButtonText.color = new Color(drop.item.itemColor.r, drop.item.itemColor.g, drop.item.itemColor.b, 1f);
      UseButton.interactable = true;
    } else {
      UseButtonText.color = new Color(drop.item.itemColor.r - 0.1f, drop.item.itemColor.g - 0.1f, drop.item.itemColor.b - 0.1f, 0.7f);
      UseButton.interactable = false;
    }

    UseButton.transform.GetChild(0).GetComponent<Image>().raycastTarget = false;
  }

  /// <summary>
  /// The button is hidden only when this drop is the current target and no usable object has taken
  /// over.
  /// </summary>
  public void UO_DisableObject (ItemDrop item) {
    if (itemDropTarget) {
      if (itemDropTarget == item) {
        if (!usableObjectTarget) {
          UseButton.gameObject.SetActive(false);
          itemDropTarget = null;
        }
      }
    }
  }

  public void OpenDoor () {
    if (doorObj != null) {
      // Passes the use on to the door currently held in doorObj, if any.
      doorObj.UseDoor();
    }
  }

  /// <summary>
  /// Index 1 selects Russian and any other value English, and the choice is saved as "lang".
  /// stickSetComplete is switched on around UpdateTranslation so its texts are found, then
  /// restored.
  /// </summary>
  public void ChangeLang(int index) {
    if (SFX)
      SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);

    if (index != 1) {
      LanguageManager.Instance.ChangeLanguage("en-US");
      ButRUSSIAN.color = Color.gray;
      ButENGLISH.color = Color.white;
    } else {
      LanguageManager.Instance.ChangeLanguage("ru-RU");
      ButRUSSIAN.color = Color.white;
      ButENGLISH.color = Color.gray;
    }

    FileBasedPrefs.SetInt("lang", index);

    bool isActive = stickSetComplete.activeInHierarchy;
    stickSetComplete.SetActive(true);
    UpdateTranslation();
    stickSetComplete.SetActive(isActive);
  }

  public void DisplaySell () {
    // Sell mode is set before the inventory opens; closing the inventory clears it.
    Inventory.sell = true;

    ShowInventory(true);
  }

  public void SelectHiringPet (Creature hiringPet) {
    // The pet is kept for HiringBuy and the Confirm key.
    this.hiringPet = hiringPet;
    ShowHiringScreen(true);
    HiringScreen.GetComponent <HiringController>().ShowPetStats(hiringPet);
  }

  /// <summary>
  /// The state is changed only when it differs, which stops the loop with ChangeState(GAME), itself
  /// calling ShowHiringScreen(false).
  /// </summary>
  public void ShowHiringScreen (bool show) {
    HiringScreen.SetActive(show);

    if (show && screenState != ScreenStates.OTHER) {
      ChangeState(ScreenStates.OTHER);
    } else 
    if (!show && screenState != ScreenStates.GAME) {
      ChangeState(ScreenStates.GAME);
    }
  }

  /// <summary>
  /// Charges mobPrice through the money counter without the gold modifier, so moneyMod goes
  /// negative and drains down. The screen closes whether or not a pet was selected.
  /// </summary>
  public void HiringBuy () {
    if (hiringPet) {
      MercenaryController.SetAsMercenary(hiringPet);
      
      // Hiring is paid through the money counter without the gold modifier; the balance is checked
      // by the Hire button and by Confirm.
      AddMoney(-hiringPet.mobPrice, false);
      hiringPet = null;
    }
    
    ShowHiringScreen(false);
  }

  /// <summary>
  /// Does nothing while the player object is inactive, and will not open from INPUT_SETTINGS.
  /// Opening removes null inventory entries, selects the first item and resets the size panel
  /// position; closing clears sell mode. Either way the slots refresh and the new-item badge and
  /// pref are cleared.
  /// </summary>
  public void ShowInventory (bool show) {
    if (!playerChar.gameObject.activeInHierarchy) {
      return;
    }

    if (show) {
      if (screenState == ScreenStates.INPUT_SETTINGS) {
        return;
      }

      if (SFX) {
        SFX.PlaySFX(Inventory.InvOpenSound, SFX.transform.position);
      }
			ChangeState(ScreenStates.INVENTORY);

      if (playerChar.inventory.Count > 0) {
        for (int i = playerChar.inventory.Count - 1; i >= 0; i--) {
          if (playerChar.inventory[i] == null) {
            playerChar.inventory.RemoveAt(i);
          }
        }

        Inventory.selectedIndex = 0;
      }

			Inventory.DisplayInventory(playerChar.inventory, playerChar.inventory.Count > 0 ? playerChar.inventory [0] : null);
			Inventory.UpdateStats();

      Inventory.invSizeRect.anchoredPosition = Vector3.zero;
		} else {
      if (SFX) {
        SFX.PlaySFX(Inventory.InvCloseSound, SFX.transform.position);
      }
			ChangeState(ScreenStates.GAME);
			Inventory.sell = false;
		}

    if (playerChar) {
      PIM.UpdateSlots();
    }

    showInvNew = false;
    FileBasedPrefs.SetInt("NewItem", 0);
  }

  public void ShowPauseMenu (bool show) {
    // Ignored on the death screen so the tally cannot be paused away.
    if (screenState == ScreenStates.DEATHSCREEN) {
      return;
    }

    if (SFX) {
      SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
    }

    if (show) {
      ChangeState(ScreenStates.PAUSE);
    } else {
      ChangeState(ScreenStates.GAME);
    }
  }

  /// <summary>
  /// Settings replace the pause container. Closing returns the gamepad selection to DefPause;
  /// opening runs the settings manager's enable logic.
  /// </summary>
  public void ShowSettings (bool show) {
    if (SFX) {
      SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
    }

    SettingsGO.SetActive(show);
    PauseMenuContainer.SetActive(!show);
    UpdateSettingsScreen();

		if (!show) {
      EventSystem.current.SetSelectedGameObject(DefPause);
    } else {
      SettingsManager.Instance.OnEnableMethod();
    }
  }

  /// <summary>
  /// Refills HP by HP_max minus the truncated HP_cur (100 − 37 adds 63), fills stamina, removes
  /// poison, heals pets and hides HealButton.
  /// </summary>
  public void HealMe () {
    playerChar.AddHP(playerChar.HP_max - (int)playerChar.HP_cur);
    playerChar.ST_cur = playerChar.ST_max;
    playerChar.RemoveEffect(DebuffTypes.Poison);
    playerChar.ctrl.HealPets();

    HealButton.SetActive(false);
  }

  public void Continue () {
    if (SFX) {
      SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
    }
    ChangeState(ScreenStates.GAME);
  }

  public void ButtonLeaveWarning (bool show) {
    if (show) {
      // Shows the warning after 0.1 s of real time, since the game is frozen while paused.
      StartCoroutine(ButtonLeaveWarningCoroutine());
    } else {
      LeaveWarning.SetActive(show);
    }
  }

  IEnumerator ButtonLeaveWarningCoroutine () {
    yield return new WaitForSecondsRealtime(0.1f);

    LeaveWarning.SetActive(true);
  }

  /// <summary>
  /// The player is reactivated and enabled while SavePrefs and ExitPrefs read it, then destroyed
  /// before the main menu loads.
  /// </summary>
  public void ButtonLeave () {
    if (SFX) {
      SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
    }

    playerChar.gameObject.SetActive(true);
    playerChar.enabled = true;
    SavePrefs();
    ExitPrefs();
    playerChar.enabled = false;

    Destroy(playerChar.gameObject);

    Fading.LoadScene("mainMenu");
  }

  public void ButtonSaveAndExitWarning () {
    StartCoroutine(ButtonSaveAndExitWarningCoroutine());
  }

  /// <summary>
  /// Same 0.1 s realtime delay as the leave warning.
  /// </summary>
  IEnumerator ButtonSaveAndExitWarningCoroutine () {
    yield return new WaitForSecondsRealtime(0.1f);

    SaveWarning.SetActive(true);
  }

  public void ButtonSaveAndExitCancel () {
    SaveWarning.SetActive(false);
  }

  /// <summary>
  /// Clearing deleteKey makes the following OnApplicationQuit save without ending the run. The
  /// floor is saved and flushed, and the Steam API is shut down before quitting.
  /// </summary>
  public void ButtonSaveAndExit () {
    deleteKey = false;

    GetComponent <DungeonSaving>().SaveFloor();
    FileBasedPrefs.ManualySave();

    Steamworks.SteamAPI.Shutdown();

    Application.Quit();
  }

  public void ButtonResurrect () {
    if (SFX) {
      SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
    }
    // Plays a rewarded video; finishing it revives through Ressurect, and closing it early does
    // nothing.
    Ads.RewardedVideo.Show(onRewardedVideoFinished, onRewardedVideoClosed);
  }

  // ========================== SETTINGS ================================
  public void ScrollSet() {
    CC.ScrollSet(sliderCamScroll.value);
  }

  public void AutoTarget() {
    // Applies only for this session; nothing is written to prefs.
    autoTarget = toggleAutoTarget.isOn;
  }

  public void CursorTarget() {
    cursorTarget = toggleTargetCursor.isOn;
    FileBasedPrefs.SetInt("cursorTarget", cursorTarget ? 1 : 0);
  }

  public void MouseTarget() {
    toMouseRotation = toggleMouseTarget.isOn;
    FileBasedPrefs.SetInt("mouseTarget", toMouseRotation ? 1 : 0);
  }

  /// <summary>
  /// The index must be 0..2 to match SettingsStates and the screen arrays.
  /// </summary>
  public void ChangeSetState(int index) {
    setState = (SettingsStates)index;

    UpdateSettingsScreen();
  }

  /// <summary>
  /// Shows only the selected settings screen and highlights its button, so settinsButtons needs at
  /// least as many entries as settinsScreens. The input-type view is then reapplied.
  /// </summary>
  void UpdateSettingsScreen() {
    for (int i = 0; i < settinsScreens.Length; i++) {
      settinsScreens[i].SetActive(i == (int)setState);
      settinsButtons[i].SetBool("Selected", i == (int)setState);
    }

    UpdateTranslation();
    ChangeInputType((int)inputType);
  }

  public void ChangeDirArrow () {
    FileBasedPrefs.SetInt("dirArrow", toggleDirArrow.isOn ? 1 : 0);
  }

  public void ChangeBrightness () {
    // Reading .material gives each renderer its own material instance. The tint multiplies all
    // four channels, alpha included, so 0.8 gives (0.8, 0.8, 0.8, 0.8).
    SpriteRenderer[] renderers = FindObjectsOfType <SpriteRenderer>();
    foreach (var spriteRenderer in renderers) {
      spriteRenderer.material.SetColor("Tint", Color.white * brightnessSlider.value);
    }

    print(Color.white * brightnessSlider.value);
  }

  /// <summary>
  /// Highlights the chosen type and shows its screen; inputGO 0 and 1 go with STICK and ARROWS.
  /// GAMEPAD and PC pass 0 or 1 to the hide and minimise handlers to pick which toggle copy leads,
  /// while other types show inputGO 2 and hide 3.
  /// </summary>
  public void ChangeInputType(int index) {
    inputType = (InputTypes)index;

    for (int i = 0; i < inputTypesButtons.Length; i++) {
      inputTypesButtons[i].color = i == index ? Color.white : Color.grey;
      inputTypesButtons[i].GetComponentInChildren <Text>().color = i == index ? Color.white : Color.grey;
      inputTypesScreens[i].SetActive(i == index);

      if (i < 2) {
        inputGO[i].SetActive(i == index);
      }
    }

    FileBasedPrefs.SetInt("input", index);

    if (index == 2 || index == 3) {
      GamepadUI_hide(index - 2);
      GamepadUI_min(index - 2);
    } else {
      inputGO [2].SetActive(true);
      inputGO [3].SetActive(false);
    }

    UpdateTranslation();
  }

  public void ChangeImEffects() {
    if (playerChar != null && toggleImEffects != null) {
      playerChar.ImEffects = toggleImEffects.isOn;
      FileBasedPrefs.SetInt("imEffects", toggleImEffects.isOn ? 1 : 0);
    }
  }

  public void ChangeCameraShake() {
    FileBasedPrefs.SetInt("camShake",  toggleCamShake.isOn? 1 : 0);
    CC.shake = toggleCamShake.isOn;
  }

  public void ChangeFloatValues () {
    FileBasedPrefs.SetInt("popupFloat",  toggleFloats.isOn? 1 : 0);
    floatValues = toggleFloats.isOn;
  }

  public void ChangeFPS() {
		showFPS = toggleShowFPS.isOn;
  }

  public void ChangePopups() {
		FindObjectOfType <PopupTextManager>().showPopup = togglePopups.isOn;
  }

  public void ChangeSensivity() {
		// The joystick radius is clamped to 1.5..7, but the raw slider value is what gets saved.
		GetComponentInChildren <UltimateJoystick>().radiusModifier = Mathf.Clamp(sliderSensivity.value, 1.5f, 7f);
    FileBasedPrefs.SetFloat("sens2", sliderSensivity.value);
  }

  public void ChangeArrowsSize() {
    if (!MA) {
      MA = FindObjectOfType<MovementArrows> ();
    }

    // MovementArrows is looked up on first use; the scale is the slider value on all axes and is
    // saved as "arrows".
    MA.transform.localScale = Vector3.one * sliderArrowsSize.value;
    FileBasedPrefs.SetFloat("arrows", sliderArrowsSize.value);
  }

  /// <summary>
  /// The hide and minimise toggles exist in two copies, one per gamepad-style screen; index 1
  /// copies the second into the first, otherwise the first is copied into the second. Hiding turns
  /// off both gamepad panels and locks the minimise toggle, and the minimise state is reapplied
  /// afterwards.
  /// </summary>
  public void GamepadUI_hide(int index) {
    if (index == 1) {
      toggleHideUI.isOn = toggleHideUI2.isOn;
    } else {
      toggleHideUI2.isOn = toggleHideUI.isOn;
    }

    inputGO[2].SetActive(!toggleHideUI.isOn);
    inputGO[3].SetActive(!toggleHideUI.isOn);

    FileBasedPrefs.SetInt("uiHide", toggleHideUI.isOn ? 1 : 0);

    if (toggleHideUI.isOn) {
      toggleMinUI.interactable = false;
    } else {
      toggleMinUI.interactable = true;
    }

    GamepadUI_min(index);
  }

  /// <summary>
  /// Applies only while the UI is not hidden: minimising swaps inputGO 2 for 3, and "uiMin" is
  /// saved only in that case.
  /// </summary>
  public void GamepadUI_min(int index) {
    if (index == 1) {
      toggleMinUI.isOn = toggleMinUI2.isOn;
    } else {
      toggleMinUI2.isOn = toggleMinUI.isOn;
    }

    if (!toggleHideUI.isOn) {
      inputGO[2].SetActive(!toggleMinUI.isOn);
      inputGO[3].SetActive(toggleMinUI.isOn);

      FileBasedPrefs.SetInt("uiMin", toggleMinUI.isOn ? 1 : 0);
    }
  }

  public void ChangeMobsCounter() {
  }

  public void ChangeSmooth() {
    if (CC == null) {
      CC = FindObjectOfType <CameraController>();
    }

    CC.smooth = sliderCamSmooth.value;
    FileBasedPrefs.SetFloat("CamSmooth", sliderCamSmooth.value);
  }

  public void ChangeSmartCamera () {
    if (CC == null) {
      CC = FindObjectOfType <CameraController>();
    }

    CC.smartCamera = toggleCamOffset.isOn;
    FileBasedPrefs.SetInt("camSmart", toggleCamOffset.isOn? 1 : 0);
  }

  public void ChangeFPS_limit() {
    // The toggle chooses a 30 FPS cap, otherwise 60; the same value is saved and applied.
    FileBasedPrefs.SetInt("targetFPS",  toggleFPS_limit.isOn? 30 : 60);
    Application.targetFrameRate = toggleFPS_limit.isOn? 30 : 60;
  }

  /// <summary>
  /// Entering layout editing turns on joystick settings mode, shows the done panel, hides pause and
  /// settings and makes skill buttons movable. Leaving reverses each step and returns to PAUSE with
  /// settings open.
  /// </summary>
  public void StickSettings(bool active) {
    GetComponentInChildren <UltimateJoystick>().settingsMod = active;

    stickSetComplete.SetActive(active);
    PauseGO.SetActive(!active);
    ShowSettings(!active);
    ChangeState(active ? ScreenStates.INPUT_SETTINGS : ScreenStates.PAUSE);

    foreach (Image button in skillsButtons) {
      button.GetComponent<UI_move>().moveUI = active;
    }
  }

  /// <summary>
  /// Puts every skill button back with UI_move.Reset and reapplies the Inspector defaults with the
  /// same offsets as LoadStickSettings, then saves them.
  /// </summary>
  public void StickSettingsReset() {
    foreach (Image button in skillsButtons) {
      button.GetComponent<UI_move>().Reset();
      button.color = new Color(button.color.r, button.color.g, button.color.b, defaultSkillAlpha - 0.2f);

      button.transform.localScale = new Vector3(defaultSkillScale + 0.5f, defaultSkillScale + 0.5f, defaultSkillScale + 0.5f);
    }

    foreach (Image icon in skillsButtonsIcons) {
      icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, defaultSkillAlpha + 0.3f);

      icon.transform.localScale = new Vector3(defaultSkillScale, defaultSkillScale, defaultSkillScale);
    }

    skillsButtonsAlpha.value = defaultSkillAlpha;
    skillsButtonsSize.value = defaultSkillScale;

    skillsButtonsSizeText.text = defaultSkillScale.ToString();
    skillsButtonsAlphaText.text = defaultSkillAlpha.ToString();

    Debug.Log("skillsButtonsAlpha.value: " + skillsButtonsAlpha.value);

    FileBasedPrefs.SetFloat("butSkillScale", skillsButtonsSize.value);
    FileBasedPrefs.SetFloat("butSkillAlpha", skillsButtonsAlpha.value);
  }

  /// <summary>
  /// Slider callback using the same size and alpha offsets as LoadStickSettings; the new values are
  /// saved at once.
  /// </summary>
  public void ButtonsSkillsChange() {
    skillsButtonsSizeText.text = skillsButtonsSize.value.ToString();
    skillsButtonsAlphaText.text = skillsButtonsAlpha.value.ToString();
    foreach (Image skillButton in skillsButtons) {
      skillButton.transform.localScale = new Vector3(
      skillsButtonsSize.value + 0.5f, skillsButtonsSize.value + 0.5f, skillsButtonsSize.value + 0.5f);
      skillButton.color = new Color(skillButton.color.r, skillButton.color.g, skillButton.color.b, skillsButtonsAlpha.value - 0.2f);
    }
    foreach (Image icon in skillsButtonsIcons) {
      icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, skillsButtonsAlpha.value + 0.3f);
      icon.transform.localScale = new Vector3(
      skillsButtonsSize.value, skillsButtonsSize.value, skillsButtonsSize.value);
    }

    FileBasedPrefs.SetFloat("butSkillScale", skillsButtonsSize.value);
    FileBasedPrefs.SetFloat("butSkillAlpha", skillsButtonsAlpha.value);
  }
  // ================== CHEATS ==================
  IEnumerator killThemAll;
  /// <summary>
  /// Restarting stops any previous run, so only one coroutine is active at a time.
  /// </summary>
  public void KillThemAll() {
    if (killThemAll != null) StopCoroutine(killThemAll);
    killThemAll = KillThemAllCoroutine(this);
    StartCoroutine(killThemAll);
  }

  /// <summary>
  /// Up to 10 passes, 0.1 s of scaled time apart, each dealing 10 × HP_max to every living creature
  /// not of the player faction. It stops early once mobsGo is empty, which relies on kill handling
  /// removing the dead.
  /// </summary>
  IEnumerator KillThemAllCoroutine(GameManager myTarget) {
    int counter = 0;
    while (myTarget.mobsGo.Count > 0 && counter < 10) {
      for (int i = myTarget.mobsGo.Count - 1; i >= 0; i--) {
        if (myTarget.mobsGo[i].GetComponent<Creature>() != null && myTarget.mobsGo[i].GetComponent<Creature>().HP_cur > 0 && myTarget.mobsGo[i].GetComponent<Creature>().faction != c.Factions.Player) {
          myTarget.mobsGo[i].GetComponent<Creature>().SetDamage(myTarget.mobsGo[i].GetComponent<Creature>().HP_max * 10, 1f, false);
        }
      }

      yield return new WaitForSeconds(0.1f);
      counter++;
    }
  }

  float oldDamage;
  /// <summary>
  /// The cooldown is saved in oldCD before being raised to 99999 and restored when switched off;
  /// switching off without a prior on restores the field's default of 0.
  /// </summary>
  public void ImmortalToggle() {
    if (imTog.isOn) {
      oldCD = playerChar.immortalCD;
      playerChar.immortalCD = 99999;
    } else {
      playerChar.immortalCD = oldCD;
    }
  }

  public void OnePunchToggle() {
    // Same save-and-restore pattern as ImmortalToggle, applied to attackDamage through oldDamage.
    if (opTog.isOn) {
      oldDamage = playerChar.attackDamage;
      playerChar.attackDamage = 99999;
    } else {
      playerChar.attackDamage = oldDamage;
    }
  }

  float oldCD;
  
  public void ClearAllPrefs () {
    // Deletes every FileBasedPrefs key, including run state and settings.
    FileBasedPrefs.DeleteAll();
  }

  /// <summary>
  /// Completion callback for the rewarded video; the reward amount and name are ignored and the
  /// player is revived.
  /// </summary>
  public void onRewardedVideoFinished (int amount, string name) {
    Ressurect();
  }

  public void onRewardedVideoClosed () {
  }
}
