/*
 * Builds the characters scene in code. Build makes the event system and key binding, puts a copy
 * of the ItemsDB resource in the scene, and creates ChoseCharsManager and ItemsShopManager on
 * objects of their own, which Characters, Shop and Pets then fill. Skill buttons come from three
 * static tables joined by nameID, so every entry of skillIDs must be a key of upgrades. Tiers
 * turns a level formula into 26 ready texts per language, while Percent and Whole only record a
 * start value and a gain. Pets must follow Shop, which creates the stats screen Pets builds on.
 */
using System.Collections.Generic;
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

    /// <summary>
    /// What a level of each skill changes, as Controller and Creature compute it from the level:
    /// the language id after "skillUI_", the value at level 0 and its gain a level (every step
    /// levels); values that move by tiers or are capped are spelt out level by level.
    /// </summary>
    static readonly Dictionary<string, UpgradeClass[]> upgrades = new Dictionary<string, UpgradeClass[]>
    {
        { "spdAtck", new[] { Percent("dmg", 0, 3) } },
        { "spdAtckStun", new[] { Percent("dmg", 0, 3) } },
        { "spdAtckDmg", new[] { Percent("dmg", 0, 3), Whole("chance", 15, 1) } },
        { "strAtck", new[] { Percent("dmg", 35, 5) } },
        { "strAtck360", new[] { Whole("hpOfFoe", 1, 50, 5), Whole("chance", 20, 1) } },
        { "strAtckRange", new[] { Percent("armor", 10, 2), Whole("chance", 10, 1), Whole("count", 1, 1, 4) } },
        { "block", new[] { Tiers(l => System.Math.Min(85 + l, 100), "{0}% of the blow blocked", "{0}% удара блокируется"), Whole("mirror", 25, 2) } },
        { "blockIron", new[] { Whole("blocked", 75, 1) } },
        { "blockWalkable", new[] { Whole("blocked", 65, 1), Tiers(l => 0.5f + 0.1f * l, "{0:0.#} health a second", "{0:0.#} здоровья в секунду"), Whole("spd", 50, 10 / 3f), Whole("chance", 25, 1) } },
        { "spdArch", new[] { Percent("dmg", 0, 5) } },
        { "spdArchSpeed", new[] { Percent("dmg", 0, 3), Whole("spd", 110, 5.5f) } },
        { "spdArchMulti", new[] { Percent("dmg", 0, 3), Tiers(l => l < 10 ? 3 : l < 20 ? 5 : 7, "arrows: {0}", "стрел: {0}") } },
        { "strArch", new[] { Percent("dmg", 0, 5) } },
        { "strAtckSniper", new[] { Percent("dmg", 0, 3) } },
        { "strArchThrough", new[] { Percent("dmg", 0, 3), Whole("count", 2, 1, 2) } },
        { "spcArchHide", new[] { Whole("spd", 35, 3), Whole("chance", 23, 2) } },
        { "spcArchRoll", new[] { Whole("dist", 100, 6) } },
        { "spcArchExpl", new[] { Percent("radius", 0, 5), Whole("chance", 0, 2.5f) } },
        { "wizFireball", new[] { Percent("dmg", 0, 5) } },
        { "wizLightball", new[] { Percent("dmg", 0, 5) } },
        { "wizLightblade", new[] { Percent("dmg", 0, 5) } },
        { "wizShield", new[] { Whole("blocked", 15, 10) } },
        { "wizControl", new[] { Whole("time", 8, 1), Whole("chance", 3, 1) } },
        { "wizPoison", new[] { Tiers(l => (float)System.Math.Sqrt(12 + 2 * l), "radius {0:0.#}", "радиус {0:0.#}") } },
        { "wizBlackFire", new[] { Whole("dmgShare", 30, 10) } },
        { "wizHeal", new[] { Tiers(l => l, "+{0} health", "+{0} здоровья") } },
        { "wizInferno", new[] { Percent("dmg", 0, 10), Tiers(l => 3 + 0.05f * l, "radius {0:0.##}", "радиус {0:0.##}") } },
        { "huntAtckSpd", new[] { Percent("dmg", 0, 5) } },
        { "huntAtckBlood", new[] { Percent("dmg", 0, 3), Whole("chance", 70, 1), Whole("hpOfFoe", 20, 1) } },
        { "huntAtckRange", new[] { Percent("dmg", 0, 5), Whole("dist", 115, 3), Whole("chance", 20, 1) } },
        { "huntArchMain", new[] { Percent("dmg", 0, 3) } },
        { "huntArchMulti", new[] { Percent("dmg", 0, 2), Whole("count", 2, 1, 8) } },
        { "huntArchStun", new[] { Percent("dmg", 0, 2.5f), Whole("chance", 60, 1) } },
        { "huntSpecStep", new[] { Whole("dist", 100, 6) } },
        { "huntSpecThrow", new[] { Whole("dmgShare", 50, 5), Tiers(l => l < 5 ? 3 : l < 10 ? 5 : l < 15 ? 7 : l < 20 ? 9 : 11, "knives: {0}", "ножей: {0}") } },
        { "huntSpecSign", new[] { Percent("radius", 0, 10), Percent("dmg", 20, 3) } },
        { "bersAtckStun", new[] { Percent("dmg", 0, 5), Whole("chance", 15, 3) } },
        { "bersAtckDefence", new[] { Percent("dmg", 0, 4), Whole("chance", 15, 3) } },
        { "bersAtckBloodMP", new[] { Percent("dmg", 0, 6), Whole("mpShare", 5, 2) } },
        { "bersStrRotate", new[] { Whole("dmgShare", 30, 5), Whole("spd", 35, 2) } },
        { "bersStrRandom", new[] { Percent("dmg", 0, 5), Percent("radius", 0, 5) } },
        { "bersStrRangeOnce", new[] { Percent("dmg", 25, 5), Whole("dist", 108, 2) } },
        { "bersSpecAngry", new[] { Percent("dmg", 20, 1), Tiers(l => 6 + 0.2f * l, "{0:0.#} sec.", "{0:0.#} сек.") } },
        { "bersSpecMad", new[] { Percent("dmg", 30, 2), Tiers(l => 6 + 0.2f * l, "{0:0.#} sec.", "{0:0.#} сек.") } },
        { "bersSpecBloodHP", new[] { Whole("hpOfFoe", 5, 1), Whole("chance", 8, 2), Tiers(l => 6 + 0.3f * l, "{0:0.#} sec.", "{0:0.#} сек.") } },
        { "necrSpd_DarkSphere", new[] { Tiers(l => ((1 + 0.02f * l) * (1 + 0.02f * l) - 1) * 100, "+{0:0}% damage", "+{0:0}% урона"), Whole("chance", 3, 0.5f) } },
        { "necrSpd_Flame", new[] { Percent("dmg", 0, 3), Whole("drain", 6, 1) } },
        { "necrSpd_Soul", new[] { Percent("dmg", 0, 3), Tiers(l => l == 25 ? 3 : l >= 12 ? 2 : 1, "souls: {0}", "душ: {0}") } },
        { "necrStr_Spawner", new[] { Tiers(l => 4.5f + 0.5f * l, "{0:0.#} sec.", "{0:0.#} сек.") } },
        { "necrStr_Blood", new[] { Tiers(l => 8 + 0.5f * l, "{0:0.#} sec.", "{0:0.#} сек.") } },
        { "necrStr_Ress", new[] { Tiers(l => 7 + 0.5f * l, "{0:0.#} sec.", "{0:0.#} сек.") } },
        { "necrSpec_Skeletons", new[] { Tiers(l => l >= 25 ? 6 : l >= 18 ? 5 : l >= 10 ? 4 : l >= 4 ? 3 : l >= 2 ? 2 : 1, "skeletons: {0}", "скелетов: {0}") } },
        { "necrSpec_Archers", new[] { Tiers(l => l >= 25 ? 5 : l >= 20 ? 4 : l >= 12 ? 3 : l >= 5 ? 2 : 1, "archers: {0}", "лучников: {0}") } },
        { "necrSpec_Zombies", new[] { Tiers(l => l >= 20 ? 3 : l >= 12 ? 2 : 1, "zombies: {0}", "зомби: {0}") } },
    };

    /// <summary>
    /// Sets percents to true and leaves step at UpgradeClass's own default. For example, strAtck's
    /// Percent("dmg", 35, 5) records 35 at level 0 and a gain of 5.
    /// </summary>
    static UpgradeClass Percent(string id, float at0, float perLvl) => new UpgradeClass { id = id, valueDefault = at0, valuePerLvl = perLvl, percents = true };

    /// <summary>
    /// step defaults to 1. strAtckRange's count uses Whole("count", 1, 1, 4), a gain of 1 every
    /// four levels, and huntArchMulti's count uses a step of 8.
    /// </summary>
    static UpgradeClass Whole(string id, float at0, float perLvl, int step = 1) => new UpgradeClass { id = id, valueDefault = at0, valuePerLvl = perLvl, step = step };

    /// <summary>
    /// Runs the formula for levels 0 to 25 and stores the formatted text in both languages. For
    /// example, spdArchMulti at level 15 falls in the l &lt; 20 tier, giving "arrows: 5", and block
    /// at level 20 gives Math.Min(105, 100) = 100.
    /// </summary>
    static UpgradeClass Tiers(System.Func<int, float> value, string en, string ru)
    {
        // Both arrays hold 26 entries, indices 0 to 25, so a level above 25 has no text.
        UpgradeClass upgrade = new UpgradeClass { Custom_EN = new string[26], Custom_RU = new string[26] };
        for (int lvl = 0; lvl <= 25; lvl++)
        {
            // string.Format uses the current culture here, so "{0:0.#}" writes that culture's
            // decimal separator. bersSpecAngry at level 5 gives 6 + 0.2 * 5 = 7, shown as "7 sec."
            // because 0.# drops a zero decimal.
            upgrade.Custom_EN[lvl] = string.Format(en, value(lvl));
            // The formula runs once per language. necrSpd_DarkSphere at level 10 computes (1.2 *
            // 1.2 - 1) * 100 = 44, giving "+44% damage", and necrSpec_Skeletons at level 12 falls
            // in the l >= 10 tier, giving "skeletons: 4".
            upgrade.Custom_RU[lvl] = string.Format(ru, value(lvl));
        }
        return upgrade;
    }

    /// <summary>
    /// The order must match chars.classBuildings and the nine-skill blocks of skillIDs. For
    /// example, index 2 goes with building "wzrd" and skills 18 to 26. Each name is also its
    /// button's text key.
    /// </summary>
    static readonly string[] classNames = { "WARRIOR", "ARCHER", "WIZARD", "HUNTER", "BERSERKER", "NECROMANCER" };

    public static void Build()
    {
        SceneKit.EventSystem();
        SceneKit.KeyBinding();
        // Instantiate appends "(Clone)" to the copy's name, so it is renamed to exactly "ItemsDB".
        // A missing resource makes Resources.Load return null and Instantiate throw.
        Object.Instantiate(Resources.Load("ItemsDB")).name = "ItemsDB";

        GameObject canvas = SceneKit.Canvas();
        Transform ui = canvas.transform;

        ChoseCharsManager chars = SceneKit.Add<ChoseCharsManager>(SceneKit.Object("ChoseCharsManager"));
        ItemsShopManager shop = SceneKit.Add<ItemsShopManager>(SceneKit.Object("ItemsShopManager"));

        Characters(chars, ui);
        Shop(shop, ui);
        // Pets must come after Shop, because it reads shop.PetStatsScreen, which Shop creates
        // last.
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
        // This array runs parallel to classNames: class i goes with building classBuildings[i].
        // These ids are the same ones BaseScene gives its buildings.
        chars.classBuildings = new string[] { "war", "arch", "wzrd", "hunt", "bers", "necr" };
        for (int i = 0; i < classNames.Length; i++)
        {
            // Each pass takes its own copy, so each button passes its own class index to
            // ChoseClass rather than the loop's final value.
            int index = i;
            chars.classButtons[i] = SceneKit.Button(classes.transform, "Button" + classNames[i], () => chars.ChoseClass(index), classNames[i]);
        }
        chars.classTitle = SceneKit.Text(ui, "ClassTitle");
        chars.pointsText = SceneKit.Text(ui, "SkillPoints");

        GameObject skills = SceneKit.UI(ui, "Skills");
        // There is one Skill per skillIDs entry, 54 in all, and the index a button passes to
        // SelectSkill is also its place in chars.skills.
        chars.skills = new Skill[skillIDs.Length];
        for (int i = 0; i < skillIDs.Length; i++)
        {
            int index = i;
            Button button = SceneKit.Button(skills.transform, "Skill_" + skillIDs[i], () => chars.SelectSkill(index));
            // Column is i % 3 and row is (i % 9) / 3, so every class's nine skills share the same
            // 3 by 3 grid. For example, i = 22 (wizControl) and i = 4 (strAtck360) both sit at
            // (-100, 100).
            button.transform.localPosition = new Vector3(-200f + 100f * (i % 3), 200f - 100f * (i % 9 / 3), 0f);
            Skill skill = SceneKit.Add<Skill>(button);
            skill.nameID = skillIDs[i];
            skill.icon = SceneKit.Blank;
            // A skill is default when its nameID appears anywhere in defaultSkills; the order of
            // that list plays no part.
            skill._default = System.Array.IndexOf(defaultSkills, skillIDs[i]) >= 0;
            // The lookup throws KeyNotFoundException for an id missing from upgrades. Each entry
            // passes through SceneKit.Defaults on its way into skill.upgrades.
            foreach (UpgradeClass upgrade in upgrades[skillIDs[i]])
            {
                skill.upgrades.Add(SceneKit.Defaults(upgrade));
            }
            chars.skills[i] = skill;
        }
        GameObject panel = SceneKit.Panel(ui, "SkillPanel");
        chars.skillTitle = SceneKit.Text(panel.transform, "SkillTitle");
        chars.skillDescription = SceneKit.Text(panel.transform, "SkillDescription");
        chars.skillUpgrade = SceneKit.Text(panel.transform, "SkillUpgrade");
        // The panel's three texts are ChoseCharsManager fields, and its button calls
        // chars.UpgradeSkill.
        chars.upgradeButton = SceneKit.Button(panel.transform, "ButtonUpgradeSkill", chars.UpgradeSkill, "ui_updBut");

        // ButNext carries the world-map label and ButBack the to-base label.
        SceneKit.Button(ui, "ButtonNext", chars.ButNext, "ui_worldMap");
        SceneKit.Button(ui, "ButtonBack", chars.ButBack, "ui_toBase");
    }

    static void Shop(ItemsShopManager shop, Transform ui)
    {
        GameObject root = SceneKit.UI(ui, "Shop");
        Transform s = root.transform;
        // BuyButtonGO is the prefab for the rows of the shop list.
        shop.BuyButtonGO = Prefabs.BuyButton;
        shop.Title = SceneKit.Text(s, "ShopTitle");
        // The note's panel is not stored; only its text is, as BuyGemsAdsWarn.
        shop.BuyGemsAdsWarn = SceneKit.Text(SceneKit.Panel(s, "ShopNote").transform, "ShopNoteText");

        // Tabs: equipment, usables, passives, pets, crystals.
        string[] tabKeys = { "ui_shopEquipment", "ui_shopUsables", "ui_shopPassives", "ui_shopPets", "ui_buyGems" };
        // tabKeys and tabNames are parallel. The index sent to TabButton follows their order, from
        // 0 for equipment to 4 for crystals, and shop.tabs keeps each button's Image.
        string[] tabNames = { "TabEquipment", "TabUsables", "TabPassives", "TabPets", "TabCrystals" };
        shop.tabs = new Image[tabKeys.Length];
        for (int i = 0; i < tabKeys.Length; i++)
        {
            int index = i;
            shop.tabs[i] = SceneKit.Button(s, tabNames[i], () => shop.TabButton(index), tabKeys[i]).image;
        }
        // The "!" marker is made on tab 1, the usables tab.
        shop.NewUsables = SceneKit.Text(shop.tabs[1].transform, "NewUsables", "!");

        // Equipment slots: icon, durability, "new" badge (children 0, 1, 2). They stay on screen
        // beside every tab (the shop redraws them whenever its list closes).
        shop.EquipmentShopScreen = SceneKit.Panel(s, "EquipmentScreen");
        GameObject equipment = SceneKit.UI(s, "EquipmentSlots");
        // Slot indices 0 to 3, in this order, are both the argument of ShowEquipmentShop and the
        // order of the fields assigned after the loop.
        string[] slotNames = { "Head", "Body", "Weapon", "SecondWeapon" };
        GameObject[] slotButtons = new GameObject[4];
        GameObject[] defaultIcons = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            Button slot = SceneKit.Button(equipment.transform, "Button" + slotNames[i], () => shop.ShowEquipmentShop(index));
            // These three must stay first and in this order; any further child has to be added
            // after them to keep their indices.
            SceneKit.Image(slot.transform, "Icon");
            SceneKit.Text(slot.transform, "Durability");
            SceneKit.Image(slot.transform, "New");
            slotButtons[i] = slot.gameObject;
            // The default icon is made under EquipmentSlots beside the button, not under it, and
            // drawn at 0.3 alpha.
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
        // Makes eight slot buttons, each with an Icon image and each passing its own index, 0 to
        // 7, to SlotBut.
        shop.slots = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            int index = i;
            shop.slots[i] = SceneKit.Button(shop.InventorySlotsScreen.transform, "Slot" + i, () => shop.SlotBut(index));
            SceneKit.Image(shop.slots[i].transform, "Icon");
        }

        // The list of items, equipment or pets.
        shop.Shop = SceneKit.Panel(s, "ShopList");
        // The RectTransform of Content is kept as ScrollContentTransform. Two scrollbars follow,
        // one for the list and one for descriptions.
        shop.ScrollContentTransform = SceneKit.Rect(SceneKit.UI(shop.Shop.transform, "Content"));
        shop.ScrollShop = SceneKit.Scrollbar(shop.Shop.transform, "ShopScrollbar");
        shop.ScrollDescr = SceneKit.Scrollbar(shop.Shop.transform, "DescriptionScrollbar");
        SceneKit.Button(shop.Shop.transform, "ButtonShopClose", () => shop.ShowShop(false), "ui_close");

        // The crystal shop: gold for gems, gems for gold (Ultimate), and the store's offers
        // (real-money offers exist on the mobile builds only).
        shop.CrystalShop = SceneKit.Panel(s, "CrystalShop");
        shop.CrystalsContentTransform = SceneKit.Rect(SceneKit.UI(shop.CrystalShop.transform, "Content"));
        // The gold and gold-to-gems buttons sit in the same Content, ahead of the offers.
        shop.goldButton = SceneKit.Button(shop.CrystalsContentTransform, "ButtonBuyGold", shop.BuyGoldButton, "ui_buyGold");
        shop.goldToGemsButton = SceneKit.Button(shop.CrystalsContentTransform, "ButtonBuyGemsByGold", shop.BuyGemsByGoldButton, "ui_buyGems");
        // Two offers get the ids gems_1 and gems_2 for IAP_localizedPrice, and
        // PlatformTool.Android is set on each. These buttons are given no click action here.
        for (int i = 0; i < 2; i++)
        {
            Button offer = SceneKit.Button(shop.CrystalsContentTransform, "GemsOffer" + i);
            IAP_localizedPrice price = SceneKit.Add<IAP_localizedPrice>(offer);
            price.id = "gems_" + (i + 1);
            SceneKit.Add<PlatformTool>(offer).Android = true;
        }
        shop.ScrollGems = SceneKit.Scrollbar(shop.CrystalShop.transform, "GemsScrollbar");
        shop.rewardedCompleted = SceneKit.Button(shop.CrystalShop.transform, "ButtonRewarded");
        // The five texts are stored as their GameObjects rather than as Text components.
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
        // Six arrays of three, all indexed by stat: 0 for Hp, 1 for Damage, 2 for Speed, the same
        // index Upd receives.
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
            // Each row is made under PetStats and holds its texts itself, so
            // stats_value[0].transform.parent.parent is the PetStats object.
            Transform row = SceneKit.UI(stats.transform, "Pet" + statNames[i]).transform;
            pets.stats_value[i] = SceneKit.Text(row, "Value");
            pets.stats_percent[i] = SceneKit.Text(row, "Percent");
            pets.stats_price[i] = SceneKit.Text(row, "Price");
            pets.stats_plus[i] = SceneKit.Text(row, "Plus");
            // Each slider spans 0 to 49.
            pets.stats_slider[i] = SceneKit.Slider(row, "Slider", 0f, 49f);
            pets.upd_buttons[i] = SceneKit.Button(row, "ButtonPetUpgrade" + statNames[i], () => pets.Upd(index));
        }
        // The way back to the pets list sits on the stats screen itself and calls
        // shop.ShowPetsList.
        SceneKit.Button(screen, "ButtonPetsList", shop.ShowPetsList, "ui_shopPets");
    }
}
