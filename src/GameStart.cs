using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's start, what Unity's player does from the build settings and the asset files: every
/// scene the code loads by name gets its builder, the prefabs and the game's data are composed
/// and registered where the code takes them, and the first scene, "mainMenu", is loaded. The
/// example host and the tests call Boot, then run frames.
/// </summary>
public static class GameStart
{
    public static void Boot()
    {
        Host.RegisterScene("mainMenu", MainMenuScene.Build);
        Host.RegisterScene("_loadingScreen", LoadingScreenScene.Build);
        Host.RegisterScene("base", BaseScene.Build);
        Host.RegisterScene("characters", CharactersScene.Build);
        Host.RegisterScene("worldMap", WorldMapScene.Build);

        Prefabs.Compose();
        DungeonScenes.Register();

        SceneManager.LoadScene("mainMenu");
    }
}
