using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The dungeon's scenes: every "floor_" + location (generated floors and the three boss arenas,
/// through Host.SceneResolver), the tutorial and the three detours of Fading ("_shop", "_ambush",
/// "_treasury1"). Each holds the GameController-tagged object with GameManager and its sibling
/// managers, its canvas as the only child (DungeonHud), the tile maps, the scene's EventSystem,
/// KeyBinding and Fading. The camera is the persistent CAMERA prefab (GameManager instantiates it
/// when none came along); the hero is created by the generator or comes along from the floor
/// before (PlayerController keeps it).
/// </summary>
public static class DungeonScenes
{
    /// <summary>
    /// What a dungeon scene builder gets back from BuildController.
    /// </summary>
    public class Dungeon
    {
        public GameObject controller;
        public GameManager gm;
        public GenerationManager genM;
        public Generation gen;
        public WorldGrid wg;
        public Tilemap floor, walls, minimap;
    }

    static Tile floorTile, wallTile, bgTile, floorMinimap, wallMinimap, bgMinimap;

    /// <summary>
    /// The mobs of each depth of a location (Generation.monstersLevelLists; the last list serves
    /// the deeper floors).
    /// </summary>
    static readonly Dictionary<Locations, string[][]> roster = new Dictionary<Locations, string[][]>
    {
        { Locations.catacombs, new string[][] {
            new string[] { "rat", "bat" },
            new string[] { "rat", "bat", "skeleton" },
            new string[] { "skeleton", "skeletonArcher", "bigRat" },
            new string[] { "skeleton", "skeletonArcher", "zombie", "spider" },
            new string[] { "zombie", "skeletonArcher", "bigRat", "spider" } } },
        { Locations.crypt, new string[][] {
            new string[] { "skeleton", "ghost", "skeletonArcher" },
            new string[] { "ghost", "zombie", "skeletonArcher" },
            new string[] { "ghoul", "ghost", "zombie" },
            new string[] { "ghoul", "lich", "zombie", "skeletonArcher" } } },
        { Locations.prison, new string[][] {
            new string[] { "prisoner", "dog" },
            new string[] { "prisoner", "jailer", "dog" },
            new string[] { "bandit", "jailer", "cultist" },
            new string[] { "bandit", "cultist", "jailer", "dog" },
            new string[] { "bandit", "cultist", "jailer", "warden" } } },
        { Locations.tomb, new string[][] {
            new string[] { "mummy", "skeleton" },
            new string[] { "mummy", "ghost", "ghoul" },
            new string[] { "lich", "mummy", "ghoul", "ghost" } } },
        { Locations.waterDung, new string[][] {
            new string[] { "drowned", "crab" },
            new string[] { "drowned", "slime", "crab" },
            new string[] { "slime", "spider", "drowned", "crab" } } },
        { Locations.ruins, new string[][] {
            new string[] { "cultist", "bandit", "golem" },
            new string[] { "golem", "lich", "cultist", "bandit" } } },
    };

    static readonly Dictionary<Locations, c.MapTypes> mapTypes = new Dictionary<Locations, c.MapTypes>
    {
        { Locations.catacombs, c.MapTypes.CATACOMBS },
        { Locations.crypt, c.MapTypes.CRYPT },
        { Locations.prison, c.MapTypes.PRISON },
        { Locations.tomb, c.MapTypes.TOMB },
        { Locations.waterDung, c.MapTypes.WATERDUNG },
        { Locations.ruins, c.MapTypes.RUINs },
    };

    /// <summary>
    /// Map type of the scenes that are laid out by hand (tutorial, boss arenas): none of the
    /// generator's, so GenerationManager only places the hero at customCharacterPosition.
    /// </summary>
    public const c.MapTypes LaidOut = (c.MapTypes)(-1);

    /// <summary>
    /// Composes the dungeon's prefabs and registers its scenes. Called from GameStart.Boot after
    /// Prefabs.Compose.
    /// </summary>
    public static void Register()
    {
        DungeonPrefabs.Compose();
        DungeonCreatures.Compose();
        DungeonObjects.Compose();
        ComposeTiles();
        FinishPets();
        MarkOnMinimap();

        // The poison effect the hero switches on and off (Character.FixedUpdate) is the camera's.
        SceneKit.Add<UnityStandardAssets.ImageEffects.ContrastStretch>(Prefabs.Camera);

        // The creatures daily quests name are the dungeon's mobs.
        Prefabs.QuestMobs.Clear();
        foreach (GameObject mob in DungeonCreatures.Mobs.Values)
        {
            if (mob.GetComponent<Mob>().faction == c.Factions.Monster)
            {
                Prefabs.QuestMobs.Add(mob.GetComponent<Mob>());
            }
        }

        Host.RegisterScene("_tutorial_light", DungeonTutorial.Build);
        Host.RegisterScene("_shop", DungeonDetours.BuildShop);
        Host.RegisterScene("_ambush", DungeonDetours.BuildAmbush);
        Host.RegisterScene("_treasury1", DungeonDetours.BuildTreasury);

        Func<string, Action> previous = Host.SceneResolver;
        Host.SceneResolver = name =>
        {
            Action build = Resolve(name);
            return build != null || previous == null ? build : previous(name);
        };
    }

    /// <summary>
    /// "floor_" + a location: a generated floor, or the boss arena of a boss location.
    /// </summary>
    static Action Resolve(string name)
    {
        if (!name.StartsWith("floor_"))
        {
            return null;
        }
        Locations location;
        if (!Enum.TryParse(name.Substring("floor_".Length), out location))
        {
            return null;
        }
        if (mapTypes.ContainsKey(location))
        {
            return () => BuildFloor(location);
        }
        if (location == Locations.catacombsBoss || location == Locations.prisonBoss || location == Locations.waterDungBoss)
        {
            return () => BuildBossArena(location);
        }
        return null;
    }

    static Tile MakeTile(string name)
    {
        Tile t = ScriptableObject.CreateInstance<Tile>();
        t.name = name;
        return t;
    }

    static void ComposeTiles()
    {
        floorTile = MakeTile("floor");
        wallTile = MakeTile("wall");
        bgTile = MakeTile("bg");
        floorMinimap = MakeTile("floorMinimap");
        wallMinimap = MakeTile("wallMinimap");
        bgMinimap = MakeTile("bgMinimap");
    }

    /// <summary>
    /// The pets of the shop (Prefabs.Pets) fight in the dungeon: on the Pets layer, aiming at
    /// the mobs, with the attack events and a stun.
    /// </summary>
    static void FinishPets()
    {
        foreach (GameObject pet in Prefabs.Pets)
        {
            pet.layer = DungeonPrefabs.PetsLayer;
            AIController ai = pet.GetComponent<AIController>();
            ai.targets = DungeonPrefabs.PlayerTargets;
            ai.obstaclesLayer = DungeonPrefabs.Obstacles;
            ai.healParticles = DungeonPrefabs.Particles;
            ai.AttackDebuff = DungeonPrefabs.Poison;
            DungeonCreatures.AddAttackEvents(pet.GetComponent<Animator>());
            Mob mob = pet.GetComponent<Mob>();
            mob.stuning = DungeonPrefabs.Stun;
            mob.attackDistance = 0.3f;
            mob.attackRange = 0.4f;
            mob.attackCD = 0.6f;
            mob.bloodParticle = DungeonPrefabs.Particles;
        }
    }

    /// <summary>
    /// What the minimap marks (MinimapTarget, its icon gated by the map house, "bld_map"): the
    /// heroes; the mobs and bosses from level 2; the containers, the altar and the stairs from
    /// level 3; the mentor, the trader, the mercenary and the pets always.
    /// </summary>
    static void MarkOnMinimap()
    {
        foreach (GameObject hero in DungeonCreatures.Characters)
        {
            Mark(hero, MinimapTarget.MinimapTypes.character);
        }
        List<GameObject> mobs = new List<GameObject>(DungeonCreatures.Mobs.Values) { DungeonCreatures.RatKing, DungeonCreatures.Paladin, DungeonCreatures.Kraken };
        foreach (GameObject mob in mobs)
        {
            Mark(mob, mob.GetComponent<Mob>().faction == c.Factions.Monster ? MinimapTarget.MinimapTypes.enemy : MinimapTarget.MinimapTypes.friendly);
        }
        GameObject[] places = { DungeonPrefabs.Barrel, DungeonPrefabs.Crate, DungeonPrefabs.Chest, DungeonPrefabs.Coffin, DungeonPrefabs.Urn, DungeonObjects.Sarcophagus, DungeonPrefabs.Altar, DungeonPrefabs.Stairs };
        foreach (GameObject place in places)
        {
            Mark(place, MinimapTarget.MinimapTypes.environment);
        }
        List<GameObject> friends = new List<GameObject>(Prefabs.Pets) { DungeonCreatures.Trader, DungeonCreatures.Mentor };
        foreach (GameObject friend in friends)
        {
            Mark(friend, MinimapTarget.MinimapTypes.friendly);
        }
    }

    static void Mark(GameObject go, MinimapTarget.MinimapTypes type)
    {
        MinimapTarget target = SceneKit.Add<MinimapTarget>(go);
        target.MinimapIcon = DungeonPrefabs.MinimapIcon;
        target.minimapType = type;
    }

    // ---- the common part --------------------------------------------------------------------------

    /// <summary>
    /// The GameController object with its managers, the canvas, the tile maps and the scene's
    /// EventSystem, KeyBinding and Fading. cave picks the cave generator. The generator wakes
    /// first: it makes the hero of a new run, whom GameManager's Awake then takes (and records the
    /// run's starting level and gold), and it makes itself the GameManager.Instance it fills.
    /// In the fixed rooms of the detours (managerFirst) the GameManager wakes first instead: the
    /// hero comes along from the floor before, and the rooms' mobs (RandomMob) are handed to
    /// GameManager.Instance, which their generator path does not set.
    /// </summary>
    public static Dungeon BuildController(Locations location, c.MapTypes mapType, bool cave, bool bossArena, bool managerFirst = false)
    {
        Dungeon d = new Dungeon();
        SceneKit.EventSystem();
        SceneKit.KeyBinding();

        // Tile maps: floor, walls (with the composite collider the shadows are cut from) and the
        // minimap's; the wall cells' shadows go under Shadows.
        GameObject grid = SceneKit.Object("Grid");
        d.floor = SceneKit.Add<Tilemap>(SceneKit.Object("Floor", grid.transform));
        GameObject wallsGo = SceneKit.Object("Walls", grid.transform);
        d.walls = SceneKit.Add<Tilemap>(wallsGo);
        CompositeCollider2D composite = SceneKit.Add<CompositeCollider2D>(wallsGo);
        d.minimap = SceneKit.Add<Tilemap>(SceneKit.Object("MinimapTiles", grid.transform));
        Transform shadows = SceneKit.Object("Shadows", grid.transform).transform;

        GameObject root = SceneKit.Object("GameController");
        root.tag = "GameController";
        d.controller = root;

        if (managerFirst)
        {
            d.gm = SceneKit.Add<GameManager>(root);
        }
        d.genM = SceneKit.Add<GenerationManager>(root);
        d.genM.mapType = mapType;
        d.genM.width = c.MapSizes._40;
        d.genM.height = c.MapSizes._40;
        d.genM.roomsOffset = 2;
        d.genM.roomsCount = 6;
        d.genM.failsMax = 40;
        d.genM.maxMobsDefault = 30;
        d.genM.maxMobsAtRoom = 6;
        d.genM.ObstaclesMask = DungeonPrefabs.Obstacles;
        d.genM.cameraAmbient = Color.clear;

        if (cave)
        {
            d.gen = SceneKit.Add<GenerateCave>(root);
        }
        else
        {
            d.gen = SceneKit.Add<GenerateCatacombs>(root);
        }
        Generation gen = d.gen;
        gen.tilemap_Floor = d.floor;
        gen.tilemap_Walls = d.walls;
        gen.tilemap_Minimap = d.minimap;
        gen.characters = DungeonCreatures.Characters;
        gen.wallsTile = wallTile;
        gen.floorTile = floorTile;
        gen.bgTile = bgTile;
        gen.wallsMinimap = wallMinimap;
        gen.floorMinimap = floorMinimap;
        gen.bgMinimap = bgMinimap;
        gen.stairs = DungeonPrefabs.Stairs;
        gen.Altars = new GameObject[] { DungeonPrefabs.Altar, DungeonObjects.HealthSpring, DungeonObjects.ManaSpring };
        gen.destrObjects1 = new GameObject[] { DungeonPrefabs.Barrel, DungeonPrefabs.Urn, DungeonObjects.RandomTeleport };
        gen.destrObjects2 = new GameObject[] { DungeonPrefabs.Crate, DungeonPrefabs.Coffin, DungeonObjects.Sarcophagus };
        gen.destrObjects3 = new GameObject[] { DungeonPrefabs.Chest, DungeonObjects.MapTable };
        gen.destrObjectsOnWall_1 = new GameObject[] { DungeonPrefabs.Barrel };
        gen.destrObjectsOnWall_2 = new GameObject[] { DungeonPrefabs.Crate };
        gen.destrObjectsOnWall_3 = new GameObject[] { DungeonPrefabs.Chest };
        gen.destrObjectRandomRotation90 = new GameObject[] { DungeonPrefabs.Coffin };
        gen.trapsObjects1 = new GameObject[] { DungeonPrefabs.SpikeTrap };
        gen.trapsObjects2 = new GameObject[] { DungeonPrefabs.RuneTrap, DungeonObjects.TeleportTrap };
        gen.trapsOnWalls = new GameObject[] { DungeonPrefabs.BoltTrap, DungeonObjects.FlameTrap, DungeonObjects.RayTrap };
        gen.decorations = new GameObject[] { DungeonPrefabs.Decoration };
        gen.decorOnWalls = new GameObject[] { DungeonPrefabs.WallDecoration, DungeonObjects.Torch };
        gen.shadowPrefab = DungeonPrefabs.WallCell;
        gen.compositeCollider = composite;
        gen.shadowsContainer = shadows;

        string[][] lists;
        if (roster.TryGetValue(location, out lists))
        {
            gen.monstersLevelLists = new LevelLists[lists.Length];
            for (int i = 0; i < lists.Length; i++)
            {
                gen.monstersLevelLists[i] = new LevelLists();
                gen.monstersLevelLists[i].mobsList = Array.ConvertAll(lists[i], id => DungeonCreatures.Mobs[id]);
            }
        }

        if (!managerFirst)
        {
            d.gm = SceneKit.Add<GameManager>(root);
        }
        GameManager gm = d.gm;
        gm.location = location;
        gm.BossArena = bossArena;
        gm.CAMERA = Prefabs.Camera;
        gm.gemGo = DungeonPrefabs.Gem;
        gm.StairsArrow = DungeonPrefabs.StairsArrow;
        gm.chanceGenerate = 0.005f;
        gm.dropOnThisFloor.Add(DungeonPrefabs.EventDrop);
        gm.resolution = new Vector2(1280, 800);
        gm.inputType = GameManager.InputTypes.PC;
        gm.ScoreSound = new AudioClip[] { DungeonCreatures.Silence };
        gm.AttackDebuff = DungeonPrefabs.Poison;

        PlayerInputManager pim = SceneKit.Add<PlayerInputManager>(root);
        gm.PIM = pim;
        PopupTextManager popup = SceneKit.Add<PopupTextManager>(root);
        // The floor save (Ultimate): its records are made when saving or loading.
        root.AddComponent<DungeonSaving>();
        // Its passage map is made at run time (Unity does not serialize a two-dimensional array).
        d.wg = root.AddComponent<WorldGrid>();
        d.wg.obstaclesMask = DungeonPrefabs.Obstacles;
        gm.WG = d.wg;

        QuestManager qm = SceneKit.Add<QuestManager>(root);
        qm.mobsNames.AddRange(Prefabs.QuestMobs);
        qm.mobClasses.AddRange(new Mob.MobClassess[] { Mob.MobClassess.animal, Mob.MobClassess.undead, Mob.MobClassess.humanoid });
        qm.itemsArray.AddRange(Prefabs.QuestItems);
        qm.locationsArray.AddRange(new Locations[] { Locations.catacombs, Locations.crypt, Locations.prison, Locations.tomb, Locations.waterDung, Locations.ruins });
        gm.QM = qm;
        QuestList ql = SceneKit.Add<QuestList>(root);
        ql.questsMainList.AddRange(GameData.mainQuests);
        SceneKit.Add<AnalyticsManager>(root);

        DungeonHud.Build(root, gm, pim, popup);
        SceneKit.Fading();
        return d;
    }

    // ---- generated floors -------------------------------------------------------------------------

    /// <summary>
    /// A generated floor of a location: rooms and corridors (or a cave), the location's mobs by
    /// depth, containers, traps, an altar now and then, the stairs.
    /// </summary>
    public static void BuildFloor(Locations location)
    {
        c.MapTypes type = mapTypes[location];
        bool cave = type == c.MapTypes.TOMB || type == c.MapTypes.WATERDUNG;
        BuildController(location, type, cave, false);
    }

    // ---- boss arenas ------------------------------------------------------------------------------

    /// <summary>
    /// A boss arena: one hall laid out in the scene (its wall cells block sight and make the
    /// WorldGrid), the boss with a few of its followers already on the manager's lists, the hero
    /// at the hall's foot and the stairs beyond the boss.
    /// </summary>
    public static void BuildBossArena(Locations location)
    {
        Dungeon d = BuildController(location, LaidOut, false, true);
        Vector2Int min = new Vector2Int(2, 2);
        Vector2Int size = new Vector2Int(22, 18);
        Lay(d, new int[] { min.x, min.y, size.x, size.y });

        d.gm.bossArenaMinPosition = new Vector2(min.x, min.y);
        d.gm.bossArenaGridSize = new Vector2(size.x, size.y);
        d.genM.useCustomCP = true;
        d.genM.customCharacterPosition = new Vector2(min.x + size.x / 2, min.y + 2);
        d.genM.minPosition = new Vector2(min.x + 4, min.y + 3);
        d.genM.maxPosition = new Vector2(min.x + size.x - 4, min.y + size.y - 3);
        d.gen.sizeX = min.x + size.x + 2;
        d.gen.sizeY = min.y + size.y + 2;

        GameObject boss;
        string[] squad;
        switch (location)
        {
            case Locations.prisonBoss:
                boss = DungeonCreatures.Paladin;
                squad = new string[] { "jailer", "prisoner" };
                break;
            case Locations.waterDungBoss:
                boss = DungeonCreatures.Kraken;
                squad = new string[] { "crab", "drowned" };
                break;
            default:
                boss = DungeonCreatures.RatKing;
                squad = new string[] { "rat", "rat", "bigRat" };
                break;
        }
        Vector2 center = new Vector2(min.x + size.x / 2, min.y + size.y / 2 + 2);
        Place(d.gm, boss, center);
        for (int i = 0; i < squad.Length; i++)
        {
            Place(d.gm, DungeonCreatures.Mobs[squad[i]], center + new Vector2(-2f + 2f * i, -1.5f));
        }
        UnityEngine.Object.Instantiate(DungeonPrefabs.Stairs, new Vector3(min.x + size.x / 2, min.y + size.y - 2, 0f), Quaternion.identity);
    }

    /// <summary>
    /// A creature of the scene on the GameManager's lists (as the inspector fills them), so that
    /// the manager ticks its AI and counts it for the clearing of the floor.
    /// </summary>
    public static GameObject Place(GameManager gm, GameObject prefab, Vector2 position)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
        gm.mobsGo.Add(go);
        gm.mobsAI.Add(go.GetComponent<AIController>());
        return go;
    }

    /// <summary>
    /// The floor of a scene laid out by hand: rectangles {x, y, width, height} of floor cells on
    /// the tile maps, closed by a wall cell on every cell beside them (the walls block sight and
    /// make the WorldGrid).
    /// </summary>
    public static void Lay(Dungeon d, params int[][] rects)
    {
        HashSet<Vector2Int> floor = new HashSet<Vector2Int>();
        foreach (int[] r in rects)
        {
            for (int x = r[0]; x < r[0] + r[2]; x++)
            {
                for (int y = r[1]; y < r[1] + r[3]; y++)
                {
                    floor.Add(new Vector2Int(x, y));
                }
            }
        }

        HashSet<Vector2Int> walls = new HashSet<Vector2Int>();
        foreach (Vector2Int cell in floor)
        {
            d.floor.SetTile(new Vector3Int(cell.x, cell.y, 0), floorTile);
            d.minimap.SetTile(new Vector3Int(cell.x, cell.y, 0), floorMinimap);
            for (int x = cell.x - 1; x <= cell.x + 1; x++)
            {
                for (int y = cell.y - 1; y <= cell.y + 1; y++)
                {
                    Vector2Int next = new Vector2Int(x, y);
                    if (!floor.Contains(next) && walls.Add(next))
                    {
                        d.walls.SetTile(new Vector3Int(x, y, 0), wallTile);
                        d.minimap.SetTile(new Vector3Int(x, y, 0), wallMinimap);
                        GameObject wall = UnityEngine.Object.Instantiate(DungeonPrefabs.WallCell, new Vector3(x, y, 0f), Quaternion.identity);
                        wall.name = "wall (" + x + "," + y + ")";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Floor tiles only, for rooms whose walls come from RandomTile markers.
    /// </summary>
    public static void LayFloor(Dungeon d, int x0, int y0, int width, int height)
    {
        for (int x = x0; x < x0 + width; x++)
        {
            for (int y = y0; y < y0 + height; y++)
            {
                d.floor.SetTile(new Vector3Int(x, y, 0), floorTile);
                d.minimap.SetTile(new Vector3Int(x, y, 0), floorMinimap);
            }
        }
    }
}
