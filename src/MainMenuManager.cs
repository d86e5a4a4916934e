/*
 * Runs the main menu. On start it hides its dialogs, sets up music, camera and resolution,
 * destroys any object tagged Player and sets the language. It then either offers to resume a
 * stored dungeon, or resets the run and goes to the base, or opens the language picker when no
 * save exists. The language picker leads to an input choice and then to NewGameStart, which writes
 * starting values and loads the tutorial. For saved games, TryLoadFromCloud checks the connection,
 * waits for sign-in, compares cloud and local data and shows a warning; LoadComplete then loads
 * the chosen source and goes to the base.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;

public class MainMenuManager : MonoBehaviour {

    public bool ULTIMATE = false;
    public GameObject CAMERA;

    public Animator LangChange;

    public GameObject LoadWarning;
    public GameObject LoadAsk;
    public GameObject LoadAskFail;

    public GameObject LoadDungWarn;
    public GameObject LoadTutorial;

    public GameObject CheckInput;

    public GameObject def_Lang;
    public GameObject def_input;
    /// <summary>
    /// TryLoadCoroutine sets this to false when local data wins, and LoadCompleteCoroutine reads it
    /// to choose between cloud and local loading.
    /// </summary>
    bool loadFromCloud = true;

    // Use this for initialization
    void Start () {
        ShowLoadWarning(false);
        LoadAsk.SetActive(false);
        LoadAskFail.SetActive(false);
        LoadDungWarn.SetActive(false);
        // The Ultimate key is rewritten from the inspector flag on every menu start, before the
        // checks below read it.
        FileBasedPrefs.SetInt("Ultimate", ULTIMATE ? 1 : 0);

        // When no MusicController exists, the code treats this as a first start: it stores the
        // current display size, applies the saved resolution with 1920x1080 and fullscreen as
        // defaults, and creates the camera prefab. Later visits only re-initialise the existing
        // controller.
        if (!FindObjectOfType<MusicController>())
        {
            PlayerPrefs.SetInt("defRes_X", Screen.currentResolution.width);
            PlayerPrefs.SetInt("defRes_Y", Screen.currentResolution.height);

            Screen.SetResolution(PlayerPrefs.GetInt("set_resX", 1920), PlayerPrefs.GetInt("set_resY", 1080), PlayerPrefs.GetInt("set_fullscreen", 1) == 1);
            Instantiate(CAMERA);

            FileBasedPrefs.SetFloat("lastRecipeTime", 0f);
        }
        else
        {
            FindObjectOfType<MusicController>().Init();
        }

        FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.MAIN_MENU);
        FindObjectOfType<CameraController>().enabled = false;

        if (GameObject.FindGameObjectWithTag("Player"))
            Destroy(GameObject.FindGameObjectWithTag("Player").gameObject);

        LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");
        
        // The resume prompt appears only in Ultimate mode with both a bld_war key and a seed
        // stored; otherwise the run keys are reset at once.
        if(FileBasedPrefs.HasKey("bld_war") && FileBasedPrefs.HasKey("SeedJSON") && FileBasedPrefs.GetInt("Ultimate", 0) == 1)
        {
            LoadDungWarn.SetActive(true);
        }
        else
        {
            LoadNormal();
        }

        CheckInput.GetComponent<Animator>().SetBool("Show", false);
        CheckInput.SetActive(false);
    }

    /// <summary>
    /// Resets the per-run keys. It then goes to the base scene if a bld_war key exists, or else
    /// opens the language picker and focuses its default button.
    /// </summary>
    void LoadNormal()
    {
        FileBasedPrefs.SetInt("curGems", 0);
        FileBasedPrefs.SetInt("NewItem", 0);
        FileBasedPrefs.SetInt("clearsList", 0);
        FileBasedPrefs.SetInt("curDeep", 1);
        FileBasedPrefs.SetInt("clearFloors", 0);
        FileBasedPrefs.SetInt("newDungeon", 0);
        FileBasedPrefs.SetInt("realDeep", 0);
        if (FileBasedPrefs.HasKey("bld_war")) {
            Fading.LoadScene("base", false, true);
        }
        else
        {
           LangChange.SetBool("Show", true);
           EventSystem.current.SetSelectedGameObject(def_Lang);
        }
    }

    /// <summary>
    /// Loads the scene whose name is stored under loc.
    /// </summary>
    public void LoadDungConfirm()
    {
        Fading.LoadScene(FileBasedPrefs.GetString("loc", string.Empty), false, true);
    }

    public void LoadDungCancel()
    {
        LoadDungWarn.SetActive(false);
        LoadNormal();
    }

    public void ButtonSkipTutorial()
    {
        FileBasedPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("base", false, false);
    }
    public void ButtonStartTutorial()
    {
        FileBasedPrefs.SetInt("Endless", 0);
        FileBasedPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("_tutorial_light", false, true);
    }
    public void ShowLoadWarning(bool show) {
        LoadWarning.SetActive(show);
    }
    /// <summary>
    /// Locks the dialog's buttons and shows a progress text. The source that is loaded depends on
    /// loadFromCloud as TryLoadCoroutine left it.
    /// </summary>
    public void LoadComplete() {
        foreach(Button b in LoadAsk.GetComponentsInChildren<Button>()) {
            b.interactable = false;
        }
        LoadAsk.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveProcess");
        StartCoroutine(LoadCompleteCoroutine());
    }

    /// <summary>
    /// Reports through the callback whether a request to a fixed web address finished without an
    /// error.
    /// </summary>
    IEnumerator checkInternetConnection(System.Action<bool> action) {
        WWW www = new WWW("http://google.com");
        yield return www;
        Debug.Log("www.Error: " + www.error);
        if (www.error != null) {
            action(false);
        }
        else
            action(true);
    }

    IEnumerator LoadCompleteCoroutine() {
        SavingData SD = (SavingData)Resources.Load("Save");
        if (loadFromCloud) {
            SD.LoadDataCloud(true);
            // Waits up to 120 polls of 0.05 s, about 6 s, until the cloud data is flagged as
            // loaded, else shows the failure panel.
            int counter = 0;
            while (!SD.isCloudDataLoaded) {
                yield return new WaitForSecondsRealtime(0.05f);
                if (++counter > 120) {
                    ShowLoadWarning(false);
                    LoadAskFail.SetActive(true);
                    yield break;
                }
            }
        }
        else {
            SD.LoadData();
        }
        FileBasedPrefs.SetInt("loadAds", 1);
        FileBasedPrefs.SetInt("dirArrow", 1);

        Debug.Log("CheckUltimateBonus: " + FileBasedPrefs.GetInt("CheckUltimateBonus", 0));
        // The 150-gem bonus is granted at most once per save, because the flag is set even when
        // bld_bers is zero and no gems are added.
        if(FileBasedPrefs.GetInt("Ultimate", 0) == 1 && FileBasedPrefs.GetInt("CheckUltimateBonus", 0) == 0)
        {
            Debug.Log("BERS: " + FileBasedPrefs.GetInt("bld_bers", 0));
            if (FileBasedPrefs.GetInt("bld_bers", 0) > 0) FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + 150);
            FileBasedPrefs.SetInt("CheckUltimateBonus", 1);
        }
        
        Fading.LoadScene("base", false, false);
    }

	// Update is called once per frame
	void Update () {
	    if(LoadDungWarn.activeInHierarchy)
        {
            // Confirm is checked first, so pressing both in the same frame resumes the dungeon.
            if (KeyBinding.Instance && KeyBinding.Instance.playerActions.Confirm.WasPressed)
            {
                LoadDungConfirm();
            }
            else if (KeyBinding.Instance && KeyBinding.Instance.playerActions.Cancel.WasPressed)
            {
                LoadDungCancel();
            }
        }
    }

    /// <summary>
    /// Index 0 stores English and any other index Russian. An existing save goes straight to the
    /// base; otherwise the input chooser opens and every SimpleTextLanguage refreshes to the new
    /// language.
    /// </summary>
    public void LangButton(int index) {
        FileBasedPrefs.SetInt("lang", index);
        LanguageManager.Instance.ChangeLanguage(index == 0 ? "en-US" : "ru-RU");
        LangChange.SetBool("Show", false);
        FileBasedPrefs.SetInt("Autosave", 1);

        if(FileBasedPrefs.HasKey("bld_war"))
        {
            Fading.LoadScene("base", false, false);
        }
        else
        {
            CheckInput.SetActive(true);
            CheckInput.GetComponent<Animator>().SetBool("Show", true);

            SimpleTextLanguage[] texts = FindObjectsOfType<SimpleTextLanguage>();

            foreach (SimpleTextLanguage text in texts)
            {
                text.ChangeLanguage();
            }

            EventSystem.current.SetSelectedGameObject(def_input);
        }
    }
    /// <summary>
    /// Counts cloud load attempts; TryLoadCoroutine retries itself only while this count is below
    /// 2.
    /// </summary>
    int mainCloudCounter = 0;
    public void TryLoadFromCloud() {
        foreach (Button b in LoadAsk.GetComponentsInChildren<Button>()) {
            b.interactable = false;
        }
        mainCloudCounter++;
        LoadAsk.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveProcess");
        StopCoroutine(TryLoadCoroutine());
        StartCoroutine(TryLoadCoroutine());
    }

    IEnumerator TryLoadCoroutine() {
        bool haveInternet = false;
        int counter = 0;
        // The callback sets the flag to the connection result.
        yield return StartCoroutine(checkInternetConnection((isConnected) => { haveInternet = isConnected; }));

        if (haveInternet) {
            // Waits for sign-in for at most 81 polls of 0.04 s, about 3.2 s, then carries on
            // whether or not sign-in succeeded.
            while (!Social.localUser.authenticated) {
                Debug.Log("Try to auth... (counter = " + counter + ")");
                yield return new WaitForSecondsRealtime(0.04f);
                counter++;
                if (counter > 80) break;
            }
        }

        SavingDataClass data = null;

        if (haveInternet) {
            SavingData SD = (SavingData)Resources.Load("Save");
            // GetDATA_Cloud is called once. The loop then rechecks that result every 0.1 s and
            // stops after 81 waits, about 8.1 s.
            data = SD.GetDATA_Cloud();
            counter = 0;
            while (true) {
                Debug.Log("Try to load data... (counter = " + counter + ")");
                yield return new WaitForSecondsRealtime(0.1f);
                counter++;
                if (data != null) break;
                if (counter > 80) {
                    // On the second attempt the failure panel is shown and control falls through
                    // to the local comparison below.
                    if (mainCloudCounter >= 2) {
                        LoadAskFail.SetActive(true);
                        LoadAsk.SetActive(false);
                    }
                    else {
                        haveInternet = false;
                        TryLoadFromCloud();
                        // The retry started above carries on alone.
                        yield break;
                    }
                    break;
                }
            }
        }

        SavingDataClass dataLocal = SavingData.GetDATA;
        Debug.Log("data: " + (data != null));
        Debug.Log("dataLocal: " + (dataLocal != null));
        // Local data replaces cloud data when there is no cloud data or when its guildLvl is
        // higher. For example, local 5 against cloud 3 picks local and clears loadFromCloud; equal
        // levels keep the cloud copy.
        if (dataLocal != null) {
            if (data == null) {
                data = dataLocal;
                loadFromCloud = false;
            }
            else if (dataLocal.guildLvl > data.guildLvl) {
                data = dataLocal;
                loadFromCloud = false;
            }
            // Any local save counts as success, so the warning can appear without a connection.
            haveInternet = true;
        }
        if (haveInternet && data != null) {
            ShowLoadWarning(true);
            Debug.Log("Load complete; Try to show warning... (counter = " + counter + ")");
            // Minutes under 10 get a leading zero, so hour 14 and minute 7 show as 14:07.
            LoadWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning1-1") + " " + data.date_day + "/" + data.date_month + "/" + data.date_year
                 + " " + data.date_hour + ":" + (data.date_minute < 10 ? ("0" + data.date_minute.ToString()) : data.date_minute.ToString())
                 + "\n (" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning2") + ": " + data.guildLvl
                 + ") \n" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning3-1");
        }
        else {
            Debug.Log("Load fail; (counter = " + counter + ")");
            LoadAskFail.SetActive(true);
        }
        // The ask dialog is hidden on both outcomes.
        LoadAsk.SetActive(false);
    }

    public void NewGameButton()
    {
        FileBasedPrefs.SetInt("Autosave", 0);

        NewGameStart();
    }

    /// <summary>
    /// An i of 1 stores input mode 2, and any other value stores 3. Settings are reset here, so
    /// NewGameStart is told not to reset them again after the choice is stored.
    /// </summary>
    public void ChoseInputButton(int i)
    {
        SettingsManager.StaticResetAllSettings();
        FileBasedPrefs.SetInt("Autosave", 0);
        if (i == 1)
        { 
            PlayerPrefs.SetInt("input", 2);
        }
        else
        {
            PlayerPrefs.SetInt("input", 3);
        }

        CheckInput.GetComponent<Animator>().SetBool("Show", false);

        NewGameStart(false);
    }

    public void NewGameStart(bool resetSettings = true) {
        LoadAsk.SetActive(false);
        LoadAskFail.SetActive(false);
        if(resetSettings)SettingsManager.StaticResetAllSettings();

        // Setting bld_war marks a save as existing, and that later sends LoadNormal and LangButton
        // straight to the base.
        FileBasedPrefs.SetInt("bld_war", 1);
        FileBasedPrefs.SetInt("bld_base", 1);
        FileBasedPrefs.SetInt("catacombs", 1);

        PlayerPrefs.SetInt("dirArrow", 1);

        FileBasedPrefs.SetInt("gems", 50);

        // The stored year is one less than the current year; month, day and hour are the current
        // ones.
        PlayerPrefs.SetInt("year", System.DateTime.Now.Year - 1);
        PlayerPrefs.SetInt("month", System.DateTime.Now.Month);
        PlayerPrefs.SetInt("day", System.DateTime.Now.Day);
        PlayerPrefs.SetInt("hour", System.DateTime.Now.Hour);

        FileBasedPrefs.SetInt("invite", -1);
        FileBasedPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("_tutorial_light", false, true);
    }

}
