using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The saved profile, written by SavingData.GameDataToString with JsonUtility (public fields
/// only) and read back by Load (local file) or LoadFromCloud (text from the cloud).
/// </summary>
[Serializable]
public class SavingDataClass
{
    public int[] freeSkillPoints;
    public int[] buildingsLvls;
    public int[] heroSkillsLvls;
    public int[] locationsLvls;
    public int[] itemsEquipmentValues;
    public int[] itemsUsedValues;
    public AllPets[] allPets;
    public string[] curPet;

    public string questsDaily;
    public int questDate;

    public int gold;
    public int gems;
    public int ads;
    public int join;
    public int rate;
    public int maxRaids;
    public int tutorial;
    public int CheckUltimateBonus;
    public int chekcTutorial;
    public int guildLvl;

    public int date_year;
    public int date_month;
    public int date_day;
    public int date_hour;
    public int date_minute;

    public int defaultSkill_warrior1;
    public int defaultSkill_warrior2;
    public int defaultSkill_warrior3;
    public int defaultSkill_archer1;
    public int defaultSkill_archer2;
    public int defaultSkill_archer3;
    public int defaultSkill_wizard1;
    public int defaultSkill_wizard2;
    public int defaultSkill_wizard3;
    public int defaultSkill_hunter1;
    public int defaultSkill_hunter2;
    public int defaultSkill_hunter3;
    public int defaultSkill_berserk1;
    public int defaultSkill_berserk2;
    public int defaultSkill_berserk3;
    public int defaultSkill_necr1;
    public int defaultSkill_necr2;
    public int defaultSkill_necr3;

    /// <summary>
    /// Returns null when there is no save file.
    /// </summary>
    public static SavingDataClass Load(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }
        return JsonUtility.FromJson<SavingDataClass>(Encoding.UTF8.GetString(File.ReadAllBytes(filePath)));
    }

    /// <summary>
    /// Returns null when the cloud sent nothing.
    /// </summary>
    public static SavingDataClass LoadFromCloud(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        return JsonUtility.FromJson<SavingDataClass>(json);
    }
}
