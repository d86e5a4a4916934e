/*
 * Fills a hire panel from a Creature. It shows the localized name and level, health and stamina
 * rounded through MercenaryController.RoundToFraction, damage to one decimal, and move speed as a
 * percentage. The buy button carries the price and is interactable only when GameManager's
 * curMoney covers it. The defence and fight-speed labels are hidden, and UpdateEffects rebuilds
 * the effect list with one EffectGO per PetEffect.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiringController : MonoBehaviour {

  public Image icon;
  public Text txt_Title;
  public Text txt_Lvl;
  public Text txt_hp;
  public Text txt_mp;
  public Text txt_dmg;
  public Text txt_def;
  public Text txt_spdMove;
  public Text txt_spdFight;
  public Text txt_Buy;
  public Transform EffectsContainer;
  public GameObject EffectGO;

  public void ShowPetStats(Creature creature)
  {
    icon.sprite = creature.icon;
    txt_Title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("mobName_" + creature.creatureID);
    txt_Lvl.text = SmartLocalization.LanguageManager.Instance.GetTextValue("hiring_lvl") + ": " + creature.lvl;
    txt_hp.text = SmartLocalization.LanguageManager.Instance.GetTextValue("hiring_hp") + ": " + MercenaryController.RoundToFraction(
      creature.HP_cur, 10) + "/" + MercenaryController.RoundToFraction(creature.HP_max, 10);
    txt_mp.text = SmartLocalization.LanguageManager.Instance.GetTextValue("hiring_mp") + ": " + MercenaryController.RoundToFraction(
      creature.ST_cur, 5) + "/" + MercenaryController.RoundToFraction(creature.ST_max, 5);
    txt_dmg.text = SmartLocalization.LanguageManager.Instance.GetTextValue("hiring_dmg") + ": " +
      System.Math.Round(creature.Damage, 1);
    txt_def.text = "0";
    txt_def.gameObject.SetActive(false);
    // A speed_move of 5 counts as 100%; for example, 4 gives 80 before rounding to a multiple of
    // 5.
    txt_spdMove.text = SmartLocalization.LanguageManager.Instance.GetTextValue("hiring_spd") + ": " + MercenaryController.RoundToFraction(creature.ctrl.speed_move / 5f * 100, 5) + "%";
    txt_spdFight.gameObject.SetActive(false);
    // The "{0:0,0}" format adds group separators and pads to at least two digits, so 1500 shows as
    // "1,500" and 5 as "05"; the separator follows the current culture.
    txt_Buy.text = SmartLocalization.LanguageManager.Instance.GetTextValue("hiring_buy") + "\n(" +
      string.Format("{0:0,0}", creature.mobPrice) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coins") + ")";
    txt_Buy.GetComponentInParent<Button>().interactable = GameManager.Instance.curMoney >= creature.mobPrice;
    // The label turns orange when the player can afford the creature and dark brown otherwise,
    // following the interactable state set just above.
    txt_Buy.color = txt_Buy.GetComponentInParent<Button>().interactable ? new Color(1, 0.55f, 0, 1) : new Color(0.6f, 0.25f, 0);

    UpdateEffects(creature.UI_stats_PetEffects);
  }

  public void UpdateEffects(PetEffect[] effects)
  {
    // Destroy only takes effect at the end of the frame, so the old children still sit in the
    // container while the new ones are added.
    if (EffectsContainer.childCount > 0) for (int i = EffectsContainer.childCount - 1; i >= 0; i--)
        Destroy(EffectsContainer.GetChild(i).gameObject);

    foreach (PetEffect effect in effects)
    {
      // Each new row is placed under EffectsContainer, and its ItemEffectContainer is filled
      // through the PetEffect overload.
      Instantiate(EffectGO, EffectsContainer).GetComponent<ItemEffectContainer>().Initialize(effect);
    }
  }


}
