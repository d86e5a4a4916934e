/*
 * Base for equippable items: holds quality, slot, stats text, equip sprite and durability, and
 * scales Price by quality tier. UpChance maps a number on a 0–100 scale to a tier and applies it
 * through ChangeQuality, which subclasses override to scale their own stats as well.
 */
using UnityEngine;
using System;
using SmartLocalization;

public class ItemEquip : Item
{
    [SerializeField]
    private Qualities _quality;

    [SerializeField]
    private EquipmentSlots _equipSlot;

    /// <summary>
    /// описание статов для отображения
    /// </summary>
    protected string _stats;

    public Sprite EquipSprite;

    [Range(1, 99)]
    public int maxDurability;

    #region Properties

    public Qualities Quality
    {
        get { return _quality; }
        set { _quality = value; }
    }
    public EquipmentSlots EquipSlot
    {
        get { return _equipSlot; }
        set { _equipSlot = value; }
    }
    public string Stats
    {
        get { return _stats; }
        set { _stats = value; }
    }
    public string ItemPrice
    {
        get
        {
            // The sell price shown is Price / 5 with integer division, so Price 123 shows 24.
            return (LanguageManager.Instance.GetTextValue("ui_price") + ": " + (Price / 5) + " " + (LanguageManager.Instance.GetTextValue("ui_coins")));
        }
    }

    #endregion

    /// <summary>
    /// The price grows by a random share within the tier's range and is truncated. Price 100 at
    /// RARE3 with a roll of 0.7 becomes 170. COMMON1 and unknown tiers leave the price alone, but
    /// Quality is set either way, and repeated calls compound.
    /// </summary>
    public virtual void ChangeQuality(Qualities Quality)
    {
        switch (Quality)
        {
            case Qualities.COMMON1:
               
                break;
            case Qualities.UNCOMMON2:
                Price = (int)(Price * (1f + UnityEngine.Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE3:
                Price = (int)(Price * (1f + UnityEngine.Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC4:
                Price = (int)(Price * (1f + UnityEngine.Random.Range(1f, 1.5f)));
                break;
            case Qualities.LEGENDARY5:
                Price = (int)(Price * (1f + UnityEngine.Random.Range(2f, 3f)));
                break;
            default:
                
                break;
        }

        this.Quality = Quality;
    }

    /// <summary>
    /// Thresholds on a 0–100 scale; a uniform 0–100 input gives about 65% common, 29% uncommon, 3%
    /// rare, 2% epic and 1% legendary.
    /// </summary>
    public void UpChance(float chance)
    {
        if (chance < 65)
        {
            ChangeQuality(Qualities.COMMON1);
        }
        else if (chance < 94)
        {
            ChangeQuality(Qualities.UNCOMMON2);
        }
        else if (chance < 97)
        {
            ChangeQuality(Qualities.RARE3);
        }
        else if (chance < 99)
        {
            ChangeQuality(Qualities.EPIC4);
        }
        else
        {
            ChangeQuality(Qualities.LEGENDARY5);
        }
    }
}
