/*
 * Saves and restores one dungeon floor as four JSON files in the "data" folder under
 * Application.persistentDataPath. _data0 holds the Dung record (player state, equipment and floor
 * tiles), _data1 the placed objects and item drops, _data2 the creatures and _data3 the inventory.
 * SaveFloor reads the player, the generated floor and every active SavingObject into these records
 * and writes the four files. LoadFloor reads them back into the fields and rebuilds the tile map.
 * LoadObjects then places the player, equipment, objects, creatures and inventory from those same
 * fields, so LoadFloor must run before it. Item effects travel as resource paths, written by
 * GetEffects and turned back into assets by ApplyEffects.
 */
using c;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class DungeonSaving : MonoBehaviour
{
    /// <summary>
    /// GM and Gen are found with FindObjectOfType by each load or save method when they are not yet
    /// set.
    /// </summary>
    private GameManager GM;
    private GenerationManager Gen;
    /// <summary>
    /// dung and inv, together with DO and DO_mob, carry the records between LoadFloor or SaveFloor
    /// and LoadObjects.
    /// </summary>
    public Dung dung;
    public List<DungItem> inv;
    private List<DungObject> DO;
    private List<DungMob> DO_mob;

    /// <summary>
    /// True only when all four files exist. SaveFloor writes _data0 last, so a first save that
    /// stops part-way does not count as a save.
    /// </summary>
    public bool HaveSave()
    {
        return File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data0.json")) &&
            File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data1.json")) &&
            File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data2.json")) &&
            File.Exists(Path.Combine(Application.persistentDataPath + "/data/", "_data3.json"));
    }

    public void LoadFloor()
    {
        string saveFile = Path.Combine(Application.persistentDataPath + "/data/", "_data0.json");
        // The bytes are decoded as UTF-8 to match how SaveFloor encodes them. File.ReadAllBytes
        // throws if the file is missing, so HaveSave should be true before this is called.
        string data = Encoding.UTF8.GetString(File.ReadAllBytes(saveFile));
        dung = (Dung)JsonUtility.FromJson(data, typeof(Dung));
        Debug.Log("LoadFloor starting... " + saveFile);


        saveFile = Path.Combine(Application.persistentDataPath + "/data/", "_data1.json");
        data = Encoding.UTF8.GetString(File.ReadAllBytes(saveFile));
        // The three list files go through JsonHelper, because JsonUtility does not accept a
        // top-level array.
        DO = new List<DungObject>(JsonHelper.FromJson<DungObject>(data));

        saveFile = Path.Combine(Application.persistentDataPath + "/data/", "_data2.json");
        data = Encoding.UTF8.GetString(File.ReadAllBytes(saveFile));
        DO_mob = new List<DungMob>(JsonHelper.FromJson<DungMob>(data));

        saveFile = Path.Combine(Application.persistentDataPath + "/data/", "_data3.json");
        data = Encoding.UTF8.GetString(File.ReadAllBytes(saveFile));
        inv = new List<DungItem>(JsonHelper.FromJson<DungItem>(data));

        if (!GM)
        {
            GM = FindObjectOfType<GameManager>();
        }
        if (!Gen)
        {
            Gen = FindObjectOfType<GenerationManager>();
        }

        // Location and generator type were stored as ints and are cast back to their enums.
        GM.location = (Locations)dung.location;
        Gen.mapType = (MapTypes)dung.locationGen;
        Gen.GEN.floor = new Floor(dung.floorSize.x, dung.floorSize.y);
        // The grid size is taken from Gen.width and Gen.height plus a margin of 8, not from the
        // saved floorSize. For example, width 40 gives sizeX 48.
        Gen.GEN.sizeX = (int)Gen.width + 8;
        Gen.GEN.sizeY = (int)Gen.height + 8;

        // The grid is taken from GameManager.Instance.WG when one is set; otherwise the first
        // WorldGrid in the scene is used.
        if (GameManager.Instance.WG)
        {
            GameManager.Instance.WG.InitGrid(Gen.GEN.sizeX, Gen.GEN.sizeY);
        }
        else FindObjectOfType<WorldGrid>().InitGrid(Gen.GEN.sizeX, Gen.GEN.sizeY);

        // Only floor tiles were saved, so every tile not listed keeps the state the new Floor
        // starts with.
        foreach (Vector2Int vec in dung.floor)
        {
            Gen.GEN.floor.SetTile(vec.x, vec.y, TileTypes.floor);
        }
        Gen.GEN.floor.NormalizeMap();
        Gen.GEN.BuildFloor(Gen.GEN.floor);
        Gen.GEN.BuildDecorations();
    }

    /// <summary>
    /// Restores, in this order, the player's stats, the equipped items, the scene objects, the
    /// creatures and the inventory. It needs dung, DO, DO_mob and inv to be filled already.
    /// </summary>
    public void LoadObjects()
    {
        if (!GM)
        {
            GM = FindObjectOfType<GameManager>();
        }
        if (!GM.playerChar)
        {
            GM.playerChar = FindObjectOfType<PlayerController>().GetComponent<Character>();
        }
        Debug.Log("LoadObjects starting...");
        GM.playerChar.transform.position = dung.position;
        GM.playerChar.transform.rotation = dung.rotation;
        GM.playerChar.FullHP = false;
        GM.playerChar.checkPet = dung.petAlive;
        // SaveFloor never stores 0 here; zero health is written as 1.
        GM.playerChar.HP_cur = dung.hp_cur;
        GM.playerChar.ST_cur = dung.mp_cur;
        GM.playerChar.xp_cur = dung.xp_cur;
        GM.playerChar.inv_mod = dung.inv_mod;
        // A slot saved as empty has no path and is left unequipped. Each item is copied from its
        // resource, so effects added by ApplyEffects do not touch the shared asset.
        if (!string.IsNullOrEmpty(dung.head.path))
        {
            SO_ItemHead newHead = SO_ItemHead.Copy(Resources.Load<SO_ItemHead>(dung.head.path), null);
            ApplyEffects(newHead, dung.head);
            GM.Inventory.EquipItem(newHead);
        }
        if (!string.IsNullOrEmpty(dung.body.path))
        {
            SO_ItemBody newBody = SO_ItemBody.Copy(Resources.Load<SO_ItemBody>(dung.body.path), null);
            ApplyEffects(newBody, dung.body);
            GM.Inventory.EquipItem(newBody);
        }
        if (!string.IsNullOrEmpty(dung.weapon.path))
        {
            SO_ItemWeapon newWeapon = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(dung.weapon.path), null);
            ApplyEffects(newWeapon, dung.weapon);
            GM.Inventory.EquipItem(newWeapon);
        }
        if (!string.IsNullOrEmpty(dung.shieldWeapon.path))
        {
            SO_ItemWeapon newWeapon = SO_ItemWeapon.Copy(Resources.Load<SO_ItemWeapon>(dung.shieldWeapon.path), null);
            ApplyEffects(newWeapon, dung.shieldWeapon);
            GM.Inventory.EquipItem(newWeapon);
        }
        // A saved shield is skipped for a BERSERKER. It is neither equipped nor added to the
        // inventory, so it is lost on this load.
        if (!string.IsNullOrEmpty(dung.shield.path) && GM.playerChar.charClass != CharacterClasses.BERSERKER)
        {
            SO_ItemShield newShield = SO_ItemShield.Copy(Resources.Load<SO_ItemShield>(dung.shield.path), null);
            ApplyEffects(newShield, dung.shield);
            GM.Inventory.EquipItem(newShield);
        }

        foreach (DungObject obj in DO)
        {
            if (obj.drop)
            {
                // Drops are rebuilt from the item resource (CreateDrop makes the one drop, which is
                // moved to its place), then given its icon and, for equipment, the saved quality and
                // effects, for usables the saved stack count.
                GameObject item = Resources.Load<SO_Item>(obj.path).CreateDrop();
                item.transform.position = obj.position;
                item.transform.rotation = obj.rotation;
                item.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<SO_Item>(obj.path).Icon;

                if (item.GetComponent<ItemDrop>().item is SO_ItemEquip)
                {
                    ApplyEffects((SO_ItemEquip)item.GetComponent<ItemDrop>().item, obj.dropItem);
                }
                else if (item.GetComponent<ItemDrop>().item is SO_ItemUsable)
                {
                    ((SO_ItemUsable)item.GetComponent<ItemDrop>().item).count = obj.dropItem.count;
                }
            }
            else
            {
                // Anything that is not a drop is a prefab instantiated at its saved position and
                // rotation.
                Instantiate(Resources.Load(obj.path), obj.position, obj.rotation);
            }

        }

        Debug.Log("Пытаюсь загрузить существ...");
        foreach (DungMob obj in DO_mob)
        {
            Debug.Log("DungMob: " + obj.path);
            // lvl is set before Init and HP_cur after it, so Init runs with the saved level and
            // the saved health is applied last.
            GameObject mob = Instantiate(Resources.Load<GameObject>(obj.path));
            mob.transform.position = obj.position;
            mob.transform.rotation = obj.rotation;
            mob.GetComponent<Creature>().lvl = obj.lvl;
            mob.GetComponent<Creature>().FullHP = false;
            mob.GetComponent<Creature>().Init();
            mob.GetComponent<Creature>().HP_cur = obj.hp_cur;

            // Mercenaries are set up through MercenaryController instead of being registered with
            // GM.AddMob.
            if (obj.mercenary)
            {
                MercenaryController.SetAsMercenary(mob.GetComponent<Creature>());
            }
            else
            {
                GM.AddMob(mob.GetComponent<AIController>());
            }
        }
        // When no mobs are counted after spawning, a wounded player is healed to full. For
        // example, HP 12 of 30 becomes 30.
        if (GM.mobsCount == 0 && GM.playerChar.HP_cur < GM.playerChar.HP_max)
        {
            GM.playerChar.HP_cur = GM.playerChar.HP_max;
        }
        foreach (DungItem d_item in inv)
        {
            // Entries whose path no longer loads a resource are skipped without notice.
            if (Resources.Load<SO_Item>(d_item.path))
            {
                // Adds d_item.count separate copies, so a count of 3 makes three AddItem calls. A
                // count of 0 or less adds nothing.
                for (int k = d_item.count; k >= 1; k--)
                {
                    SO_Item item = ItemDrop.ItemCopy(Resources.Load<SO_Item>(d_item.path));

                    // Quality and effects are restored only on equipment; other items keep the
                    // values of their resource copy.
                    if (item is SO_ItemEquip)
                    {
                        ApplyEffects((SO_ItemEquip)item, d_item);
                    }

                    GM.playerChar.AddItem(item);
                }
            }
        }
        Debug.Log("LoadObjects finished");
    }

    /// <summary>
    /// Builds a new Dung from the player and the generated floor. It then records scene objects and
    /// inventory into the lists and writes all four files, with _data0 written last.
    /// </summary>
    public void SaveFloor()
    {
        if (!GM)
        {
            GM = FindObjectOfType<GameManager>();
        }
        if (!Gen)
        {
            Gen = FindObjectOfType<GenerationManager>();
        }
        if (!GM.playerChar)
        {
            GM.playerChar = FindObjectOfType<PlayerController>().GetComponent<Character>();
        }

        dung = new Dung();
        dung.location = (int)GM.location;
        dung.locationGen = (int)Gen.mapType;
        dung.hp_cur = (int)GM.playerChar.HP_cur;
        // The cast to int truncates, so 0.6 HP becomes 0 and is stored as 1. This means a reload
        // never starts with zero health.
        if (dung.hp_cur == 0) { dung.hp_cur = 1; }
        dung.mp_cur = (int)GM.playerChar.ST_cur;
        dung.xp_cur = (int)GM.playerChar.xp_cur;
        dung.position = GM.playerChar.transform.position;
        dung.rotation = GM.playerChar.transform.rotation;
        dung.inv_mod = GM.playerChar.inv_mod;
        dung.petAlive = ((PlayerController)GM.playerChar.ctrl).HasOwnPet();

        // Without a GenerationManager, dung.floor stays null and floorSize stays zero.
        if (Gen)
        {
            dung.floor = new List<Vector2Int>();
            dung.floorSize.x = Gen.GEN.floor.GetWidth();
            dung.floorSize.y = Gen.GEN.floor.GetHeight();
            // Scans every cell and keeps only floor tiles. A 40 by 30 map checks 1200 cells.
            for (int x = 0; x < dung.floorSize.x; x++)
            {
                for (int y = 0; y < dung.floorSize.y; y++)
                {
                    if (Gen.GEN.floor.GetTile(x, y) == TileTypes.floor)
                    {
                        dung.floor.Add(new Vector2Int(x, y));
                    }
                }
            }
        }

        inv = new List<DungItem>();
        // FindObjectsOfType returns only active objects, so inactive SavingObjects are not saved.
        SavingObject[] obj = FindObjectsOfType<SavingObject>();
        DO = new List<DungObject>();
        DO_mob = new List<DungMob>();
        foreach (SavingObject so in obj)
        {
            //Same NPC's
            if (so.GetComponent<Creature>())
            {
                // Any object with a Creature is saved as a mob. The mercenary flag is true when
                // the object also has a MercenaryController component.
                DO_mob.Add(new DungMob(so.transform, so.path, so.GetComponent<Creature>().lvl, so.GetComponent<Creature>().HP_cur,
                    so.GetComponent<MercenaryController>()));
            }
            else if (so.GetComponent<ItemDrop>() && so.GetComponent<ItemDrop>().item)
            {
                // Drops store the item's savingObjectPath rather than so.path, which LoadObjects
                // loads as an SO_Item. Count comes from usables and is 1 otherwise; quality comes
                // from equipment and is COMMON1 otherwise.
                DO.Add(new DungObject(so.transform, new DungItem(so.GetComponent<ItemDrop>().item.savingObjectPath,
                    so.GetComponent<ItemDrop>().item is SO_ItemUsable ? ((SO_ItemUsable)so.GetComponent<ItemDrop>().item).count : 1,
                    GetEffects(so.GetComponent<ItemDrop>().item),
                    (int)(so.GetComponent<ItemDrop>().item is SO_ItemEquip ? ((SO_ItemEquip)so.GetComponent<ItemDrop>().item).Quality : Qualities.COMMON1)), true));
            }
            else
            {

                // Other objects store only their prefab path, and drop stays false.
                DO.Add(new DungObject(so.transform, so.path));
            }
        }
        foreach (SO_Item item in GM.playerChar.inventory)
        {
            // Items without a savingObjectPath are not written, so they are gone after a reload.
            if (item != null && !string.IsNullOrEmpty(item.savingObjectPath))
            {
                inv.Add(new DungItem(item.savingObjectPath,
                item is SO_ItemUsable ? ((SO_ItemUsable)item).count : 1,
                GetEffects(item),
                (int)(item is SO_ItemEquip ? ((SO_ItemEquip)item).Quality : Qualities.COMMON1)));
            }
        }
        dung.head = GM.playerChar.Head != null ?
            new DungItem(GM.playerChar.Head.savingObjectPath, 1, GetEffects(GM.playerChar.Head), (int)GM.playerChar.Head.Quality) : null;
        dung.body = GM.playerChar.Body != null ?
            new DungItem(GM.playerChar.Body.savingObjectPath, 1, GetEffects(GM.playerChar.Body), (int)GM.playerChar.Body.Quality) : null;
        dung.weapon = GM.playerChar.Weapon != null ?
            new DungItem(GM.playerChar.Weapon.savingObjectPath, 1, GetEffects(GM.playerChar.Weapon), (int)GM.playerChar.Weapon.Quality) : null;
        dung.shieldWeapon = GM.playerChar.ShieldWeapon != null ?
            new DungItem(GM.playerChar.ShieldWeapon.savingObjectPath, 1, GetEffects(GM.playerChar.ShieldWeapon), (int)GM.playerChar.ShieldWeapon.Quality) : null;
        dung.shield = GM.playerChar.Shield != null ?
            new DungItem(GM.playerChar.Shield.savingObjectPath, 1, GetEffects(GM.playerChar.Shield), (int)GM.playerChar.Shield.Quality) : null;


        string objectsJson, inventoryJson, mobsJson;
        objectsJson = JsonHelper.ToJson(DO.ToArray());
        inventoryJson = JsonHelper.ToJson(inv.ToArray());
        mobsJson = JsonHelper.ToJson(DO_mob.ToArray());

        var dungJson = JsonUtility.ToJson(dung);
        string saveFile = Path.Combine(Application.persistentDataPath + "/data/", "_data1.json");

        // The data folder is created if it does not exist, before the first write.
        if (!Directory.Exists(Application.persistentDataPath + "/data/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/data/");
        }
        File.WriteAllBytes(saveFile, Encoding.UTF8.GetBytes(objectsJson));

        saveFile = Path.Combine(Application.persistentDataPath + "/data/", "_data2.json");
        File.WriteAllBytes(saveFile, Encoding.UTF8.GetBytes(mobsJson));

        saveFile = Path.Combine(Application.persistentDataPath + "/data/", "_data3.json");
        File.WriteAllBytes(saveFile, Encoding.UTF8.GetBytes(inventoryJson));

        // The Dung record is written last, after the three list files.
        saveFile = Path.Combine(Application.persistentDataPath + "/data/", "_data0.json");
        File.WriteAllBytes(saveFile, Encoding.UTF8.GetBytes(dungJson));
        Debug.Log("Path: " + saveFile);
    }

    /// <summary>
    /// Returns the path of each effect on a weapon, body, head or shield item. Any other item, or
    /// an empty effect list, gives an empty array, never null.
    /// </summary>
    public string[] GetEffects(SO_Item item)
    {
        List<string> list = new List<string>();
        if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects.Count > 0)
        {
            foreach (ItemEffectWeapon eq in ((SO_ItemWeapon)item).effects)
            {
                list.Add(eq.path);
            }
        }
        else if (item is SO_ItemBody && ((SO_ItemBody)item).effects.Count > 0)
        {
            foreach (ItemEffectArmor eq in ((SO_ItemBody)item).effects)
            {
                list.Add(eq.path);
            }
        }
        else if (item is SO_ItemHead && ((SO_ItemHead)item).effects.Count > 0)
        {
            foreach (ItemEffectArmor eq in ((SO_ItemHead)item).effects)
            {
                list.Add(eq.path);
            }
        }
        else if (item is SO_ItemShield && ((SO_ItemShield)item).effects.Count > 0)
        {
            foreach (ItemEffectArmor eq in ((SO_ItemShield)item).effects)
            {
                list.Add(eq.path);
            }
        }
        return list.ToArray();
    }
    /// <summary>
    /// Turns off random quality and applies the stored quality. It then loads each stored effect
    /// path and appends it to the item's list. Effects are added, not replaced, so the item should
    /// be a fresh copy from its resource.
    /// </summary>
    public void ApplyEffects(SO_ItemEquip item, DungItem d_item)
    {
        item.useRandomQuality = false;
        item.ChangeQuality((Qualities)d_item.quality);
        if (d_item.effects != null && d_item.effects.Length > 0)
        {
            if (item is SO_ItemWeapon)
            {
                foreach (string eq in d_item.effects)
                {
                    ((SO_ItemWeapon)item).effects.Add(Resources.Load<ItemEffectWeapon>(eq));
                }
            }
            else if (item is SO_ItemBody)
            {
                foreach (string eq in d_item.effects)
                {
                    ((SO_ItemBody)item).effects.Add(Resources.Load<ItemEffectArmor>(eq));
                }
            }
            else if (item is SO_ItemHead)
            {
                foreach (string eq in d_item.effects)
                {
                    ((SO_ItemHead)item).effects.Add(Resources.Load<ItemEffectArmor>(eq));
                }
            }
            else if (item is SO_ItemShield)
            {
                foreach (string eq in d_item.effects)
                {
                    ((SO_ItemShield)item).effects.Add(Resources.Load<ItemEffectArmor>(eq));
                }
            }
        }
    }
}

/// <summary>
/// The single record in _data0: player transform and stats, the five equipment slots, location and
/// generator type as enum ints, and the floor tiles with the map size.
/// </summary>
[Serializable]
public class Dung
{
    public Vector2 position;
    public Quaternion rotation;
    public DungItem head, body, shield, weapon, shieldWeapon;
    public int hp_cur, mp_cur, xp_cur, inv_mod;
    public int location, locationGen;
    public string seed;
    public bool petAlive;
    public List<Vector2Int> floor;
    public Vector2Int floorSize;
}

/// <summary>
/// A saved scene object with its transform and prefab or item path. When drop is true, dropItem
/// holds the item's count, quality and effects.
/// </summary>
[Serializable]
public class DungObject
{
    public Vector2 position, size;
    public Quaternion rotation;
    public string path;
    public bool drop;
    public DungItem dropItem;

    public DungObject()
    {
    }
    public DungObject(Transform t, string path, bool drop)
    {
        SetTransform(t);
        this.drop = drop;
        this.path = path;
    }
    public DungObject(Transform t, DungItem item, bool drop)
    {
        SetTransform(t);
        this.drop = drop;
        this.path = item.path;
        dropItem = item;
    }
    /// <summary>
    /// Used for plain objects, so drop keeps its default of false and dropItem is not set.
    /// </summary>
    public DungObject(Transform t, string path)
    {
        SetTransform(t);
        this.path = path;
    }

    public void SetTransform(Transform t)
    {
        position = t.position;
        rotation = t.rotation;
        size = t.localScale;
    }
}

/// <summary>
/// A saved creature, adding level, current health and the mercenary flag to the object's transform
/// and path. The drop flag is left false.
/// </summary>
[Serializable]
public class DungMob : DungObject
{
    public int lvl;
    public float hp_cur;
    public bool mercenary;
    public DungMob()
    {
    }
    public DungMob(Transform t, string path, int lvl, float hp, bool mercenary)
    {
        SetTransform(t);
        this.path = path;
        this.lvl = lvl;
        this.hp_cur = hp;
        this.mercenary = mercenary;
    }
}

/// <summary>
/// One saved item: resource path, effect paths, stack count and quality as an int. If not given,
/// count is 1, effects null and quality 0.
/// </summary>
[Serializable]
public class DungItem
{
    public string path;
    public string[] effects;
    public int count;
    public int quality;
    public DungItem(string path, int count = 1, string[] effects = null, int quality = 0)
    {
        this.path = path;
        this.effects = effects;
        this.count = count;
        this.quality = quality;
    }
}
