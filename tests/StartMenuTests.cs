// Start-up, the main menu, new game, tutorial, saved floors and profiles, scene loading.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StartMenuTests
{
    [Fact]
    public void BootAsksNewPlayerForLanguageAndSendsSavedPlayerToBase()
    {
        using (var g = new GameSession())
        {
            g.Run("frames 5");
            Assert.Equal("mainMenu", Host.ActiveScene);
            Assert.True(FileBasedPrefs.HasKey("Ultimate"));
            Assert.Equal(0, FileBasedPrefs.GetInt("Ultimate", -1));
            Assert.Equal(1, FileBasedPrefs.GetInt("curDeep"));
            Assert.True(PlayerPrefs.HasKey("defRes_X"));
            Assert.True(UnityEngine.Object.FindObjectOfType<MainMenuManager>().LangChange.GetBool("Show"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<MusicController>());
            Assert.False(UnityEngine.Object.FindObjectOfType<CameraController>().enabled);
            g.AssertNoException();
        }
        // A saved player (restart on a profile): run counters are cleared and the base loads.
        using (var g = new GameSession(Play.NewGameProfile(("clearFloors", 4), ("curGems", 7), ("realDeep", 9))))
        {
            g.Run("wait 3");
            Assert.Equal("base", Host.ActiveScene);
            Assert.Equal(0, FileBasedPrefs.GetInt("clearFloors", -1));
            Assert.Equal(0, FileBasedPrefs.GetInt("curGems", -1));
            Assert.Equal(0, FileBasedPrefs.GetInt("realDeep", -1));
            g.AssertNoException();
        }
    }

    [Fact]
    public void NewGameWritesTheStartingProfileAndStartsTheTutorial()
    {
        using var g = new GameSession();
        string shown = g.Run("click ButtonEnglish", "frames 2", "show InputPanel");
        Assert.Equal(0, FileBasedPrefs.GetInt("lang", -1));
        Assert.Contains("Choose your controls", shown);
        g.Run("click ButtonKeyboard");
        Assert.Equal(3, PlayerPrefs.GetInt("input"));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_war"));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_base"));
        Assert.Equal(1, FileBasedPrefs.GetInt("catacombs"));
        Assert.Equal(50, FileBasedPrefs.GetInt("gems"));
        Assert.Equal(-1, FileBasedPrefs.GetInt("invite"));
        Assert.Equal(1, FileBasedPrefs.GetInt("tutorialCheck"));
        Assert.Equal(DateTime.Now.Year - 1, PlayerPrefs.GetInt("year"));
        g.Run("wait 3");
        Assert.Equal("_tutorial_light", Host.ActiveScene);
        g.AssertNoException();
    }

    [Fact]
    public void RussianAndGamepadChoices()
    {
        using var g = new GameSession();
        string shown = g.Run("click ButtonRussian", "frames 2", "show InputPanel");
        Assert.Equal(1, FileBasedPrefs.GetInt("lang"));
        Assert.Contains("Выберите управление", shown);
        g.Run("click ButtonGamepad");
        Assert.Equal(2, PlayerPrefs.GetInt("input"));
        g.Run("wait 3");
        Assert.Equal("_tutorial_light", Host.ActiveScene);
        g.AssertNoException();
    }

    [Fact]
    public void SkipTheTutorialToTheBaseOrStartIt()
    {
        // The new game's controls panel leads to the tutorial alone, not to a base without the
        // starting profile; the tutorial's pause menu leaves it for the base.
        using var g = new GameSession();
        Assert.Contains("no active button ButtonTutorial", g.Run("click ButtonEnglish", "click ButtonTutorial"));
        g.Run("click ButtonKeyboard", "wait 4");
        Assert.Equal("_tutorial_light", Host.ActiveScene);
        g.Run("key Escape", "frames 5", "click ButtonLeave", "frames 10", "click ButtonLeaveConfirm", "wait 8");
        Assert.Equal("base", Host.ActiveScene);
        Assert.Equal(50, FileBasedPrefs.GetInt("gems"));
        g.AssertNoException();
    }

    [Fact]
    public void TheScriptedTutorialIsPlayedThroughToTheCatacombs()
    {
        using var g = new GameSession();
        DungeonPlay.Seed(1);
        g.Run("click ButtonEnglish", "click ButtonKeyboard", "wait 3");
        Assert.Equal("_tutorial_light", Host.ActiveScene);
        var tutorial = UnityEngine.Object.FindObjectOfType<LocationManager_TutorialLight>();
        Assert.NotNull(tutorial);
        Assert.Equal(0, FileBasedPrefs.GetInt("curChar", -1));
        Assert.False(LocationManager_TutorialLight.CanUse_AttackSpd);
        Assert.Contains("Ah, a new recruit!", g.Run("show"));
        // Confirm pages through the mentor's three messages; the last one starts "go to the mentor".
        g.Run("key Space", "wait 1", "key Space", "wait 1", "key Space", "wait 1");
        Assert.Equal(LocationManager_TutorialLight.States.MoveToMe, tutorial.state);
        Assert.Contains("Go to the Mentor", g.Run("show"));
        // The way on to the stairs is shut: along the hall's south side (clear of the mentor) to
        // its east end and up to the first door, which fills its doorway and stops the hero.
        DungeonPlay.Walk(g, 22.5f, 10f);
        DungeonPlay.Walk(g, 30f, 10f);
        DungeonPlay.Walk(g, 30f, 14f);
        g.Run("key D 120");
        Assert.InRange(DungeonPlay.Hero.transform.position.x, 29.7f, 30.3f);

        // Walking up to the mentor opens his dialogue; its answer starts the dummy fight and unlocks
        // the quick attack.
        DungeonPlay.Walk(g, () => tutorial.Mentor.transform.position, 1.6f);
        Assert.Contains("See the dummy over there? Hit it!", g.Run("wait 0.5", "show DialogueSystem"));
        g.Run("key Alpha1", "wait 0.5");
        Assert.Equal(LocationManager_TutorialLight.States.FightLightStrike, tutorial.state);
        Assert.True(LocationManager_TutorialLight.CanUse_AttackSpd);
        Vector3 dummy = tutorial.Dummy.transform.position;
        DungeonPlay.Walk(g, () => dummy - new Vector3(0f, 0.8f, 0f), 0.1f);
        for (int i = 0; i < 6 && tutorial.state == LocationManager_TutorialLight.States.FightLightStrike; i++)
        {
            DungeonPlay.Aim(g, dummy, true);
            g.Run("wait 0.6");
        }
        Assert.Equal(LocationManager_TutorialLight.States.ReturnAfterLightStrike, tutorial.state);

        // Back at the mentor: he drops his axe; taken, it must be equipped from the bag.
        Talk(g, tutorial, "take my old axe");
        Assert.Equal(LocationManager_TutorialLight.States.GiveAxe, tutorial.state);
        for (int i = 0; i < 40 && tutorial.state == LocationManager_TutorialLight.States.GiveAxe; i++)
        {
            DungeonPlay.Step(g, tutorial.AxeDrop.transform.position);
        }
        Assert.Equal(LocationManager_TutorialLight.States.EquipAxeShowInventory, tutorial.state);
        g.Run("key Tab");
        Assert.Equal(LocationManager_TutorialLight.States.EquipAxeEquip, tutorial.state);
        g.Run("click ButtonEquip", "wait 0.5");
        Assert.Equal("ironAxe", DungeonPlay.Hero.Weapon.Name);
        Assert.Equal(GameManager.ScreenStates.GAME, GameManager.Instance.screenState);

        // The rats' rooms: the first door opens on the mentor's word, the second with the shield.
        Assert.Contains("Rats have taken the next room", g.Run("show DialogueSystem"));
        g.Run("key Alpha1", "wait 0.5");
        Assert.Equal(LocationManager_TutorialLight.States.KillThisRats, tutorial.state);
        DungeonPlay.Walk(g, 34f, 15f);
        DungeonPlay.Walk(g, 34f, 33f);
        Assert.True(DungeonPlay.Fight(g, () => tutorial.Rats));
        g.Run("frames 2");
        Assert.Equal(LocationManager_TutorialLight.States.KillRatsDONE, tutorial.state);
        Talk(g, tutorial, "Take the shield from the chest");
        Assert.Equal(LocationManager_TutorialLight.States.KillThemAll2, tutorial.state);
        Assert.True(LocationManager_TutorialLight.CanUse_AttackSpec);
        DungeonPlay.Walk(g, 46f, 38f);
        Assert.True(DungeonPlay.Fight(g, () => tutorial.Rats2));
        g.Run("frames 2");
        Assert.Equal(LocationManager_TutorialLight.States.TalkWithMentor2, tutorial.state);

        // The arena: the mentor waits at its entry; the mini-boss shows itself and the fight starts.
        DungeonPlay.Walk(g, 51f, 33f);
        DungeonPlay.Walk(g, 51f, 23f);
        // The door at the arena's entry is shut but not locked: the use key opens it.
        DungeonPlay.Walk(g, 53f, 23f);
        g.Run("key Space");
        Assert.True(tutorial.door4.Opened.activeInHierarchy);
        DungeonPlay.Walk(g, 65f, 23f, 0.5f);
        Assert.Contains("something big is moving ahead of us", g.Run("wait 0.3", "show DialogueSystem"));
        g.Run("key Alpha1", "wait 2");
        Assert.Contains("Their leader!", g.Run("show DialogueSystem"));
        g.Run("key Alpha1", "wait 0.5");
        Assert.Equal(LocationManager_TutorialLight.States.KillBossProcess, tutorial.state);
        Assert.True(LocationManager_TutorialLight.CanUse_AttackStr);
        Assert.True(DungeonPlay.Fight(g, () => new[] { tutorial.Boss.gameObject }));
        g.Run("frames 2");
        Assert.Equal(LocationManager_TutorialLight.States.RUN, tutorial.state);
        Assert.True(tutorial.door5.Opened.activeInHierarchy);

        // The mentor sends the hero on to the stairs, which lead to the catacombs.
        g.Run("key A 40");
        Talk(g, tutorial, "It's down!");
        Assert.Contains("I'll catch up with you at the stairs", g.Run("show DialogueSystem"));
        g.Run("key Alpha1", "wait 0.5");
        Assert.Equal(LocationManager_TutorialLight.States.END, tutorial.state);
        Assert.Equal("Go to the Catacombs", Play.Shown(g, "Tutorial", "QuestText"));
        DungeonPlay.Walk(g, 73f, 24.5f);
        g.Run("key Space");
        Assert.Equal(1, FileBasedPrefs.GetInt("tutorialComplete"));
        g.Run("wait 4");
        Assert.Equal("floor_catacombs", Host.ActiveScene);
        g.AssertNoException();
    }

    /// <summary>
    /// Goes up to the mentor, speaks to him with the use key and gives his dialogue's first answer.
    /// </summary>
    static void Talk(GameSession g, LocationManager_TutorialLight tutorial, string says)
    {
        DungeonPlay.Walk(g, () => tutorial.Mentor.transform.position, 0.9f);
        g.Run("key Space", "wait 0.3");
        Assert.Contains(says, g.Run("show DialogueSystem"));
        g.Run("key Alpha1", "wait 0.5");
    }

    [Fact]
    public void ContinuePromptNeedsUltimateAndCancelHidesIt()
    {
        // A saved seed without Ultimate: no prompt, the base loads.
        using (var g = new GameSession(Play.NewGameProfile(("SeedJSON", "{}"), ("loc", "floor_catacombs"))))
        {
            Assert.Contains("no active object LoadDungeonPanel", g.Run("show LoadDungeonPanel"));
            g.Run("wait 3");
            Assert.Equal("base", Host.ActiveScene);
            g.AssertNoException();
        }
        // Cancel hides the prompt, and Confirm afterwards no longer loads the dungeon.
        using (var g = new GameSession())
        {
            g.Run("call MainMenuManager.LoadDungCancel");
            Assert.Contains("no active object LoadDungeonPanel", g.Run("show LoadDungeonPanel"));
            g.Run("key Space", "wait 3");
            Assert.Equal("mainMenu", Host.ActiveScene);
            g.AssertNoException();
        }
    }

    [Fact]
    public void SaveAndExitOfAFloorIsLockedWithoutUltimate()
    {
        using var g = new GameSession(Play.NewGameProfile());
        g.Run("wait 3", "click ButtonNext", "wait 2", "click ButtonNext", "wait 4");
        Assert.Equal("floor_catacombs", Host.ActiveScene);
        string output = g.Run("click ButtonPause", "wait 0.5", "click ButtonExitAndSave", "wait 0.5");
        Assert.Contains("button ButtonExitAndSave is not interactable", output);
        Assert.False(Host.QuitRequested);
        Assert.False(File.Exists(Path.Combine(g.Folder, "Persistent", "data", "_data0.json")));
        g.AssertNoException();
    }

    [Fact]
    public void LocalSaveRestoresTheProfile()
    {
        using var g = new GameSession(Play.NewGameProfile(("guildLvl", 2)));
        g.Run("wait 3", "click ButtonSettings", "click ButtonLocalSave");
        Assert.Single(Directory.GetFiles(Path.Combine(g.Folder, "Data"), "*.prs", SearchOption.AllDirectories));
        Assert.Contains(": Game saved", g.Run("show SaveGameComplete"));
        // Spend the state: collect the idle gold, then load the save back.
        g.Run("click ButtonSaveOk", "click ButtonSettingsClose", "click ButtonGold", "wait 2");
        Assert.Equal(400, FileBasedPrefs.GetInt("money"));
        g.Run("click ButtonSettings", "click ButtonLocalLoad");
        string warning = g.Run("show LoadGameWarning");
        Assert.Contains(": Load the save from " + DateTime.Now.Day + "/" + DateTime.Now.Month + "/" + DateTime.Now.Year, warning);
        Assert.Contains("(guild level: 2)", warning);
        g.Run("click ButtonLoadConfirm", "wait 4");
        Assert.Equal("base", Host.ActiveScene);
        Assert.Equal(0, FileBasedPrefs.GetInt("money"));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_war"));
        // After a reset of all progress the main menu finds the save file and restores it.
        g.Run("click ButtonSettings", "click ButtonResetAll", "click ButtonResetConfirm", "wait 3");
        Assert.False(FileBasedPrefs.HasKey("bld_war"));
        g.Run("click ButtonEnglish", "click ButtonLoadGame", "click ButtonLoadSave", "wait 1");
        Assert.Contains("Found a save from", g.Run("show LoadWarningPanel"));
        g.Run("click ButtonLoadConfirm", "wait 4");
        Assert.Equal("base", Host.ActiveScene);
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_war"));
        g.AssertNoException();
    }

    [Fact]
    public void LoadingScreenShowsATipAndProgressThenLoadsTheScene()
    {
        using var g = new GameSession(Play.NewGameProfile());
        g.Run("frames 40");
        Assert.Equal("_loadingScreen", Host.ActiveScene);
        Assert.Equal("base", FileBasedPrefs.GetString("loc"));
        Assert.Equal("base", FileBasedPrefs.GetString("sceneName"));
        string shown = g.Run("show LoadingManager");
        Assert.Matches(@"LoadingProgress: \d+%", shown);
        Assert.Matches(@"Tip: (?!tip_)\S", shown);
        g.Run("wait 3");
        Assert.Equal("base", Host.ActiveScene);
        g.AssertNoException();
    }

    [Fact]
    public void QuittingOnTheLoadingScreenCountsTheRaid()
    {
        using var g = new GameSession(Play.NewGameProfile(("maxRaids", 2)));
        g.Run("frames 40");
        Assert.Equal("_loadingScreen", Host.ActiveScene);
        g.Run("quit");
        Assert.True(Host.QuitRequested);
        Assert.Equal(3, FileBasedPrefs.GetInt("maxRaids"));
        // The menu cleared realDeep: the best depth becomes 1.
        Assert.Equal(1, FileBasedPrefs.GetInt("maxDeep"));
        g.AssertNoException();
    }
}

/// <summary>
/// Profiles made by the game itself, and presses as the pointer makes them.
/// </summary>
static class Play
{
    static string template;

    /// <summary>
    /// A copy of the profile a new game writes (English, keyboard and mouse), plus the given
    /// prefs of a player further on; returns its save folder, to be opened with
    /// new GameSession(folder) (a restart: the main menu sends the player to the base).
    /// </summary>
    public static string NewGameProfile(params (string key, object value)[] prefs)
    {
        if (template == null)
        {
            using (var g = new GameSession())
            {
                g.Run("click ButtonEnglish", "click ButtonKeyboard");
                template = g.Folder;
            }
        }
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(template, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(template, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Environment.SetEnvironmentVariable("GAME_FOLDER", folder);
        foreach (var (key, value) in prefs)
        {
            if (value is string s) FileBasedPrefs.SetString(key, s);
            else if (value is float f) FileBasedPrefs.SetFloat(key, f);
            else FileBasedPrefs.SetInt(key, (int)value);
        }
        FileBasedPrefs.ManualySave();
        return folder;
    }

    /// <summary>
    /// Presses a button as the pointer does: it becomes the selection, then the host clicks it.
    /// </summary>
    public static string Press(GameSession g, string name)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
        if (button != null && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(button.gameObject);
        return g.Run("click " + name);
    }

    /// <summary>
    /// The name of the shop row whose list index is i ("...~i").
    /// </summary>
    public static string Row(int i) =>
        UnityEngine.Object.FindObjectsOfType<BuyButton>().Select(b => b.gameObject.name).First(n => n.EndsWith("~" + i));

    /// <summary>
    /// The text of one shown Text ("NAME: text" lines of the host's show).
    /// </summary>
    public static string Shown(GameSession g, string parent, string text)
    {
        foreach (string line in g.Run("show " + parent).Split('\n'))
        {
            string l = line.TrimEnd('\r');
            if (l.StartsWith(text + ": ")) return l.Substring(text.Length + 2);
        }
        return null;
    }
}
