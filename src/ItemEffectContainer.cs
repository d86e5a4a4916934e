/*
 * Fills one effect row with its icon, title and description, from either an ItemEffect or a
 * PetEffect. The _EN texts are used when "lang" is 0 or unset, and the _RU texts otherwise.
 * HiringController.UpdateEffects calls the PetEffect overload.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemEffectContainer : MonoBehaviour {

  public Image Icon;
  public Text Title;
  public Text Description;

  public void Initialize(ItemEffect effect)
  {
    Icon.sprite = effect.Icon;
    Title.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? effect.Title_EN : effect.Title_RU;
    Description.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? effect.Descr_EN : effect.Descr_RU;
  }

  public void Initialize(PetEffect effect)
  {
    Icon.sprite = effect.Icon;
    Title.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? effect.Title_EN : effect.Title_RU;
    Description.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? effect.Descr_EN : effect.Descr_RU;
  }



}
