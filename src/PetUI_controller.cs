/*
 * Panel for the current character's pet: it shows the pet's base stats and spends skill points on
 * hp, dmg and spd upgrades. All state lives in FileBasedPrefs. Each upgrade level is stored under
 * pet name + curChar + "_hp", "_dmg" or "_spd", and the points are stored under "curPoints" +
 * curChar. CheckMyPet finds the saved pet, and SelectPet fills the panel. Upd buys one level and
 * ResetCurrentPet refunds all levels. After either change, SelectPet redraws the panel and
 * ChoseCharsManager refreshes its point display.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class PetUI_controller : MonoBehaviour {

    /// <summary>
    /// The enum order gives the indexes of upd_buttons and stats_plus, and Upd receives it as an
    /// int.
    /// </summary>
    public enum Stats { hp, dmg, spd }

    public Image icon;
    public Text[] stats_value;
    public Text[] stats_percent;
    public Text[] stats_price;
    public Text[] stats_plus;
    public Slider[] stats_slider;
    public Text lvl;
    public Text Title;
    public Button[] upd_buttons;
    /// <summary>
    /// Set only by SelectPet(pet, curPoints). Until then it holds the enum's default value.
    /// </summary>
    PetsDB.Pets curPet;

    public void CheckMyPet() {
        if (PetsDB.Instance) {
            for (int i = 0; i < PetsDB.Instance.AllPets.Length; i++) {
                // The saved "pet" + curChar value is compared with the Mob's creatureID followed
                // by the curChar number. The index i is then cast to Pets, so AllPets must follow
                // the enum order.
                if (FileBasedPrefs.GetString($"pet{FileBasedPrefs.GetInt("curChar", 0)}", string.Empty) == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar", 0).ToString()) {
                    SelectPet((PetsDB.Pets)i, FileBasedPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex, 0));
                    return;
                }
            }
        }
        // When PetsDB is missing or no pet matches, the panel is cleared.
        SelectPet();
    }

    public void SelectPet() {
        icon.color = Color.clear;
        // The grandparent of the first value text is the block that holds all stat rows, and it is
        // hidden here.
        stats_value[0].transform.parent.parent.gameObject.SetActive(false);
        lvl.text = string.Empty;
        Title.text = string.Empty;
    }

    public void ResetCurrentPet() {
        // Reaching level n costs n points, so buying up to level n cost 1+2+…+n. The loop adds n,
        // n−1, …, 1 back. For example, hp level 3 refunds 3+2+1 = 6 points, and the level is then
        // set to 0.
        if (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0) > 0) {
            for (int i = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0); i > 0; i--) {
                FileBasedPrefs.SetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0) + i);
            }
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0);
        }
        if (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0) > 0) {
            for (int i = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0); i > 0; i--) {
                FileBasedPrefs.SetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0) + i);
            }
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0);
        }
        if (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0) > 0) {
            for (int i = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0); i > 0; i--) {
                FileBasedPrefs.SetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0) + i);
            }
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0);
        }
        // The panel is redrawn with the refunded total, then ChoseCharsManager refreshes its
        // display.
        SelectPet(curPet, FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0));
        FindObjectOfType<ChoseCharsManager>().UpdateSkillPoints();
    }

    public void SelectPet(PetsDB.Pets pet, int curPoints) {
        curPet = pet;
        stats_value[0].transform.parent.parent.gameObject.SetActive(true);
        // The base stats shown below come from the Mob and AIController components of the loaded
        // pet object.
        Mob m = PetsDB.Instance.LoadPet(pet, false).GetComponent<Mob>();

        icon.color = Color.white;
        icon.sprite = m.icon;
        lvl.text = m.lvl.ToString();
        Title.text = LanguageManager.Instance.GetTextValue($"mobName_{pet}");

        stats_value[0].text = $"{LanguageManager.Instance.GetTextValue("skillUI_hp0")}: {m.HP_max.ToString("F1")}";
        stats_value[1].text = $"{LanguageManager.Instance.GetTextValue("itemStats_weaponDamage")}: {m.attackDamage.ToString("F2")}";
        stats_value[2].text = $"{LanguageManager.Instance.GetTextValue("skillUI_AtckSpd")}: {(m.GetComponent<AIController>().animSpeed * 100).ToString("F1")}%";

        // The labels show level × 7 for hp, level × 12 for dmg and the plain level for spd. For
        // example, hp level 3 shows "+21%".
        stats_percent[0].text = $"+{(FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0) * 7).ToString()}%";
        stats_percent[1].text = $"+{(FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0) * 12).ToString()}%";
        stats_percent[2].text = $"+{FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0).ToString()}%";

        // The sliders show the raw upgrade level.
        stats_slider[0].value = FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0);
        stats_slider[1].value = FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0);
        stats_slider[2].value = FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0);
        Debug.Log($"HP STRING: {pet}{FileBasedPrefs.GetInt("curChar")}_hp");
        Debug.Log($"HP VALUE: {FileBasedPrefs.GetInt(pet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0).ToString()}");

        // The price is level + 1, the same amount Upd subtracts when the next level is bought.
        stats_price[0].text = (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0) + 1).ToString();
        stats_price[1].text = (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0) + 1).ToString();
        stats_price[2].text = (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0) + 1).ToString();

        Debug.Log(curPet);
        CheckUPD();
    }

    public void CheckUPD() {
        // A stat can be bought when its price (level + 1) is at most the saved points and the
        // three levels together stay below 50 after the purchase. For example, with levels 20, 20
        // and 8 the sum is 48, and 1 + 48 = 49 < 50, so the button is enabled. At a sum of 49
        // every button is off, so the three stats can total at most 49 levels.
        upd_buttons[(int)Stats.hp].interactable = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0) + 1 <= FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0) &&
                                                    (1 + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0) + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0) + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0) < 50);
        // "+" is shown only while the button can be clicked.
        stats_plus[(int)Stats.hp].text = upd_buttons[(int)Stats.hp].interactable ? "+" : string.Empty;

        upd_buttons[(int)Stats.dmg].interactable = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0) + 1 <= FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0) &&
                                                    (1 + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0) + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0) + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0) < 50);
        stats_plus[(int)Stats.dmg].text = upd_buttons[(int)Stats.dmg].interactable ? "+" : string.Empty;

        upd_buttons[(int)Stats.spd].interactable = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0) + 1 <= FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0) &&
                                                    (1 + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0) + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0) + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0) < 50);
        stats_plus[(int)Stats.spd].text = upd_buttons[(int)Stats.spd].interactable ? "+" : string.Empty;
    }




    /// <summary>
    /// Upd raises the level first and then subtracts the new level, so the cost equals the level
    /// reached. For example, hp level 2 with 10 points becomes level 3 with 7 points. Upd does not
    /// check the balance itself; CheckUPD controls which buttons can be clicked.
    /// </summary>
    public void Upd(int index) {
        Debug.Log(curPet);
        if (index == (int)Stats.hp) {
            Debug.Log($"curPoints: {FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0)}");
            Debug.Log($"hp price: {curPet}{FileBasedPrefs.GetInt("curChar")}_hp");
            Debug.Log($"value before: {FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0)}");
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0) + 1);
            FileBasedPrefs.SetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0) - FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0));
            Debug.Log($"value after: {FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_hp", 0)}");

        } else if (index == (int)Stats.dmg) {
            Debug.Log($"dmg lvl: {FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0)}");
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0) + 1);
            // Damage and speed read the points through ChoseCharsManager.classIndex, which is the
            // saved curChar too.
            FileBasedPrefs.SetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", FileBasedPrefs.GetInt($"curPoints{FindObjectOfType<ChoseCharsManager>().classIndex}", 0) - FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_dmg", 0));

        } else if (index == (int)Stats.spd) {
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0) + 1);
            FileBasedPrefs.SetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", FileBasedPrefs.GetInt($"curPoints{FindObjectOfType<ChoseCharsManager>().classIndex}", 0) - FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar") + "_spd", 0));
        }
        // The points are reread under the curChar key for the redraw.
        SelectPet(curPet, FileBasedPrefs.GetInt($"curPoints{FileBasedPrefs.GetInt("curChar")}", 0));
        FindObjectOfType<ChoseCharsManager>().UpdateSkillPoints();
    }
}
