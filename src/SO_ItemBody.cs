/*
 * Body equipment with an armour value, a speed modifier and a list of armour effects rolled from
 * allEffects. ChangeQuality raises armour and rolls effects, then hands over to SO_ItemEquip for
 * the colour and price change. When no new effect can be drawn, AddRandomEffect turns the bonus
 * into extra armour instead.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class SO_ItemBody : SO_ItemEquip
{
	public int Armor = 0;

	
	[Range(-30, 30)]
	public float Speed = 0;
	
	public List<ItemEffectArmor> effects;
	public List<ItemEffectArmor> allEffects;

	/// <summary>
	/// The SO_ItemBody is created first so that the base Copy fills it in place and the cast back
	/// succeeds. The effect lists are assigned by reference, so the copy shares the source's lists
	/// until ChangeQuality replaces effects.
	/// </summary>
	public static SO_ItemBody Copy(SO_ItemBody item, SO_ItemBody itemOut)
	{
		if (itemOut == null)
		{
			Debug.Log ("Create new Body armor");
			itemOut = ScriptableObject.CreateInstance<SO_ItemBody>();
		}
		
		itemOut = (SO_ItemBody)SO_ItemEquip.Copy(item, itemOut);
		itemOut.Armor = item.Armor;
		itemOut.Speed = item.Speed;

		itemOut.effects = item.effects;
		itemOut.allEffects = item.allEffects;

		return itemOut;
	}
	
	/// <summary>
	/// When copying from an ItemBody, effects and allEffects keep whatever values itemOut already
	/// had.
	/// </summary>
	public static SO_ItemBody Copy(ItemBody item, SO_ItemBody itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemBody>();
		}
		
		itemOut = (SO_ItemBody)SO_ItemEquip.Copy(item, itemOut);
		itemOut.Armor = item.Armor;
		itemOut.Speed = item.Speed;
		
		return itemOut;
	}
	
	/// <summary>
	/// Starts a fresh effects list, multiplies Armor by the tier factor (dropping the fraction) and
	/// adds one to four effects; e.g. Armor 10 at UNCOMMON2 becomes 12 with one effect. Any other
	/// quality keeps Armor and leaves effects empty. Each call multiplies again.
	/// </summary>
	public override void ChangeQuality(Qualities quality)
	{
		effects = new List<ItemEffectArmor>();
		effects.Clear();

		switch(quality)
		{
			case Qualities.UNCOMMON2:
				Armor = (int)(Armor*1.25f);
			
				AddRandomEffect(1);
				break;
			case Qualities.RARE3:
				Armor = (int)(Armor*1.4f);
			
				AddRandomEffect(2);
				break;
			case Qualities.EPIC4:
				Armor = (int)(Armor*1.75f);

				AddRandomEffect(3);
				break;
			case Qualities.LEGENDARY5:
				Armor = (int)(Armor*2.25f);

				AddRandomEffect(4);
				break;

		}
		
		base.ChangeQuality(quality);
	}

	/// <summary>
	/// Each requested effect is drawn from allEffects until one not yet present turns up, with at
	/// most 31 draws. If that fails, or allEffects is null or empty, Armor is scaled by 1 + count/5
	/// and the method returns, skipping any effects still owed; e.g. count 2 and Armor 14 gives
	/// 19.6, stored as 19.
	/// </summary>
	public override void AddRandomEffect(int count)
	{
		if (!useRandomQuality)
			return;

		for (int i = 0; i < count; i++)
		{
            ItemEffectArmor effect;
            int draws = 0;
            if (allEffects == null || allEffects.Count == 0)
                draws = 31;

			do
			{
                if (draws > 30)
                {
                    Armor = (int)System.Math.Round((Armor * (1 + count / 5f)), 1);
                    return;
                }

				effect = allEffects[Random.Range(0, allEffects.Count)];
				draws++;
			}
			while(effects.Contains(effect));

			effects.Add(effect);
		}
	}
}
