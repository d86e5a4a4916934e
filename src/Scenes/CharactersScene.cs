using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene "characters", between the base and the world map: ChoseCharsManager (class buttons,
/// the 54 Skill buttons, skill panel, points), ItemsShopManager (tabs, equipment slots, the
/// eight-slot stash, the shop list of BuyButton rows, the crystal shop with the gold exchange,
/// the confirmation windows), PetUI_controller on the pets' stats screen, Help, and the ItemsDB
/// the shop works on.
/// </summary>
public static class CharactersScene
{
    /// <summary>
    /// Skill nameIDs (prefs "skill_" + nameID) in ChoseCharsManager's order: class * 9 + kind * 3
    /// + n, kinds speed, strength, special; n follows the class's skill enums.
    /// </summary>
    static readonly string[] skillIDs =
    {
        "spdAtck", "spdAtckStun", "spdAtckDmg", "strAtck", "strAtck360", "strAtckRange", "block", "blockIron", "blockWalkable",
        "spdArch", "spdArchSpeed", "spdArchMulti", "strArch", "strAtckSniper", "strArchThrough", "spcArchHide", "spcArchRoll", "spcArchExpl",
        "wizFireball", "wizLightball", "wizLightblade", "wizShield", "wizControl", "wizPoison", "wizBlackFire", "wizHeal", "wizInferno",
        "huntAtckSpd", "huntAtckBlood", "huntAtckRange", "huntArchMain", "huntArchMulti", "huntArchStun", "huntSpecStep", "huntSpecThrow", "huntSpecSign",
        "bersAtckStun", "bersAtckDefence", "bersAtckBloodMP", "bersStrRotate", "bersStrRandom", "bersStrRangeOnce", "bersSpecAngry", "bersSpecMad", "bersSpecBloodHP",
        "necrSpd_DarkSphere", "necrSpd_Flame", "necrSpd_Soul", "necrStr_Spawner", "necrStr_Blood", "necrStr_Ress", "necrSpec_Skeletons", "necrSpec_Archers", "necrSpec_Zombies",
    };

    /// <summary>
    /// The skills a class starts with at level 1 (the ones the saves default to 1).
    /// </summary>
    static readonly string[] defaultSkills =
    {
        "block", "spdAtck", "strAtck", "spdArch", "strArch", "spcArchHide", "wizBlackFire", "wizFireball", "wizShield",
        "huntArchMain", "huntAtckSpd", "huntSpecStep", "bersAtckStun", "bersStrRotate", "bersSpecAngry",
        "necrSpd_DarkSphere", "necrStr_Spawner", "necrSpec_Skeletons",
    };

    static readonly string[] classNames = { "WARRIOR", "ARCHER", "WIZARD", "HUNTER", "BERSERKER", "NECROMANCER" };

    public static void Build()
    {
        SceneKit.EventSystem();
        SceneKit.KeyBinding();
        Object.Instantiate(Resources.Load("ItemsDB")).name = "ItemsDB";

        GameObject canvas = SceneKit.Canvas();
        Transform ui = canvas.transform;

        ChoseCharsManager chars = SceneKit.Add<ChoseCharsManager>(SceneKit.Object("ChoseCharsManager"));
        ItemsShopManager shop = SceneKit.Add<ItemsShopManager>(SceneKit.Object("ItemsShopManager"));

        Characters(chars, ui);
        Shop(shop, ui);
        Pets(shop);
        SceneKit.Help(ui, "help_2");
        SceneKit.Fading();
    }

    static void Characters(ChoseCharsManager chars, Transform ui)
    {
        chars.CoinsText = SceneKit.Text(ui, "CoinsText");
        chars.GemsText = SceneKit.Text(ui, "GemsText");

        GameObject classes = SceneKit.UI(ui, "Classes");
        chars.classButtons = new Button[classNames.Length];
        chars.classBuildings = new string[] { "war", "arch", "wzrd", "hunt", "bers", "necr" };
        for (int i = 0; i < classNames.Length; i++)
        {
            int index = i;
            chars.classButtons[i] = SceneKit.Button(classes.transform, "Button" + classNames[i], () => chars.ChoseClass(index), classNames[i]);
        }
        chars.classTitle = SceneKit.Text(ui, "ClassTitle");
        chars.pointsText = SceneKit.Text(ui, "SkillPoints");

        GameObject skills = SceneKit.UI(ui, "Skills");
        chars.skills = new Skill[skillIDs.Length];
        for (int i = 0; i < skillIDs.Length; i++)
        {
            int index = i;
            Button button = SceneKit.Button(skills.transform, "Skill_" + skillIDs[i], () => chars.SelectSkill(index));
            button.transform.localPosition = new Vector3(-200f + 100f * (i % 3), 200f - 100f * (i % 9 / 3), 0f);
            Skill skill = SceneKit.Add<Skill>(button);
            skill.nameID = skillIDs[i];
            skill.icon = SceneKit.Blank;
            skill._default = System.Array.IndexOf(defaultSkills, skillIDs[i]) >= 0;
            UpgradeClass upgrade = new UpgradeClass();
            upgrade.valueDefault = 10f;
            upgrade.valuePerLvl = 4f;
            upgrade.percents = true;
            upgrade.id = "dmg";
            skill.upgrades.Add(SceneKit.Defaults(upgrade));
            chars.skills[i] = skill;
        }
        GameObject panel = SceneKit.Panel(ui, "SkillPanel");
        chars.skillTitle = SceneKit.Text(panel.transform, "SkillTitle");
        chars.skillDescription = SceneKit.Text(panel.transform, "SkillDescription");
        chars.skillUpgrade = SceneKit.Text(panel.transform, "SkillUpgrade");
        chars.upgradeButton = SceneKit.Button(panel.transform, "ButtonUpgradeSkill", chars.UpgradeSkill, "ui_updBut");

        SceneKit.Button(ui, "ButtonNext", chars.ButNext, "ui_worldMap");
        SceneKit.Button(ui, "ButtonBack", chars.ButBack, "ui_toBase");
    }

    static void Shop(ItemsShopManager shop, Transform ui)
    {
        GameObject root = SceneKit.UI(ui, "Shop");
        Transform s = root.transform;
        shop.BuyButtonGO = Prefabs.BuyButton;
        shop.Title = SceneKit.Text(s, "ShopTitle");
        shop.BuyGemsAdsWarn = SceneKit.Text(SceneKit.Panel(s, "ShopNote").transform, "ShopNoteText");

        // Tabs: equipment, usables, passives, pets, crystals.
        string[] tabKeys = { "ui_shopEquipment", "ui_shopUsables", "ui_shopPassives", "ui_shopPets", "ui_buyGems" };
        string[] tabNames = { "TabEquipment", "TabUsables", "TabPassives", "TabPets", "TabCrystals" };
        shop.tabs = new Image[tabKeys.Length];
        for (int i = 0; i < tabKeys.Length; i++)
        {
            int index = i;
            shop.tabs[i] = SceneKit.Button(s, tabNames[i], () => shop.TabButton(index), tabKeys[i]).image;
        }
        shop.NewUsables = SceneKit.Text(shop.tabs[1].transform, "NewUsables", "!");

        // Equipment slots: icon, durability, "new" badge (children 0, 1, 2). They stay on screen
        // beside every tab (the shop redraws them whenever its list closes).
        shop.EquipmentShopScreen = SceneKit.Panel(s, "EquipmentScreen");
        GameObject equipment = SceneKit.UI(s, "EquipmentSlots");
        string[] slotNames = { "Head", "Body", "Weapon", "SecondWeapon" };
        GameObject[] slotButtons = new GameObject[4];
        GameObject[] defaultIcons = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            Button slot = SceneKit.Button(equipment.transform, "Button" + slotNames[i], () => shop.ShowEquipmentShop(index));
            SceneKit.Image(slot.transform, "Icon");
            SceneKit.Text(slot.transform, "Durability");
            SceneKit.Image(slot.transform, "New");
            slotButtons[i] = slot.gameObject;
            defaultIcons[i] = SceneKit.Image(equipment.transform, slotNames[i] + "DefaultIcon").gameObject;
            defaultIcons[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
        }
        shop.HeadButton = slotButtons[0];
        shop.BodyButton = slotButtons[1];
        shop.WeaponButton = slotButtons[2];
        shop.SecondWeaponButton = slotButtons[3];
        shop.HeadDefaultIcon = defaultIcons[0];
        shop.BodyDefaultIcon = defaultIcons[1];
        shop.WeaponDefaultIcon = defaultIcons[2];
        shop.SecondDefaultIcon = defaultIcons[3];

        // The stash of eight slots.
        shop.InventorySlotsScreen = SceneKit.Panel(s, "InventorySlots");
        shop.slots = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            int index = i;
            shop.slots[i] = SceneKit.Button(shop.InventorySlotsScreen.transform, "Slot" + i, () => shop.SlotBut(index));
            SceneKit.Image(shop.slots[i].transform, "Icon");
        }

        // The list of items, equipment or pets.
        shop.Shop = SceneKit.Panel(s, "ShopList");
        shop.ScrollContentTransform = SceneKit.Rect(SceneKit.UI(shop.Shop.transform, "Content"));
        shop.ScrollShop = SceneKit.Scrollbar(shop.Shop.transform, "ShopScrollbar");
        shop.ScrollDescr = SceneKit.Scrollbar(shop.Shop.transform, "DescriptionScrollbar");
        SceneKit.Button(shop.Shop.transform, "ButtonShopClose", () => shop.ShowShop(false), "ui_close");

        // The crystal shop: gold for gems, gems for gold (Ultimate), and the store's offers
        // (real-money offers exist on the mobile builds only).
        shop.CrystalShop = SceneKit.Panel(s, "CrystalShop");
        shop.CrystalsContentTransform = SceneKit.Rect(SceneKit.UI(shop.CrystalShop.transform, "Content"));
        shop.goldButton = SceneKit.Button(shop.CrystalsContentTransform, "ButtonBuyGold", shop.BuyGoldButton, "ui_buyGold");
        shop.goldToGemsButton = SceneKit.Button(shop.CrystalsContentTransform, "ButtonBuyGemsByGold", shop.BuyGemsByGoldButton, "ui_buyGems");
        for (int i = 0; i < 2; i++)
        {
            Button offer = SceneKit.Button(shop.CrystalsContentTransform, "GemsOffer" + i);
            IAP_localizedPrice price = SceneKit.Add<IAP_localizedPrice>(offer);
            price.id = "gems_" + (i + 1);
            SceneKit.Add<PlatformTool>(offer).Android = true;
        }
        shop.ScrollGems = SceneKit.Scrollbar(shop.CrystalShop.transform, "GemsScrollbar");
        shop.rewardedCompleted = SceneKit.Button(shop.CrystalShop.transform, "ButtonRewarded");
        shop.DiscountText = SceneKit.Text(shop.CrystalShop.transform, "DiscountText").gameObject;
        shop.FreeText = SceneKit.Text(shop.CrystalShop.transform, "FreeText").gameObject;
        shop.DisabledText = SceneKit.Text(shop.CrystalShop.transform, "DisabledText").gameObject;
        shop.FreeGemsText = SceneKit.Text(shop.CrystalShop.transform, "FreeGemsText").gameObject;
        shop.DisabledGemsText = SceneKit.Text(shop.CrystalShop.transform, "DisabledGemsText").gameObject;

        // Confirmations.
        shop.BuyWarning = SceneKit.Window(s, "BuyWarning", null, true);
        SceneKit.Button(shop.BuyWarning.transform, "ButtonBuyConfirm", shop.WarningComplete, "ui_yes");
        SceneKit.Button(shop.BuyWarning.transform, "ButtonBuyCancel", shop.CloseWarning, "ui_no");
        shop.BuyGoldWarning = SceneKit.Window(s, "BuyGoldWarning", "ui_buyGold", true);
        SceneKit.Button(shop.BuyGoldWarning.transform, "ButtonBuyGoldConfirm", shop.BuyGold, "ui_yes");
        SceneKit.Button(shop.BuyGoldWarning.transform, "ButtonBuyGoldCancel", shop.CloseWarning, "ui_no");
        shop.BuyGoldByGemsWarning = SceneKit.Window(s, "BuyGemsWarning", "ui_buyGems");
        SceneKit.Button(shop.BuyGoldByGemsWarning.transform, "ButtonBuyGemsConfirm", shop.BuyGemsByGold, "ui_yes");
        SceneKit.Button(shop.BuyGoldByGemsWarning.transform, "ButtonBuyGemsCancel", shop.CloseWarning, "ui_no");

        // The stats screen of the pets tab, found by the shop when it wakes.
        shop.PetStatsScreen = SceneKit.Panel(s, "PetStatsScreen");
    }

    /// <summary>
    /// PetUI_controller beside the shop (which finds it on every tab) over the pets' stats screen:
    /// per stat (hp, damage, speed) a row with value, percent, price, "+", slider and upgrade
    /// button; the rows' panel is what SelectPet shows and hides (stats_value[0].transform.parent.parent).
    /// </summary>
    static void Pets(ItemsShopManager shop)
    {
        Transform screen = shop.PetStatsScreen.transform;
        PetUI_controller pets = SceneKit.Add<PetUI_controller>(shop);
        pets.icon = SceneKit.Image(screen, "PetIcon");
        pets.lvl = SceneKit.Text(screen, "PetLevel");
        pets.Title = SceneKit.Text(screen, "PetTitle");
        GameObject stats = SceneKit.UI(screen, "PetStats");
        pets.stats_value = new Text[3];
        pets.stats_percent = new Text[3];
        pets.stats_price = new Text[3];
        pets.stats_plus = new Text[3];
        pets.stats_slider = new Slider[3];
        pets.upd_buttons = new Button[3];
        string[] statNames = { "Hp", "Damage", "Speed" };
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            Transform row = SceneKit.UI(stats.transform, "Pet" + statNames[i]).transform;
            pets.stats_value[i] = SceneKit.Text(row, "Value");
            pets.stats_percent[i] = SceneKit.Text(row, "Percent");
            pets.stats_price[i] = SceneKit.Text(row, "Price");
            pets.stats_plus[i] = SceneKit.Text(row, "Plus");
            pets.stats_slider[i] = SceneKit.Slider(row, "Slider", 0f, 49f);
            pets.upd_buttons[i] = SceneKit.Button(row, "ButtonPetUpgrade" + statNames[i], () => pets.Upd(index));
        }
        SceneKit.Button(screen, "ButtonPetsList", shop.ShowPetsList, "ui_shopPets");
    }
}
