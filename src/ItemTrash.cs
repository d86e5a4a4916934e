/*
 * Sellable item whose price text shows the full Price between localized labels.
 */
using UnityEngine;
using SmartLocalization;

public class ItemTrash : Item
{
    public string ItemPrice
    {
        get
        {
            return (LanguageManager.Instance.GetTextValue("ui_price") + ": " + Price + " " + (LanguageManager.Instance.GetTextValue("ui_coins")));
        }
    }
}
