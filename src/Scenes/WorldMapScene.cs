/*
 * Builds the world map scene in code. After the EventSystem, KeyBinding, canvas and QuestManager
 * object, it creates the WorldManager and fills its fields in three steps: Map, Details and Tabs.
 * These must run in that order, because Tabs finds the "LocationInfo" panel that Details creates.
 * Map turns the locations table into one button per entry plus two arrays kept in the same order,
 * so the index a button passes to ButtonLocation names both its Image and its LocationsClass. Tabs
 * adds the tab switcher, the quest list screen and the endless start-floor buttons.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene "worldMap" (ChoseCharsManager goes on to it): WorldManager with a button per location
/// (LocationsClass on each), the location's detail panel, the entry-fee warning and the tutorial
/// prompt; WorldMap_Tabs (location, quests, endless start floors); WorldMap_QuestList over the
/// daily quests of QuestManager; Help.
/// </summary>
public static class WorldMapScene
{
    /// <summary>
    /// A location of the map as the inspector holds it: the floor scene is "floor_" + location;
    /// an endless entry opens with "&lt;location&gt;Endless", a normal one with "&lt;location&gt;".
    /// </summary>
    struct LocationData
    {
        public Locations location;
        public int pricePercents;
        public bool endless, bossArena;

        /// <summary>
        /// Both flags default to false, so a normal entry needs only its location and price.
        /// </summary>
        public LocationData(Locations location, int pricePercents, bool endless = false, bool bossArena = false)
        {
            this.location = location;
            this.pricePercents = pricePercents;
            this.endless = endless;
            this.bossArena = bossArena;
        }
    }

    /// <summary>
    /// Table order is button order: entry i becomes button i, array slot i and the index passed to
    /// ButtonLocation, so reordering entries changes those indices. Endless entries cost 0. Boss
    /// arenas use their own Locations values with the price of their location's normal entry; for
    /// example, catacombsBoss costs 10, like catacombs.
    /// </summary>
    static readonly LocationData[] locations =
    {
        new LocationData(Locations.catacombs, 10),
        new LocationData(Locations.catacombs, 0, true),
        new LocationData(Locations.catacombsBoss, 10, false, true),
        new LocationData(Locations.prison, 15),
        new LocationData(Locations.prison, 0, true),
        new LocationData(Locations.prisonBoss, 15, false, true),
        new LocationData(Locations.crypt, 0, true),
        new LocationData(Locations.tomb, 0, true),
        new LocationData(Locations.waterDung, 20),
        new LocationData(Locations.waterDung, 0, true),
        new LocationData(Locations.waterDungBoss, 20, false, true),
        new LocationData(Locations.ruins, 25),
        new LocationData(Locations.ruins, 0, true),
    };

    public static void Build()
    {
        SceneKit.EventSystem();
        SceneKit.KeyBinding();

        GameObject canvas = SceneKit.Canvas();
        Transform ui = canvas.transform;

        BaseScene.QuestManager(SceneKit.Object("QuestManager"));
        WorldManager world = SceneKit.Add<WorldManager>(SceneKit.Object("WorldManager"));
        world.skipIfCatacombsOnly = true;

        Map(world, ui);
        Details(world, ui);
        Tabs(world, ui);
        SceneKit.Help(ui, "help_3");
        SceneKit.Fading();
    }

    static void Map(WorldManager world, Transform ui)
    {
        GameObject map = SceneKit.UI(ui, "Map");
        Transform scores = SceneKit.UI(map.transform, "Scores").transform;
        // Both arrays get one slot per table entry and are filled at the same index in the loop.
        world.worldButtons = new Image[locations.Length];
        world.locationsList = new LocationsClass[locations.Length];
        for (int i = 0; i < locations.Length; i++)
        {
            LocationData data = locations[i];
            // The copy gives each lambda its own value. Capturing i, which the for loop shares,
            // would make every button pass locations.Length.
            int index = i;
            // The suffix keeps names unique: index 3 gives "Location_prison", index 4
            // "Location_prisonEndless" and index 5 "Location_prisonBoss".
            string name = "Location_" + data.location + (data.endless ? "Endless" : string.Empty);
            Button button = SceneKit.Button(map.transform, name, () => world.ButtonLocation(index));
            // Buttons step 90 to the right and cycle over three rows. For example, index 4 lands
            // at (-140, 100) and index 12 at (580, 0).
            button.transform.localPosition = new Vector3(-500f + 90f * i, 100f * (i % 3), 0f);
            LocationsClass loc = SceneKit.Add<LocationsClass>(button);
            loc.location = data.location;
            loc.pricePercents = data.pricePercents;
            loc.Endless = data.endless;
            loc.BossArena = data.bossArena;
            // Only boss arenas get a boss string, which is the enum name, such as "waterDungBoss".
            loc.bossCustomString = data.bossArena ? data.location.ToString() : string.Empty;
            loc.icon = SceneKit.Blank;
            loc.iconImage = SceneKit.Image(button.transform, "Icon");
            // The label key uses the location alone, so a normal and an endless entry of the same
            // location share it, e.g. "locations_ruins".
            SceneKit.Label(button.transform, "locations_" + data.location);
            loc.textRoot = scores;
            loc.textObj = Prefabs.LocationText;
            world.worldButtons[i] = button.image;
            world.locationsList[i] = loc;
        }
        world.VerticalMap = SceneKit.Scrollbar(map.transform, "MapScrollbar", 0f);
        world.locationsCounter = SceneKit.Text(ui, "LocationsCounter");
    }

    static void Details(WorldManager world, Transform ui)
    {
        world.maxCoins = SceneKit.Text(ui, "CoinsText");
        world.maxGems = SceneKit.Text(ui, "GemsText");

        GameObject info = SceneKit.Panel(ui, "LocationInfo");
        world.Icon = SceneKit.Image(info.transform, "LocationIcon");
        world.locationTitle = SceneKit.Text(info.transform, "LocationTitle");
        world.locationDesc = SceneKit.Text(info.transform, "LocationDescription");
        world.locationPrice = SceneKit.Text(info.transform, "LocationPrice");

        SceneKit.Button(ui, "ButtonBack", world.ButBack, "ui_back");

        // The entry warning passes null where the tutorial window below passes a text key.
        world.WarningGo = SceneKit.Window(ui, "EntryWarning", null, true);
        SceneKit.Button(world.WarningGo.transform, "ButtonContinue", world.ButContinue, "ui_continue");
        SceneKit.Button(world.WarningGo.transform, "ButtonCancel", world.ButBackWarning, "ui_cancel");

        world.TutButton = SceneKit.Button(ui, "ButtonTutorial", world.ButtonShowTutWarning, "locations_tutorial").gameObject;
        world.TutorialWarning = SceneKit.Window(ui, "TutorialWarning", "locations_dsc_tutorial", true);
        SceneKit.Button(world.TutorialWarning.transform, "ButtonStartTutorial", world.ButtonStartTutorial, "ui_tutorialStart");
        SceneKit.Button(world.TutorialWarning.transform, "ButtonSkipTutorial", world.ButtonSkipTutorial, "ui_tutorialSkip");
    }

    /// <summary>
    /// WorldMap_Tabs: the tab buttons, the three screens, the start button it locks on the
    /// endless tab, and the endless start floors 5, 10, 25 and 50.
    /// </summary>
    static void Tabs(WorldManager world, Transform ui)
    {
        GameObject go = SceneKit.UI(ui, "Tabs");
        WorldMap_Tabs tabs = SceneKit.Add<WorldMap_Tabs>(go);
        // keys and names are parallel arrays. The index each button passes to SelectTab is 0 for
        // the map, 1 for quests and 2 for endless.
        string[] keys = { "ui_map", "ui_quests", "ui_Endless" };
        string[] names = { "TabLocation", "TabQuests", "TabEndless" };
        tabs.buttons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            tabs.buttons[i] = SceneKit.Button(go.transform, names[i], () => tabs.SelectTab(index), keys[i]);
        }
        tabs.but_normal = new Color(0.2f, 0.2f, 0.2f);
        tabs.but_pressed = new Color(0.5f, 0.5f, 0.5f);
        tabs.text_normal = new Color(0.6f, 0.6f, 0.6f);
        tabs.text_pressed = Color.white;
        tabs.but_en = Color.white;
        tabs.but_dis = Color.grey;

        // Find looks up the panel by name under the canvas. If Details has not created it, Find
        // gives null and the gameObject access throws.
        tabs.LocationScreen = ui.Find("LocationInfo").gameObject;
        tabs.QuestsScreen = SceneKit.Panel(go.transform, "QuestsScreen");
        WorldMap_QuestList list = SceneKit.Add<WorldMap_QuestList>(tabs.QuestsScreen);
        list.QuestItem_Prefab = Prefabs.QuestItem;
        list.QuestList_Parent = SceneKit.UI(tabs.QuestsScreen.transform, "QuestList").transform;

        tabs.EndlessDescription = SceneKit.Panel(go.transform, "EndlessScreen");
        // The endless screen has its own icon and title fields, separate from those on the
        // location panel.
        world.Icon2 = SceneKit.Image(tabs.EndlessDescription.transform, "EndlessIcon");
        world.locationTitle2 = SceneKit.Text(tabs.EndlessDescription.transform, "EndlessTitle");
        // The start floors stay on screen (UpdateFloors reads their labels on every tab), locked
        // unless they can be used.
        GameObject startFloors = SceneKit.UI(go.transform, "StartFloors");
        int[] floors = { 5, 10, 25, 50 };
        Button[] starts = new Button[floors.Length];
        for (int i = 0; i < floors.Length; i++)
        {
            // The floor is copied per iteration, so that, for example, ButtonFloor25 calls
            // ButtonStartDeep(25).
            int floor = floors[i];
            starts[i] = SceneKit.Button(startFloors.transform, "ButtonFloor" + floor, () => world.ButtonStartDeep(floor));
            SceneKit.Text(starts[i].transform, "Label");
        }
        // The fixed fields follow the array order: 5, 10, 25, 50.
        tabs.but5 = starts[0];
        tabs.but10 = starts[1];
        tabs.but25 = starts[2];
        tabs.but50 = starts[3];

        // The start button is placed on the canvas rather than under the tabs object.
        tabs.but_next = SceneKit.Button(ui, "ButtonNext", world.ButStartGame, "ui_startGame").gameObject;
    }
}
