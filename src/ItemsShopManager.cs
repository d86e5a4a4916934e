/*
 * Runs the shop and inventory of the character screen. It turns integers stored in FileBasedPrefs
 * under each item's Name into runtime lists, draws shop rows and the eight inventory slots from
 * those lists, and writes purchases, sales and equip changes back. Awake marks default items as
 * found, rebuilds the inventory and the equipped pieces through LoadBuyed, then draws the first
 * tab. Row clicks and slot clicks either act at once or store their target in index and open
 * BuyWarning. WarningComplete then buys while the Shop list is open, or sells the slot while it is
 * closed. Most changes end in UpdateShopDisplay, which destroys and rebuilds the rows for the
 * current tab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

/// <summary>
/// Stored equipment values per item Name: 0 is not found, 1 to 100 is found but not owned, above
/// 100 is equipped with durability equal to the value minus 100, and a negative value is owned but
/// unequipped with durability equal to its absolute value. Usable and passive values count found
/// plus one per copy held, so 1 means found with none held and 3 means two copies. Pet values use a
/// key made from the creature id and the current character index: positive means selected, negative
/// means owned, 0 means not owned.
/// </summary>
public class ItemsShopManager : MonoBehaviour
{
    /// <summary>
    /// The order matters. TabButton casts the int from a tab button to this enum, and
    /// UpdateTabsImages and ShowShop index the tabs array with it, so the Image entries in tabs
    /// must follow this order.
    /// </summary>
    public enum ShopTabs
    {
        Equipment,
        Usables,
        Passives,
        Pets,
        Crystals
    }
    /// <summary>
    /// Current tab. BuyItemButton and WarningComplete use it to decide which array index points
    /// into, so it must not change between a row click and its confirmation; TabButton refuses to
    /// switch while a warning is open.
    /// </summary>
    public ShopTabs tab;
    /// <summary>
    /// The values double as the int that ShowEquipmentShop receives. The chosen value is kept in
    /// equipmentTab so BuyEquipmentButton and WarningComplete know which array the stored index
    /// belongs to.
    /// </summary>
    enum equipmentTypes
    {
        Head,
        Body,
        Weapon,
        SecondWeapon
    }
    /// <summary>
    /// Defaults to Head, the first enum value. BuyEquipmentButton and WarningComplete put the
    /// default case next to Head, so any unexpected value is handled against the helmet list.
    /// </summary>
    equipmentTypes equipmentTab;

    [Header("UIs")]
    public Text Title;
    /// <summary>
    /// Shared info line. It shows the ads note on the crystal tab, the pet tutorial text in the pet
    /// list, or a found-out-of-total tally in item lists. Its parent panel is switched on and off
    /// separately from the text.
    /// </summary>
    public Text BuyGemsAdsWarn;
    /// <summary>
    /// Badge on the usables tab, driven by the NewUsable pref. It is shown in Awake when that pref
    /// is 1, and both are cleared once the Usables list is drawn.
    /// </summary>
    public Text NewUsables;

    [Header("Equipment")]
    public GameObject EquipmentShopScreen;
    /// <summary>
    /// Slot buttons on the equipment screen. UpdateEquipmentSlots expects child 0 to hold the item
    /// Image, child 2 to be the new-item marker, and one Text below them for the durability line.
    /// </summary>
    public GameObject HeadButton;
    public GameObject BodyButton;
    public GameObject WeaponButton;
    public GameObject SecondWeaponButton;
    /// <summary>
    /// Placeholder graphics for empty slots. The Image color of HeadDefaultIcon also tints the
    /// icons of not-yet-found rows in every equipment list, not only helmets.
    /// </summary>
    public GameObject HeadDefaultIcon;
    public GameObject BodyDefaultIcon;
    public GameObject WeaponDefaultIcon;
    public GameObject SecondDefaultIcon;
    /// <summary>
    /// Currently equipped piece per slot, and per class for weapons and second weapons; null means
    /// the slot is empty. LoadBuyed fills them from stored values above 100, and the equip, unequip
    /// and buy paths keep each field in step with the sign of its stored value. There is no
    /// second-weapon field for BERSERKER; UpdateEquipmentSlots disables that slot for class 4.
    /// </summary>
    SO_ItemHead Head;
    SO_ItemBody Body;
    SO_ItemWeapon Weapon_WARRIOR;
    SO_ItemShield SecondWeapon_WARRIOR;
    SO_ItemWeapon Weapon_ARCHER;
    SO_ItemShield SecondWeapon_ARCHER;
    SO_ItemWeapon Weapon_WIZARD;
    SO_ItemShield SecondWeapon_WIZARD;
    SO_ItemWeapon Weapon_HUNTER;
    SO_ItemShield SecondWeapon_HUNTER;
    SO_ItemWeapon Weapon_BERSERKER;
    SO_ItemWeapon Weapon_NECROMANCER;
    SO_ItemShield SecondWeapon_NECROMANCER;

    [Header("Objects")]
    public GameObject InventorySlotsScreen;
    public GameObject PetStatsScreen;
    /// <summary>
    /// Panel of the scrolling list. Its active state decides in WarningComplete whether a
    /// confirmation buys a shop row or sells an inventory slot.
    /// </summary>
    public GameObject Shop;
    /// <summary>
    /// Shared confirmation dialog for purchases and sales. While it or BuyGoldWarning is open,
    /// TabButton ignores clicks.
    /// </summary>
    public GameObject BuyWarning;
    public GameObject BuyGoldWarning;
    public GameObject BuyGoldByGemsWarning;
    public GameObject CrystalShop;
    /// <summary>
    /// Parent of the generated rows. Every child is destroyed on each rebuild, its height is set to
    /// 130 per row, and its y position is saved in containerY to restore the scroll after a
    /// purchase.
    /// </summary>
    public RectTransform ScrollContentTransform;
    public RectTransform CrystalsContentTransform;
    /// <summary>
    /// Inventory slot buttons. DrawSlots reads indexes 0 to 7, so at least eight are needed, and
    /// slot n shows SO_ItemsDB.items[n].
    /// </summary>
    public Button[] slots;
    /// <summary>
    /// One Image per ShopTabs value in enum order. UpdateTabsImages tints them, and ShowShop gives
    /// the current one gamepad focus when the list closes.
    /// </summary>
    public Image[] tabs;
    public Button rewardedCompleted;
    /// <summary>
    /// Enabled on the crystal tab only with at least 100 gems, the amount BuyGold takes.
    /// </summary>
    public Button goldButton;
    /// <summary>
    /// Shown only when the Ultimate pref is 1, and enabled only with at least 15000 money, the
    /// amount BuyGemsByGold takes.
    /// </summary>
    public Button goldToGemsButton;
    public GameObject DiscountText;
    public GameObject FreeText;
    public GameObject DisabledText;
    public GameObject FreeGemsText;
    public GameObject DisabledGemsText;

    [Header("Audio")]
    public AudioClip SfxOpenShop;
    public AudioClip SfxCloseShop;
    public AudioClip SfxGoldShop;
    public AudioClip SfxBuyItem;
    /// <summary>
    /// Looked up after the first ShowShop(false) in Awake. That call therefore finds it null and
    /// plays no closing sound during start-up.
    /// </summary>
    SFXController SFX;

    [Header("Prefabs")]
    public GameObject BuyButtonGO;
    /// <summary>
    /// Item catalogue found in the scene. Its items list is the runtime inventory: Awake rebuilds
    /// it from stored counts, and non-unique buy rows are disabled once it holds eight entries.
    /// </summary>
    ItemsDataBase SO_ItemsDB;
    PetUI_controller PetsCtrl;
    /// <summary>
    /// Pending target shared between a click handler and WarningComplete. It holds an index into
    /// the array for the current tab or equipment type, a pet enum value, or an inventory slot
    /// position when selling.
    /// </summary>
    int index;

    public static ItemsShopManager Instance;
    public Scrollbar ScrollShop;
    public Scrollbar ScrollGems;
    public Scrollbar ScrollDescr;

    /// <summary>
    /// Scroll offset applied by UpdateShopDisplay. WarningComplete saves the current offset here so
    /// a rebuilt list stays where the buyer was, and ShowShop resets it to 0 so a newly opened list
    /// starts at the top.
    /// </summary>
    private float containerY = 0;

    /// <summary>
    /// The order matters here. DefaultItems runs before LoadBuyed so default items already count as
    /// found, the items list is emptied before LoadBuyed refills it, and DrawSlots runs only after
    /// the inventory exists.
    /// </summary>
    void Awake()
    {
        // Every session starts on Equipment, which the first UpdateShopDisplay below draws.
        tab = ShopTabs.Equipment;
        // Each manager that wakes overwrites this, so Instance refers to the most recent one.
        Instance = this;
        SO_ItemsDB = FindObjectOfType<ItemsDataBase>();
        // LoadBuyed appends one entry per held copy, so the list must start empty or copies would
        // be counted twice.
        SO_ItemsDB.items = new System.Collections.Generic.List<SO_Item>();
        DefaultItems();
        PetsCtrl = FindObjectOfType<PetUI_controller>();
        // Creates the PetsDB prefab from Resources; the pet list, BuyPetButton and WarningComplete
        // reach pets through PetsDB.Instance afterwards.
        Instantiate(Resources.Load("PetsDB"));

        LoadBuyed();
        BuyWarning.SetActive(false);
        BuyGoldWarning.SetActive(false);

        DiscountText.SetActive(false);

        DrawSlots();
        // Runs the close path while SFX is still unset, so it only hides panels and redraws the
        // slots without sound.
        ShowShop(false);
        UpdateTabsImages();

        UpdateShopDisplay();

        SFX = FindObjectOfType<SFXController>();
        DiscountText.SetActive(false);
        FreeText.gameObject.SetActive(false);
        FreeGemsText.SetActive(false);
        DisabledGemsText.SetActive(true);
        DisabledText.SetActive(true);

        // The gold-to-gems offer exists only when the Ultimate pref is 1, whatever the money
        // balance.
        goldToGemsButton.gameObject.SetActive(FileBasedPrefs.GetInt("Ultimate", 0) == 1);

        BuyGemsAdsWarn.transform.parent.gameObject.SetActive(false);
        NewUsables.gameObject.SetActive(FileBasedPrefs.GetInt("NewUsable", 0) == 1);
    }

    /// <summary>
    /// Acts only while the shop list or the crystal shop is visible. F1 opens the matching
    /// tutorial, and the vertical stick scrolls the visible list. The step is the axis value times
    /// frame time, so holding the stick fully moves the scrollbar value by about 1 per second, its
    /// whole range.
    /// </summary>
    void Update()
    {
        if (ScrollContentTransform.gameObject.activeInHierarchy)
        {
            // F1 is ignored while a help box is already showing. The tutorial key depends on
            // whether the crystal shop is active.
            if (KeyBinding.GetButtonDown(KeyBinding.Buttons.HelpF1) && !Help.Instance.TextBox.activeInHierarchy)
            {
                Help.Instance.HelpShow(CrystalShop.activeInHierarchy ? "tuts_shopGems" : "tuts_shopMain");
            }
            ScrollShop.value += Input.GetAxis("StickVertical") * Time.deltaTime;
        }
        else if (CrystalShop.activeInHierarchy)
        {
            if (KeyBinding.GetButtonDown(KeyBinding.Buttons.HelpF1) && !Help.Instance.TextBox.activeInHierarchy)
            {
                Help.Instance.HelpShow(CrystalShop.activeInHierarchy ? "tuts_shopGems" : "tuts_shopMain");
            }
            ScrollGems.value += Input.GetAxis("StickVertical") * Time.deltaTime;
        }
    }

    /// <summary>
    /// Marks each default item as found (value 1) only when it has no stored value. Existing
    /// counts, owned states and equipped states are never overwritten.
    /// </summary>
    void DefaultItems()
    {
        foreach (SO_Item item in SO_ItemsDB.defaultItems)
        {
            if (FileBasedPrefs.GetInt(item.Name, 0) == 0)
                FileBasedPrefs.SetInt(item.Name, 1);
        }
    }
    /// <summary>
    /// Closes the shop list and, on the Equipment tab, refreshes the equipment slots.
    /// ShowShop(false) already redraws both the inventory and the equipment slots.
    /// </summary>
    public void UpdateSlotsScreen()
    {
        ShowShop(false);
        if (tab == ShopTabs.Equipment)
        {
            UpdateEquipmentSlots();
        }
    }
    /// <summary>
    /// Rebuilds runtime state from stored values. For usables and passives the loop runs from the
    /// stored count down to 2 and adds one copy per pass, so a stored 3 adds two copies and a
    /// stored 0 or 1 adds none. For each equipment list, any non-zero value marks the piece as
    /// found, a value above 100 makes it the equipped piece, and exactly 100 is rewritten to 1.
    /// </summary>
    void LoadBuyed()
    {
        foreach (SO_ItemUsable item in SO_ItemsDB.usableItems)
        {
            for (int i = FileBasedPrefs.GetInt(item.Name, 0); i > 1; i--)
                SO_ItemsDB.items.Add(item);
        }
        foreach (SO_ItemUsable item in SO_ItemsDB.passiveItems)
        {
            for (int i = FileBasedPrefs.GetInt(item.Name, 0); i > 1; i--)
                SO_ItemsDB.items.Add(item);
        }

        // The same pattern repeats for every list: the found list first, then the equipped field.
        // If several pieces in one list hold values above 100, the last one in catalogue order
        // ends up in the field.
        foreach (SO_ItemHead itemH in SO_ItemsDB.equipmentHead)
        {
            int amount = FileBasedPrefs.GetInt(itemH.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsHead.Add(itemH);
            // A stored 100 would be equipped with zero durability. It is still added to the found
            // list above; only its value drops to 1, so the piece shows again as buyable at full
            // durability.
            if (amount > 100)
                Head = itemH;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemH.Name, 1);
            }
        }
        foreach (SO_ItemBody itemB in SO_ItemsDB.equipmentBody)
        {
            int amount = FileBasedPrefs.GetInt(itemB.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsBody.Add(itemB);
            if (amount > 100)
                Body = itemB;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemB.Name, 1);
            }
        }
        // Weapons are kept per class, each class with its own found list and equipped field, so
        // switching class shows that class's own weapon.
        foreach (SO_ItemWeapon itemW in SO_ItemsDB.equipmentWeapon_WARRIOR)
        {
            int amount = FileBasedPrefs.GetInt(itemW.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsWeapon_WARRIOR.Add(itemW);
            if (amount > 100)
                Weapon_WARRIOR = itemW;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemW.Name, 1);
            }
        }
        foreach (SO_ItemWeapon itemW in SO_ItemsDB.equipmentWeapon_ARCHER)
        {
            int amount = FileBasedPrefs.GetInt(itemW.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsWeapon_ARCHER.Add(itemW);
            if (amount > 100)
                Weapon_ARCHER = itemW;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemW.Name, 1);
            }
        }
        foreach (SO_ItemWeapon itemW in SO_ItemsDB.equipmentWeapon_WIZARD)
        {
            int amount = FileBasedPrefs.GetInt(itemW.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsWeapon_WIZARD.Add(itemW);
            if (amount > 100)
                Weapon_WIZARD = itemW;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemW.Name, 1);
            }
        }
        foreach (SO_ItemWeapon itemW in SO_ItemsDB.equipmentWeapon_HUNTER)
        {
            int amount = FileBasedPrefs.GetInt(itemW.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsWeapon_HUNTER.Add(itemW);
            if (amount > 100)
                Weapon_HUNTER = itemW;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemW.Name, 1);
            }
        }
        foreach (SO_ItemWeapon itemW in SO_ItemsDB.equipmentWeapon_BERSERKER)
        {
            int amount = FileBasedPrefs.GetInt(itemW.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsWeapon_BERSERKER.Add(itemW);
            if (amount > 100)
                Weapon_BERSERKER = itemW;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemW.Name, 1);
            }
        }
        foreach (SO_ItemWeapon itemW in SO_ItemsDB.equipmentWeapon_NECROMANCER)
        {
            int amount = FileBasedPrefs.GetInt(itemW.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsWeapon_NECROMANCER.Add(itemW);
            if (amount > 100)
                Weapon_NECROMANCER = itemW;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemW.Name, 1);
            }
        }
        // Second weapons follow the same rule. There is no BERSERKER list among them.
        foreach (SO_ItemShield itemS in SO_ItemsDB.equipmentSecondWeapon_WARRIOR)
        {
            int amount = FileBasedPrefs.GetInt(itemS.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsSecondWeapon_WARRIOR.Add(itemS);
            if (amount > 100)
                SecondWeapon_WARRIOR = itemS;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemS.Name, 1);
            }
        }
        foreach (SO_ItemShield itemS in SO_ItemsDB.equipmentSecondWeapon_ARCHER)
        {
            int amount = FileBasedPrefs.GetInt(itemS.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsSecondWeapon_ARCHER.Add(itemS);
            if (amount > 100)
                SecondWeapon_ARCHER = itemS;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemS.Name, 1);
            }
        }
        foreach (SO_ItemShield itemS in SO_ItemsDB.equipmentSecondWeapon_WIZARD)
        {
            int amount = FileBasedPrefs.GetInt(itemS.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsSecondWeapon_WIZARD.Add(itemS);
            if (amount > 100)
                SecondWeapon_WIZARD = itemS;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemS.Name, 1);
            }
        }
        foreach (SO_ItemShield itemS in SO_ItemsDB.equipmentSecondWeapon_HUNTER)
        {
            int amount = FileBasedPrefs.GetInt(itemS.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsSecondWeapon_HUNTER.Add(itemS);
            if (amount > 100)
                SecondWeapon_HUNTER = itemS;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemS.Name, 1);
            }
        }
        foreach (SO_ItemShield itemS in SO_ItemsDB.equipmentSecondWeapon_NECROMANCER)
        {
            int amount = FileBasedPrefs.GetInt(itemS.Name, 0);
            if (amount != 0)
                SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Add(itemS);
            if (amount > 100)
                SecondWeapon_NECROMANCER = itemS;
            else if (amount == 100)
            {
                FileBasedPrefs.SetInt(itemS.Name, 1);
            }
        }
    }
    /// <summary>
    /// Handles a click on an inventory slot. An empty slot, meaning an index at or past the item
    /// count, opens the shop list instead. A filled slot asks to sell the item back: unique items
    /// at PriceNormal, others at PriceNormal / 10 with integer division, so 95 gives 9.
    /// </summary>
    public void SlotBut(int index)
    {
        if (index >= SO_ItemsDB.items.Count)
        {
            ShowShop(true);
        }
        else
        {
            // Stored for WarningComplete. It sells items[index] only if the Shop list is closed
            // when the dialog is confirmed; with the list open it would read index as a shop row.
            this.index = index;
            if (SO_ItemsDB.items[index].unique)
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buyBack") + " " + SO_ItemsDB.items[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buyBack") + " " + SO_ItemsDB.items[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
        }
    }
    /// <summary>
    /// Opens or closes the scrolling shop list. Opening plays the open sound, rebuilds the rows for
    /// the current tab and moves gamepad focus after a short delay. Closing plays the close sound,
    /// hides the crystal shop and prepares the ads line. Both paths end by redrawing the inventory
    /// and equipment slots.
    /// </summary>
    public void ShowShop(bool show)
    {
        Shop.SetActive(show);
        // Reset so the next UpdateShopDisplay places the list at the top rather than at a saved
        // offset.
        containerY = 0;
        if (show)
        {
            if (SFX)
            {
                SFX.PlaySFX(SfxOpenShop, SFX.transform.position);
            }
            UpdateShopDisplay();
            // Read after UpdateShopDisplay, which turns Shop off again on the Equipment, Pets and
            // Crystals tabs, so the info panel appears only when the list actually stays open.
            BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
            // Delayed because Destroy removes the old rows only at the end of the frame. A call
            // made now would still count and link the old buttons.
            Invoke("GamepadShopSelection", 0.1f);
        }
        else if (CrystalShop)
        {
            if (SFX)
            {
                SFX.PlaySFX(SfxCloseShop, SFX.transform.position);
            }
            CrystalShop.SetActive(show);
            BuyGemsAdsWarn.transform.parent.gameObject.SetActive(show);
            // The ads note is blank when the ads pref is -1 or the Ultimate pref is 1, and the
            // localized ui_adsWand text otherwise. The panel was just hidden, so this only
            // prepares the text.
            BuyGemsAdsWarn.text = (FileBasedPrefs.GetInt("ads", 0) == -1 || FileBasedPrefs.GetInt("Ultimate", 0) == 1) ? string.Empty : LanguageManager.Instance.GetTextValue("ui_adsWand");
        }

        // A gamepad has no pointer, so focus goes back to the current tab's button after
        // closing.
        if (!show && PlayerPrefs.GetInt("input") == (int)GameManager.InputTypes.GAMEPAD)
        {
            FindObjectOfType<EventSystem>().SetSelectedGameObject(tabs[(int)FindObjectOfType<ItemsShopManager>().tab].gameObject);
        }

        // Runs on both paths so the inventory and equipment slots match any change made while the
        // list was open.
        DrawSlots();
        UpdateEquipmentSlots();
    }
    /// <summary>
    /// Switches tabs, or opens the list for the chosen tab. Nothing happens while a buy warning or
    /// the gold warning is open, so index and tab cannot change under a pending confirmation. The
    /// new tab is stored before either branch runs, because both ShowShop and UpdateShopDisplay
    /// read it.
    /// </summary>
    public void TabButton(int index)
    {
        if (BuyWarning.activeInHierarchy || BuyGoldWarning.activeInHierarchy)
            return;
        bool showShop = false;
        // The list opens directly when the same tab is pressed again, or when moving within the
        // group Usables, Passives and Crystals, for example from Usables to Passives. Moving from
        // Equipment to Usables only redraws the screen.
        if (((int)tab == index) || ((tab == ShopTabs.Usables || tab == ShopTabs.Passives || tab == ShopTabs.Crystals) && (index == (int)ShopTabs.Usables || index == (int)ShopTabs.Passives || index == (int)ShopTabs.Crystals)))
        {
            showShop = true;
        }
        // Leaving the Pets tab never opens the list, even when its own tab is pressed again.
        if (tab == ShopTabs.Pets)
            showShop = false;
        tab = (ShopTabs)index;
        UpdateTabsImages();
        if (showShop)
        {
            ShowShop(true);
        }
        else
        {
            UpdateShopDisplay();
        }
    }
    /// <summary>
    /// The active tab gets Color.grey and every other tab a near-black 0.15 grey, so the tabs array
    /// order must match ShopTabs.
    /// </summary>
    void UpdateTabsImages()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            if (i == (int)tab)
                tabs[i].color = Color.grey;
            else tabs[i].color = new Color(0.15f, 0.15f, 0.15f, 1);
        }
    }
    /// <summary>
    /// Builds one row per pet in PetsDB.Instance.AllPets. Each pet is loaded by its position, so
    /// row n matches PetsDB.Pets value n. Selected and owned pets stay clickable with no price,
    /// while unowned ones are clickable only with enough gems. Every row calls BuyPetButton, which
    /// reads the '~n' suffix back.
    /// </summary>
    public void ShowPetsList()
    {
        if (SFX)
        {
            SFX.PlaySFX(SfxOpenShop);
        }
        Shop.SetActive(true);

        // Shop was just activated, so this normally clears the rows. Destroy takes effect at the
        // end of the frame, so the old children still exist while the new rows are added below
        // them.
        if (ScrollContentTransform.gameObject.activeInHierarchy && ScrollContentTransform.childCount > 0)
        {
            for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(ScrollContentTransform.GetChild(i).gameObject);
            }
        }
        // Position in AllPets, used as the pet enum value and as the row suffix.
        int index = 0;
        bool unlocked;

        int playerGems = FileBasedPrefs.GetInt("gems", 0);

        Title.text = LanguageManager.Instance.GetTextValue("ui_shopPets");
        BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("tutorial_pets");
        BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
        foreach (GameObject pet in PetsDB.Instance.AllPets)
        {
            // Loads by enum value rather than using the loop variable, so AllPets and PetsDB.Pets
            // must list pets in the same order.
            Mob mob = PetsDB.Instance.LoadPet((PetsDB.Pets)index, false).GetComponent<Mob>();
            BuyButton button = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();

            // The state key joins the creature id with the current character index, so each
            // character owns and selects pets separately.
            if (FileBasedPrefs.GetInt(mob.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) == 0)
                button.Title.text = LanguageManager.Instance.GetTextValue("mobName_" + mob.creatureID);
            else
            {
                // Owned or selected pets show their level in orange after the name.
                button.Title.text = ("<color=ORANGE>" + LanguageManager.Instance.GetTextValue("mobName_" + mob.creatureID)
                                    + " (" + mob.lvl + " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + ")</color>");
            }
            button.Description.text = LanguageManager.Instance.GetTextValue("skillUI_hp0") + ": " + mob.HP_max.ToString("F1");
            button.Description.text += "\n";
            button.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + mob.attackDamage.ToString("F2");
            button.Description.text += ", ";
            // Attack speed is animSpeed shown as a percentage, so 1.2 becomes 120.0%.
            button.Description.text += LanguageManager.Instance.GetTextValue("skillUI_AtckSpd") + ": " + (mob.GetComponent<AIController>().animSpeed * 100f).ToString("F1") + "%";

            // By default an unowned pet is clickable only when the gems cover mobPrice. Owned and
            // selected pets override this to true so they can be toggled.
            unlocked = playerGems >= mob.mobPrice;
            if (FileBasedPrefs.GetInt(mob.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) > 0)
            {
                button.GemsIcon.color = Color.clear;
                button.Price.text = string.Empty;
                button.EquipState.text = LanguageManager.Instance.GetTextValue("ui_shopPetSelected");
                unlocked = true;
            }
            else if (FileBasedPrefs.GetInt(mob.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) < 0)
            {
                button.GemsIcon.color = Color.clear;
                button.Price.text = string.Empty;
                button.EquipState.text = LanguageManager.Instance.GetTextValue("ui_shopPetBuyed");
                unlocked = true;
            }
            else
                button.Price.text = mob.mobPrice.ToString();

            button.GetComponent<Button>().interactable = unlocked;
            button.Icon.sprite = mob.icon;
            button.GetComponent<Button>().onClick.AddListener(() => BuyPetButton());
            // The suffix is the enum value that BuyPetButton parses into index.
            button.gameObject.name += "~" + index;
            index++;
        }
        ScrollContentTransform.localPosition = Vector2.zero;
        // Each row is taken as 130 units tall, so eight pets give a content height of 1040.
        ScrollContentTransform.sizeDelta = new Vector2(ScrollContentTransform.sizeDelta.x, 130 * index);
        Invoke("GamepadShopSelection", 0.1f);
    }
    /// <summary>
    /// Builds the list for one equipment type: 0 Head, 1 Body, 2 Weapon, 3 SecondWeapon, matching
    /// equipmentTypes. Weapon and second-weapon lists come from the current class. Each catalogue
    /// piece gets a row in catalogue order, and pieces not yet found get a locked placeholder row.
    /// Opening a type clears its new-item flag. Active rows call BuyEquipmentButton.
    /// </summary>
    public void ShowEquipmentShop(int index)
    {
        if (SFX)
        {
            SFX.PlaySFX(SfxOpenShop, SFX.transform.position);
        }
        Shop.SetActive(true);
        if (ScrollContentTransform.gameObject.activeInHierarchy && ScrollContentTransform.childCount > 0)
        {
            for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(ScrollContentTransform.GetChild(i).gameObject);
            }
        }
        int counter = 0;
        bool unlocked;

        int playerGems = FileBasedPrefs.GetInt("gems", 0);

        // Class indexes used throughout: 0 WARRIOR, 1 ARCHER, 2 WIZARD, 3 HUNTER, 4 BERSERKER, 5
        // NECROMANCER, matching charClass.
        int curClass = FindObjectOfType<ChoseCharsManager>().classIndex;

        Title.text = LanguageManager.Instance.GetTextValue("ui_shopEquipment");
        BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);

        if (index == (int)equipmentTypes.Head)
        {
            equipmentTab = equipmentTypes.Head;
            // Clearing this flag removes the new-item marker that UpdateEquipmentSlots shows on
            // the Head button.
            FileBasedPrefs.SetInt("NewHead", 0);
            foreach (SO_ItemHead eqH in SO_ItemsDB.equipmentHead)
            {
                BuyButton button = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
                // Membership in the found list built by LoadBuyed decides whether the row shows
                // details or a locked placeholder.
                if (SO_ItemsDB.itemsHead.Contains(eqH))
                {
                    button.Title.text = LanguageManager.Instance.GetTextValue("item_" + eqH.Name);

                    button.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + eqH.Armor;
                    button.Description.text += "\n";
                    // The view value is FOW_main over 4 as a percentage, so FOW_main 1 shows 25%
                    // and 4 shows 100%.
                    button.Description.text += LanguageManager.Instance.GetTextValue("itemStats_helmetView") + ": " + (eqH.FOW_main / 4f * 100f) + "%";

                    // The price is PriceNormal / 10 with integer division, so 155 costs 15 gems.
                    // The state branches below then override this default.
                    unlocked = playerGems >= (eqH.PriceNormal / 10);
                    // Branches on the stored value. A value of 0 keeps the row disabled. Above 100
                    // means equipped, with the value minus 100 as durability, so 112 shows
                    // '(12/max)'. A negative value means owned, so -7 shows '(7/max)'. Otherwise
                    // the piece is found but unowned, shown with a price.
                    if (FileBasedPrefs.GetInt(eqH.Name, 0) == 0)
                    {
                        unlocked = false;
                    }
                    else if (FileBasedPrefs.GetInt(eqH.Name, 0) > 100)
                    {
                        button.Title.text += "<color=GREY> (" + (FileBasedPrefs.GetInt(eqH.Name, 0) - 100) + "/" + eqH.maxDurability + ")</color>";
                        button.GemsIcon.color = Color.clear;
                        button.Price.text = string.Empty;
                        button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
                        unlocked = true;
                    }
                    else if (FileBasedPrefs.GetInt(eqH.Name, 0) < 0)
                    {
                        button.Title.text += "<color=GREY> (" + Mathf.Abs(FileBasedPrefs.GetInt(eqH.Name, 0)) + "/" + eqH.maxDurability + ")</color>";
                        button.GemsIcon.color = Color.clear;
                        button.Price.text = string.Empty;
                        button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
                        unlocked = true;
                    }
                    else
                    {
                        // A found but unowned piece shows full durability, because buying it in
                        // WarningComplete stores maxDurability + 100.
                        button.Title.text += "<color=GREY> (" + eqH.maxDurability + "/" + eqH.maxDurability + ")</color>";
                        button.Price.text = (eqH.PriceNormal / 10).ToString();
                    }

                    // Equipped and owned rows are always clickable so they can be toggled; unowned
                    // rows only when the gems cover the price.
                    button.GetComponent<Button>().interactable = unlocked;
                    button.Icon.sprite = eqH.Icon;
                    button.GetComponent<Button>().onClick.AddListener(() => BuyEquipmentButton());
                }
                else
                {
                    button.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
                    button.Description.text = "???";
                    button.GemsIcon.color = Color.clear;
                    button.Icon.sprite = eqH.Icon;
                    // Locked rows reuse the tint of the Head placeholder icon for every equipment
                    // type.
                    button.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
                    button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
                    button.EquipState.color = Color.grey;
                    button.Price.text = string.Empty;
                    button.GetComponent<Button>().interactable = false;
                }
                // The counter runs over every piece, locked ones included, so the suffix equals
                // the array position that BuyEquipmentButton indexes.
                button.gameObject.name += "~" + counter;
                counter++;
            }
            // Tally of found pieces over catalogue size, for example 3 out of 12.
            BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " + SO_ItemsDB.itemsHead.Count + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + SO_ItemsDB.equipmentHead.Length;
        }
        // Separate ifs rather than else-if; only one can match because index is a single
        // equipmentTypes value.
        if (index == (int)equipmentTypes.Body)
        {
            equipmentTab = equipmentTypes.Body;
            FileBasedPrefs.SetInt("NewBody", 0);
            foreach (SO_ItemBody eqB in SO_ItemsDB.equipmentBody)
            {
                BuyButton button = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
                if (SO_ItemsDB.itemsBody.Contains(eqB))
                {
                    button.Title.text = LanguageManager.Instance.GetTextValue("item_" + eqB.Name);

                    button.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + eqB.Armor;
                    button.Description.text += "\n";
                    // Speed is printed as stored, followed by a percent sign.
                    button.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + eqB.Speed + "%";

                    unlocked = playerGems >= (eqB.PriceNormal / 10);
                    if (FileBasedPrefs.GetInt(eqB.Name, 0) == 0)
                    {
                        unlocked = false;
                    }
                    else if (FileBasedPrefs.GetInt(eqB.Name, 0) > 100)
                    {
                        button.Title.text += "<color=GREY> (" + (FileBasedPrefs.GetInt(eqB.Name, 0) - 100) + "/" + eqB.maxDurability + ")</color>";
                        button.GemsIcon.color = Color.clear;
                        button.Price.text = string.Empty;
                        button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
                        unlocked = true;
                    }
                    else if (FileBasedPrefs.GetInt(eqB.Name, 0) < 0)
                    {
                        button.Title.text += "<color=GREY> (" + Mathf.Abs(FileBasedPrefs.GetInt(eqB.Name, 0)) + "/" + eqB.maxDurability + ")</color>";
                        button.GemsIcon.color = Color.clear;
                        button.Price.text = string.Empty;
                        button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
                        unlocked = true;
                    }
                    else
                    {
                        button.Title.text += "<color=GREY> (" + eqB.maxDurability + "/" + eqB.maxDurability + ")</color>";
                        button.Price.text = (eqB.PriceNormal / 10).ToString();
                    }

                    button.GetComponent<Button>().interactable = unlocked;
                    button.Icon.sprite = eqB.Icon;
                    button.GetComponent<Button>().onClick.AddListener(() => BuyEquipmentButton());
                }
                else
                {
                    button.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
                    button.Description.text = "???";
                    button.GemsIcon.color = Color.clear;
                    button.Icon.sprite = eqB.Icon;
                    button.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
                    button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
                    button.EquipState.color = Color.grey;
                    button.Price.text = string.Empty;
                    button.GetComponent<Button>().interactable = false;
                }
                button.gameObject.name += "~" + counter;
                counter++;
            }
            BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " + SO_ItemsDB.itemsBody.Count + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + SO_ItemsDB.equipmentBody.Length;
        }
        if (index == (int)equipmentTypes.Weapon)
        {
            equipmentTab = equipmentTypes.Weapon;
            // The new-item flag for weapons is kept per class, so each class has its own marker.
            FileBasedPrefs.SetInt("NewWeapon" + curClass, 0);
            // Classes 0 to 4 pick their own list, and any other value falls to the NECROMANCER
            // list. The found check below repeats the class test so only the matching found list
            // is consulted.
            foreach (SO_ItemWeapon eqW in (curClass == 0 ? SO_ItemsDB.equipmentWeapon_WARRIOR :
                                           curClass == 1 ? SO_ItemsDB.equipmentWeapon_ARCHER :
                                           curClass == 2 ? SO_ItemsDB.equipmentWeapon_WIZARD :
                                           curClass == 3 ? SO_ItemsDB.equipmentWeapon_HUNTER :
                                           curClass == 4 ? SO_ItemsDB.equipmentWeapon_BERSERKER :
                                           SO_ItemsDB.equipmentWeapon_NECROMANCER))
            {
                BuyButton button = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
                if ((curClass == 0 && SO_ItemsDB.itemsWeapon_WARRIOR.Contains(eqW)) ||
                    (curClass == 1 && SO_ItemsDB.itemsWeapon_ARCHER.Contains(eqW)) ||
                    (curClass == 2 && SO_ItemsDB.itemsWeapon_WIZARD.Contains(eqW)) ||
                    (curClass == 3 && SO_ItemsDB.itemsWeapon_HUNTER.Contains(eqW)) ||
                    (curClass == 4 && SO_ItemsDB.itemsWeapon_BERSERKER.Contains(eqW)) ||
                    (curClass == 5 && SO_ItemsDB.itemsWeapon_NECROMANCER.Contains(eqW)))
                {
                    button.Title.text = LanguageManager.Instance.GetTextValue("item_" + eqW.Name);

                    button.Description.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + eqW._damageMin + "-" + eqW._damageMax;
                    button.Description.text += ",  ";
                    // Attack speed is shown as SpeedAttack times 50, with a plus for positive
                    // values: 0.2 shows '+10%' and -0.4 shows '-20%'.
                    button.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + (eqW.SpeedAttack > 0 ? "+" : string.Empty) + eqW.SpeedAttack * 50 + "%";
                    button.Description.text += "\n";
                    button.Description.text += LanguageManager.Instance.GetTextValue("itemStats_critical") + ": " + eqW.CriticalChance + "%";

                    unlocked = playerGems >= (eqW.PriceNormal / 10);
                    if (FileBasedPrefs.GetInt(eqW.Name, 0) == 0)
                        unlocked = false;
                    else
                    if (FileBasedPrefs.GetInt(eqW.Name, 0) > 100)
                    {
                        button.Title.text += "<color=GREY> (" + (FileBasedPrefs.GetInt(eqW.Name, 0) - 100) + "/" + eqW.maxDurability + ")</color>";
                        button.GemsIcon.color = Color.clear;
                        button.Price.text = string.Empty;
                        button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
                        unlocked = true;
                    }
                    else if (FileBasedPrefs.GetInt(eqW.Name, 0) < 0)
                    {
                        button.Title.text += "<color=GREY> (" + Mathf.Abs(FileBasedPrefs.GetInt(eqW.Name, 0)) + "/" + eqW.maxDurability + ")</color>";
                        button.GemsIcon.color = Color.clear;
                        button.Price.text = string.Empty;
                        button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
                        unlocked = true;
                    }
                    else
                    {
                        button.Title.text += "<color=GREY> (" + eqW.maxDurability + "/" + eqW.maxDurability + ")</color>";
                        button.Price.text = (eqW.PriceNormal / 10).ToString();
                    }

                    button.GetComponent<Button>().interactable = unlocked;
                    button.Icon.sprite = eqW.Icon;
                    button.GetComponent<Button>().onClick.AddListener(() => BuyEquipmentButton());
                }
                else
                {
                    button.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
                    button.Description.text = "???";
                    button.GemsIcon.color = Color.clear;
                    button.Icon.sprite = eqW.Icon;
                    button.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
                    button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
                    button.EquipState.color = Color.grey;
                    button.Price.text = string.Empty;
                    button.GetComponent<Button>().interactable = false;
                }

                button.gameObject.name += "~" + counter;
                counter++;
            }
            BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " +
                (curClass == 0 ? SO_ItemsDB.itemsWeapon_WARRIOR.Count :
                  curClass == 1 ? SO_ItemsDB.itemsWeapon_ARCHER.Count :
                  curClass == 2 ? SO_ItemsDB.itemsWeapon_WIZARD.Count :
                  curClass == 3 ? SO_ItemsDB.itemsWeapon_HUNTER.Count :
                  curClass == 4 ? SO_ItemsDB.itemsWeapon_BERSERKER.Count :
                  SO_ItemsDB.itemsWeapon_NECROMANCER.Count) + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " +
                  (curClass == 0 ? SO_ItemsDB.equipmentWeapon_WARRIOR.Length :
                  curClass == 1 ? SO_ItemsDB.equipmentWeapon_ARCHER.Length :
                  curClass == 2 ? SO_ItemsDB.equipmentWeapon_WIZARD.Length :
                  curClass == 3 ? SO_ItemsDB.equipmentWeapon_HUNTER.Length :
                  curClass == 4 ? SO_ItemsDB.equipmentWeapon_BERSERKER.Length :
                  SO_ItemsDB.equipmentWeapon_NECROMANCER.Length);
        }
        if (index == (int)equipmentTypes.SecondWeapon)
        {
            equipmentTab = equipmentTypes.SecondWeapon;
            // The second-weapon flag is also per class, under the NewShield key.
            FileBasedPrefs.SetInt("NewShield" + curClass, 0);
            // Only classes 0, 1, 2, 3 and 5 have second-weapon lists; others fall to the
            // NECROMANCER list. The found check has no class 4 term, and UpdateEquipmentSlots
            // makes the second-weapon button non-interactable for class 4.
            foreach (SO_ItemShield eqS in (curClass == 0 ? SO_ItemsDB.equipmentSecondWeapon_WARRIOR :
                                           curClass == 1 ? SO_ItemsDB.equipmentSecondWeapon_ARCHER :
                                           curClass == 2 ? SO_ItemsDB.equipmentSecondWeapon_WIZARD :
                                           curClass == 3 ? SO_ItemsDB.equipmentSecondWeapon_HUNTER :
                                           SO_ItemsDB.equipmentSecondWeapon_NECROMANCER))
            {
                BuyButton button = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
                if ((curClass == 0 && SO_ItemsDB.itemsSecondWeapon_WARRIOR.Contains(eqS)) ||
                    (curClass == 1 && SO_ItemsDB.itemsSecondWeapon_ARCHER.Contains(eqS)) ||
                    (curClass == 2 && SO_ItemsDB.itemsSecondWeapon_WIZARD.Contains(eqS)) ||
                    (curClass == 3 && SO_ItemsDB.itemsSecondWeapon_HUNTER.Contains(eqS)) ||
                    (curClass == 5 && SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Contains(eqS)))
                {
                    button.Title.text = LanguageManager.Instance.GetTextValue("item_" + eqS.Name);
                    // The same stored fields mean different things per class. For class 0, Armor
                    // and DamageDefence are defence values. Classes 1 and 3 show Armor as damage.
                    // Class 2 shows it as max mana with DamageDefence as a mana reduction. Class 5
                    // shows a written description. DamageDefence 0.15 is printed as 15%.
                    switch (FindObjectOfType<ChoseCharsManager>().classIndex)
                    {
                        case 0:
                            button.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + eqS.Armor;
                            button.Description.text += "\n";
                            button.Description.text += LanguageManager.Instance.GetTextValue("itemStats_shieldDamageDefence") + ": +" + (eqS.DamageDefence * 100).ToString() + "%";
                            break;
                        case 1:
                        case 3:
                            button.Description.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": +" + eqS.Armor;
                            break;
                        case 2:
                            button.Description.text = LanguageManager.Instance.GetTextValue("itemStats_maxMana") + ": +" + eqS.Armor;
                            button.Description.text += "\n";
                            button.Description.text += LanguageManager.Instance.GetTextValue("itemStats_manaMod") + ": -" + (eqS.DamageDefence * 100).ToString() + "%";
                            break;
                        case 5:
                            // A lang pref of 0 picks DescriptionEN; any other value picks
                            // DescriptionRU.
                            button.Description.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? eqS.DescriptionEN : eqS.DescriptionRU;
                            break;
                    }

                    // Same pricing and state rules as the other equipment lists.
                    unlocked = playerGems >= (eqS.PriceNormal / 10);

                    if (FileBasedPrefs.GetInt(eqS.Name, 0) == 0)
                        unlocked = false;
                    else
                    if (FileBasedPrefs.GetInt(eqS.Name, 0) > 100)
                    {
                        button.Title.text += "<color=GREY> (" + (FileBasedPrefs.GetInt(eqS.Name, 0) - 100) + "/" + eqS.maxDurability + ")</color>";
                        button.GemsIcon.color = Color.clear;
                        button.Price.text = string.Empty;
                        button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
                        unlocked = true;
                    }
                    else if (FileBasedPrefs.GetInt(eqS.Name, 0) < 0)
                    {
                        button.Title.text += "<color=GREY> (" + Mathf.Abs(FileBasedPrefs.GetInt(eqS.Name, 0)) + "/" + eqS.maxDurability + ")</color>";
                        button.GemsIcon.color = Color.clear;
                        button.Price.text = string.Empty;
                        button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
                        unlocked = true;
                    }
                    else
                    {
                        button.Title.text += "<color=GREY> (" + eqS.maxDurability + "/" + eqS.maxDurability + ")</color>";
                        button.Price.text = (eqS.PriceNormal / 10).ToString();
                    }

                    button.GetComponent<Button>().interactable = unlocked;
                    button.Icon.sprite = eqS.Icon;
                    button.GetComponent<Button>().onClick.AddListener(() => BuyEquipmentButton());
                }
                else
                {
                    button.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
                    button.Description.text = "???";
                    button.GemsIcon.color = Color.clear;
                    button.Icon.sprite = eqS.Icon;
                    button.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
                    button.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
                    button.EquipState.color = Color.grey;
                    button.Price.text = string.Empty;
                    button.GetComponent<Button>().interactable = false;
                }
                button.gameObject.name += "~" + counter;
                counter++;
            }
            BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " +
                (curClass == 0 ? SO_ItemsDB.itemsSecondWeapon_WARRIOR.Count :
                  curClass == 1 ? SO_ItemsDB.itemsSecondWeapon_ARCHER.Count :
                  curClass == 2 ? SO_ItemsDB.itemsSecondWeapon_WIZARD.Count :
                  curClass == 3 ? SO_ItemsDB.itemsSecondWeapon_HUNTER.Count :
                  SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Count) + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " +
                  (curClass == 0 ? SO_ItemsDB.equipmentSecondWeapon_WARRIOR.Length :
                  curClass == 1 ? SO_ItemsDB.equipmentSecondWeapon_ARCHER.Length :
                  curClass == 2 ? SO_ItemsDB.equipmentSecondWeapon_WIZARD.Length :
                  curClass == 3 ? SO_ItemsDB.equipmentSecondWeapon_HUNTER.Length :
                  SO_ItemsDB.equipmentSecondWeapon_NECROMANCER.Length);
        }
        // Scrolls back to the top and sets the height to 130 per row, locked rows included.
        ScrollContentTransform.localPosition = Vector2.zero;
        ScrollContentTransform.sizeDelta = new Vector2(ScrollContentTransform.sizeDelta.x, 130 * counter);
        Invoke("GamepadShopSelection", 0.1f);
    }

    /// <summary>
    /// Draws the four equipment slot buttons from the equipped fields and stored values. A slot
    /// with a piece shows its icon and durability over max, where durability is the stored value
    /// minus 100, so 115 with max 20 shows '15/20'. An empty slot shows the default icon. Child 2
    /// of each button is the new-item marker, shown while the matching New pref is 1.
    /// </summary>
    void UpdateEquipmentSlots()
    {
        HeadButton.transform.GetChild(2).gameObject.SetActive(FileBasedPrefs.GetInt("NewHead", 0) == 1);
        if (Head == null)
        {
            // An empty slot hides the item image with a clear color; the old sprite stays
            // assigned.
            HeadButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            HeadDefaultIcon.SetActive(true);
            HeadButton.GetComponentInChildren<Text>().text = string.Empty;
        }
        else
        {
            HeadButton.transform.GetChild(0).GetComponent<Image>().sprite = Head.Icon;
            HeadButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            HeadDefaultIcon.SetActive(false);
            HeadButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Head.Name, 0) - 100).ToString() + "/" + Head.maxDurability;
        }
        BodyButton.transform.GetChild(2).gameObject.SetActive(FileBasedPrefs.GetInt("NewBody", 0) == 1);
        if (Body == null)
        {
            BodyButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            BodyDefaultIcon.SetActive(true);
            BodyButton.GetComponentInChildren<Text>().text = string.Empty;
        }
        else
        {
            BodyButton.transform.GetChild(0).GetComponent<Image>().sprite = Body.Icon;
            BodyButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            BodyDefaultIcon.SetActive(false);
            BodyButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Body.Name, 0) - 100).ToString() + "/" + Body.maxDurability;
        }

        // The class is read on each redraw, so a class change in ChoseCharsManager shows up the
        // next time this runs.
        int curClass = FindObjectOfType<ChoseCharsManager>().classIndex;
        WeaponButton.transform.GetChild(2).gameObject.SetActive(FileBasedPrefs.GetInt("NewWeapon" + curClass, 0) == 1);
        // Only the current class's field is checked. Fields for other classes are kept and shown
        // again when that class is chosen.
        if (curClass == 0 && Weapon_WARRIOR == null
          || curClass == 1 && Weapon_ARCHER == null
          || curClass == 2 && Weapon_WIZARD == null
          || curClass == 3 && Weapon_HUNTER == null
          || curClass == 4 && Weapon_BERSERKER == null
          || curClass == 5 && Weapon_NECROMANCER == null)
        {
            WeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            WeaponDefaultIcon.SetActive(true);
            WeaponButton.GetComponentInChildren<Text>().text = string.Empty;
        }
        else
        {
            if (curClass == 0)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_WARRIOR.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100).ToString() + "/" + Weapon_WARRIOR.maxDurability;
            }
            else if (curClass == 1)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_ARCHER.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100).ToString() + "/" + Weapon_ARCHER.maxDurability;
            }

            else if (curClass == 2)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_WIZARD.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100).ToString() + "/" + Weapon_WIZARD.maxDurability;
            }
            else if (curClass == 3)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_HUNTER.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100).ToString() + "/" + Weapon_HUNTER.maxDurability;
            }
            else if (curClass == 4)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_BERSERKER.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100).ToString() + "/" + Weapon_BERSERKER.maxDurability;
            }
            else if (curClass == 5)
            {
                WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_NECROMANCER.Icon;
                WeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100).ToString() + "/" + Weapon_NECROMANCER.maxDurability;
            }
            WeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            WeaponDefaultIcon.SetActive(false);
        }

        // Class 4 has no second weapon. The slot is made non-interactable and blanked, and the
        // method returns before SecondDefaultIcon is touched, so that icon keeps whatever state it
        // had.
        if (curClass == 4)
        {
            SecondWeaponButton.GetComponent<Button>().interactable = false;
            SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            SecondWeaponButton.transform.GetChild(2).gameObject.SetActive(false);
            SecondWeaponButton.GetComponentInChildren<Text>().text = string.Empty;
            return;
        }

        // Re-enabled for every other class, since an earlier class 4 redraw may have disabled it.
        SecondWeaponButton.GetComponent<Button>().interactable = true;
        SecondWeaponButton.transform.GetChild(2).gameObject.SetActive(FileBasedPrefs.GetInt("NewShield" + curClass, 0) == 1);
        if (curClass == 0 && SecondWeapon_WARRIOR == null
          || curClass == 1 && SecondWeapon_ARCHER == null
          || curClass == 2 && SecondWeapon_WIZARD == null
          || curClass == 3 && SecondWeapon_HUNTER == null
          || curClass == 5 && SecondWeapon_NECROMANCER == null)
        {
            SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
            SecondWeaponButton.GetComponentInChildren<Text>().text = string.Empty;
            SecondDefaultIcon.SetActive(true);
        }
        else
        {
            if (curClass == 0)
            {
                SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_WARRIOR.Icon;
                SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100).ToString() + "/" + SecondWeapon_WARRIOR.maxDurability;
            }
            else if (curClass == 1)
            {
                SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_ARCHER.Icon;
                SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100).ToString() + "/" + SecondWeapon_ARCHER.maxDurability;
            }

            else if (curClass == 2)
            {
                SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_WIZARD.Icon;
                SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100).ToString() + "/" + SecondWeapon_WIZARD.maxDurability;
            }
            else if (curClass == 3)
            {
                SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_HUNTER.Icon;
                SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100).ToString() + "/" + SecondWeapon_HUNTER.maxDurability;
            }
            else if (curClass == 5)
            {
                SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_NECROMANCER.Icon;
                SecondWeaponButton.GetComponentInChildren<Text>().text = (FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100).ToString() + "/" + SecondWeapon_NECROMANCER.maxDurability;
            }

            SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            SecondDefaultIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Main redraw for the current tab. It clears the list, then switches the visible screens:
    /// Equipment shows the slot screen, Usables and Passives fill the list with found items, Pets
    /// shows the pet stats screen, and Crystals shows the gem shop and gates its exchange buttons.
    /// It then restores the saved scroll offset, sizes the list and redraws the inventory slots.
    /// </summary>
    public void UpdateShopDisplay()
    {
        // Destroy is deferred to the end of the frame, so childCount still includes these rows
        // until then. This is why gamepad focus is always set after a delay.
        if (ScrollContentTransform.childCount > 0)
        {
            for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(ScrollContentTransform.GetChild(i).gameObject);
            }
        }
        // index follows the catalogue position, while usablesListCounter counts only drawn rows
        // and sets the list height.
        int index = 0, usablesListCounter = 0;
        bool unlocked;

        int playerGems = FileBasedPrefs.GetInt("gems", 0);

        Debug.Log("updateShopDisplay");
        PetStatsScreen.SetActive(false);

        switch (tab)
        {
            case ShopTabs.Equipment:
                Title.text = LanguageManager.Instance.GetTextValue("ui_shopEquipment");
                CrystalShop.SetActive(false);
                InventorySlotsScreen.SetActive(false);
                EquipmentShopScreen.SetActive(true);
                // The Equipment tab keeps the list closed. A list for one equipment type opens
                // through ShowEquipmentShop.
                Shop.SetActive(false);
                UpdateEquipmentSlots();
                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
                break;
            case ShopTabs.Usables:
            case ShopTabs.Passives:
                if (tab == ShopTabs.Usables)
                {
                    // Viewing usables clears both the stored flag and the tab badge.
                    FileBasedPrefs.SetInt("NewUsable", 0);
                    NewUsables.gameObject.SetActive(false);
                }
                Title.text = LanguageManager.Instance.GetTextValue(tab == ShopTabs.Usables ? "ui_shopUsables" : "ui_shopPassives");
                EquipmentShopScreen.SetActive(false);
                InventorySlotsScreen.SetActive(true);

                // index advances for every catalogue entry, shown or not, so the '~n' suffix is
                // the array position that BuyItemButton and WarningComplete index.
                foreach (SO_ItemUsable item in tab == ShopTabs.Usables ? SO_ItemsDB.usableItems : SO_ItemsDB.passiveItems)
                {
                    // Only found items, with a stored value above 0, get a row; a stored 1 means
                    // found with no copy held.
                    if (FileBasedPrefs.GetInt(item.Name, 0) > 0)
                    {
                        BuyButton button = Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();

                        // A non-empty TitleEN means the item carries its own text, and a lang pref
                        // of 0 picks it over TitleRU. Otherwise the title comes from the trash_
                        // localization key.
                        if (!string.IsNullOrEmpty(item.TitleEN))
                        {
                            button.Title.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU;
                        }
                        else button.Title.text = LanguageManager.Instance.GetTextValue("trash_" + item.Name);
                        if (tab == ShopTabs.Passives)
                            button.Title.text += " <color=grey>(1/1)</color>";
                        // Unique items cost the full PriceNormal and skip the eight-slot check;
                        // the rest cost a tenth.
                        if (item.unique)
                        {
                            // Uses the item's own short description by lang when DescriptionEN is
                            // set, and otherwise the itemUsableTypes_ key with the item Name.
                            button.Description.text = !string.IsNullOrEmpty(item.DescriptionEN) ? FileBasedPrefs.GetInt("lang", 0) == 0 ? item.DescriptionEN_short : item.DescriptionRU_short : LanguageManager.Instance.GetTextValue("itemUsableTypes_" + item.Name);
                            button.Price.text = item.PriceNormal.ToString();
                            unlocked = playerGems >= item.PriceNormal;
                            // _OBLIVION items need a pet: the row is disabled while the current
                            // character's pet key is empty.
                            if (item.itemClass == ItemsClasses._OBLIVION && string.IsNullOrEmpty(FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0))))
                                unlocked = false;
                            // An item with an effect stays disabled while the inventory already
                            // holds a usable with the same buffType.
                            if (item.effect)
                            {
                                foreach (SO_Item _item in SO_ItemsDB.items)
                                {
                                    if (_item is SO_ItemUsable && (_item as SO_ItemUsable).effect.buffType == item.effect.buffType)
                                    {
                                        unlocked = false;
                                    }
                                }
                            }
                            button.GetComponent<Button>().interactable = unlocked;
                        }
                        else
                        {
                            // The non-unique fallback key uses the effect's buffType instead of
                            // the Name, so such items need an effect when DescriptionEN is empty.
                            button.Description.text = !string.IsNullOrEmpty(item.DescriptionEN) ? FileBasedPrefs.GetInt("lang", 0) == 0 ? item.DescriptionEN_short : item.DescriptionRU_short : LanguageManager.Instance.GetTextValue("itemUsableTypes_" + item.effect.buffType.ToString());
                            button.Price.text = (item.PriceNormal / 10).ToString();
                            unlocked = playerGems >= item.PriceNormal / 10;
                            // A passive is held at most once. A stored value above 1 means one
                            // copy is already in the inventory, so the row is disabled.
                            if (item.passive && FileBasedPrefs.GetInt(item.Name, 0) > 1)
                                unlocked = false;
                            // Non-unique purchases also need a free slot. The inventory draws
                            // eight slots, so the row is disabled once eight items are held.
                            button.GetComponent<Button>().interactable = unlocked && SO_ItemsDB.items.Count < 8;
                        }
                        button.Icon.sprite = item.Icon;
                        // Every row shares BuyItemButton, which identifies the row by its name
                        // suffix.
                        button.GetComponent<Button>().onClick.AddListener(() => BuyItemButton());
                        button.gameObject.name += "~" + index;
                        usablesListCounter++;
                    }
                    index++;
                }

                // Tally of found entries over the catalogue size of the current list.
                BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + " " + usablesListCounter + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + (tab == ShopTabs.Usables ? SO_ItemsDB.usableItems.Length : SO_ItemsDB.passiveItems.Length);
                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
                CrystalShop.SetActive(false);
                break;
            case ShopTabs.Pets:
                Title.text = LanguageManager.Instance.GetTextValue("ui_shopPets");
                PetStatsScreen.SetActive(true);
                CrystalShop.SetActive(false);
                InventorySlotsScreen.SetActive(false);
                EquipmentShopScreen.SetActive(false);
                Shop.SetActive(false);
                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
                // PetUI_controller draws the pet screen; the pet list itself is built separately
                // by ShowPetsList.
                PetsCtrl.CheckMyPet();
                Invoke("GamepadShopSelection", 0.1f);
                break;

            case ShopTabs.Crystals:
                DiscountText.SetActive(false);
                CrystalShop.SetActive(true);
                Shop.SetActive(false);
                EquipmentShopScreen.SetActive(false);
                InventorySlotsScreen.SetActive(true);
                // Gem offer rows are fixed children, so the height comes from their count at 130
                // each.
                CrystalsContentTransform.sizeDelta = new Vector2(CrystalsContentTransform.sizeDelta.x, 130 * CrystalsContentTransform.childCount);
                CrystalsContentTransform.localPosition = Vector2.zero;

                BuyGemsAdsWarn.transform.parent.gameObject.SetActive(true);

                BuyGemsAdsWarn.text = (FileBasedPrefs.GetInt("ads", 0) == -1 || FileBasedPrefs.GetInt("Ultimate", 0) == 1) ? string.Empty : LanguageManager.Instance.GetTextValue("ui_adsWand");
                if (goldToGemsButton.gameObject.activeInHierarchy)
                {
                    // The exchange buttons are gated here, because BuyGold and BuyGemsByGold do no
                    // balance checks of their own: 15000 money for the gems offer, 100 gems for
                    // the gold offer.
                    goldToGemsButton.interactable = FileBasedPrefs.GetInt("money", 0) >= 15000;
                }
                if (playerGems >= 100)
                {
                    goldButton.interactable = true;
                }
                else
                {
                    goldButton.interactable = false;
                }
                Invoke("GamepadGemsSelection", 0.1f);
                break;
        }
        // containerY is 0 after ShowShop and the saved offset after WarningComplete, so a purchase
        // keeps the list where it was.
        ScrollContentTransform.localPosition = new Vector2(0, containerY);
        // The height counts drawn usable rows only, so tabs without a list set it to 0.
        // ShowPetsList and ShowEquipmentShop size the list themselves.
        ScrollContentTransform.sizeDelta = new Vector2(ScrollContentTransform.sizeDelta.x, 130 * usablesListCounter);
        DrawSlots();
    }
    /// <summary>
    /// Chains the interactable rows for gamepad navigation. Each row's selectOnUp points at the
    /// previous interactable row, and that row's selectOnDown points back, so disabled rows are
    /// skipped: with A, a disabled B and C, A links down to C. The first interactable row gets
    /// focus; with none, focus is cleared.
    /// </summary>
    void GamepadShopSelection()
    {
        if (ScrollContentTransform.gameObject.activeInHierarchy && ScrollContentTransform.childCount > 0)
        {
            Navigation nav = new Navigation();
            bool firstSelection = false;
            int firstButIndex = -1, prevButtIndex = -1;
            for (int i = 0; i < ScrollContentTransform.childCount; i++)
            {
                // Rows without a Button, or with interactable off, are left out of the chain and
                // keep their own navigation.
                if (ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>() && ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable)
                {
                    if (!firstSelection)
                    {
                        firstButIndex = i;
                        firstSelection = true;
                    }
                    // Navigation is a struct, so each change is copied out, edited and assigned
                    // back to the button.
                    nav = ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation;
                    if (prevButtIndex != -1)
                    {
                        // Unity uses these links only when the button's navigation mode is
                        // Explicit; the mode comes from the prefab and is not changed here.
                        nav.selectOnUp = ScrollContentTransform.GetChild(prevButtIndex).gameObject.GetComponent<Button>();
                        ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation = nav;
                        nav = ScrollContentTransform.GetChild(prevButtIndex).gameObject.GetComponent<Button>().navigation;
                        nav.selectOnDown = ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>();
                        ScrollContentTransform.GetChild(prevButtIndex).gameObject.GetComponent<Button>().navigation = nav;
                    }
                    prevButtIndex = i;
                }
            }
            if (firstButIndex != -1)
            {
                FindObjectOfType<EventSystem>().SetSelectedGameObject(ScrollContentTransform.GetChild(firstButIndex).gameObject);
            }
            else
            {
                FindObjectOfType<EventSystem>().SetSelectedGameObject(null);
            }
        }
    }
    /// <summary>
    /// Same chaining for the gem shop, but it first disables every row whose PlatformTool has
    /// Windows false. Those rows are then skipped by both the chain and the first focus.
    /// </summary>
    void GamepadGemsSelection()
    {
        if (CrystalsContentTransform.gameObject.activeInHierarchy && CrystalsContentTransform.childCount > 0)
        {
            Navigation nav = new Navigation();
            bool firstSelection = false;
            int firstButIndex = -1, prevButtIndex = -1;
            for (int i = 0; i < CrystalsContentTransform.childCount; i++)
            {
                if (CrystalsContentTransform.GetChild(i).gameObject.GetComponent<PlatformTool>() && !CrystalsContentTransform.GetChild(i).gameObject.GetComponent<PlatformTool>().Windows)
                {
                    CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable = false;
                }
                if (CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>() && CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable)
                {
                    if (!firstSelection)
                    {
                        firstButIndex = i;
                        firstSelection = true;
                    }
                    nav = CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation;
                    if (prevButtIndex != -1)
                    {
                        nav.selectOnUp = CrystalsContentTransform.GetChild(prevButtIndex).gameObject.GetComponent<Button>();
                        CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation = nav;
                        nav = CrystalsContentTransform.GetChild(prevButtIndex).gameObject.GetComponent<Button>().navigation;
                        nav.selectOnDown = CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>();
                        CrystalsContentTransform.GetChild(prevButtIndex).gameObject.GetComponent<Button>().navigation = nav;
                    }
                    prevButtIndex = i;
                }
            }
            if (firstButIndex != -1)
            {
                FindObjectOfType<EventSystem>().SetSelectedGameObject(CrystalsContentTransform.GetChild(firstButIndex).gameObject);
            }
            else
            {
                FindObjectOfType<EventSystem>().SetSelectedGameObject(null);
            }
        }
    }
    /// <summary>
    /// Shows the first eight inventory items in the slots, greyed and with their icons. Slots past
    /// the item count get a clear image, and items beyond eight are not drawn.
    /// </summary>
    public void DrawSlots()
    {
        for (int i = 0; i < 8; i++)
        {
            if (i < SO_ItemsDB.items.Count)
            {
                slots[i].transform.GetChild(0).GetComponent<Image>().color = Color.grey;
                slots[i].transform.GetChild(0).GetComponent<Image>().sprite = SO_ItemsDB.items[i].Icon;
            }
            else slots[i].transform.GetChild(0).GetComponent<Image>().color = Color.clear;
        }
    }
    /// <summary>
    /// Recovers the catalogue index from the selected object's name, so a name ending in '~4' gives
    /// 4. This relies on the clicked row being the EventSystem's selected object. It stores the
    /// index and opens a confirmation. On Usables, the four special item classes get their own
    /// question naming the current class; other items quote the full price if unique or a tenth
    /// otherwise.
    /// </summary>
    public void BuyItemButton()
    {
        string[] ext = EventSystem.current.currentSelectedGameObject.name.Split(new char[1] { '~' });
        // A name without a number after its last '~' makes int.Parse throw.
        int i = int.Parse(ext[ext.Length - 1]);
        index = i;
        if (tab == ShopTabs.Usables)
        {
            if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVION)
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_resSkills") + " " + charClass() + " " + LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVIONGREAT)
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_resSkillsBack") + " " + charClass() + " " + LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP)
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buySkill") + " " + charClass() + " " + LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP_GREAT)
            {
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buySkillGreat") + " " + charClass() + " " + LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            }
            else
            if (SO_ItemsDB.usableItems[index].unique)
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.usableItems[i].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            else
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.usableItems[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
        }
        else if (tab == ShopTabs.Passives)
        {
            // Passives use the same price rule against passiveItems.
            if (SO_ItemsDB.passiveItems[index].unique)
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.passiveItems[i].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
            else
                ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.passiveItems[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
        }
    }
    /// <summary>
    /// Toggles or buys a pet, using the enum value from the row suffix. An owned pet becomes
    /// selected: the previously selected pet goes back to -1, the pet key of the current character
    /// points at this pet, and its value becomes 1. A selected pet is deselected, going back to -1
    /// with an empty pet key. An unowned pet opens the purchase confirmation at mobPrice.
    /// </summary>
    public void BuyPetButton()
    {
        string[] ext = EventSystem.current.currentSelectedGameObject.name.Split(new char[1] { '~' });
        int i = int.Parse(ext[ext.Length - 1]);
        index = i;

        // The enum value came from the row's position in AllPets.
        Mob item = PetsDB.Instance.GetPet((PetsDB.Pets)index).GetComponent<Mob>();
        if (FileBasedPrefs.GetInt(item.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) < 0)
        {
            // The pet string holds the full state key of the selected pet, so it can be written
            // directly to mark that pet as owned and unselected.
            if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0)) != string.Empty)
            {
                FileBasedPrefs.SetInt(FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0)), -1);
            }
            FileBasedPrefs.SetString("pet" + FileBasedPrefs.GetInt("curChar", 0), item.creatureID + FileBasedPrefs.GetInt("curChar", 0));
            FileBasedPrefs.SetInt(item.creatureID + FileBasedPrefs.GetInt("curChar", 0), 1);
            UpdateShopDisplay();
        }
        else if (FileBasedPrefs.GetInt(item.creatureID + FileBasedPrefs.GetInt("curChar", 0), 0) > 0)
        {
            FileBasedPrefs.SetInt(item.creatureID + FileBasedPrefs.GetInt("curChar", 0), -1);
            FileBasedPrefs.SetString("pet" + FileBasedPrefs.GetInt("curChar", 0), string.Empty);
            UpdateShopDisplay();
        }
        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + item.mobPrice + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
    }
    /// <summary>
    /// Makes the same three-way choice for each equipment type and class. An owned piece becomes
    /// equipped: the slot's current piece is stored back as negative durability, and the clicked
    /// one moves from -7 to 107. Clicking the equipped piece unequips it, from 107 back to -7.
    /// Anything else opens the purchase warning at PriceNormal / 10.
    /// </summary>
    public void BuyEquipmentButton()
    {
        string[] ext = EventSystem.current.currentSelectedGameObject.name.Split(new char[1] { '~' });
        int i = int.Parse(ext[ext.Length - 1]);
        index = i;
        switch (equipmentTab)
        {
            case equipmentTypes.Head:
            // The default case shares the Head branch, so an unexpected equipmentTab acts on the
            // helmet list.
            default:
                if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentHead[i].Name, 0) < 0)
                {
                    if (Head != null)
                    {
                        print("Old head: " + -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                        // An old equipped value v becomes -(v - 100), so 112 is stored as -12 and
                        // keeps its durability.
                        FileBasedPrefs.SetInt(Head.Name, -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                    }
                    Head = SO_ItemsDB.equipmentHead[i];
                    print("New head: " + (Mathf.Abs(FileBasedPrefs.GetInt(Head.Name, 0)) + 100));
                    // Mathf.Abs turns the owned value into durability before adding 100, so -7 is
                    // stored as 107.
                    FileBasedPrefs.SetInt(Head.Name, Mathf.Abs(FileBasedPrefs.GetInt(Head.Name, 0)) + 100);
                    UpdateShopDisplay();
                }
                else if (SO_ItemsDB.equipmentHead[i] == Head)
                {
                    FileBasedPrefs.SetInt(Head.Name, -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                    Head = null;
                    UpdateShopDisplay();
                }
                else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentHead[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                break;

            case equipmentTypes.Body:
                if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentBody[i].Name, 0) < 0)
                {
                    if (Body != null)
                    {
                        print("Old body: " + -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                        FileBasedPrefs.SetInt(Body.Name, -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                    }
                    Body = SO_ItemsDB.equipmentBody[i];
                    print("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(Body.Name, 0)) + 100));
                    FileBasedPrefs.SetInt(Body.Name, Mathf.Abs(FileBasedPrefs.GetInt(Body.Name, 0)) + 100);
                    UpdateShopDisplay();
                }
                else if (SO_ItemsDB.equipmentBody[i] == Body)
                {
                    FileBasedPrefs.SetInt(Body.Name, -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                    Body = null;
                    UpdateShopDisplay();
                }
                else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentBody[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                break;

            case equipmentTypes.Weapon:
                // The class is read at click time and must match the class the list was built for,
                // or the suffix would index the wrong array.
                switch (FindObjectOfType<ChoseCharsManager>().classIndex)
                {
                    case 0:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_WARRIOR[i].Name, 0) < 0)
                        {
                            if (Weapon_WARRIOR != null)
                            {
                                print("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                            }
                            Weapon_WARRIOR = SO_ItemsDB.equipmentWeapon_WARRIOR[i];
                            print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_WARRIOR[i] == Weapon_WARRIOR)
                        {
                            FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                            Weapon_WARRIOR = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_WARRIOR[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 1:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_ARCHER[i].Name, 0) < 0)
                        {
                            if (Weapon_ARCHER != null)
                            {
                                print("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_ARCHER.Name, -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                            }
                            Weapon_ARCHER = SO_ItemsDB.equipmentWeapon_ARCHER[i];
                            print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(Weapon_ARCHER.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_ARCHER[i] == Weapon_ARCHER)
                        {
                            FileBasedPrefs.SetInt(Weapon_ARCHER.Name, -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                            Weapon_ARCHER = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_ARCHER[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 2:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_WIZARD[i].Name, 0) < 0)
                        {
                            if (Weapon_WIZARD != null)
                            {
                                print("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_WIZARD.Name, -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                            }
                            Weapon_WIZARD = SO_ItemsDB.equipmentWeapon_WIZARD[i];
                            print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(Weapon_WIZARD.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_WIZARD[i] == Weapon_WIZARD)
                        {
                            FileBasedPrefs.SetInt(Weapon_WIZARD.Name, -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                            Weapon_WIZARD = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_WIZARD[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 3:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_HUNTER[i].Name, 0) < 0)
                        {
                            if (Weapon_HUNTER != null)
                            {
                                print("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_HUNTER.Name, -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                            }
                            Weapon_HUNTER = SO_ItemsDB.equipmentWeapon_HUNTER[i];
                            print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(Weapon_HUNTER.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_HUNTER[i] == Weapon_HUNTER)
                        {
                            FileBasedPrefs.SetInt(Weapon_HUNTER.Name, -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                            Weapon_HUNTER = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_HUNTER[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 4:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_BERSERKER[i].Name, 0) < 0)
                        {
                            if (Weapon_BERSERKER != null)
                            {
                                print("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                            }
                            Weapon_BERSERKER = SO_ItemsDB.equipmentWeapon_BERSERKER[i];
                            print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_BERSERKER[i] == Weapon_BERSERKER)
                        {
                            FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                            Weapon_BERSERKER = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_BERSERKER[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 5:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentWeapon_NECROMANCER[i].Name, 0) < 0)
                        {
                            if (Weapon_NECROMANCER != null)
                            {
                                print("Old Weapon: " + -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                            }
                            Weapon_NECROMANCER = SO_ItemsDB.equipmentWeapon_NECROMANCER[i];
                            print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, Mathf.Abs(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentWeapon_NECROMANCER[i] == Weapon_NECROMANCER)
                        {
                            FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                            Weapon_NECROMANCER = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_NECROMANCER[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                }
                break;
            case equipmentTypes.SecondWeapon:
                // There is no case 4 here, so a class 4 click does nothing.
                switch (FindObjectOfType<ChoseCharsManager>().classIndex)
                {
                    case 0:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_WARRIOR[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_WARRIOR != null)
                            {
                                print("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                            }
                            SecondWeapon_WARRIOR = SO_ItemsDB.equipmentSecondWeapon_WARRIOR[i];
                            print("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_WARRIOR[i] == SecondWeapon_WARRIOR)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                            SecondWeapon_WARRIOR = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_WARRIOR[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 1:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_ARCHER[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_ARCHER != null)
                            {
                                print("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                            }
                            SecondWeapon_ARCHER = SO_ItemsDB.equipmentSecondWeapon_ARCHER[i];
                            print("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_ARCHER[i] == SecondWeapon_ARCHER)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                            SecondWeapon_ARCHER = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_ARCHER[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 2:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_WIZARD[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_WIZARD != null)
                            {
                                print("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                            }
                            SecondWeapon_WIZARD = SO_ItemsDB.equipmentSecondWeapon_WIZARD[i];
                            print("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_WIZARD[i] == SecondWeapon_WIZARD)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                            SecondWeapon_WIZARD = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_WIZARD[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 3:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_HUNTER[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_HUNTER != null)
                            {
                                print("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                            }
                            SecondWeapon_HUNTER = SO_ItemsDB.equipmentSecondWeapon_HUNTER[i];
                            print("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_HUNTER[i] == SecondWeapon_HUNTER)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                            SecondWeapon_HUNTER = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_HUNTER[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                    case 5:
                        if (FileBasedPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[i].Name, 0) < 0)
                        {
                            if (SecondWeapon_NECROMANCER != null)
                            {
                                print("Old body: " + -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                                FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                            }
                            SecondWeapon_NECROMANCER = SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[i];
                            print("New body: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0)) + 100));
                            FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0)) + 100);
                            UpdateShopDisplay();
                        }
                        else if (SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[i] == SecondWeapon_NECROMANCER)
                        {
                            FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                            SecondWeapon_NECROMANCER = null;
                            UpdateShopDisplay();
                        }
                        else ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[i].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// Localized class name for the current class index, or '???' for any index outside 0 to 5.
    /// </summary>
    string charClass()
    {
        int curClass = FindObjectOfType<ChoseCharsManager>().classIndex;
        if (curClass == 0)
            return LanguageManager.Instance.GetTextValue("WARRIOR");
        else if (curClass == 1)
            return LanguageManager.Instance.GetTextValue("ARCHER");
        else if (curClass == 2)
            return LanguageManager.Instance.GetTextValue("WIZARD");
        else if (curClass == 3)
            return LanguageManager.Instance.GetTextValue("HUNTER");
        else if (curClass == 4)
            return LanguageManager.Instance.GetTextValue("BERSERKER");
        else if (curClass == 5)
            return LanguageManager.Instance.GetTextValue("NECROMANCER");
        return "???";
    }
    void OnDestroy()
    {
    }

    /// <summary>
    /// Shows the shared confirmation dialog with the given text in its first Text child. The action
    /// itself happens in WarningComplete, which reads index, tab and equipmentTab.
    /// </summary>
    public void ShowWarning(string text)
    {
        BuyWarning.SetActive(true);
        BuyWarning.GetComponentInChildren<Text>().text = text;
    }
    /// <summary>
    /// Confirms the pending action. With the Shop list open it buys the entry at index for the
    /// current tab. With the list closed it sells inventory slot index. Afterwards it refreshes the
    /// gems counter, closes the list unless a level item was bought, redraws the slots, and
    /// rebuilds a still-open list at the saved scroll offset.
    /// </summary>
    public void WarningComplete()
    {
        // Buying or selling is decided only by whether the Shop list is open, not by which handler
        // opened the dialog.
        if (Shop.activeInHierarchy)
        {
            if (tab == ShopTabs.Equipment)
            {
                switch (equipmentTab)
                {
                    case equipmentTypes.Head:
                    default:
                        if (Head != null)
                        {
                            print("Old head: " + -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                            FileBasedPrefs.SetInt(Head.Name, -(FileBasedPrefs.GetInt(Head.Name, 0) - 100));
                        }
                        // A purchase always stores maxDurability + 100 for the new piece, whatever
                        // its earlier stored value, so max 20 gives 120. It takes PriceNormal / 10
                        // gems.
                        Head = SO_ItemsDB.equipmentHead[index];
                        print("New head: " + (Mathf.Abs(FileBasedPrefs.GetInt(Head.Name, 0)) + 100));
                        FileBasedPrefs.SetInt(Head.Name, Head.maxDurability + 100);
                        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Head.PriceNormal / 10);
                        UpdateShopDisplay();
                        break;

                    case equipmentTypes.Body:
                        if (Body != null)
                        {
                            print("Old head: " + -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                            FileBasedPrefs.SetInt(Body.Name, -(FileBasedPrefs.GetInt(Body.Name, 0) - 100));
                        }
                        Body = SO_ItemsDB.equipmentBody[index];
                        print("New head: " + (Mathf.Abs(FileBasedPrefs.GetInt(Body.Name, 0)) + 100));
                        FileBasedPrefs.SetInt(Body.Name, Body.maxDurability + 100);
                        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Body.PriceNormal / 10);
                        UpdateShopDisplay();
                        break;

                    case equipmentTypes.Weapon:
                        // The class is read again at confirm time; for a class outside 0 to 5
                        // nothing is bought or charged.
                        switch (FindObjectOfType<ChoseCharsManager>().classIndex)
                        {
                            case 0:
                                if (Weapon_WARRIOR != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0) - 100));
                                }
                                Weapon_WARRIOR = SO_ItemsDB.equipmentWeapon_WARRIOR[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_WARRIOR.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(Weapon_WARRIOR.Name, Weapon_WARRIOR.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_WARRIOR.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 1:
                                if (Weapon_ARCHER != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_ARCHER.Name, -(FileBasedPrefs.GetInt(Weapon_ARCHER.Name, 0) - 100));
                                }
                                Weapon_ARCHER = SO_ItemsDB.equipmentWeapon_ARCHER[index];
                                print("New Weapon: " + Weapon_ARCHER.maxDurability + 100);
                                FileBasedPrefs.SetInt(Weapon_ARCHER.Name, Weapon_ARCHER.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_ARCHER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 2:
                                if (Weapon_WIZARD != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_WIZARD.Name, -(FileBasedPrefs.GetInt(Weapon_WIZARD.Name, 0) - 100));
                                }
                                Weapon_WIZARD = SO_ItemsDB.equipmentWeapon_WIZARD[index];
                                print("New Weapon: " + Weapon_WIZARD.maxDurability + 100);
                                FileBasedPrefs.SetInt(Weapon_WIZARD.Name, Weapon_WIZARD.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_WIZARD.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 3:
                                if (Weapon_HUNTER != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_HUNTER.Name, -(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0) - 100));
                                }
                                Weapon_HUNTER = SO_ItemsDB.equipmentWeapon_HUNTER[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_HUNTER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(Weapon_HUNTER.Name, Weapon_HUNTER.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_HUNTER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 4:
                                if (Weapon_BERSERKER != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, -(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0) - 100));
                                }
                                Weapon_BERSERKER = SO_ItemsDB.equipmentWeapon_BERSERKER[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_BERSERKER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(Weapon_BERSERKER.Name, Weapon_BERSERKER.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_BERSERKER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 5:
                                if (Weapon_NECROMANCER != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0) - 100));
                                }
                                Weapon_NECROMANCER = SO_ItemsDB.equipmentWeapon_NECROMANCER[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(Weapon_NECROMANCER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(Weapon_NECROMANCER.Name, Weapon_NECROMANCER.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - Weapon_NECROMANCER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                        }
                        break;
                    case equipmentTypes.SecondWeapon:
                        // There is no case 4 here either, matching the missing second weapon for
                        // that class.
                        switch (FindObjectOfType<ChoseCharsManager>().classIndex)
                        {
                            case 0:
                                if (SecondWeapon_WARRIOR != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0) - 100));
                                }
                                SecondWeapon_WARRIOR = SO_ItemsDB.equipmentSecondWeapon_WARRIOR[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WARRIOR.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_WARRIOR.Name, SecondWeapon_WARRIOR.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_WARRIOR.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 1:
                                if (SecondWeapon_ARCHER != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0) - 100));
                                }
                                SecondWeapon_ARCHER = SO_ItemsDB.equipmentSecondWeapon_ARCHER[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_ARCHER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_ARCHER.Name, SecondWeapon_ARCHER.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_ARCHER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 2:
                                if (SecondWeapon_WIZARD != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, -(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0) - 100));
                                }
                                SecondWeapon_WIZARD = SO_ItemsDB.equipmentSecondWeapon_WIZARD[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_WIZARD.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_WIZARD.Name, SecondWeapon_WIZARD.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_WIZARD.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 3:
                                if (SecondWeapon_HUNTER != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0) - 100));
                                }
                                SecondWeapon_HUNTER = SO_ItemsDB.equipmentSecondWeapon_HUNTER[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_HUNTER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_HUNTER.Name, SecondWeapon_HUNTER.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_HUNTER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                            case 5:
                                if (SecondWeapon_NECROMANCER != null)
                                {
                                    print("Old head: " + -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                                    FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0) - 100));
                                }
                                SecondWeapon_NECROMANCER = SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[index];
                                print("New Weapon: " + (Mathf.Abs(FileBasedPrefs.GetInt(SecondWeapon_NECROMANCER.Name, 0)) + 100));
                                FileBasedPrefs.SetInt(SecondWeapon_NECROMANCER.Name, SecondWeapon_NECROMANCER.maxDurability + 100);
                                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SecondWeapon_NECROMANCER.PriceNormal / 10);
                                UpdateShopDisplay();
                                break;
                        }
                        break;
                }
            }
            else if (tab == ShopTabs.Usables)
            {
                // These four item classes take effect at once through other managers and cost the
                // full PriceNormal. They are not added to the inventory, and their stored count is
                // not changed.
                if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVION)
                {
                    FindObjectOfType<PetUI_controller>().ResetCurrentPet();
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                }
                else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVIONGREAT)
                {
                    // ResetSkills receives the item's useSound and true; AddLvl and AddLvlGreat
                    // receive only the sound.
                    FindObjectOfType<ChoseCharsManager>().ResetSkills(SO_ItemsDB.usableItems[index].useSound, true);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                }
                else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP)
                {
                    FindObjectOfType<ChoseCharsManager>().AddLvl(SO_ItemsDB.usableItems[index].useSound);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                }
                else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP_GREAT)
                {
                    FindObjectOfType<ChoseCharsManager>().AddLvlGreat(SO_ItemsDB.usableItems[index].useSound);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                }
                else if (SO_ItemsDB.usableItems[index].unique)
                {
                    // Adding to items and raising the stored count together keep the count one
                    // above the copies held, as LoadBuyed expects.
                    SO_ItemsDB.items.Add(SO_ItemsDB.usableItems[index]);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal);
                    FileBasedPrefs.SetInt(SO_ItemsDB.usableItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.usableItems[index].Name, 0) + 1);
                }
                else
                {
                    SO_ItemsDB.items.Add(SO_ItemsDB.usableItems[index]);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.usableItems[index].PriceNormal / 10);
                    FileBasedPrefs.SetInt(SO_ItemsDB.usableItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.usableItems[index].Name, 0) + 1);
                }
            }
            else if (tab == ShopTabs.Passives)
            {
                if (SO_ItemsDB.passiveItems[index].unique)
                {
                    SO_ItemsDB.items.Add(SO_ItemsDB.passiveItems[index]);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.passiveItems[index].PriceNormal);
                    FileBasedPrefs.SetInt(SO_ItemsDB.passiveItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.passiveItems[index].Name, 0) + 1);
                }
                else
                {
                    SO_ItemsDB.items.Add(SO_ItemsDB.passiveItems[index]);
                    FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - SO_ItemsDB.passiveItems[index].PriceNormal / 10);
                    FileBasedPrefs.SetInt(SO_ItemsDB.passiveItems[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.passiveItems[index].Name, 0) + 1);
                }
            }
            else if (tab == ShopTabs.Pets)
            {
                // Pet purchase: it deselects any current pet, selects this one under the current
                // character's keys, and charges the full mobPrice.
                Mob item = PetsDB.Instance.GetPet((PetsDB.Pets)index).GetComponent<Mob>();
                if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0)) != string.Empty)
                {
                    FileBasedPrefs.SetInt(FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0)), -1);
                }
                FileBasedPrefs.SetString("pet" + FileBasedPrefs.GetInt("curChar", 0), item.creatureID + FileBasedPrefs.GetInt("curChar", 0));
                FileBasedPrefs.SetInt(item.creatureID + FileBasedPrefs.GetInt("curChar", 0), 1);
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - item.mobPrice);
                UpdateShopDisplay();
                // Refocuses after the rebuild, delayed so the destroyed rows are gone first.
                Invoke("GamepadShopSelection", 0.1f);
            }
        }
        else
        {
            // Selling refunds what buying cost: the full PriceNormal for unique items and a tenth
            // otherwise. The stored count drops by one but never below 1, so the item stays found,
            // and a stored 3 becomes 2.
            if (SO_ItemsDB.items[index].unique)
            {
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + SO_ItemsDB.items[index].PriceNormal);
                if (FileBasedPrefs.GetInt(SO_ItemsDB.items[index].Name, 0) > 1)
                    FileBasedPrefs.SetInt(SO_ItemsDB.items[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.items[index].Name, 0) - 1);
            }
            else
            {
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + SO_ItemsDB.items[index].PriceNormal / 10);
                if (FileBasedPrefs.GetInt(SO_ItemsDB.items[index].Name, 0) > 1)
                    FileBasedPrefs.SetInt(SO_ItemsDB.items[index].Name, FileBasedPrefs.GetInt(SO_ItemsDB.items[index].Name, 0) - 1);
            }
            // Removing the entry shifts later items down one slot; DrawSlots below redraws them.
            SO_ItemsDB.items.RemoveAt(index);
        }

        if (SFX)
        {
            SFX.PlaySFX(SfxBuyItem);
        }
        BuyWarning.SetActive(false);
        // Gem counts under 10 are printed plainly because the '0,0' format pads to two digits,
        // turning 5 into '05'. Larger values get group separators, so 12345 shows as '12,345' in
        // an English culture.
        FindObjectOfType<ChoseCharsManager>().GemsText.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0));
        // This short-circuits: the item class is read only when the list is open on Usables. The
        // list stays open only after an _ADD_XP or _ADD_XP_GREAT purchase; every other
        // confirmation, sales included, closes it.
        if (!(Shop.activeInHierarchy && tab == ShopTabs.Usables) || (SO_ItemsDB.usableItems[index].itemClass != ItemsClasses._ADD_XP && SO_ItemsDB.usableItems[index].itemClass != ItemsClasses._ADD_XP_GREAT))
            ShowShop(false);
        DrawSlots();
        // Saved after ShowShop may have reset containerY, so a list that is still open rebuilds at
        // its current scroll position.
        containerY = ScrollContentTransform.localPosition.y;
        // Rebuilt only when the list is still open, which after the check above happens only for a
        // level item purchase.
        if (Shop.gameObject.activeInHierarchy)
            UpdateShopDisplay();
    }
    /// <summary>
    /// Cancels whichever of the three dialogs is open. index keeps its value until the next click
    /// overwrites it.
    /// </summary>
    public void CloseWarning()
    {
        BuyWarning.SetActive(false);
        BuyGoldWarning.SetActive(false);
        BuyGoldByGemsWarning.SetActive(false);
        DrawSlots();
    }


    /// <summary>
    /// Opens the gold confirmation and redraws the screen behind it; the exchange itself happens in
    /// BuyGold.
    /// </summary>
    public void BuyGoldButton()
    {
        BuyGoldWarning.SetActive(true);
        UpdateShopDisplay();
    }

    /// <summary>
    /// Trades 100 gems for 15000 money and updates both counters in ChoseCharsManager, using the
    /// same formatting as WarningComplete. It does no balance check; on the crystal tab goldButton
    /// is enabled only with at least 100 gems.
    /// </summary>
    public void BuyGold()
    {
        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) - 100);
        FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) + 15000);
        FindObjectOfType<ChoseCharsManager>().GemsText.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0));
        FindObjectOfType<ChoseCharsManager>().CoinsText.text = FileBasedPrefs.GetInt("money", 0) < 10 ? FileBasedPrefs.GetInt("money", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money", 0));
        BuyGoldWarning.SetActive(false);
        UpdateShopDisplay();
        if (SFX)
        {
            SFX.PlaySFX(SfxGoldShop);
        }
    }

    /// <summary>
    /// Opens the gems-for-gold confirmation and redraws the screen behind it; the exchange happens
    /// in BuyGemsByGold.
    /// </summary>
    public void BuyGemsByGoldButton()
    {
        BuyGoldByGemsWarning.SetActive(true);
        UpdateShopDisplay();
    }

    /// <summary>
    /// Reverse exchange at a different rate: 15000 money gives 80 gems. goldToGemsButton is shown
    /// only with the Ultimate pref set, and enabled only with at least 15000 money.
    /// </summary>
    public void BuyGemsByGold()
    {
        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + 80);
        FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) - 15000);
        FindObjectOfType<ChoseCharsManager>().GemsText.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0));
        FindObjectOfType<ChoseCharsManager>().CoinsText.text = FileBasedPrefs.GetInt("money", 0) < 10 ? FileBasedPrefs.GetInt("money", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money", 0));
        BuyGoldByGemsWarning.SetActive(false);
        UpdateShopDisplay();
        if (SFX)
        {
            SFX.PlaySFX(SfxGoldShop);
        }
    }
}
