/*
 * Shield equipment holding armour, damage defence, a class restriction and two effect lists:
 * armour effects rolled by quality, and weapon effects taken over from a weapon by Init. Init
 * turns an SO_ItemWeapon into an item of class Arrow and derives its armour from the weapon's
 * damage. ChangeQuality scales armour and rolls effects, then lets SO_ItemEquip update colour and
 * price; its fallback also raises DamageDefence.
 */
using UnityEngine;
using SmartLocalization;
using System.Collections.Generic;

public class SO_ItemShield : SO_ItemEquip
{
	public Buff newPetsBuff;
	
	[SerializeField]
	public float Armor = 0;
	[SerializeField]
	public float DamageDefence = 0;
	
	/// <summary>
	/// The single class that SO_Item.CanGenerateItem compares against the player's charClass.
	/// </summary>
	public CharacterClasses characterClass;
	public List<CharacterClasses> characterClasses;

	public List<ItemEffectArmor> effects;
	public List<ItemEffectWeapon> effectsWeapon;
	public List<ItemEffectArmor> allEffects;

	/// <summary>
	/// Armor becomes a quarter of the weapon's minimum plus maximum damage, clamped to 1..100 and
	/// truncated; e.g. 6–10 damage gives 4. Fields not set here keep their current values.
	/// </summary>
	public void Init(SO_ItemWeapon item)
	{
		Name = item.Name;
		// The weapon's raw price, so the shop bonus is added once when Price is read.
		Price = item.PriceNormal;
		Icon = item.Icon;
		Quality = item.Quality;
		
		characterClass = item.characterClass;
		Armor = (int)Mathf.Clamp((item._damageMin+item._damageMax)/4, 1, 100);
		
		EquipSprite = item.EquipSprite;

		itemClass = ItemsClasses.Arrow;

		effectsWeapon = new List<ItemEffectWeapon>();
		// effectsWeapon ends up as the weapon's own list, so the two items share it.
		effectsWeapon = item.effects;
	}
	
	/// <summary>
	/// Creates the SO_ItemShield first so the base Copy fills it and the cast succeeds. All three
	/// lists and the Buff are shared with the source by reference.
	/// </summary>
	public static SO_ItemShield Copy(SO_ItemShield item, SO_ItemShield itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemShield>();
		}
		
		itemOut = (SO_ItemShield)SO_ItemEquip.Copy(item, itemOut);
		itemOut.newPetsBuff = item.newPetsBuff;
		itemOut.Armor = item.Armor;
		itemOut.DamageDefence = item.DamageDefence;
		itemOut.characterClass = item.characterClass;
		itemOut.characterClasses = item.characterClasses;
		itemOut.effects = item.effects;
		itemOut.effectsWeapon = item.effectsWeapon;
		itemOut.allEffects = item.allEffects;
		
		return itemOut;
	}
	
	/// <summary>
	/// When copying from an ItemShield, effects, effectsWeapon and allEffects keep whatever values
	/// itemOut already had.
	/// </summary>
	public static SO_ItemShield Copy(ItemShield item, SO_ItemShield itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemShield>();
		}
		
		itemOut = (SO_ItemShield)SO_ItemEquip.Copy(item, itemOut);
		itemOut.newPetsBuff = item.newPetsBuff;
		itemOut.Armor = item.Armor;
		itemOut.DamageDefence = item.DamageDefence;
		itemOut.characterClass = item.characterClass;
		itemOut.characterClasses = item.characterClasses;
		
		return itemOut;
	}
	
	/// <summary>
	/// Armor is a float, but each tier's cast drops the fraction; e.g. 7.5 at UNCOMMON2 gives
	/// 9.375, stored as 9. Weapon effects from Init are left alone.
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
	/// Uses the same draw rule as body armour, but the fallback scales both Armor and DamageDefence
	/// by 1 + count/10; e.g. count 2 turns Armor 10 into 12 and DamageDefence 5 into 6.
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
                    Armor = (int)System.Math.Round((Armor * (1 + count / 10f)), 1);
                    DamageDefence = (float)System.Math.Round((DamageDefence * (1 + count / 10f)), 1);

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
