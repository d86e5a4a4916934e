/*
 * Shows a loading screen whose bar fills in random steps to about 80 percent and then starts the
 * real asynchronous load of the scene named by the stored sceneName preference. Start sets the
 * language and calls LoadLevel, which shows a tip and starts the coroutine. Update fades the tip
 * in and pulses the loading label. On quit it updates run counters in the same preferences.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
    public Image ProgressBar;

    public Text loadingText;
    public Text loadingTextProgress;

    public string[] TipsArrayString;
    public Text TipsArrayText;
    int tipsIndex = 0;
    List<int> oldIndexArray;

    float progress = 0;

    public bool pause = false;

    AsyncOperation operation;

    void Start()
    {
        oldIndexArray = new List<int>();
        LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");
        LoadLevel(FileBasedPrefs.GetString("sceneName", string.Empty));
        print("scene name: " + FileBasedPrefs.GetString("sceneName", string.Empty));
    }
    void Update()
    {
        // NextTip sets the alpha to zero, so each frame the tip moves 5 percent of the remaining
        // way toward opaque white.
        if (TipsArrayText.color.a < 1)
        {
            TipsArrayText.color = Color.Lerp(TipsArrayText.color, Color.white, 0.05f);
        }

        loadingText.text = LanguageManager.Instance.GetTextValue("ui_loading") + "...";
        // PingPong runs between 0 and 0.6, so the label's alpha swings between 0.35 and 0.95.
        loadingText.color = new Color(1, 1, 1, Mathf.PingPong(Time.time, 0.6f) + 0.35f);
    }

    public void LoadLevel(string scene)
    {
        NextTip();
        StartCoroutine(LoadAsynchronously(scene));
    }

    IEnumerator LoadAsynchronously(string sceneName)
    {
        progress = 0;

        // Steps of 0.01 to 0.05 take between 16 and 80 passes to reach 0.8.
        while (progress < 0.8f)
        {
            ProgressBar.fillAmount = progress;
            loadingTextProgress.text = ((int)(progress * 100)).ToString() + "%";
            progress += UnityEngine.Random.Range(0.01f, 0.05f);

            yield return new WaitForSecondsRealtime(0.005f);
        }

        operation = SceneManager.LoadSceneAsync(sceneName);
        // When pause is true the scene loads but is not activated.
        operation.allowSceneActivation = (pause == false);
        // The bar then jumps to a value from 0.95 to 1.0 and does not follow the operation's
        // progress.
        progress = 0.95f + UnityEngine.Random.Range(0, 0.05f);
        ProgressBar.fillAmount = progress;
        loadingTextProgress.text = ((int)(progress * 100)).ToString() + "%";
    }

    private void OnApplicationQuit()
    {
        FileBasedPrefs.SetInt("maxRaids", FileBasedPrefs.GetInt("maxRaids", 0) + 1);

        FileBasedPrefs.SetInt("NewItem", 0);
        FileBasedPrefs.SetInt("clearsList", 0);
     
        // maxDeep is raised to realDeep plus one only when that is larger; for example, realDeep 4
        // and maxDeep 3 store 5.
        if(FileBasedPrefs.GetInt("realDeep", 0) + 1 > FileBasedPrefs.GetInt("maxDeep", 0))
        {
            FileBasedPrefs.SetInt("maxDeep", FileBasedPrefs.GetInt("realDeep", 0) + 1); 
        }
    }

    void NextTip()
    {
        int index = 0;
        int counter = 0;
        do
        {
            index = UnityEngine.Random.Range(0, TipsArrayString.Length);
            counter++;
            // Gives up after 41 draws that all hit tips already shown, and leaves the current tip
            // in place. Once every tip has been shown, this is the only way out of the loop.
            if (counter > 40) return;
        } while (oldIndexArray.Contains(index));

        TipsArrayText.text = LanguageManager.Instance.GetTextValue(TipsArrayString[index]);
        TipsArrayText.gameObject.SetActive(true);
        TipsArrayText.color = Color.clear;
        oldIndexArray.Add(index);
        tipsIndex++;
    }
}
