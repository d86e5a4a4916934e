/*
 * A placeholder tile that replaces itself with the prefab for its tile type on the current floor.
 * Init maps the floor name in next to a map type, with each boss floor using its normal floor's
 * type. Replace instantiates the matching background, wall or floor prefab at this position and
 * rotation, under the same parent, and then destroys this object. Each map type has three prefab
 * fields, one for each tile type.
 */
using c;
using UnityEngine;

public class RandomTile : MonoBehaviour
{
    /// <summary>
    /// Private and set only by Init, so a direct call to Replace uses its default value.
    /// </summary>
    private c.MapTypes location;
    /// <summary>
    /// Chooses which of the map type's three prefabs is spawned.
    /// </summary>
    public TileTypes tileType;
    [Header("Catacombs")]
    public GameObject catacombsBg;
    public GameObject catacombsWall;
    public GameObject catacombsFloor;
    [Header("Crypt")]
    public GameObject cryptBg;
    public GameObject cryptWall;
    public GameObject cryptFloor;
    [Header("Prison")]
    public GameObject prisonBg;
    public GameObject prisonWall;
    public GameObject prisonFloor;
    [Header("Tomb")]
    public GameObject tombBg;
    public GameObject tombWall;
    public GameObject tombFloor;
    [Header("Tomb")]
    public GameObject waterDungBg;
    public GameObject waterDungWall;
    public GameObject waterDungFloor;
    [Header("Ruins")]
    public GameObject ruinsBg;
    public GameObject ruinsWall;
    public GameObject ruinsFloor;

    /// <summary>
    /// The floor name that Init turns into a location.
    /// </summary>
    [HideInInspector]
    public string next;

    public void Init()
    {
        // The same name-to-type table as RandomMob.Init; only catacombs, prison and waterDung have
        // boss floor names.
        switch (next)
        {
            case "floor_catacombs":
            case "floor_catacombsBoss":
                location = c.MapTypes.CATACOMBS;
                break;
            case "floor_crypt":
                location = c.MapTypes.CRYPT;
                break;
            case "floor_prison":
            case "floor_prisonBoss":
                location = c.MapTypes.PRISON;
                break;
            case "floor_tomb":
                location = c.MapTypes.TOMB;
                break;
            case "floor_waterDung":
            case "floor_waterDungBoss":
                location = c.MapTypes.WATERDUNG;
                break;
            case "floor_ruins":
                location = c.MapTypes.RUINs;
                break;
        }
        Replace();
    }

    public void Replace()
    {
        // The outer switch picks the map type and the inner switch picks the tile type; a
        // combination with no case spawns nothing, but the placeholder is still destroyed.
        switch (location)
        {
            // Reached for floor_catacombs and floor_catacombsBoss.
            case c.MapTypes.CATACOMBS:
                switch (tileType)
                {
                    case TileTypes.bg:
                        // Passing transform.parent puts the new tile in the placeholder's place in
                        // the hierarchy, with the world position and rotation copied.
                        Instantiate(catacombsBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(catacombsWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(catacombsFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            case c.MapTypes.CRYPT:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(cryptBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(cryptWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(cryptFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            // Reached for floor_prison and floor_prisonBoss.
            case c.MapTypes.PRISON:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(prisonBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(prisonWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(prisonFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            case c.MapTypes.TOMB:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(tombBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(tombWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(tombFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            // Reached for floor_waterDung and floor_waterDungBoss.
            case c.MapTypes.WATERDUNG:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(waterDungBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(waterDungWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(waterDungFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
            case c.MapTypes.RUINs:
                switch (tileType)
                {
                    case TileTypes.bg:
                        Instantiate(ruinsBg, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.wall:
                        Instantiate(ruinsWall, transform.position, transform.rotation, transform.parent);
                        break;
                    case TileTypes.floor:
                        Instantiate(ruinsFloor, transform.position, transform.rotation, transform.parent);
                        break;
                }
                break;
        }
        // Runs after every case, so the placeholder is always removed once Replace has run; Unity
        // carries out the destroy at the end of the frame.
        Destroy(gameObject);
    }
}
