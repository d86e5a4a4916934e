/*
 * Drives one building button: its level is loaded from and saved to file-based prefs under "bld_"
 * plus nameID. LoadBuilding turns that level into one of three looks: built, open because the
 * parent is built, or locked. UpBuilding raises the level, redraws and saves. Icon and level text
 * are moved into a shared container, and SizeOfIcon pulses both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[System.Serializable]
public class Building : MonoBehaviour {

    public string nameID;
    public BuildingLvl[] levels = new BuildingLvl[1];
    public int lvl;
    public Sprite icon;
    public GameObject [] corridor;
    public Transform iconsContainer;
    public UpdTypes updType;
    public Building Parent;
    public enum UpdTypes
    {
        auto,
        manual,
        character,
        numeric
    }

    [System.Serializable]
    public class BuildingLvl
    {      
        public int price;
        public int gems;         
    }

    public Image iconImage;

    public Text txt;

    public bool FirstByGems;

    private float defScale = 1f;

    void Awake()
    {
        if (updType == UpdTypes.auto)
        {
            // For auto buildings, prices rise linearly: level j costs 500 + 300*j, so j = 2 gives
            // 1100; entries 0 to 99 are written.
            for (int j = 0; j < 100; j++)
            {
                levels[j].price = 500+300*j;
            }
        }

     
        // Caches the first child Text; CreateChildImage looks it up again if this is still unset.
        txt = GetComponentInChildren<Text>();
        LoadBuildingPrefs();
    }

    public void LoadBuilding()
    {     
        CreateChildImage(transform,icon);
        txt.text = string.Empty;
        if (lvl > 0)
        {          
            for (int i = 0; i < corridor.Length; i++)
            {
                corridor[i].SetActive(true);
            }
            GetComponent<Image>().enabled = true;
            GetComponent<Button>().interactable = true;
            txt.text = lvl.ToString();
            GetComponent<Image>().sprite = BaseManager.Instance.butImageOpened;

			// Achievements unlock only while Steam is initialized, and any exception from them is
			// swallowed so it cannot stop the redraw.
			try
			{
			    if (SteamManager.Initialized)
			    {
			        if (nameID == "war" && lvl == 25)
			        {
			            SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQHg");

			        }
                    if (nameID == "arch" && lvl == 25)
                    {
                        SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQHw");

                    }
                    if (nameID == "wzrd" && lvl == 25)
                    {
                        SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQIA");

                    }
                    if (nameID == "boat" && lvl == 4)
                    {
                        SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQHQ");

                    }
			    }
			}
			catch { }
        }
        else if (Parent != null && Parent.lvl > 0)
        {
            // Not built but its parent is, so the button is clickable on the closed sprite.
            GetComponent<Image>().enabled = true;
            GetComponent<Button>().interactable = true;
            GetComponent<Image>().sprite = BaseManager.Instance.butImageClosed;
        }
        else if(lvl <= 0 || (Parent != null && Parent.lvl == 0))
        {
            // Since the first branch failed, lvl is at most 0 here, so every remaining case lands
            // here: corridors hide, the button dims and the icon is cleared.
            for (int i = 0; i < corridor.Length; i++)
            {
                corridor[i].SetActive(false);
            }
            GetComponent<Image>().sprite = BaseManager.Instance.butImageClosed;
            GetComponent<Image>().color = new Color(.25f, .25f, .25f, 0.5f);
            GetComponent<Button>().interactable = false;
            CreateChildImage(transform, null);
        }
        // An Ultimate pref of 1 clears FirstByGems on every load.
        if (FileBasedPrefs.GetInt("Ultimate", 0) == 1)
        {
            FirstByGems = false;
        }

    }

    void CreateChildImage(Transform parent, Sprite icon)
    {
        // A null icon makes the image fully transparent; level 0 draws it darker (0.45) than a
        // built level (0.8).
        if (icon == null)
        {
            iconImage.color = new Color(0, 0, 0, 0);
        }
        else if (lvl == 0)
        {
            iconImage.sprite = icon;
            iconImage.color = new Color(0.45f, 0.45f, 0.45f, 0.8f);
        }
        else
        {
			iconImage.sprite = icon;
            iconImage.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
        }

        iconImage.transform.SetParent(iconsContainer);

		if (!txt)
			txt = GetComponentInChildren<Text> ();

        txt.transform.SetParent(iconsContainer);
       
     }

    public void UpBuilding()
    {
        // Redraws first, then stores the new level under bld_ plus nameID.
        lvl++;
        LoadBuilding();
        SaveBuildingPrefs();
    }

    public void LoadBuildingPrefs()
    {
        lvl = FileBasedPrefs.GetInt("bld_" + nameID, 0);
    }
    public void SaveBuildingPrefs()
    {
        FileBasedPrefs.SetInt("bld_" + nameID, lvl);
    }

    public void SizeOfIcon()
    {
        // Cancels any pulse still running so two coroutines never fight over one scale; the text
        // pulses slower than the icon.
        StopAllCoroutines();
        StartCoroutine(SizeOfIconCoroutine(iconImage.transform,7.5f));
        StartCoroutine(SizeOfIconCoroutine(txt.transform, 6.3f));
    }

    IEnumerator SizeOfIconCoroutine(Transform t, float time)
    {
        float scale = defScale;
        float targetScale = scale * 1.3f;
        // Each frame closes a fraction deltaTime*(time+2) of the gap to 1.3 times defScale, about
        // 0.16 at 60 fps with time 7.5; it stops within 0.1, e.g. above 1.2 when defScale is 1.
        while (Mathf.Abs(scale - targetScale) > 0.1f)
        {
            t.transform.localScale = new Vector2(scale, scale);
            scale = Mathf.Lerp(scale, targetScale, Time.deltaTime * (time + 2));
            yield return new WaitForEndOfFrame();
        }
        while (Mathf.Abs(scale - defScale) > 0.1f)
        {
            t.transform.localScale = new Vector2(scale, scale);
            scale = Mathf.Lerp(scale, defScale, Time.deltaTime * time);
            yield return new WaitForEndOfFrame();
        }
        // Snaps to exactly defScale, since the loop stops up to 0.1 short.
        t.localScale = new Vector2(defScale, defScale);
       
    }
}
