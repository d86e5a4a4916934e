using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game HUD and the player's buttons. It shows the player's HP, stamina and XP bars, the
/// active effects, the quick slots and the icons of the chosen skills, and flashes the screen on
/// damage. Each frame it turns the attack buttons into the player controller's calls for the
/// player's class and chosen skills, and handles quick-slot use, slot cycling, target lock and the
/// right-top panel. Buttons act only while the game screen is up.
/// </summary>
public class PlayerInputManager : MonoBehaviour {

    public static PlayerInputManager Instance;

    /// <summary>
    /// Set by the player's controller when it starts.
    /// </summary>
    [HideInInspector] public PlayerController PC;

    /// <summary>
    /// Colours of mob names; the tutorial's boss uses index 2.
    /// </summary>
    public Color[] mobNameColor;

    [Header("Bars")]
    public Image HP_bar;
    public Image ST_bar;
    public Image XP_bar;
    public Text lvlText;

    [Header("Effects")]
    public GameObject EffectIconGO;
    public Transform EffectsContainer;

    [Header("Quick slots")]
    public UsableSlot[] slots;
    public Transform slotCursor;

    [Header("Skills")]
    // Icons of the speed, strength and special attack, in that order.
    public Image[] skillIcons;
    /// <summary>
    /// Indexed as the attacks are: class * 9 + kind * 3 + chosen skill, where kind is 0 speed,
    /// 1 strength, 2 special (54 sprites).
    /// </summary>
    public Sprite[] skillSprites;

    [Header("Damage")]
    public Image damageScreen;
    public float damageAlpha = 0.4f;
    public float damageFadeSpeed = 1.5f;

    Character character;
    UI_RightTopBar rightBar;
    LocationManager_TutorialLight tutorial;
    /// <summary>
    /// Speed, strength and special buttons whose press was passed on; only these get a release.
    /// </summary>
    bool[] held = new bool[3];

    void Awake() {
        Instance = this;
        rightBar = GetComponentInChildren<UI_RightTopBar>();
    }

    void Start() {
        tutorial = FindObjectOfType<LocationManager_TutorialLight>();

        // The slot chosen in the inventory is saved there and restored here.
        GameManager.Instance.Inventory.curUsableIndex = FileBasedPrefs.GetInt("curUsableIndex", 0);
    }

    Character GetCharacter() {
        if (!character) {
            character = FindObjectOfType<Character>();
        }
        return character;
    }

    void Update() {
        if (!GetCharacter()) {
            return;
        }

        UpdateBarsSize();

        if (damageScreen.color.a > 0) {
            damageScreen.color = new Color(damageScreen.color.r, damageScreen.color.g, damageScreen.color.b, Mathf.Clamp01(damageScreen.color.a - damageFadeSpeed * Time.deltaTime));
        }

        if (PC) {
            ReadButtons();
        }
    }

    void ReadButtons() {
        // A held special ends when its button is let go, even if a menu opened meanwhile.
        for (int i = 0; i < 3; i++) {
            if (held[i] && KeyBinding.GetButtonUp((int)AllButtons.Attack_Spd + i)) {
                held[i] = false;
                AttackButton(i, false);
            }
        }

        if (GameManager.Instance.screenState != GameManager.ScreenStates.GAME || character.HP_cur <= 0) {
            return;
        }

        // The tutorial unlocks the attack buttons one by one. Its locks are static, so they are
        // only heeded in the tutorial's scene (a tutorial left half-way would keep them shut).
        if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spd) && (!tutorial || LocationManager_TutorialLight.CanUse_AttackSpd)) {
            held[0] = true;
            AttackButton(0, true);
        }
        if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str) && (!tutorial || LocationManager_TutorialLight.CanUse_AttackStr)) {
            held[1] = true;
            AttackButton(1, true);
        }
        if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spec) && (!tutorial || LocationManager_TutorialLight.CanUse_AttackSpec)) {
            held[2] = true;
            AttackButton(2, true);
        }

        if (KeyBinding.GetButtonDown((int)AllButtons.UseItem)) {
            UseSlot(GameManager.Instance.Inventory.curUsableIndex);
        }
        if (KeyBinding.GetButtonDown((int)AllButtons.NextSlot)) {
            ChangeSlot(1);
        }
        if (KeyBinding.GetButtonDown((int)AllButtons.PrevSlot)) {
            ChangeSlot(-1);
        }

        // Locks the nearest target, or lets go of the locked one.
        if (KeyBinding.GetButtonDown((int)AllButtons.GetTarget)) {
            PC.UpdTarget(Vector2.zero);
        }

        // Cycles the right-top panel's tabs; past the last one it closes.
        if (KeyBinding.GetButtonDown((int)AllButtons.NextRightMenu) && rightBar) {
            rightBar.ChangeTab((int)rightBar.cur_state + 1);
        }
    }

    /// <summary>
    /// kind 0 is the speed attack, 1 the strength attack, 2 the special. The controller's attack
    /// index is class * 9 + kind * 3 + chosen skill (warrior 0-5, archer 9-14, wizard 18-23,
    /// hunter 27-32, berserker 36-41, necromancer 45/47). Specials, the berserker's spin and the
    /// necromancer's flame are held: they get the press and the release.
    /// </summary>
    void AttackButton(int kind, bool press) {
        CharacterClasses charClass = ((Character)PC._creature).charClass;
        int skill = ChosenSkill(charClass, kind);
        int index = (int)charClass * 9 + kind * 3 + skill;

        if (kind == 0) {
            if (charClass == CharacterClasses.NECROM && skill == 1) {
                PC.Necr_AttackSpd_Health(press);
            } else if (press) {
                PC.Attack(index);
            }
        } else if (kind == 1) {
            if (charClass == CharacterClasses.BERSERKER && skill == 0) {
                if (press) {
                    PC.Attack(index);
                } else {
                    PC.BersRotateAttackLoop(false);
                }
            } else if (charClass == CharacterClasses.NECROM) {
                // The necromancer's runes come from the "hunterSpec" animation, whose event
                // (HunterSign) places the rune of the chosen kind.
                if (press) {
                    PC.BersSpecFunction(true);
                }
            } else if (press) {
                PC.Attack(index);
            }
        } else {
            switch (charClass) {
                case CharacterClasses.WARRIOR:
                    PC.Block(press);
                    break;
                case CharacterClasses.ARCHER:
                    if (press) PC.ArchSpecial(true);
                    break;
                case CharacterClasses.WIZARD:
                    PC.WizSpecial(press);
                    break;
                case CharacterClasses.HUNTER:
                    if (press) PC.HunterSpecial(true);
                    break;
                case CharacterClasses.BERSERKER:
                    if (press) PC.BersSpecFunction(true);
                    break;
                case CharacterClasses.NECROM:
                    PC.NecrSpecial(press);
                    break;
            }
        }
    }

    /// <summary>
    /// The skill chosen for one kind of attack (0, 1 or 2), as the character screen saved it.
    /// </summary>
    int ChosenSkill(CharacterClasses charClass, int kind) {
        switch (charClass) {
            case CharacterClasses.WARRIOR:
                return kind == 0 ? (int)PC.warriorSkill_Speed : kind == 1 ? (int)PC.warriorSkill_Strength : (int)PC.warriorSkill_Special;
            case CharacterClasses.ARCHER:
                return kind == 0 ? (int)PC.archerSkill_Speed : kind == 1 ? (int)PC.archerSkill_Strength : (int)PC.archerSkill_Special;
            case CharacterClasses.WIZARD:
                return kind == 0 ? (int)PC.wizardSkill_Speed : kind == 1 ? (int)PC.wizardSkill_Strength : (int)PC.wizardSkill_Special;
            case CharacterClasses.HUNTER:
                return kind == 0 ? (int)PC.hunterSkill_Speed : kind == 1 ? (int)PC.hunterSkill_Strength : (int)PC.hunterSkill_Special;
            case CharacterClasses.BERSERKER:
                return kind == 0 ? (int)PC.bersSkill_Speed : kind == 1 ? (int)PC.bersSkill_Strength : (int)PC.bersSkill_Special;
            default:
                return kind == 0 ? (int)PC.NecroSPD : kind == 1 ? (int)PC.NecroSTR : (int)PC.NecroSPEC;
        }
    }

    /// <summary>
    /// Uses one unit of the item in a quick slot, as the inventory's use button does: its effect,
    /// its sound, one less in the saved count (never below 1) and in the stack; an empty stack
    /// leaves the slot and the bag. Slot buttons call it with their index.
    /// </summary>
    public void UseSlot(int index) {
        if (GameManager.Instance.screenState != GameManager.ScreenStates.GAME) {
            return;
        }

        Character character = GetCharacter();
        if (index >= character.usables.Length || !character.usables[index]) {
            return;
        }

        SO_ItemUsable item = character.usables[index];
        character.AddEffect(item.effect, true);
        if (SFXController.Instance && item.useSound) {
            SFXController.Instance.PlaySFX(item.useSound, SFXController.Instance.transform.position);
        }

        if (FileBasedPrefs.GetInt(item.Name, 0) > 1) {
            FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
        }
        item.count--;

        if (item.count <= 0) {
            character.usables[index] = null;
            character.inventory.Remove(item);
        }

        UpdateSlots();
    }

    /// <summary>
    /// Moves the current quick slot by step, wrapping at both ends.
    /// </summary>
    void ChangeSlot(int step) {
        if (character.usablesSize == 0) {
            return;
        }

        InventoryManager IM = GameManager.Instance.Inventory;
        IM.curUsableIndex = (IM.curUsableIndex + step + character.usablesSize) % character.usablesSize;
        UpdateSlots();
    }

    /// <summary>
    /// Shows as many quick slots as the character has pockets, each with its item's icon and
    /// count, and puts the cursor on the current one.
    /// </summary>
    public void UpdateSlots() {
        Character character = GetCharacter();

        for (int i = 0; i < slots.Length; i++) {
            slots[i].gameObject.SetActive(i < character.usablesSize);
            if (i < character.usablesSize) {
                SO_ItemUsable item = character.usables[i];
                slots[i].icon.color = item ? Color.white : Color.clear;
                if (item) {
                    slots[i].icon.sprite = item.Icon;
                }
                slots[i].countText.text = item ? item.count.ToString() : string.Empty;
            }
        }

        int cur = GameManager.Instance.Inventory.curUsableIndex;
        slotCursor.gameObject.SetActive(cur < character.usablesSize);
        if (cur < character.usablesSize) {
            slotCursor.position = slots[cur].transform.position;
        }
    }

    /// <summary>
    /// Rebuilds the row of effect icons from the character's current effects.
    /// </summary>
    public void UpdateBuffsList() {
        Character character = GetCharacter();

        for (int i = EffectsContainer.childCount - 1; i >= 0; i--) {
            Destroy(EffectsContainer.GetChild(i).gameObject);
        }

        foreach (IEffect effect in character.buffsList) {
            if (effect.icon) {
                Instantiate(EffectIconGO, EffectsContainer).GetComponent<EffectIcon>().Init(effect);
            }
        }
    }

    /// <summary>
    /// Fills the HP, stamina and XP bars from the character's current and maximum values (effects
    /// change the maximums) and shows the level.
    /// </summary>
    public void UpdateBarsSize() {
        Character character = GetCharacter();

        HP_bar.fillAmount = character.HP_cur / character.HP_max;
        ST_bar.fillAmount = character.ST_cur / character.ST_max;
        XP_bar.fillAmount = character.xp_cur / character.xp_max;
        lvlText.text = character.lvl.ToString();
    }

    /// <summary>
    /// Shows the icons of the three skills the player's class has chosen.
    /// </summary>
    public void UpdateSkillsIcons() {
        CharacterClasses charClass = ((Character)PC._creature).charClass;

        for (int kind = 0; kind < 3; kind++) {
            skillIcons[kind].sprite = skillSprites[(int)charClass * 9 + kind * 3 + ChosenSkill(charClass, kind)];
        }
    }

    /// <summary>
    /// The damage flash: the screen overlay appears and fades out in Update.
    /// </summary>
    public void GetDamageScreen() {
        damageScreen.color = new Color(damageScreen.color.r, damageScreen.color.g, damageScreen.color.b, damageAlpha);
    }
}
