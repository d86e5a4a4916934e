/*
 * Moves game progress between FileBasedPrefs keys and a single JSON save file under the game's
 * data folder, and can also apply cloud data. GameDataToString reads every tracked key into the
 * cached DATA object and serialises it, and CreateSave writes that text to disk. LoadData and
 * StringToGameData go the other way: they parse a save into DATA and hand it to LoadConfirm, which
 * writes each value back under the same key it came from. The cloud path is driven by flags:
 * LoadDataCloud clears isCloudDataLoaded and records loadMe, and StringToGameData later sets the
 * flag and decides from loadMe whether to apply the data.
 */
#define USE_CLOUD_SAVE
#define CAST_COMMON
#define CAST_UTILS
#define CAST_DEBUG

using UnityEngine;
using System.IO;
using System.Text;
using System;

using Debug = UnityEngine.Debug;

/// <summary>
/// Lets the asset be created from the Unity editor's create menu under DATA/SavingFile.
/// </summary>
[CreateAssetMenu(menuName = "DATA/SavingFile")]

public class SavingData : ScriptableObject {
    /// <summary>
    /// Key names set in the inspector; index i of each list pairs with index i of the matching int
    /// array in DATA, both when saving and when loading.
    /// </summary>
    [SerializeField] string[] buildings, heroes, locations, itemsEquipment, itemsUsed;
    /// <summary>
    /// Cached save object shared by the serialise, load and cloud methods; it can be replaced or
    /// left null by StringToGameData, and GameDataToString recreates it when null.
    /// </summary>
    SavingDataClass DATA;
    /// <summary>
    /// Appended to Application.dataPath, which has no trailing slash, so the leading slash is
    /// needed.
    /// </summary>
    public const string path = "/PocketRogues Saves/PRogues.prs";
    public bool isSaving;
    /// <summary>
    /// Cleared by LoadDataCloud and set by StringToGameData, even when the cloud text fails to
    /// parse.
    /// </summary>
    public bool isCloudDataLoaded;
    /// <summary>
    /// Read by StringToGameData: when false, the parsed data is kept in DATA but not written to
    /// prefs.
    /// </summary>
    public bool loadMe;
    public bool saveComplete;
    public void CreateSave(){
		// The folder is created first because File.WriteAllBytes does not create missing
		// directories.
		if (!Directory.Exists (Application.dataPath + "/PocketRogues Saves/")) {
			Directory.CreateDirectory (Application.dataPath + "/PocketRogues Saves/");
		}
		Debug.Log( Application.dataPath+path);
		// Rebuilds DATA from the current prefs and overwrites any earlier save file with its UTF-8
		// JSON.
		File.WriteAllBytes(Application.dataPath + path, Encoding.UTF8.GetBytes(GameDataToString()));


    }
    /// <summary>
    /// Reads prefs into values, despite the name. Only min(names, values) entries are filled;
    /// listed starting skills default to 1 when the key is absent and everything else to 0, so a
    /// new "skill_block" key reads as 1.
    /// </summary>
    void SetValuesArray(string[] names,int[] values){
        int count = names.Length;
        if (names.Length > values.Length)
        {
            count = values.Length;
        }
        for (int i = 0; i < count; i++)
        {
			if (names [i] == "skill_block" || names [i] == "skill_spdAtck" || names [i] == "skill_strAtck" || names [i] == "skill_spdArch" || names [i] == "skill_strArch" || names [i] == "skill_spcArchHide" || names [i] == "skill_wizBlackFire" || names [i] == "skill_wizFireball" || names [i] == "skill_wizShield" || names [i] == "skill_huntArchMain" || names [i] == "skill_huntAtckSpd" || names [i] == "skill_huntSpecStep" || names [i] == "skill_bersAtckStun" || names[i] == "skill_bersStrRotate" || names[i] == "skill_bersSpecAngry" || names[i] == "skill_necrSpd_DarkSphere" || names[i] == "skill_necrStr_Spawner" || names[i] == "skill_necrSpec_Skeletons") {
				values [i] = FileBasedPrefs.GetInt (names [i], 1);
			}
			else 
				values[i] = FileBasedPrefs.GetInt(names[i], 0);
        }
    }
    public void LoadData()
    {
		// If the loaded object is null, LoadConfirm will dereference it.
		DATA = SavingDataClass.Load(Application.dataPath + path);
        LoadConfirm(DATA);
    }
	/// <summary>
	/// Loads a fresh object from disk on every access and does not touch the cached DATA.
	/// </summary>
	public static SavingDataClass GetDATA{
		get{ return SavingDataClass.Load(Application.dataPath + path); }
	}
   
    /// <summary>
    /// Writes values into prefs, despite the name. With 5 names and a saved array of 3, only the
    /// first 3 keys are written and the other 2 keep their current prefs values.
    /// </summary>
    void GetValuesArray(string[] names, int[] values){
        int count = names.Length;
        if (names.Length > values.Length)
        {
            count = values.Length;
        }
        for (int i = 0; i < count; i++)
        { 
		    FileBasedPrefs.SetInt(names[i], values[i]);
		}
	}
	/// <summary>
	/// LoadDataCloud only resets flags, so this returns whatever DATA already held from the last
	/// load or serialise, and a later StringToGameData will not apply its data to prefs.
	/// </summary>
	public SavingDataClass GetDATA_Cloud(){
		isSaving = false;
		Debug.Log ("GetData_cloud");
		LoadDataCloud (false);
		return DATA;
	}

    /// <summary>
    /// Array sizes follow the current name lists, so a save always has one slot per listed key at
    /// the time of saving.
    /// </summary>
    public string GameDataToString()
    {
        if (DATA == null)
            DATA = new SavingDataClass();
        // Six slots, one per hero index, read from "curPoints0" to "curPoints5".
        DATA.freeSkillPoints = new int[6];
        DATA.buildingsLvls = new int[buildings.Length];
        DATA.heroSkillsLvls = new int[heroes.Length];
        DATA.locationsLvls = new int[locations.Length];
        DATA.itemsEquipmentValues = new int[itemsEquipment.Length];
        DATA.itemsUsedValues = new int[itemsUsed.Length];
        DATA.allPets = new AllPets[6];
        DATA.curPet = new string[6];
        SetValuesArray(buildings, DATA.buildingsLvls);
        SetValuesArray(heroes, DATA.heroSkillsLvls);
        SetValuesArray(locations, DATA.locationsLvls);
        SetValuesArray(itemsEquipment, DATA.itemsEquipmentValues);
        SetValuesArray(itemsUsed, DATA.itemsUsedValues);
        for (int i = 0; i < DATA.freeSkillPoints.Length; i++)
        {
            DATA.freeSkillPoints[i] = FileBasedPrefs.GetInt("curPoints" + i, 0);
        }

        // Six hero indices with three pets each; LoadConfirm relies on this exact shape when
        // restoring.
        for (int i = 0; i < 6; i++)
        {
			DATA.curPet [i] = FileBasedPrefs.GetString ("pet" + i, string.Empty);
            DATA.allPets[i] = new AllPets();
            DATA.allPets[i].pets = new PetData[3];
            for (int j = 0; j < 3; j++)
            {
                DATA.allPets[i].pets[j] = new PetData();
                // The "opened" key is the name of pet j followed by hero index i, and the stat keys
                // add a suffix to it. For example, i = 2, j = 1 reads "opened" from "lynx2" and hp
                // from "lynx2_hp".
                DATA.allPets[i].pets[j].opened = FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i, 0);
                DATA.allPets[i].pets[j].hp = FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i + "_hp", 0);
                DATA.allPets[i].pets[j].dmg = FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i + "_dmg", 0);
                DATA.allPets[i].pets[j].spd = FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i + "_spd", 0);
            }
        }



		// Several keys differ from the field names (gold is "money", join is "invite",
		// chekcTutorial is "tutorialCheck"), and LoadConfirm must use the same keys.
		DATA.gold = FileBasedPrefs.GetInt("money", 0);
		DATA.gems = FileBasedPrefs.GetInt("gems", 0);
		DATA.guildLvl = FileBasedPrefs.GetInt("guildLvl", 0);
		DATA.ads = FileBasedPrefs.GetInt ("ads", 0);
		DATA.join = FileBasedPrefs.GetInt ("invite", 0);
		DATA.rate = FileBasedPrefs.GetInt ("rate", 0);
		DATA.maxRaids = FileBasedPrefs.GetInt ("maxRaids", 0);
		DATA.tutorial = FileBasedPrefs.GetInt ("tutorial", 0);
		DATA.CheckUltimateBonus = FileBasedPrefs.GetInt ("CheckUltimateBonus", 0);
        DATA.chekcTutorial = FileBasedPrefs.GetInt("tutorialCheck", 0);
        DATA.questsDaily = FileBasedPrefs.GetString("radiantToday", string.Empty);
        DATA.questDate = FileBasedPrefs.GetInt("radiantQuest_DAY", 0);
		// Keys are "curSkill" plus the hero index plus a slot suffix, so warrior is index 0 and
		// necromancer index 5.
		DATA.defaultSkill_warrior1 = FileBasedPrefs.GetInt ("curSkill0_spd", 0);
		DATA.defaultSkill_warrior2 = FileBasedPrefs.GetInt ("curSkill0_str", 0);
		DATA.defaultSkill_warrior3 = FileBasedPrefs.GetInt ("curSkill0_spc", 0);
		DATA.defaultSkill_archer1 = FileBasedPrefs.GetInt ("curSkill1_spd", 0);
		DATA.defaultSkill_archer2 = FileBasedPrefs.GetInt ("curSkill1_str", 0);
		DATA.defaultSkill_archer3 = FileBasedPrefs.GetInt ("curSkill1_spc", 0);
		DATA.defaultSkill_wizard1 = FileBasedPrefs.GetInt ("curSkill2_spd", 0);
		DATA.defaultSkill_wizard2 = FileBasedPrefs.GetInt ("curSkill2_str", 0);
		DATA.defaultSkill_wizard3 = FileBasedPrefs.GetInt ("curSkill2_spc", 0);
		DATA.defaultSkill_hunter1 = FileBasedPrefs.GetInt ("curSkill3_spd", 0);
		DATA.defaultSkill_hunter2 = FileBasedPrefs.GetInt ("curSkill3_str", 0);
		DATA.defaultSkill_hunter3 = FileBasedPrefs.GetInt ("curSkill3_spc", 0);
		DATA.defaultSkill_hunter1 = FileBasedPrefs.GetInt ("curSkill3_spd", 0);
		DATA.defaultSkill_hunter2 = FileBasedPrefs.GetInt ("curSkill3_str", 0);
		DATA.defaultSkill_hunter3 = FileBasedPrefs.GetInt ("curSkill3_spc", 0);
		DATA.defaultSkill_berserk1 = FileBasedPrefs.GetInt ("curSkill4_spd", 0);
		DATA.defaultSkill_berserk2 = FileBasedPrefs.GetInt ("curSkill4_str", 0);
		DATA.defaultSkill_berserk3 = FileBasedPrefs.GetInt ("curSkill4_spc", 0);
		DATA.defaultSkill_necr1 = FileBasedPrefs.GetInt ("curSkill5_spd", 0);
		DATA.defaultSkill_necr2 = FileBasedPrefs.GetInt ("curSkill5_str", 0);
		DATA.defaultSkill_necr3 = FileBasedPrefs.GetInt ("curSkill5_spc", 0);

		// The timestamp is local time read once at the moment of serialising, split into parts.
		DateTime now = DateTime.Now;
		DATA.date_year = now.Year;
		DATA.date_month = now.Month;
		DATA.date_day = now.Day;
		DATA.date_hour = now.Hour;
		DATA.date_minute = now.Minute;

        // JsonUtility writes the serialisable public fields, including the nested AllPets and
        // PetData arrays.
        return JsonUtility.ToJson(DATA);
    }

    public void StringToGameData(string cloudData)
    {
        Debug.Log("cloudData: \n" + cloudData);

        // DATA is replaced by the parse result even when it is null.
        DATA = SavingDataClass.LoadFromCloud(cloudData);
		Debug.Log ("StringToGameData");

        // Applying to prefs needs both a parsed object and a loadMe request from the last
        // LoadDataCloud call.
        if (DATA != null && loadMe) {
            LoadConfirm(DATA);
        }

        isCloudDataLoaded = true;
    }
    /// <summary>
    /// The parameter shadows the field, so this writes the passed object, not necessarily the
    /// cached one, using the same keys GameDataToString reads.
    /// </summary>
    void LoadConfirm(SavingDataClass DATA)
    {
        GetValuesArray(buildings, DATA.buildingsLvls);
        GetValuesArray(heroes, DATA.heroSkillsLvls);
        GetValuesArray(locations, DATA.locationsLvls);
        GetValuesArray(itemsEquipment, DATA.itemsEquipmentValues);
        GetValuesArray(itemsUsed, DATA.itemsUsedValues);
        FileBasedPrefs.SetInt("money", DATA.gold);
        FileBasedPrefs.SetInt("gems", DATA.gems);
		FileBasedPrefs.SetInt ("ads", DATA.ads);
		FileBasedPrefs.SetInt ("invite", DATA.join);
		FileBasedPrefs.SetInt ("rate", DATA.rate);
		FileBasedPrefs.SetInt ("maxRaids", DATA.maxRaids);
		FileBasedPrefs.SetInt ("tutorial", DATA.tutorial);
		FileBasedPrefs.SetInt ("CheckUltimateBonus", DATA.CheckUltimateBonus);
        FileBasedPrefs.SetInt("tutorialCheck", DATA.chekcTutorial);
        // Expects freeSkillPoints to be present in the loaded object.
        for (int i = 0; i < DATA.freeSkillPoints.Length; i++)
        {
            FileBasedPrefs.SetInt("curPoints" + i, DATA.freeSkillPoints[i]);
        }
        // Pets are restored only when curPet is non-null and non-empty; otherwise every pet key is
        // left as it is in prefs.
        if (DATA.curPet != null)
        {
            if (DATA.curPet.Length > 0)
            {
                // Indexes six heroes and three pets directly, so allPets must have at least six
                // entries with three pets each, as GameDataToString builds them.
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i, DATA.allPets[i].pets[j].opened);
                        FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i + "_hp", DATA.allPets[i].pets[j].hp);
                        FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i + "_dmg", DATA.allPets[i].pets[j].dmg);
                        FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i + "_spd", DATA.allPets[i].pets[j].spd);
                    }
					FileBasedPrefs.SetString("pet" + i, DATA.curPet[i]);
                }
            }
        }
        FileBasedPrefs.SetInt("curSkill0_spd", DATA.defaultSkill_warrior1);
		FileBasedPrefs.SetInt("curSkill0_str", DATA.defaultSkill_warrior2);
		FileBasedPrefs.SetInt("curSkill0_spc", DATA.defaultSkill_warrior3);
		FileBasedPrefs.SetInt("curSkill1_spd", DATA.defaultSkill_archer1);
		FileBasedPrefs.SetInt("curSkill1_str", DATA.defaultSkill_archer2);
		FileBasedPrefs.SetInt("curSkill1_spc", DATA.defaultSkill_archer3);
		FileBasedPrefs.SetInt("curSkill2_spd", DATA.defaultSkill_wizard1);
		FileBasedPrefs.SetInt("curSkill2_str", DATA.defaultSkill_wizard2);
		FileBasedPrefs.SetInt("curSkill2_spc", DATA.defaultSkill_wizard3);
		FileBasedPrefs.SetInt("curSkill3_spd", DATA.defaultSkill_hunter1);
		FileBasedPrefs.SetInt("curSkill3_str", DATA.defaultSkill_hunter2);
		FileBasedPrefs.SetInt("curSkill3_spc", DATA.defaultSkill_hunter3);
		FileBasedPrefs.SetInt("curSkill4_spd", DATA.defaultSkill_berserk1);
		FileBasedPrefs.SetInt("curSkill4_str", DATA.defaultSkill_berserk2);
		FileBasedPrefs.SetInt("curSkill4_spc", DATA.defaultSkill_berserk3);
		FileBasedPrefs.SetInt("curSkill5_spd", DATA.defaultSkill_necr1);
		FileBasedPrefs.SetInt("curSkill5_str", DATA.defaultSkill_necr2);
		FileBasedPrefs.SetInt("curSkill5_spc", DATA.defaultSkill_necr3);
        
    }

    /// <summary>
    /// Only resets the loaded flag and stores the request; StringToGameData is what sets the flag
    /// back to true and reads loadMe.
    /// </summary>
    public void LoadDataCloud(bool loadMe)
    {
        isCloudDataLoaded = false;
        Debug.Log("LoadDataCloud...");
        this.loadMe = loadMe;
    }

    public void SaveDataCloud()
    {
    }
}

/// <summary>
/// Serialisable so JsonUtility includes each hero's pet list inside the save.
/// </summary>
[System.Serializable]
public class AllPets
{
	
	/// <summary>
	/// Three entries, indexed by the PetsDB.Pets value used in the pref key.
	/// </summary>
	public PetData[] pets;
}

/// <summary>
/// Serialisable so JsonUtility writes each pet's values into the save.
/// </summary>
[System.Serializable]
public class PetData
{
	
	/// <summary>
	/// Stored under the pet key with no suffix, with 0 when the key is absent; hp, dmg and spd use
	/// "_hp", "_dmg" and "_spd" suffixes.
	/// </summary>
	public int opened;
	public int hp;
	public int dmg;
	public int spd;
}
