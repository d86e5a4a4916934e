/*
 * Sets up and runs the player character on top of Creature. Awake reads saved building levels to
 * size the inventory and pockets and to scale HP, stamina and damage. Start then restores level,
 * items and worn gear from FileBasedPrefs counts. The gear fields (Head, Body, Shield, Weapon)
 * feed the derived stat properties. EquipItem and UnequipItem swap sprites and add or remove each
 * armor buff, also on pets through ctrl when flagged. AddItem stores copies, stacks usables up to
 * a built limit and fills pockets, while AddXP queues XP that a single restartable coroutine
 * drains over frames into levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;

public class Character : Creature
{
    /// <summary>
    /// Found lazily in FixedUpdate on first use, then switched on and off there according to
    /// debuffDamage.
    /// </summary>
    private UnityStandardAssets.ImageEffects.ContrastStretch contrStretch;

    #region FIELDS

    [Header("Body")]
    public SpriteRenderer HeadSprite;
    public SpriteRenderer BodySprite;
    public SpriteRenderer HandsSprite;
    public SpriteRenderer RightHandSprite;
    public SpriteRenderer LeftHandSprite;

    public Sprite HeadDefault;
    public Sprite BodyDefault;
    public Sprite HandsDefault;
    public Sprite RightHandDefault;
    public Sprite LeftHandDefault;

    [Header("Inventory")]
    public SO_ItemHead Head;
    public SO_ItemBody Body;
    public SO_ItemShield Shield;
    public SO_ItemShield ShieldTemp;
    public SO_ItemWeapon Weapon;
    public SO_ItemWeapon ShieldWeapon;
    public SO_ItemRing Ring;
    public SO_ItemAmulet Amulet;
    /// <summary>
    /// Pocket slots; Awake sizes the array from the saved bld_pockets value, and AddItem puts each
    /// new non-passive usable into the first null entry.
    /// </summary>
    public SO_ItemUsable[] usables;

    /// <summary>
    /// Holds the objects returned by ItemCopy, so lookups and removals here match on Name rather
    /// than on reference.
    /// </summary>
    public List<SO_Item> inventory = new List<SO_Item>();
    public List<SO_ItemEquip> equiped = new List<SO_ItemEquip>();
    public List<Creature> targetSources = new List<Creature>();

    /// <summary>
    /// Its integer value is the slot count that AddItem and AddRecipe compare against, with inv_mod
    /// added on top.
    /// </summary>
    public InventorySize invSize;
    public int usablesSize;
    /// <summary>
    /// Extra slots added to the invSize capacity.
    /// </summary>
    public int inv_mod = 0;

    public ItemsDataBase ItemsDB;


    [Header("Character")]
    public CharacterClasses charClass;
    public WeaponTypes weaponType;
    /// <summary>
    /// Set true in Awake; while true it adds 1.6 to both FOV properties.
    /// </summary>
    bool PC = false;
    private float criticalChance = 1f;
    public bool ImEffects = true;

    public float xp_cur;
    const float xp_max_normal = 150;
    /// <summary>
    /// Reset by UpdateXPmax to 150 plus 50 per level, e.g. 250 at level 2.
    /// </summary>
    public float xp_max = xp_max_normal;
    /// <summary>
    /// XP already granted but not yet moved into xp_cur by XPCoroutine.
    /// </summary>
    private float xp_pending;
    /// <summary>
    /// Kept so AddXP can stop the running drain before starting a new one, so only one drain runs
    /// at a time.
    /// </summary>
    private IEnumerator xpCoroutine;
    /// <summary>
    /// Set in Start to ST_max, after Awake has scaled ST_max and after Init.
    /// </summary>
    public float defaultMP;
    public string helpID;
    private CameraController CC;
    #endregion

    #region PROPERTIES
    public float CriticalChance
    {
        get
        {
            // Base chance of 1 plus the weapon's bonus; with no weapon the result is 1.
            return (criticalChance + (Weapon != null ? Weapon.CriticalChance : 0));
        }
    }

    public float AttackSpeed
    {
        get
        {
            // One plus a third of the weapon's SpeedAttack; exactly 1 with no weapon.
            return 1 + (Weapon != null ? Weapon.SpeedAttack / 3 : 0);
        }
    }

    /// <summary> Character damage </summary>
    public override float Damage
    {
        get
        {
            // damageMod is a fraction: attackDamage 10 with damageMod 0.2 gives 12.
            return attackDamage * (1f + damageMod);
        }
    }

    /// <summary> Weapon damage </summary>
    public float WeaponDamage
    {
        get
        {
            // Archers and berserkers also add their Shield's Armor here, so for those classes the
            // off-hand item raises weapon damage as well as armor.
            return (Weapon != null ? Weapon.Damage : 0) + ((charClass == CharacterClasses.ARCHER || charClass == CharacterClasses.BERSERKER) ? (Shield != null ? Shield.Armor : 0) : 0);
        }
    }

    /// <summary> Reduce of damage with block . Default value = 0.7f </summary>
    public float BlockDefence
    {
        get
        {
            // Without a shield the fixed 0.7 is used.
            return (Shield != null ? Shield.DamageDefence : 0.7f);
        }
    }

    /// <summary> Armor value </summary>
    public float ArmorDefence
    {
        get
        {
            // Level counts as armor: level 3, armorMod 0, Body armor 5, no shield and Head armor 2
            // give 10.
            return lvl +armorMod + (Body != null ? Body.Armor : 0) + (Shield != null ? Shield.Armor : 0) + (Head != null ? Head.Armor : 0);
        }
    }

    /// <summary> FOV (PC +1.6f) + EFFECTS </summary>
    public float FOV_normal
    {
        get
        {
            // Without a helmet the base is 4; a player character with a torch and zoomMod 0 gets 4
            // + 1.6 + 0.4 = 6.
            return (CC ? CC.zoomMod : 0) + (Head != null ? Head.FOW_main : 4f) + (PC ? 1.6f : 0f) + (torch ? 0.4f : 0f);
        }
    }

    /// <summary> FOV_mod (PC +1.6f) + EFFECTS </summary>
    public float FOV_mod
    {
        get
        {
            // Same sum as FOV_normal, but with a default of 5 and a torch bonus of 0.3.
            return (CC ? CC.zoomMod : 0) + (Head != null ? Head.FOW_mod : 5f) + (PC ? 1.6f : 0f) + (torch ? 0.3f : 0f);
        }
    }
    #endregion

    #region MONOBEHAVIOUR

    private void Awake()
    {
        PC = true;
        
        // The saved bld_boat level picks the inventory size; 0 and any value outside 1 to 4 fall
        // back to small.
        switch (FileBasedPrefs.GetInt("bld_boat", 0))
        {
            case 1:
                invSize = InventorySize.middle;
                break;
            case 2:
                invSize = InventorySize.large;
                break;
            case 3:
                invSize = InventorySize.veryLarge;
                break;
            case 4:
                invSize = InventorySize.giant;
                break;
            default:
                invSize = InventorySize.small;
                break;
        }
        usablesSize = FileBasedPrefs.GetInt("bld_pockets", 0);
        // A pocket level of 0 gives an empty array, and AddItem then places no usable into a slot.
        usables = new SO_ItemUsable[usablesSize];

        // Initial level
        lvl = FileBasedPrefs.GetInt("curPoints" + (int)charClass, 0);

        // Resets xp_cur to 0 and sets the threshold for the level just read, so it must follow the
        // lvl assignment.
        UpdateXPmax();

        // Max HP, ST and Damage

        HP_max = HP_max * (1f + 0.03f * FileBasedPrefs.GetInt("bld_hsptl", 0));
        // Each building level adds 3% to the stat, e.g. level 5 multiplies it by 1.15; HP_max
        // above and attackDamage below follow the same rule.
        ST_max = ST_max * (1f + 0.03f * FileBasedPrefs.GetInt("bld_crit", 0));


        // Scales the base attackDamage that the Damage property multiplies by damageMod.
        attackDamage = attackDamage * (1f + 0.03f * FileBasedPrefs.GetInt("bld_fght", 0));
    }

    private void Start()
    {
        // Init runs first so that defaultMP captures the ST_max in effect after it.
        Init();
        defaultMP = ST_max;

        // Saved items and gear are restored only when FullHP is true.
        if (FullHP)
        {
            LoadItems();
        }
        // Runs after LoadItems, so any slot left empty or holding an item without an equip sprite
        // shows its default sprite.
        EquipCheckDefaults();
        // CC stays null until here, so before this point the FOV properties leave out zoomMod.
        CC = FindObjectOfType<CameraController>();
    }

    private void Update()
    {
        UpdateTick();
    }
    #endregion

    /// <summary>
    /// Loading items
    /// </summary>
    private void LoadItems()
    {
        int count = 0;
        // ItemsDB is loaded here from the ItemsDB resource prefab, and UseItemCharacter reads it
        // afterwards.
        ItemsDB = (Resources.Load("ItemsDB") as GameObject).GetComponent<ItemsDataBase>();

        // Regular items
        foreach (SO_ItemUsable item in ItemsDB.usableItems)
        {
            // Adds one item fewer than the saved count: a stored 4 adds three items, while 0 or 1
            // adds none.
            count = FileBasedPrefs.GetInt(item.Name, 0);

            while (count > 1)
            {
                // Passes no sound and no popup so loading is silent; AddItem may stack these into
                // existing entries.
                AddItem(item, null, false);
                count--;
            }
        }

        // Passive
        foreach (SO_ItemUsable item in ItemsDB.passiveItems)
        {
            count = FileBasedPrefs.GetInt(item.Name, 0);

            // Grants a single item or effect for each passive item, whatever the stored count, and
            // then writes the count back as 1.
            if (count > 1)
            {
                if (!item.destroyOnUsePassive) // not destroy
                {
                    AddItem(item, null, false);
                }
                else // destroy
                {
                    // Items with destroyOnUsePassive grant only their effect and never take an
                    // inventory slot.
                    AddEffect(item.effect, false);
                }
                count--;
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }

        // Equipment
        #region HEAD
        foreach (SO_ItemHead item in ItemsDB.equipmentHead)
        {
            // An item is equipped when its stored value exceeds 100, and that value is lowered by
            // one first; if several items in one list qualify, each is equipped in turn and the
            // field keeps the last one.
            if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
            {
                Head = item;
                FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                EquipItem(item);
            }
        }
        #endregion

        #region BODY
        foreach (SO_ItemBody item in ItemsDB.equipmentBody)
        {
            if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
            {
                Body = item;
                FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                EquipItem(item);
            }
        }
        #endregion
        #region WEAPON AND SHIELD

        // Each class reads its own weapon and off-hand lists; berserkers read only a weapon list,
        // and a class not listed loads no weapon or shield.
        if (charClass == CharacterClasses.WARRIOR)
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_WARRIOR)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }

            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_WARRIOR)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }
        }
        else if (charClass == CharacterClasses.ARCHER)
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_ARCHER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }

            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_ARCHER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }
        }
        else if (charClass == CharacterClasses.WIZARD)
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_WIZARD)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }

            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_WIZARD)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }
        }
        else if (charClass == CharacterClasses.HUNTER)
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_HUNTER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }

            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_HUNTER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }
        }
        else if (charClass == CharacterClasses.BERSERKER)
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_BERSERKER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }
        }
        else if (charClass == CharacterClasses.NECROM)
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_NECROMANCER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }

            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_NECROMANCER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = item;
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(item);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Matches by Name, so any copy of the same item counts; returns false for a null item or an
    /// empty inventory.
    /// </summary>
    public bool InventoryContainsItem(SO_Item item)
    {
        if (inventory != null && inventory.Count > 0 && item != null)
        {
            foreach (var owned in inventory)
            {
                if (item.Name == owned.Name)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Acts only when this exact item object is in ItemsDB.items; it lowers the stored count (never
    /// below 1) and then removes the item from that list.
    /// </summary>
    public void UseItemCharacter(SO_ItemUsable item)
    {
        if (ItemsDB.items.Contains(item))
        {
            if (FileBasedPrefs.GetInt(item.Name, 0) > 1)
            {
                FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
            }
            ItemsDB.items.Remove(item);
        }
    }

    /// <summary> Update xp_max </summary>
    private void UpdateXPmax()
    {
        // Zeroing xp_cur means any XP above the old threshold is dropped when a level is gained.
        xp_cur = 0;
        xp_max = xp_max_normal + (50 * lvl);
    }

    /// <summary> To Character add value of hp </summary>
    public void AddHP(float value)
    {
        // Spawns the heal particles just behind the character and destroys them after one second,
        // then base.AddHP applies the value.
        Destroy(Instantiate(GetComponent<PlayerController>().healParticles, transform.position - transform.forward, Quaternion.identity), 1f);
        base.AddHP(value);
        if (SFX && WizHealSound)
        {
            SFX.PlaySFX(WizHealSound, (Vector2)SFX.transform.position);
        }
    }

    /// <summary> Add xp </summary>
    public void AddXP(int value)
    {
        // Zero or negative grants are ignored, so they cause no popup and no coroutine restart.
        if (value <= 0)
        {
            return;
        }
        DateTime now = DateTime.Now;

        // Within a fixed calendar window the grant rises by 30%, e.g. 10 becomes 13 after
        // truncation.
        if (now.Month == 10 || (now.Month == 11 && now.Day <= 1))
        {
            value = (int)(value * 1.3f);
        }
        // The daily streak kept at the base (dailyXP 1-5) applies while today's visit is counted.
        if (FileBasedPrefs.GetInt("dailyXP_today", 0) == 1)
        {
            // Uses integer math: 40 XP at streak 3 gives 40 * 150 / 100 = 60; a streak outside 2
            // to 5 leaves the value unchanged.
            value = value * XP_Bonus(FileBasedPrefs.GetInt("dailyXP", 0)) / 100;
        }

        Debug.Log("xpMod: " + xpMod);
        // xpMod is a percentage, e.g. 60 XP with xpMod 25 becomes 75.
        value = (int)(value*(1f + xpMod/100f));
        
        Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + value.ToString() + "XP", Color.yellow, 1.2f);
        // Adds to the pending total rather than to xp_cur, so grants that overlap add up.
        xp_pending += value;

        // Restarting recomputes the step from the whole pending total, so the bar catches up in
        // about 30 frames after every grant.
        if (xpCoroutine != null) StopCoroutine(xpCoroutine);
        xpCoroutine = XPCoroutine();
        StartCoroutine(xpCoroutine);
    }

    /// <summary>
    /// Maps the daily streak to a percent multiplier, from 100 for no or unknown streak up to 200
    /// at 5.
    /// </summary>
    private int XP_Bonus(int i)
    {
        switch (i)
        {
            case 2:
                return 120;
            case 3:
                return 150;
            case 4:
                return 170;
            case 5:
                return 200;
            default:
                return 100;
        }
    }

    /// <summary> Smooth gain of xp </summary>
    private IEnumerator XPCoroutine()
    {
        // The step is a thirtieth of the amount pending at start, e.g. 90 pending moves 3 per
        // frame.
        float step = xp_pending / 30;
        while (xp_pending > 0)
        {
            // The last step adds only what is left.
            if (step > xp_pending)
            {
                step = xp_pending;
            }
            xp_cur += step;
            xp_pending -= step;

            if (xp_pending < 0)
            {
                xp_pending = 0;
            }
            // The test is strictly greater, so reaching xp_max exactly does not level up until
            // more XP arrives.
            if (xp_cur > xp_max)
            {
                if (LevelUpSFX)
                {
                    SFX.PlaySFX(LevelUpSFX, (Vector2)SFX.transform.position);
                }

                lvl++;                

                Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("LEVEL_UP"), Color.yellow, UnityEngine.Random.Range(2f, 3f));

                UpdateXPmax();
                
                // Adds one to the saved LvlUp counter for each level gained.
                FileBasedPrefs.SetInt("LvlUp", FileBasedPrefs.GetInt("LvlUp", 0) + 1);
            }
            
            // Yields once per frame so the bar fills visibly.
            yield return null;
        }
    }

    #region INVENTORY
    public void AddItem(SO_Item item, AudioClip SFX_OnGet = null, bool showPoput = true)
    {
        // Computed before the capacity check, so a full inventory still accepts a usable that fits
        // an existing stack.
        bool canStack = false;

        if (item is SO_ItemUsable && inventory.Count > 0)
        {
            foreach (var i in inventory)
            {
                // A stack holds at most 3 plus the bld_stacks level; passive items never stack.
                if (i is SO_ItemUsable && i.Name == item.Name && !((SO_ItemUsable)item).passive && ((SO_ItemUsable)i).count < (3 + FileBasedPrefs.GetInt("bld_stacks", 0)))
                {
                    canStack = true;
                    break;
                }
            }
        }

        if (item != null)
        {
            // Capacity is the invSize value plus inv_mod; a null item is ignored entirely.
            if (inventory.Count < ((int)(invSize) + inv_mod) || canStack)
            {
                if (!PIM)
                {
                    // Fetched lazily because UpdateSlots is called on it below.
                    PIM = GameManager.Instance.GetComponent<PlayerInputManager>();
                }

                // From here on the method works on what ItemCopy returns, and that object, not the
                // argument, is what gets stored.
                item = ItemCopy(item);

                #region FLOATING POPUP
                if (SFX && SFX_OnGet)
                {
                    SFX.PlaySFX(SFX_OnGet, (Vector2)transform.position);
                }
                
                if (item is SO_ItemEquip)
                {
                    if (showPoput)
                    {
                        // Message
                        string mess = string.Empty;

                        // Color
                        Color col = item.itemColor;
                        // Common items keep itemColor; higher qualities use the shared rarity
                        // colors.
                        if (((SO_ItemEquip)item).Quality != Qualities.COMMON1)
                        {
                            switch (((SO_ItemEquip)item).Quality)
                            {
                                case Qualities.UNCOMMON2:
                                    col = SO_ItemEquip.rare1_color;
                                    break;
                                case Qualities.RARE3:
                                    col = SO_ItemEquip.rare2_color;
                                    break;
                                case Qualities.EPIC4:
                                    col = SO_ItemEquip.rare3_color;
                                    break;
                                case Qualities.LEGENDARY5:
                                    col = SO_ItemEquip.rare4_color;
                                    break;
                            }
                        }

                        // Text                        
                        mess += (!string.IsNullOrEmpty(item.TitleEN) ? FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU : LanguageManager.Instance.GetTextValue("item_" + item.Name));
                        // Language 0 picks TitleEN, any other picks TitleRU, and an empty TitleEN
                        // falls back to the localized "item_" key; only the first effect's title
                        // is appended, tested in the order weapon, body, head, shield.
                        if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects != null && ((SO_ItemWeapon)item).effects.Count > 0)
                        {
                            mess += " " + ((FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemWeapon)item).effects[0].TitleMod_EN : ((SO_ItemWeapon)item).effects[0].TitleMod_RU));
                        }
                        else if (item is SO_ItemBody && ((SO_ItemBody)item).effects != null && ((SO_ItemBody)item).effects.Count > 0)
                        {
                            mess += " " + ((FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemBody)item).effects[0].TitleMod_EN : ((SO_ItemBody)item).effects[0].TitleMod_RU));
                        }
                        else if (item is SO_ItemHead && ((SO_ItemHead)item).effects != null && ((SO_ItemHead)item).effects.Count > 0)
                        {
                            mess += " " + ((FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemHead)item).effects[0].TitleMod_EN : ((SO_ItemHead)item).effects[0].TitleMod_RU));
                        }
                        else if (item is SO_ItemShield && ((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
                        {
                            mess += " " + ((FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemShield)item).effects[0].TitleMod_EN : ((SO_ItemShield)item).effects[0].TitleMod_RU));
                        }

                        // Create
                        Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), mess, col, 1f);
                    }
                    // Marks a new item both in GameManager and in saved prefs, even when showPoput
                    // is false.
                    GameManager.Instance.showInvNew = true;
                    FileBasedPrefs.SetInt("NewItem", 1);
                }
                else
                { 
                    if (showPoput)
                    {
                        // Create
                        if (!string.IsNullOrEmpty(item.TitleEN))
                        {
                            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU, Color.white , 1.5f);
                        }
                        else
                        {
                            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("trash_" + item.Name), Color.white, 1.5f);
                        }
                    }

                    // Passive items action
                    if (item is SO_ItemUsable && ((SO_ItemUsable)item).passive)
                    {
                        // Passive usables apply their effect on pickup; those with
                        // destroyOnUsePassive stop here and are never stored.
                        AddEffect(((SO_ItemUsable)item).effect, showPoput);
                        if (((SO_ItemUsable)item).destroyOnUsePassive)
                        {
                            return;
                        }
                    }
                }
                #endregion
                if (item is SO_ItemUsable && inventory.Count > 0)
                {
                    foreach (var i in inventory)
                    {
                        // Repeats the stack test; a match increments that existing entry's count,
                        // refreshes the slots and returns without adding a new entry.
                        if (i is SO_ItemUsable && i.Name == item.Name && !((SO_ItemUsable)item).passive && ((SO_ItemUsable)i).count < (3 + FileBasedPrefs.GetInt("bld_stacks", 0)))
                        {
                            ((SO_ItemUsable)i).count++;
                            PIM.UpdateSlots();
                            return;
                        }
                    }
                }

                if (item)
                {
                    // Reached only for new entries, including equipment and passive items that are
                    // kept.
                    inventory.Add(item);
                }

                // Only a non-passive usable takes a pocket; if every pocket is full it stays in
                // the inventory alone.
                for (int i = 0; i < usables.Length; i++)
                {
                    if (usables[i] == null && item is SO_ItemUsable && !((SO_ItemUsable)item).passive)
                    {
                        usables[i] = (SO_ItemUsable)item;
                        PIM.UpdateSlots();
                        break;
                    }
                }
            }
        }
    }

    public SO_Item ItemCopy(SO_Item item)
    {
        // Types are tested in this order, and any other type is returned unchanged.
        if (item is SO_ItemUsable)
        {
            item = SO_ItemUsable.Copy((SO_ItemUsable)item, null);
        }
        else if (item is SO_ItemBody)
        {
            item = SO_ItemBody.Copy((SO_ItemBody)item, null);
        }
        else if (item is SO_ItemHead)
        {
            item = SO_ItemHead.Copy((SO_ItemHead)item, null);
        }
        else if (item is SO_ItemWeapon)
        {
            item = SO_ItemWeapon.Copy((SO_ItemWeapon)item, null);
        }
        else if (item is SO_ItemShield)
        {
            item = SO_ItemShield.Copy((SO_ItemShield)item, null);
        }
        else if (item is SO_ItemTrash)
        {
            item = SO_ItemTrash.Copy((SO_ItemTrash)item, null);
        }
        return item;
    }

    public void AddRecipe(SO_Item item, AudioClip SFX_OnGet = null)
    {
        // Needs a free slot just as AddItem does, but never stores the item: it only plays the
        // sound, shows the popup and applies a passive effect.
        if (inventory.Count < ((int)(invSize) + inv_mod))
        {
            if (SFX && SFX_OnGet)
            {
                SFX.PlaySFX(SFX_OnGet, (Vector2)transform.position);
            }

            // Equipment gets the sound only, with no popup or effect.
            if (!(item is SO_ItemEquip))
            {
                #region POPUP
                if (!string.IsNullOrEmpty(item.TitleEN))
                {
                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("itemGetRecipe") + ": " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU), new Color(0.6f, 0.1f, 0.8f), 2f);
                }
                else
                {
                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("itemGetRecipe") + ": " + LanguageManager.Instance.GetTextValue("trash_" + item.Name), new Color(0.6f, 0.1f, 0.8f), 2f);
                }
                #endregion
                if (item is SO_ItemUsable && ((SO_ItemUsable)item).passive)
                {
                    AddEffect(((SO_ItemUsable)item).effect, true);
                }
            }
        }
    }

    #endregion

    #region EQUIP ITEMS
    /// <summary>
    /// Removes each armor effect's buff, and also the pets' buff when useEffectToPets is set,
    /// unless ArmorEffect_Contains still reports that effect; weapons have no branch here, so
    /// unequipping one removes no buff.
    /// </summary>
    public void UnequipItem(SO_ItemEquip item)
    {
        // Effects
        if (item is SO_ItemBody)
        {
            foreach (ItemEffectArmor effect in ((SO_ItemBody)item).effects)
            {
                if (effect.effectBuff != null)
                {
                    if (!ArmorEffect_Contains(effect.effect))
                    {
                        RemoveEffect(effect.effectBuff);
                        if (effect.useEffectToPets)
                        {
                            ctrl.RemoveEffect_Pets(effect.effectBuff);
                        }
                    }
                }
            }
        }
        if (item is SO_ItemHead)
        {
            foreach (ItemEffectArmor effect in ((SO_ItemHead)item).effects)
            {
                if (effect.effectBuff != null)
                {
                    if (!ArmorEffect_Contains(effect.effect))
                    {
                        RemoveEffect(effect.effectBuff);
                        if (effect.useEffectToPets)
                        {
                            ctrl.RemoveEffect_Pets(effect.effectBuff);
                        }
                    }
                }
            }
        }
        if (item is SO_ItemShield)
        {
            if (((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
            {
                foreach (ItemEffectArmor effect in ((SO_ItemShield)item).effects)
                {
                    Debug.Log("Effect removed: " + effect.TitleMod_EN);
                    if (effect.effectBuff != null)
                    {
                        if (!ArmorEffect_Contains(effect.effect))
                        {
                            RemoveEffect(effect.effectBuff);
                            if (effect.useEffectToPets)
                            {
                                ctrl.RemoveEffect_Pets(effect.effectBuff);
                            }
                        }
                    }
                }
            }
        }
    }

    public void EquipItem(SO_ItemEquip item)
    {
        if (item != null)
        {
            if (item.EquipSprite != null)
            {
                // Melee weapons, bows and staffs draw on LeftHandSprite, off-hand items on
                // RightHandSprite; rings and amulets change no sprite.
                switch (item.EquipSlot)
                {
                    case EquipmentSlots.Head:
                        HeadSprite.sprite = item.EquipSprite;
                        break;
                    case EquipmentSlots.Body:
                        BodySprite.sprite = item.EquipSprite;
                        break;
                    case EquipmentSlots.Weapon:
                    case EquipmentSlots.Bow:
                    case EquipmentSlots.Staff:
                        LeftHandSprite.sprite = item.EquipSprite;
                        break;
                    case EquipmentSlots.Shield:
                    case EquipmentSlots.Arrows:
                    case EquipmentSlots.Book:
                        RightHandSprite.sprite = item.EquipSprite;
                        break;
                    case EquipmentSlots.Ring1:
                        break;
                    case EquipmentSlots.Amulet:
                        break;
                }
            }

            // Each buff is added to the character and, when useEffectToPets is set, to pets
            // through ctrl; UnequipItem reverses this.
            if (item is SO_ItemBody)
            {
                foreach (ItemEffectArmor effect in ((SO_ItemBody)item).effects)
                {
                    if (effect.effectBuff != null)
                    {
                        AddEffect(effect.effectBuff, true);
                        if (effect.useEffectToPets)
                        {
                            ctrl.AddEffect_Pets(effect.effectBuff);
                        }
                    }
                }
            }
            if (item is SO_ItemHead)
            {
                foreach (ItemEffectArmor effect in ((SO_ItemHead)item).effects)
                {
                    if (effect.effectBuff != null)
                    {
                        AddEffect(effect.effectBuff, true);
                        if (effect.useEffectToPets)
                        {
                            ctrl.AddEffect_Pets(effect.effectBuff);
                        }
                    }
                }
            }
            if (item is SO_ItemShield)
            {
                if (((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
                {
                    foreach (ItemEffectArmor effect in ((SO_ItemShield)item).effects)
                    {
                        Debug.Log("Effect added: " + effect.TitleMod_EN);
                        if (effect.effectBuff != null)
                        {
                            AddEffect(effect.effectBuff, true);
                            if (effect.useEffectToPets)
                            {
                                ctrl.AddEffect_Pets(effect.effectBuff);
                            }
                        }
                    }
                }
                else if (((SO_ItemShield)item).effectsWeapon != null && ((SO_ItemShield)item).effectsWeapon.Count > 0)
                {
                }
            }
        }
    }

    /// <summary>
    /// Restores the default sprite for every slot that is empty or whose item has no EquipSprite;
    /// HandsSprite is always reset.
    /// </summary>
    public void EquipCheckDefaults()
    {
        if (Head == null || Head.EquipSprite == null)
        {
            HeadSprite.sprite = HeadDefault;
        }

        if (Body == null || Body.EquipSprite == null)
        {
            BodySprite.sprite = BodyDefault;
        }

        HandsSprite.sprite = HandsDefault;

        if (Weapon == null || Weapon.EquipSprite == null)
        {
            LeftHandSprite.sprite = LeftHandDefault;
        }

        if (Shield == null || Shield.EquipSprite == null)
        {
            RightHandSprite.sprite = RightHandDefault;
        }
    }

    /// <summary>
    /// Removes only the first entry with a matching Name, and takes the whole entry with it, stack
    /// count included.
    /// </summary>
    public void RemoveItem(SO_Item item)
    {
        if (inventory != null && inventory.Count > 0 && item != null)
        {
            for (int i = 0; i < inventory.Count; i++)
            {
                if (item.Name == inventory[i].Name)
                {
                    inventory.RemoveAt(i);
                    break;
                }
            }
        }
    }
    #endregion

    private void FixedUpdate()
    {
        if (contrStretch == null)
        {
            // Looked up once, then reused; it starts disabled.
            contrStretch = FindObjectOfType<UnityStandardAssets.ImageEffects.ContrastStretch>();
            contrStretch.enabled = false;
        }

        // With the setting on, the effect is shown exactly while debuffDamage is positive; with it
        // off the effect stays disabled. The enabled checks avoid writing the same value every
        // tick.
        if (SettingsManager.Instance.vid_efPoisn.isOn)
        {
            if (debuffDamage <= 0 && contrStretch.enabled)
            {
                contrStretch.enabled = false;
            }
            else if (debuffDamage > 0 && !contrStretch.enabled)
            {
                contrStretch.enabled = true;
            }
        }
        else
        {
            contrStretch.enabled = false;
        }
    }

    /// <summary>
    /// Releases control only when the given mob is the one being controlled, and then removes the
    /// Control buff.
    /// </summary>
    public void CheckControlled(AIController mob)
    {
        if (ctrl.controlledMob != null)
        {
            if (ctrl.controlledMob == mob)
            { 
                ctrl.controlledMob = null;
                RemoveEffect(BuffTypes.Control);
            }
        }
    }

    /// <summary> What happens when the character dies </summary>
    public override void Death()
    {
        // Clears Immortal and turns off both class specials. StopAllCoroutines also halts any XP
        // drain still running before the dungeon reloads.
        Immortal = false;
        ctrl.ArchSpecial(false);
        ctrl.WizSpecial(false);
        StopAllCoroutines();
        FindObjectOfType<GameManager>().ReloadDungeon();
    }

}
