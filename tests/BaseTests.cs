// The guild base.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test builds a GameSession from a new profile (Play.NewGameProfile, with key/value pairs
/// for the starting prefs) and disposes it through using. Results are read back from FileBasedPrefs
/// and PlayerPrefs and from the texts that Play.Shown returns.
/// </summary>
public class BaseTests
{
    [Fact]
    public void BuildAndUpgradeBuildings()
    {
        // 1000 gold with the map house at level 3. "wait 3" gives the base scene time to load
        // before the first click reaches its buttons.
        using var g = new GameSession(Play.NewGameProfile(("money", 1000), ("bld_map", 3)));
        // The map house's panel names what its next level adds to the minimap.
        g.Run("wait 3", "click Building_map");
        Assert.Equal("Next level: enemies coloured by their worth", Play.Shown(g, "BuildingInfo", "BuildingUpgrade"));
        g.Run("click Building_hsptl");
        // The hospital starts at level 0 here, so buying its first level for 400 leaves 1000 - 400
        // = 600 gold. The checks that follow expect exactly that.
        Assert.Equal("400 GOLD", Play.Shown(g, "BuildingInfo", "BuyPrice"));
        g.Run("click ButtonBuy");
        Assert.Equal(600, FileBasedPrefs.GetInt("money"));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_hsptl"));
        Assert.Equal("Hospital (1 lvl)", Play.Shown(g, "BuildingInfo", "BuildingName"));
        // An "auto" building's next level costs 500 + 300 per level; short of gold nothing is bought,
        // by the button or by the gamepad's path.
        g.Run("click Building_war");
        // The warrior building is at level 1, so its next level costs 500 + 300 × 1 = 800. That is
        // more than the 600 gold left.
        Assert.Equal("800 GOLD", Play.Shown(g, "BuildingInfo", "BuyPrice"));
        // The click command refuses a button that is not interactable and reports it. The direct
        // call of ButBuy below checks that the gold check also holds without the button.
        Assert.Contains("button ButtonBuy is not interactable", g.Run("click ButtonBuy"));
        g.Run("call BaseManager.ButBuy");
        Assert.Equal(600, FileBasedPrefs.GetInt("money"));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_war"));
        // A class building is first paid in gems (150 here; the new profile has 50).
        g.Run("click Building_bers");
        // The profile does not set bld_bers, so the building is at level 0 and its first level
        // asks for gems instead of gold.
        Assert.Equal("150 GEMS", Play.Shown(g, "BuildingInfo", "BuyPrice"));
        g.Run("call BaseManager.ButBuy");
        // 150 gems wanted against 50 held: the level stays 0 and no gems are taken.
        Assert.Equal(0, FileBasedPrefs.GetInt("bld_bers"));
        Assert.Equal(50, FileBasedPrefs.GetInt("gems"));
        g.AssertNoException();
        // The building survives a restart of the program.
        g.Run("quit");
        // "quit" ends the running program. RunProgram then starts it again on the same folder and
        // returns its output, so the hospital's level can only come from what was written to disk.
        Assert.Contains("BuildingName: Hospital (1 lvl)", GameSession.RunProgram(g.Folder, "wait 3", "click Building_hsptl", "show BuildingInfo"));
    }

    [Fact]
    public void CollectIdleGold()
    {
        // Ten hours since the last collection fill the tank to its 8 hours, no further.
        DateTime away = DateTime.Now.AddHours(-10);
        // This first session only checks the tank's cap. The time of the last collection is put
        // ten hours back before any wait lets the base read it.
        using (var h = new GameSession(Play.NewGameProfile()))
        {
            // The last collection is kept as separate year, month, day and hour keys in
            // PlayerPrefs, so the clock counts whole hours. Ten hours back is more than the 8-hour
            // tank: 8 × 50 = 400.
            PlayerPrefs.SetInt("year", away.Year);
            PlayerPrefs.SetInt("month", away.Month);
            PlayerPrefs.SetInt("day", away.Day);
            PlayerPrefs.SetInt("hour", away.Hour);
            h.Run("wait 3");
            Assert.Equal("+400", Play.Shown(h, "ButtonGold", "GoldText"));
        }
        // This session sets no time keys, so the new profile's own clock applies.
        using var g = new GameSession(Play.NewGameProfile());
        g.Run("wait 3");
        // A new game's clock is a year old: the full 8 hours at level 1 (50 an hour).
        Assert.Equal("+400", Play.Shown(g, "ButtonGold", "GoldText"));
        // Clicking the tank moves its 400 into the money; "wait 2" lets the collection finish
        // before the prefs are read.
        g.Run("click ButtonGold", "wait 2");
        Assert.Equal(400, FileBasedPrefs.GetInt("money"));
        Assert.Equal("400", Play.Shown(g, "Coins", "CoinsText"));
        // Once emptied, the button turns off, and the stored year becomes the current one, so the
        // tank restarts from now.
        Assert.Contains("button ButtonGold is not interactable", g.Run("click ButtonGold"));
        Assert.Equal(DateTime.Now.Year, PlayerPrefs.GetInt("year"));
        g.AssertNoException();
        // After a restart the tank starts again from empty.
        g.Run("quit");
        // "show" comes before the click, so the output holds the tank as it was at start, then the
        // refused click.
        string output = GameSession.RunProgram(g.Folder, "wait 3", "show ButtonGold", "click ButtonGold");
        Assert.Contains("GoldText: 0", output);
        Assert.Contains("button ButtonGold is not interactable", output);
    }

    [Fact]
    public void DailyQuestsAfterSixRaidsAndTheirReward()
    {
        using (var g = new GameSession(Play.NewGameProfile()))
        {
            g.Run("wait 3");
            // Without raids the daily quests stay closed: no button and no list stored for today.
            Assert.Contains("no active object ButtonQuests", g.Run("show ButtonQuests"));
            Assert.Equal("", FileBasedPrefs.GetString("radiantToday"));
            g.AssertNoException();
        }
        // maxRaids 7 is above the six raids the quests need.
        using (var g = new GameSession(Play.NewGameProfile(("maxRaids", 7))))
        {
            g.Run("wait 3");
            // A new day opens the list with three new quests.
            Assert.Equal(DateTime.Now.DayOfYear, FileBasedPrefs.GetInt("radiantQuest_DAY"));
            // radiantToday holds the day's quest ids joined by '*'.
            string[] ids = FileBasedPrefs.GetString("radiantToday").Split('*');
            Assert.Equal(3, ids.Length);
            Assert.All(ids, id => Assert.NotEqual("", id));
            Assert.Equal(ids[0], FileBasedPrefs.GetString("questInList0"));
            Assert.StartsWith("Daily quests (DAY 1)", Play.Shown(g, "DailyQuests", "DailyQuestsTitle"));
            // A finished quest shows its reward button; claiming it pays the gems.
            g.Run("call BaseManager.CompleteQuests False", "click ButtonQuestsClose", "click ButtonQuests");
            // The reward is shown as "+N"; the sign is trimmed before parsing.
            int reward = int.Parse(Play.Shown(g, "Quest0", "Reward").TrimStart('+'));
            Assert.InRange(reward, 5, 50);
            g.Run("click ButtonGetReward", "wait 3");
            // The new profile's 50 gems plus the reward. The claimed quest's id then leaves
            // today's list.
            Assert.Equal(50 + reward, FileBasedPrefs.GetInt("gems"));
            Assert.DoesNotContain(ids[0], FileBasedPrefs.GetString("radiantToday"));
            g.AssertNoException();
        }
    }

    [Fact]
    public void DailyLoginStreakRunsWhenTheBaseStarts()
    {
        using (var g = new GameSession(Play.NewGameProfile()))
        {
            g.Run("wait 3");
            // The first start of the base opens the streak window, counts today as 1 and stores
            // the day of the month.
            Assert.DoesNotContain("no active object", g.Run("show DailyXP"));
            Assert.Equal(1, FileBasedPrefs.GetInt("dailyXP_today"));
            Assert.Equal(DateTime.Now.Day, FileBasedPrefs.GetInt("dailyXP_day"));
            g.Run("click ButtonDailyClose");
            Assert.Contains("no active object DailyXP", g.Run("show DailyXP"));
            g.AssertNoException();
            // Shown once a day: not again after a restart on the same day.
            g.Run("quit");
            Assert.Contains("no active object DailyXP", GameSession.RunProgram(g.Folder, "wait 3", "show DailyXP"));
        }
        // A visit yesterday on day 1 of the streak makes today day 2 (x120 %).
        DateTime yesterday = DateTime.Now.AddDays(-1);
        // The profile claims a visit yesterday on streak day 1, with day and month stored as
        // separate keys.
        using (var g = new GameSession(Play.NewGameProfile(("dailyXP_day", yesterday.Day), ("dailyXP_month", yesterday.Month), ("dailyXP", 1), ("dailyXP_today", 1))))
        {
            g.Run("wait 3");
            Assert.Equal(2, FileBasedPrefs.GetInt("dailyXP"));
            Assert.Equal("Today", Play.Shown(g, "DailyXP", "Day2"));
            Assert.Equal("×120%", Play.Shown(g, "DailyXP", "Bonus2"));
            Assert.Equal("Day 1", Play.Shown(g, "DailyXP", "Day1"));
            // In the dungeon today's gains are worth 120 % (130 % more from the October window).
            g.Run("click ButtonDailyClose", "click ButtonNext", "wait 2", "click ButtonNext", "wait 4");
            Character hero = UnityEngine.Object.FindObjectOfType<Character>();
            float xp = hero.xp_cur;
            g.Run("call Character.AddXP 100", "wait 2");
            bool october = DateTime.Now.Month == 10 || (DateTime.Now.Month == 11 && DateTime.Now.Day <= 1);
            // 100 XP × 120 % = 120, or 130 × 120 % = 156 inside the October window. The window
            // runs through all of October and the 1st of November.
            Assert.Equal((october ? 130 : 100) * 120 / 100, hero.xp_cur - xp, 1);
            g.AssertNoException();
        }
    }

    [Fact]
    public void ChangelogRatingAndUltimateInvite()
    {
        // maxRaids 5 makes this a returning player, so the changelog opens.
        using var g = new GameSession(Play.NewGameProfile(("maxRaids", 5)));
        g.Run("wait 3");
        // A player with raids sees the changelog of the new version once.
        Assert.Equal("The guild opens its doors.", Play.Shown(g, "ChangelogPanel", "ChangelogContent"));
        Assert.Equal("1.0", Play.Shown(g, "ChangelogPanel", "ChangelogVersion"));
        g.Run("click ButtonChangelogOk");
        Assert.Contains("no active object ChangelogPanel", g.Run("show ChangelogPanel"));
        // Having seen the changelog is kept in PlayerPrefs under the version string itself. That
        // is why it stays closed after the restart at the end.
        Assert.Equal(1, PlayerPrefs.GetInt("1.0"));
        // Rating: asked once, then remembered.
        g.Run("click ButtonSupport");
        Assert.DoesNotContain("no active object", g.Run("show InviteRateWindow"));
        g.Run("click ButtonRateContinue");
        // rate at -1 records that the player was asked, so the support button no longer opens the
        // window.
        Assert.Equal(-1, FileBasedPrefs.GetInt("rate"));
        Assert.Contains("no active object InviteRateWindow", g.Run("click ButtonSupport", "show InviteRateWindow"));
        // The Ultimate invite opens and closes.
        g.Run("click ButtonUltimate");
        // Opening the Ultimate invite sets CheckUltimate to 1.
        Assert.Equal(1, FileBasedPrefs.GetInt("CheckUltimate"));
        Assert.DoesNotContain("no active object", g.Run("show UltimateInvite"));
        g.Run("click ButtonUltimateClose");
        Assert.Contains("no active object UltimateInvite", g.Run("show UltimateInvite"));
        g.AssertNoException();
        g.Run("quit");
        Assert.Contains("no active object ChangelogPanel", GameSession.RunProgram(g.Folder, "wait 3", "show ChangelogPanel"));
    }

    [Fact]
    public void CommunityRewardIsPaidOnce()
    {
        // A new game has already had its reward: the community screen opens, no gems.
        using (var g = new GameSession(Play.NewGameProfile()))
        {
            // "wait 0.3" lets the community panel open before its buttons are clicked. Links are
            // reported as OpenURL lines in the output instead of being opened.
            g.Run("wait 3", "click ButtonCommunity", "wait 0.3");
            Assert.Contains("OpenURL: https://www.facebook.com/PocketRogues", g.Run("click ButtonFacebook"));
            Assert.Equal(50, FileBasedPrefs.GetInt("gems"));
            g.AssertNoException();
        }
        // A profile that never had it: the invite pays 25 gems the first time only.
        using (var g = new GameSession(Play.NewGameProfile(("invite", 0))))
        {
            g.Run("wait 3", "click ButtonCommunity");
            Assert.Contains("OpenURL:", g.Run("click ButtonInviteContinue"));
            // 50 + 25 = 75 gems. invite then holds -1, so the later VK link pays nothing more.
            Assert.Equal(75, FileBasedPrefs.GetInt("gems"));
            Assert.Equal(-1, FileBasedPrefs.GetInt("invite"));
            g.Run("click ButtonCommunity", "wait 0.3", "click ButtonVK");
            Assert.Equal(75, FileBasedPrefs.GetInt("gems"));
            g.AssertNoException();
        }
    }

    [Fact]
    public void AchievementsAndLeaderboards()
    {
        // bld_war at 24 with 20000 gold buys level 25 (500 + 300 × 24 = 7700 by the price rule
        // above). "frames 2" gives the game two frames to report the achievement.
        using var g = new GameSession(Play.NewGameProfile(("bld_war", 24), ("money", 20000)));
        g.Run("wait 3", "click Building_war", "click ButtonBuy", "frames 2");
        Assert.Equal(25, FileBasedPrefs.GetInt("bld_war"));
        Steamworks.SteamUserStats.GetAchievement("CgkIzsr18IICEAIQHg", out bool warrior);
        Assert.True(warrior);
        string output = g.Run("click ButtonSettings", "click ButtonAchievements", "click ButtonLeaderboard");
        // With no social platform, both screens only log a message.
        Assert.Contains("Social: no platform to show achievements on.", output);
        Assert.Contains("Social: no platform to show leaderboards on.", output);
        g.AssertNoException();
    }

    [Fact]
    public void ResetAllProgress()
    {
        using var g = new GameSession(Play.NewGameProfile());
        // The hospital is selected first, so the info panel's text shows whether a later click
        // changed the selection.
        g.Run("wait 3", "click Building_hsptl", "click ButtonSettings");
        // With the settings open the buildings' buttons are off: a click selects none.
        Assert.Contains("button Building_war is disabled", g.Run("click Building_war"));
        Assert.Contains("BuildingName: Hospital", g.Run("show BuildingInfo"));
        g.Run("click ButtonResetAll");
        Assert.DoesNotContain("no active object", g.Run("show ResetWarning"));
        g.Run("click ButtonResetCancel");
        Assert.Contains("no active object ResetWarning", g.Run("show ResetWarning"));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_war"));
        // A confirmed reset returns to the main menu. It deletes keys from FileBasedPrefs and
        // PlayerPrefs alike, and the language chooser is asked to show.
        g.Run("click ButtonResetAll", "click ButtonResetConfirm", "wait 3");
        Assert.Equal("mainMenu", Host.ActiveScene);
        Assert.False(FileBasedPrefs.HasKey("bld_war"));
        Assert.False(FileBasedPrefs.HasKey("gems"));
        Assert.False(PlayerPrefs.HasKey("year"));
        Assert.True(UnityEngine.Object.FindObjectOfType<MainMenuManager>().LangChange.GetBool("Show"));
        g.AssertNoException();
    }

    [Fact]
    public void ASettingsToggleIsKeptAndTheResetRestoresIt()
    {
        using var g = new GameSession(Play.NewGameProfile());
        // Clicking main_blood turns the option off. Closing the settings and then quitting writes
        // it to the prefs file.
        g.Run("wait 3", "click ButtonSettings", "click main_blood", "click ButtonSettingsClose", "quit");
        string prefs = Path.Combine(g.Folder, "Persistent", "FileBasedPrefs.json");
        // The pattern allows a space or none after the colon, so how the JSON is laid out does not
        // matter.
        Assert.Matches("\"main_blood\": ?0", File.ReadAllText(prefs));
        g.AssertNoException();
        // After a restart the screen shows it off (closing saves what it shows); the reset, once confirmed, turns it on.
        GameSession.RunProgram(g.Folder, "wait 3", "click ButtonSettings", "click ButtonSettingsClose", "quit");
        Assert.Matches("\"main_blood\": ?0", File.ReadAllText(prefs));
        // Cancelling the reset keeps the option off. The run after it confirms the reset and gets
        // it back on.
        GameSession.RunProgram(g.Folder, "wait 3", "click ButtonSettings", "click ButtonSettingsReset", "click ButtonSettingsResetCancel", "click ButtonSettingsClose", "quit");
        Assert.Matches("\"main_blood\": ?0", File.ReadAllText(prefs));
        GameSession.RunProgram(g.Folder, "wait 3", "click ButtonSettings", "click ButtonSettingsReset", "click ButtonSettingsResetConfirm", "click ButtonSettingsClose", "quit");
        Assert.Matches("\"main_blood\": ?1", File.ReadAllText(prefs));
    }

    [Fact]
    public void ExitGame()
    {
        using var g = new GameSession(Play.NewGameProfile());
        // Cancel closes the exit window without quitting.
        g.Run("wait 3", "click ButtonExitGame", "click ButtonExitCancel");
        Assert.Contains("no active object ExitWindow", g.Run("show ExitWindow"));
        // Escape asks again, also after the settings were closed.
        g.Run("click ButtonSettings", "click ButtonSettingsClose", "click Building_hsptl", "key Escape");
        Assert.DoesNotContain("no active object", g.Run("show ExitWindow"));
        // The tank's 400 is collected before exiting. Exit both asks the host to quit and shuts
        // the Steam API down.
        g.Run("click ButtonGold", "wait 2", "click ButtonExit");
        Assert.True(Host.QuitRequested);
        Assert.True(Steamworks.SteamAPI.IsShutDown);
        g.AssertNoException();
        // The gold collected before exiting is on disk.
        Assert.Contains("CoinsText: 400", GameSession.RunProgram(g.Folder, "wait 3", "show Coins"));
    }

    [Fact]
    public void GoToTheCharacterScreen()
    {
        // With the hospital at level 3, "next" stores guildLvl 5.
        using var g = new GameSession(Play.NewGameProfile(("bld_hsptl", 3)));
        g.Run("wait 3", "click ButtonNext");
        Assert.Equal(5, FileBasedPrefs.GetInt("guildLvl"));
        // The button stays off until the scene change, which "wait 2" gives time to complete.
        Assert.Contains("button ButtonNext is not interactable", g.Run("click ButtonNext"));
        g.Run("wait 2");
        Assert.Equal("characters", Host.ActiveScene);
        g.AssertNoException();
    }
}
