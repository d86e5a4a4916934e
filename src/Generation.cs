/*
 * Builds one dungeon level on Unity tilemaps and fills it with the player, stairs, traps, mobs,
 * containers and decorations. GenerateWalls sizes the grid from GenerationManager, carves
 * rectangular rooms that keep apart, joins them with L-shaped corridors, and ends in BuildFloor,
 * which turns every grid cell into floor, wall or background tiles, wall shadow objects and
 * WorldGrid passability. After that, either BuildOtherForRooms fills room by room or RandomGen
 * scatters objects over every floor tile. In the room path, containers get a richer tier the more
 * the room's traps and mobs are worth. BuildFloor resets the occupieds grid, where each placement
 * marks its tiles so later steps skip them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Generation : MonoBehaviour
{
    [Header("Objects")]
    public Tilemap tilemap_Floor;
    public Tilemap tilemap_Walls;
    public Tilemap tilemap_Minimap;
    public GameObject[] characters;

    /// <summary>
    /// Indexed by dungeon depth minus one; at depths equal to or beyond the array length, the last
    /// list is used.
    /// </summary>
    public LevelLists[] monstersLevelLists;
    /// <summary>
    /// Pool drawn from for about 5% of mobs at any depth, when it is set and not empty.
    /// </summary>
    public LevelLists GenerateOnAnyFloor;

    [Space]
    public Tile wallsTile;
    public Tile floorTile;
    public Tile bgTile;

    [Space]
    public Tile wallsMinimap;
    public Tile floorMinimap;
    public Tile bgMinimap;

    [Space]
    public GameObject[] wallsObj;
    public GameObject[] floorObj;
    public GameObject[] bgObj;

    [Space]
    public GameObject stairs;
    public GameObject[] Altars;

    /// <summary>
    /// Container tiers 1 to 3. Room placement picks the tier from the room's price, and random
    /// placement picks it from a weighted roll.
    /// </summary>
    public GameObject[] destrObjects1;
    public GameObject[] destrObjects2;
    public GameObject[] destrObjects3;

    /// <summary>
    /// Wall-mounted container variants, tried before the free-standing ones. They are rotated 0,
    /// 90, 180 or 270 degrees for a wall on the left, below, right or above.
    /// </summary>
    public GameObject[] destrObjectsOnWall_1;
    public GameObject[] destrObjectsOnWall_2;
    public GameObject[] destrObjectsOnWall_3;

    /// <summary>
    /// Containers placed at a random multiple of 45 degrees when no wall is adjacent.
    /// </summary>
    public GameObject[] destrObjectRandomRotation90;

    /// <summary>
    /// trapsObjects1 is the common trap. trapsObjects2 appears only below depth 3. trapsOnWalls
    /// replaces trapsObjects1 next to a wall from depth 2 on or in Endless mode.
    /// </summary>
    public GameObject[] trapsObjects1;
    public GameObject[] trapsObjects2;
    public GameObject[] trapsOnWalls;

    public GameObject[] decorations;
    public GameObject[] decorOnWalls;

    [Space]
    public bool generateBackground;

    public Floor floor;

    /// <summary>
    /// Overwritten by GenerateWalls with the GenerationManager size plus 8, so values set in the
    /// inspector do not survive a generation.
    /// </summary>
    public int sizeX;
    public int sizeY;

    /// <summary>
    /// Set by Init. Room placement, room count limits, mob caps and gizmo drawing all read it, so
    /// Init must run first.
    /// </summary>
    protected GenerationManager GM;

    /// <summary>
    /// One flag per grid cell marking a tile already claimed by the player, stairs, a trap, a mob,
    /// a container or an altar area. It is only allocated in BuildFloor, so every placement method
    /// needs BuildFloor to have run.
    /// </summary>
    private bool[,] occupieds;
    /// <summary>
    /// Room 0 is where the room-based path puts the player, and distances from it choose the stairs
    /// room.
    /// </summary>
    protected List<Room> rooms = new List<Room>();

    /// <summary>
    /// Player position captured when the stairs are placed. RandomEnemies reads it to keep mobs
    /// away from the player.
    /// </summary>
    Vector2 charPos;

    [SerializeField]
    public class Room
    {
        public int x1;

        public int x2;

        public int y1;

        public int y2;

        /// <summary>
        /// Sized by the width and height passed to the constructor, not by the end coordinates.
        /// </summary>
        public bool[,] map;

        /// <summary>
        /// Sum of trap and mob values added in BuildCreatures. BuildEnvironment reads it afterwards
        /// to choose the container tier, so it must be filled first.
        /// </summary>
        public int price;

        /// <summary>
        /// Set by CreateCorridor to the room this one was joined to. A null value lets
        /// GenerateCorridors pick it as either end of a new corridor.
        /// </summary>
        public Room neighbour;

        /// <summary>
        /// The second and fourth arguments are width and height. They are added to the start to get
        /// exclusive ends, so Room(10, 13, 5, 9) spans x 10..22 and y 5..13.
        /// </summary>
        public Room(int x1, int x2, int y1, int y2)
        {
            this.x1 = x1;
            this.x2 = x1 + x2;
            this.y1 = y1;
            this.y2 = y1 + y2;
            this.map = new bool[x2, y2];
            neighbour = null;
        }

        public int S
        {
            get
            {
                // Area in tiles, for example 13 × 9 = 117. Used to find the largest room for the
                // altar.
                return (x2 - x1) * (y2 - y1);
            }
        }

        public float centerX
        {
            get
            {
                // The sum is halved with integer division before becoming a float, so the centre
                // is always a whole tile: x1 10 and x2 23 give 16, not 16.5.
                return (x1 + x2) / 2;
            }
        }

        public float centerY
        {
            get
            {
                return (y1 + y2) / 2;
            }
        }

        public Vector2 Center
        {
            get
            {
                return new Vector2(centerX, centerY);
            }
        }
    }

    /// <summary>
    /// Used only by UpdateSFSS, which mirrors the composite collider's outline into shadow
    /// polygons.
    /// </summary>
    [Header("Shadows")]
    public CompositeCollider2D compositeCollider;
    public Transform shadowsContainer;
    public GameObject shadowPrefab;

    /// <summary>
    /// Must be called before any generation method, since those read GM and GameManager.Instance.
    /// </summary>
    public void Init()
    {
        GM = GetComponent<GenerationManager>();
        GameManager.Instance = GetComponentInParent<GameManager>();
    }

    /// <summary>
    /// Tries one random room and returns false without changing anything when it runs past the map
    /// edge or comes within roomsOffset tiles of existing floor. On success it carves the floor and
    /// records the room.
    /// </summary>
    protected bool GenerateRoom()
    {
        // Random.Range with ints excludes the maximum. With sizeX 72 and roomsOffset 2, x1 is
        // 6..47 and the width is 9..13, so 47 + 13 + 2 = 62 never trips the edge check below.
        int x1 = Random.Range(4 + GM.roomsOffset, sizeX - sizeX / 3);
        int y1 = Random.Range(4 + GM.roomsOffset, sizeY - sizeY / 3);

        int x2 = Random.Range(sizeX / 8, sizeX / 5);
        int y2 = Random.Range(sizeY / 8, sizeY / 5);

        // Keeps at least roomsOffset tiles between the room and the far edge of the map.
        if (x1 + x2 + GM.roomsOffset >= sizeX || y1 + y2 + GM.roomsOffset >= sizeY)
        {
            return false;
        }

        // Scans the room grown by roomsOffset on every side, so any existing floor in that margin
        // rejects the room. This keeps rooms from touching or overlapping.
        for (int x = x1 - GM.roomsOffset; x < x1 + x2 + GM.roomsOffset; ++x)
        {
            for (int y = y1 - GM.roomsOffset; y < y1 + y2 + GM.roomsOffset; ++y)
            {
                if (floor.GetTile(x, y) == c.TileTypes.floor)
                {
                    return false;
                }
            }
        }

        // Passes width and height as the room constructor does, not end coordinates.
        floor.FillArea(x1, x2, y1, y2, c.TileTypes.floor);

        rooms.Add(new Room(x1, x2, y1, y2));
        return true;
    }

    /// <summary>
    /// Builds an L-shaped corridor: first along x at the left room's centre row, then along y at
    /// the right room's centre column. Only empty tiles are turned to floor, so room floors and
    /// earlier corridors are left as they are.
    /// </summary>
    protected void CreateCorridor(Room left, Room right)
    {
        // Room centres are whole numbers, so stepping one tile at a time always lands exactly on
        // the target and both loops end.
        int x = (int)left.centerX;
        int y = (int)left.centerY;
        while (x != (int)right.centerX)
        {
            // Clamping the centre difference gives a step of -1, 0 or 1 toward the other room.
            x += (int)Mathf.Clamp(right.centerX - left.centerX, -1, 1);
            if (floor.GetTile(x, y) == c.TileTypes.empty)
            {
                floor.SetTile(x, y, c.TileTypes.floor);
            }
        }
        while (y != (int)right.centerY)
        {
            y += (int)Mathf.Clamp(right.centerY - left.centerY, -1, 1);
            if (floor.GetTile(x, y) == c.TileTypes.empty)
            {
                floor.SetTile(x, y, c.TileTypes.floor);
            }
        }
        // Only the starting room is marked. The target keeps a null neighbour, so it can still
        // start a corridor of its own.
        left.neighbour = right;
    }

    /// <summary>
    /// Renders a finished Floor grid into tilemaps and child objects. It also resets the occupancy
    /// grid, so any earlier placement data is lost.
    /// </summary>
    public void BuildFloor(Floor floor)
    {
        // Fresh all-false grid matching the floor size, discarding claims from a previous level.
        occupieds = new bool[floor.GetWidth(), floor.GetHeight()];

        if (transform.childCount > 0)
        {
            // Counts down so indices stay valid while children are destroyed. The loop stops above
            // zero, so the child at index 0 is kept.
            for (int i = transform.childCount - 1; i > 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }

        // Every cell is visited, including empty ones, so background and minimap tiles cover the
        // whole grid.
        for (int x = 0; x < floor.GetWidth(); ++x)
        {
            for (int y = 0; y < floor.GetHeight(); ++y)
            {
                CreateTile(x, y, floor.GetTile(x, y));
            }
        }
    }

    /// <summary>
    /// Full layout pass: resize, clear, carve rooms, join them, normalize and render. Placement of
    /// objects happens later through BuildOtherForRooms or RandomGen.
    /// </summary>
    public void GenerateWalls()
    {
        // The extra 8 tiles, together with room starts of at least 4 + roomsOffset, leave a border
        // around the rooms.
        this.sizeX = (int)GM.width + 8;
        this.sizeY = (int)GM.height + 8;

        if (GameManager.Instance.WG == null)
        {
            GameManager.Instance.WG = GameManager.Instance.GetComponent<WorldGrid>();
        }

        GameManager.Instance.WG.InitGrid(this.sizeX, this.sizeY);

        this.floor = new Floor(this.sizeX, this.sizeY);

        this.floor.ClearMap();

        rooms.Clear();

        // A failure undoes the increment, so i counts only rooms that were placed. The loop ends
        // after roomsCount rooms or failsMax failures, whichever comes first. Fewer rooms than
        // requested is possible.
        for (int i = 0, f = 0; i < GM.roomsCount && f < GM.failsMax; i++)
        {
            if (!GenerateRoom())
            {
                i--;
                f++;
            }
        }

        // Corridors must be carved before NormalizeMap and BuildFloor so that they are part of the
        // rendered map.
        GenerateCorridors();

        this.floor.NormalizeMap();
        this.BuildFloor(floor);
    }

    /// <summary>
    /// Links each room that has no neighbour to the first other room without one, in list order.
    /// With rooms A, B, C it gives A→B, then B→C. C finds no free partner, so the rooms form one
    /// chain.
    /// </summary>
    public void GenerateCorridors()
    {
        foreach (Room r in rooms)
        {
            if (r.neighbour == null)
            {
                foreach (Room r2 in rooms)
                {
                    if (r2 != r)
                        if (r2.neighbour == null)
                        {
                            CreateCorridor(r, r2);

                            break;
                        }
                }
            }
        }
    }

    public void BuildOtherForRooms()
    {
        // Picks the room whose centre is farthest from room 0 for the stairs. With a single room
        // the index stays 0, and BuildCreatures then puts the stairs there, because it checks
        // stairsRoom before character.
        float farthest = 0;
        int stairsRoomIndex = 0;

        for (int i = 0; i < rooms.Count; i++)
        {
            if (Vector2.Distance(rooms[0].Center, rooms[i].Center) > farthest)
            {
                stairsRoomIndex = i;
                farthest = Vector2.Distance(rooms[0].Center, rooms[i].Center);
            }
        }

        // Creatures come first so each room's price is final before BuildEnvironment reads it.
        for (int i = 0; i < rooms.Count; i++)
        {
            BuildCreatures(rooms[i], i == 0, i == stairsRoomIndex);
        }

        // Build altar
        if (Random.value < 0.24f)
        {
            // In about 24% of levels, the altar goes in the largest room other than room 0 and the
            // stairs room, provided its centre tile is still free. A strict comparison keeps the
            // earliest room on a tie, and no altar appears when no room qualifies.
            int max = -1, maxS = 0;
            for (int i2 = 0; i2 < rooms.Count; i2++)
            {
                if (rooms[i2].S > maxS && i2 != 0 && i2 != stairsRoomIndex && !occupieds[(int)rooms[i2].centerX, (int)rooms[i2].centerY])
                {
                    maxS = rooms[i2].S;
                    max = i2;
                }
            }

            if (max != -1)
            {
                BuildAltars(rooms[max]);
            }
        }

        // Runs after altars so that the 3×3 altar area is already claimed and stays free of
        // containers.
        for (int i = 0; i < rooms.Count; i++)
        {
            BuildEnvironment(rooms[i]);
        }

        BuildDecorations();
    }

    /// <summary>
    /// This path ignores the room list: it places the player, then the stairs, then enemies, then
    /// containers, then decorations on any floor tiles. PlaceCharacterOrStairs(true) must run
    /// first because PlaceCharacterOrStairs(false) reads the player's position.
    /// </summary>
    public void RandomGen()
    {
        PlaceCharacterOrStairs(true);
        PlaceCharacterOrStairs(false);
        RandomEnemies();
        RandomEnvironment();
        BuildDecorations();
    }

    /// <summary>
    /// Samples random tiles until it finds a free floor tile and puts the player or the stairs
    /// there. The loop does not end unless such a tile exists.
    /// </summary>
    void PlaceCharacterOrStairs(bool character)
    {
        // Only the stairs call records the player's position. The player call leaves charPos as it
        // was.
        if (!character)
        {
            charPos = FindObjectOfType<Character>().transform.position;
        }

        // The stairs land at least minDistance tiles from the player. Each too-close sample lowers
        // minDistance by 0.005, and after 1000 such samples distance is no longer checked, so the
        // loop still ends on a crowded map.
        float minDistance = 20;
        Vector2 cell;
        int closeSamples = 0;

        do
        {
            cell.x = Random.Range(0, floor.GetWidth());
            cell.y = Random.Range(0, floor.GetHeight());
            // continue in a do-while jumps to the condition, which therefore rejects a sample
            // still too close to the player as well.
            if (!character && Vector2.Distance(charPos, cell) < minDistance && closeSamples < 1000)
            {
                closeSamples++;
                minDistance -= 0.005f;
                continue;
            }
        } while (floor.GetTile((int)cell.x, (int)cell.y) != c.TileTypes.floor || occupieds[(int)cell.x, (int)cell.y]
            || (!character && Vector2.Distance(charPos, cell) < minDistance && closeSamples < 1000));

        // Coordinates are truncated to whole tiles for both the player and the stairs.
        if (character)
        {
            CreatreCharacter(new Vector2((int) cell.x, (int) cell.y));
        }
        else
        {
            Instantiate(stairs, new Vector2((int)cell.x, (int)cell.y), Quaternion.identity);
        }
        // The chosen tile is claimed, so later random steps do not place enemies or containers on
        // the player or the stairs.
        occupieds[(int)cell.x, (int)cell.y] = true;
    }

    /// <summary>
    /// Scans the whole grid rather than the rooms, so corridors can get containers too.
    /// </summary>
    void RandomEnvironment()
    {
        for (int x = 0; x < floor.GetWidth(); ++x)
        {
            for (int y = 0; y < floor.GetHeight(); ++y)
            {
                if (floor.GetTile(x, y) != c.TileTypes.floor)
                {
                    continue;
                }

                // About 3.5% of free floor tiles get a container. tierRoll picks the tier: 82%
                // tier 1, 14% tier 2, 4% tier 3.
                if (!occupieds[x, y] && Random.value < 0.035f)
                {
                    float tierRoll = Random.value;
                    if (tierRoll < 0.82f)
                    {
                        // Wall sides are tried left, down, right, up. The first wall found decides
                        // the rotation, and only one container is placed per tile.
                        if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x - 1, y) == c.TileTypes.wall) // Left
                        {
                            CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                        }
                        else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y - 1) == c.TileTypes.wall) // Down
                        {
                            CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                        }
                        else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x + 1, y) == c.TileTypes.wall) // Right
                        {
                            CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                        }
                        else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y + 1) == c.TileTypes.wall) // Up
                        {
                            CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                        }
                        else if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.2f)
                        {
                            CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45));
                        }
                        else
                        {
                            CreateContainer(destrObjects1, new Vector2(x, y), Quaternion.identity);
                        }
                    }
                    else if (tierRoll < 0.96f)
                    {
                        if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x - 1, y) == c.TileTypes.wall) // Left
                        {
                            CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                        }
                        else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y - 1) == c.TileTypes.wall) // Down
                        {
                            CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                        }
                        else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x + 1, y) == c.TileTypes.wall) // Right
                        {
                            CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                        }
                        else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y + 1) == c.TileTypes.wall) // Up
                        {
                            CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                        }
                        else if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.35f)
                        {
                            CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45));
                        }
                        else
                        {
                            CreateContainer(destrObjects2, new Vector2(x, y), Quaternion.identity);
                        }
                    }
                    else
                    {
                        if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x - 1, y) == c.TileTypes.wall) // Left
                        {
                            CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                        }
                        else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y - 1) == c.TileTypes.wall) // Down
                        {
                            CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                        }
                        else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x + 1, y) == c.TileTypes.wall) // Right
                        {
                            CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                        }
                        else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y + 1) == c.TileTypes.wall) // Up
                        {
                            CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                        }
                        else if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.5f)
                        {
                            CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45));
                        }
                        else
                        {
                            CreateContainer(destrObjects3, new Vector2(x, y), Quaternion.identity);
                        }
                    }
                    // Claims the tile even when the chosen prefab array is empty and
                    // CreateContainer places nothing.
                    occupieds[x, y] = true;
                }
            }
        }
    }

    /// <summary>
    /// Places traps and mobs on free floor tiles at least 6 tiles from charPos. charPos must
    /// already hold the player's position from PlaceCharacterOrStairs(false).
    /// </summary>
    void RandomEnemies()
    {
        GameObject g = null;

        for (int x = 0; x < floor.GetWidth(); ++x)
        {
            for (int y = 0; y < floor.GetHeight(); ++y)
            {
                if (floor.GetTile(x, y) != c.TileTypes.floor || occupieds[x, y] || Vector2.Distance(charPos, new Vector2(x, y)) < 6)
                {
                    continue;
                }

                if (floor.GetTile(x, y) == c.TileTypes.floor)
                {
                    // Each candidate tile has a 1% trap roll. Otherwise it rolls for a mob at 0.08
                    // plus 0.005 per depth past 1, capped at 0.2, plus 0.005 while fewer than 10
                    // mobs exist. At depth 5 with 12 mobs that gives 0.08 + 0.02 = 0.10.
                    if (Random.value <= 0.01f)
                    {
                        if (Random.value < 0.8f)
                        {
                            if (FileBasedPrefs.GetInt("curDeep", 0) > 1 || FileBasedPrefs.GetInt("Endless", 0) == 1)
                            {
                                if (floor.GetTile(x - 1, y) == c.TileTypes.wall) // Left
                                {
                                    g = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                                }
                                else if (floor.GetTile(x, y - 1) == c.TileTypes.wall) // Down
                                {
                                    g = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                                }
                                else if (floor.GetTile(x + 1, y) == c.TileTypes.wall) // Right
                                {
                                    g = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                                }
                                else if (floor.GetTile(x, y + 1) == c.TileTypes.wall) // Up
                                {
                                    g = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                                }
                                else
                                {
                                    // Integer degrees, so a free-standing trap faces one of 0..359
                                    // degrees.
                                    g = Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)], new Vector2(x, y), Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360))));
                                }
                            }
                            else
                            {
                                g = Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)], new Vector2(x, y), Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360))));
                            }
                            occupieds[x, y] = true;
                        }
                        else if (FileBasedPrefs.GetInt("curDeep", 0) > 3)
                        {
                            // The remaining 20% of trap rolls place a second-tier trap only below
                            // depth 3. Shallower, they place nothing and leave the tile free.
                            g = Instantiate(trapsObjects2[Random.Range(0, trapsObjects2.Length)], new Vector2(x, y), Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360))));
                            occupieds[x, y] = true;
                        }
                    }
                    else if (Random.value < 0.08f + Mathf.Clamp(0.005f * (FileBasedPrefs.GetInt("curDeep", 0) - 1), 0, 0.2f) + (GameManager.Instance.mobsGo.Count < 10 ? 0.005f : 0))
                    {
                        // Once more than 30 mobs are registered, no further mobs are added on this
                        // pass.
                        if (GameManager.Instance.mobsGo.Count > 30) { continue; }

                        if (GenerateOnAnyFloor != null && GenerateOnAnyFloor.mobsList != null && GenerateOnAnyFloor.mobsList.Length > 0 && Random.value < 0.05f)
                        {
                            g = Instantiate(GenerateOnAnyFloor.mobsList[Random.Range(0, GenerateOnAnyFloor.mobsList.Length)], new Vector3(x, y), Quaternion.identity);
                        }
                        else if (monstersLevelLists.Length <= FileBasedPrefs.GetInt("curDeep", 1))
                        {
                            // Depth at or past the number of level lists falls back to the last
                            // list, which prevents an index past the end.
                            g = Instantiate(monstersLevelLists[monstersLevelLists.Length - 1].mobsList[Random.Range(0, monstersLevelLists[monstersLevelLists.Length - 1].mobsList.Length)], new Vector3(x, y), Quaternion.identity);
                        }
                        else
                        {
                            g = Instantiate(monstersLevelLists[FileBasedPrefs.GetInt("curDeep", 1) - 1].mobsList[Random.Range(0, monstersLevelLists[FileBasedPrefs.GetInt("curDeep", 1) - 1].mobsList.Length)], new Vector3(x, y), Quaternion.identity);
                        }

                        // levelBonus counts only when it comes out positive. Random.Range(-16, 10)
                        // gives -16..9, so about a third of mobs get a bonus. On depth 1 it is
                        // lowered further by 3 to 5.
                        int levelBonus = Random.Range(-16, 10);
                        if (FileBasedPrefs.GetInt("curDeep", 1) == 1)
                        {
                            levelBonus -= Random.Range(3, 6);
                        }
                        // Uses curDungLvl as last stored, since this path does not set it. With
                        // curDungLvl 6 the level is 1..5 + 0..2 + any positive bonus.
                        g.GetComponent<Creature>().lvl = Random.Range(1, GameManager.Instance.curDungLvl) + Random.Range(0, GameManager.Instance.curDungLvl / 2) + (levelBonus > 0 ? levelBonus : 0);
                        g.GetComponent<Creature>().Init();
                        GameManager.Instance.AddMob(g.GetComponent<AIController>());
                        occupieds[x, y] = true;

                        // Clearing g here skips the parenting below, so mobs are not children of
                        // this object and BuildFloor's cleanup leaves them alone.
                        g = null;
                    }
                }

                // Traps end up as children here, so regenerating the floor destroys them.
                if (g != null)
                {
                    g.transform.parent = transform;
                    g = null;
                }

            }
        }
    }

    /// <summary>
    /// Puts a random altar at the room centre and claims the 3×3 block around it. Tiles in that
    /// block already taken by traps or mobs stay as they are.
    /// </summary>
    void BuildAltars(Room room)
    {
        if (Altars.Length > 0)
        {
            int altarIndex = Altars.Length == 1 ? 0 : Random.Range(0, Altars.Length);
            Instantiate(Altars[altarIndex], room.Center, Quaternion.identity);
            // The upper bounds compare against the float centre. Centres are whole numbers, so
            // this covers exactly centre - 1 to centre + 1.
            for (int x = (int)room.centerX - 1; x <= room.centerX + 1; ++x)
            {
                for (int y = (int)room.centerY - 1; y <= room.centerY + 1; ++y)
                {
                    occupieds[x, y] = true;
                }
            }
        }
    }

    /// <summary>
    /// Gives each unclaimed tile in the room a 4% chance of a container. The room's price, built up
    /// by BuildCreatures, decides the tier.
    /// </summary>
    void BuildEnvironment(Room room)
    {
        for (int x = room.x1; x < room.x2; ++x)
        {
            for (int y = room.y1; y < room.y2; ++y)
            {
                if (!occupieds[x, y] && Random.value < 0.04f)
                {
                    // Price below 400 gives tier 1, below 1200 tier 2, otherwise tier 3. For
                    // example, two floor traps (40) and mobs worth 500 total 540, which gives tier
                    // 2.
                    if (room.price < 400)
                    {
                        if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x - 1, y) == c.TileTypes.wall) // Left
                        {
                            CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                        }
                        else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y - 1) == c.TileTypes.wall) // Down
                        {
                            CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                        }
                        else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x + 1, y) == c.TileTypes.wall) // Right
                        {
                            CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                        }
                        else if (destrObjectsOnWall_1.Length > 0 && floor.GetTile(x, y + 1) == c.TileTypes.wall) // Up
                        {
                            CreateContainer(destrObjectsOnWall_1, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                        }
                        else if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.2f)
                        {
                            CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45));
                        }
                        else
                        {
                            CreateContainer(destrObjects1, new Vector2(x, y), Quaternion.identity);
                        }
                    }
                    else if (room.price < 1200)
                    {
                        if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x - 1, y) == c.TileTypes.wall) // Left
                        {
                            CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                        }
                        else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y - 1) == c.TileTypes.wall) // Down
                        {
                            CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                        }
                        else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x + 1, y) == c.TileTypes.wall) // Right
                        {
                            CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                        }
                        else if (destrObjectsOnWall_2.Length > 0 && floor.GetTile(x, y + 1) == c.TileTypes.wall) // Up
                        {
                            CreateContainer(destrObjectsOnWall_2, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                        }
                        else if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.35f)
                        {
                            CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45));
                        }
                        else
                        {
                            CreateContainer(destrObjects2, new Vector2(x, y), Quaternion.identity);
                        }
                    }
                    else
                    {
                        if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x - 1, y) == c.TileTypes.wall) // Left
                        {
                            CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 0));
                        }
                        else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y - 1) == c.TileTypes.wall) // Down
                        {
                            CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 90));
                        }
                        else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x + 1, y) == c.TileTypes.wall) // Right
                        {
                            CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 180));
                        }
                        else if (destrObjectsOnWall_3.Length > 0 && floor.GetTile(x, y + 1) == c.TileTypes.wall) // Up
                        {
                            CreateContainer(destrObjectsOnWall_3, new Vector2(x, y), Quaternion.Euler(0, 0, 270));
                        }
                        else if (destrObjectRandomRotation90.Length > 0 && Random.value < 0.5f)
                        {
                            CreateContainer(destrObjectRandomRotation90, new Vector2(x, y), Quaternion.Euler(0, 0, Random.Range(0, 8) * 45));
                        }
                        else
                        {
                            CreateContainer(destrObjects3, new Vector2(x, y), Quaternion.identity);
                        }
                    }
                    // Claimed even if the selected array is empty and nothing was created.
                    occupieds[x, y] = true;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing for an empty array. With a single prefab it takes index 0 without a random
    /// draw.
    /// </summary>
    void CreateContainer(GameObject[] array, Vector2 position, Quaternion rotation)
    {
        if (array.Length > 0)
        {
            Instantiate(array[array.Length > 1 ? Random.Range(0, array.Length) : 0], position, rotation);
        }
    }

    /// <summary>
    /// Walks every tile of one room. It puts the stairs or the player on the centre tile and rolls
    /// traps and mobs elsewhere, adding their value to room.price. It writes occupieds without
    /// reading it, relying on rooms not overlapping and on running before other placements in the
    /// room.
    /// </summary>
    void BuildCreatures(Room room, bool character = false, bool stairsRoom = false)
    {
        GameObject g = null;
        // mobsPlaced drives the 15% early bonus and the per-room cap below.
        int mobsPlaced = 0;

        for (int i = room.x1; i < room.x2; ++i)
        {
            for (int j = room.y1; j < room.y2; ++j)
            {
                // The centre tile is reserved: in a room that is neither the start nor the stairs
                // room, it gets nothing at all.
                if (i == (int)room.centerX && j == (int)room.centerY)
                {
                    if (stairsRoom)
                    {
                        g = Instantiate(stairs, new Vector3(i, j), Quaternion.identity);
                        occupieds[i, j] = true;
                    }
                    else if (character)
                    {
                        CreatreCharacter(new Vector2(i, j));
                        occupieds[i, j] = true;
                    }
                }
                else if (floor.GetTile(i, j) == c.TileTypes.floor)
                {
                    // 2.5% of floor tiles roll for a trap, but never in the player's starting
                    // room.
                    if (Random.value <= 0.025f)
                    {
                        if (!character)
                        {
                            if (Random.value < 0.8f)
                            {
                                if (FileBasedPrefs.GetInt("curDeep", 0) > 1 || FileBasedPrefs.GetInt("Endless", 0) == 1)
                                {
                                    
                                    if (floor.GetTile(i - 1, j) == c.TileTypes.wall && trapsOnWalls.Length > 0) // Left
                                    {
                                        g = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(i, j), Quaternion.Euler(0, 0, 0));
                                    }
                                    else if (floor.GetTile(i, j - 1) == c.TileTypes.wall && trapsOnWalls.Length > 0) // Down
                                    {
                                        g = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(i, j), Quaternion.Euler(0, 0, 90));
                                    }
                                    else if (floor.GetTile(i + 1, j) == c.TileTypes.wall && trapsOnWalls.Length > 0) // Right
                                    {
                                        g = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(i, j), Quaternion.Euler(0, 0, 180));
                                    }
                                    else if (floor.GetTile(i, j + 1) == c.TileTypes.wall && trapsOnWalls.Length > 0) // Up
                                    {
                                        g = Instantiate(trapsOnWalls[Random.Range(0, trapsOnWalls.Length)], new Vector2(i, j), Quaternion.Euler(0, 0, 270));
                                    }
                                    else if (trapsObjects1.Length > 0)
                                    {
                                        g = Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)], new Vector2(i, j), Quaternion.identity);
                                    }
                                    
                                    
                                }
                                else if (trapsObjects1.Length > 0)
                                {
                                    g = Instantiate(trapsObjects1[Random.Range(0, trapsObjects1.Length)], new Vector2(i, j), Quaternion.identity);
                                }

                                // Common traps add 20 to the room price and second-tier traps add
                                // 100, pushing richer rooms toward better containers.
                                room.price += 20;
                                occupieds[i, j] = true;
                            }
                            else if (FileBasedPrefs.GetInt("curDeep", 0) > 3 && trapsObjects2.Length > 0)
                            {
                                g = Instantiate(trapsObjects2[Random.Range(0, trapsObjects2.Length)], new Vector2(i, j), Quaternion.identity);
                                room.price += 100;
                                occupieds[i, j] = true;
                            }
                        }
                        
                    }
                    else if (Random.value < 0.06f + Mathf.Clamp(0.005f * (FileBasedPrefs.GetInt("curDeep", 0) - 1), 0, 0.2f) + (mobsPlaced < 3 ? 0.15f : 0) + (GameManager.Instance.mobsGo.Count < 10 ? 0.015f : 0) && !character)
                    {
                        // Reached with probability 0.06 + 0.005 per depth past 1 (capped at 0.2) +
                        // 0.15 for the first three mobs + 0.015 under 10 live mobs; at depth 5,
                        // first mob, 12 live mobs: 0.23. The per-room cap uses integer division,
                        // e.g. maxMobsDefault 20 over 8 rooms allows 2.
                        if (mobsPlaced >= GM.maxMobsDefault / rooms.Count) { continue; }
                        // Global cap rises by one for every three depth levels: at depth 6 it is
                        // maxMobsDefault + 2.
                        if (GameManager.Instance.mobsGo.Count > GM.maxMobsDefault + (FileBasedPrefs.GetInt("curDeep", 0) / 3)) { continue; }

                        // About 5% of mobs come from the any-floor pool. The rest come from the
                        // list for the current depth, or from the last list when the depth is past
                        // its end.
                        if (GenerateOnAnyFloor != null && GenerateOnAnyFloor.mobsList != null && GenerateOnAnyFloor.mobsList.Length > 0 && Random.value < 0.05f)
                        {
                            g = Instantiate(GenerateOnAnyFloor.mobsList[Random.Range(0, GenerateOnAnyFloor.mobsList.Length)], new Vector3(i, j), Quaternion.identity);
                        }
                        else if (monstersLevelLists.Length <= FileBasedPrefs.GetInt("curDeep", 1))
                        {
                            g = Instantiate(monstersLevelLists[monstersLevelLists.Length - 1].mobsList[Random.Range(0, monstersLevelLists[monstersLevelLists.Length - 1].mobsList.Length)], new Vector3(i, j), Quaternion.identity);
                        }
                        else
                        {
                            g = Instantiate(monstersLevelLists[FileBasedPrefs.GetInt("curDeep", 1) - 1].mobsList[Random.Range(0, monstersLevelLists[FileBasedPrefs.GetInt("curDeep", 1) - 1].mobsList.Length)], new Vector3(i, j), Quaternion.identity);
                        }

                        // Integer half of the player's level, e.g. 7 gives 3. This widens the
                        // bonus range to -16..7.
                        int halfPlayerLevel = 0;
                        if (FindObjectOfType<Character>())
                        {
                            halfPlayerLevel = FindObjectOfType<Character>().lvl / 2;
                        }

                        // halfPlayerLevel stays 0 when no player exists; stronger players raise the
                        // upper bound of the bonus.
                        int levelBonus = Random.Range(-16, 5 + halfPlayerLevel);
                        if (stairsRoom)
                        {
                            levelBonus += Random.Range(5, 12);
                        }

                        if (FileBasedPrefs.GetInt("curDeep", 1) <= 2)
                        {
                            levelBonus -= Random.Range(3, 8);
                        }
                        else if (FileBasedPrefs.GetInt("curDeep", 1) > 5)
                        {
                            levelBonus += Random.Range(3, 8);
                        }
                        // Stores the depth globally before the level formula reads it.
                        // RandomEnemies later reuses this stored value.
                        GameManager.Instance.curDungLvl = FileBasedPrefs.GetInt("curDeep", 1);
                        // Level = depth/3 + rand[1, depth) + rand[0, depth/d) + positive levelBonus,
                        // where d is 2 below depth 3 and 1 otherwise. At depth 6 with levelBonus <= 0
                        // that is 2 + 1..5 + 0..5.
                        g.GetComponent<Creature>().lvl = (GameManager.Instance.curDungLvl / 3) + Random.Range(1, GameManager.Instance.curDungLvl) + Random.Range(0, GameManager.Instance.curDungLvl / (FileBasedPrefs.GetInt("curDeep", 0) < 3 ? 2 : 1)) + (levelBonus > 0 ? levelBonus : 0);
                        // On the first depth outside Endless mode, mob levels are kept between 1
                        // and 10.
                        if (GameManager.Instance.curDungLvl <= 1 && FileBasedPrefs.GetInt("Endless", 0) != 1)
                        {
                            g.GetComponent<Creature>().lvl = Mathf.Clamp(g.GetComponent<Creature>().lvl, 1, 10);
                        }
                        g.GetComponent<Creature>().Init();
                        GameManager.Instance.AddMob(g.GetComponent<AIController>());
                        // The mob's own price feeds room.price, which BuildEnvironment later turns
                        // into a container tier.
                        room.price += g.GetComponent<Mob>().mobPrice;
                        occupieds[i, j] = true;
                        mobsPlaced++;

                        // Mobs are not parented to this object. Clearing g skips the parenting
                        // below.
                        g = null;
                    }
                }

                // Only traps and stairs reach here, so they are destroyed with the floor on
                // regeneration.
                if (g != null)
                {
                    g.transform.parent = transform;
                    g = null;
                }
            }
        }
    }

    /// <summary>
    /// Gives 17% of floor tiles a decoration. It ignores occupieds, so decorations can share tiles
    /// with other objects.
    /// </summary>
    public void BuildDecorations()
    {
        GameObject g = null;

        for (int i = 0; i < sizeX; i++)
        {
            for (int j = 0; j < sizeY; j++)
            {
                // Walls decide the rotation in the order left, down, right, up, the same as for
                // containers and traps.
                if (floor.GetTile(i, j) == c.TileTypes.floor && Random.value < 0.17f)
                {
                    if (floor.GetTile(i - 1, j) == c.TileTypes.wall) // Left
                    {
                        g = Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Length)], new Vector2(i, j), Quaternion.Euler(0, 0, 0));
                    }
                    else if (floor.GetTile(i, j - 1) == c.TileTypes.wall) // Down
                    {
                        g = Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Length)], new Vector2(i, j), Quaternion.Euler(0, 0, 90));
                    }
                    else if (floor.GetTile(i + 1, j) == c.TileTypes.wall) // Right
                    {
                        g = Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Length)], new Vector2(i, j), Quaternion.Euler(0, 0, 180));
                    }
                    else if (floor.GetTile(i, j + 1) == c.TileTypes.wall) // Up
                    {
                        g = Instantiate(decorOnWalls[Random.Range(0, decorOnWalls.Length)], new Vector2(i, j), Quaternion.Euler(0, 0, 270));
                    }
                    else if (decorations.Length > 0)
                    {
                        // Free-standing decorations are offset by up to half a tile on each axis,
                        // so they do not sit on the grid.
                        g = Instantiate(decorations[decorations.Length == 1 ? 0 : Random.Range(0, decorations.Length)], new Vector2(i + Random.Range(-0.5f, 0.5f), j + Random.Range(-0.5f, 0.5f)), Quaternion.identity);
                    }

                    if (g != null)
                    {
                        g.transform.parent = transform;
                        g = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reuses the object tagged Player when there is one, moving it and calling
    /// PlayerController.Init again. Otherwise it spawns the prefab chosen by the stored curChar
    /// index. Either way the player is not parented to this object.
    /// </summary>
    public void CreatreCharacter(Vector2 position)
    {
        if (GameObject.FindGameObjectWithTag("Player"))
        {
            GameObject.FindGameObjectWithTag("Player").transform.position = position;
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().Init();
        }
        else
        {
            Instantiate(characters[FileBasedPrefs.GetInt("curChar", 0)], position, Quaternion.identity).GetComponent<Creature>().Init();
        }
    }

    /// <summary>
    /// Copies each outline path of the composite collider into the SFPolygon on the shadow
    /// container child with the same index, creating that child when it is missing. Children past
    /// pathCount are left untouched.
    /// </summary>
    public void UpdateSFSS()
    {
        for (int i = 0; i < compositeCollider.pathCount; i++)
        {
            Vector2[] vertex = new Vector2[compositeCollider.GetPathPointCount(i)];
            compositeCollider.GetPath(i, vertex);
            // A new child is made when there are too few children or the child at i lacks an
            // SFPolygon.
            if (shadowsContainer.childCount <= i || !shadowsContainer.GetChild(i).GetComponent<SFPolygon>())
            {
                GameObject go = new GameObject("child " + i);
                go.transform.SetParent(shadowsContainer);
                // It takes index i, so GetChild(i) below finds it and not a child without one.
                go.transform.SetSiblingIndex(i);
                go.AddComponent<SFPolygon>();
                go.transform.localPosition = Vector3.zero;
            }
            // Each polygon is refreshed on every call, so this must run again after the walls'
            // collider changes.
            shadowsContainer.GetChild(i).GetComponent<SFPolygon>()._lightPenetration = 1;
            shadowsContainer.GetChild(i).GetComponent<SFPolygon>()._CopyVertsFromCollider(vertex, compositeCollider.offset);
        }
    }

    /// <summary>
    /// Draws one cell on the tilemaps and records floor passability in WorldGrid. Walls also get a
    /// shadow object as a child of this component.
    /// </summary>
    void CreateTile(int x, int y, c.TileTypes type)
    {
        GameObject g = null;

        if (GameManager.Instance.WG == null)
        {
            GameManager.Instance.WG = GameManager.Instance.GetComponent<WorldGrid>();
        }

        switch (type)
        {
            case c.TileTypes.floor:
                // Only floor tiles are marked passable. Walls and empty cells keep whatever value
                // the grid had after InitGrid.
                GameManager.Instance.WG.passageMap[x, y] = true;
                this.tilemap_Floor.SetTile(new Vector3Int(x, y, 0), this.floorTile);
                this.tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), this.floorMinimap);
                break;
            case c.TileTypes.wall:
                this.tilemap_Walls.SetTile(new Vector3Int(x, y, 0), this.wallsTile);
                // Shadow objects are parented below, so BuildFloor destroys them on the next
                // generation, except the child at index 0.
                g = Instantiate(this.shadowPrefab, new Vector2(x, y), Quaternion.identity);
                this.tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), this.wallsMinimap);
                break;
            case c.TileTypes.empty:
                // The minimap gets a background tile whatever the flag says.
                if (generateBackground)
                    this.tilemap_Walls.SetTile(new Vector3Int(x, y, 0), this.bgTile);
                this.tilemap_Minimap.SetTile(new Vector3Int(x, y, 0), this.bgMinimap);
                break;
        }

        // Only walls create an object. Naming it by type and cell identifies it in the hierarchy.
        if (g != null)
        {
            g.transform.parent = transform;
            g.name = type.ToString() + " (" + x + "," + y + ")";
        }
    }

    /// <summary>
    /// Editor preview of the generated grid. It draws nothing until a floor exists and the
    /// drawGizmos flag on GM is set.
    /// </summary>
    void OnDrawGizmos()
    {
        if (floor != null)
        {
            if (GM.drawGizmos)
            {
                for (int x = 0; x < sizeX; ++x)
                {
                    for (int y = 0; y < sizeY; ++y)
                    {
                        // Editor view only: black for empty tiles, blue for walls, grey for
                        // everything else.
                        Gizmos.color = (floor.GetTile(x, y) == c.TileTypes.empty) ? Color.black : ((floor.GetTile(x, y) == c.TileTypes.wall) ? Color.blue : Color.grey);
                        Gizmos.DrawCube(new Vector2(x, y), Vector3.one);
                    }
                }
            }
        }
    }
}
