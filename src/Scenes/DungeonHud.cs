using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dungeon's canvas, the first (and, while the floor is generated, only) child of the
/// GameController object: the HUD the PlayerInputManager fills (bars, effects, quick slots, skill
/// icons, damage flash), the money counter, messages, the use and heal buttons, the right-top bar
/// (minimap, followed quests, companions), the controls of each input type, the dialogue window,
/// the help box, the hiring screen, the pause menu with its warnings and settings, the inventory
/// (bag, worn items, details, stats, quests) and the death screen, each wired to the fields of the
/// managers on the GameController as the inspector does.
/// </summary>
public static class DungeonHud
{
    const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Sets a serialized field that is not public ([SerializeField] private), as the inspector can.
    /// </summary>
    public static void SetSerialized(object target, string field, object value)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, AnyInstance | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new System.ArgumentException(target.GetType().Name + " has no field " + field);
    }

    static Text Label(Transform parent, string name, string text)
    {
        return SceneKit.Text(parent, name, text);
    }

    static Button Button(Transform parent, string name, UnityEngine.Events.UnityAction onClick, string label)
    {
        return SceneKit.Button(parent, name, onClick, label);
    }

    /// <summary>
    /// A button whose label has no localization key: its English and Russian wording.
    /// </summary>
    static Button Worded(Transform parent, string name, UnityEngine.Events.UnityAction onClick, string en, string ru)
    {
        Button b = SceneKit.Button(parent, name, onClick);
        SceneKit.Wording(b.transform, "Label", en, ru);
        return b;
    }

    static Toggle Worded(Transform parent, string name, bool isOn, UnityEngine.Events.UnityAction onValueChanged, string en, string ru)
    {
        Toggle t = SceneKit.Toggle(parent, name, isOn, null, onValueChanged);
        SceneKit.Wording(t.transform, "Label", en, ru);
        return t;
    }

    static Image Bar(Transform parent, string name)
    {
        Image bar = SceneKit.Image(parent, name);
        bar.fillAmount = 1f;
        return bar;
    }

    /// <summary>
    /// Builds the canvas under the GameController and wires the managers to it.
    /// </summary>
    public static GameObject Build(GameObject controller, GameManager gm, PlayerInputManager pim, PopupTextManager popup)
    {
        GameObject canvas = SceneKit.UI(controller.transform, "Canvas");
        SceneKit.Add<Canvas>(canvas);
        Transform ui = canvas.transform;

        BuildHud(ui, gm, pim);
        BuildDialogue(ui);
        BuildHelpAndHiring(ui, gm);
        BuildPause(ui, gm);
        BuildInventory(ui, gm);
        BuildDeathScreen(ui, gm);
        BuildTips(canvas, gm);

        popup.PopupTextGO = Prefabs.PopupText;
        popup.PopupContainer = SceneKit.UI(ui, "Popups").transform;
        return canvas;
    }

    // ---- HUD ----------------------------------------------------------------------------------------

    static void BuildHud(Transform ui, GameManager gm, PlayerInputManager pim)
    {
        GameObject hud = SceneKit.UI(ui, "HUD");
        Transform h = hud.transform;

        // Bars and level.
        pim.HP_bar = Bar(h, "HP_bar");
        pim.ST_bar = Bar(h, "ST_bar");
        pim.XP_bar = Bar(h, "XP_bar");
        pim.lvlText = Label(h, "Lvl", "0");
        pim.mobNameColor = new Color[] { Color.white, new Color(1f, 0.8f, 0.2f), new Color(1f, 0.3f, 0.2f) };
        pim.damageScreen = SceneKit.Image(h, "DamageScreen");
        pim.damageScreen.color = new Color(1f, 0f, 0f, 0f);

        // Active effects.
        pim.EffectIconGO = DungeonPrefabs.EffectIcon;
        pim.EffectsContainer = SceneKit.UI(h, "Effects").transform;

        // Quick slots (as many show as the hero has pockets) and the current slot's cursor.
        GameObject slots = SceneKit.UI(h, "QuickSlots");
        pim.slots = new UsableSlot[4];
        for (int i = 0; i < pim.slots.Length; i++)
        {
            int index = i;
            Button b = Button(slots.transform, "QuickSlot" + i, () => PlayerInputManager.Instance.UseSlot(index), null);
            UsableSlot slot = SceneKit.Add<UsableSlot>(b);
            slot.SlotBtn = b;
            slot.icon = SceneKit.Image(b.transform, "Icon");
            slot.cd = SceneKit.Image(b.transform, "CD");
            slot.countText = Label(b.transform, "Count", string.Empty);
            pim.slots[i] = slot;
        }
        SceneKit.Column(slots.transform, -300f, -300f, -60f);
        pim.slotCursor = SceneKit.Image(h, "SlotCursor").transform;

        // The icons of the chosen speed, strength and special attacks.
        pim.skillIcons = new Image[] { SceneKit.Image(h, "SkillSpd"), SceneKit.Image(h, "SkillStr"), SceneKit.Image(h, "SkillSpec") };
        pim.skillSprites = new Sprite[54];
        for (int i = 0; i < pim.skillSprites.Length; i++)
        {
            pim.skillSprites[i] = SceneKit.Blank;
        }

        // Money: the amount, and the pending change whose pulse shows while it drains.
        GameObject money = SceneKit.UI(h, "MoneyPanel");
        gm.curMoneyText = Label(money.transform, "Money", "0");
        GameObject pending = SceneKit.UI(money.transform, "MoneyMod");
        gm.moneyModText = Label(pending.transform, "MoneyModText", string.Empty);
        SceneKit.Animator(gm.moneyModText.gameObject);

        gm.messageText = Label(h, "Message", string.Empty);
        SceneKit.Animator(gm.messageText.gameObject);
        gm.mobCountText = Label(h, "MobsCount", string.Empty);
        gm.fpsText = Label(h, "FPS", string.Empty);

        // The use button: its icon is the first child, the item's name and the key hint follow.
        gm.UseButton = Button(h, "UseButton", gm.UseIUO, null);
        SceneKit.Image(gm.UseButton.transform, "UseIcon");
        gm.UseButtonText = Label(gm.UseButton.transform, "UseText", string.Empty);
        gm.UseButtonTextTip = Label(gm.UseButton.transform, "UseTip", string.Empty);
        gm.B_Long = SceneKit.Image(h, "HoldFill");
        gm.B_Long.fillAmount = 0f;
        gm.HealButton = Worded(h, "HealButton", gm.HealMe, "Heal", "Лечиться").gameObject;

        Button inventory = Button(h, "ButtonInventory", () => GameManager.Instance.ShowInventory(true), "ui_inventory");
        gm.InvNew = SceneKit.Image(inventory.transform, "InvNew").gameObject;
        Button(h, "ButtonPause", () => GameManager.Instance.ShowPauseMenu(true), "ui_pause");

        BuildRightTopBar(ui, h, gm);
        BuildControls(h, gm);
    }

    /// <summary>
    /// The right-top bar: tab buttons (none for the closed state), the minimap, the followed
    /// quests (QuestManagerUI lives here, always awake, since kills and floors report to it) and
    /// the companions' portraits (PetUI_container); the full-screen map hangs on the canvas.
    /// </summary>
    static void BuildRightTopBar(Transform ui, Transform h, GameManager gm)
    {
        GameObject go = SceneKit.UI(h, "RightTopBar");
        Transform t = go.transform;
        UI_RightTopBar bar = SceneKit.Add<UI_RightTopBar>(go);
        bar.MinimapPrefab = DungeonPrefabs.Minimap;

        bar.buttons = new Button[4];
        string[] names = { "ButtonRTB_Close", "ButtonRTB_Map", "ButtonRTB_Quests", "ButtonRTB_Pets" };
        for (int i = 0; i < names.Length; i++)
        {
            int index = i;
            bar.buttons[i] = Button(t, names[i], () => Object.FindObjectOfType<UI_RightTopBar>().ChangeTab(index), null);
        }
        bar.bars = new GameObject[] { SceneKit.UI(t, "BarClosed"), SceneKit.UI(t, "BarMinimap"), SceneKit.UI(t, "BarQuests"), SceneKit.UI(t, "BarPets") };
        Button(bar.bars[1].transform, "ButtonZoomIn", () => Object.FindObjectOfType<UI_RightTopBar>().MinimapZoom(true), "+");
        Button(bar.bars[1].transform, "ButtonZoomOut", () => Object.FindObjectOfType<UI_RightTopBar>().MinimapZoom(false), "-");
        Button(bar.bars[1].transform, "ButtonFullMap", () => Object.FindObjectOfType<UI_RightTopBar>().ShowMapScreen(true), "ui_map");
        bar.FOW_go = SceneKit.UI(bar.bars[1].transform, "FogOfWar");

        PetUI_container pets = SceneKit.Add<PetUI_container>(go);
        pets.PetUI_prefab = DungeonPrefabs.PetRow;
        pets.container = SceneKit.UI(bar.bars[3].transform, "Companions").transform;

        // Followed quests: a row each, its Text beside a checkmark holder whose child shows when
        // the quest is done.
        QuestManagerUI qui = SceneKit.Add<QuestManagerUI>(go);
        Text[] followed = new Text[3];
        for (int i = 0; i < followed.Length; i++)
        {
            GameObject row = SceneKit.UI(bar.bars[2].transform, "FollowedQuest" + i);
            GameObject check = SceneKit.UI(row.transform, "Check");
            SceneKit.Image(check.transform, "Mark");
            followed[i] = Label(row.transform, "QuestText", string.Empty);
        }
        SetSerialized(qui, "questTexts", followed);
        qui.QuestButton_Prefab = DungeonPrefabs.QuestButton;
        questUI = qui;

        bar.MapFullscreen = SceneKit.Panel(ui, "MapFullscreen");
        RawImage map = SceneKit.Add<RawImage>(SceneKit.UI(bar.MapFullscreen.transform, "Map"));
        Minimap minimap = SceneKit.Add<Minimap>(map.gameObject);
        minimap.BG_color = Color.black;
        minimap.Floor_color = Color.grey;
        minimap.Wall_color = Color.white;
        Button(bar.MapFullscreen.transform, "ButtonCloseMap", () => Object.FindObjectOfType<UI_RightTopBar>().ShowMapScreen(false), "ui_close");
    }

    /// <summary>
    /// The QuestManagerUI of the scene being built; the inventory's quests tab gives it its lists
    /// and description texts.
    /// </summary>
    static QuestManagerUI questUI;

    /// <summary>
    /// The controls of each input type (GameManager.inputGO): the touch stick ("Movement"), the
    /// touch arrows, the on-screen skill buttons and their minimal variant; the run panel, and the
    /// confirmation shown while the skill buttons are being moved.
    /// </summary>
    static void BuildControls(Transform h, GameManager gm)
    {
        GameObject stick = SceneKit.UI(h, "StickUI");
        SceneKit.Add<UltimateJoystick>(SceneKit.Image(stick.transform, "Movement").gameObject).joystickName = "Movement";

        GameObject arrows = SceneKit.UI(h, "ArrowsUI");
        SceneKit.Add<MovementArrows>(arrows);

        GameObject buttons = SceneKit.UI(h, "SkillButtons");
        string[] skills = { "Attack_Spd", "Attack_Str", "Attack_Spec" };
        gm.skillsButtons = new Image[skills.Length];
        gm.skillsButtonsIcons = new Image[skills.Length];
        for (int i = 0; i < skills.Length; i++)
        {
            Image button = SceneKit.Image(buttons.transform, "Button" + skills[i]);
            UI_move move = SceneKit.Add<UI_move>(button);
            move.id = "butt_" + skills[i];
            move.defaultPosition = new Vector2(1024f + 64f * i, 120f);
            move.clampPositionMax = new Vector2(1280f, 800f);
            gm.skillsButtons[i] = button;
            gm.skillsButtonsIcons[i] = SceneKit.Image(button.transform, "Icon");
        }
        GameObject buttonsMin = SceneKit.UI(h, "SkillButtonsMin");
        gm.inputGO = new GameObject[] { stick, arrows, buttons, buttonsMin };

        SceneKit.Add<RightPanel>(SceneKit.UI(h, "RightPanel"));

        gm.stickSetComplete = SceneKit.Panel(h, "StickSetComplete");
        Button(gm.stickSetComplete.transform, "ButtonStickSetDone", () => GameManager.Instance.StickSettings(false), "ui_ok");
        Worded(gm.stickSetComplete.transform, "ButtonStickSetReset", gm.StickSettingsReset, "Reset", "Сбросить");
    }

    // ---- dialogue, help, hiring ----------------------------------------------------------------------

    static void BuildDialogue(Transform ui)
    {
        GameObject go = SceneKit.Panel(ui, "DialogueSystem");
        SceneKit.Animator(go);
        DialogueSystem ds = SceneKit.Add<DialogueSystem>(go);
        ds.NPC_Name = Label(go.transform, "NPC_Name", string.Empty);
        ds.NPC_Text = Label(go.transform, "NPC_Text", string.Empty);
        ds.AnswersContainer = SceneKit.UI(go.transform, "Answers").transform;
        ds.AnswerButtonPrefab = DungeonPrefabs.AnswerButton;
    }

    static void BuildHelpAndHiring(Transform ui, GameManager gm)
    {
        gm.TextBox = SceneKit.Window(ui, "TextBox");
        Button(gm.TextBox.transform, "ButtonHelpClose", gm.HelpClose, "ui_close");

        gm.HiringScreen = SceneKit.Panel(ui, "HiringScreen", false);
        Transform t = gm.HiringScreen.transform;
        HiringController hc = SceneKit.Add<HiringController>(gm.HiringScreen);
        hc.icon = SceneKit.Image(t, "Icon");
        hc.txt_Title = Label(t, "Title", string.Empty);
        hc.txt_Lvl = Label(t, "Lvl", string.Empty);
        hc.txt_hp = Label(t, "HP", string.Empty);
        hc.txt_mp = Label(t, "MP", string.Empty);
        hc.txt_dmg = Label(t, "Damage", string.Empty);
        hc.txt_def = Label(t, "Defence", string.Empty);
        hc.txt_spdMove = Label(t, "SpeedMove", string.Empty);
        hc.txt_spdFight = Label(t, "SpeedFight", string.Empty);
        Button buy = Button(t, "ButtonHire", gm.HiringBuy, null);
        hc.txt_Buy = Label(buy.transform, "HireText", string.Empty);
        Button(t, "ButtonHireClose", () => GameManager.Instance.ShowHiringScreen(false), "ui_close");
        hc.EffectsContainer = SceneKit.UI(t, "Effects").transform;
        hc.EffectGO = DungeonPrefabs.EffectRow;
    }

    // ---- pause and settings --------------------------------------------------------------------------

    static void BuildPause(Transform ui, GameManager gm)
    {
        // The pause menu, its warnings, the settings and the inventory start shown: the managers
        // reach their texts in Awake and hide them in Awake and Start.
        gm.PauseGO = SceneKit.Panel(ui, "Pause");
        Transform p = gm.PauseGO.transform;

        gm.PauseMenuContainer = SceneKit.UI(p, "PauseMenu");
        Transform m = gm.PauseMenuContainer.transform;
        gm.locationName = Label(m, "LocationName", string.Empty);
        gm.locationCleared = Label(m, "LocationCleared", string.Empty);
        gm.DefPause = Button(m, "ButtonContinue", gm.Continue, "ui_continue").gameObject;
        Button(m, "ButtonSettings", () => GameManager.Instance.ShowSettings(true), "ui_settings");
        Button(m, "ButtonLeave", () => GameManager.Instance.ButtonLeaveWarning(true), "ui_leave");
        // Save-and-exit stays beside the menu, shown with the settings too: the manager rewrites its
        // label whenever the texts are translated.
        gm.ButtonExitAndSave = Button(p, "ButtonExitAndSave", gm.ButtonSaveAndExitWarning, "ui_exitSave");

        gm.LeaveWarning = SceneKit.Window(p, "LeaveWarning", null, true);
        SceneKit.Wording(gm.LeaveWarning.transform, "LeaveWarningText", "Leave the dungeon? What you carry is sold.", "Покинуть подземелье? Всё, что при тебе, будет продано.");
        Button(gm.LeaveWarning.transform, "ButtonLeaveConfirm", gm.ButtonLeave, "ui_yes");
        Button(gm.LeaveWarning.transform, "ButtonLeaveCancel", () => GameManager.Instance.ButtonLeaveWarning(false), "ui_no");

        gm.SaveWarning = SceneKit.Window(p, "SaveWarning", null, true);
        SceneKit.Wording(gm.SaveWarning.transform, "SaveWarningText", "Save the floor and exit?", "Сохранить этаж и выйти?");
        Button(gm.SaveWarning.transform, "ButtonSaveConfirm", gm.ButtonSaveAndExit, "ui_yes");
        Button(gm.SaveWarning.transform, "ButtonSaveCancel", gm.ButtonSaveAndExitCancel, "ui_no");

        BuildSettings(p, gm);
    }

    /// <summary>
    /// The pause menu's settings: three tabs (main, input, sound); the main tab holds the game
    /// options (SettingsManager), language and view options, the input tab the four input types
    /// with their own options and the on-screen buttons' size and transparency.
    /// </summary>
    static void BuildSettings(Transform p, GameManager gm)
    {
        gm.SettingsGO = SceneKit.Panel(p, "Settings");
        Transform s = gm.SettingsGO.transform;
        Button(s, "ButtonSettingsClose", () => GameManager.Instance.ShowSettings(false), "ui_close");

        string[] tabs = { "ButtonSetMain", "ButtonSetInput", "ButtonSetSound" };
        gm.settinsButtons = new Animator[tabs.Length];
        gm.settinsScreens = new GameObject[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            int index = i;
            gm.settinsButtons[i] = SceneKit.Animator(Button(s, tabs[i], () => GameManager.Instance.ChangeSetState(index), null).gameObject);
            gm.settinsScreens[i] = SceneKit.UI(s, "SettingsScreen" + i);
        }

        // Main: the game options, language, view.
        Transform main = gm.settinsScreens[0].transform;
        gm.settings = SceneKit.Settings(main, "GameOptions");
        gm.settings.gameObject.SetActive(true);
        gm.ButENGLISH = Button(main, "ButtonEnglish", () => GameManager.Instance.ChangeLang(0), null).image;
        Label(gm.ButENGLISH.transform, "Label", "English");
        gm.ButRUSSIAN = Button(main, "ButtonRussian", () => GameManager.Instance.ChangeLang(1), null).image;
        Label(gm.ButRUSSIAN.transform, "Label", "Русский");
        gm.toggleImEffects = Worded(main, "ToggleImEffects", true, gm.ChangeImEffects, "Image effects", "Эффекты изображения");
        gm.toggleShowFPS = Worded(main, "ToggleShowFPS", false, gm.ChangeFPS, "Show FPS", "Показывать FPS");
        gm.togglePopups = Worded(main, "TogglePopups", true, gm.ChangePopups, "Floating texts", "Всплывающие тексты");
        gm.toggleCamShake = Worded(main, "ToggleCamShake", true, gm.ChangeCameraShake, "Camera shake", "Тряска камеры");
        gm.toggleFloats = Worded(main, "ToggleFloats", false, gm.ChangeFloatValues, "Precise numbers", "Точные числа");
        gm.toggleDirArrow = Worded(main, "ToggleDirArrow", true, gm.ChangeDirArrow, "Arrow to the stairs", "Стрелка к лестнице");
        gm.toggleCamOffset = Worded(main, "ToggleCamOffset", true, gm.ChangeSmartCamera, "Smart camera", "Умная камера");
        gm.toggleFPS_limit = Worded(main, "ToggleFPSLimit", false, gm.ChangeFPS_limit, "Limit to 30 FPS", "Ограничить 30 FPS");
        gm.brightnessSlider = SceneKit.Slider(main, "SliderBrightness", 0.5f, 1.5f);
        gm.brightnessSlider.value = 1f;
        gm.sliderCamSmooth = SceneKit.Slider(main, "SliderCamSmooth", 0.05f, 1f);
        gm.sliderCamSmooth.value = 0.25f;
        gm.sliderCamScroll = SceneKit.Slider(main, "SliderCamScroll", -0.35f, 0.65f);

        // Cheats.
        GameObject cheats = SceneKit.UI(main, "Cheats");
        gm.imTog = Worded(cheats.transform, "ToggleImmortal", false, gm.ImmortalToggle, "Immortal", "Бессмертие");
        gm.opTog = Worded(cheats.transform, "ToggleOnePunch", false, gm.OnePunchToggle, "One punch", "Один удар");
        Worded(cheats.transform, "ButtonKillThemAll", gm.KillThemAll, "Kill them all", "Убить всех");
        Worded(cheats.transform, "ButtonClearAllPrefs", gm.ClearAllPrefs, "Clear all prefs", "Стереть настройки");

        // Input: the four input types, each with its own screen of options. Their buttons stay on
        // the pause screen whether the settings are open or not: the manager colours them (and
        // their labels) whenever the settings open or close.
        Transform input = gm.settinsScreens[1].transform;
        string[] types = { "ButtonInputStick", "ButtonInputArrows", "ButtonInputGamepad", "ButtonInputPC" };
        gm.inputTypesButtons = new Image[types.Length];
        gm.inputTypesScreens = new GameObject[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            int index = i;
            Button b = Button(p, types[i], () => GameManager.Instance.ChangeInputType(index), null);
            Label(b.transform, "Label", ((GameManager.InputTypes)i).ToString());
            gm.inputTypesButtons[i] = b.image;
            gm.inputTypesScreens[i] = SceneKit.UI(input, "InputScreen" + i);
        }
        gm.sliderSensivity = SceneKit.Slider(gm.inputTypesScreens[0].transform, "SliderSensivity", 1.5f, 7f);
        gm.sliderSensivity.value = 4.5f;
        gm.sliderArrowsSize = SceneKit.Slider(gm.inputTypesScreens[1].transform, "SliderArrowsSize", 0.5f, 1.5f);
        gm.sliderArrowsSize.value = 1f;
        gm.toggleHideUI = Worded(gm.inputTypesScreens[2].transform, "ToggleHideUI", false, () => GameManager.Instance.GamepadUI_hide(0), "Hide the buttons", "Скрыть кнопки");
        gm.toggleMinUI = Worded(gm.inputTypesScreens[2].transform, "ToggleMinUI", false, () => GameManager.Instance.GamepadUI_min(0), "Small buttons", "Маленькие кнопки");
        gm.toggleHideUI2 = Worded(gm.inputTypesScreens[3].transform, "ToggleHideUI2", false, () => GameManager.Instance.GamepadUI_hide(1), "Hide the buttons", "Скрыть кнопки");
        gm.toggleMinUI2 = Worded(gm.inputTypesScreens[3].transform, "ToggleMinUI2", false, () => GameManager.Instance.GamepadUI_min(1), "Small buttons", "Маленькие кнопки");
        gm.toggleAutoTarget = Worded(gm.inputTypesScreens[3].transform, "ToggleAutoTarget", false, gm.AutoTarget, "Auto target", "Автоприцел");
        gm.toggleMouseTarget = Worded(gm.inputTypesScreens[3].transform, "ToggleMouseTarget", true, gm.MouseTarget, "Aim with the mouse", "Прицел мышью");
        gm.toggleTargetCursor = Worded(gm.inputTypesScreens[3].transform, "ToggleTargetCursor", false, gm.CursorTarget, "Target cursor", "Курсор цели");
        gm.skillsButtonsSize = SceneKit.Slider(input, "SliderButtonsSize", 0.5f, 1.5f);
        gm.skillsButtonsAlpha = SceneKit.Slider(input, "SliderButtonsAlpha", 0.2f, 1f);
        gm.skillsButtonsSizeText = Label(input, "ButtonsSizeValue", string.Empty);
        gm.skillsButtonsAlphaText = Label(input, "ButtonsAlphaValue", string.Empty);
        gm.defaultSkillScale = 1f;
        gm.defaultSkillAlpha = 0.8f;
        Worded(input, "ButtonStickSettings", () => GameManager.Instance.StickSettings(true), "Move the buttons", "Передвинуть кнопки");
    }

    /// <summary>
    /// The scene's tooltip (TipsManager on the canvas) and a one-line tip on each toggle of the
    /// settings, shown while the toggle is selected or under the pointer.
    /// </summary>
    static void BuildTips(GameObject canvas, GameManager gm)
    {
        TipsManager tips = SceneKit.Add<TipsManager>(canvas);
        tips.tipPrefab = DungeonPrefabs.Tip;
        tips.canvasTransform = canvas.transform;

        SettingsManager s = gm.settings;
        Tip(s.main_blood, "Wounds bleed and leave stains of blood.", "Раны кровоточат и оставляют пятна крови.");
        Tip(s.main_autoGetDrop, "Loot is picked up by walking over it.", "Добыча подбирается, когда по ней проходишь.");
        Tip(s.vid_shadows, "Creatures cast shadows.", "Существа отбрасывают тени.");
        Tip(s.vid_otherLight, "Torches and other lights shine.", "Факелы и другие огни светят.");
        Tip(s.vid_efPoisn, "The screen fades while the hero is poisoned.", "Экран блекнет, пока герой отравлен.");
        Tip(gm.toggleImEffects, "Effects over the whole picture.", "Эффекты поверх всего изображения.");
        Tip(gm.toggleShowFPS, "Shows the frames per second.", "Показывает число кадров в секунду.");
        Tip(gm.togglePopups, "Damage and rewards float up as numbers.", "Урон и награды всплывают числами.");
        Tip(gm.toggleCamShake, "The camera shakes at heavy blows.", "Камера трясётся от сильных ударов.");
        Tip(gm.toggleFloats, "Floating numbers keep their fractions.", "Всплывающие числа показываются с дробями.");
        Tip(gm.toggleDirArrow, "An arrow points to the stairs of a cleared floor.", "Стрелка указывает на лестницу зачищенного этажа.");
        Tip(gm.toggleCamOffset, "The camera looks ahead of the hero.", "Камера смотрит вперёд героя.");
        Tip(gm.toggleFPS_limit, "At most 30 frames per second, to save power.", "Не больше 30 кадров в секунду, чтобы беречь заряд.");
        Tip(gm.toggleHideUI, "Hides the on-screen buttons.", "Скрывает кнопки на экране.");
        Tip(gm.toggleMinUI, "Shows smaller on-screen buttons.", "Показывает кнопки на экране поменьше.");
        Tip(gm.toggleHideUI2, "Hides the on-screen buttons.", "Скрывает кнопки на экране.");
        Tip(gm.toggleMinUI2, "Shows smaller on-screen buttons.", "Показывает кнопки на экране поменьше.");
        Tip(gm.toggleAutoTarget, "The nearest foe becomes the target by itself.", "Ближайший враг сам становится целью.");
        Tip(gm.toggleMouseTarget, "The hero faces the mouse pointer.", "Герой поворачивается к указателю мыши.");
        Tip(gm.toggleTargetCursor, "A cursor marks the locked target.", "Курсор отмечает выбранную цель.");
    }

    static void Tip(Toggle toggle, string en, string ru)
    {
        TipOnSelect tip = SceneKit.Add<TipOnSelect>(toggle);
        tip.text_EN = en;
        tip.text_RU = ru;
    }

    // ---- inventory ----------------------------------------------------------------------------------

    /// <summary>
    /// The inventory screen (InventoryManager and InventoryTabs on one object): tabs for the bag,
    /// the stats, the quests and the bestiary; the bag's slots (the most a hero can carry), the
    /// six worn slots (ring, head, amulet, shield, body, weapon), the details panel and its
    /// buttons, the quick-slot picker (children: frame, icon, count, cursor), the destroy warning.
    /// </summary>
    static void BuildInventory(Transform ui, GameManager gm)
    {
        gm.InventoryGO = SceneKit.Panel(ui, "Inventory");
        Transform inv = gm.InventoryGO.transform;
        InventoryManager im = SceneKit.Add<InventoryManager>(gm.InventoryGO);
        InventoryTabs tabs = SceneKit.Add<InventoryTabs>(gm.InventoryGO);
        gm.Inventory = im;

        string[] tabNames = { "TabInventory", "TabStats", "TabQuests", "TabBestiary" };
        tabs.buttons = new Animator[tabNames.Length];
        tabs.inventoryScreens = new GameObject[tabNames.Length];
        for (int i = 0; i < tabNames.Length; i++)
        {
            int index = i;
            tabs.buttons[i] = SceneKit.Animator(Button(inv, tabNames[i], () => Object.FindObjectOfType<InventoryTabs>().ChangeTab(index), null).gameObject);
            tabs.inventoryScreens[i] = SceneKit.UI(inv, "Screen" + tabNames[i].Substring(3));
        }
        tabs.notReadyScreen = tabs.inventoryScreens[3];
        tabs.B_Long = SceneKit.Image(inv, "B_Long");
        tabs.Y_Long = SceneKit.Image(inv, "Y_Long");
        Button(inv, "ButtonInventoryClose", () => GameManager.Instance.ShowInventory(false), "ui_close");

        // Bag.
        Transform bag = tabs.inventoryScreens[0].transform;
        GameObject view = SceneKit.UI(bag, "BagView");
        SceneKit.Add<ScrollRect>(view);
        GameObject grid = SceneKit.UI(view.transform, "BagGrid");
        im.invSizeRect = SceneKit.Rect(grid);
        im.inventoryMain = new Image[(int)InventorySize.giant + 8];
        for (int i = 0; i < im.inventoryMain.Length; i++)
        {
            int index = i;
            Button slot = Button(grid.transform, "Slot" + i, () => GameManager.Instance.Inventory.OnSlotDown(index), null);
            im.inventoryMain[i] = slot.image;
        }
        im.defaultSprite = SceneKit.Blank;
        im.itemSlotCount = DungeonPrefabs.SlotCount;
        im.VerticalBar = SceneKit.Scrollbar(bag, "BagScrollbar");

        // Worn items, in the order ring, head, amulet, shield, body, weapon.
        string[] worn = { "EquipRing", "EquipHead", "EquipAmulet", "EquipShield", "EquipBody", "EquipWeapon" };
        im.equips = new Image[worn.Length];
        for (int i = 0; i < worn.Length; i++)
        {
            int index = i;
            im.equips[i] = Button(bag, worn[i], () => GameManager.Instance.Inventory.OnEquipDown(index), null).image;
        }
        im.DefaultHeadIcon = SceneKit.Image(bag, "DefaultHead");
        im.DefaultBodyIcon = SceneKit.Image(bag, "DefaultBody");
        im.DefaultLeftHandIcon = SceneKit.Image(bag, "DefaultLeftHand");
        im.DefaultRightHandIcon = SceneKit.Image(bag, "DefaultRightHand");
        gm.DefInventory = im.inventoryMain[0].gameObject;

        // Details of the selected item.
        GameObject details = SceneKit.UI(bag, "Details");
        Transform d = details.transform;
        im.detImage = SceneKit.Image(d, "DetImage");
        im.detTitle = Label(d, "DetTitle", string.Empty);
        im.detClass = Label(d, "DetClass", string.Empty);
        im.detStats1 = Label(d, "DetStats1", string.Empty);
        im.detStats2 = Label(d, "DetStats2", string.Empty);
        im.detStats3 = Label(d, "DetStats3", string.Empty);
        im.detStats4 = Label(d, "DetStats4", string.Empty);
        im.det_EfListTitle = Label(d, "itemEffects", "Effects").gameObject;
        GameObject effects = SceneKit.UI(d, "DetEffects");
        SceneKit.Add<ContentSizeFitter>(effects);
        im.EffectsContainer = effects.transform;
        im.detDetails = Label(effects.transform, "DetDetails", string.Empty);
        im.EffectGO = DungeonPrefabs.EffectRow;
        im.QualitiesColors = new Color[] { Color.white, Color.green, Color.blue, new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.6f, 0f) };

        im.butEquip = Button(d, "ButtonEquip", im.EquipThisItemButton, "itemEquip");
        im.butDrop = Button(d, "ButtonDrop", im.DropItemButton, "itemDrop");
        im.butSell = Button(d, "ButtonSell", im.SellThisButton, "itemStats_sell");
        im.butUse = Button(d, "ButtonUse", im.UseItem, "itemUsable_use");
        im.butDestroy = Button(d, "ButtonDestroy", im.DestroyWarningButton, "ui_itemDestroy");
        im.butDestroyAll = Button(d, "ButtonDestroyAll", im.DestroyALL_WarningButton, "ui_itemDestroyAll");

        im.usSlots = new Button[4];
        for (int i = 0; i < im.usSlots.Length; i++)
        {
            int index = i;
            Button b = Button(d, "SetQuickSlot" + i, () => GameManager.Instance.Inventory.SetUsableSlotButton(index), null);
            SceneKit.Image(b.transform, "Frame");
            SceneKit.Image(b.transform, "Icon");
            GameObject count = SceneKit.UI(b.transform, "Count");
            Label(count.transform, "CountText", string.Empty);
            SceneKit.Image(b.transform, "Cursor");
            im.usSlots[i] = b;
        }

        im.DestroyWarning = SceneKit.Window(bag, "DestroyWarning");
        Button(im.DestroyWarning.transform, "ButtonDestroyConfirm", im.DestroyWarningConfirm, "ui_yes");
        Button(im.DestroyWarning.transform, "ButtonDestroyCancel", im.DestroyWarningCancel, "ui_no");

        // Stats tab.
        Transform stats = tabs.inventoryScreens[1].transform;
        im.bar_HP = Bar(stats, "StatsHP");
        im.bar_MP = Bar(stats, "StatsMP");
        im.txt_HP = Label(stats, "StatsHPText", string.Empty);
        im.txt_MP = Label(stats, "StatsMPText", string.Empty);
        im.txt_Coins = Label(stats, "StatsCoins", string.Empty);
        im.txt_Gems = Label(stats, "StatsGems", string.Empty);
        im.anim_Coins = SceneKit.Animator(im.txt_Coins.gameObject);
        im.anim_Gems = SceneKit.Animator(im.txt_Gems.gameObject);

        // Quests tab: the lists and the selected quest's description (QuestManagerUI, on the HUD).
        Transform quests = tabs.inventoryScreens[2].transform;
        questUI.MainQuestsContainer = SceneKit.UI(quests, "MainQuests").transform;
        questUI.RadiantQuestsContainer = SceneKit.UI(quests, "DailyQuests").transform;
        questUI.QuestTitle = Label(quests, "QuestTitle", string.Empty);
        questUI.QuestGoal = Label(quests, "QuestGoal", string.Empty);
        questUI.QuestReward = Label(quests, "QuestReward", string.Empty);
        questUI.QuestDescription = Label(quests, "QuestDescription", string.Empty);
        questUI.FollowButton = Button(quests, "ButtonFollowQuest", () => Object.FindObjectOfType<QuestManagerUI>().ButtonFollowThisQuest(), "questFollowON").gameObject;
        tabs.QuestDescription = questUI.QuestDescription.gameObject;
    }

    // ---- death screen -------------------------------------------------------------------------------

    /// <summary>
    /// The death screen: its background and title come first (the manager fades them in through
    /// GetComponentInChildren), then the location, five result rows that pulse (an Animator each)
    /// and the resurrect and leave buttons.
    /// </summary>
    static void BuildDeathScreen(Transform ui, GameManager gm)
    {
        GameObject go = SceneKit.UI(ui, "DeathScreen");
        gm.DeathScreenAnim = SceneKit.Animator(go);
        SceneKit.Image(go.transform, "DeathBackground");
        Label(go.transform, "DeathTitle", string.Empty);
        gm.locationNameDeath = Label(go.transform, "LocationNameDeath", string.Empty);
        gm.deathResults = new Text[5];
        for (int i = 0; i < gm.deathResults.Length; i++)
        {
            GameObject row = SceneKit.UI(go.transform, "Result" + i);
            SceneKit.Animator(row);
            gm.deathResults[i] = Label(row.transform, "ResultText", string.Empty);
        }
        GameObject buttons = SceneKit.UI(go.transform, "DeathButtons");
        // The end of the show brings the buttons up again (a resurrection hides them).
        Host.AddAnimationActivation(gm.DeathScreenAnim, "ShowEnd", 0f, buttons);
        gm.ButRes = Worded(buttons.transform, "ButtonResurrect", gm.ButtonResurrect, "Resurrect", "Воскреснуть");
        gm.ButLeave = Button(buttons.transform, "ButtonDeathLeave", gm.ButtonLeave, "ui_leave");
    }
}
