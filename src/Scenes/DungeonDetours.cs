using UnityEngine;

/// <summary>
/// The detours Fading takes now and then on the way to the next floor: "_shop" (a trader who
/// buys loot, and a mercenary for hire), "_ambush" (a hall of mobs) and "_treasury1" (a hall of
/// chests). Each is a fixed room (the generator's _SHOP, _AMBUSH and _TREASURY map types): its
/// walls are RandomTile markers, replaced by the walls of the location the hero is heading to
/// ("loc"), its mobs RandomMob markers, replaced by mobs of that location; the hero comes in at
/// (7, 5.5) and the stairs lead on to "loc". The detours count as arenas (GameManager.BossArena),
/// so that no detour leads to another.
/// </summary>
public static class DungeonDetours
{
    static GameObject wallMarker, mobMarker;

    // The room: x 1..13, y 1..10 (the generator puts the hero at (7, 5.5)).
    const int RoomX = 1, RoomY = 1, RoomW = 13, RoomH = 10;

    public static void BuildShop()
    {
        Room(Locations._shop, c.MapTypes._SHOP);
        NPC trader = Object.Instantiate(DungeonCreatures.Trader, new Vector3(4f, 8.5f, 0f), Quaternion.Euler(0f, 0f, -90f)).GetComponent<NPC>();
        Object.Instantiate(DungeonCreatures.Mercenary, new Vector3(10f, 8.5f, 0f), Quaternion.Euler(0f, 0f, -90f));
        // The trader's own barrel and crate: breaking either turns it hostile.
        Object.Instantiate(DungeonPrefabs.Barrel, new Vector3(2f, 9.5f, 0f), Quaternion.identity).GetComponent<Container>().Master = trader;
        Object.Instantiate(DungeonPrefabs.Crate, new Vector3(12f, 9.5f, 0f), Quaternion.identity).GetComponent<Container>().Master = trader;
    }

    public static void BuildAmbush()
    {
        Room(Locations._ambush, c.MapTypes._AMBUSH);
        Vector3[] spots = { new Vector3(3f, 3f, 0f), new Vector3(11f, 3f, 0f), new Vector3(3f, 8.5f, 0f), new Vector3(11f, 8.5f, 0f), new Vector3(7f, 9f, 0f) };
        foreach (Vector3 spot in spots)
        {
            Object.Instantiate(MobMarker(), spot, Quaternion.identity);
        }
    }

    public static void BuildTreasury()
    {
        Room(Locations._treasury, c.MapTypes._TREASURY);
        Object.Instantiate(DungeonPrefabs.Chest, new Vector3(3f, 8.5f, 0f), Quaternion.identity);
        Object.Instantiate(DungeonPrefabs.Chest, new Vector3(11f, 8.5f, 0f), Quaternion.identity);
        Object.Instantiate(DungeonPrefabs.Coffin, new Vector3(7f, 9f, 0f), Quaternion.identity);
        Object.Instantiate(DungeonPrefabs.Crate, new Vector3(3f, 3f, 0f), Quaternion.identity);
        Object.Instantiate(DungeonPrefabs.Crate, new Vector3(11f, 3f, 0f), Quaternion.identity);
        for (int i = 0; i < 6; i++)
        {
            Object.Instantiate(DungeonPrefabs.Coins[2 + i % 3], new Vector3(5f + i * 0.8f, 7.5f, 0f), Quaternion.identity);
        }
    }

    /// <summary>
    /// The common room: the dungeon set as an arena of the fixed-room type, the floor on the tile
    /// maps, a wall marker around it, the stairs at the far side.
    /// </summary>
    static DungeonScenes.Dungeon Room(Locations location, c.MapTypes type)
    {
        DungeonScenes.Dungeon d = DungeonScenes.BuildController(location, type, false, true, true);
        d.gm.bossArenaMinPosition = new Vector2(RoomX - 1, RoomY - 1);
        d.gm.bossArenaGridSize = new Vector2(RoomW + 2, RoomH + 2);
        d.genM.useCustomCP = true;
        d.genM.customCharacterPosition = new Vector2(7f, 5.5f);
        d.genM.minPosition = new Vector2(RoomX + 4, RoomY + 3);
        d.genM.maxPosition = new Vector2(RoomX + RoomW - 5, RoomY + RoomH - 4);
        d.gen.sizeX = RoomX + RoomW + 2;
        d.gen.sizeY = RoomY + RoomH + 2;

        DungeonScenes.LayFloor(d, RoomX, RoomY, RoomW, RoomH);
        for (int x = RoomX - 1; x <= RoomX + RoomW; x++)
        {
            for (int y = RoomY - 1; y <= RoomY + RoomH; y++)
            {
                if (x == RoomX - 1 || y == RoomY - 1 || x == RoomX + RoomW || y == RoomY + RoomH)
                {
                    Object.Instantiate(WallMarker(), new Vector3(x, y, 0f), Quaternion.identity);
                }
            }
        }
        Object.Instantiate(DungeonPrefabs.Stairs, new Vector3(7f, RoomY + RoomH - 1, 0f), Quaternion.identity);
        return d;
    }

    /// <summary>
    /// A wall cell of the fixed rooms: the same wall for every location (the art would differ).
    /// </summary>
    static GameObject WallMarker()
    {
        if (wallMarker == null)
        {
            wallMarker = SceneKit.Prefab("RandomWall");
            RandomTile tile = SceneKit.Add<RandomTile>(wallMarker);
            tile.tileType = c.TileTypes.wall;
            tile.catacombsWall = tile.cryptWall = tile.prisonWall = tile.tombWall = tile.waterDungWall = tile.ruinsWall = DungeonPrefabs.WallCell;
        }
        return wallMarker;
    }

    /// <summary>
    /// A mob of the ambush: one of the location's first mobs.
    /// </summary>
    static GameObject MobMarker()
    {
        if (mobMarker == null)
        {
            mobMarker = SceneKit.Prefab("RandomMob");
            RandomMob mob = SceneKit.Add<RandomMob>(mobMarker);
            mob.catacombsMobs.AddRange(new GameObject[] { DungeonCreatures.Mobs["rat"], DungeonCreatures.Mobs["skeleton"], DungeonCreatures.Mobs["bat"] });
            mob.cryptMobs.AddRange(new GameObject[] { DungeonCreatures.Mobs["skeleton"], DungeonCreatures.Mobs["ghost"], DungeonCreatures.Mobs["zombie"] });
            mob.prisonMobs.AddRange(new GameObject[] { DungeonCreatures.Mobs["prisoner"], DungeonCreatures.Mobs["dog"], DungeonCreatures.Mobs["jailer"] });
            mob.tombMobs.AddRange(new GameObject[] { DungeonCreatures.Mobs["mummy"], DungeonCreatures.Mobs["skeleton"] });
            mob.waterDungMobs.AddRange(new GameObject[] { DungeonCreatures.Mobs["drowned"], DungeonCreatures.Mobs["crab"] });
            mob.ruinsMobs.AddRange(new GameObject[] { DungeonCreatures.Mobs["cultist"], DungeonCreatures.Mobs["bandit"] });
        }
        return mobMarker;
    }
}
