/*
 * Holds the UI references that one shop entry displays: its texts and its icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyButton : MonoBehaviour {
	public Text Title;
	public Text Description;
	public Text Price;
	public Text EquipState;

	public Image Icon;

	public Image GemsIcon;
}
