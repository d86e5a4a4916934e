/*
 * Weapon equipment whose damage is a min–max range. It also has a crit chance, an attack speed, a
 * class and a weapon type.
 */
using UnityEngine;
using System;
using SmartLocalization;

public class ItemWeapon : ItemEquip
{
    [SerializeField]
    public int _damage; //attac.

    [SerializeField]
    public float _damageMin;
    [SerializeField]
    public float _damageMax;
    /// <summary>
    /// Крит. шанс
    /// </summary>
    [SerializeField]
    [Range(0, 20)]
    public int _criticalChance;
    [SerializeField]
    [Range(-5f, 5f)]
    public float _speedAttack;

    public CharacterClasses characterClass;
    public WeaponTypes weaponType;
    #region Properties

    /// <summary>
    /// Every read rolls a fresh value between _damageMin and _damageMax.
    /// </summary>
    public float Damage
    {
        get { return UnityEngine.Random.Range(_damageMin, _damageMax); }
        set { _damage = (int)value; }
    }

    public int CriticalChance
    {
        get { return _criticalChance; }
        set { _criticalChance = value; }
    }

    /// <summary>
    /// Stored at five times the property value: setting 0.4 stores 2, and the field's -5 to 5 range
    /// maps to -1 to 1.
    /// </summary>
    public float SpeedAttack
    {
        get { return _speedAttack/5; }
        set { _speedAttack = value*5; }
    }

    #endregion

    /// <summary>
    /// Price scaling comes from the base class. RARE3, EPIC4 and LEGENDARY5 add 1, 2 and 3 to
    /// CriticalChance, which can go beyond the inspector's 0–20 range. Damage 4–6 at EPIC4 with a
    /// roll of 1.2 becomes 8.8–13.2.
    /// </summary>
    public override void ChangeQuality(Qualities Quality)
    {
        base.ChangeQuality(Quality);
        float damageUp = 1f;
        switch (Quality)
        {
            case Qualities.COMMON1:
                
                break;
            case Qualities.UNCOMMON2:
                // A quality upgrade rolls one factor by which both ends of the damage range,
                // _damageMin and _damageMax, are scaled after the switch.
                damageUp += UnityEngine.Random.Range(0.2f, 0.4f);
                break;
            case Qualities.RARE3:
                damageUp += UnityEngine.Random.Range(0.6f, 0.8f);
                CriticalChance++;
                break;
            case Qualities.EPIC4:
                damageUp += UnityEngine.Random.Range(1f, 1.5f);
                CriticalChance += 2;
                break;
            case Qualities.LEGENDARY5:
                damageUp += UnityEngine.Random.Range(2f, 3f);
                CriticalChance += 3;
                break;
            default:
                
                break;
        }
        _damageMin *= damageUp;
        _damageMax *= damageUp;
    }
}
