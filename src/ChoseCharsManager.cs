using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// The character screen (scene "characters", between the base and the world map). The player
/// picks a class (pref curChar), chooses one skill of each kind for it (curSkill&lt;class&gt;_spd,
/// _str, _spc) and spends the class's points (curPoints&lt;class&gt;, which is also the class's
/// level) on skill levels (skill_&lt;nameID&gt;, 1 point a level, up to 25). The shop's services
/// add points or take the levels back.
/// </summary>
public class ChoseCharsManager : MonoBehaviour {

    public Text GemsText;
    public Text CoinsText;

    [Header("Classes")]
    // One per class, in CharacterClasses order.
    public Button[] classButtons;
    /// <summary>
    /// The building (its nameID, saved as "bld_" + nameID) whose first level opens each class; an
    /// empty entry leaves the class always open.
    /// </summary>
    public string[] classBuildings;
    public Text classTitle;
    public Text pointsText;

    [Header("Skills")]
    // Indexed as the attacks are: class * 9 + kind * 3 + n, where kind is 0 speed, 1 strength,
    // 2 special (54 skills). Each needs an Image, tinted by its state.
    public Skill[] skills;
    public Text skillTitle;
    public Text skillDescription;
    public Text skillUpgrade;
    public Button upgradeButton;

    [Header("Audio")]
    public AudioClip ClickSFX;

    /// <summary>
    /// Bonus points of the shop's two level services.
    /// </summary>
    public int addLvlPoints = 1;
    public int addLvlGreatPoints = 5;

    static readonly string[] kindKeys = { "_spd", "_str", "_spc" };
    static readonly string[] classNames = { "WARRIOR", "ARCHER", "WIZARD", "HUNTER", "BERSERKER", "NECROMANCER" };

    SFXController SFX;
    int selectedSkill;
    bool leaving;

    /// <summary>
    /// The chosen class; it is the saved curChar itself, so it is right whichever screen asks first.
    /// </summary>
    public int classIndex {
        get {
            return FileBasedPrefs.GetInt("curChar", 0);
        }
    }

    int Points {
        get {
            return FileBasedPrefs.GetInt("curPoints" + classIndex, 0);
        }
        set {
            FileBasedPrefs.SetInt("curPoints" + classIndex, value);
        }
    }

    void Awake() {
        SFX = FindObjectOfType<SFXController>();

        foreach (Skill skill in skills) {
            skill.ReloadSkill();
        }

        selectedSkill = classIndex * 9 + ChosenSkill(0);
        DrawClass();
    }

    bool ClassOpened(int index) {
        return string.IsNullOrEmpty(classBuildings[index]) || FileBasedPrefs.GetInt("bld_" + classBuildings[index], 0) > 0;
    }

    int ChosenSkill(int kind) {
        return FileBasedPrefs.GetInt("curSkill" + classIndex + kindKeys[kind], 0);
    }

    public void ChoseClass(int index) {
        if (!ClassOpened(index)) {
            return;
        }

        FileBasedPrefs.SetInt("curChar", index);
        selectedSkill = index * 9 + ChosenSkill(0);
        DrawClass();

        // The shop lists the equipment of the chosen class.
        if (ItemsShopManager.Instance) {
            ItemsShopManager.Instance.UpdateShopDisplay();
        }

        if (SFX) {
            SFX.PlaySFX(ClickSFX, SFX.transform.position);
        }
    }

    void DrawClass() {
        for (int i = 0; i < classButtons.Length; i++) {
            classButtons[i].interactable = ClassOpened(i);
        }

        classTitle.text = LanguageManager.Instance.GetTextValue(classNames[classIndex]);

        for (int i = 0; i < skills.Length; i++) {
            skills[i].gameObject.SetActive(i / 9 == classIndex);
        }

        DrawSkills();
        ShowSkill();
        UpdateSkillPoints();
    }

    /// <summary>
    /// Chosen skills are white, learned ones grey, the others dark.
    /// </summary>
    void DrawSkills() {
        for (int i = classIndex * 9; i < classIndex * 9 + 9; i++) {
            Color color = new Color(0.3f, 0.3f, 0.3f);
            if (ChosenSkill(i % 9 / 3) == i % 3) {
                color = Color.white;
            } else if (skills[i].lvl > 0) {
                color = Color.grey;
            }
            skills[i].GetComponent<Image>().color = color;
        }
    }

    void ShowSkill() {
        skillTitle.text = skills[selectedSkill].Name;
        skillDescription.text = skills[selectedSkill].Description;
        skillUpgrade.text = skills[selectedSkill].Upgrage;
    }

    /// <summary>
    /// A skill's button: shows the skill and, once it has a level, makes it the chosen skill of
    /// its kind. index counts in the skills array.
    /// </summary>
    public void SelectSkill(int index) {
        selectedSkill = index;

        if (skills[index].lvl > 0) {
            FileBasedPrefs.SetInt("curSkill" + classIndex + kindKeys[index % 9 / 3], index % 3);
        }

        DrawSkills();
        ShowSkill();
        UpdateSkillPoints();

        if (SFX) {
            SFX.PlaySFX(ClickSFX, SFX.transform.position);
        }
    }

    /// <summary>
    /// Raises the shown skill by one level for one point.
    /// </summary>
    public void UpgradeSkill() {
        Skill skill = skills[selectedSkill];
        if (Points < 1 || skill.lvl >= 25) {
            return;
        }

        skill.lvl++;
        skill.SaveSkill();
        Points = Points - 1;

        DrawSkills();
        ShowSkill();
        UpdateSkillPoints();

        if (SFX) {
            SFX.PlaySFX(ClickSFX, SFX.transform.position);
        }
    }

    /// <summary>
    /// The shop's oblivion service: the class's skills go back to their starting level (1 for
    /// default skills, else 0). With returnPoints the levels taken are given back as points. A
    /// chosen skill left without a level gives way to the first learned one of its kind.
    /// </summary>
    public void ResetSkills(AudioClip sfx, bool returnPoints) {
        int points = 0;

        for (int i = classIndex * 9; i < classIndex * 9 + 9; i++) {
            int startLvl = skills[i]._default ? 1 : 0;
            if (skills[i].lvl > startLvl) {
                points += skills[i].lvl - startLvl;
                skills[i].lvl = startLvl;
                skills[i].SaveSkill();
            }
        }

        for (int kind = 0; kind < 3; kind++) {
            if (skills[classIndex * 9 + kind * 3 + ChosenSkill(kind)].lvl == 0) {
                int first = 0;
                for (int n = 2; n >= 0; n--) {
                    if (skills[classIndex * 9 + kind * 3 + n].lvl > 0) {
                        first = n;
                    }
                }
                FileBasedPrefs.SetInt("curSkill" + classIndex + kindKeys[kind], first);
            }
        }

        if (returnPoints) {
            Points = Points + points;
        }

        if (SFX) {
            SFX.PlaySFX(sfx, SFX.transform.position);
        }

        DrawClass();
    }

    /// <summary>
    /// The shop's level services give the chosen class points (its level).
    /// </summary>
    public void AddLvl(AudioClip sfx) {
        Points = Points + addLvlPoints;

        if (SFX) {
            SFX.PlaySFX(sfx, SFX.transform.position);
        }

        UpdateSkillPoints();
    }

    public void AddLvlGreat(AudioClip sfx) {
        Points = Points + addLvlGreatPoints;

        if (SFX) {
            SFX.PlaySFX(sfx, SFX.transform.position);
        }

        UpdateSkillPoints();
    }

    /// <summary>
    /// Refreshes the points, gems and coins texts and whether the shown skill can be raised.
    /// </summary>
    public void UpdateSkillPoints() {
        pointsText.text = LanguageManager.Instance.GetTextValue("ui_skills_points") + " " + Points;

        // Below 10 the value is written plainly, because "{0:0,0}" pads to two digits.
        GemsText.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0));
        CoinsText.text = FileBasedPrefs.GetInt("money", 0) < 10 ? FileBasedPrefs.GetInt("money", 0).ToString() : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money", 0));

        upgradeButton.interactable = Points >= 1 && skills[selectedSkill].lvl < 25;
    }

    /// <summary>
    /// On to the world map. A second press while the scene fades does nothing.
    /// </summary>
    public void ButNext() {
        if (leaving) {
            return;
        }
        leaving = true;

        Fading.LoadScene("worldMap", false, false);

        if (SFX) {
            SFX.PlaySFX(ClickSFX, SFX.transform.position);
        }
    }

    /// <summary>
    /// Back to the base.
    /// </summary>
    public void ButBack() {
        if (leaving) {
            return;
        }
        leaving = true;

        Fading.LoadScene("base", false, false);

        if (SFX) {
            SFX.PlaySFX(ClickSFX, SFX.transform.position);
        }
    }
}
