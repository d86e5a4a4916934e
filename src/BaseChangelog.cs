/*
 * Shows a changelog panel once per version, using a PlayerPrefs key named after the version string
 * as the "already seen" flag. Awake fills the version label and hides the invite panel. Start then
 * shows the panel only if that key is absent, and fills its title and body. Okay sets the key and
 * closes the panel, ShowChangelog reopens it on demand, and the invite handlers store a "steamInv"
 * value before hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseChangelog : MonoBehaviour
{
  public Text title;
  public Text versionText;
  public Text contentText;
  public GameObject ChangelogOBJ;

  [Space]
  [TextArea(6, 50)]
  public string Changelog_RU;
  [TextArea(6, 50)]
  public string Changelog_EN;

  [Header("Steam Invite")]
  public GameObject SteamInvite;
  public Text steamInvite_txt1;
  public Text steamInvite_txt2;

  public string version = "1.0";
  
  void Awake()
  {
    Debug.Log("SHOW CHANGELOG (AWAKE): " + !PlayerPrefs.HasKey(version));
    // Runs before Start, so a save with fewer than five "maxRaids" is marked as seen and never
    // gets the panel; for example, maxRaids 3 sets the key and Start hides it.
    if (FileBasedPrefs.GetInt("maxRaids") < 5) PlayerPrefs.SetInt(version, 1);
    versionText.text = version + (FileBasedPrefs.GetInt("Ultimate") == 1 ? " ULTIMATE" : string.Empty);
    SteamInvite.gameObject.SetActive(false);
  }

  void Start()
  {
    ChangelogOBJ.SetActive(!PlayerPrefs.HasKey(version));
    Debug.Log("SHOW CHANGELOG (START): " + !PlayerPrefs.HasKey(version));

    title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_update") + " " + version;
    // A "lang" of 0, which is also the default when unset, picks Changelog_EN; any other value
    // picks Changelog_RU.
    contentText.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? Changelog_EN : Changelog_RU;
    PlayerPrefs.SetString("version", version);
  }

  public void SteamInvite_Next()
  {
    SteamInvite.gameObject.GetComponentInChildren<Animator>().SetTrigger("Change");
  }

  public void SteamInvite_Confirm()
  {
    SteamInvite.gameObject.SetActive(false);
    // Stores -1 or -2 in "steamInv" depending on the current calendar date, then opens the store
    // page.
    if (System.DateTime.Now.Month == 10 && System.DateTime.Now.Day < 25)
      PlayerPrefs.SetInt("steamInv", -1);
    else PlayerPrefs.SetInt("steamInv", -2);

    Application.OpenURL("https://store.steampowered.com/app/946610/Pocket_Rogues/");
  }

  public void SteamInvite_Cancel()
  {
    SteamInvite.gameObject.SetActive(false);
    if (System.DateTime.Now.Month == 10 && System.DateTime.Now.Day < 25)
      PlayerPrefs.SetInt("steamInv", -1);
    else PlayerPrefs.SetInt("steamInv", -2);
  }


  public void Okay()
  {
    Debug.Log("OKAY CHANGELOG " + !PlayerPrefs.HasKey(version));
    // Setting the version key stops Start from showing the panel again on later loads.
    PlayerPrefs.SetInt(version, 1);
    if (SFXController.Instance)
      SFXController.Instance.PlaySFX(BaseManager.Instance.UI_effect);

    Debug.Log("Close changelog");
    ChangelogOBJ.SetActive(false);
  }

  public void ShowChangelog()
  {
    // The guard stops repeat calls from replaying the sound and gamepad update while the panel is
    // already open.
    if (!ChangelogOBJ.activeInHierarchy)
    {
      ChangelogOBJ.SetActive(true);
      title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_update") + " " + version;
      contentText.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? Changelog_EN : Changelog_RU;
      if (SFXController.Instance)
        SFXController.Instance.PlaySFX(BaseManager.Instance.UI_effect);

      BaseManager.Instance.UpdateDefGamepad(BaseManager.ScreenStates.changelog, false);
    }
  }


}
