/*
 * Handles leaving a floor by the stairs. It clears the stored seed, saves, and updates
 * FileBasedPrefs counters for depth, the cleared-floor streak and area unlocks, then loads the
 * next scene chosen from GM.location and the current floor. Regular areas advance one floor at a
 * time; at floor 5 a non-endless run moves to the area's boss scene, and leaving a boss floor
 * opens the following area.
 */
using UnityEngine;

public class UO_Stairs : IUO
{
    public override void OnUse()
    {
        GameManager GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        // The seed key is dropped before SavePrefs, so the save written next no longer holds it.
        FileBasedPrefs.DeleteKey("SeedJSON");
        GM.SavePrefs();
        // realDeep skips shop and ambush visits and floor 5 of a non-endless run, e.g. leaving
        // catacombs floor 3 adds 1, but floor 5 without Endless adds nothing.
        if ((FileBasedPrefs.GetInt("Endless") != 0 || GM.curDungLvl != 5) && (GM.location != Locations._shop) &&
            (GM.location != Locations._ambush))
        {
            FileBasedPrefs.SetInt("realDeep", FileBasedPrefs.GetInt("realDeep", 0) + 1);
        }
        FileBasedPrefs.SetInt("FirstAwake", 1);
        if (SteamManager.Initialized)
        {
            // The achievement unlocks only when no Container objects remain in the scene at the
            // moment of leaving.
            if (FindObjectsOfType<Container>().Length == 0)
                SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQEw");
        }
        // clearsList is a streak: it grows when the floor is marked clear or no mobs remain, and
        // any uncleared floor resets it to 0.
        if (FileBasedPrefs.GetInt("thisIsClear") == 1 || GM.mobsCount == 0)
        {
            FileBasedPrefs.SetInt("clearsList", FileBasedPrefs.GetInt("clearsList", 0) + 1);
        }
        else
        {
            FileBasedPrefs.SetInt("clearsList", 0);
        }
        // Tutorial has no case below, so the switch falls to default and this is the only scene
        // load.
        if (GM.location == Locations.tutorial)
        {
            FileBasedPrefs.SetInt("tutorialComplete", 1);
            Fading.LoadScene("floor_catacombs", false);
        }
        switch (GM.location)
        {
            case Locations.catacombs:
                // Floors 1 to 4, or any floor while Endless is 1, lead to the next floor of the
                // same scene; otherwise the run goes to the boss with curDeep back at 1.
                if (GM.curDungLvl < 5 || FileBasedPrefs.GetInt("Endless") == 1)
                {
                    FileBasedPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_catacombs", false);
                }
                else
                {
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    FileBasedPrefs.SetInt("curDeep", 1);
                    // Unlock flags are raised only from 0 to 1, so any other stored value is kept.
                    if (FileBasedPrefs.GetInt("catacombsBoss") == 0)
                        FileBasedPrefs.SetInt("catacombsBoss", 1);
                    FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.BOSS);
                    Fading.LoadScene("floor_catacombsBoss", false);
                }
                break;
            case Locations.crypt:
                FileBasedPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                Fading.LoadScene("floor_crypt", false);
                break;
            // Leaving a boss floor resets clearFloors, restores dungeon music, marks the next area
            // and this area's endless mode as unlocked, then loads the next area.
            case Locations.catacombsBoss:
                FileBasedPrefs.SetInt("clearFloors", 0);
                FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                if (FileBasedPrefs.GetInt("prison") == 0)
                    FileBasedPrefs.SetInt("prison", 1);
                if (FileBasedPrefs.GetInt("catacombsEndless") == 0)
                    FileBasedPrefs.SetInt("catacombsEndless", 1);
                Fading.LoadScene("floor_prison", true);
                break;
            case Locations.prison:
                if (GM.curDungLvl < 5 || FileBasedPrefs.GetInt("Endless") == 1)
                {
                    FileBasedPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_prison", false);
                }
                else
                {
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.BOSS);
                    FileBasedPrefs.SetInt("curDeep", 1);
                    if (FileBasedPrefs.GetInt("prisonBoss") == 0)
                        FileBasedPrefs.SetInt("prisonBoss", 1);
                    Fading.LoadScene("floor_prisonBoss", false);
                }
                break;
            case Locations.prisonBoss:
                FileBasedPrefs.SetInt("clearFloors", 0);
                FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                // tomb is unlocked only if neither tomb nor tombEndless is set, yet the scene
                // loaded is floor_waterDung.
                if (FileBasedPrefs.GetInt("tomb") == 0 && FileBasedPrefs.GetInt("tombEndless") == 0)
                    FileBasedPrefs.SetInt("tomb", 1);
                if (FileBasedPrefs.GetInt("prisonEndless") == 0)
                    FileBasedPrefs.SetInt("prisonEndless", 1);
                Fading.LoadScene("floor_waterDung", true);
                break;
            case Locations.tomb:
                FileBasedPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                Fading.LoadScene("floor_tomb", false);
                break;
            case Locations.waterDung:
                if (GM.curDungLvl < 5 || FileBasedPrefs.GetInt("Endless") == 1)
                {
                    FileBasedPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_waterDung", false);
                }
                else
                {
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    FileBasedPrefs.SetInt("curDeep", 1);
                    if (FileBasedPrefs.GetInt("waterDungBoss") == 0)
                        FileBasedPrefs.SetInt("waterDungBoss", 1);
                    FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.BOSS);
                    Fading.LoadScene("floor_waterDungBoss", false);
                }
                break;
            case Locations.waterDungBoss:
                FileBasedPrefs.SetInt("clearFloors", 0);
                FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                if (FileBasedPrefs.GetInt("ruins") == 0 && FileBasedPrefs.GetInt("ruinsEndless") == 0)
                    FileBasedPrefs.SetInt("ruins", 1);
                if (FileBasedPrefs.GetInt("waterDungEndless") == 0)
                    FileBasedPrefs.SetInt("waterDungEndless", 1);
                Fading.LoadScene("floor_ruins", false);
                break;
            case Locations.ruins:
                if (GM.curDungLvl < 5 || FileBasedPrefs.GetInt("Endless") == 1)
                {
                    FileBasedPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_ruins", false);
                }
                else
                {
                    // Past floor 5 of the ruins, Endless becomes 1 and stays so until the world
                    // map is next opened, so the ruins go on floor after floor.
                    FileBasedPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    if (FileBasedPrefs.GetInt("altarOfLight") == 0)
                        FileBasedPrefs.SetInt("altarOfLight", 1);
                    if (FileBasedPrefs.GetInt("ruinsEndless") == 0)
                        FileBasedPrefs.SetInt("ruinsEndless", 1);
                    // Unlike the other areas, curDeep keeps climbing here instead of resetting,
                    // e.g. floor 5 goes to 6, and the next use takes the first branch (6 to 7).
                    // Endless being 1 also lifts the floor 5 limit in the other area checks and in
                    // the realDeep count.
                    FileBasedPrefs.SetInt("Endless", 1);
                    Fading.LoadScene("floor_ruins", false);
                }
                break;
            case Locations._shop:
            case Locations._ambush:
            case Locations._treasury:
                // Side rooms return to the scene name stored under loc and leave curDeep
                // unchanged.
                Fading.LoadScene(FileBasedPrefs.GetString("loc"), false);
                break;
            default:
                break;
        }
    }
}
