/*
 * A location entry. Its localized name and description come from keys built from the Locations
 * value, and its unlock state and best scores are read from FileBasedPrefs. Price builds the cost
 * label. Init applies the Ultimate discount override, adds a score label to opened endless or
 * boss-arena locations, and localizes child texts whose object names are keys.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class LocationsClass : MonoBehaviour {

    public Locations location;
    public string Name
    {
        get
        {
            // For example, a value named X uses the key "locations_X".
            return LanguageManager.Instance.GetTextValue("locations_" + location.ToString());
        }
    }
    public string Description
    {
        get
        {
            return LanguageManager.Instance.GetTextValue("locations_dsc_" + location.ToString());
        }
    }
    public Sprite icon;
    public int pricePercents;
    public bool Endless;
    public bool BossArena;
    public string bossCustomString;
    public Image iconImage;
    public Transform textRoot;
    public GameObject textObj;

    Text myText;

    public void Init()
    {
        // With the Ultimate flag set, the discount is zeroed, so Price falls through to its
        // Ultimate branch for locations that are neither endless nor boss arenas.
        if (FileBasedPrefs.GetInt("Ultimate", 0) == 1)
        {
            pricePercents = 0;
        }


        if (Opened)
        {
            if (Endless || BossArena)
            {
                // The label is created under this entry and placed at the template's local offset,
                // then moved under textRoot keeping its world position.
                myText = Instantiate(textObj, transform).GetComponent<Text>();
                myText.transform.localPosition = textObj.transform.localPosition;
                myText.transform.SetParent(textRoot);

                if (BossArena)
                {
                    print(bossCustomString + ": " + FileBasedPrefs.GetInt(bossCustomString, 0));
                }

                // Opened reads this same key for endless locations, so here it is always nonzero.
                // The boss branch is therefore reached only for boss arenas that are not endless.
                if (Endless && FileBasedPrefs.GetInt(location + "Endless", 0) != 0)
                {
                    myText.text = FileBasedPrefs.GetInt(location + "Endless", 0).ToString();
                }
                else if (BossArena && FileBasedPrefs.GetInt(bossCustomString, 0) != 0)
                {
                    myText.text = FileBasedPrefs.GetInt(bossCustomString, 0).ToString();
                }
                else
                {
                    myText.text = string.Empty;
                }
            }
        }

        // Children whose GameObject name matches a localization key get that text; the others keep
        // their text.
        Text[] texts = GetComponentsInChildren<Text>();
        foreach (var t in texts)
        {
            if (LanguageManager.Instance.HasKey(t.name + ""))
            {
                t.text = LanguageManager.Instance.GetTextValue(t.name + "");
            }
        }
    }

    public string Price
    {
        get
        {
            // Checked in this order: the endless label, a discount such as "-25% coins" for
            // pricePercents 25, the Ultimate label for non-boss locations, and otherwise empty.
            if (Endless)
            {
                return LanguageManager.Instance.GetTextValue("ui_Endless");
            }

            if (pricePercents > 0)
            {
                return "-" + pricePercents + "% " + LanguageManager.Instance.GetTextValue("ui_coins");
            }

            if (FileBasedPrefs.GetInt("Ultimate", 0) == 1 && !BossArena)
            {
                return LanguageManager.Instance.GetTextValue("ui_justDungeon");
            }

            return string.Empty;
        }
    }

    public bool Opened
    {
        get
        {
            // Endless locations unlock on their own key, so location X uses "XEndless" and others
            // use "X". A stored value of 1 or more counts as opened.
            if (Endless)
            {
                return FileBasedPrefs.GetInt(location + "Endless", 0) >= 1;
            }
            else
            {
                return FileBasedPrefs.GetInt(location.ToString(), 0) >= 1;
            }

        }
    }


}
