/*
 * Body equipment with armor and speed; on a quality change it runs the base handling, then scales
 * armor by a random bonus chosen by quality.
 */
using UnityEngine;

public class ItemBody : ItemEquip
{
    [SerializeField] private int _armor;
    [SerializeField] private float _speed;

    public int Armor
    {
        get { return _armor; }
        set { _armor = value; }
    }

    public float Speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

    public string Stats
    {
        get { return _stats; }
        set { _stats = value; }
    }

    public override void ChangeQuality(Qualities Quality)
    {
        base.ChangeQuality(Quality);

        // Example: armor 10 at UNCOMMON2 with a roll of 0.25 becomes (int)12.5 = 12; other
        // qualities leave armor unchanged.
        switch (Quality)
        {
            case Qualities.UNCOMMON2: 
                Armor = (int)(Armor * (1f + Random.Range(0.2f, 0.4f))); 
                break;
            case Qualities.RARE3: 
                Armor = (int)(Armor * (1f + Random.Range(0.6f, 0.8f))); 
                break;
            case Qualities.EPIC4:  
                Armor = (int)(Armor * (1f + Random.Range(1f, 1.5f))); 
                break;
            case Qualities.LEGENDARY5: 
                Armor = (int)(Armor * (1f + Random.Range(2f, 3f))); 
                break;
        }
    }
}
