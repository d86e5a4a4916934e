/*
 * Runs a scripted tutorial level as a state machine over the States enum, where ChangeState
 * performs each stage's one-time setup and Update and FixedUpdate poll conditions that move the
 * flow to a later stage. Some stages advance by polling: the dummy's HP, the axe being in the
 * inventory, selected or wielded, rat lists emptying, and the boss's HP. Other stages advance
 * through public hooks such as KillRats, ShowBoss, StartBattle and EndBattle, or through
 * EndOfTutorial, which steps to the next enum member. The three static CanUse_* flags are shared
 * with other classes and are unlocked one per stage. Separate flags (wsad, canMeRun, RunTutorial,
 * hideTutoriRun) track the movement and sprint hints.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LocationManager_TutorialLight : ScriptManager
{
    /// <summary>
    /// Static, so every instance and any other class reads the same values. Awake sets all three to
    /// false, and ChangeState sets them back to true one at a time: Spd in FightLightStrike, Spec
    /// in KillThemAll2 and Str in KillBossProcess.
    /// </summary>
    public static bool CanUse_AttackSpd = true, CanUse_AttackSpec = true, CanUse_AttackStr = true;
    [Header("Data")]
    public AudioClip messageSound;
      
    [Header("UI objects")]
    public GameObject Stick;
    public GameObject AtckSpd;
    public GameObject AtckStr, AtckSpec, AtckSpd2, AtckStr2, AtckSpec2, StatsAndInv, StickMask, SkillsMask, StatsAndInvMask, RightUpMask, knobMask, RightPanelHand, BossStats;
    public Image[] BossStatesHPs;
    public Text BossStatesName;    
    public Text QuestText;
    public RectTransform StatsHeader;
    public GameObject[] DISABLE_ME;

    [Header("Scene objects")]
    public NPC Mentor;
    public Creature Dummy;
    public UO_Door door, door2, door3, door4, door5;
    public Container chestWithShield;
    public GameObject EnableBoss, DisableBoss, Spawners;
    public Mob Boss;

    [Header("Other objects")]
    public GameObject AxeDrop;
    public SO_Item AxeItem;
    public List<GameObject> Rats, Rats2, BossSquad;
    public UIArrowToTarget arrow;

    [Header("Tutorial's mask positions")]
    public Vector2 posShowInventory;
    public Vector2 posSelectAxe, posEquipAxe;    
    public GameObject[] knobObjects;


    private TutorialNew tutorial;
    private GameManager GM;
    private UO_Dialogue UO;
    private SFXController SFX;
    /// <summary>
    /// Public and serialized, so it can hold a value from the scene. Awake resets it to _default
    /// before Start runs.
    /// </summary>
    public States state;
    private Transform stairs;
    /// <summary>
    /// wsad is set by InvokeIfPlayerDontMove and cleared on the first move in MoveToMe. canMeRun
    /// and RunTutorial are set by YouCanRUN and ShowRightPanelHand. hideTutoriRun makes the
    /// right-panel message request happen at most once.
    /// </summary>
    private bool wsad, canMeRun, RunTutorial, hideTutoriRun;

    /// <summary>
    /// Walking speed restored whenever a stage stops freezing the player; freezing stages set
    /// speed_move to 0.
    /// </summary>
    private float defSpeed = 7.5f;

    /// <summary>
    /// EndOfTutorial advances with state + 1, so the order of these members is part of the flow.
    /// Inserting or reordering members changes which stage follows which, for example Initialize to
    /// MoveToMe and EquipAxeShowInventory to EquipAxeSelectAxe.
    /// </summary>
    public enum States {Initialize, MoveToMe, FightLightStrike, ReturnAfterLightStrike,
    GiveAxe, EquipAxeShowInventory, EquipAxeSelectAxe, EquipAxeEquip, 
    KillMobs, KillThisRats, KillRatsDONE, KillThemAll2,

    /*TutorialWithBoss*/
    TalkWithMentor2, TalkWithMentorRunSuccess, KillBossStart, KillBossProcess, RUN, END, _default }

    /// <summary>
    /// Also writes 0 to the "curChar" pref and locks all three attack flags before any stage
    /// unlocks them.
    /// </summary>
    void Awake()
    {
        // The enum's default value is Initialize (0), which would make Start's
        // ChangeState(Initialize) hit the same-state guard and skip the setup. Moving to _default
        // first lets that setup run.
        state = States._default;
        tutorial = FindObjectOfType<TutorialNew>();
        GM = FindObjectOfType<GameManager>();
        UO = Mentor.GetComponent<UO_Dialogue>();
        arrow = FindObjectOfType<UIArrowToTarget>();
        FileBasedPrefs.SetInt("curChar", 0);
        CanUse_AttackSpd = false;
        CanUse_AttackSpec = false;
        CanUse_AttackStr = false;
    }

    /// <summary>
    /// Clears the player's inventory found by the "Player" tag, so the later axe checks begin from
    /// an empty inventory.
    /// </summary>
    void Start()
    {
        ChangeState(States.Initialize);
        foreach (GameObject obj in DISABLE_ME)
            obj.SetActive(false);
        GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().inventory.Clear();
    }

    /// <summary>
    /// The sprint-hint branches run before the per-state checks and are independent of them.
    /// canMeRun takes priority over RunTutorial because of the else-if.
    /// </summary>
    void Update()
    {
        if (canMeRun)
        {
            if (KeyBinding.Instance.playerActions.Run.IsPressed && GM.playerChar.Direction != Vector2.zero)
            {
                tutorial.HideTutorialMessage();
                canMeRun = false;
            }
        }
        else if (RunTutorial && RightPanel.Instance.panelPress)
        {
            // Polled every frame while the panel is pressed, so hideTutoriRun keeps RequestMessage
            // from being sent more than once. The hand and RunTutorial are cleared only once the
            // player actually moves.
            if (!hideTutoriRun)
            {
                tutorial.RequestMessage(true);
                hideTutoriRun = true;
            }

            if (GM.playerChar.Direction != Vector2.zero)
            {
                RightPanelHand.SetActive(false);
                RunTutorial = false;
            }
        }

        // While in this state, every frame spent on the inventory screen sets timeScale back to 1
        // and requests the message. This repeats until another call changes the state.
        if (state == States.EquipAxeShowInventory)
        {
            if (GM.screenState == GameManager.ScreenStates.INVENTORY)
            {
                Time.timeScale = 1f;
                tutorial.RequestMessage(true);
            }
        }
        else if (state == States.EquipAxeSelectAxe)
        {
            // ChangeState(EquipAxeSelectAxe) swaps the axe into slot 0, so selecting index 0 here
            // means the axe is selected.
            if (GameManager.Instance.Inventory.selectedIndex == 0)
                ChangeState(States.EquipAxeEquip);
        }
        else if (state == States.EquipAxeEquip)
        {
            // Matches by Name rather than by reference, because the equipped item and AxeItem may
            // be different objects with the same name.
            if (GM.playerChar.Weapon && GM.playerChar.Weapon.Name == AxeItem.Name)
            {
                GameManager.Instance.Inventory.butDrop.interactable = true;
                ChangeState(States.KillMobs);
            }           
        }
        else if (state == States.KillBossProcess)
        {
            if (KeyBinding.Instance.playerActions.Attack_Str.WasPressed)
                tutorial.HideTutorialMessage();

            // Boss HP below 1 ends the fight. Otherwise the boss-bar images are filled with the
            // ratio HP_cur / HP_max.
            if (Boss.HP_cur < 1)
            {
                ChangeState(States.RUN);
            }
            else
            {
                foreach (Image img in BossStatesHPs)
                    img.fillAmount = Boss.HP_cur / Boss.HP_max;
            }
        }
    }

    /// <summary>
    /// Physics-tick checks for the stages whose completion is polled rather than driven by
    /// dialogue.
    /// </summary>
    void FixedUpdate()
    {
        // Checked every physics step, so GM.HealMe is called whenever the player's HP is at or
        // below 8.
        if (GM.playerChar && GM.playerChar.HP_cur <= 8f)
            GM.HealMe();


        // wsad is true only after InvokeIfPlayerDontMove showed the movement hint. The first
        // non-zero direction hides the hint once.
        if (wsad && state == States.MoveToMe)
        {
            if (GM.playerChar.Direction != Vector2.zero)
            {
                tutorial.HideTutorialMessage();
                wsad = false;
            }
        }
        else if (state == States.FightLightStrike)
        {
            // Completes after 9 points of damage in total. For example, with HP_max 20 it fires
            // once HP_cur is 11 or lower.
            if (Dummy.HP_cur <= Dummy.HP_max - 9f)
            {
                tutorial.HideTutorialMessage();
                ChangeState(States.ReturnAfterLightStrike);
            }
        }
        else if (state == States.GiveAxe)
        {
            // Completes as soon as the picked-up axe is in the inventory, whichever way it got
            // there.
            if (GM.playerChar.InventoryContainsItem(AxeItem))
                ChangeState(States.EquipAxeShowInventory);
        }
        else if (state == States.KillThisRats)
        {
            // The list is pruned first so that index 0 is a living, active rat for the arrow. Once
            // the list is empty, the arrow is cleared and the stage advances.
            ListNormalize(ref Rats);
            if (Rats.Count > 0)
                arrow.ChangeTarget(Rats[0].transform);
            else
            {
                arrow.ChangeTarget(null);
                ChangeState(States.KillRatsDONE);
            }
        }
        else if (state == States.KillThemAll2)
        {
            if (KeyBinding.Instance.playerActions.Attack_Spec.WasPressed)
                tutorial.HideTutorialMessage();

            ListNormalize(ref Rats2);
            if (Rats2.Count > 0)
                arrow.ChangeTarget(Rats2[0].transform);
            else
            {
                arrow.ChangeTarget(null);
                ChangeState(States.TalkWithMentor2);
            }
        }
        else if (state == States.RUN)
        {
            // Squared distance, so the threshold 3 means about 1.73 units. The Mentor keeps
            // following the player until it is that close.
            float dist = (Mentor.transform.position - GM.playerChar.transform.position).sqrMagnitude;
            if (dist > 3)
            {
                Mentor.ctrl.MoveMain(GM.playerChar.transform.position, dist);
                Mentor.ctrl.Rotate(GM.playerChar.transform.position - Mentor.transform.position);
            }
        }
        else if (state == States.END && Mentor.gameObject.activeInHierarchy && !Mentor.ctrl.HasTarget())
        {
            // Stairs is looked up once and cached, and RUN reuses the cached value for its arrow.
            // This branch runs only while the Mentor is active and its controller has no target.
            if (!stairs) stairs = FindObjectOfType<Stairs>().transform;
            float dist = (Mentor.transform.position - stairs.position).sqrMagnitude;
            if (dist > 1)
            {
                // The move goal is a fixed point, while the stop test measures the distance to the
                // stairs. Both must stay near each other, or the Mentor never gets within 1 unit.
                Mentor.ctrl.MoveMain(new Vector2(72.5f, 24.5f), dist);
                Mentor.ctrl.Rotate(stairs.transform.position - Mentor.transform.position);
            }
            else
            {
                // Deactivating the Mentor makes activeInHierarchy false, so this branch and its
                // stairs sound run only once.
                Mentor.gameObject.SetActive(false);
                GM.SFX.PlaySFX(GM.UseStairsSFX, GM.SFX.transform.position);
            }
        }
    }

    /// <summary>
    /// Removes entries that are destroyed (Unity reports them as null) or inactive, in place,
    /// through the ref parameter.
    /// </summary>
    private void ListNormalize(ref List<GameObject> list)
    {
        if (list.Count > 0)
        {
            // Iterates backward so that RemoveAt does not shift the entries that have not been
            // checked yet.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] == null || !list[i].activeInHierarchy)
                    list.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Applies a stage's one-time entry actions. The early return keeps repeated requests for the
    /// current stage from running setup twice. States with no case, such as END, only update the
    /// field.
    /// </summary>
    public void ChangeState(States s)
    {
        if (state == s) return;
        state = s;

        switch (state)
        {
            case States.Initialize:
                    // Language 0 uses the English lines. Otherwise one of two Russian-language
                    // sets is used, and the second is chosen once the "maxRaids" pref reaches 3.
                    // The two flags passed with the lines are true here, while later single-line
                    // messages pass false.
                    if (FileBasedPrefs.GetInt("lang", 0) == 0)
                        tutorial.ShowMessage(new string[]
                        {
                            "Ah, a new recruit! Perfect. Where do you hail from, lad?.. Oh, it doesn't matter. Many like you have come before, and many more will come after. I don't have time to remember every would-be adventurer that comes through those doors.",
                            "Listen carefully, son. I am here to teach you how to fight, so that you don't die in your first encounter with a dire rat. Understood?",
                            "Outstanding, let's start with the basics. You do know how to walk, don't you friend? Then get over here! If I continue to shout across the room at you, the terrors of the dungeon will come running."
                        }, true, true);
                    else if (FileBasedPrefs.GetInt("maxRaids", 0) < 3)
                        tutorial.ShowMessage(new string[]
                        {
                            "Ого, да здесь новенький! Эй, парень, ты откуда вылез-то такой? А, не важно. Много вас в этих подземельях сгинуло, и много еще сгинет. Всех все равно не упомнишь.",
                            "Слушай внимательно, парень. Я здесь, чтобы научить тебя, как не помереть при встрече с первой же крысой-переростком. Уяснил?",
                            "Начнем с азов. Ходить-то ты умеешь, радость моя? Так подойди сюда, мать твою! Если я продолжу так орать, сюда все местные монстры сбегутся."
                        }, true, true);
                    else
                        tutorial.ShowMessage(new string[]
                        {
                            "Ого, а ты еще кто? Я тебя здесь раньше не видел, но, похоже, ты что-то да умеешь. Можешь, конечно, развернуться и уйти... но я обижусь. Да и с чего ты взял, что знаешь здесь все?..",
                            "Слушай внимательно, парень. Я здесь, чтобы научить тебя, как не помереть при встрече с первой же крысой-переростком. Уяснил?",
                            "Начнем с азов. Ходить-то ты умеешь, радость моя? Так подойди сюда, мать твою! Если я продолжу так орать, сюда все местные монстры сбегутся."
                        }, true, true);

                    // Starts from a locked-down screen: the attack buttons, the stick, the stats
                    // and inventory, every mask and every knob are hidden. Later stages switch
                    // each one back on at the step that teaches it.
                    Mentor.atFight = false;
                    Mentor.RangeObj.SetActive(false);
                    Stick.SetActive(false);
                    AtckSpd.SetActive(false);
                    AtckStr.SetActive(false);
                    AtckSpec.SetActive(false);
                    AtckSpd2.SetActive(false);
                    AtckStr2.SetActive(false);
                    AtckSpec2.SetActive(false);
                    StatsAndInv.SetActive(false);
                    RightPanelHand.SetActive(false);
                    // The player cannot move until MoveToMe restores defSpeed.
                    GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().speed_move = 0f;
                    StickMask.SetActive(false);
                    SkillsMask.SetActive(false);
                    knobMask.SetActive(false);
                    ShowTutorialKnob(-1);
                    StatsAndInvMask.SetActive(false);
                    RightUpMask.SetActive(false);
                    Dummy.faction = c.Factions.Human;
                    door.needKey = true;
                    arrow.notStairs = true;
                    chestWithShield.hp = 100f;
                    QuestText.text = string.Empty;
                    // Holds the Mentor in place. KillBossProcess switches the constraint to
                    // FreezeRotation so the Mentor can move during the fight.
                    Mentor.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition;
                    Mentor.WeaponRightHandSprite.SetActive(false);
                    DisableBoss.SetActive(true);
                    EnableBoss.SetActive(false);
                    StatsHeader.localPosition = new Vector2(0, 0);
                    BossStats.SetActive(false);
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                    break;
            case States.MoveToMe:
                // Restores movement, then 2.6 seconds later checks whether the player is still
                // standing at the start position.
                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().speed_move = defSpeed;
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Go to the Mentor" : "Подойти к Наставнику");
                // Called by name, so renaming InvokeIfPlayerDontMove breaks this call silently.
                Invoke("InvokeIfPlayerDontMove", 2.6f);
                break;
            case States.FightLightStrike:
                AtckSpd.SetActive(true);
                AtckSpd2.SetActive(true);

                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hit the dummy" : "Навалять манекену");
                // The dummy starts in the Human faction from Initialize and becomes a Monster only
                // for this stage. It is also locked as a target and marked by the arrow.
                Dummy.faction = c.Factions.Monster;
                Dummy.lockAsTarget = true;
                arrow.ChangeTarget(Dummy.transform);
                tutorial.HideTutorialMessage();
                if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Press LMB for Quick Attack" : "Нажми ЛКМ для Быстрой Атаки", 1.8f);
                else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Press X for Quick Attack" : "Нажми X для Быстрой Атаки", 1.8f);
                // Unlocks the quick attack for other code that reads this static flag.
                CanUse_AttackSpd = true;
                break;
            case States.ReturnAfterLightStrike:
                arrow.ChangeTarget(null);
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Return to the Mentor" : "Вернуться к Наставнику");
                Dummy.lockAsTarget = false;
                // dialogueIndex selects the Mentor's next dialogue. Each stage sets it in
                // increasing order, from 1 to 10.
                Mentor.dialogueIndex = 2;
                tutorial.HideTutorialMessage();
                break;
            case States.GiveAxe:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Take the Axe" : "Взять Топор");
                break;
            case States.EquipAxeShowInventory:
                tutorial.ShowMessage(new string[] { FileBasedPrefs.GetInt("lang", 0) == 0 ? "What do you think you're doing? I gave it to you to use, not to pocket! Wield it!" : "Эй! Ты куда его сунул?! Я тебе его дал попользоваться, а не чтоб ты его прикарманил! А ну доставай и бери в руки!" }, false, true);
                StatsAndInv.SetActive(true);
                StatsAndInvMask.SetActive(false);
                // Freezes the player and masks the stick while the inventory is taught.
                // EquipAxeSelectAxe restores movement.
                GM.playerChar.ctrl.speed_move = 0f;
                StickMask.SetActive(true);
                ShowTutorialKnob(0);
                tutorial.SetHandPosition(-Vector2.up * 65f, Vector2.zero);
                break;
            case States.EquipAxeSelectAxe:
                ShowTutorialKnob(1);
                tutorial.SetHandPosition(-Vector2.up * 65f, Vector2.zero);
                GM.playerChar.ctrl.speed_move = defSpeed;
                StickMask.SetActive(false);
                RightUpMask.SetActive(true);
                StatsAndInvMask.SetActive(true);
                // Assumes the inventory is not empty, which GiveAxe guarantees because it advances
                // only once the axe is present. For example, [Shield, Axe] becomes [Axe, Shield].
                // The AxeItem asset itself goes into slot 0, and the inventory UI is redrawn.
                if (GM.playerChar.inventory[0].Name != AxeItem.Name)
                {
                    for (int i = 0; i < GM.playerChar.inventory.Count; i++)
                    {
                        if (GM.playerChar.inventory[i].Name == AxeItem.Name)
                        {
                            GM.playerChar.inventory[i] = GM.playerChar.inventory[0];
                            GM.playerChar.inventory[0] = AxeItem;
                            GameManager.Instance.Inventory.DisplayInventory(GM.playerChar.inventory);
                            break;
                        }
                    }
                }
                // Drop and destroy stay disabled through the equip steps. KillMobs re-enables
                // both.
                GameManager.Instance.Inventory.butDrop.interactable = false;
                GameManager.Instance.Inventory.butDestroy.interactable = false;
                break;
            case States.EquipAxeEquip:
                GameManager.Instance.Inventory.butDrop.interactable = false;
                ShowTutorialKnob(2);
                tutorial.SetHandPosition(Vector2.up * 65f, new Vector3(0, 0, -180f));
                SkillsMask.SetActive(false);
                GM.playerChar.ctrl.speed_move = 0f;
                StickMask.SetActive(true);
                break;
            case States.KillMobs:
                GM.playerChar.ctrl.speed_move = defSpeed;
                StickMask.SetActive(false);
                RightUpMask.SetActive(false);
                knobMask.SetActive(false);
                StatsAndInvMask.SetActive(false);
                // Index 3 destroys all three knob objects, so no later call can show a knob again.
                ShowTutorialKnob(3);
                GameManager.Instance.Inventory.butDestroy.interactable = true;
                GameManager.Instance.Inventory.butDrop.interactable = true;
                // Leaves the inventory screen and opens the Mentor's dialogue at index 3 through
                // UO.
                GM.ChangeState(GameManager.ScreenStates.GAME);
                Mentor.dialogueIndex = 3;
                UO.SetTarget();
                UO.OnUse();
                break;
            case States.KillThisRats:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Kill the rats" : "Перебить крыс");
                // Unlocks the first door and opens it with OnUse. This releases the rats that
                // FixedUpdate then counts in Rats.
                door.needKey = false;
                door.OnUse();
                Mentor.dialogueIndex = 4;
                break;
            case States.KillRatsDONE:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Talk to the Mentor" : "Доложить Наставнику");
                arrow.ChangeTarget(Mentor.transform);
                Mentor.dialogueIndex = 5;
                break;
            case States.KillThemAll2:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Kill even more rats!" : "Убить еще больше крыс!");
                AtckSpec.SetActive(true);
                AtckSpec2.SetActive(true);
                // The shield chest keeps 100 HP from Initialize until this point, when it is
                // lowered to 3.
                chestWithShield.hp = 3f;
                door2.needKey = false;
                door2.OnUse();
                Mentor.dialogueIndex = 6;
                if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hold the Middle Mouse Button to raise shield" : "Зажми СКМ, чтобы поднять щит", 1.8f);
                else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hold Y to raise shield" : "Зажми Y, чтобы поднять щит", 1.8f);
                // Unlocks the special (shield) action in the same step that shows its hint.
                CanUse_AttackSpec = true;
                break;
            case States.TalkWithMentor2:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Report to the Mentor... again" : "Доложить наставнику... еще раз");
                door3.needKey = false;
                door3.OnUse();
                arrow.ChangeTarget(Mentor.transform);
                Mentor.dialogueIndex = 7;
                // Moves the Mentor to a fixed spot and stores the new facing in defaulRotation, so
                // the dialogue component has that facing.
                Mentor.transform.position = new Vector2(65, 23f);
                Mentor.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -235f));
                Mentor.GetComponent<UO_Dialogue>().defaulRotation = Mentor.transform.right;
                break;
            case States.KillBossStart:
                arrow.ChangeTarget(null);
                DisableBoss.SetActive(false);
                EnableBoss.SetActive(true);
                GM.BossArena = true;
                // Widens attackRotateRange to 10 and sets the boss as the player's target for the
                // arena. RUN sets the range back to 2.
                GM.playerChar.GetComponent<PlayerController>().attackRotateRange = 10f;
                GM.playerChar.GetComponent<PlayerController>().playerTarget = Boss.GetComponent<Mob>();
                // Moves the stats header down 40 to make room for the boss bar. RUN resets it to
                // (0, 0).
                StatsHeader.localPosition = new Vector2(0, -40f);
                BossStats.SetActive(true);
                // Closes door4 only if it is currently open, because OnUse toggles it. Then it
                // locks the door.
                if (door4.Opened.activeInHierarchy) door4.OnUse();
                door4.needKey = true;
                // The boss name is looked up by the key "mobMiniBoss_" followed by its creatureID.
                // The color is taken from entry 2 of mobNameColor.
                BossStatesName.text = SmartLocalization.LanguageManager.Instance.GetTextValue("mobMiniBoss_" + Boss.creatureID);
                BossStatesName.color = PlayerInputManager.Instance.mobNameColor[2];
                GM.playerChar.ctrl.speed_move = 0f;
                StickMask.SetActive(true);
                StatsAndInvMask.SetActive(true);
                Mentor.GetComponent<UO_Dialogue>().useDefRotation = false;
                // Freezes the boss squad during the introduction: the slow modifier is set to 0
                // and the AI is disabled. KillBossProcess reverses both in the opposite order.
                foreach (GameObject squad in BossSquad)
                {
                    if (squad.GetComponent<AIController>())
                    {
                        squad.GetComponent<AIController>().speed_modSlowly = 0f;
                        squad.GetComponent<AIController>().enabled = false;
                    }
                }
                break;
            case States.KillBossProcess:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Survive" : "Выжить");
                GM.playerChar.ctrl.speed_move = defSpeed;
                StickMask.SetActive(false);
                StatsAndInvMask.SetActive(false);
                AtckStr.SetActive(true);
                AtckStr2.SetActive(true);
                Spawners.SetActive(true);
                // Re-enables each squad AI before restoring its speed and calling its targeting
                // methods, since these calls go to the enabled controller.
                foreach (GameObject squad in BossSquad)
                {
                    if (squad.GetComponent<AIController>())
                    {
                        squad.GetComponent<AIController>().enabled = true;
                        squad.GetComponent<AIController>().speed_modSlowly = 1f;
                        squad.GetComponent<AIController>().OverlapTargets(false);
                        squad.GetComponent<AIController>().Staing(1);
                    }
                }
                Mentor.GetComponent<AIController>().speed_move = 4f;
                Mentor.GetComponent<CircleCollider2D>().enabled = false;
                Mentor.atFight = true;
                Mentor.RangeObj.SetActive(true);
                // Deactivating and reactivating the Mentor runs its components' OnDisable and
                // OnEnable, after the fight settings above are in place.
                Mentor.gameObject.SetActive(false);
                Mentor.gameObject.SetActive(true); 
                Mentor.GetComponent<AIController>().OverlapTargets(false);
                Mentor.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
                Mentor.WeaponRightHandSprite.SetActive(true);
                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
                if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Press RMB for Power Attack" : "Нажми ПКМ для Мощной Атаки", 1.8f);
                else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Press B for Power Attack" : "Нажми B для Мощной Атаки", 1.8f);
                // Unlocks the power attack in the same step that shows its hint.
                CanUse_AttackStr = true;
                break;
            case States.RUN:
                tutorial.HideTutorialMessage();
                // Restores the normal rotate range and hides the boss UI that KillBossStart
                // showed. It then unlocks and opens door5 toward the exit.
                GM.playerChar.GetComponent<PlayerController>().attackRotateRange = 2f;
                Mentor.ctrl.OverlapTargets(false);
                Mentor.atFight = false;
                Mentor.RangeObj.SetActive(true);
                Mentor.RangeObj.GetComponent<CircleCollider2D>().radius = 1f;
                StatsHeader.localPosition = new Vector2(0, 0);
                BossStats.SetActive(false);
                door4.needKey = false;
                door5.needKey = false;
                door5.OnUse();
                Mentor.dialogueIndex = 9;
                Spawners.SetActive(false);
                // Each direct child of EnableBoss that is a Spawner has every spawned mob damaged
                // by its own current HP and is then deactivated. Other children have their first
                // Mob found and damaged the same way.
                for (int i = 0; i < EnableBoss.transform.childCount; i++)
                {
                    Spawner spawner = EnableBoss.transform.GetChild(i).GetComponent<Spawner>();
                    if (spawner)
                    {
                        // The damage equals HP_cur, which brings each mob to 0. The second
                        // argument is passed as 1.
                        foreach (GameObject mob in spawner.mobs)
                            mob.GetComponent<Mob>().SetDamage(mob.GetComponent<Mob>().HP_cur, 1);
                        spawner.gameObject.SetActive(false);
                    }
                    else if (EnableBoss.transform.GetChild(i).GetComponentInChildren<Mob>())
                    {
                        // Reached only when the child has no Spawner component but contains a Mob.
                        Mob childMob = EnableBoss.transform.GetChild(i).GetComponentInChildren<Mob>();
                        childMob.SetDamage(childMob.HP_cur, 1);
                    }
                }
                GameManager.Instance.KillThemAll();
                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                // Uses the cached stairs if FixedUpdate already found them. Otherwise it searches
                // the scene.
                arrow.ChangeTarget(stairs != null ? stairs : FindObjectOfType<Stairs>().transform);
                break;
        }
    }

    /// <summary>
    /// Invoked by name from MoveToMe. It does nothing once the stage has changed or the player has
    /// moved away from the start point.
    /// </summary>
    private void InvokeIfPlayerDontMove()
    {
        // Unity's Vector3 == compares approximately, so any movement past a tiny tolerance counts
        // as having moved.
        if (state == States.MoveToMe && GameManager.Instance.playerChar.transform.position == new Vector3(22.5f, 15f, 0f))
        {
            if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Use WSAD to move" : "Используй WSAD для движения", 0);
            else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
                tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Use Left Stick to move" : "Используй Левый Стик для движения", 0);
            // wsad is set even for input types that get no hint, such as touch. In that case
            // FixedUpdate clears it on the first move and hides a hint that was never shown.
            wsad = true;
        }
    }

    /// <summary>
    /// Every objective change goes through here, which sends the text to GM, writes it to the quest
    /// label and plays messageSound.
    /// </summary>
    public void NewAim(string text)
    {
        GM.ShowMessage(text);
        QuestText.text = text;
        // The SFXController is found lazily on first use and then cached.
        if (!SFX) SFX = FindObjectOfType<SFXController>();
        SFX.PlaySFX(messageSound, SFX.transform.position);
    }

    /// <summary>
    /// Advances to the next enum member. For example, after the EquipAxeShowInventory message this
    /// moves on to EquipAxeSelectAxe.
    /// </summary>
    public override void EndOfTutorial()
    {
        ChangeState(state + 1);
    }

    /// <summary>
    /// Requires at least three knobObjects. Index -1 hides all of them, indices 0 to 2 show only
    /// that knob, and 3 destroys all three.
    /// </summary>
    public void ShowTutorialKnob(int index)
    {
        if (index == 3)
        {
            for (int i = 0; i < 3; i++)
                Destroy(knobObjects[i].gameObject);
        }
        else
        {
            for (int i = 0; i < 3; i++)
                knobObjects[i].SetActive(i == index);
        }
    }

    public void MentorMoveToMe()
    {
        UO.SetTarget();
        UO.OnUse();
    }

    public void ChangeStateToAttackSpeed()
    {
        Mentor.dialogueIndex = 1;
        ChangeState(States.FightLightStrike);
    }

    /// <summary>
    /// Activates the axe pickup and enters GiveAxe, whose FixedUpdate check waits for the axe to
    /// reach the inventory.
    /// </summary>
    public void MentorDropAxe()
    {
        AxeDrop.SetActive(true);
        AxeDrop.GetComponent<ItemDrop>().Init(0.15f);
        ChangeState(States.GiveAxe);
    }

    public void KillRats()
    {
        ChangeState(States.KillThisRats);
    }

    /// <summary>
    /// Places the Mentor at a fixed point, records the new facing as the dialogue's default
    /// rotation, and toggles the first door with OnUse.
    /// </summary>
    public void TeleportMentor_1()
    {
        Mentor.transform.position = new Vector2(36.5f, 38.65f);
        Mentor.transform.rotation = Quaternion.Euler(0f, 0f, -80f);
        Mentor.GetComponent<UO_Dialogue>().defaulRotation = Mentor.transform.right;
        door.OnUse();
    }

    public void MentorOpenDoorRats_2()
    {
        ChangeState(States.KillThemAll2);
    }

    /// <summary>
    /// PC and gamepad show a sprint hint that Update hides once the player runs while moving. Any
    /// other input type instead gets a Mentor line, and 0.3 seconds later the panel hand appears.
    /// </summary>
    public void YouCanRUN()
    {
        if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
        {
            tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hold SHIFT for Sprinting" : "Зажми SHIFT для Бега", 0);
            canMeRun = true;
        }
        else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
        {
            tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hold LEFT STICK BUTTON for Sprinting" : "Зажми ЛЕВЫЙ СТИК для Бега", 0);
            canMeRun = true;
        }
        else
        {
            // Called by name, so renaming ShowRightPanelHand breaks this call silently.
            Invoke("ShowRightPanelHand", 0.3f);
            tutorial.ShowMessage(new string[]
            {
                FileBasedPrefs.GetInt("lang", 0) == 0 ? "Oh, no, man! You'll be crawling for a week. Hurry up, I'm not going to wait for you all day!" : "Ну нет, парень! Ты так неделю будешь топать. Поднажми, я не собираюсь ждать тебя весь день!"
            }, false, false);
            // The use button is disabled only if it is currently active in the hierarchy.
            if (GM.UseButton.gameObject.activeInHierarchy)
                GM.DisableIUO();
        }
    }

    public void TalkWithMentorBeforeBattle()
    {
        UO.SetTarget();
        UO.OnUse();
    }

    public void ShowBoss()
    {
        StartCoroutine(ShowBossCoroutine());
    }
    /// <summary>
    /// Closes the dialogue, enters KillBossStart, takes camera control away, then pans to the boss
    /// before opening dialogue 8.
    /// </summary>
    private IEnumerator ShowBossCoroutine()
    {
        UO.CloseDialogue();
        ChangeState(States.KillBossStart);
        GM.CC.controled = false;
        GM.CC.Shake(0.35f, 0.35f, true);
        // Real-time waits keep the two timings the same even if Time.timeScale is changed.
        yield return new WaitForSecondsRealtime(0.2f);
        GM.CC.ShowPoint(Boss.transform.position + new Vector3(2f, -1f, -10f), 0.1f, 1f);
        yield return new WaitForSecondsRealtime(0.8f);
        GM.CC.useBossArenaOffset = true;
        Mentor.dialogueIndex = 8;
        UO.SetTarget();
        UO.OnUse();
    }

    public void StartBattle()
    {
        ChangeState(States.KillBossProcess);
    }

    /// <summary>
    /// Sets the state field directly. ChangeState has no END case, so this skips only the
    /// same-state guard. FixedUpdate's END branch then walks the Mentor to the stairs once its
    /// controller has no target.
    /// </summary>
    public void EndBattle()
    {
        Mentor.dialogueIndex = 10;
        Mentor.GetComponent<UO_Dialogue>().enabled = false;
        NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Go to the Catacombs" : "Отправиться в Катакомбы");
        state = States.END;
    }

    /// <summary>
    /// Sets RunTutorial so that Update watches the right panel for a press and then for movement.
    /// </summary>
    private void ShowRightPanelHand()
    {
        RightPanelHand.SetActive(true);
        RunTutorial = true;
    }
}
