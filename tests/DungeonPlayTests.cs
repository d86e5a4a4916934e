// In the dungeon: the inventory, quick slots, stairs and the way through the locations,
// bosses, quests of a run, the right-top panel, pause and settings, key binding, leaving, death,
// healing, help, traps and the debug cheats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DungeonPlayTests
{
    static Character Hero => DungeonPlay.Hero;
    static GameManager GM => GameManager.Instance;
    static T Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    // ---- the inventory ------------------------------------------------------------------

    [Fact]
    public void InventoryUnequipEquipUseDropAndDestroy()
    {
        using var g = DungeonPlay.OnFloor(3, ("potionHP", 4), ("knightHelm", 141), ("bld_pockets", 2));
        Character hero = Hero;
        Assert.Equal("knightHelm", hero.Head.Name);
        SO_ItemUsable potions = Assert.IsType<SO_ItemUsable>(Assert.Single(hero.inventory));
        Assert.Equal(3, potions.count);

        // Tab opens the bag (the game stops) with its first item shown.
        g.Run("key Tab");
        Assert.Equal(GameManager.ScreenStates.INVENTORY, GM.screenState);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Health Potion (x3)", Play.Shown(g, "Details", "DetTitle"));

        // Using one: a unit of the stack and of the stash's count goes.
        g.Run("click Slot0", "click ButtonUse");
        Assert.Equal(2, potions.count);
        Assert.Equal(3, FileBasedPrefs.GetInt("potionHP"));
        // The potions went to the first pocket when the run began; the picker moves them to
        // another (one pocket each), and a second press there empties it.
        Assert.Same(potions, hero.usables[0]);
        g.Run("click SetQuickSlot1");
        Assert.Null(hero.usables[0]);
        Assert.Same(potions, hero.usables[1]);
        g.Run("click SetQuickSlot1");
        Assert.Null(hero.usables[1]);

        // The worn helmet comes off into the bag and goes back on.
        g.Run("click EquipHead");
        Assert.Equal("Take off", Play.Shown(g, "ButtonEquip", "itemEquip"));
        g.Run("click ButtonEquip");
        Assert.Null(hero.Head);
        Assert.Equal(2, hero.inventory.Count);
        Assert.Equal("knightHelm", hero.inventory[1].Name);
        g.Run("click Slot1", "click ButtonEquip");
        Assert.Equal("knightHelm", hero.Head.Name);
        Assert.Single(hero.inventory);

        // Dropping a unit of the stack leaves the rest in the bag and the unit on the floor.
        g.Run("click Slot0", "click ButtonDrop");
        Assert.Equal(1, potions.count);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ItemDrop>(), d => d.item != null && d.item.Name == "potionHP" && d.isPlayerDrop);

        // Destroying the helmet asks first, naming the payout: a fifth of the price, 5 % to 30 % of it.
        g.Run("click EquipHead", "click ButtonDestroy");
        int fifth = hero.Head.Price / 5;
        Assert.Equal("Destroy the item? You will get from " + (int)(fifth * 0.05f) + " to " + (int)(fifth * 0.3f) + " gold", Play.Shown(g, "DestroyWarning", "Message"));
        int money = GM.curMoney + GM.moneyMod;
        g.Run("click ButtonDestroyConfirm");
        Assert.Null(hero.Head);
        Assert.InRange(GM.curMoney + GM.moneyMod - money, (int)(fifth * 0.05f), (int)(fifth * 0.3f));

        g.Run("key Tab");
        Assert.Equal(GameManager.ScreenStates.GAME, GM.screenState);
        Assert.Equal(1f, Time.timeScale);
        g.AssertNoException();
    }

    [Fact]
    public void ARareWeaponShowsItsQualityBesideItsCriticalChance()
    {
        // The mentor's axe is rolled as loot: this seed, set as he hands it over, makes it rare.
        using var g = new GameSession();
        DungeonPlay.Seed(1);
        g.Run("click ButtonEnglish", "click ButtonKeyboard", "wait 3");
        g.Run("key Space", "wait 1", "key Space", "wait 1", "key Space", "wait 1");
        g.Run("key D 80", "wait 1", "key Alpha1", "wait 0.5", "key W 54", "key A 20");
        g.Run("mouse 960 900 0", "wait 0.6", "mouse 960 900 0", "wait 0.6", "mouse 960 900 0", "wait 0.6");
        g.Run("key D 40", "key S 30", "key Space", "wait 0.5");
        DungeonPlay.Seed(55);
        g.Run("key Alpha1", "wait 0.2", "key A 20", "key S 34", "wait 0.5");
        var axe = Assert.IsType<SO_ItemWeapon>(Assert.Single(Hero.inventory));
        Assert.Equal(Qualities.RARE3, axe.Quality);

        g.Run("key Tab", "click Slot0");
        string details = g.Run("show Details");
        Assert.Contains("Critical chance: 3%", details);
        Assert.Contains("Quality: Rare", details);
        g.AssertNoException();
    }

    [Fact]
    public void BonusSlotsHoldLootAndDestroyAllRemovesEveryCopyForTheSummedPayout()
    {
        // The treasury's chests, coffin and crates are broken and their loot gathered: two plain
        // leather armours among it.
        using var g = DungeonPlay.OnFloor(21, ("backpack", 2));
        DungeonPlay.Seed(16);
        g.Run("scene _treasury1", "wait 0.5");
        Character hero = Hero;
        Assert.Equal(2, hero.inv_mod);
        foreach (Container box in UnityEngine.Object.FindObjectsOfType<Container>().OrderBy(b => b.transform.position.y).ThenBy(b => b.transform.position.x).ToArray())
        {
            DungeonPlay.Walk(g, () => box.transform.position - new Vector3(0f, 0.6f, 0f), 0.1f);
            for (int i = 0; i < 5 && box; i++)
            {
                DungeonPlay.Aim(g, box.transform.position, true);
                g.Run("wait 0.4");
            }
            Assert.False(box);
        }
        g.Run("wait 1");
        foreach (ItemDrop drop in UnityEngine.Object.FindObjectsOfType<ItemDrop>().Where(d => d.item).ToArray())
        {
            DungeonPlay.Walk(g, () => drop.transform.position, 0.2f);
        }
        // The spare backpack's two slots count: the bag takes ten, the rest stays on the floor.
        Assert.Equal(10, hero.inventory.Count);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ItemDrop>(), d => d.item);
        SO_Item twice = hero.inventory.Where(i => i is SO_ItemEquip && ((SO_ItemEquip)i).Quality == Qualities.NONE).GroupBy(i => i.Name).Where(n => n.Count() > 1).Select(n => n.First()).First();
        SO_Item[] copies = hero.inventory.Where(i => i.Name == twice.Name).ToArray();

        g.Run("key Tab", "click Slot" + hero.inventory.IndexOf(twice), "click ButtonDestroyAll");
        // Equipment is worth a fifth of its price here: 5 % to 30 % of that for each copy.
        Assert.IsAssignableFrom<SO_ItemEquip>(twice);
        int min = (int)copies.Sum(i => i.Price / 5 * 0.05f), max = (int)copies.Sum(i => i.Price / 5 * 0.3f);
        Assert.Equal("Destroy all items? You will get from " + min + " to " + max + " gold", Play.Shown(g, "DestroyWarning", "Message"));
        int money = GM.curMoney + GM.moneyMod, count = hero.inventory.Count;
        g.Run("click ButtonDestroyConfirm");
        Assert.DoesNotContain(hero.inventory, i => i.Name == twice.Name);
        Assert.Equal(count - copies.Length, hero.inventory.Count);
        Assert.InRange(GM.curMoney + GM.moneyMod - money, min, max);

        // A floor's event item goes into the bonus slots too (the drop roll made certain here).
        Assert.Equal(8, hero.inventory.Count);
        g.Run("key Escape", "scene floor_catacombs", "wait 1");
        GM.chanceGenerate = 1f;
        GM.KillThemAll();
        ItemDrop eventDrop = null;
        DungeonPlay.WaitFor(g, () => (eventDrop = UnityEngine.Object.FindObjectsOfType<ItemDrop>().FirstOrDefault(d => d.effect == ItemDrop.DropEffect.EVENT)) != null, 3f);
        DungeonPlay.Walk(g, () => eventDrop.transform.position, 0.2f);
        // (Another drop on the way may have taken the tenth slot.)
        Assert.InRange(hero.inventory.Count, 9, 10);
        Assert.Equal(1, FileBasedPrefs.GetInt("knightHelm"));
        g.AssertNoException();
    }

    // ---- quick slots --------------------------------------------------------------------

    [Fact]
    public void QuickSlotsUseTheirPotionsAndTheArrowsMoveTheCursor()
    {
        using var g = DungeonPlay.OnFloor(1, ("potionHP", 3), ("potionST", 2), ("bld_pockets", 2));
        Character hero = Hero;
        // The potions the hero set out with fill his two pockets; a slot shows its count.
        Assert.Equal("potionHP", hero.usables[0].Name);
        Assert.Equal("potionST", hero.usables[1].Name);
        Assert.Equal("2", Play.Shown(g, "QuickSlot0", "Count"));
        Assert.Equal("1", Play.Shown(g, "QuickSlot1", "Count"));
        Assert.Contains("no active object QuickSlot2", g.Run("show QuickSlot2"));

        // Running spends stamina; the stamina potion's slot gives it back, and its last unit leaves
        // the slot and the bag.
        g.Run("axis Horizontal 1", "key LeftShift 180", "axis Horizontal 0");
        float st = hero.ST_cur;
        Assert.True(st < hero.ST_max - 5f);
        g.Run("click QuickSlot1");
        Assert.True(hero.ST_cur > st + 5f);
        Assert.Null(hero.usables[1]);
        Assert.DoesNotContain(hero.inventory, i => i.Name == "potionST");
        Assert.Equal(1, FileBasedPrefs.GetInt("potionST"));
        Assert.Null(Play.Shown(g, "QuickSlot1", "Count"));

        // Paused, a slot does nothing; in the game it uses one unit.
        g.Run("key Escape", "click QuickSlot0", "click ButtonContinue");
        Assert.Equal(2, hero.usables[0].count);
        g.Run("click QuickSlot0");
        Assert.Equal(1, hero.usables[0].count);
        Assert.Equal(2, FileBasedPrefs.GetInt("potionHP"));
        Assert.Equal("1", Play.Shown(g, "QuickSlot0", "Count"));

        // The arrow keys move the current slot, wrapping round the pockets.
        Assert.Equal(0, GM.Inventory.curUsableIndex);
        g.Run("key RightArrow");
        Assert.Equal(1, GM.Inventory.curUsableIndex);
        g.Run("key RightArrow");
        Assert.Equal(0, GM.Inventory.curUsableIndex);
        g.Run("key LeftArrow");
        Assert.Equal(1, GM.Inventory.curUsableIndex);
        g.AssertNoException();
    }

    // ---- stairs and the way through the locations -------------------------------------

    [Fact]
    public void TheFifthFloorLeadsToTheBossAndTheBossToThePrison()
    {
        // A run on the fifth floor of the catacombs.
        using var g = DungeonPlay.InScene("floor_catacombs", 17, new[] { ("curDeep", 5), ("realDeep", 4) }, DungeonPlay.Knight);
        DungeonPlay.TakeStairs(g);
        // Floor 5 leads to the boss: its arena is open from now on, the depth count starts again
        // and this descent is not counted.
        Assert.Equal("floor_catacombsBoss", Host.ActiveScene);
        Assert.Equal(1, FileBasedPrefs.GetInt("catacombsBoss"));
        Assert.Equal(1, FileBasedPrefs.GetInt("curDeep"));
        Assert.Equal(4, FileBasedPrefs.GetInt("realDeep"));
        Assert.Equal(0, FileBasedPrefs.GetInt("prison"));

        Assert.True(DungeonPlay.Fight(g, () => GM.mobsGo.ToArray(), 1f));
        DungeonPlay.TakeStairs(g);
        // Past the boss the prison and the catacombs' endless mode are open, and the prison is next.
        Assert.Equal("floor_prison", Host.ActiveScene);
        Assert.Equal(1, FileBasedPrefs.GetInt("prison"));
        Assert.Equal(1, FileBasedPrefs.GetInt("catacombsEndless"));
        Assert.Equal(5, FileBasedPrefs.GetInt("realDeep"));
        Assert.Equal(1, FileBasedPrefs.GetInt("curDeep"));
        g.AssertNoException();
    }

    [Fact]
    public void DetoursLeadBackWithoutCountingAFloorAndTheClearedStreakNeedsEmptyRooms()
    {
        // On the way from the third floor of the crypt to the next, Fading took an ambush.
        using var g = DungeonPlay.InScene("_ambush", 1, new[] { ("curDeep", 3), ("realDeep", 2), ("clearsList", 2) }, DungeonPlay.Knight);
        FileBasedPrefs.SetString("loc", "floor_crypt");
        // Leaving it with its mobs alive breaks the streak of cleared floors.
        Assert.NotEmpty(GM.mobsGo);
        DungeonPlay.TakeStairs(g);
        Assert.Equal("floor_crypt", Host.ActiveScene);
        Assert.Equal(3, FileBasedPrefs.GetInt("curDeep"));
        Assert.Equal(2, FileBasedPrefs.GetInt("realDeep"));
        Assert.Equal(0, FileBasedPrefs.GetInt("clearsList"));
        // A shop, with no mobs, counts as cleared.
        g.Run("scene _shop", "wait 0.5");
        DungeonPlay.TakeStairs(g);
        Assert.Equal("floor_crypt", Host.ActiveScene);
        Assert.Equal(2, FileBasedPrefs.GetInt("realDeep"));
        Assert.Equal(1, FileBasedPrefs.GetInt("clearsList"));
        // An ambush on the way to the flooded dungeon's depths holds the flooded dungeon's mobs.
        FileBasedPrefs.SetString("loc", "floor_waterDungBoss");
        g.Run("scene _ambush", "wait 0.5");
        Assert.NotEmpty(GM.mobsGo);
        Assert.All(GM.mobsGo, m => Assert.Contains(m.GetComponent<Mob>().creatureID, new[] { "drowned", "crab" }));
        g.AssertNoException();
    }

    // ---- boss fights ---------------------------------------------------------------------

    [Fact]
    public void KillingTheBossFreesTheArena()
    {
        using var g = DungeonPlay.InScene("floor_catacombsBoss", 1, DungeonPlay.Knight);
        Mob boss = GM.mobsGo[0].GetComponent<Mob>();
        Assert.Equal(Mob.MobPriority.boss, boss.mobPriority);
        Assert.Contains("button ButtonExitAndSave is not interactable", g.Run("click ButtonPause", "click ButtonExitAndSave", "click ButtonContinue"));
        // The boss comes for the hero.
        float far = (boss.transform.position - Hero.transform.position).magnitude;
        g.Run("wait 1");
        Assert.True((boss.transform.position - Hero.transform.position).magnitude < far - 1f);

        Assert.True(DungeonPlay.Fight(g, () => new[] { boss.gameObject }, 1f));
        g.Run("frames 2");
        Assert.Equal("THE GIANT HAS FALLEN", Play.Shown(g, "HUD", "Message"));
        Assert.Equal(1, FileBasedPrefs.GetInt("godslayer"));
        Assert.Equal(1, FileBasedPrefs.GetInt("clearFloors"));
        Assert.Equal(1, FileBasedPrefs.GetInt("thisIsClear"));
        Assert.Equal(Hero.HP_max, Hero.HP_cur);
        Assert.NotNull(Live<UIArrowToTarget>());
        g.AssertNoException();
    }

    [Fact]
    public void ThePaladinShieldsHimselfWhileHisHammerIsOut()
    {
        // The hero stays at the arena's foot, far out of the paladin's reach: he throws his hammer.
        using var g = DungeonPlay.InScene("floor_prisonBoss", 1);
        BossAI_Paladin paladin = Live<BossAI_Paladin>();
        Animator anim = paladin.GetComponent<Animator>();
        GameObject hammer = paladin.hummer.gameObject;
        DungeonPlay.WaitFor(g, () => hammer.activeInHierarchy, 3);
        Assert.True(anim.GetBool("Block"));
        // It flies at the same speed (for the way left) on a device that draws twice the frames.
        float Speed() => hammer.GetComponent<Rigidbody2D>().velocity.magnitude / (hammer.transform.position - Hero.transform.position).magnitude;
        float speed = Speed();
        Host.FrameTime = 1f / 120f;
        g.Run("frames 2");
        Assert.Equal(speed, Speed(), 3);
        Host.FrameTime = 1f / 60f;
        g.Run("wait 0.5");
        Vector3 hero = Hero.transform.position;
        Assert.True((hammer.transform.position - hero).magnitude < (paladin.transform.position - hero).magnitude - 1f);
        // Back in his hand, the shield goes down.
        DungeonPlay.WaitFor(g, () => !hammer.activeInHierarchy, 3);
        Assert.False(anim.GetBool("Block"));
        g.AssertNoException();
    }

    // ---- quests in a run ----------------------------------------------------------------

    [Fact]
    public void ADailyQuestIsFollowedAndCompletedByKillsInTheRun()
    {
        // The base gives the day's three quests (its first: kill four animals), then the run starts.
        using var g = DungeonPlay.Session(40, ("maxRaids", 7));
        g.Run("wait 3", "click ButtonQuestsClose", "click ButtonNext", "wait 2", "click ButtonNext", "wait 4");
        Assert.Equal("floor_catacombs", Host.ActiveScene);
        Assert.StartsWith("1~animal*", FileBasedPrefs.GetString("radiantToday"));
        Assert.Equal(4, FileBasedPrefs.GetInt("1~animal"));

        // The base pinned them to the followed list; the bag's quests tab lists them, and one chosen
        // there is let go and followed again.
        Assert.Equal("1~animal", FileBasedPrefs.GetString("questInList0"));
        g.Run("key Tab", "click TabQuests");
        Assert.Equal(3, Live<QuestList>().questsRadiant.Count);
        g.Run("click QuestButton(Clone)");
        Assert.Equal("Cleansing", Play.Shown(g, "ScreenQuests", "QuestTitle"));
        Assert.Contains("Kill 4 of the kind \"Animals\" (0/4)", Play.Shown(g, "ScreenQuests", "QuestGoal"));
        Assert.Equal("Stop tracking", Play.Shown(g, "ButtonFollowQuest", "questFollowON"));
        g.Run("click ButtonFollowQuest");
        Assert.Equal("", FileBasedPrefs.GetString("questInList0"));
        Assert.Equal("Track", Play.Shown(g, "ButtonFollowQuest", "questFollowON"));
        Assert.Contains("no active object FollowedQuest0", g.Run("show FollowedQuest0"));
        g.Run("click ButtonFollowQuest");
        Assert.Equal("1~animal", FileBasedPrefs.GetString("questInList0"));
        g.Run("key Tab", "click ButtonRTB_Quests");
        Assert.Equal("Kill 4 of the kind \"Animals\" (0/4)", Play.Shown(g, "FollowedQuest0", "QuestText"));

        // Each animal killed counts; the fourth completes it.
        Assert.True(DungeonPlay.Fight(g, () => GM.mobsGo.ToArray(), until: () => FileBasedPrefs.GetInt("1~animal_value") >= 3));
        Assert.Equal("Kill 4 of the kind \"Animals\" (3/4)", Play.Shown(g, "FollowedQuest0", "QuestText"));
        Assert.Contains("no active object Mark", g.Run("show Mark"));
        Assert.True(DungeonPlay.Fight(g, () => GM.mobsGo.ToArray(), until: () => FileBasedPrefs.GetInt("1~animal_value") >= 4));
        Assert.Equal("Quest \"Cleansing\" is complete!", Play.Shown(g, "HUD", "Message"));
        Assert.Equal(1, FileBasedPrefs.GetInt("todayCompleted"));
        Assert.DoesNotContain("no active object", g.Run("show Mark"));
        g.AssertNoException();
    }

    // ---- the right-top panel ---------------------------------------------------------

    [Fact]
    public void RightTopPanelTabsMinimapZoomAndTheFullMap()
    {
        using var g = DungeonPlay.OnFloor(1, ("bld_map", 2), ("maxRaids", 7));
        // The second level of the map house marks the hero and the mobs (red), not yet the containers.
        SpriteRenderer Mark(Component c) => c.GetComponentsInChildren<SpriteRenderer>().SingleOrDefault(r => r.name.StartsWith("MinimapIcon"));
        Assert.NotNull(Mark(Hero));
        Assert.All(GM.mobsGo, m => Assert.Equal(Color.red, Mark(m.transform).color));
        Assert.All(UnityEngine.Object.FindObjectsOfType<Container>(), c => Assert.Null(Mark(c)));
        UI_RightTopBar bar = Live<UI_RightTopBar>();
        Assert.Equal(UI_RightTopBar.States.disabled, bar.cur_state);
        g.Run("click ButtonRTB_Map");
        Assert.Equal(UI_RightTopBar.States.minimap, bar.cur_state);
        Assert.Equal(1, FileBasedPrefs.GetInt("RTB_state"));
        Assert.DoesNotContain("no active object", g.Run("show BarMinimap"));
        Camera minimap = GameObject.Find("MinimapCamera").GetComponent<Camera>();
        Assert.Equal(10f, minimap.orthographicSize);
        g.Run("click ButtonZoomIn", "click ButtonZoomIn", "click ButtonZoomOut");
        Assert.Equal(9f, minimap.orthographicSize);
        Assert.Equal(9f, FileBasedPrefs.GetFloat("currentFov"));

        // The full map stops the game until it is closed.
        g.Run("click ButtonFullMap");
        Assert.DoesNotContain("no active object", g.Run("show MapFullscreen"));
        Assert.Equal(GameManager.ScreenStates.OTHER, GM.screenState);
        Assert.Equal(0f, Time.timeScale);
        g.Run("click ButtonCloseMap");
        Assert.Equal(GameManager.ScreenStates.GAME, GM.screenState);
        Assert.Equal(1f, Time.timeScale);

        // Another tab replaces it; the same tab again closes the panel.
        g.Run("click ButtonRTB_Quests");
        Assert.Equal(UI_RightTopBar.States.quests, bar.cur_state);
        Assert.Contains("no active object BarMinimap", g.Run("show BarMinimap"));
        g.Run("click ButtonRTB_Quests");
        Assert.Equal(UI_RightTopBar.States.disabled, bar.cur_state);

        // The chosen tab and zoom come back on the next floor.
        g.Run("click ButtonRTB_Map", "scene floor_catacombs", "wait 0.5");
        Assert.Equal(UI_RightTopBar.States.minimap, Live<UI_RightTopBar>().cur_state);
        Assert.Equal(9f, GameObject.Find("MinimapCamera").GetComponent<Camera>().orthographicSize);
        // From the third level the containers are marked, the sarcophagi too.
        g.Run("call FileBasedPrefs.SetInt bld_map 3", "call FileBasedPrefs.SetInt curDeep 4");
        DungeonPlay.FloorWith(g, "floor_catacombs", 1, () => UnityEngine.Object.FindObjectsOfType<SpawnOnDestroy>().Any());
        Assert.All(UnityEngine.Object.FindObjectsOfType<Container>(), c => Assert.NotNull(Mark(c)));
        // Opened first once the hero has fallen to the mobs (no hero on the floor), the full map still draws.
        DungeonPlay.Walk(g, () => GM.mobsGo.Where(m => m && m.activeInHierarchy).OrderBy(m => (m.transform.position - Hero.transform.position).sqrMagnitude).First().transform.position, 0.8f);
        DungeonPlay.WaitFor(g, () => !Hero, 120);
        g.Run("click ButtonFullMap", "frames 2");
        Assert.NotNull(Live<Minimap>().GetComponent<RawImage>().texture);
        g.AssertNoException();
    }

    [Fact]
    public void TheMapNeedsTheMapHouseOutsideArenasAndQuestsNeedRaids()
    {
        // A profile with the map house that kept the minimap open: in a boss arena the map tab is
        // shut and the panel comes up closed; before the seventh raid the quests tab is shut too.
        using var g = DungeonPlay.InScene("floor_catacombsBoss", 1, ("bld_map", 1), ("RTB_state", 1), ("maxRaids", 3));
        UI_RightTopBar bar = Live<UI_RightTopBar>();
        Assert.Equal(UI_RightTopBar.States.disabled, bar.cur_state);
        Assert.Contains("button ButtonRTB_Map is not interactable", g.Run("click ButtonRTB_Map"));
        Assert.Contains("button ButtonRTB_Quests is not interactable", g.Run("click ButtonRTB_Quests"));
        // The gamepad's "next tab" skips the shut map and quests tabs, and wraps round closed.
        g.Run("call UI_RightTopBar.ChangeTab 1");
        Assert.Equal(UI_RightTopBar.States.disabled, bar.cur_state);
        g.Run("call UI_RightTopBar.ChangeTab 4");
        Assert.Equal(UI_RightTopBar.States.disabled, bar.cur_state);
        g.AssertNoException();
    }

    // ---- pause menu and settings ------------------------------------------------------

    [Fact]
    public void PauseMenuAndSettingsThatSurviveARestart()
    {
        using var g = DungeonPlay.OnFloor(1);
        g.Run("key Escape");
        Assert.Equal(GameManager.ScreenStates.PAUSE, GM.screenState);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Catacombs lvl1", Play.Shown(g, "PauseMenu", "LocationName"));
        Assert.Equal("Floors cleared: 0", Play.Shown(g, "PauseMenu", "LocationCleared"));

        g.Run("click ButtonSettings");
        Assert.Contains("no active object PauseMenu", g.Run("show PauseMenu"));
        // Language: the texts turn Russian at once.
        g.Run("click ButtonRussian");
        Assert.Equal(1, FileBasedPrefs.GetInt("lang"));
        Assert.Equal("Закрыть", Play.Shown(g, "ButtonSettingsClose", "ui_close"));
        // Input: auto target starts off as its toggle shows, and a tick turns it on.
        g.Run("click ButtonSetInput", "click ToggleAutoTarget");
        Assert.True(GM.toggleAutoTarget.isOn && GM.autoTarget);
        // The touch stick's controls come up.
        g.Run("click ButtonInputStick");
        Assert.Equal(GameManager.InputTypes.STICK, GM.inputType);
        Assert.Equal(0, FileBasedPrefs.GetInt("input"));
        Assert.DoesNotContain("no active object", g.Run("show StickUI"));
        // Its skill buttons, never moved yet, stand at their default place on the screen.
        Vector3 place = GM.skillsButtons[0].transform.position;
        Assert.InRange(place.x, 0f, Screen.width);
        Assert.InRange(place.y, 0f, Screen.height);
        // A game option: the pointer switches blood off; closing the settings keeps it.
        g.Run("click ButtonSetMain");
        GameObject.Find("main_blood").GetComponent<Toggle>().isOn = false;
        g.Run("click ButtonSettingsClose");
        Assert.Equal(0, FileBasedPrefs.GetInt("main_blood"));
        Assert.DoesNotContain("no active object", g.Run("show PauseMenu"));
        g.Run("click ButtonContinue");
        Assert.Equal(GameManager.ScreenStates.GAME, GM.screenState);
        Assert.Equal(1f, Time.timeScale);
        g.AssertNoException();

        // After a restart the next floor is played in Russian with the stick and without blood.
        g.Run("quit");
        string output = GameSession.RunProgram(g.Folder, "wait 3", "scene floor_catacombs", "wait 1", "show GameManager.inputType", "show HUD", "quit");
        Assert.Contains("GameManager.inputType = STICK", output);
        Assert.Contains("ui_inventory: Инвентарь", output);
        Assert.Contains("\"main_blood\": 0", File.ReadAllText(Path.Combine(g.Folder, "Persistent", "FileBasedPrefs.json")));
    }

    // ---- key binding -------------------------------------------------------------------

    [Fact]
    public void ARebindIsSavedAndSurvivesARestart()
    {
        using var g = DungeonPlay.OnFloor(1);
        g.Run("key Escape", "click ButtonSettings", "click ButtonKeyBindings", "wait 0.2");
        // The first row is Confirm, on Space; its first key listens for a new one.
        Assert.Equal("Space", Play.Shown(g, "Key1", "Text"));
        g.Run("click Key1", "wait 0.1");
        Assert.Equal("...", Play.Shown(g, "Key1", "Text"));
        g.Run("key Return", "wait 0.2");
        Assert.Equal("Return", Play.Shown(g, "Key1", "Text"));
        // A selected row scrolls the list to it; once there, the list stays where the player
        // scrolls it.
        KeyBinding_UI keys = Live<KeyBinding_UI>();
        keys.ContainerTransform.GetChild(10).GetComponent<KeyContainer>().SelectVertical();
        g.Run("wait 3");
        keys.VerticalScroll.value = 0.2f;
        g.Run("frames 3");
        Assert.Equal(0.2f, keys.VerticalScroll.value);
        g.Run("click ButtonKeyBindingsClose", "click ButtonSettingsClose");
        Assert.Contains("Confirm=Key:Return", FileBasedPrefs.GetString("Bindings"));

        // Space no longer confirms the leave warning.
        g.Run("click ButtonLeave", "wait 0.2", "key Space");
        Assert.DoesNotContain("no active object", g.Run("show LeaveWarning"));
        g.AssertNoException();
        g.Run("quit");

        string output = GameSession.RunProgram(g.Folder, "wait 3", "scene floor_catacombs", "wait 1",
            "click ButtonPause", "click ButtonLeave", "wait 0.2", "key Space", "wait 1", "show LeaveWarning", "key Return", "wait 3", "quit");
        int afterReturn = output.IndexOf("> key Return");
        Assert.Contains("Leave the dungeon?", output.Substring(0, afterReturn));
        Assert.DoesNotContain("scene name: mainMenu", output.Substring(0, afterReturn));
        Assert.Contains("scene name: mainMenu", output.Substring(afterReturn));
    }

    // ---- leave the dungeon --------------------------------------------------------------

    [Fact]
    public void LeavingAppraisesTheBagAndEndsTheRun()
    {
        using var g = DungeonPlay.OnFloor(1, ("knightHelm", 141), ("potionHP", 3), ("money", 100));
        // An endless run that has passed three floors and cleared three.
        FileBasedPrefs.SetInt("realDeep", 3);
        FileBasedPrefs.SetInt("Endless", 1);
        FileBasedPrefs.SetInt("clearFloors", 3);
        // The helmet goes into the bag: it is sold with the rest for a fifth of its price. The
        // potions came from the stash (their count is above 1): they are not sold.
        g.Run("key Tab", "click EquipHead", "click ButtonEquip", "key Tab");
        Assert.Equal(2, Hero.inventory.Count);
        int fifth = Hero.inventory.First(i => i.Name == "knightHelm").Price / 5;

        g.Run("key Escape", "click ButtonLeave");
        Assert.Contains("no active object LeaveWarning", g.Run("show LeaveWarning"));
        g.Run("wait 0.2");
        Assert.Contains("Leave the dungeon?", g.Run("show LeaveWarning"));
        g.Run("click ButtonLeaveConfirm");
        Assert.Equal(100 + fifth, FileBasedPrefs.GetInt("money"));
        Assert.Equal(1, FileBasedPrefs.GetInt("maxRaids"));
        Assert.Equal(4, FileBasedPrefs.GetInt("maxDeep"));
        Assert.Equal(0, FileBasedPrefs.GetInt("realDeep"));
        Assert.Equal(1, FileBasedPrefs.GetInt("curDeep"));
        Assert.Equal(0, FileBasedPrefs.GetInt("newDungeon"));
        Assert.Equal(0, FileBasedPrefs.GetInt("clearFloors"));
        Assert.Equal(3, FileBasedPrefs.GetInt("catacombsEndless"));
        Assert.Null(Hero);
        g.Run("wait 6");
        Assert.Equal("base", Host.ActiveScene);
        g.AssertNoException();
    }

    // ---- death --------------------------------------------------------------------------

    [Fact]
    public void APhoenixFeatherRaisesTheHeroElseTheDeathScreenLeaves()
    {
        // Standing still before the rat king ends the hero; the feather he carries raises him once.
        using (var g = DungeonPlay.InScene("floor_catacombsBoss", 1, ("ressurection", 2)))
        {
            Character hero = Hero;
            Assert.Contains(hero.inventory, i => i.Name == "ressurection");
            DungeonPlay.WaitFor(g, () => hero.HP_cur <= 0 || !hero.gameObject.activeInHierarchy, 40);
            g.Run("wait 2");
            Assert.True(hero.gameObject.activeInHierarchy);
            Assert.True(hero.HP_cur > 0);
            Assert.DoesNotContain(hero.inventory, i => i.Name == "ressurection");
            Assert.NotEqual(GameManager.ScreenStates.DEATHSCREEN, GM.screenState);
            g.AssertNoException();
        }
        // Without it, the death screen sums up the run (a floor cleared, coins and gems gained) and leaves.
        using (var g = DungeonPlay.InScene("floor_catacombsBoss", 1, new[] { ("newDungeon", 1), ("moneyDefault", 100), ("curGems", 3), ("realDeep", 1), ("clearFloors", 1) }, ("money", 150)))
        {
            Character hero = Hero;
            DungeonPlay.WaitFor(g, () => !hero.gameObject.activeInHierarchy, 40);
            g.Run("wait 3");
            Assert.Equal(GameManager.ScreenStates.DEATHSCREEN, GM.screenState);
            Assert.Equal("YOU DIED", Play.Shown(g, "DeathScreen", "DeathTitle"));
            Assert.Equal("Catacombs: the lair", Play.Shown(g, "DeathScreen", "LocationNameDeath"));
            g.Run("wait 4");
            Assert.Equal(new[] { "ResultText: +50 gold", "ResultText: +3 gems", "ResultText: Floors cleared: 1 of 2" },
                g.Run("show DeathScreen").Split('\n').Where(l => l.StartsWith("ResultText")).ToArray());
            // Resurrect (its rewarded video watched) brings the hero back whole and the fight goes
            // on; dead again, the hero leaves.
            g.Run("click ButtonResurrect", "frames 2");
            Assert.Equal(GameManager.ScreenStates.GAME, GM.screenState);
            Assert.True(hero.gameObject.activeInHierarchy && hero.HP_cur == hero.HP_max);
            DungeonPlay.WaitFor(g, () => !hero.gameObject.activeInHierarchy, 40);
            g.Run("wait 7", "click ButtonDeathLeave");
            Assert.Equal(1, FileBasedPrefs.GetInt("maxRaids"));
            g.Run("wait 6");
            Assert.Equal("base", Host.ActiveScene);
            g.AssertNoException();
        }
    }

    // ---- heal after clearing ---------------------------------------------------------------

    [Fact]
    public void ABeatenAmbushOffersAHealHeldOnTheUseKey()
    {
        using var g = DungeonPlay.OnFloor(1, DungeonPlay.Knight);
        g.Run("scene _ambush", "wait 0.5");
        Assert.Contains("no active object HealButton", g.Run("show HealButton"));
        Assert.True(DungeonPlay.Fight(g, () => GM.mobsGo.ToArray(), 1f));
        g.Run("frames 2");
        Assert.Equal("Ambush beaten off!", Play.Shown(g, "HUD", "Message"));
        Assert.DoesNotContain("no active object", g.Run("show HealButton"));
        Character hero = Hero;
        Assert.True(hero.HP_cur < hero.HP_max);
        // A tap of the use key does not heal; holding it a second does, and on the stairs the
        // hold does not take them too.
        g.Run("key Space 5");
        Assert.True(hero.HP_cur < hero.HP_max);
        Transform stairs = Live<UO_Stairs>().transform;
        DungeonPlay.Walk(g, () => stairs.position, 0.2f);
        g.Run("key Space 70", "wait 1");
        Assert.Equal("_ambush", Host.ActiveScene);
        Assert.Equal(hero.HP_max, hero.HP_cur);
        Assert.Equal(hero.ST_max, hero.ST_cur);
        Assert.Contains("no active object HealButton", g.Run("show HealButton"));
        g.AssertNoException();
    }

    // ---- help and pointers --------------------------------------------------------------

    [Fact]
    public void HelpPagesAndTheArrowToTheStairs()
    {
        using var g = DungeonPlay.Session(1, DungeonPlay.Knight);
        g.Run("wait 3", "click ButtonHelp");
        Assert.Equal("Move with W A S D. Hold Shift to run.", Play.Shown(g, "HelpTextBox", "HelpText"));
        Assert.Equal(0f, Time.timeScale);
        g.Run("click ButtonHelpClose");
        Assert.Contains("no active object HelpTextBox", g.Run("show HelpTextBox"));
        Assert.Equal(1f, Time.timeScale);
        // In an open shop list the help key explains the shop.
        g.Run("click ButtonNext", "wait 2", "click ButtonHead", "wait 0.3", "key F");
        Assert.StartsWith("The shop.", Play.Shown(g, "HelpTextBox", "HelpText"));
        g.Run("click ButtonHelpClose");

        // A beaten ambush points the way to its stairs.
        g.Run("click ButtonNext", "wait 4", "scene _ambush", "wait 0.5");
        Assert.Null(Live<UIArrowToTarget>());
        Assert.True(DungeonPlay.Fight(g, () => GM.mobsGo.ToArray(), 1f));
        g.Run("frames 2");
        UIArrowToTarget arrow = Live<UIArrowToTarget>();
        Assert.NotNull(arrow);
        GameObject image = arrow.transform.GetChild(0).gameObject;
        Transform stairs = Live<Stairs>().transform;
        // It shows only while the stairs are out of sight.
        Assert.False(image.activeInHierarchy);
        DungeonPlay.Walk(g, stairs.position.x + 6f, stairs.position.y - 9f);
        g.Run("frames 2");
        Assert.True(image.activeInHierarchy);
        Assert.True(Vector3.Dot(arrow.transform.right, (stairs.position - Hero.transform.position).normalized) > 0.99f);
        DungeonPlay.Walk(g, stairs.position.x, stairs.position.y - 1f);
        g.Run("frames 2");
        Assert.False(image.activeInHierarchy);

        // A selected settings toggle explains itself in the player's language.
        g.Run("key Escape", "click ButtonSettings", "click ToggleCamShake");
        Assert.Equal("The camera shakes at heavy blows.", Play.Shown(g, "Tip(Clone)", "Tip(Clone)"));
        g.Run("click ButtonRussian", "click main_blood");
        Assert.Equal("Раны кровоточат и оставляют пятна крови.", Play.Shown(g, "Tip(Clone)", "Tip(Clone)"));
        g.AssertNoException();
    }

    // ---- traps -----------------------------------------------------------------------------

    [Fact]
    public void TrapsHurtOrTeleportTheHeroAndSpringsRestoreIt()
    {
        // Floors of the catacombs, the fourth depth (the sixth floor passed in this run), then the
        // second: each below is the first from its seed on with the object in question a few steps
        // from the hero.
        using var g = DungeonPlay.InScene("floor_catacombs", 4, new[] { ("curDeep", 4), ("realDeep", 6) });
        Character hero = Hero;
        T Find<T>(int seed, Func<T, bool> which = null, int cells = 12) where T : Component
        {
            DungeonPlay.FloorWith(g, "floor_catacombs", seed, () => DungeonPlay.Close(cells, which).Length > 0);
            return DungeonPlay.Close(cells, which)[0];
        }
        // The floor's mobs, which would hurt the hero, are put down once it stands that near a point.
        void PutDown(Vector3 to, float near)
        {
            DungeonFightTests.Walk(g, () => to, near);
            g.Run("call GameManager.KillThemAll", "wait 1.5");
        }
        // A trap is trodden on (the floor's mobs put down first if asked); returns the health before
        // the step that set it off.
        float Tread(Component trap, bool putDown = false)
        {
            Vector3 to = trap.transform.position;
            if (putDown) PutDown(to, 99f);
            DungeonFightTests.Walk(g, () => to, 1f);
            float before = hero.HP_cur;
            for (int i = 0; i < 60 && trap; i++)
            {
                before = hero.HP_cur;
                DungeonPlay.Step(g, to);
            }
            Assert.False(trap);
            return before;
        }

        // A rune no mob stands near (mobs set runes off too).
        TrapRune rune = Find<TrapRune>(1, r => !GM.mobsGo.Any(m => (m.transform.position - r.transform.position).magnitude < 4f), 16);
        // 6, plus the depth times 0.8 to 1.2.
        float damage = rune.damage;
        Assert.InRange(damage, 10f, 13f);
        Assert.Equal(Tread(rune) - damage, hero.HP_cur, 0.2f);
        Assert.Contains(hero.buffsList, e => e is Debuff && ((Debuff)e).debuffType == DebuffTypes.Stun);

        // Broken, a sarcophagus lets out two or three of the dead, who join the floor's mobs.
        Container coffin = Find<SpawnOnDestroy>(1).GetComponent<Container>();
        var mobs = new HashSet<GameObject>(GM.mobsGo);
        DungeonFightTests.Walk(g, () => coffin.transform.position, 0.7f);
        for (int i = 0; i < 10 && coffin; i++)
        {
            DungeonPlay.Aim(g, coffin.transform.position, true);
            g.Run("wait 0.4");
        }
        Assert.False(coffin);
        Assert.InRange(GM.mobsGo.Count(m => !mobs.Contains(m) && m.activeInHierarchy && (m.name.StartsWith("skeleton") || m.name.StartsWith("zombie"))), 2, 3);

        // A teleport rune knows the ones laid before it: the last of several sends the hero to one
        // of them, and both go.
        TrapTeleport[] Runes() => UnityEngine.Object.FindObjectsOfType<TrapTeleport>();
        TrapTeleport last = Find<TrapTeleport>(1, t => Runes().Length > 1 && t == Runes().Last(), 16);
        Vector3[] spots = Runes().Select(r => r.transform.position).ToArray();
        Tread(last, true);
        Vector3 spot = Assert.Single(spots.Take(spots.Length - 1), p => (p - hero.transform.position).magnitude < 0.6f);
        Assert.DoesNotContain(Runes(), r => r.transform.position == spot);

        // The second depth: spikes, and traps on the walls among milder mobs.
        FileBasedPrefs.SetInt("curDeep", 2);
        TrapSpikesTrigger spikes = Find<TrapSpikesTrigger>(1);
        Vector3 at = spikes.transform.position;
        DungeonFightTests.Walk(g, () => at, 1.2f);
        // The step that brings the hero onto them (within the two bodies' radii) costs their damage.
        float reach = 0.35f + 0.25f, hp = hero.HP_cur;
        for (int i = 0; i < 20 && (at - hero.transform.position).magnitude >= reach; i++)
        {
            hp = hero.HP_cur;
            DungeonPlay.Step(g, at);
        }
        Assert.Equal(hp - spikes.damage, hero.HP_cur, 0.2f);

        // Flames and rays from the walls go off and on in turns; on, they hurt what stands in them
        // (more than it loses anyway while they are off).
        foreach (string name in new[] { "FlameTrap", "RayTrap" })
        {
            TrapEnableDisable trap = Find<TrapEnableDisable>(1, t => t.name.StartsWith(name));
            PutDown(trap.transform.position, 2f);
            DungeonFightTests.Walk(g, () => trap.transform.position, 0.1f);
            float[] lost = new float[2];
            foreach (bool on in new[] { false, true })
            {
                DungeonPlay.WaitFor(g, () => trap.ActivatedGo.activeInHierarchy == on, 4);
                hp = hero.HP_cur;
                g.Run("wait 1");
                lost[on ? 1 : 0] = hp - hero.HP_cur;
            }
            Assert.True(lost[1] - lost[0] > 0.5f, name);
        }

        // In a spring the hero gets two points of stamina (or health) a second more than its own
        // regeneration.
        float Spring(Component spring, Func<float> stat, params string[] drain)
        {
            Vector3 to = spring.transform.position;
            PutDown(to, 1.8f);
            g.Run(drain);
            float before = stat();
            g.Run("wait 1");
            float outside = stat() - before;
            DungeonFightTests.Walk(g, () => to, 0.2f);
            g.Run(drain);
            before = stat();
            g.Run("wait 1");
            return stat() - before - outside;
        }
        Assert.Equal(2f, Spring(Find<ManaRegen>(1, null, 20), () => hero.ST_cur, Enumerable.Repeat(new[] { "key Mouse1", "wait 0.5" }, 6).SelectMany(c => c).ToArray()), 0.3f);
        Assert.Equal(2f, Spring(Find<HealthRegen>(1, null, 20), () => hero.HP_cur), 0.3f);

        // A hero who sets out again with an antidote in his pocket drinks it against a rune's
        // stun, and swings again at once.
        g.Run("key Escape", "frames 5", "click ButtonLeave", "frames 10", "click ButtonLeaveConfirm", "wait 8");
        foreach (var (key, value) in new[] { ("antidote", 2), ("bld_pockets", 1), ("curDeep", 4) }) FileBasedPrefs.SetInt(key, value);
        Tread(Find<TrapRune>(1), true);
        g.Run("click QuickSlot0");
        float st = Hero.ST_cur;
        g.Run("key Mouse0", "wait 0.3");
        Assert.True(Hero.ST_cur < st);
        g.AssertNoException();
    }

    // ---- debug cheats -------------------------------------------------------------------

    [Fact]
    public void CheatsOnePunchKillThemAllAndClearThePrefs()
    {
        using var g = DungeonPlay.InScene("floor_catacombsBoss", 1);
        Character hero = Hero;
        Mob boss = GM.mobsGo[0].GetComponent<Mob>();
        float damage = hero.attackDamage;
        // The pointer switches the toggle; its value-changed event calls the cheat. One strike
        // fells the rat king.
        GM.opTog.isOn = true;
        DungeonPlay.Walk(g, () => boss.transform.position, 1f);
        DungeonPlay.Aim(g, boss.transform.position, true);
        g.Run("wait 0.5");
        Assert.False(boss.gameObject.activeInHierarchy);
        Assert.Equal(1, FileBasedPrefs.GetInt("godslayer"));
        GM.opTog.isOn = false;
        Assert.Equal(damage, hero.attackDamage);
        // A slime of the Flooded dungeon falls to a strike like the rest, and no other takes its
        // place.
        g.Run("call FileBasedPrefs.SetInt curDeep 3");
        DungeonPlay.FloorWith(g, "floor_waterDung", 1, () => GM.mobsGo.Any(m => m.name.StartsWith("slime")));
        var mobs = new HashSet<GameObject>(GM.mobsGo);
        GameObject slime = GM.mobsGo.First(m => m.name.StartsWith("slime"));
        GM.opTog.isOn = true;
        Assert.True(DungeonPlay.Fight(g, () => new[] { slime }));
        Assert.Subset(mobs, new HashSet<GameObject>(GM.mobsGo));
        GM.opTog.isOn = false;

        // Kill them all: every mob of a floor falls and the floor is cleared.
        int left = GM.mobsGo.Count, killed = FileBasedPrefs.GetInt("KilledMonsters");
        g.Run("key Escape", "click ButtonSettings", "click ButtonKillThemAll", "click ButtonSettingsClose", "click ButtonContinue", "wait 1");
        Assert.Empty(GM.mobsGo);
        Assert.Equal(killed + left, FileBasedPrefs.GetInt("KilledMonsters"));
        Assert.Equal("FLOOR CLEARED", Play.Shown(g, "HUD", "Message"));
        // Clearing the prefs forgets the whole profile.
        g.Run("key Escape", "click ButtonSettings", "click ButtonClearAllPrefs");
        Assert.False(FileBasedPrefs.HasKey("bld_war"));
        Assert.False(FileBasedPrefs.HasKey("gems"));
        g.AssertNoException();
    }
}

/// <summary>
/// Playing in the dungeon as a keyboard-and-mouse player does: walking with the keys, aiming and
/// striking with the mouse, from a seeded start.
/// </summary>
static class DungeonPlay
{
    public static Character Hero => UnityEngine.Object.FindObjectOfType<Character>();

    /// <summary>
    /// A warrior dressed and trained for a boss: the best sword, helmet, mail and shield bought,
    /// the hospital and the fighting school built up.
    /// </summary>
    public static readonly (string, object)[] Knight =
    {
        ("knightSword", 141), ("chainMail", 141), ("knightHelm", 141), ("ironShield", 131), ("bld_fght", 10), ("bld_hsptl", 10), ("curPoints0", 10)
    };

    /// <summary>
    /// Seeds UnityEngine.Random (as Random.InitState would). Called as the session starts, before a
    /// scene loads: the loading screen draws its length from the clock-seeded generator, and the
    /// frame a scene starts on decides the rest of the run (its timers and physics steps), so a
    /// seed set only after a load does not repeat a run.
    /// </summary>
    public static void Seed(int seed)
    {
        uint a = (uint)seed * 2654435761u, b = a * 1812433253u + 1u, c = b * 1812433253u + 1u, d = c * 1812433253u + 1u;
        UnityEngine.Random.state = JsonUtility.FromJson<UnityEngine.Random.State>(
            "{\"s0\":" + (int)a + ",\"s1\":" + (int)b + ",\"s2\":" + (int)c + ",\"s3\":" + (int)d + "}");
    }

    /// <summary>
    /// A seeded session on a profile of the new game with the given prefs (a restart: the base).
    /// </summary>
    public static GameSession Session(int seed, params (string key, object value)[] prefs)
    {
        var g = new GameSession(Play.NewGameProfile(prefs));
        Seed(seed);
        return g;
    }

    /// <summary>
    /// The first floor of the catacombs, reached as the player does: the base's and the character
    /// screen's "next" buttons, then the world map sends a new player on.
    /// </summary>
    public static GameSession OnFloor(int seed, params (string key, object value)[] prefs)
    {
        var g = Session(seed, prefs);
        g.Run("wait 3", "click ButtonNext", "wait 2", "click ButtonNext", "wait 4");
        Assert.Equal("floor_catacombs", Host.ActiveScene);
        return g;
    }

    /// <summary>
    /// A dungeon scene loaded from the base with the host's scene command.
    /// </summary>
    public static GameSession InScene(string scene, int seed, params (string key, object value)[] prefs) =>
        InScene(scene, seed, new (string, int)[0], prefs);

    /// <summary>
    /// The same, in a run that has come so far: the run's counters (which the main menu clears)
    /// are set at the base.
    /// </summary>
    public static GameSession InScene(string scene, int seed, (string key, int value)[] run, params (string key, object value)[] prefs)
    {
        var g = Session(seed, prefs);
        g.Run("wait 3");
        foreach (var (key, value) in run)
        {
            FileBasedPrefs.SetInt(key, value);
        }
        g.Run("scene " + scene, "wait 0.5");
        Assert.Equal(scene, Host.ActiveScene);
        return g;
    }

    /// <summary>
    /// Loads the scene built from seed, seed + 1, ... (the generator seeded as it is built) until
    /// one has what is asked for, at most a hundred times.
    /// </summary>
    public static void FloorWith(GameSession g, string scene, int seed, Func<bool> has)
    {
        for (int i = 0; i < 100 && (i == 0 || !has()); i++)
        {
            Seed(seed + i);
            g.Run("scene " + scene, "frames 2");
        }
        Assert.True(has(), "no " + scene + " from seed " + seed + " on has it");
    }

    /// <summary>
    /// The objects of that kind the hero reaches within so many floor cells, the nearest first.
    /// </summary>
    public static T[] Close<T>(int cells, Func<T, bool> which = null) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().Where(t => which == null || which(t))
            .Select(t => (t, n: DungeonFightTests.Cells(t.transform.position))).Where(p => p.n > 0 && p.n <= cells)
            .OrderBy(p => p.n).Select(p => p.t).ToArray();

    /// <summary>
    /// Runs frames until the condition holds (at most the given seconds of game time).
    /// </summary>
    public static void WaitFor(GameSession g, Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 10 && !done(); i++)
        {
            g.Run("wait 0.1");
        }
        Assert.True(done(), "waited " + seconds + " s in vain");
    }

    /// <summary>
    /// One press of a movement key towards a point, along its farther axis (a sixth of a second
    /// at most).
    /// </summary>
    public static void Step(GameSession g, Vector3 to)
    {
        Vector3 d = to - Hero.transform.position;
        bool x = Mathf.Abs(d.x) > Mathf.Abs(d.y);
        float along = x ? d.x : d.y;
        int frames = Mathf.Clamp((int)(Mathf.Abs(along) / 0.05f), 1, 10);
        g.Run("key " + (x ? (along > 0 ? "D" : "A") : (along > 0 ? "W" : "S")) + " " + frames);
    }

    /// <summary>
    /// The floor cells from the hero's cell to a point's, stepping to the four neighbours
    /// (breadth first over the floor tile map the scene was built on) round the containers'
    /// cells; empty when there is no way.
    /// </summary>
    public static List<(int x, int y)> Path(Vector3 from, Vector3 to)
    {
        var floor = UnityEngine.Object.FindObjectOfType<Generation>().tilemap_Floor;
        (int x, int y) start = (Mathf.RoundToInt(from.x), Mathf.RoundToInt(from.y)), end = (Mathf.RoundToInt(to.x), Mathf.RoundToInt(to.y));
        var blocked = new HashSet<(int x, int y)>(UnityEngine.Object.FindObjectsOfType<Container>().Select(c => (Mathf.RoundToInt(c.transform.position.x), Mathf.RoundToInt(c.transform.position.y))));
        var before = new Dictionary<(int x, int y), (int x, int y)> { [start] = start };
        var queue = new Queue<(int x, int y)>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            var cell = queue.Dequeue();
            if (cell == end)
            {
                var path = new List<(int x, int y)> { cell };
                while (cell != start) path.Insert(0, cell = before[cell]);
                return path;
            }
            foreach (var next in new[] { (cell.x + 1, cell.y), (cell.x - 1, cell.y), (cell.x, cell.y + 1), (cell.x, cell.y - 1) })
            {
                if (!before.ContainsKey(next) && floor.GetTile(new Vector3Int(next.Item1, next.Item2, 0)) != null && (next == end || !blocked.Contains(next)))
                {
                    before[next] = cell;
                    queue.Enqueue(next);
                }
            }
        }
        return new List<(int x, int y)>();
    }

    /// <summary>
    /// Walks with the keys until the hero is within stop of the point, along the floor: to the
    /// middle of the next cell on the way while more than one lies between.
    /// </summary>
    public static void Walk(GameSession g, Func<Vector3> to, float stop = 0.3f, int steps = 200)
    {
        for (int i = 0; i < steps; i++)
        {
            Vector3 d = to() - Hero.transform.position;
            d.z = 0f;
            if (d.magnitude < stop) return;
            var path = Path(Hero.transform.position, to());
            Step(g, path.Count > 2 ? new Vector3(path[1].x, path[1].y, 0f) : to());
        }
        Assert.Fail("could not walk to " + to() + " from " + Hero.transform.position);
    }

    public static void Walk(GameSession g, float x, float y, float stop = 0.3f) => Walk(g, () => new Vector3(x, y, 0f), stop);

    /// <summary>
    /// Walks onto the stairs, uses them with the use key and waits for the next scene.
    /// </summary>
    public static void TakeStairs(GameSession g)
    {
        Transform stairs = UnityEngine.Object.FindObjectOfType<UO_Stairs>().transform;
        string scene = Host.ActiveScene;
        Walk(g, () => stairs.position, 0.2f);
        g.Run("key Space");
        WaitFor(g, () => Host.ActiveScene != scene && Host.ActiveScene != "_loadingScreen", 8);
        g.Run("wait 0.5");
    }

    /// <summary>
    /// Moves the mouse onto a world point (the hero turns to it), clicking the left button if asked.
    /// </summary>
    public static void Aim(GameSession g, Vector3 at, bool click = false)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(at);
        g.Run("mouse " + (int)s.x + " " + (int)s.y + (click ? " 0" : ""));
    }

    /// <summary>
    /// Goes for the nearest of the foes and strikes it when within reach, until none is left or
    /// the condition holds (true) or the hero falls or time runs out (false).
    /// </summary>
    public static bool Fight(GameSession g, Func<IEnumerable<GameObject>> foes, float reach = 0.9f, int steps = 400, Func<bool> until = null)
    {
        // A foe that three strikes within reach leave unhurt (one inside a wall, out of the
        // strikes' sight) is left alone.
        Dictionary<GameObject, int> missed = new Dictionary<GameObject, int>();
        for (int i = 0; i < steps; i++)
        {
            if (until != null && until()) return true;
            if (!Hero || !Hero.gameObject.activeInHierarchy) return false;
            Vector3 me = Hero.transform.position;
            GameObject foe = foes().Where(f => f && f.activeInHierarchy && (!missed.ContainsKey(f) || missed[f] < 3))
                .OrderBy(f => (f.transform.position - me).sqrMagnitude).FirstOrDefault();
            if (foe == null) return until == null;
            if ((foe.transform.position - me).magnitude < reach)
            {
                Creature c = foe.GetComponent<Creature>();
                float hp = c.HP_cur;
                Aim(g, foe.transform.position, true);
                g.Run("wait 0.3");
                missed[foe] = c.HP_cur < hp ? 0 : (missed.ContainsKey(foe) ? missed[foe] : 0) + 1;
            }
            else
            {
                // Along the floor, round walls and containers; a foe with no way to it is left alone.
                var path = Path(me, foe.transform.position);
                if (path.Count == 0) { missed[foe] = 3; continue; }
                Aim(g, foe.transform.position);
                Step(g, path.Count > 2 ? new Vector3(path[1].x, path[1].y, 0f) : foe.transform.position);
            }
        }
        return false;
    }
}
