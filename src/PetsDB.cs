/*
 * Holds pet prefabs and keeps one spawned copy of each pet for each of six character slots, chosen
 * by the curChar preference at the time of each call. InstantiatePet spawns a pet on its first
 * request and records its base health, damage and animation speed. LoadPet then sets the pet's
 * level and stats from that slot's upgrade points in FileBasedPrefs. Instance is assigned in
 * Awake, so it is null before Awake runs.
 */
using UnityEngine;

public class PetsDB : MonoBehaviour
{
    /// <summary>
    /// GetPet and the stat table index by these values, so AllPets is read in the order dog, lynx,
    /// golem.
    /// </summary>
    public enum Pets { dog, lynx, golem, _MAX };

    private static PetsDB _instance;

    public static PetsDB Instance
    {
        get { return _instance; }
    }

    public GameObject[] AllPets;
    private GameObject[][] pets; 
    public PetSkills AllSkills;
    /// <summary>
    /// Base stats per pet type: 0 is health, 1 is attack damage, 2 is animation speed. The rows are
    /// shared by all slots and are rewritten whenever any slot spawns that pet.
    /// </summary>
    private float[][] _defs;

    private void Awake()
    {
        _instance = this;
        _defs = new float[AllPets.Length][];
        for (int i = 0; i < AllPets.Length; i++)
        {
            _defs[i] = new float[3];
        }

        // There are six rows, so curChar has to be from 0 to 5 for InstantiatePet to index them.
        pets = new GameObject[6][];
        for(int i = 0; i < pets.Length; i++)
        {
            pets[i] = new GameObject[AllPets.Length];
        }
    }

    public GameObject GetPet(Pets pet) { return AllPets[(int)pet]; }

    public GameObject InstantiatePet(Pets pet, bool instantiate)
    {
        // A slot's copy is spawned only when its entry is null, so later calls return the same
        // object.
        if (pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet] == null)
        {
            pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet] = Instantiate(GetPet(pet));
            _defs[(int)pet][0] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<Mob>().HP_max;
            _defs[(int)pet][1] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<Mob>().attackDamage;
            _defs[(int)pet][2] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<AIController>().animSpeed;
        }

        return pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet];
    }

    public GameObject LoadPet(Pets pet, bool instance)
    {
        GameObject petInstantiate = InstantiatePet(pet, instance);
        Mob petInst = petInstantiate.GetComponent<Mob>();
        // The preference key is the pet's name followed by curChar and the stat, e.g. "dog1_hp".
        petInst.lvl = 1 + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", 0)
            + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", 0)
            + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_spd", 0);

        // Above level 50, points come off the largest stat one at a time, with hp winning ties
        // over dmg and dmg over spd. Each step adds that stat's current value to the slot's
        // curPoints. For example, hp 30, dmg 15 and spd 10 give level 56; six steps add
        // 30+29+28+27+26+25 = 165 and leave hp at 24, so the level becomes 50.
        if (petInst.lvl > 50)
        {
            if (FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", 0) >= FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", 0) &&
                FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", 0) >= FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_spd", 0))
            {
                for (int i = petInst.lvl; i > 50; i--)
                {
                    FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", 0));
                    FileBasedPrefs.SetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", 0) - 1);
                }
            }
            else if (FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", 0) >= FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", 0) &&
                FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", 0) >= FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_spd", 0))
            {
                for (int i = petInst.lvl; i > 50; i--)
                {
                    FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", 0));
                    FileBasedPrefs.SetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", 0) - 1);
                }
            }
            else
            {
                for (int i = petInst.lvl; i > 50; i--)
                {
                    FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0) + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_spd", 0));
                    FileBasedPrefs.SetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_spd", FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_spd", 0) - 1);
                }
            }
            petInst.lvl = 1 + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", 0)
            + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", 0)
            + FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_spd", 0);
        }

        // Each point adds a fixed share of the base value: 7 percent for health, 12 percent for
        // damage, 1 percent for animation speed. For example, base health 100 with 10 hp points
        // gives 170.
        petInst.HP_max = _defs[(int)pet][0] + ((_defs[(int)pet][0] * 0.07f) * FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_hp", 0));
        petInst.attackDamage = _defs[(int)pet][1] + ((_defs[(int)pet][1] * 0.12f) * FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_dmg", 0));
        petInst.GetComponent<AIController>().animSpeed = _defs[(int)pet][2] + ((_defs[(int)pet][2] * 0.01f) * FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar", 0) + "_spd", 0));
        

        return petInstantiate;
    }
}

/// <summary>
/// Pairs an AI behavior with its price; PetsDB exposes one of these as AllSkills.
/// </summary>
public class PetSkills
{
    public AIController.BEHAVIORS skill;
    public int price;
}
