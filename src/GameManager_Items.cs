/*
 * Builds an item's inventory title and colour. The name comes from the item's stored titles or the
 * localization table, depending on the saved language. The first effect's title modifier is
 * appended, and equipment quality can replace the item's own colour.
 */
using UnityEngine;
using SmartLocalization;

public partial class GameManager {

  /// <summary>
  /// The item's name in the saved language, with the name suffix of its first effect, as the
  /// inventory shows it. color is the colour of the item's quality, or the item's own colour for
  /// common items and items that are not equipment.
  /// </summary>
  public string GetItemTitleAndColor (SO_Item item, out Color color) {
    // A saved "lang" of 0 selects the English fields; any other value selects the Russian ones.
    bool en = FileBasedPrefs.GetInt("lang", 0) == 0;
    string title;

    // An item with no English title is looked up by key instead: "item_" plus Name for equipment,
    // "trash_" plus Name for anything else.
    if (!string.IsNullOrEmpty(item.TitleEN)) {
      title = en ? item.TitleEN : item.TitleRU;
    } else {
      title = LanguageManager.Instance.GetTextValue((item is SO_ItemEquip ? "item_" : "trash_") + item.Name);
    }

    // Only the first matching branch adds a suffix. A shield with both armour and weapon effects
    // shows only its armour effect's modifier.
    if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects != null && ((SO_ItemWeapon)item).effects.Count > 0) {
      title += " " + (en ? ((SO_ItemWeapon)item).effects[0].TitleMod_EN : ((SO_ItemWeapon)item).effects[0].TitleMod_RU);
    } else if (item is SO_ItemBody && ((SO_ItemBody)item).effects != null && ((SO_ItemBody)item).effects.Count > 0) {
      title += " " + (en ? ((SO_ItemBody)item).effects[0].TitleMod_EN : ((SO_ItemBody)item).effects[0].TitleMod_RU);
    } else if (item is SO_ItemHead && ((SO_ItemHead)item).effects != null && ((SO_ItemHead)item).effects.Count > 0) {
      title += " " + (en ? ((SO_ItemHead)item).effects[0].TitleMod_EN : ((SO_ItemHead)item).effects[0].TitleMod_RU);
    } else if (item is SO_ItemShield && ((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0) {
      title += " " + (en ? ((SO_ItemShield)item).effects[0].TitleMod_EN : ((SO_ItemShield)item).effects[0].TitleMod_RU);
    } else if (item is SO_ItemShield && ((SO_ItemShield)item).effectsWeapon != null && ((SO_ItemShield)item).effectsWeapon.Count > 0) {
      title += " " + (en ? ((SO_ItemShield)item).effectsWeapon[0].TitleMod_EN : ((SO_ItemShield)item).effectsWeapon[0].TitleMod_RU);
    }

    // Qualities not listed in the switch, and items that are not equipment, keep itemColor.
    color = item.itemColor;
    if (item is SO_ItemEquip) {
      switch (((SO_ItemEquip)item).Quality) {
        case Qualities.UNCOMMON2:
          color = SO_ItemEquip.rare1_color;
          break;
        case Qualities.RARE3:
          color = SO_ItemEquip.rare2_color;
          break;
        case Qualities.EPIC4:
          color = SO_ItemEquip.rare3_color;
          break;
        case Qualities.LEGENDARY5:
          color = SO_ItemEquip.rare4_color;
          break;
      }
    }

    return title;
  }
}
