/*
 * Runs one dropped pickup in the world. Init runs after spawning: it picks the pickup's look,
 * either a plain icon or a recipe, rolls equipment quality, and nudges or pushes the drop away
 * from where it spawned. Stop runs once the drop settles: it either auto-collects gold or freezes
 * the drop and may start an idle animation counted in GM.activeLoot. A child ItemDrop_Trigger
 * forwards player contact to OnTriggerEnter2D_Function, which applies the pickup according to
 * effect and deactivates the object once it is collected. Whether a recipe is known, and when the
 * last recipe appeared, are stored in FileBasedPrefs under the item's Name and under
 * lastRecipeTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SmartLocalization;
using System;
using System.Collections.Generic;

public class ItemDrop : MonoBehaviour
{
    /// <summary>
    /// Chooses the branch taken in Init and on pickup; NONE and EXPLOSION have no case in the
    /// pickup switch, so touching them does nothing here.
    /// </summary>
    public enum DropEffect
    {
        NONE,
        ADD_HP,
        ADD_ST,
        ADD_GOLD,
        ITEM_EQUIP,//предметы на продажу
        ITEM_USABLE,//предметы для использования из инвентаря
        ITEM_TRASH,//предметы комнттного использования
        EXPLOSION,//разрушчющийся обьект для событий
        EVENT,//предмет для взаимодействия\добавления в инвентарь для событий
        ADD_CRYSTALL//бриллианты
    }

    public DropEffect effect;
    public int PricePerUnit = 1;
    /// <summary>
    /// Amount of gold, HP or ST granted on pickup, and the number shown in the popup.
    /// </summary>
    public int Value;
    /// <summary>
    /// Init can turn this off for expensive items on low levels; it never turns it back on.
    /// </summary>
    public bool CanBeRecipe = true;
    public SO_Item item;
    public GameObject RecipeBackground;
    /// <summary>
    /// Set by Init when this drop became a recipe; pickup then records the item as learned instead
    /// of putting it into the inventory.
    /// </summary>
    bool recipe;
    /// <summary>
    /// Player drops never become recipes, never get a quality roll and never send FIND_ITEM quest
    /// conditions.
    /// </summary>
    public bool isPlayerDrop;
    public AudioClip SFX_OnDrop, SFX_OnGet;
    Rigidbody2D rigid;
    SFXController SFX;
    GameManager GM;
    PopupTextManager Popup;
    /// <summary>
    /// Pickup gate; NotActive clears it briefly on every enable, and Stop sets it again.
    /// </summary>
    bool canGet = true;

    Animation anim;
    /// <summary>
    /// True while this drop is counted in GM.activeLoot, so it can be decremented only once.
    /// </summary>
    bool isActiveLoot;

    /// <summary>
    /// Layers checked by raycast before the drop is moved or pushed, so it does not go through
    /// them.
    /// </summary>
    public LayerMask obstacels;
    /// <summary>
    /// When true, Stop leaves gold on the ground even if the player's GetGoldNow is set.
    /// </summary>
    public bool CoinsIgnoreDeepStone;

    void Awake()
    {
       DefInit();
    }

    void OnEnable()
    {
        // Runs on every enable, including reactivation after the SetActive(false) done at pickup,
        // so each appearance starts with a 0.05 s pickup delay.
        StartCoroutine(NotActive());
    }

    /// <summary>
    /// The lookups run only while GM is null. The ITEM_EQUIP item is replaced by the result of
    /// ItemCopy on every call, so quality rolls in Init act on whatever ItemCopy returns.
    /// </summary>
    public void DefInit()
    {
        if (!GM) {
            rigid = GetComponent<Rigidbody2D>();
            GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
            Popup = GM.GetComponent<PopupTextManager>();
            anim = GetComponent<Animation>();
        }
        if (effect == DropEffect.ITEM_EQUIP && item != null)
        {
            item = ItemCopy(item);
        }
        // SFX is fetched only when a clip is set, so for silent drops SFX stays null and Init
        // calls DefInit again each time.
        if (!SFX) {
            if (SFX_OnDrop || SFX_OnGet) {
                SFX = GM.SFX;
            }
        }
    }

    /// <summary>
    /// str is the push strength; with 0 the drop is moved directly by a small random offset instead
    /// of being pushed.
    /// </summary>
    public void Init(float str)
    {
        if (!GM || !SFX) {
            DefInit();
        }

        if (SFX)
        {
            SFX.PlaySFX(SFX_OnDrop, transform.position);
        }
        if (item)
        {
            // The price caps build on each other. Dungeon level 2 with PriceNormal 700 already
            // fails the first clause. Level 4 with PriceNormal 900 passes, because the second
            // clause needs a price above 1000.
            if (!GM.BossArena
                && ((GM.curDungLvl < 3 && item.PriceNormal > 600)
                || (GM.curDungLvl < 5 && item.PriceNormal > 1000)
                || (GM.curDungLvl < 10 && item.PriceNormal > 1400)))
            {
                CanBeRecipe = false;
            }
            // In a boss arena the stricter boss-level caps apply on about 95% of drops; the other
            // 5% skip the check.
            if (UnityEngine.Random.value < 0.95f && GM.BossArena)
            {
                if ((GM.curBossLvl < 3 && item.PriceNormal > 1000)
                || (GM.curBossLvl < 5 && item.PriceNormal > 1400)
                || (GM.curBossLvl < 10 && item.PriceNormal > 2000))
                {
                    CanBeRecipe = false;
                }
            }
        }

        if (effect == DropEffect.ITEM_EQUIP)
        {
            // The roll is shifted by price. Items under 450 get a recipe chance of about 11%,
            // items over 800 about 6.5%, and the rest 8.5%. For example, price 300 with a roll of
            // 0.1 gives 0.075, which is below 0.085.
            float ch = UnityEngine.Random.value;

            if (item.PriceNormal < 450) {
                ch -= 0.025f;
            } else if(item.PriceNormal > 800) {
                ch += 0.02f;
            }

            // A recipe also needs the item to be still unlearned (pref 0) and at least 250 s of
            // Time.time since the last stored recipe time.
            if (ch < 0.085f && !isPlayerDrop && CanBeRecipe && FileBasedPrefs.GetInt(item.Name) == 0 && Time.time - FileBasedPrefs.GetFloat("lastRecipeTime", 0) > 250)
            {
                Instantiate(RecipeBackground, GetComponentInChildren<SpriteRenderer>().transform);
                // Depends on a fixed hierarchy: the first child's own sprite is hidden, and the
                // icon goes three levels deeper; a prefab with fewer levels throws here.
                Transform icon = transform.GetChild(0);
                icon.localPosition = Vector2.zero;
                icon.GetComponent<SpriteRenderer>().sprite = null;
                icon.GetComponent<SpriteRenderer>().color = Color.clear;
                icon.GetChild(0).localPosition = Vector2.zero;
                icon.GetChild(0).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = item.Icon;
                recipe = true;

                // Stores the time so the next recipe must wait for the gap.
                FileBasedPrefs.SetFloat("lastRecipeTime", Time.time);
            }
            else
            {
                if (!isPlayerDrop) {
                    // The cast requires every ITEM_EQUIP item to be an SO_ItemEquip; each concrete
                    // type calls its own RandomQuality overload.
                    if (((SO_ItemEquip)item).canBeRare)
                    {
                        if (item is SO_ItemWeapon) {
                            SO_ItemEquip.RandomQuality(((SO_ItemWeapon)item));
                        } else if (item is SO_ItemHead) {
                            SO_ItemEquip.RandomQuality(((SO_ItemHead)item));
                        } else if (item is SO_ItemBody) {
                            SO_ItemEquip.RandomQuality(((SO_ItemBody)item));
                        } else if (item is SO_ItemShield) {
                            SO_ItemEquip.RandomQuality(((SO_ItemShield)item));
                        }
                    }
                }

                GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
            }
        }
        else if (effect == DropEffect.ITEM_TRASH)
        {
            GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
        }
        else if (effect == DropEffect.ITEM_USABLE)
        {
            float ch = UnityEngine.Random.value;
            // Usable items use a flat 8% chance and a 120 s gap, and need both the drop's and the
            // item's CanBeRecipe.
            if (ch < 0.08f && !isPlayerDrop && CanBeRecipe && item.CanBeRecipe && FileBasedPrefs.GetInt(item.Name) == 0 && Time.time - FileBasedPrefs.GetFloat("lastRecipeTime", 0) > 120)
            {
                Instantiate(RecipeBackground, GetComponentInChildren<SpriteRenderer>().transform);
                Transform icon = transform.GetChild(0);
                icon.localPosition = Vector2.zero;
                icon.GetComponent<SpriteRenderer>().sprite = null;
                icon.GetComponent<SpriteRenderer>().color = Color.clear;
                icon.GetChild(0).localPosition = Vector2.zero;
                icon.GetChild(0).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = item.Icon;
                recipe = true;

                FileBasedPrefs.SetFloat("lastRecipeTime", Time.time);
            }
            else
            {
                GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
            }
        }

        // Random offset of up to 0.5 units on each axis.
        Vector3 mainForce = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f));

        // Moves directly only when str is 0 and nothing lies within 1 unit along the offset.
        // Otherwise it calls RigidUp; with str 0 that force is multiplied to zero, so a blocked
        // drop stays put.
        if (str == 0 && !Physics2D.Raycast(transform.position, mainForce, 1f, obstacels.value)) {
            transform.position += mainForce;
        } else {
            RigidUp(str);
        }
    }

    /// <summary>
    /// Rolls a direction of up to 0.8 on each axis, scales it by str and applies it once. No force
    /// is applied if an obstacle is within 1 unit in that direction.
    /// </summary>
    public void RigidUp(float str)
    {
        Vector2 force = new Vector2(UnityEngine.Random.Range(-0.8f, 0.8f), UnityEngine.Random.Range(-0.8f, 0.8f));

        if (!Physics2D.Raycast(transform.position, force, 1f, obstacels.value)) { 

            force *= str;

            rigid.AddForce(force, ForceMode2D.Force);
        }
    }

    public void Stop()
    {
        // Constraints are cleared first, so the freeze check below always passes and each call
        // freezes the drop again and rerolls its mass.
        rigid.constraints = RigidbodyConstraints2D.None;
        // Gold is collected the moment it lands if the player has GetGoldNow, unless
        // CoinsIgnoreDeepStone is set.
        if (effect == DropEffect.ADD_GOLD && !CoinsIgnoreDeepStone && GM.playerChar.GetGoldNow)
        {
            GM.AddMoney(Value);
            if (SFX)
            {
                SFX.PlaySFX(SFX_OnGet, transform.position);
            }
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + Value, Color.white, 1f);

            if (isActiveLoot)
            {
                GM.activeLoot--;
                isActiveLoot = false;
            }

            gameObject.SetActive(false);
        }else if (rigid && rigid.constraints != (RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation))
        {
            rigid.constraints = (RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation);

            // The int overload excludes the maximum, so the mass is 30 to 99.
            rigid.mass = UnityEngine.Random.Range(30, 100);
            // Ends any pickup delay still running once the drop has settled.
            canGet = true;

            // No more than about 26 drops run the idle animation at once, and 30% never do;
            // activeLoot counts only the animated ones, each once, so it is decremented only when
            // isActiveLoot is set.
            if (GM.activeLoot > 25 || UnityEngine.Random.value < 0.3f)
            {
                anim.Stop();
            }
            else
            {
                if (!isActiveLoot)
                {
                    GM.activeLoot++;
                }
                isActiveLoot = true;
                anim.clip = anim.GetClip("drop_idle");
                anim.wrapMode = WrapMode.Loop;
                anim.Play();
            }
        }
    }

    /// <summary>
    /// Blocks pickup for 0.05 s after the drop is enabled.
    /// </summary>
    public IEnumerator NotActive()
    {
        canGet = false;

        yield return new WaitForSeconds(0.05f);

        canGet = true;
    }

    /// <summary>
    /// With auto-pickup on, a player leaving the trigger hands this drop to GM.UO_DisableObject.
    /// </summary>
    public void OnTriggerExit2D_Function(Collider2D coll)
    {
        if (coll.tag == "Player" && canGet && SettingsManager.Instance.main_autoGetDrop)
        {
            GM.UO_DisableObject(this);
        }
    }

    /// <summary>
    /// Every case below sets get when the drop is consumed; only then is it deactivated at the end.
    /// </summary>
    public void OnTriggerEnter2D_Function(Collider2D coll)
    {
        if (coll.tag == "Player" && canGet)
        {
            Character player = coll.GetComponent<Character>();
            bool get = false;

            switch (effect)
            {
                case DropEffect.ADD_GOLD:
                    get = true;
                    GM.AddMoney(Value);
                    if (SFX)
                    {
                        SFX.PlaySFX(SFX_OnGet, transform.position);
                    }
                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + Value, Color.white, 1f);
                    break;
                case DropEffect.ADD_CRYSTALL:
                    get = true;
                    // Always grants one gem whatever Value is, and also bumps the session count
                    // and the persistent crystallsCounter.
                    GM.AddCrystall(1);
                    if (SFX)
                    {
                        SFX.PlaySFX(SFX_OnGet, transform.position);
                    }
                    GM.curGems++;

                    FileBasedPrefs.SetInt("crystallsCounter", FileBasedPrefs.GetInt("crystallsCounter") + 1);

                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("crystal"), new Color(0.1f, 1f, 0.2f), 1.5f);
                    break;
                case DropEffect.ADD_HP:
                    get = true;
                    if (SFX)
                    {
                        SFX.PlaySFX(SFX_OnGet, transform.position);
                    }
                    player.HP_cur += Value;
                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), ("+" + Value) + "HP", Color.green, 1f);
                    break;
                case DropEffect.ADD_ST:
                    get = true;
                    if (SFX)
                    {
                        SFX.PlaySFX(SFX_OnGet, transform.position);
                    }
                    player.ST_cur += Value;
                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), ("+" + Value) + "MP", Color.cyan, 1f);
                    break;
                case DropEffect.ITEM_EQUIP:
                case DropEffect.ITEM_USABLE:
                case DropEffect.ITEM_TRASH:
                    // Only Init sets recipe, and only for ITEM_EQUIP and ITEM_USABLE, so
                    // ITEM_TRASH never takes this path.
                    if (recipe)
                    {
                        if (effect == DropEffect.ITEM_EQUIP) {
                            if(FileBasedPrefs.GetInt(item.Name) == 0)
                            {
                                // The title follows the lang pref (0 gives TitleEN). Without an
                                // English title it falls back to the localized key item_ plus
                                // Name.
                                if(!string.IsNullOrEmpty(item.TitleEN)) {
                                    GM.ShowMessage(LanguageManager.Instance.GetTextValue("ui_itemFounded") + ":\n" + (FileBasedPrefs.GetInt("lang") == 0 ? item.TitleEN : item.TitleRU), null);
                                } else {
                                    GM.ShowMessage(LanguageManager.Instance.GetTextValue("ui_itemFounded") + ":\n" + LanguageManager.Instance.GetTextValue("item_" + item.Name), null);
                                }

                                if (item is SO_ItemHead) {
                                    FileBasedPrefs.SetInt("NewHead", 1);
                                }else if (item is SO_ItemBody) {
                                    FileBasedPrefs.SetInt("NewBody", 1);
                                } else if (item is SO_ItemWeapon) {
                                    FileBasedPrefs.SetInt("NewWeapon" + ((int)((SO_ItemWeapon)item).characterClass), 1);
                                } else {
                                    FileBasedPrefs.SetInt("NewShield" + ((int)((SO_ItemShield)item).characterClass), 1);
                                }
                            }

                            // Marked learned and passed to AddRecipe even when the item was
                            // already learned.
                            FileBasedPrefs.SetInt(item.Name, 1);
                            player.AddRecipe(item, SFX_OnGet);
                        }
                        else if(effect == DropEffect.ITEM_USABLE)
                        {
                            if (FileBasedPrefs.GetInt(item.Name) == 0)
                            {
                                if (!string.IsNullOrEmpty(item.TitleEN)) {
                                    GM.ShowMessage(LanguageManager.Instance.GetTextValue("ui_itemFounded") + ":\n" + (FileBasedPrefs.GetInt("lang") == 0 ? item.TitleEN : item.TitleRU), null);
                                }else {
                                    // Usable recipes use the key trash_ plus Name and call no
                                    // AddRecipe.
                                    GM.ShowMessage(LanguageManager.Instance.GetTextValue("ui_itemFounded") + ":\n" + LanguageManager.Instance.GetTextValue("trash_" + item.Name), null);
                                }

                                FileBasedPrefs.SetInt("NewUsable", 1);
                            }

                            FileBasedPrefs.SetInt(item.Name, 1);
                        }

                        get = true;
                    }
                    else if (player.inventory.Count < (int)player.invSize + player.inv_mod)
                    {
                        if (item != null)
                        {
                            bool stacked = false;
                            if (SettingsManager.Instance.main_autoGetDrop.isOn)
                            {
                                get = true;

                                if (!isPlayerDrop)
                                {
                                    GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name, 0);
                                }

                                // A usable item first tries to join an existing stack. If that
                                // fails, InventoryAddUsable resets get to false, and AddItem below
                                // sets it to true again.
                                if (effect == DropEffect.ITEM_USABLE && player.InventoryContainsItem(item))
                                {
                                    InventoryAddUsable(player, ref get, ref stacked);
                                }
                                if (!stacked)
                                {
                                    player.AddItem(item, SFX_OnGet);
                                    get = true;
                                }
                            }else{
                                // With auto-pickup off, only a successful stack collects the drop;
                                // otherwise GM.UO_GetItem decides and get stays false.
                                if (effect == DropEffect.ITEM_USABLE && player.InventoryContainsItem(item))
                                {
                                    InventoryAddUsable(player, ref get, ref stacked);
                                }
                                if (!stacked)
                                {
                                    GM.UO_GetItem(this);
                                }
                            }

                        }
                    }
                    else if (effect == DropEffect.ITEM_USABLE && player.InventoryContainsItem(item))
                    {
                        bool stacked = false;
                        // Inventory is full, but a usable item may still fit onto an existing
                        // stack.
                        if ((item is SO_ItemUsable) && player.inventory.Count > 0) {
                            InventoryAddUsable(player, ref get, ref stacked);
                        }

                        if (!stacked)
                        {
                            // Net result is rotation frozen and position free, so the player can
                            // push the uncollected drop.
                            rigid.constraints = RigidbodyConstraints2D.None;
                            rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
                            if (!SettingsManager.Instance.main_autoGetDrop.isOn)
                            {
                                GM.UO_GetItem(this);
                            }

                            // Returns early so the drop stays active.
                            return;
                        }
                    }
                    else
                    {
                        if (!SettingsManager.Instance.main_autoGetDrop.isOn)
                        {
                            GM.UO_GetItem(this);
                        }
                        rigid.constraints = RigidbodyConstraints2D.None;
                        rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
                        return;
                    }
                    break;
                case DropEffect.EVENT:
                    // The sound plays even when a full inventory leaves the event item on the
                    // ground.
                    if (SFX)
                    {
                        SFX.PlaySFX(SFX_OnGet, transform.position);
                    }
                    if (item != null && player.inventory.Count < (int)player.invSize + player.inv_mod)
                    {
                        get = true;
                        if (!isPlayerDrop)
                        {
                            GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name, 0);
                        }

                        FileBasedPrefs.SetInt(item.Name, 1);

                        player.AddItem(item);
                    }
                    break;
            }

            if (get)
            {
                if (isActiveLoot)
                {
                    GM.activeLoot--;
                    isActiveLoot = false;
                }

                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Looks for the first held usable item with the same Name and count below 3 + bld_stacks. With
    /// bld_stacks 2, a stack of 4 accepts and one of 5 does not. An active item goes to AddItem; a
    /// passive one is turned into money equal to its Price. If nothing matches, both flags are set
    /// to false, overwriting the caller's values.
    /// </summary>
    void InventoryAddUsable(Character character, ref bool wasUsed, ref bool success)
    {
        foreach (var item in character.inventory)
        {
            if ((item is SO_ItemUsable) && item.Name == this.item.Name && ((SO_ItemUsable)item).count < 3 + FileBasedPrefs.GetInt("bld_stacks"))
            {
                wasUsed = true;
                success = true;

                if (!((SO_ItemUsable)this.item).passive) {
                    if (!isPlayerDrop) {
                        GM.QM.SendCondition(QuestTypes.FIND_ITEM, this.item.Name, 0);
                    }
                    character.AddItem(this.item, SFX_OnGet);
                } else {
                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + this.item.Price, Color.white, 1f);
                    GameManager.Instance.AddMoney(this.item.Price);
                }

                return;
            }
        }

        wasUsed = false;
        success = false;
    }

    /// <summary>
    /// Dispatches on the runtime type to that type's Copy; types not listed are returned unchanged.
    /// </summary>
    public static SO_Item ItemCopy(SO_Item item)
    {
        if (item is SO_ItemUsable) {
            item = SO_ItemUsable.Copy(((SO_ItemUsable)item), null);
        } else if (item is SO_ItemBody) {
            item = SO_ItemBody.Copy(((SO_ItemBody)item), null);
        } else if(item is SO_ItemHead) {
            item = SO_ItemHead.Copy(((SO_ItemHead)item), null);
        } else if (item is SO_ItemWeapon) {
            item = SO_ItemWeapon.Copy(((SO_ItemWeapon)item), null);
        } else if (item is SO_ItemShield) {
            item = SO_ItemShield.Copy(((SO_ItemShield)item), null);
        } else if (item is SO_ItemTrash) {
            item = SO_ItemTrash.Copy(((SO_ItemTrash)item), null);
        }

        return item;
    }
}
