/*
 * Weapon equipment with a damage range, critical chance, attack speed, class and weapon type, plus
 * rolled weapon effects. Damage is rolled afresh from the range on each read. ChangeQuality scales
 * the range and draws effects from allPossibleEffects before SO_ItemEquip updates colour and
 * price. SO_ItemShield.Init reads this weapon's damage bounds, effects and class to build its
 * item.
 */
using UnityEngine;
using SmartLocalization;
using System.Collections.Generic;

public class SO_ItemWeapon : SO_ItemEquip
{
	float _damage = 0;

	[SerializeField]
	public float _damageMin = 0;
	[SerializeField]
	public float _damageMax = 0;
	
	/// <summary>
	/// Each read returns a new random value between _damageMin and _damageMax, so two reads can
	/// differ. The setter truncates to a whole number and stores it in _damage.
	/// </summary>
	public float Damage
	{
		get
		{
			return Random.Range(_damageMin , _damageMax);
		}
		set
		{
			_damage = (int)value;
		}
	}

	[SerializeField]
	[Range(0, 20)]
	public int CriticalChance = 0;

	/// <summary>
	/// Raw inspector value in -5..5. SpeedAttack divides it by 5, so 2 reads as 0.4, and setting
	/// 0.4 stores 2.
	/// </summary>
	[SerializeField]
	[Range(-5, 5)]
	float _speedAttack = 0;
	
	public float SpeedAttack
	{
		get
		{
			return _speedAttack / 5f;
		}
		set
		{
			_speedAttack = value * 5;
		}
	}
	
	public CharacterClasses characterClass;
	public WeaponTypes weaponType;
	
	public List<ItemEffectWeapon> effects;
	public List<ItemEffectWeapon> allPossibleEffects;
	
	/// <summary>
	/// Creates the SO_ItemWeapon first so the base Copy fills it and the cast succeeds. Both effect
	/// lists are shared with the source by reference.
	/// </summary>
	public static SO_ItemWeapon Copy(SO_ItemWeapon item, SO_ItemWeapon itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemWeapon>();
		}
		
		itemOut = (SO_ItemWeapon)SO_ItemEquip.Copy(item, itemOut);
		itemOut._damage = item._damage;
		
		itemOut._damageMin = item._damageMin;
		itemOut._damageMax = item._damageMax;

		itemOut.CriticalChance = item.CriticalChance;
		
		itemOut._speedAttack = item._speedAttack;
		
		itemOut.characterClass = item.characterClass;
		itemOut.weaponType = item.weaponType;

		itemOut.effects = item.effects;
		itemOut.allPossibleEffects = item.allPossibleEffects;
		
		return itemOut;
	}
	
	/// <summary>
	/// When copying from an ItemWeapon, the critical chance comes from its _criticalChance field,
	/// and the effect lists keep whatever values itemOut already had.
	/// </summary>
	public static SO_ItemWeapon Copy(ItemWeapon item, SO_ItemWeapon itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemWeapon>();
		}
		
		itemOut = (SO_ItemWeapon)SO_ItemEquip.Copy(item, itemOut);
		itemOut._damage = item._damage;
		
		itemOut._damageMin = item._damageMin;
		itemOut._damageMax = item._damageMax;
		
		itemOut.CriticalChance = item._criticalChance;
		
		itemOut._speedAttack = item._speedAttack;
		
		itemOut.characterClass = item.characterClass;
		itemOut.weaponType = item.weaponType;
		
		return itemOut;
	}
	
	/// <summary>
	/// Scales both damage bounds by the tier factor, rounded to one decimal, then adds one to four
	/// effects; e.g. 4–6 at EPIC4 becomes 7–10.5.
	/// </summary>
	public override void ChangeQuality(Qualities quality)
	{
		effects = new List<ItemEffectWeapon>();
		effects.Clear();

		switch(quality)
		{
			case Qualities.UNCOMMON2:
				_damageMin = (float)System.Math.Round(_damageMin*1.25f, 1);
				_damageMax = (float)System.Math.Round(_damageMax*1.25f, 1);
			
				AddRandomEffect(1);
				break;
			case Qualities.RARE3:
				_damageMin = (float)System.Math.Round(_damageMin*1.4f, 1);
				_damageMax = (float)System.Math.Round(_damageMax*1.4f, 1);
			
				AddRandomEffect(2);
				break;
			case Qualities.EPIC4:
				_damageMin = (float)System.Math.Round(_damageMin*1.75f, 1);
				_damageMax = (float)System.Math.Round(_damageMax*1.75f, 1);

				AddRandomEffect(3);
				break;
			case Qualities.LEGENDARY5:
				_damageMin = (float)System.Math.Round(_damageMin*2.25f, 1);
				_damageMax = (float)System.Math.Round(_damageMax*2.25f, 1);

				AddRandomEffect(4);
				break;

		}
		
		base.ChangeQuality(quality);
	}

	/// <summary>
	/// Allows up to 31 draws per effect to find one not yet held. On failure, or with no possible
	/// effects, both bounds grow by 1 + count/10 and any remaining effects are skipped; e.g. count
	/// 3 turns 4–10 into 5.2–13.
	/// </summary>
	public override void AddRandomEffect(int count)
	{
		if (!useRandomQuality)
			return;

		for (int i = 0; i < count; i++)
		{
			ItemEffectWeapon effect;
            int draws = 0;
            if (allPossibleEffects == null || allPossibleEffects.Count == 0)
                draws = 31;

			do
			{
                if (draws > 30)
                {
                    _damageMin = (float)System.Math.Round(_damageMin * (1 + count / 10f), 1);
                    _damageMax = (float)System.Math.Round(_damageMax * (1 + count / 10f), 1);

                    return;
                }

				effect = allPossibleEffects[Random.Range(0, allPossibleEffects.Count)];
				draws++;
			}
			while(effects.Contains(effect));

			effects.Add(effect);
		}
	}
}
