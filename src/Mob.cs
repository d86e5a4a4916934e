/*
 * Extends Creature with level-based scaling, random "upper" variants, pre-generated loot and death
 * handling. Init raises stats, loot cap and size from lvl. Before that scaling it may turn a
 * normal AI mob into an upper variant through GetUpper, so the level that variant adds feeds the
 * same multipliers. Init then calls base.Init and runs GenerateLoot, which creates drops up front
 * and keeps them inactive in dropedGo. Death clears the player's target, spawns gore, grants XP
 * and hands dropedGo to GameManager.CreateLoot. It then runs the controller's death logic and
 * deactivates the object rather than destroying it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SmartLocalization;

public class Mob : Creature
{
    public enum MobClassess
    {
        animal,
        undead,
        humanoid,
        mutant,
        elemental,
        demon,
        OTHER
    }
    public enum MobPriority
    {
        normal,
        upper, // Улучшенный
        elite,
        hero, //custom
        miniBoss, //custom
        boss
    }
    public enum MobUppers
    {
        normal,
        ghostly, // ghost
        big,
        poison_1,
        poison_2,
        mad, // berserk
        vampire,
        strong, // strong
        _endValue
    }
    public AudioClip SeeTargetSound;
    [Header("Mob's")]
    public int XP_price;
    /// <summary>
    /// Cap on loot units in GenerateLoot. Coins, heals and trash count one unit each; a dropped
    /// item from dropItems counts two.
    /// </summary>
    public int maxLoot = 6;
    public bool _fem;
    public GameObject Coin1, Coin2, Coin3, Coin4, Coin5;
    public List<ItemDrop> dropHeals;
    public List<SO_Item> dropTrash;
    public List<SO_Item> dropItems;
    /// <summary>
    /// Drops made by GenerateLoot, kept inactive until Death passes them to GameManager.CreateLoot.
    /// </summary>
    List<GameObject> dropedGo = new List<GameObject>();
    /// <summary>
    /// When set, Death skips both GameManager.CreateLoot and GameManager.CheckMobsOnFloor.
    /// </summary>
    public bool uncheckInGM;
    /// <summary>
    /// When false, Init skips the level clamp, upper rolls and every level-based multiplier, and
    /// keeps the inspector values.
    /// </summary>
    public bool useLevelBonuses = true; //to fast setup
    public MobClassess mobClass;
    public MobPriority mobPriority;
    /// <summary>
    /// Set by GetUpper. Normal means no variant, including when a rolled variant did not fit the
    /// mob.
    /// </summary>
    public MobUppers upper;
    public Color TargetOutline;
    /// <summary>
    /// Cached in Init from a child, if one exists, so EnableShadows can toggle it.
    /// </summary>
    SFPolygon _sfPolygon;


    public override void Init()
    {
        // Without an object tagged GameController, Init returns before base.Init, so no scaling,
        // loot or shadow setup happens.
        if (!GameObject.FindGameObjectWithTag("GameController"))
        {
            return;
        }
        if (useLevelBonuses)
        {
            // A level below 1 becomes 1. A level above 0 but below normalLvl is raised to
            // normalLvl 85% of the time.
            if (lvl < 1)
            {
                lvl = 1;
            }
            else if (lvl < normalLvl && UnityEngine.Random.value < 0.85f)
            {
                lvl = normalLvl;
            }

            // Only normal-priority AI mobs of level 10 or more can roll a variant. The chance is
            // 8.5%, plus a separate 15% roll when lvl exceeds 20 times normalLvl. Mobs with
            // ESCAPE_APPROACHING never roll. Mobs that have a followTarget pass only a further 10%
            // check.
            if (ctrl is AIController && mobPriority == MobPriority.normal && lvl >= 10)
            {
                if ((lvl > normalLvl * 20 && UnityEngine.Random.value < 0.15f) || UnityEngine.Random.value < 0.085f)
                {
                    if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.ESCAPE_APPROACHING))
                    {
                        if (!((AIController)ctrl).followTarget || UnityEngine.Random.value < 0.1f)
                        {
                            GetUpper();
                        }
                    }
                }
            }

            // These are linear per-level bonuses. At lvl 20, HP is multiplied by 1.9, damage by
            // 1.8 and mobPrice by 2.2, truncated to int.
            HP_max *= (1 + 0.045f * lvl);
            attackDamage *= (1 + 0.04f * lvl);
            mobPrice = (int)(mobPrice * (1 + 0.06f * lvl));
            // Integer division adds one loot unit per 15 levels. For example, 6 at lvl 31 becomes
            // 8. An elite then gets 8 × 1.8 = 14.4, which rounds to 14, and the result is clamped
            // to 0..40.
            maxLoot += lvl / 15;
            if (mobPriority == MobPriority.elite)
            { maxLoot = Mathf.RoundToInt(maxLoot * 1.8f); }
            else if (mobPriority == MobPriority.boss)
            { maxLoot = Mathf.RoundToInt(maxLoot * 3.5f); }
            maxLoot = Mathf.Clamp(maxLoot, 0, 40);

            if (mobPriority != MobPriority.boss)
            {
                // Non-boss mobs grow 0.4% per level. The x scale is then clamped to a band chosen
                // by level and jittered by 0.93..1.025. For example, scale 1 at lvl 50 gives 1.2,
                // inside 1.0..1.6, so the final scale is about 1.116 to 1.23. All three axes take
                // that value.
                transform.localScale *= 1 + 0.004f * lvl;
                float scale = transform.localScale.x;
                if (lvl < 40)
                {
                    scale = Mathf.Clamp(scale, 0.8f, 1.3f);
                }
                else if (lvl < 120)
                {
                    scale = Mathf.Clamp(scale, 1.0f, 1.6f);
                }
                else
                {
                    scale = Mathf.Clamp(scale, 1.2f, 2.0f);
                }
                scale *= UnityEngine.Random.Range(0.93f, 1.025f); // small change for mobs
                transform.localScale = new Vector3(scale, scale, scale);
            }
            XP_price = (int)(XP_price * (1 + 0.04f * lvl));
        }
        // Looks up the child SFPolygon, if any, for EnableShadows.
        if (GetComponentInChildren<SFPolygon>())
        {
            _sfPolygon = GetComponentInChildren<SFPolygon>();
        }
        // base.Init runs after the scaling. Loot is generated after it, from the already scaled
        // mobPrice, and only when that price is positive.
        base.Init();

        if (mobPrice > 0)
        {
            GenerateLoot();
        }
        // Shadow state follows the video settings toggle when a SettingsManager exists.
        if (SettingsManager.Instance)
        {
            EnableShadows(SettingsManager.Instance.vid_shadows.isOn);
        }
    }

    /// <summary>
    /// Spends a budget of mobPrice on drops. Each pass costs 1 plus the value of whatever it drops.
    /// A roll picks coins or heals, an item from dropItems, or trash from dropTrash. Every created
    /// drop is deactivated and appended to dropedGo.
    /// </summary>
    void GenerateLoot()
    {

        int loot = 0;
        int lootChoises = 0;
        int lootCounter = 0;
        bool trashiness = false;
        bool lowValuable = false;


        // Each pass adds at least 1 to loot, so the loop ends after at most mobPrice passes even
        // when nothing can drop. It also stops once lootCounter reaches maxLoot.
        while (loot < mobPrice && lootCounter < maxLoot)
        {
            loot++;

            float value = UnityEngine.Random.value;

            // The coin/heal threshold is 0.958, minus 0.02 until an item or trash has been picked,
            // minus 0.01 while lowValuable is false, and minus 0.2 for bosses. On a normal mob's
            // first pass it is 0.958 - 0.02 - 0.01 = 0.928; for a boss it is 0.728.
            if (value < 0.958f - (trashiness? 0 : 0.02f) - (lowValuable ? 0 : 0.01f) - (mobPriority == MobPriority.boss ? 0.2f : 0))
            {

                // Below the threshold, 70% of passes try a coin and 30% try a heal.
                if (UnityEngine.Random.value < 0.7f)
                {
                    // One roll picks the coin tier, and a larger mobPrice widens each window. With
                    // mobPrice 120, a roll below 0.2 gives Coin5, below 0.3 gives Coin4, below 0.5
                    // gives Coin3, and any roll below about 1.04 gives Coin2, so Coin2 always wins
                    // after that. A null prefab falls through to the next tier.
                    float coinRoll = UnityEngine.Random.value;
                    if (coinRoll < mobPrice / 600f && Coin5 != null)
                    {
                        loot += Coin5.GetComponent<ItemDrop>().PricePerUnit * Coin5.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin5, transform.position, Quaternion.identity));
                    }
                    else if (coinRoll < mobPrice / 400f && Coin4 != null)
                    {
                        loot += Coin4.GetComponent<ItemDrop>().PricePerUnit * Coin4.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin4, transform.position, Quaternion.identity));
                    }
                    else if (coinRoll < mobPrice / 240f && Coin3 != null)
                    {
                        loot += Coin3.GetComponent<ItemDrop>().PricePerUnit * Coin3.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin3, transform.position, Quaternion.identity));
                    }
                    else if (coinRoll < mobPrice / 115f && Coin2 != null)
                    {
                        loot += Coin2.GetComponent<ItemDrop>().PricePerUnit * Coin2.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin2, transform.position, Quaternion.identity));
                    }
                    else if (Coin1 != null)
                    {
                        loot += Coin1.GetComponent<ItemDrop>().PricePerUnit * Coin1.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin1, transform.position, Quaternion.identity));
                    }
                    else
                    {
                        // With no coin prefab set, nothing drops and lootCounter does not move,
                        // but the pass still cost 1.
                        continue;
                    }
                    // Coins and items are initialised with DefInit before being hidden. Heals are
                    // only hidden.
                    dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>().DefInit();
                    dropedGo[dropedGo.Count - 1].SetActive(false);
                }
                else
                {
                    if (dropHeals.Count > 0)
                    {
                        // Heals are picked uniformly and priced from PricePerUnit times Value on
                        // the list entry.
                        lootChoises = dropHeals.Count == 1 ? 0 : UnityEngine.Random.Range(0, dropHeals.Count);
                        loot += dropHeals[lootChoises].PricePerUnit * dropHeals[lootChoises].Value;
                        dropedGo.Add(Instantiate(dropHeals[lootChoises].gameObject, transform.position, Quaternion.identity));
                        dropedGo[dropedGo.Count - 1].SetActive(false);
                    }
                    else
                    {
                        continue;
                    }
                }
                // Coins and heals each take one unit of maxLoot.
                lootCounter++;
            }
            else
            {
                // Rolls from the threshold up to 0.988 try an item. Higher rolls, or an empty
                // dropItems, go to trash instead.
                if (value < 0.988f && dropItems.Count > 0)
                {
                    int tries = 0;
                    // Needs an object tagged Player carrying a Character, to compare against its
                    // inventory and equipment.
                    Character player = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
                    // Rerolls until it finds an item meeting three conditions: PriceNormal / 4 is
                    // at most mobPrice, the player holds it neither in inventory nor equipped, and
                    // CanGenerateItem allows it. It gives up after about 60 picks.
                    do
                    {
                        lootChoises = UnityEngine.Random.Range(0, dropItems.Count);
                        tries++;
                        if (tries > 60)
                        {
                            break;
                        }

                        if (!dropItems[lootChoises])
                        {
                            Debug.Log("DROP ITEM IS EMPTY : " + gameObject.name);
                        }
                    }
                    while (dropItems[lootChoises].PriceNormal / 4 > mobPrice || GameManager.ListContainsItem(player.inventory, dropItems[lootChoises])
                    || (dropItems[lootChoises] is SO_ItemEquip && GameManager.ListContainsItem(player.equiped, (SO_ItemEquip)dropItems[lootChoises]))
                    || !dropItems[lootChoises].CanGenerateItem());

                    // No suitable item was found, so this pass ends with no drop.
                    if (tries > 60)
                    {
                        continue;
                    }

                    // This is set before the drop check below, so it applies even when the pass
                    // then drops nothing. It raises the coin/heal threshold by 0.02 on later
                    // passes.
                    trashiness = true;
                    // The item drops only for rolls below 0.98, or below 0.88 for bosses. Rolls
                    // between that bound and 0.988 produce nothing. For a boss's first pass,
                    // 0.728..0.88 drops the item and 0.88..0.988 drops nothing.
                    if (value < 0.98f - (mobPriority == MobPriority.boss ? 0.1f : 0) && dropItems[lootChoises].CanGenerateItem())
                    {
                        // The value is Price / 3 in integer division, times the equipment's
                        // Quality as an int. Non-equipment items use UNCOMMON2 instead.
                        loot += dropItems[lootChoises].Price / 3 * (dropItems[lootChoises] is SO_ItemEquip ? (int)((SO_ItemEquip)dropItems[lootChoises]).Quality : (int)Qualities.UNCOMMON2);
                        dropedGo.Add(dropItems[lootChoises].CreateDrop(transform.position));
                        dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>().DefInit();
                        dropedGo[dropedGo.Count - 1].SetActive(false);
                        // The picked entry is passed to GameManager.RemoveItemFromList on
                        // dropItems. The item then takes two units of maxLoot.
                        GameManager.RemoveItemFromList(ref dropItems, dropItems[lootChoises], true);
                        lootCounter += 2;
                    }
                }
                else
                {
                    if (dropTrash.Count > 0)
                    {
                        lootChoises = dropTrash.Count == 1 ? 0 : UnityEngine.Random.Range(0, dropTrash.Count);
                        // Trash is worth PriceNormal / 10 in integer division: a price of 95 adds
                        // 9.
                        loot += dropTrash[lootChoises].PriceNormal / 10;
                        dropedGo.Add(dropTrash[lootChoises].CreateDrop(transform.position));
                        dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>().DefInit();
                        dropedGo[dropedGo.Count - 1].SetActive(false);
                        trashiness = true;
                        GameManager.RemoveItemFromList(ref dropTrash, dropTrash[lootChoises], true);
                        lootCounter++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls a variant and applies its HP, damage, speed, behaviours, tint and scale. Ghostly does
    /// not fit a player-faction or already bodiless mob. Poison_1 and vampire do not fit a mob
    /// lacking melee or pikeman combat, or one that already has the ability; poison_2 also excludes
    /// the player faction. A variant that does not fit resets upper to normal and returns before
    /// the shared bonuses. Every kept variant treats ctrl as an AIController.
    /// </summary>
    protected void GetUpper()
    {
        // Range excludes its upper bound, so ghostly through strong can roll but _endValue never does.
        upper = (MobUppers)UnityEngine.Random.Range((int)MobUppers.ghostly, (int)MobUppers._endValue);
        // Falls back to this object's Controller component when ctrl is not yet set.
        if (!ctrl)
        {
            ctrl = GetComponent<Controller>();
        }

        float scale;
        switch (upper)
        {
            case MobUppers.ghostly:
                if (faction == c.Factions.Player || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.NO_BODY))
                {
                    upper = MobUppers.normal;
                    return;
                }
                else
                {
                    HP_max *= 1.25f;
                    // HP_cur is refilled after every HP_max change, so the variant starts at full
                    // health.
                    HP_cur = HP_max;
                    // Moves the mob to the MonNoBody layer, alongside the NO_BODY behaviour added
                    // below. The sprite alpha of 0.32 makes it semi-transparent.
                    gameObject.layer = LayerMask.NameToLayer("MonNoBody");
                    ((AIController)ctrl).speed_move *= 1.25f;
                    ((AIController)ctrl).animSpeed *= 1.2f;
                    GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.32f);
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.NO_BODY);
                    scale = transform.localScale.x * 1.2f;
                    transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case MobUppers.big:                
                HP_max *= 1.2f;
                HP_cur = HP_max;
                attackDamage *= 1.25f;
                ((AIController)ctrl).speed_move *= 0.9f;
                ((AIController)ctrl).animSpeed *= 0.8f;
                if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_ATTACK))
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_ATTACK);
                }
                // Mobs with ranged combat also gain the ranged strength behaviour. Both additions
                // are guarded against duplicates.
                if(((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_DISTANCE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_DISTANCE))
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_DISTANCE);
                }
                scale = transform.localScale.x * 1.45f;
                transform.localScale = new Vector3(scale, scale, scale);
                break;
            case MobUppers.poison_1:
                if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK) || (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                {
                    upper = MobUppers.normal;
                    return;
                }
                else
                {
                    HP_max *= 0.8f;
                    HP_cur = HP_max;
                    ((AIController)ctrl).speed_move *= 0.9f;
                    ((AIController)ctrl).animSpeed *= 0.85f;
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);
                    GetComponentInChildren<SpriteRenderer>().color = new Color(0.6f, 1f, 0.75f, 1f);
                    scale = transform.localScale.x * 1.12f;
                    transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case MobUppers.poison_2:
                if (faction == c.Factions.Player || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK) || (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                {
                    upper = MobUppers.normal;
                    return;
                }
                else
                {
                    HP_max *= 0.7f;
                    HP_cur = HP_max;
                    attackDamage *= 1.25f;
                    ((AIController)ctrl).speed_move *= 0.95f;
                    ((AIController)ctrl).animSpeed *= 0.95f;
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);
                    // Poison_2 mutants and animals also get SPAWN_SELF_ON_DIE.
                    if (mobClass == MobClassess.mutant || mobClass == MobClassess.animal)
                    {
                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.SPAWN_SELF_ON_DIE);                        
                    }
                    GetComponentInChildren<SpriteRenderer>().color = new Color(0.45f, 1f, 0.55f, 1f);
                    scale = transform.localScale.x * 1.2f;
                    transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case MobUppers.mad:
                HP_max *= 0.7f;
                HP_cur = HP_max;
                attackDamage *= 1.4f;
                ((AIController)ctrl).speed_move *= 1.4f;
                ((AIController)ctrl).animSpeed *= 1.25f;
                GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 0.7f, 0.75f, 1f);
                scale = transform.localScale.x * 1.25f;
                transform.localScale = new Vector3(scale, scale, scale);
                break;
            case MobUppers.vampire:
                if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE) || (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                {
                    upper = MobUppers.normal;
                    return;
                }
                else
                {
                    HP_max *= 0.8f;
                    HP_cur = HP_max;
                    attackDamage *= 1.15f;
                    ((AIController)ctrl).speed_move *= 1.3f;
                    ((AIController)ctrl).animSpeed *= 1.2f;
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.VAMPIRE);
                    GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 0.6f, 0.85f, 0.9f);
                    scale = transform.localScale.x * 1.15f;
                    transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case MobUppers.strong:
                HP_max *= 1.2f;
                HP_cur = HP_max;
                attackDamage *= 1.35f;
                ((AIController)ctrl).speed_move *= 0.8f;
                ((AIController)ctrl).animSpeed *= 0.85f;
                if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_ATTACK))
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_ATTACK);
                }
                if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_DISTANCE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_DISTANCE))
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_DISTANCE);
                }
                ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.MELEE_ATTACK_DEBUFF);
                // Pairs the MELEE_ATTACK_DEBUFF behaviour with stuning as the controller's attack
                // debuff.
                ctrl.AttackDebuff = stuning;
                scale = transform.localScale.x * 1.4f;
                transform.localScale = new Vector3(scale, scale, scale);
                break;
        }
        //General upper bonuses

        HP_max += 25;
        // Kept variants get +25 HP after their multiplier, and health is refilled. A big mob with
        // 100 HP ends at 120 + 25 = 145. They also get +5 damage.
        HP_cur = HP_max;
        attackDamage += 5;
        // Adds 0.5 to 1.5 times normalLvl, truncated; normalLvl 10 adds about 5 to 15. Init
        // applies its level multipliers afterwards, so this raise also boosts HP, damage and loot.
        lvl += (int)UnityEngine.Random.Range(normalLvl * 0.5f, normalLvl * 1.5f);
        mobPrice = (int)(mobPrice * 1.5f);
        XP_price = (int)(XP_price * 1.5f);
        // With upper priority the mob no longer passes Init's normal-priority check, and it is
        // also excluded from the XP-based minimap tint.
        mobPriority = Mob.MobPriority.upper;

    }
    /// <summary>
    /// Toggles the cached child SFPolygon. Does nothing when the mob has none.
    /// </summary>
    public void EnableShadows(bool active)
    {
        if (_sfPolygon)
        {
            _sfPolygon.enabled = active;
        }
    }
    /// <summary>
    /// Regeneration stops only while the mob is both selected and lit by the torch flag. Any other
    /// call turns it back on.
    /// </summary>
    public void UpdateTargetProperties(bool selected, bool torch = false)
    {
        if (selected && torch)
        {
            canRegen = false;
        }
        else
        {
            canRegen = true;
        }
    }
    public override void Death()
    {
        // Without a GameManager the method returns early, and the mob is neither rewarded nor
        // deactivated.
        if (!GameManager.Instance)
        {
            return;
        }

        if(GameManager.Instance.playerChar)
        {
            // If the player was targeting this mob, the target is cleared and the controller's
            // target is reset to zero.
            if (GameManager.Instance.playerChar.GetComponent<PlayerController>().playerTarget == this)
            {
                GameManager.Instance.playerChar.GetComponent<PlayerController>().playerTarget = null;
                GameManager.Instance.playerChar.GetComponent<Controller>().UpdTarget(Vector2.zero);
            }
        }
       
        // Gore appears only when the blood setting is on. Each prefab in dead spawns with 30%
        // chance, is pushed with an impulse of 28 in a random direction, and is destroyed after 25
        // seconds.
        if (dead.Length > 0 && SettingsManager.Instance.main_blood.isOn)
        {
            for (int i = 0; i < dead.Length; i++)
            {
                if (UnityEngine.Random.value < 0.3f)
                {
                    GameObject part = Instantiate(dead[i], transform.position, transform.rotation);
                    part.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(-15, 15), UnityEngine.Random.Range(-15, 15)).normalized * 28f, ForceMode2D.Impulse);
                    Destroy(part, 25f);
                }
            }
        }
        // The player gets the scaled XP_price, including any variant bonus.
        if(GameManager.Instance.playerChar)
        GameManager.Instance.playerChar.AddXP(XP_price);

        if (!uncheckInGM)
        {
            // Hands over the inactive drops prepared by GenerateLoot.
            GameManager.Instance.CreateLoot(dropedGo, this);
        }
        CreateBlood();
        // Player-faction mobs notify the pet UI. The spawned-mob list refresh is delayed by 0.1
        // seconds, so it runs after this method has deactivated the mob.
        if (faction == c.Factions.Player)
        {
            GameManager.Instance.PetUI.OnDie(this);
            GameManager.Instance.playerChar.ctrl.Invoke("UpdateSpawnedMobsList", 0.1f);
        }

        // Bosses use BossAI death logic. Every other mob uses AIController death logic followed by
        // OnDeath_Root.
        if (mobPriority == MobPriority.boss)
        {
            ((BossAI)ctrl).OnDeath();
        }
        else
        {
            ((AIController)ctrl).OnDeath();
            OnDeath_Root();
        }

        if (!uncheckInGM)
        {
            GameManager.Instance.CheckMobsOnFloor(gameObject);
        }
        // The mob is deactivated, not destroyed.
        gameObject.SetActive(false);
    }


}
