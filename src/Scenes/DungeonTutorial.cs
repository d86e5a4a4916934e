using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene "_tutorial_light": the dungeon set around a fixed layout (the generator only puts the
/// hero at (22.5, 15)) and the tutorial's script, LocationManager_TutorialLight (on the object the
/// mentor's dialogue answers call, "LocationManager"), with its panel TutorialNew and the stairs
/// pointer. The layout, in the order the script walks it:
/// the hall where the mentor, the dummy and the axe wait; door 1 to the corridor north, where a
/// trigger brings the mentor into the first rats' room (TeleportMentor_1); door 2 to the second
/// rats' room with the chest holding a shield; door 3 to the way down to the arena, where a
/// trigger starts the talk before the battle; door 4 at the arena's entry; the arena with the
/// mini-boss, its squad and the spawners (shown by ShowBoss, started by StartBattle); door 5 to
/// the stairs room.
/// </summary>
public static class DungeonTutorial
{
    public static void Build()
    {
        DungeonScenes.Dungeon d = DungeonScenes.BuildController(Locations.tutorial, DungeonScenes.LaidOut, false, false);
        GameManager gm = d.gm;
        d.genM.useCustomCP = true;
        d.genM.customCharacterPosition = new Vector2(22.5f, 15f);
        d.gen.sizeX = 80;
        d.gen.sizeY = 46;

        DungeonScenes.Lay(d,
            new int[] { 15, 10, 16, 11 },   // hall
            new int[] { 31, 14, 5, 3 },     // door 1, corridor east
            new int[] { 33, 17, 3, 15 },    // corridor north
            new int[] { 32, 32, 10, 12 },   // rats' room 1
            new int[] { 42, 37, 4, 3 },     // door 2
            new int[] { 46, 32, 10, 12 },   // rats' room 2
            new int[] { 50, 22, 3, 10 },    // door 3, the way down
            new int[] { 53, 22, 3, 3 },     // door 4
            new int[] { 56, 16, 14, 14 },   // arena
            new int[] { 70, 23, 2, 3 },     // door 5
            new int[] { 72, 21, 5, 7 });    // stairs room

        LocationManager_TutorialLight lm = SceneKit.Add<LocationManager_TutorialLight>(SceneKit.Object("LocationManager"));
        lm.AxeItem = (SO_Item)Resources.Load("Items/Weapon/ironAxe");

        // The people and the dummy in the hall.
        lm.Mentor = Object.Instantiate(DungeonCreatures.Mentor, new Vector3(28f, 15.5f, 0f), Quaternion.Euler(0f, 0f, 180f)).GetComponent<NPC>();
        lm.Dummy = Object.Instantiate(DungeonCreatures.Dummy, new Vector3(25.5f, 18.5f, 0f), Quaternion.identity).GetComponent<Creature>();
        lm.AxeDrop = lm.AxeItem.CreateDrop(new Vector2(26.5f, 14.5f));
        lm.AxeDrop.GetComponent<ItemDrop>().CanBeRecipe = false;
        lm.AxeDrop.SetActive(false);
        Trigger(new Vector2(28f, 15.5f), 1.5f, lm, "MentorMoveToMe");
        // A table by the hall's wall whose page tells how to move.
        Object.Instantiate(DungeonObjects.TutorialTable, new Vector3(18f, 19f, 0f), Quaternion.identity).GetComponent<UO_TableTutorial>().tutorialID = "help_1";

        // Doors.
        lm.door = Door(new Vector2(31f, 15f), new Vector2(1f, 3f), true, false);
        lm.door2 = Door(new Vector2(42f, 38f), new Vector2(1f, 3f), true, false);
        lm.door3 = Door(new Vector2(51f, 31f), new Vector2(3f, 1f), true, false);
        lm.door4 = Door(new Vector2(54f, 23f), new Vector2(1f, 3f), false, false);
        lm.door5 = Door(new Vector2(70f, 24f), new Vector2(1f, 3f), true, false);

        // The rats' rooms.
        Trigger(new Vector2(34f, 31f), 1f, lm, "TeleportMentor_1");
        lm.Rats = new List<GameObject>();
        lm.Rats.Add(DungeonScenes.Place(gm, DungeonCreatures.Mobs["rat"], new Vector2(35f, 41f)));
        lm.Rats.Add(DungeonScenes.Place(gm, DungeonCreatures.Mobs["rat"], new Vector2(38f, 42f)));
        lm.Rats.Add(DungeonScenes.Place(gm, DungeonCreatures.Mobs["rat"], new Vector2(40f, 40f)));
        lm.Rats2 = new List<GameObject>();
        lm.Rats2.Add(DungeonScenes.Place(gm, DungeonCreatures.Mobs["rat"], new Vector2(49f, 41f)));
        lm.Rats2.Add(DungeonScenes.Place(gm, DungeonCreatures.Mobs["rat"], new Vector2(52f, 42f)));
        lm.Rats2.Add(DungeonScenes.Place(gm, DungeonCreatures.Mobs["bigRat"], new Vector2(54f, 38f)));
        lm.Rats2.Add(DungeonScenes.Place(gm, DungeonCreatures.Mobs["rat"], new Vector2(53f, 34f)));
        lm.chestWithShield = Object.Instantiate(DungeonPrefabs.Chest, new Vector3(47f, 42.5f, 0f), Quaternion.identity).GetComponent<Container>();
        lm.chestWithShield.price = 300f;
        lm.chestWithShield.coinsDrop.Clear();
        lm.chestWithShield.itemsList.Clear();
        lm.chestWithShield.itemsList.Add((SO_Item)Resources.Load("Items/Shield/woodenShield"));

        // The arena: the mini-boss and its squad appear with EnableBoss; the spawners start with
        // the battle.
        Trigger(new Vector2(65f, 23f), 1.5f, lm, "TalkWithMentorBeforeBattle");
        lm.DisableBoss = SceneKit.Object("BossHidden");
        lm.DisableBoss.transform.position = new Vector2(62f, 25f);
        SceneKit.Add<SpriteRenderer>(lm.DisableBoss).sprite = SceneKit.Blank;
        lm.EnableBoss = SceneKit.Object("BossShown");
        GameObject boss = DungeonScenes.Place(gm, DungeonCreatures.Mobs["bigRat"], new Vector2(62f, 25f));
        boss.name = "ElderRat";
        boss.transform.SetParent(lm.EnableBoss.transform);
        boss.transform.localScale = Vector3.one * 1.5f;
        lm.Boss = boss.GetComponent<Mob>();
        lm.Boss.mobPriority = Mob.MobPriority.miniBoss;
        lm.Boss.HP_max = 60f;
        lm.Boss.attackDamage = 2.5f;
        lm.Boss.normalLvl = 3;
        lm.BossSquad = new List<GameObject>();
        Vector2[] squad = { new Vector2(60f, 27f), new Vector2(64f, 27f), new Vector2(62f, 28f) };
        foreach (Vector2 spot in squad)
        {
            GameObject rat = DungeonScenes.Place(gm, DungeonCreatures.Mobs["rat"], spot);
            rat.transform.SetParent(lm.EnableBoss.transform);
            lm.BossSquad.Add(rat);
        }
        lm.Spawners = SceneKit.Object("Spawners", lm.EnableBoss.transform);
        lm.Spawners.SetActive(false);
        Spawner(lm.Spawners.transform, new Vector2(58f, 28f));
        Spawner(lm.Spawners.transform, new Vector2(67f, 18f));

        Object.Instantiate(DungeonPrefabs.Stairs, new Vector3(73f, 24.5f, 0f), Quaternion.identity);
        Object.Instantiate(DungeonPrefabs.StairsArrow, new Vector3(22.5f, 15f, 0f), Quaternion.identity);

        BuildTutorialUI(d.controller.transform.GetChild(0), lm);
    }

    /// <summary>
    /// A trigger that sends event to the location script when the hero steps in (once).
    /// </summary>
    static void Trigger(Vector2 position, float radius, MonoBehaviour script, string evt)
    {
        GameObject go = SceneKit.Object("Trigger_" + evt);
        go.transform.position = position;
        DungeonPrefabs.Trigger(go, radius);
        TriggerEvent t = SceneKit.Add<TriggerEvent>(go);
        t.ScriptObj = script;
        t.Event = evt;
        t.once = true;
    }

    /// <summary>
    /// A door used through the use button (UO_Door): shut, it fills its doorway (size) like the
    /// wall and blocks the way, sight and arrows; open, a passage.
    /// </summary>
    static UO_Door Door(Vector2 position, Vector2 size, bool locked, bool open)
    {
        GameObject go = SceneKit.Object("Door");
        go.transform.position = position;
        DungeonPrefabs.Trigger(go, 0.9f);
        UsableObject use = SceneKit.Add<UsableObject>(go);
        use.Icon = SceneKit.Blank;
        use.disableButtonOnUse = false;
        UO_Door door = SceneKit.Add<UO_Door>(go);
        door.needKey = locked;
        door.Opened = SceneKit.Object("Opened", go.transform);
        SceneKit.Add<SpriteRenderer>(door.Opened).sprite = SceneKit.Blank;
        door.Closed = SceneKit.Object("Closed", go.transform);
        door.Closed.layer = DungeonPrefabs.ObstaclesLayer;
        SceneKit.Add<SpriteRenderer>(door.Closed).sprite = SceneKit.Blank;
        SceneKit.Add<BoxCollider2D>(door.Closed).size = size;
        door.Opened.SetActive(open);
        door.Closed.SetActive(!open);
        return door;
    }

    static void Spawner(Transform parent, Vector2 position)
    {
        GameObject go = SceneKit.Object("Spawner", parent);
        go.transform.position = position;
        Spawner s = SceneKit.Add<Spawner>(go);
        s.mobs = new GameObject[] { DungeonCreatures.Mobs["rat"] };
        s.timer = 4f;
        s.range = 1f;
        s.spawnChance = 0.05f;
        s.maxCreatures_OneTime = 2;
        s.maxCreatures_All = 6;
        s.killAllOnDestroy = true;
        s.obstacles = DungeonPrefabs.Obstacles;
    }

    /// <summary>
    /// The tutorial's own UI on the dungeon canvas: the control hints and masks the script shows
    /// step by step, the three knobs, the hand, the mini-boss's bar and name, the current aim, and
    /// the paged panel TutorialNew (right and left texts, the hand, the blinking hint).
    /// </summary>
    static void BuildTutorialUI(Transform canvas, LocationManager_TutorialLight lm)
    {
        GameObject go = SceneKit.UI(canvas, "Tutorial");
        Transform t = go.transform;
        lm.Stick = SceneKit.Image(t, "HintStick").gameObject;
        lm.AtckSpd = SceneKit.Image(t, "HintAttackSpd").gameObject;
        lm.AtckStr = SceneKit.Image(t, "HintAttackStr").gameObject;
        lm.AtckSpec = SceneKit.Image(t, "HintAttackSpec").gameObject;
        lm.AtckSpd2 = SceneKit.Image(t, "HintAttackSpd2").gameObject;
        lm.AtckStr2 = SceneKit.Image(t, "HintAttackStr2").gameObject;
        lm.AtckSpec2 = SceneKit.Image(t, "HintAttackSpec2").gameObject;
        lm.StatsAndInv = SceneKit.Image(t, "HintStatsAndInventory").gameObject;
        lm.StickMask = SceneKit.Image(t, "MaskStick").gameObject;
        lm.SkillsMask = SceneKit.Image(t, "MaskSkills").gameObject;
        lm.StatsAndInvMask = SceneKit.Image(t, "MaskStatsAndInventory").gameObject;
        lm.RightUpMask = SceneKit.Image(t, "MaskRightUp").gameObject;
        lm.knobMask = SceneKit.Image(t, "MaskKnob").gameObject;
        lm.RightPanelHand = SceneKit.Image(t, "RightPanelHand").gameObject;
        lm.knobObjects = new GameObject[] { SceneKit.Image(t, "Knob0").gameObject, SceneKit.Image(t, "Knob1").gameObject, SceneKit.Image(t, "Knob2").gameObject };
        lm.DISABLE_ME = new GameObject[0];

        lm.BossStats = SceneKit.UI(t, "BossStats");
        lm.BossStatesHPs = new Image[] { SceneKit.Image(lm.BossStats.transform, "BossHP") };
        lm.BossStatesName = SceneKit.Text(lm.BossStats.transform, "BossName");
        lm.QuestText = SceneKit.Text(t, "QuestText");
        lm.StatsHeader = SceneKit.Rect(SceneKit.UI(t, "StatsHeader"));

        GameObject panel = SceneKit.UI(t, "TutorialNew");
        SceneKit.Add<Animation>(panel);
        TutorialNew tn = SceneKit.Add<TutorialNew>(panel);
        tn.tutorialText = SceneKit.Text(panel.transform, "TutorialText");
        tn.tutorialTextLeft = SceneKit.Text(panel.transform, "TutorialTextLeft");
        tn.Hand = SceneKit.Image(panel.transform, "Hand").transform;
        tn.tutMessageText = SceneKit.Text(panel.transform, "TutorialMessage");
        SceneKit.Animator(tn.tutMessageText.gameObject);
    }
}
