/*
 * Head equipment built like SO_ItemBody, with an armour value, two FOW values and rolled armour
 * effects. ChangeQuality scales armour and draws effects before SO_ItemEquip updates colour and
 * price. FOW_main and FOW_mod are copied but are never changed by a quality roll.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class SO_ItemHead : SO_ItemEquip
{
	public int Armor = 0;
	
	public float FOW_main = 0;
	public float FOW_mod = 0;
	
	public List<ItemEffectArmor> effects;
	public List<ItemEffectArmor> allEffects;
	
	/// <summary>
	/// Creates the SO_ItemHead first so the base Copy fills it and the cast succeeds. The effect
	/// lists are shared by reference with the source.
	/// </summary>
	public static SO_ItemHead Copy(SO_ItemHead item, SO_ItemHead itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemHead>();
		}
		
		itemOut = (SO_ItemHead)SO_ItemEquip.Copy(item, itemOut);
		itemOut.Armor = item.Armor;
		
		itemOut.FOW_main = item.FOW_main;
		itemOut.FOW_mod = item.FOW_mod;
		
		itemOut.effects = item.effects;
		itemOut.allEffects = item.allEffects;

		return itemOut;
	}
	
	/// <summary>
	/// When copying from an ItemHead, effects and allEffects keep whatever values itemOut already
	/// had.
	/// </summary>
	public static SO_ItemHead Copy(ItemHead item, SO_ItemHead itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemHead>();
		}
		
		itemOut = (SO_ItemHead)SO_ItemEquip.Copy(item, itemOut);
		itemOut.Armor = item.Armor;
		
		itemOut.FOW_main = item.FOW_main;
		itemOut.FOW_mod = item.FOW_mod;
		
		return itemOut;
	}
	
	/// <summary>
	/// Builds a fresh effects list, scales Armor by the tier factor (dropping the fraction) and
	/// adds one to four effects; e.g. Armor 8 at EPIC4 becomes 14 with three effects.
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
	/// Allows at most 31 draws per effect to find one not yet held. On failure, or with an empty or
	/// null allEffects, Armor grows by 1 + count/5 and any remaining effects are skipped; e.g.
	/// count 1 turns Armor 10 into 12.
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
