/*
 * Head armor with an armor value and two FOW values. On a quality change it first applies the base
 * price scaling, then scales Armor by the same tier ranges with its own independent roll.
 */
using UnityEngine;
using System;
using SmartLocalization;

public class ItemHead : ItemEquip
{
    /// <summary>
    /// брониа
    /// </summary>
    [SerializeField]
    private int _armor; //broneA

    [SerializeField]
    private float _fow_main;

    [SerializeField]
    private float _fow_mod;

    #region Properties

    public int Armor
    {
        get { return _armor; }
        set { _armor = value; }
    }

    public float FOW_main
    {
        get { return _fow_main; }
        set { _fow_main = value; }
    }

    public float FOW_mod
    {
        get { return _fow_mod; }
        set { _fow_mod = value; }
    }

    /// <summary>
    /// Declared again without override, over the same _stats field as ItemEquip.Stats.
    /// </summary>
    public string Stats
    {
        get { return _stats; }
        set { _stats = value; }
    }
    #endregion

    public override void ChangeQuality(Qualities Quality)
    {
        base.ChangeQuality(Quality);
        switch (Quality)
        {
            case Qualities.COMMON1:
                
                break;
            case Qualities.UNCOMMON2:
                // Truncation to int can wipe out small gains: Armor 3 with a factor of 1.3 gives
                // 3.9, which becomes 3.
                Armor = (int)(Armor * (1f + UnityEngine.Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE3:
                Armor = (int)(Armor * (1f + UnityEngine.Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC4:
                Armor = (int)(Armor * (1f + UnityEngine.Random.Range(1f, 1.5f)));
                break;
            case Qualities.LEGENDARY5:
                Armor = (int)(Armor * (1f + UnityEngine.Random.Range(2f, 3f)));
                break;
            default:
                
                break;
        }
    }
}
