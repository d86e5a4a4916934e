/*
 * Manages a promo-code panel. ShowPromoPanel clears the input, toggles the panel and hides the
 * success marker and message, and Awake calls it so the panel starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasePromotions : MonoBehaviour {

  public GameObject promoPanel;
  public Button confirmButton;
  public InputField IF;
  public Text description;
  public GameObject SuccessGO;

  void Awake()
  {
    ShowPromoPanel(false);
  }

  public void ShowPromoPanel(bool show)
  {
    IF.text = string.Empty;
    promoPanel.SetActive(show);
    CloseWarnings();
  }

  public void CloseWarnings()
  {
    SuccessGO.SetActive(false);
    description.text = string.Empty;
  }

  public void UpdateConfirmButton()
  {
  }
}
