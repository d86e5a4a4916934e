/*
 * Holds a skill level from 0 to 25, stored in FileBasedPrefs under "skill_" plus nameID, and
 * builds its localized name, description and upgrade text. ReloadSkill loads and clamps the level,
 * and SaveSkill writes it back. Upgrage goes through each UpgradeClass and shows the next level's
 * value with the current one in parentheses, or only the current value at level 25. Values come
 * from the Custom_EN or Custom_RU string arrays when they are long enough, chosen by the "lang"
 * pref. Otherwise they are computed as valueDefault plus valuePerLvl times the level.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
public class Skill : MonoBehaviour
{
    public string nameID;
    public int lvl;
    public Sprite icon;    
    public bool _default = false;
    public List<UpgradeClass> upgrades;
    public string Name
    {
        get
        {
            // At level 3 the name gets a suffix of " (", the short level label, " 3)". At level 0
            // there is no suffix.
            return LanguageManager.Instance.GetTextValue("skill_" + nameID) + (lvl > 0 ? " (" + LanguageManager.Instance.GetTextValue("main_lvl_short") +" " + lvl + ")" : string.Empty);
        }
    }
    public string Description
    {
        get
        {
            return LanguageManager.Instance.GetTextValue("skill_dsc_" + nameID);
        }
    }
    public string Upgrage
    {
        get
        {
            string text = string.Empty; // by default
            // The "next level" header appears only for levels 1 to 24.
            if (lvl > 0 && lvl < 25)
            {
                text += LanguageManager.Instance.GetTextValue("skillUI_lvlNext") + ":";
            }
            foreach (UpgradeClass u in upgrades)
            {
                // Custom strings are used when Custom_RU is long enough for this level: it (and
                // the matching EN array) is read up to index lvl+1, or up to 25 at the top level.
                if (u.Custom_RU != null && u.Custom_RU.Length > (lvl < 25 ? lvl + 1 : 25) && lvl > 0)
                {
                    // A "lang" value of 0 selects the English strings, and any other value selects
                    // Russian. Only Custom_RU's length is checked, so Custom_EN must be at least
                    // as long. At level 3 this shows entry 4, then entry 3 in parentheses when the
                    // two differ. At level 25 it shows entry 25 alone.
                    switch (FileBasedPrefs.GetInt("lang", 0))
                    {
                        case 0: //En
                            
                            text += "\n";
                            if (lvl == 25)
                            {
                                text += u.Custom_EN[lvl];
                            }
                            else
                            {
                                text += u.Custom_EN[lvl+1];
                            }
                            if (lvl < 25 && u.Custom_EN[lvl] != u.Custom_EN[lvl + 1])
                            {
                                text += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_EN[lvl] + ")";
                            }
                            break;
                        default:
                            
                            text += "\n";
                            if (lvl == 25)
                            {
                                text += u.Custom_RU[lvl];
                            }
                            else
                            {
                                text += u.Custom_RU[lvl + 1];
                            }
                            if (lvl < 25 && u.Custom_RU[lvl] != u.Custom_RU[lvl + 1])
                            {
                                text += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_RU[lvl] + ")";
                            }
                            break;
                    }

                }
                else
                {
                    // The next-level value is written only for levels 1 to 24. The current value
                    // is added in the block further down.
                    if (lvl > 0 && lvl < 25)
                    {
                        text += "\n";
                        if (u.percents)
                        {
                            // The sign is chosen from the level-1 value, valueDefault +
                            // valuePerLvl. With a default of 5, 2 per level and lvl 3, this prints
                            // "+13%".
                            text += u.valueDefault + u.valuePerLvl < 0 ? string.Empty : "+";
                            text += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            text += "%";
                        }
                        else if (u.step != 1)
                        {
                            // When step is not 1, (lvl + 1) / step is integer division, so the
                            // value rises once every step levels. With step 5 at lvl 4, 5 / 5 = 1
                            // adds one valuePerLvl. Step must not be 0.
                            text += u.valueDefault + u.valuePerLvl * (lvl+u.step) < 0 ? string.Empty : "+";
                            text += (u.valueDefault + u.valuePerLvl * ((lvl + 1) / u.step)).ToString();
                        }
                        else if (u.notInt)
                        {
                            // With onlyOdd, a value whose floor is even is shown one lower. In
                            // this non-integer branch, 6.4 prints as 5.4; the integer branch below
                            // would print 5.
                            if (u.onlyOdd)
                            {
                                if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 == 0)
                                {
                                    text += (u.valueDefault + u.valuePerLvl * (lvl + 1) - 1);
                                }
                                else
                                {
                                    text += (u.valueDefault + u.valuePerLvl * (lvl + 1));
                                }
                            }
                            else
                            {
                                text += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            }
                        }
                        else
                        {
                            if (u.onlyOdd)
                            {
                                if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 == 0)
                                {
                                    text += (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) - 1);
                                }
                                else
                                {
                                    text += (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)));
                                }
                            }
                            else
                            {
                                text += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            }
                        }

                        // The label text is looked up as "skillUI_" plus the upgrade's id.
                        text += " ";
                        text += LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                    }

                    // The current value is added in parentheses only when it differs from the next
                    // level's. At level 25 it goes on its own line with a sign and label instead.
                    if (lvl > 0)
                    {
                        if (u.percents)
                        {
                            if (u.valueDefault + u.valuePerLvl * (lvl + 1) != u.valueDefault + u.valuePerLvl * (lvl) || lvl == 25)
                            {
                                if(lvl < 25)
                                {
                                    text += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                }
                                else
                                {
                                    text += "\n" + (u.valueDefault + u.valuePerLvl < 0 ? string.Empty : "+");
                                }
                                text += (u.valueDefault + u.valuePerLvl * (lvl)).ToString();
                                text += "%";
                                if(lvl < 25)
                                {
                                    text += ")";
                                }
                                else
                                {
                                    text += " " + LanguageManager.Instance.GetTextValue("skillUI_"+u.id);
                                }
                            }
                        }
                        else if (u.step != 1)
                        {
                            // With step 5 at lvl 4, the next value uses 5 / 5 = 1 and the current
                            // uses 4 / 5 = 0. They differ, so the current value is shown.
                            if (u.valueDefault + u.valuePerLvl * ((lvl + 1) / u.step) != u.valueDefault + u.valuePerLvl * ((lvl) / u.step) || lvl == 25)
                            {
                                if (lvl < 25)
                                {
                                    text += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                }
                                else
                                {
                                    text += "\n" + (u.valueDefault + u.valuePerLvl < 0 ? string.Empty : "+");
                                }
                                text += (u.valueDefault + u.valuePerLvl * ((lvl) / u.step)).ToString();
                                if (lvl < 25)
                                {
                                    text += ")";
                                }
                                else
                                {
                                    text += " " + LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        }
                        else if (u.onlyOdd)
                        {
                            // For onlyOdd upgrades, the current value is shown only when the next
                            // level's floored value is odd.
                            if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 != 0)
                            {
                                if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25)
                                {
                                    if (lvl < 25)
                                    {
                                        text += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                    }
                                    else
                                    {
                                        text += "\n";
                                    }

                                    // Even values show one lower, as the next level's value does.
                                    text += (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) % 2 == 0 ? Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl) - 1) : Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl))).ToString();
                                    if (lvl < 25)
                                    {
                                        text += ")";
                                    }
                                    else
                                    {
                                        text += " " + LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                    }
                                }
                            }
                        }
                        else if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25)
                        {
                            if (lvl < 25)
                            {
                                text += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                            }
                            else
                            {
                                text += "\n";
                            }
                            text += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)).ToString();
                            if (lvl < 25)
                            {
                                text += ")";
                            }
                            else
                            {
                                text += " " + LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                            }
                        }
                    }
                }
            }
            return text;
        }
    }

    void Start()
    {
    }
    public void ReloadSkill()
    {
        // Unsaved skills start at 1 when marked _default, otherwise at 0. The clamp to 0..25 keeps
        // Upgrage's array index within entry 25.
        lvl = FileBasedPrefs.GetInt("skill_" + nameID, _default ? 1 : 0);
        lvl = Mathf.Clamp(lvl, 0, 25);
    }
    public void SaveSkill()
    {
        // Stores lvl as it currently stands under the same key ReloadSkill reads.
        FileBasedPrefs.SetInt("skill_" + nameID, lvl);
    }
}

/// <summary>
/// Display data for one upgrade line in Skill.Upgrage. The value at level n is valueDefault +
/// valuePerLvl × n, or × (n / step) when step is not 1. The percents flag appends "%".
/// </summary>
[System.Serializable]
public class UpgradeClass
{
    public float valueDefault;
    public float valuePerLvl;
    public bool percents = false;
    public string id; // id is a _id in language file
    /// <summary>
    /// Levels per value increase, in integer division. A value of 1 means the value increases every
    /// level.
    /// </summary>
    public int step = 1;
    public bool onlyOdd = false;
    public bool notInt = false;
    /// <summary>
    /// Per-level display strings, indexed by skill level. They need more than lvl + 1 entries, or
    /// 26 entries at level 25.
    /// </summary>
    public string[] Custom_RU;
    public string[] Custom_EN;
}
