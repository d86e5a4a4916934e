/*
 * Fades the screen and changes scenes. Awake registers the static Instance, resets time scale to 1
 * and fades in from black. LoadScene records the requested scene and may send the player to a
 * shop, ambush or treasury scene instead. It then fades to black and loads the target, either
 * directly or through the loading screen scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Fading : MonoBehaviour
{
    public static Fading Instance { get; set; }

    public Image fadeImage;
    public float duration;

    private const string loadingScreenScene = "_loadingScreen";

    void Awake()
    {
        Instance = this;
        Time.timeScale = 1;
        StartCoroutine(FadeToClear());
    }

    /// <summary>
    /// Outside the main menu and boss arenas, and only while a GameManager exists, three diversions
    /// are tried in order, each with a fresh Random.value: trader, then 6% ambush, then 3%
    /// treasury. With trader level 0, the ambush chance is about 0.95 × 0.06 ≈ 5.7%. "loc" keeps
    /// the requested name even when a diversion is taken.
    /// </summary>
    public static void LoadScene(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true)
    {
        Instance.StopAllCoroutines();
        FileBasedPrefs.SetString("loc", sceneName);
        if (sceneName != "mainMenu" && GameManager.Instance && !GameManager.Instance.BossArena
            && Random.value < TraderChance(FileBasedPrefs.GetInt("bld_trader", 0)))
        {
            Instance.StartCoroutine(Instance.FadeToBlack("_shop", destroyCamera, useLoadingScreen));
        }
        else if (sceneName != "mainMenu" && GameManager.Instance && !GameManager.Instance.BossArena
            && Random.value < 0.06f)
        {
            Instance.StartCoroutine(Instance.FadeToBlack("_ambush", destroyCamera, useLoadingScreen));
        }
        else if (sceneName != "mainMenu" && GameManager.Instance && !GameManager.Instance.BossArena
            && Random.value < 0.03f)
        {
            Instance.StartCoroutine(Instance.FadeToBlack("_treasury1", destroyCamera, useLoadingScreen));
        }
        else
            Instance.StartCoroutine(Instance.FadeToBlack(sceneName, destroyCamera, useLoadingScreen));
        FileBasedPrefs.ManualySave();
    }
    /// <summary>
    /// Builds on a base of 0.05: level 3 gives 0.13 and level 5 gives 0.20. Any level outside 1 to
    /// 5 stays at 0.05.
    /// </summary>
    static float TraderChance(int lvl)
    {
        float value = 0.05f;
        if (lvl == 1) value += 0.03f;
        else if (lvl == 2) value += 0.05f;
        else if (lvl == 3) value += 0.08f;
        else if (lvl == 4) value += 0.12f;
        else if (lvl == 5) value += 0.15f;
        return value;
    }

    private IEnumerator FadeToClear()
    {
        fadeImage.gameObject.SetActive(true);
        fadeImage.color = Color.black;
        while (fadeImage.color != Color.clear)
        {
            // Each frame moves 5% × duration of the remaining way to clear, so a larger duration
            // fades faster. With duration 2, each step covers 10%.
            fadeImage.color = Color.Lerp(fadeImage.color, Color.clear, 0.05f * duration);
            yield return new WaitForEndOfFrame();
        }
        fadeImage.gameObject.SetActive(false);
    }

    private IEnumerator FadeToBlack(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true)
    {
        fadeImage.gameObject.SetActive(true);
        fadeImage.color = Color.clear;
        // Time is frozen for the fade, but coroutines yielding null still run each frame. Awake in
        // the next scene sets the time scale back to 1.
        Time.timeScale = 0;
        while (fadeImage.color != Color.black)
        {
            fadeImage.color = Color.Lerp(fadeImage.color, Color.black, 0.1f * duration);
            yield return null;
        }

        if (useLoadingScreen)
        {
            // The target is stored under "sceneName" before the loading screen scene is opened.
            FileBasedPrefs.SetString("sceneName", sceneName);
            SceneManager.LoadScene(loadingScreenScene);
        }
        else
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
