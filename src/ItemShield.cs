/*
 * Shield equipment with armor, damage defence, a class and a list of classes, plus a buff field.
 * Init fills a shield from a weapon's data; ChangeQuality scales price through the base class and
 * then Armor by the tier ranges.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SmartLocalization;

public class ItemShield : ItemEquip
{
    public Buff newPetsBuff;
    /// <summary>
    /// брониа
    /// </summary>
    [SerializeField]
    private float _armor; //broneA

    [SerializeField]
    private float _damageDefence;

    public CharacterClasses characterClass;
    public List<CharacterClasses> characterClasses;
    #region Properties

    public float Armor
    {
        get { return _armor; }
        set { _armor = value; }
    }

    public float DamageDefence
    {
        get { return _damageDefence; }
        set { _damageDefence = value; }
    }

    #endregion

    /// <summary>
    /// Copies name, price, icon, quality, class, drop object and sprite from the weapon without
    /// rolling quality, and sets itemClass to ItemsClasses.Arrow.
    /// </summary>
    public void Init(ItemWeapon item)
    {
        this.Name = item.Name;
        this.Price = item.PriceNormal;
        this.Icon = item.Icon;
        this.Quality = item.Quality;
        this.characterClass = item.characterClass;
        // Armor is a quarter of the summed damage range, clamped to 1–100 and truncated. Damage
        // 6–10 gives 16 / 4 = 4.
        this.Armor = (int)Mathf.Clamp((item._damageMin + item._damageMax) / 4, 1, 100);
        this.dropObj = item.dropObj;
        this.EquipSprite = item.EquipSprite;
        this.itemClass = ItemsClasses.Arrow;
    }

    public override void ChangeQuality(Qualities Quality)
    {
        base.ChangeQuality(Quality);
        switch (Quality)
        {
            case Qualities.COMMON1:
                
                break;
            case Qualities.UNCOMMON2:
                // Armor is stored as a float but cast to int here, so fractions are dropped at
                // every tier above COMMON1.
                Armor = (int)(Armor * (1f + UnityEngine.Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE3:
                Armor = (int)(Armor * (1f + UnityEngine.Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC4:
                Armor = (int)(Armor *(1f +  UnityEngine.Random.Range(1f, 1.5f)));
                break;
            case Qualities.LEGENDARY5:
                Armor = (int)(Armor * (1f + UnityEngine.Random.Range(2f, 3f)));
                break;
            default:
                
                break;
        }
    }
}
