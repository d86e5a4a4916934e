using UnityEngine;

/// <summary>
/// Scene "_loadingScreen": LoadingManager with its progress bar, texts and tips; it loads the
/// scene Fading stored in the "sceneName" pref.
/// </summary>
public static class LoadingScreenScene
{
    public static void Build()
    {
        GameObject canvas = SceneKit.Canvas();
        LoadingManager loading = SceneKit.Add<LoadingManager>(SceneKit.UI(canvas.transform, "LoadingManager"));
        Transform ui = loading.transform;
        loading.ProgressBar = SceneKit.Image(ui, "ProgressBar");
        loading.ProgressBar.fillAmount = 0f;
        loading.loadingText = SceneKit.Text(ui, "LoadingText");
        loading.loadingTextProgress = SceneKit.Text(ui, "LoadingProgress");
        loading.TipsArrayText = SceneKit.Text(ui, "Tip");
        loading.TipsArrayString = new string[] { "tip_1", "tip_2", "tip_3", "tip_4", "tip_5", "tip_6", "tip_7", "tip_8", "tip_9", "tip_10" };
    }
}
