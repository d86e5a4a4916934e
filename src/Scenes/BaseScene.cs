/*
 * Builds the guild scene entirely in code. Build makes the event system, key binding and canvas,
 * and creates QuestManager and BaseManager on objects of their own. It then hands that one
 * BaseManager and the canvas transform to a helper per area, and each helper creates its UI
 * through SceneKit and stores the pieces in BaseManager's fields or wires buttons to its methods.
 * The buildings come from a static table whose order is also each button's index and the order of
 * BaseManager.buildingsDB. SceneKit.Fading is added last, after every panel exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scene "base", the guild: BaseManager with its buildings (Building per pref "bld_" + nameID,
/// buildingsDB[0] being the one whose level sets the idle gold), the building panel, the idle-gold
/// button and its flying coins, the daily quests (QuestManager, three QuestBaseMenuButton rows),
/// the daily XP panel, the settings screen (SettingsManager, key bindings, save and load), the
/// windows (reset, exit, community, rating, Ultimate, load and save results), BaseChangelog,
/// BasePromotions, Help, TutorialManager, the PopupTextManager of the coins' texts, the gamepad
/// hints and the dated banners.
/// </summary>
public static class BaseScene
{
    /// <summary>
    /// Where the coins and gems counters sit on the canvas: the flying coins' target.
    /// </summary>
    public static readonly Vector2 CoinsTarget = new Vector2(-300f, 400f);
    /// <summary>
    /// Sits 200 units right of CoinsTarget at the same height, so the two counters line up in one
    /// row.
    /// </summary>
    public static readonly Vector2 GemsTarget = new Vector2(-100f, 400f);

    /// <summary>
    /// A building of the guild as the inspector holds it. Prices are per level (levels[lvl] is
    /// the price of the next level); "auto" buildings get theirs from Building.Awake. Parent is
    /// the index of the building that must stand before this one can be built.
    /// </summary>
    struct BuildingData
    {
        /// <summary>
        /// Serves both as the button's name suffix, "Building_" + id, and as Building.nameID.
        /// </summary>
        public string id;
        /// <summary>
        /// Copied to Building.updType. Manual and numeric entries carry their own prices, while
        /// auto entries carry zeros.
        /// </summary>
        public Building.UpdTypes type;
        /// <summary>
        /// This is an index into this same table, or -1 for no parent. Buildings resolves it
        /// through bm.buildingsDB, which at that point holds only earlier entries, so a parent must
        /// come before its child.
        /// </summary>
        public int parent;
        /// <summary>
        /// Sets the length of Building.levels. It must be at least 1, since Buildings always writes
        /// levels[0].
        /// </summary>
        public int levels;
        /// <summary>
        /// Level j costs price + priceStep * j. For "base" that runs 750, 1500 and on up to 750 +
        /// 750 * 9 = 7500 at its tenth level.
        /// </summary>
        public int price, priceStep;
        /// <summary>
        /// A gem price that is put on level 0 only. Any value above zero also sets
        /// Building.FirstByGems.
        /// </summary>
        public int firstGems;

        /// <summary>
        /// firstGems is optional and defaults to 0, which gives level 0 no gem price and leaves
        /// FirstByGems false.
        /// </summary>
        public BuildingData(string id, Building.UpdTypes type, int parent, int levels, int price, int priceStep, int firstGems = 0)
        {
            this.id = id;
            this.type = type;
            this.parent = parent;
            this.levels = levels;
            this.price = price;
            this.priceStep = priceStep;
            this.firstGems = firstGems;
        }
    }

    /// <summary>
    /// Order is significant. An entry's index is what its button passes to
    /// BaseManager.ButtBuilding, its place in buildingsDB and its grid cell. Parents point back by
    /// index: "trader" and "stacks" need entry 10, "shop", and "hunt" needs entry 2, "arch". Entry
    /// 0 becomes bm.def_building.
    /// </summary>
    static readonly BuildingData[] buildings =
    {
        new BuildingData("base", Building.UpdTypes.manual, -1, 10, 750, 750),
        new BuildingData("war", Building.UpdTypes.auto, 0, 100, 0, 0),
        new BuildingData("arch", Building.UpdTypes.auto, 1, 100, 0, 0),
        new BuildingData("wzrd", Building.UpdTypes.auto, 1, 100, 0, 0),
        new BuildingData("hunt", Building.UpdTypes.auto, 2, 100, 0, 0, 100),
        new BuildingData("bers", Building.UpdTypes.auto, 1, 100, 0, 0, 150),
        new BuildingData("necr", Building.UpdTypes.auto, 3, 100, 0, 0, 200),
        new BuildingData("hsptl", Building.UpdTypes.numeric, 0, 30, 400, 300),
        new BuildingData("crit", Building.UpdTypes.numeric, 0, 30, 400, 300),
        new BuildingData("fght", Building.UpdTypes.numeric, 0, 30, 500, 350),
        new BuildingData("shop", Building.UpdTypes.manual, 0, 10, 1000, 1000),
        new BuildingData("trader", Building.UpdTypes.manual, 10, 5, 1500, 1500),
        new BuildingData("stacks", Building.UpdTypes.manual, 10, 10, 800, 800),
        new BuildingData("pockets", Building.UpdTypes.manual, 0, 4, 1000, 1500),
        new BuildingData("boat", Building.UpdTypes.manual, 0, 4, 1200, 1800),
        new BuildingData("map", Building.UpdTypes.manual, 0, 4, 600, 900),
    };

    public static void Build()
    {
        EventSystem events = SceneKit.EventSystem();
        SceneKit.KeyBinding();

        GameObject canvas = SceneKit.Canvas();
        Transform ui = canvas.transform;

        // QuestManager goes on its own object, and its lists are filled by this class's
        // QuestManager method.
        QuestManager quests = QuestManager(SceneKit.Object("QuestManager"));
        // Every helper below writes into this one BaseManager instance.
        BaseManager bm = SceneKit.Add<BaseManager>(SceneKit.Object("BaseManager"));
        // The event system made above and the canvas object are both handed to BaseManager.
        bm.ES = events;
        bm.canvasGO = canvas;

        // Counters of gold and gems (tagged for the flying coins).
        bm.txt_coins = SceneKit.Counter(ui, "Coins", "coins");
        // The parent of the text that Counter returns is moved, not the text itself, so the whole
        // counter lands on CoinsTarget.
        bm.txt_coins.transform.parent.localPosition = CoinsTarget;
        bm.txt_gems = SceneKit.Counter(ui, "Gems", "gems");
        bm.txt_gems.transform.parent.localPosition = GemsTarget;

        // Fills bm.buildingsDB and bm.def_building; nothing before this line reads them.
        Buildings(bm, ui);

        // The selected building.
        GameObject info = SceneKit.Panel(ui, "BuildingInfo");
        bm.nameText = SceneKit.Text(info.transform, "BuildingName");
        bm.descText = SceneKit.Text(info.transform, "BuildingDescription");
        bm.updText = SceneKit.Text(info.transform, "BuildingUpgrade");
        bm.iconImage = SceneKit.Image(info.transform, "BuildingIcon");
        // The buy button calls bm.ButBuy. Its label and price texts are its own children, while
        // the time text sits on the panel beside it.
        Button buy = SceneKit.Button(info.transform, "ButtonBuy", bm.ButBuy);
        GamepadHint(buy);
        bm.butBuyText = SceneKit.Text(buy.transform, "BuyText");
        bm.butPriceText = SceneKit.Text(buy.transform, "BuyPrice");
        bm.butTimeText = SceneKit.Text(info.transform, "BuyTime");
        bm.BuildDescr = SceneKit.Scrollbar(info.transform, "BuildingScrollbar");

        // Idle gold.
        bm.btnGold = SceneKit.Button(ui, "ButtonGold", bm.GetCurGold);
        SceneKit.Animator(bm.btnGold.gameObject);
        bm.imgGold = SceneKit.Image(bm.btnGold.transform, "GoldFill");
        bm.txtGold = SceneKit.Text(bm.btnGold.transform, "GoldText");
        GamepadHint(bm.btnGold);
        // Prefabs.Coin is the object BaseManager gets for the idle-gold coins, and
        // coinsMainPosition is set to (0, -200).
        bm.goldGo = Prefabs.Coin;
        bm.coinsMainPosition = new Vector2(0f, -200f);

        // The main buttons.
        GamepadHint(SceneKit.Button(ui, "ButtonNext", bm.ButNext, "ui_characters"));
        SceneKit.Button(ui, "ButtonSettings", () => bm.ShowSettings(true), "ui_settings");
        Button questsButton = SceneKit.Button(ui, "ButtonQuests", () => bm.ShowDailyQuests(true), "ui_dailyQuests");
        // NewQuestGo is a panel inside the quests button with a count text, so it moves with that
        // button.
        bm.NewQuestGo = SceneKit.Panel(questsButton.transform, "NewQuests");
        SceneKit.Text(bm.NewQuestGo.transform, "NewQuestsCount");
        Button community = SceneKit.Button(ui, "ButtonCommunity", bm.Comunity, "ui_community");
        // The community and support buttons each carry an indicator image, and BaseManager keeps
        // its GameObject as InviteInd or InviteRateInd.
        bm.InviteInd = SceneKit.Image(community.transform, "InviteInd").gameObject;
        Button support = SceneKit.Button(ui, "ButtonSupport", bm.SupportMessage);
        bm.InviteRateInd = SceneKit.Image(support.transform, "InviteRateInd").gameObject;
        bm.UltimateButton = SceneKit.Button(ui, "ButtonUltimate", bm.ShowUltimateInvite).gameObject;
        // Its discount banner, shown only in the sale's week (Temp_Nov2017_discount).
        GameObject discount = SceneKit.Panel(bm.UltimateButton.transform, "DiscountBanner");
        SceneKit.Add<Temp_Nov2017_discount>(discount);
        // Wording gives the label an English and a Russian text.
        SceneKit.Wording(discount.transform, "DiscountText", "Sale!", "Скидка!");
        // The autumn banner of the bonus experience (Character.AddXP), shown in its window
        // (TempXP_Bonus).
        GameObject xpBonus = SceneKit.Panel(ui, "XPBonusBanner");
        SceneKit.Add<TempXP_Bonus>(xpBonus);
        SceneKit.Wording(xpBonus.transform, "XPBonusText", "+30% experience until November 1!", "+30% опыта до 1 ноября!");
        // Exit goes through bm.ButtonShowExitWarning, which leads to the ExitWindow built in
        // Windows.
        SceneKit.Button(ui, "ButtonExitGame", bm.ButtonShowExitWarning, "ui_exit");
        // The opened and closed button images both get the same blank sprite.
        bm.butImageClosed = SceneKit.Blank;
        bm.butImageOpened = SceneKit.Blank;

        // The remaining areas are built in this order. Each gets the same bm and canvas, except
        // Promotions, which wires only its own BasePromotions.
        DailyQuests(bm, ui);
        DailyXP(bm, ui);
        Windows(bm, ui);
        Settings(bm, ui);
        Changelog(bm, ui);
        Promotions(ui);
        SceneKit.Help(ui, "help_1");
        // Tutorial returns its TutorialManager, which BaseManager keeps as Tutor.
        bm.Tutor = Tutorial(ui);
        GameObject popups = SceneKit.UI(ui, "Popups");
        // PopupText is given the Popups object and that object's transform.
        SceneKit.PopupText(popups, popups.transform);

        // Fading is added last, once every panel exists.
        SceneKit.Fading();
    }

    /// <summary>
    /// The daily quests' data (QuestManager): creatures, their classes, items and locations that
    /// quests can name.
    /// </summary>
    public static QuestManager QuestManager(GameObject go)
    {
        // Appends to QuestManager's own lists rather than replacing them, so calling this twice on
        // one object would list everything twice.
        QuestManager qm = SceneKit.Add<QuestManager>(go);
        qm.mobsNames.AddRange(Prefabs.QuestMobs);
        // Every value of Mob.MobClassess is added in declaration order, so a new enum value joins
        // the list with no change here.
        foreach (Mob.MobClassess c in System.Enum.GetValues(typeof(Mob.MobClassess)))
        {
            qm.mobClasses.Add(c);
        }
        qm.itemsArray.AddRange(Prefabs.QuestItems);
        // Only these six Locations are offered; other Locations values never appear in this list.
        qm.locationsArray.AddRange(new Locations[] { Locations.catacombs, Locations.crypt, Locations.prison, Locations.tomb, Locations.waterDung, Locations.ruins });
        qm.mobsName_mobClassesCHANCE = 0.5f;
        return qm;
    }

    static void Buildings(BaseManager bm, Transform ui)
    {
        // The buttons go under Buildings, and every Building shares the one BuildingIcons
        // container as its iconsContainer.
        GameObject area = SceneKit.UI(ui, "Buildings");
        Transform icons = SceneKit.UI(ui, "BuildingIcons").transform;
        for (int i = 0; i < buildings.Length; i++)
        {
            BuildingData data = buildings[i];
            // Each pass takes its own copy, because a lambda capturing i itself would see the loop
            // variable's final value, buildings.Length, whenever any button is pressed.
            int index = i;
            Button button = SceneKit.Button(area.transform, "Building_" + data.id, () => bm.ButtBuilding(index));
            // Eight columns 160 apart start at x = -600, and rows step 160 down from y = 200.
            // Entry 10, "shop", lands in column 2, row 1, at (-280, 40).
            button.transform.localPosition = new Vector3(-600f + 160f * (i % 8), 200f - 160f * (i / 8), 0f);
            Building b = SceneKit.Add<Building>(button);
            b.nameID = data.id;
            b.updType = data.type;
            b.icon = SceneKit.Blank;
            // The Icon image goes to b.iconImage while b.icon is the blank sprite. The Level text
            // is only created here, under the button.
            b.iconImage = SceneKit.Image(button.transform, "Icon");
            SceneKit.Text(button.transform, "Level");
            b.iconsContainer = icons;
            b.levels = new Building.BuildingLvl[data.levels];
            for (int j = 0; j < data.levels; j++)
            {
                b.levels[j] = new Building.BuildingLvl();
                // Pricing is linear: "hsptl" reaches 400 + 300 * 29 = 9100 at its thirtieth level,
                // while auto entries get 0 on every level.
                b.levels[j].price = data.price + data.priceStep * j;
            }
            // Only level 0 gets a gem price. For example, "necr" asks 200 gems for it and its
            // FirstByGems becomes true.
            b.levels[0].gems = data.firstGems;
            b.FirstByGems = data.firstGems > 0;
            if (data.parent >= 0)
            {
                // Reads an entry already in buildingsDB. A parent index at or above i would throw,
                // since only i entries have been added so far.
                b.Parent = bm.buildingsDB[data.parent];
            }
            bm.buildingsDB.Add(b);
        }
        // The first entry, "base", becomes the default building.
        bm.def_building = bm.buildingsDB[0].gameObject;
    }

    /// <summary>
    /// The picture of the gamepad button that also presses this button (BaseManager's gamepad
    /// keys), shown only to a player who chose the gamepad (ActiveIfGamepad).
    /// </summary>
    static void GamepadHint(Button button)
    {
        // The hint image is made under the button, and ActiveIfGamepad then switches it on or off.
        SceneKit.Add<ActiveIfGamepad>(SceneKit.Image(button.transform, "GamepadHint"));
    }

    static void DailyQuests(BaseManager bm, Transform ui)
    {
        GameObject list = SceneKit.Panel(ui, "DailyQuests");
        // bm.QuestsListObject is the panel itself. QuestGO_Prefab is the same prefab the three
        // rows below are cloned from.
        bm.QuestsListObject = list.transform;
        bm.QuestGO_Prefab = Prefabs.QuestRow;
        bm.EverydayQuestsText = SceneKit.Text(list.transform, "DailyQuestsTitle");
        // The rows lie over the list but are not under it: BaseManager fills their buttons'
        // navigation before it shows the list, and a Button is found only on active objects.
        bm.QuestsContainer = SceneKit.UI(ui, "QuestsContainer").transform;
        // Exactly three rows are made, named Quest0, Quest1 and Quest2, and SceneKit.Column then
        // lays them out inside the container.
        for (int i = 0; i < 3; i++)
        {
            GameObject row = Object.Instantiate(Prefabs.QuestRow, bm.QuestsContainer);
            row.name = "Quest" + i;
        }
        SceneKit.Column(bm.QuestsContainer, 0f, 120f, 120f);
        bm.CompleteGo = SceneKit.Label(list.transform, "ui_ok").gameObject;
        bm.CompleteGo.name = "QuestsComplete";
        // The close button's object is also kept as def_dailyQuestClose, alongside the other def_
        // buttons BaseManager holds.
        bm.def_dailyQuestClose = SceneKit.Button(list.transform, "ButtonQuestsClose", () => bm.ShowDailyQuests(false), "ui_close").gameObject;
        // Only the list starts hidden; QuestsContainer is left active, for the reason given above.
        list.SetActive(false);
    }

    static void DailyXP(BaseManager bm, Transform ui)
    {
        bm.DailyXP_go = SceneKit.Panel(ui, "DailyXP");
        // days and bonuses are parallel arrays of five, with index 0 holding Day1 and Bonus1.
        bm.days = new Text[5];
        bm.bonuses = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            bm.days[i] = SceneKit.Text(bm.DailyXP_go.transform, "Day" + (i + 1));
            bm.bonuses[i] = SceneKit.Text(bm.DailyXP_go.transform, "Bonus" + (i + 1));
        }
        // Grey and white are set for the day labels, and olive and bright green for the bonus
        // texts, one of each pair for today.
        bm.dayNormal = new Color(0.6f, 0.6f, 0.6f);
        bm.dayToday = Color.white;
        bm.xpNormal = new Color(0.5f, 0.6f, 0.4f);
        bm.xpToday = new Color(0.6f, 0.9f, 0.2f);
        SceneKit.Button(bm.DailyXP_go.transform, "ButtonDailyClose", bm.DailyClose, "ui_close");
        // The panel starts hidden and is closed through bm.DailyClose.
        bm.DailyXP_go.SetActive(false);
    }

    static void Windows(BaseManager bm, Transform ui)
    {
        // Each window gets its buttons made under it.
        bm.ExitWindow = SceneKit.Window(ui, "ExitWindow", "ui_exitWarning");
        SceneKit.Button(bm.ExitWindow.transform, "ButtonExit", bm.ExitButton, "ui_yes");
        SceneKit.Button(bm.ExitWindow.transform, "ButtonExitCancel", bm.ExitCancel, "ui_no");

        bm.InviteWindow = SceneKit.Window(ui, "InviteWindow", "ui_community");
        SceneKit.Button(bm.InviteWindow.transform, "ButtonInviteContinue", bm.InviteContinue, "ui_continue");
        SceneKit.Button(bm.InviteWindow.transform, "ButtonInviteCancel", bm.InviteCancel, "ui_cancel");

        bm.InviteRateWindow = SceneKit.Window(ui, "InviteRateWindow");
        SceneKit.Button(bm.InviteRateWindow.transform, "ButtonRateContinue", bm.InviteRateContinue, "ui_continue");
        SceneKit.Button(bm.InviteRateWindow.transform, "ButtonRateCancel", bm.InviteRateCancel, "ui_cancel");

        bm.SetComunityScreen = SceneKit.Window(ui, "CommunityScreen", "ui_community");
        // The array order fixes the index each button passes to bm.ComunityConfirm, 0 for the
        // first name through 3 for the last, so reordering these names changes what each button
        // sends.
        string[] sites = { "ButtonFacebook", "ButtonVK", "Button4PDA", "ButtonReddit" };
        for (int i = 0; i < sites.Length; i++)
        {
            int index = i;
            SceneKit.Button(bm.SetComunityScreen.transform, sites[i], () => bm.ComunityConfirm(index));
        }
        bm.def_comunClose = SceneKit.Button(bm.SetComunityScreen.transform, "ButtonCommunityClose", bm.ComunityClose, "ui_close").gameObject;

        bm.InviteUltimate = SceneKit.Window(ui, "UltimateInvite");
        bm.scroll_ult = SceneKit.Scrollbar(bm.InviteUltimate.transform, "UltimateScrollbar");
        // The get button calls bm.GoToGooglePlayUltimate and is kept as def_UltGo; the window
        // closes through CloseUltimateInvite.
        bm.def_UltGo = SceneKit.Button(bm.InviteUltimate.transform, "ButtonUltimateGet", bm.GoToGooglePlayUltimate, "ui_ok").gameObject;
        SceneKit.Button(bm.InviteUltimate.transform, "ButtonUltimateClose", bm.CloseUltimateInvite, "ui_close");

        bm.LoadGameWarning = SceneKit.Window(ui, "LoadGameWarning");
        // Confirming calls bm.LoadComplete. The cancel button, like the OK buttons of the two
        // windows below, calls the same bm.CloseLoadWarning.
        SceneKit.Button(bm.LoadGameWarning.transform, "ButtonLoadConfirm", bm.LoadComplete, "ui_load");
        SceneKit.Button(bm.LoadGameWarning.transform, "ButtonLoadCancel", bm.CloseLoadWarning, "ui_cancel");

        bm.LoadGameNotFoundWarning = SceneKit.Window(ui, "LoadGameNotFound", "cloudSave_LoadNotFound");
        SceneKit.Button(bm.LoadGameNotFoundWarning.transform, "ButtonLoadNotFoundOk", bm.CloseLoadWarning, "ui_ok");

        bm.SaveGameCompleteWarning = SceneKit.Window(ui, "SaveGameComplete", "cloudSave_SaveComplete");
        SceneKit.Button(bm.SaveGameCompleteWarning.transform, "ButtonSaveOk", bm.CloseLoadWarning, "ui_ok");

        bm.LockScreen = SceneKit.Panel(ui, "LockScreen", false);
    }

    /// <summary>
    /// The settings screen (SettingsGO): SettingsManager's options and key bindings, the base's
    /// save, load, achievements and reset buttons, and the reset-all warning.
    /// </summary>
    static void Settings(BaseManager bm, Transform ui)
    {
        // SceneKit.Settings supplies the SettingsManager, and its transform is the parent of every
        // button below and of the reset warning.
        SettingsManager settings = SceneKit.Settings(ui, "Settings");
        Transform s = settings.transform;
        bm.SettingsGO = settings.gameObject;
        SceneKit.Button(s, "ButtonLocalSave", bm.LocalSave, "ui_save");
        SceneKit.Button(s, "ButtonLocalLoad", bm.LocalLoad, "ui_load");
        // The two cloud buttons get no text key, unlike the rest.
        SceneKit.Button(s, "ButtonCloudSave", bm.CloudSave);
        SceneKit.Button(s, "ButtonCloudLoad", bm.CloudLoad);
        SceneKit.Button(s, "ButtonAutosave", bm.Autosave, "ui_autosave");
        SceneKit.Button(s, "ButtonAchievements", bm.ShowAchievements, "ui_achievements");
        SceneKit.Button(s, "ButtonLeaderboard", bm.ShowLeadership, "ui_leaderboard");
        // Reset-all only opens the warning through bm.ButResetWarning(true); the warning's yes
        // button is what calls bm.ButResetAll.
        SceneKit.Button(s, "ButtonResetAll", () => bm.ButResetWarning(true), "ui_resetAll");
        // Closing hides the screen and also calls bm._UpdDefGamepad(0), the same call the
        // changelog's OK button makes.
        SceneKit.Button(s, "ButtonSettingsClose", () => { bm.ShowSettings(false); bm._UpdDefGamepad(0); }, "ui_close");

        // The warning is placed inside the settings screen, not on the canvas like the windows
        // built in Windows.
        bm.Warning = SceneKit.Window(s, "ResetWarning", "ui_resetWarning");
        SceneKit.Button(bm.Warning.transform, "ButtonResetConfirm", bm.ButResetAll, "ui_yes");
        SceneKit.Button(bm.Warning.transform, "ButtonResetCancel", () => bm.ButResetWarning(false), "ui_no");
    }

    static void Changelog(BaseManager bm, Transform ui)
    {
        GameObject go = SceneKit.UI(ui, "Changelog");
        // BaseChangelog gets its version and its English and Russian texts here. The button
        // calling ShowChangelog sits beside the panel, not inside it.
        BaseChangelog log = SceneKit.Add<BaseChangelog>(go);
        log.version = "1.0";
        log.Changelog_EN = "The guild opens its doors.";
        log.Changelog_RU = "Гильдия открывает свои двери.";
        GamepadHint(SceneKit.Button(go.transform, "ButtonChangelog", log.ShowChangelog, "ui_changelog"));

        // The panel and its texts belong to BaseChangelog, but its scrollbar is stored on
        // BaseManager as Changelog.
        log.ChangelogOBJ = SceneKit.Panel(go.transform, "ChangelogPanel");
        log.title = SceneKit.Text(log.ChangelogOBJ.transform, "ChangelogTitle");
        log.versionText = SceneKit.Text(log.ChangelogOBJ.transform, "ChangelogVersion");
        log.contentText = SceneKit.Text(log.ChangelogOBJ.transform, "ChangelogContent");
        bm.Changelog = SceneKit.Scrollbar(log.ChangelogOBJ.transform, "ChangelogScrollbar");
        // The OK button runs log.Okay before bm._UpdDefGamepad(0), and its object is kept as
        // def_changelogClose.
        bm.def_changelogClose = SceneKit.Button(log.ChangelogOBJ.transform, "ButtonChangelogOk", () =>
        {
            log.Okay();
            bm._UpdDefGamepad(0);
        }, "ui_ok").gameObject;

        // SteamInvite is a second panel with its own Animator, two texts, and next, confirm and
        // cancel buttons wired to BaseChangelog.
        log.SteamInvite = SceneKit.Panel(go.transform, "SteamInvite");
        SceneKit.Animator(log.SteamInvite);
        log.steamInvite_txt1 = SceneKit.Text(log.SteamInvite.transform, "SteamInviteText1");
        log.steamInvite_txt2 = SceneKit.Text(log.SteamInvite.transform, "SteamInviteText2");
        SceneKit.Button(log.SteamInvite.transform, "ButtonSteamNext", log.SteamInvite_Next, "ui_next");
        SceneKit.Button(log.SteamInvite.transform, "ButtonSteamConfirm", log.SteamInvite_Confirm, "ui_ok");
        SceneKit.Button(log.SteamInvite.transform, "ButtonSteamCancel", log.SteamInvite_Cancel, "ui_cancel");
    }

    static void Promotions(Transform ui)
    {
        // Only BasePromotions is wired here; BaseManager keeps no link to this area.
        GameObject go = SceneKit.UI(ui, "Promotions");
        BasePromotions promo = SceneKit.Add<BasePromotions>(go);
        SceneKit.Button(go.transform, "ButtonPromo", () => promo.ShowPromoPanel(true));
        promo.promoPanel = SceneKit.Panel(go.transform, "PromoPanel");
        promo.IF = SceneKit.InputField(promo.promoPanel.transform, "PromoCode");
        // The confirm button calls promo.UpdateConfirmButton and is also kept as confirmButton.
        promo.confirmButton = SceneKit.Button(promo.promoPanel.transform, "ButtonPromoConfirm", promo.UpdateConfirmButton, "ui_ok");
        promo.description = SceneKit.Text(promo.promoPanel.transform, "PromoDescription");
        promo.SuccessGO = SceneKit.Panel(promo.promoPanel.transform, "PromoSuccess");
        // Opening and closing both go through ShowPromoPanel, with true and false.
        SceneKit.Button(promo.promoPanel.transform, "ButtonPromoClose", () => promo.ShowPromoPanel(false), "ui_close");
    }

    /// <summary>
    /// The one-time tutorial pop-up: its animator shows the page, and the "Update" animation
    /// turns it (ChangeText); a tap goes on.
    /// </summary>
    public static TutorialManager Tutorial(Transform ui)
    {
        GameObject go = SceneKit.Panel(ui, "Tutorial");
        // The Animator is made first because the animation event is added to it.
        Animator anim = SceneKit.Animator(go);
        // The event fires at time 0 of the Update clip. Unity sends animation events to components
        // on the Animator's own GameObject, so TutorialManager, which holds ChangeText, has to sit
        // on this same object.
        Host.AddAnimationEvent(anim, "Update", 0f, "ChangeText");
        TutorialManager tm = SceneKit.Add<TutorialManager>(go);
        tm.show = true;
        tm.tutorialTextObj = SceneKit.Text(go.transform, "TutorialText");
        SceneKit.Button(go.transform, "ButtonTutorialTap", tm.TutorialTap);
        return tm;
    }
}
