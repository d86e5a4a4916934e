/*
 * Tracks one fighting unit's health, stamina and poison and petrification gauges, settles every
 * hit it takes, and keeps a list of timed effects whose modifier fields feed back into those
 * gauges. Init must run first: it caches the Controller, the popup manager and the sound
 * controller, and fills the gauges. SetDamage scales a hit through facing, weapon effects, wizard
 * shield, block, armor and modifiers, then lowers HP and goes to either GetDamage plus
 * ctrl.OnDamage or OnDie. UpdateTick is driven from outside each frame; it regenerates, applies
 * damage over time and counts down effects through UpdateBuffs. AddEffect/UseEffect add to the
 * protected modifier fields and RemoveEffect takes the same amounts back out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Creature : MonoBehaviour
{
    public bool lockAsTarget = true;

    public string creatureID;
    /// <summary>
    /// lvl raises the poison and petrification caps by 0.1 per level, and the Lvl_mod buff adds 5
    /// to it.
    /// </summary>
    public int lvl, normalLvl;
    /// <summary>
    /// Base caps of the two gauges. The setters clamp at Max + lvl*0.1, while
    /// AddPoison/AddPetrification trigger at Max + (lvl-1)*0.1, which is 0.1 lower, so the trigger
    /// can always be reached. Example: PoisonMax 10 at lvl 5 clamps at 10.5 and triggers at 10.4.
    /// </summary>
    public float PoisonMax = 10f, PertificationMax = 8f;
    /// <summary>
    /// Debuff applied to this creature when a strong attack breaks its block, and to attackers by
    /// the undead-stun and stoneForce effects.
    /// </summary>
    public Debuff stuning;
    /// <summary>
    /// Init replaces this prefab reference with an instance under the first child, which is shown
    /// only while a Stun debuff is active. Bosses skip that step, so for them the field keeps its
    /// assigned value.
    /// </summary>
    public GameObject stuningParticles;
    public Sprite icon;

    /// <summary>
    /// Base maximum; HP_max adds hpMod to it on every read.
    /// </summary>
    [SerializeField] private float hpMax;
    /// <summary>
    /// Raw health, written only through HP_cur so that it stays clamped.
    /// </summary>
    private float HP;

    [SerializeField] private float stMax;
    private float ST;
    private float pois;
    private float pert;

    public c.Factions faction;

    /// <summary>
    /// HP per second and stamina per second. Only ST_reg has a default (3); HP_reg is 0 unless the
    /// inspector sets it, and the LifeAura buff adds to it directly.
    /// </summary>
    public float HP_reg, ST_reg = 3f;
    public int mobPrice;

    /// <summary>
    /// FullHP makes Init fill both gauges. canRegen gates AddHP and passive HP regen. alive lets
    /// OnDie run only once.
    /// </summary>
    public bool FullHP = true, canRegen = true, alive = true, checkPet = true;

    public float attackDistance = 0.3f;
    public float attackRange = 0.6f;
    public float attackCD = 0.2f;
    public float attackDamage = 3f;
    /// <summary>
    /// ImmortalCoroutine waits this long for Characters and half as long for every other creature.
    /// </summary>
    public float immortalCD = 0.2f;
    /// <summary>
    /// While set, SetDamage returns at once and the hit is lost entirely.
    /// </summary>
    protected bool Immortal;
    /// <summary>
    /// Damage multiplier used while blocking by any blocker that is not a warrior Character;
    /// warriors use their own spec chain instead.
    /// </summary>
    [Range(0f, 1f)]
    public float blockMod = 0.3f;
    public float attackSTPrice = 5f;
    public float stunningMod = 1f;

    /// <summary>
    /// bloodParticle is used when the blood setting is on, and bloodSlimeParticle otherwise.
    /// bloodGo is the ground decal that CreateBlood scatters.
    /// </summary>
    public GameObject bloodParticle, bloodSlimeParticle, bloodGo;
    public GameObject[] dead;

    /// <summary>
    /// Taken from the same GameObject in Init. Almost every method dereferences it, so Init has to
    /// run before any damage or tick.
    /// </summary>
    public Controller ctrl;

    public PopupTextManager Popup;
    /// <summary>
    /// Swapped onto every child SpriteRenderer when petrification starts and when it ends.
    /// </summary>
    public Material NormalMaterial, DamagedMaterial;

    [Header("Effects")]
    public Buff DefenceOnStart;
    /// <summary>
    /// Holds copies of effects created by AddEffect. An entry with time 0 is permanent; any other
    /// entry counts down timeReal in UpdateBuffs.
    /// </summary>
    public List<IEffect> buffsList = new List<IEffect>();
    /// <summary>
    /// Multiplier for stamina regen. UpdateTick recomputes it each tick for Characters only, so for
    /// other creatures it stays at 1.
    /// </summary>
    private float stMod = 1f;

    /// <summary>
    /// Fraction of HP_max lost per second, scaled by 0.65. Example: 0.1 with HP_max 100 loses 6.5
    /// HP/s. Any non-zero value also stops passive regen.
    /// </summary>
    public float hpDamagePerSecond;
    /// <summary>
    /// Value stored by the NecroRessurection debuff and handed to the risen copy as its
    /// hpDamagePerSecond.
    /// </summary>
    public float hpDamagePerSecond_temp;

    /// <summary>
    /// The getter adds hpMod to the base. The setter writes only the base and leaves HP_cur as it
    /// is.
    /// </summary>
    public float HP_max
    {
        get
        {
            return hpMax + hpMod;
        }
        set
        {
            hpMax = value;
        }
    }
    /// <summary>
    /// Clamped to 0..HP_max, so an overkill hit ends at 0 and overhealing stops at the maximum.
    /// </summary>
    public float HP_cur
    {
        get { return HP; }
        set
        {
            HP = Mathf.Clamp(value, 0f, HP_max);
        }
    }
    /// <summary>
    /// Base plus mpMod, plus the shield's Armor for a wizard Character that has a Shield. Example:
    /// stMax 50, mpMod -15 during Rage, Shield.Armor 10 gives 45. Buffs can push mpMod below zero.
    /// </summary>
    public float ST_max
    {
        get
        {
            return stMax + mpMod + ((this is Character) && ((Character)this).charClass == CharacterClasses.WIZARD && ((Character)this).Shield ? ((Character)this).Shield.Armor : 0);
        }
        set
        {
            stMax = value;
        }
    }
    /// <summary>
    /// Clamped to 0..ST_max; the wizard shield and blocking spend stamina through this setter.
    /// </summary>
    public float ST_cur
    {
        get { return ST; }
        set
        {
            ST = Mathf.Clamp(value, 0f, ST_max);
        }
    }
    /// <summary>
    /// The cap grows with lvl. Example: PoisonMax 10 at lvl 3 caps the gauge at 10.3.
    /// </summary>
    public float PoisonCur
    {
        get
        {
            return pois;
        }
        set
        {
            pois = Mathf.Clamp(value, 0f, PoisonMax + (lvl * 0.1f));
        }
    }
    public float PertificationCur
    {
        get
        {
            return pert;
        }
        set
        {
            pert = Mathf.Clamp(value, 0f, PertificationMax + (lvl * 0.1f));
        }
    }

    public Vector2 Direction
    {
        get
        {
            return ctrl.Direction;
        }
    }

    /// <summary>
    /// damageMod is a fraction. Example: attackDamage 3 with a damageMod buff of value 20 (stored
    /// as 0.2) gives 3.6.
    /// </summary>
    public virtual float Damage
    {
        get
        {
            return attackDamage * (1f + damageMod);
        }
    }

    [Header("Audio")]
    public AudioClip[] StepsSound;
    public AudioClip[] HitSound;
    public AudioClip BowSound;
    public AudioClip[] GetDamageSound;
    public AudioClip DeathSound;
    public AudioClip ExplosionSound;
    public AudioClip ShieldHit;
    public AudioClip WizShieldSound;
    public AudioClip WizHealSound;
    public AudioClip WizCntrlSound;
    public AudioClip[] FireCoroutineSound;
    public AudioClip LevelUpSFX;
    public SFXController SFX;

    public SFLight _light;
    public bool torch = false;

    public GameObject ShieldEffectPrefab;
    /// <summary>
    /// Init is also called directly, for example on a resurrected copy, so it is built to be called
    /// more than once.
    /// </summary>
    private void Start()
    {
        Init();
    }

    public PetEffect[] UI_stats_PetEffects;
    /// <summary>
    /// Skill levels read from FileBasedPrefs in Init for Characters only; for every other creature
    /// they stay 0, which leaves all spec formulas at their base values.
    /// </summary>
    int warSpec1, warSpec2, warSpec3;
    int wizSpec3;
    /// <summary>
    /// Stays false until Init finishes; UpdateTick does nothing before that.
    /// </summary>
    bool initialed;
    /// <summary>
    /// Set only for Characters, so it doubles as a guard: a Character's Init returns early on later
    /// calls, while other creatures redo the whole Init each time.
    /// </summary>
    protected PlayerInputManager PIM;
    public virtual void Init()
    {
        if (PIM)
            return;

        ctrl = GetComponent<Controller>();

        // Needs an object tagged GameController that carries a PopupTextManager; UpdateTick and
        // UseEffect fall back to GameManager if Popup is missing.
        Popup = GameObject.FindGameObjectWithTag("GameController").GetComponent<PopupTextManager>();
        SFX = SFXController.Instance;

        if (!(this is Mob) || ((Mob)this).mobPriority != Mob.MobPriority.boss)
        {
            if (stuningParticles != null)
            {
                stuningParticles = Instantiate(stuningParticles, transform.GetChild(0));
                stuningParticles.transform.localPosition = new Vector2(0f, 0.15f);
                stuningParticles.SetActive(false);
            }
        }
        // Filled after the shield and mpMod are known, because ST_max depends on both.
        if (FullHP)
        {
            HP_cur = HP_max;
            ST_cur = ST_max;
        }

        // The wizard shield starts hidden; while it is active, SetDamage charges hits to stamina.
        if (ctrl.wizShield != null)
        {
            ctrl.wizShield.SetActive(false);
        }

        // Replaces a null or empty list with a fresh one, so an emptied list is never shared with
        // other objects.
        if (buffsList == null || buffsList.Count == 0)
        {
            buffsList = new List<IEffect>();
        }

        if (this is Character)
        {
            warSpec1 = FileBasedPrefs.GetInt("skill_block", 0);
            warSpec2 = FileBasedPrefs.GetInt("skill_blockIron", 0);
            warSpec3 = FileBasedPrefs.GetInt("skill_blockWalkable", 0);
            wizSpec3 = FileBasedPrefs.GetInt("skill_wizShield", 0);
            PIM = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerInputManager>();
            _light = GetComponentInChildren<SFLight>();
        }

        // The child name check stops repeated Init calls from stacking several shield effect
        // objects.
        if (ShieldEffectPrefab && !transform.Find("ShieldEffect"))
        {
            var sh = Instantiate(ShieldEffectPrefab, transform.GetChild(0));
            sh.name = "ShieldEffect";
        }
        // Rebind resets the Animator before its speed parameters are set again.
        GetComponent<Animator>().Rebind();
        GetComponent<Animator>().SetFloat("speed", ctrl.animSpeed);
        GetComponent<Animator>().SetFloat("speedAttack", 1);

        initialed = true;
    }
    /// <summary>
    /// Flips applyRootMotion and flips it back half a second later, so it ends unchanged, and then
    /// rebinds the Animator.
    /// </summary>
    IEnumerator AnimatorReset()
    {
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().applyRootMotion = !GetComponent<Animator>().applyRootMotion;
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().applyRootMotion = !GetComponent<Animator>().applyRootMotion;
        GetComponent<Animator>().Rebind();
    }

    /// <summary>
    /// Stops every coroutine this component started, such as a running fire damage loop, when it
    /// becomes enabled again.
    /// </summary>
    void OnEnable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// The popup shows the full value even when the clamp keeps less. Example: HP 95/100 with
    /// AddHP(10) ends at 100 but shows 10.0.
    /// </summary>
    public void AddHP(float value)
    {
        if (canRegen)
        {
            HP_cur += value;
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), value.ToString("F1"), Color.green);
        }
    }

    /// <summary>
    /// Time after which the player's survival chance in SetDamage may fire again; each use sets it
    /// 30 s ahead.
    /// </summary>
    float nextAliveMiracle;
    /// <summary>
    /// critical is a percent chance checked with Random.Range(0,100): the default 1 gives 1%, 0
    /// never crits and 100 or more always crits. notPlayerDamage suppresses the unaware-target
    /// bonus and the shake from player-sourced hits. A negative final dmg heals and returns before
    /// any hit reaction. Steps run in this order: flank, weapon effects, wizard shield, block,
    /// retarget, armor, rage, defence and debuff mods, crit, unaware bonus, fire arrow, shake,
    /// FullDefence, survival, apply.
    /// </summary>
    public void SetDamage(float dmg, float critical = 1, bool notPlayerDamage = false, Object source = null, bool strAttack = false, bool ignoreShield = false, ArrowController arrowSource = null, List<ItemEffectWeapon> effects = null)
    {
        if (Immortal)
            return;

        // A creature already at 0 HP ignores further hits, which also keeps OnDie from running
        // twice through this path.
        if (HP_cur <= 0)
            return;

        // With no MonoBehaviour source, the angle stays 0: there is no flank bonus, and a blocking
        // warrior's front-hit halving below always applies.
        float angle = 0;

        if (source != null && source is MonoBehaviour)
        {
            Vector3 targetDir = ((MonoBehaviour)source).transform.position - transform.position;
            // Angle between the direction to the attacker and this creature's right vector. Above
            // 140° counts as behind (x1.5), above 80° as the side (x1.25). Example: 10 damage from
            // 150° becomes 15.
            angle = Vector2.Angle(targetDir, transform.right);
            if (angle > 140f)
                dmg *= 1.5f;
            else if (angle > 80f)
                dmg *= 1.25f;
        }
        #region ItemEffects
        // Fire and poison take their share of dmg after the flank bonus but before shields and
        // armor. The class multipliers change dmg itself and multiply together when several match.
        if (effects != null && effects.Count > 0)
        {
            foreach (var eff in effects)
            {
                switch (eff.effect)
                {
                    case WeaponEffects.damageFire:
                        // 10% of the hit, dealt as 4 ticks half a second apart. Example: a 20
                        // damage hit adds 2 per tick, 8 in total.
                        WeaponEffect_FireDamage(dmg * 0.1f, 4f);
                        break;
                    case WeaponEffects.damagePoison:
                        // 30% of the hit becomes the poison value with time 2, so AddPoison raises
                        // the gauge by value/2. Example: 10 damage gives value 3 and +1.5 to the
                        // gauge.
                        WeaponEffect_PoisonDamage(dmg * 0.3f, eff.Icon);
                        break;
                    case WeaponEffects.damageMagic:
                        break;
                    case WeaponEffects.damageСurse:
                        break;
                    case WeaponEffects.damageMod_Undead:
                        WeaponEffect_UndeadDamage(ref dmg);
                        break;
                    case WeaponEffects.damageMod_Demons:
                        WeaponEffect_DemonDamage(ref dmg);
                        break;
                    // Both vampiric effects pay out in OnDie, from the effects list passed along
                    // there.
                    case WeaponEffects.vamp_hp:
                        //Do on kill
                        break;
                    case WeaponEffects.vamp_mp:
                        //Do on kill
                        break;
                    case WeaponEffects.destroyContainers:
                        break;
                    case WeaponEffects.slowly:
                        break;
                    case WeaponEffects.trauma:
                        break;
                    case WeaponEffects.stan:
                        break;
                    case WeaponEffects.xp_mod:
                        break;
                    case WeaponEffects.bossKilling:
                        WeaponEffect_BossDamage(ref dmg);
                        break;
                    case WeaponEffects.murderer:
                        break;
                    case WeaponEffects.antimagic:
                        break;
                    case WeaponEffects.reaper:
                        // May set dmg to the current HP and skip both shield stages; the later
                        // armor, defence and crit multipliers still scale that value.
                        WeaponEffect_Reaper(ref dmg, ref ignoreShield);
                        break; 
                    case WeaponEffects.pain:
                        break;
                    case WeaponEffects.hunter:
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        // Wizard shield: stamina pays dmg*(1.2-0.02*spec) and dmg falls by 15%+10%*spec. Example
        // at spec 2: 10 damage costs 11.6 stamina and leaves 6.5. When stamina hits 0 the shield
        // turns off, but this hit is still reduced.
        if (!ignoreShield)
            if ((this is Character) && ((Character)this).charClass == CharacterClasses.WIZARD && ctrl.wizShield.activeInHierarchy)
            {
                ST_cur -= dmg * (1.2f - (0.02f * wizSpec3));
                dmg -= dmg * (0.15f + (0.1f * wizSpec3));
                if (ST_cur <= 0f)
                {
                    ctrl.wizShield.SetActive(false);
                }
            }

        // Blocking counts for non-Mobs, non-boss Mobs and any creature whose controller is
        // BossAI_Paladin; every other boss never reduces damage by blocking.
        if (!ignoreShield)
            if ((this is Mob == false) || ctrl is BossAI_Paladin || ((Mob)this).mobPriority != Mob.MobPriority.boss)
            {
                // Block state comes from the Animator bool "Block" and not from a field on the
                // controller.
                if (ctrl.anim.GetBool("Block"))
                {
                    if (ShieldHit)
                    {
                        SFX.PlaySFX(ShieldHit, SFX.transform.position);
                    }
                    // Blocking always costs stamina. The cost is 1.5x when warriorSkill_Special is
                    // spec1_block. At 0 stamina the block breaks, but this hit is still reduced.
                    ST_cur -= dmg * (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec1_block ? 1.5f : 1);
                    if (ST_cur <= 0f)
                    {
                        ctrl.Block(false);
                    }

                    // Warriors first scale by Character.BlockDefence and then by their spec's
                    // factor; every other blocker just multiplies by blockMod.
                    if (this is Character && ((Character)this).charClass == CharacterClasses.WARRIOR)
                    {
                        dmg *= ((Character)this).BlockDefence;

                        // spec1: with a DamageMirror buff, 25%+2%*spec of the already-reduced hit
                        // goes back to the attacker, then this creature keeps only 15%-1%*spec.
                        // Example at spec 3: reflects 31% and keeps 12%.
                        if (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec1_block)
                        {
                            if (BuffsContainsType(BuffTypes.DamageMirror))
                            {
                                if (arrowSource)
                                {
                                    var arrw = Instantiate(arrowSource.gameObject, transform.position, transform.rotation).GetComponent<ArrowController>();
                                    // The reflected arrow is a copy of the incoming one, sent back
                                    // along the reversed direction and owned by this creature's
                                    // faction.
                                    arrw.Init(-arrowSource.dir, faction, dmg * (0.25f + (0.02f * warSpec1)), source: ctrl);
                                }
                                else
                                    if (source is Controller)
                                {
                                    ((Controller)source)._creature.SetDamage(dmg * (0.25f + (0.02f * warSpec1)), 0f, source: ctrl);
                                }
                            }

                            dmg *= Mathf.Clamp((0.15f - (0.01f * warSpec1)), 0f, 1f);
                        }
                        else
                        if (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec2_getPain)
                        {
                            // spec2: while damageMod is below 0.25+0.02*spec, each block re-adds a
                            // buff built from ctrl.shield_DamageMod with value equal to the
                            // current DamageModMulti value plus 3. AddEffect first removes the old
                            // entry, so the stack grows by 3 per block.
                            if (damageMod < (0.25f + (0.02f * warSpec2)))
                            {
                                Buff damModAdd = new Buff(ctrl.shield_DamageMod);
                                damModAdd.value = (BuffsContainsType(BuffTypes.DamageModMulti) ? BuffsGet(BuffTypes.DamageModMulti).value : 0) + 3f;
                                AddEffect(damModAdd);
                            }

                            // With a PushOnEnemyAttack buff, a Controller attacker gets pushed
                            // with force 50.
                            if (source is Controller)
                                if (BuffsContainsType(BuffTypes.PushOnEnemyAttack))
                                {
                                    ((Controller)source).PushMe(50f);
                                }

                            // spec2 keeps 25%-1%*spec of the hit, after the buff step above.
                            dmg *= Mathf.Clamp((0.25f - (0.01f * warSpec2)), 0f, 1f);
                        }
                        else
                        {
                            // Any other spec, including none: with UndeadStunOnAttack, an undead
                            // Mob attacker is stunned with chance 25%+1%*spec and its hit drops to
                            // 10%, before the general 35%-1%*spec factor also applies.
                            if (BuffsContainsType(BuffTypes.UndeadStunOnAttack))
                            {
                                if (source is AIController)
                                    if (((Mob)((Controller)source)._creature).mobClass == Mob.MobClassess.undead)
                                    {
                                        if (Random.value < (0.25f + (0.01f * warSpec3)))
                                        {
                                            ((Controller)source)._creature.AddEffect(stuning);
                                        }
                                        dmg *= 0.1f;
                                    }
                            }

                            dmg *= Mathf.Clamp((0.35f - (0.01f * warSpec3)), 0f, 1f);
                        }

                        // A front hit (under 60°) is halved again for a warrior. Example at spec1
                        // level 0: 10 damage times BlockDefence 1 becomes 1.5, then 0.75.
                        if (angle < 60)
                            dmg *= 0.5f;
                    }
                    else
                        dmg *= blockMod;

                    // A strong attack can break the block and stun. Non-Characters roll 35% every
                    // time; Characters roll 8%, and only while below 2 stamina. An AI that is
                    // broken this way cannot raise its shield for 4 s.
                    if (strAttack)
                    {

                        if (!(this is Character) || ST_cur < 2f)
                            if (Random.value < (this is Character ? 0.08f : 0.35f))
                        {
                            ctrl.Block(false);
                            if (this.ctrl is AIController)
                                ((AIController)ctrl).shieldCD = Time.time + 4f;
                            AddEffect(stuning);
                        }
                    }
                }
            }

        // An AI hit by a hostile Controller switches its target to that attacker with 50% chance,
        // at most once every 4 s through nextTargetChange.
        if (ctrl is AIController && Random.value < 0.5f && source != null && source is Controller && ((Controller)source).GetComponent<Creature>().faction != faction && Time.time > nextTargetChange)
        {
            ((AIController)ctrl)._target = ((Controller)source).transform;
            nextTargetChange = Time.time + 4f;
        }

        if (this is Character)
        {
            // Armor tiers: below 200 cuts ArmorDefence/300, below 300 cuts /400, below 450 cuts
            // /500, and 450 or more leaves 10%. Example: 150 keeps 50%, 250 keeps 37.5%, 400 keeps
            // 20%; at 200 the cut drops from 199's 66% to 50%.
            if (((Character)this).ArmorDefence > 0)
            {
                if (((Character)this).ArmorDefence < 200)
                    dmg *= (1f - (((Character)this).ArmorDefence / 300f));
                else
                    if (((Character)this).ArmorDefence < 300)
                    dmg *= (1f - ((Character)this).ArmorDefence / 400f);
                else
                    if (((Character)this).ArmorDefence < 450)
                    dmg *= (1f - (((Character)this).ArmorDefence / 500f));
                else
                    dmg *= 0.1f;
            }

            // Armor item effects can shrink dmg further or hit back at the attacker; the attacker
            // is passed by ref.
            ArmorEffect_CheckEffects(ref source, ref dmg);
        }
        // While Rage is on, each of the first 15 hits taken adds 0.01 to damageMod, so taking hits
        // raises this creature's own Damage.
        if (rageDamageMod && rageKilledCount < 15)
        {
            rageKilledCount++;
            damageMod += 0.01f;
        }

        // defenceMod reduces and debuffGetDamageMod increases, one after the other. Example: 10
        // with defenceMod 0.2 and debuffGetDamageMod 0.1 gives 8, then 8.8.
        dmg *= (1f - defenceMod);
        dmg *= (1f + debuffGetDamageMod);

        bool crit = false;

        if (Random.Range(0, 100) < critical)
        {
            crit = true;
            dmg *= 1.5f;
        }

        // An AI that has no target and takes a hit that is not marked notPlayerDamage and not
        // already a crit takes 1.5x, turns toward a Controller source, and shows the number at
        // crit size.
        if (!notPlayerDamage && !crit && GetComponent<AIController>() != null && !GetComponent<AIController>().HasTarget())
        {
            dmg *= 1.5f;
            if (source != null && source is Controller)
            {
                GetComponent<AIController>()._target = ((Controller)source).transform;
            }
            crit = true;
        }

        if (ctrl is AIController)
        {
            // An AI with fireEffect answers an arrow hit by firing ctrl.arrowGo back along the
            // reversed direction at half its own Damage.
            if (((AIController)ctrl).fireEffect && arrowSource != null && ctrl.arrowGo != null)
            {
                var arrw = Instantiate(ctrl.arrowGo, transform.position, transform.rotation).GetComponent<ArrowController>();
                arrw.Init(-arrowSource.dir, faction, Damage / 2f);
            }
        }

        // Shakes the camera when the player is hit or the player lands a hit, harder on a crit,
        // and breaks the player's stealth.
        if (ctrl is PlayerController || (source != null && source is PlayerController && !notPlayerDamage))
        {
            GameManager.Instance.CC.Shake(0.1f, crit ? 0.4f : 0.15f);
            if (GameManager.Instance.playerChar != null)
                if (GameManager.Instance.playerChar.ctrl.stealth)
                    GameManager.Instance.playerChar.ctrl.ChangeAlpha();
        }

        // FullDefence leaves only 2% of whatever is left after every earlier step.
        if (maxDefence)
            dmg *= 0.02f;

        // Only for the player; the cast to Character assumes that a PlayerController sits on a
        // Character. Both survival chances share the 30 s cooldown.
        if (this.ctrl is PlayerController)
        {
            // A lethal hit has a 10% chance (20% for warriors) to leave 0.5 to 1.5 HP. Example: HP
            // 20 and dmg 25 becomes about 19. When HP_cur is below 1.5 the result can turn
            // negative and take the heal branch below.
            if (dmg > HP_cur && Time.time > nextAliveMiracle && Random.value < (0.1f + ((((Character)this).charClass == CharacterClasses.WARRIOR) ? 0.1f : 0f)))
            {
                dmg = HP_cur - Random.Range(0.5f, 1.5f);
                nextAliveMiracle = Time.time + 30f;
            }
            else
            if (HP_cur - dmg <= 6 && Time.time > nextAliveMiracle && Random.value < 0.1f)
            {
                // Otherwise, a hit that would leave 6 HP or less has a 10% chance to be cut to 30%
                // to 60% of its size.
                dmg *= Random.Range(0.3f, 0.6f);
                nextAliveMiracle = Time.time + 30f;
            }
        }

        HP_cur -= dmg;

        // Decimals follow GameManager.floatValues (F1 or F0); a crit doubles the popup size.
        if (dmg >= 0)
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "-" + dmg.ToString(GameManager.Instance.floatValues ? "F1" : "F0"), Color.red, crit ? 2 : 1);
        else
        {
            // A negative dmg, such as a mutant's poison tick, heals and returns before the flinch,
            // blood, sound and death check.
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + Mathf.Abs(dmg).ToString(GameManager.Instance.floatValues ? "F1" : "F0"), Color.green, crit ? 2 : 1);
            return;
        }

        GetDamage();

        // Non-Characters die below 1 HP and Characters at 0. Example: a Mob left at 0.6 HP dies; a
        // Character at 0.6 HP lives.
        if ((this is Character == false && HP_cur < 1f) || (this is Character && HP_cur <= 0f))
        {
            OnDie(source, strAttack, effects);
        }
        else
        {
            ctrl.OnDamage();
        }
    }

    /// <summary>
    /// Runs once, guarded by alive. Death() is called before alive is cleared. A source is given
    /// only by SetDamage; UpdateTick calls this with no source, so no kill rewards are paid.
    /// </summary>
    void OnDie(Object source = null, bool str = false, List<ItemEffectWeapon> effects = null)
    {
        if (!alive)
            return;

        if (source != null && source is Controller)
        {
            ((Controller)source).CheckBerserkerSpecials(HP_max);

            // A strong-attack kill by a str1_Attack warrior heals the killer by 5% of the victim's
            // HP_max. Example: a victim with 200 max HP gives 10.
            if (str && ((Controller)source).warriorSkill_Strength == WarriorSkillsStrength.str1_Attack)
            {
                ((Controller)source)._creature.AddHP(HP_max * 0.05f);
            }

            if(effects!=null && WeaponEffects_Contains(effects, WeaponEffects.vamp_hp))
            {
                ((Controller)source)._creature.AddHP(HP_max * 0.05f);
            }
            // vamp_mp gives 5% of the victim's HP_max to the killer's stamina; the blue popup is
            // shown only for the player.
            if (effects != null && WeaponEffects_Contains(effects, WeaponEffects.vamp_mp))
            {
                if(source is PlayerController)
                    ((Controller)source)._creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + (HP_max * 0.05f).ToString("F1"), Color.blue);
                ((Controller)source)._creature.ST_cur += HP_max * 0.05f;
            }
        }

        // Death always plays the burst, unlike the 30% chance in CreateBlood, and it is destroyed
        // after 1 s.
        if (bloodParticle && SettingsManager.Instance.main_blood.isOn)
            Destroy(Instantiate(bloodParticle, transform.position - transform.forward, Quaternion.identity), 1f);
        else
        if (bloodSlimeParticle)
            Destroy(Instantiate(bloodSlimeParticle, transform.position - transform.forward, Quaternion.identity), 1f);

        if (SFX && DeathSound)
            SFX.PlaySFX(DeathSound, transform.position);

        // Hook for subclasses, called while alive is still true.
        Death();
        alive = false;

    }

    /// <summary>
    /// Hit reactions after damage that did not heal. Bosses cast ctrl to AIController, so a boss
    /// has to have one.
    /// </summary>
    void GetDamage()
    {
        if (this is Mob && ((Mob)this).mobPriority == Mob.MobPriority.boss)
        {
            // A boss with the continuous fire behavior that has it ready uses it with 30% chance
            // per hit taken.
            if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.CONTINUS_FIRE_COROUTINE) && ((AIController)ctrl).continusAttack && Random.value < 0.3f)
            {
                ((AIController)ctrl).UseContinusAttack();
            }

            // Bosses flinch with only 3.5% chance, and never while ctrl.staing is 0.
            if (Random.value < 0.035f && ctrl.staing != 0)
            {
                ctrl.anim.SetTrigger("GetDamage");
            }
        }
        else
        {
            // Others flinch with 35% chance. A Character flinches only when ctrl.necroFire exists
            // and is inactive.
            if (Random.value < 0.35f)
                if (!(this is Character) || (ctrl.necroFire && !ctrl.necroFire.activeInHierarchy))
                    ctrl.anim.SetTrigger("GetDamage");
        }

        CreateBlood();

        // Flashes the player's damage screen; PIM falls back to GameManager's when Init did not
        // set it.
        if (this is Character)
        {
            if (PIM == null)
                PIM = GameManager.Instance.GetComponent<PlayerInputManager>();
            PIM.GetDamageScreen();
        }

        // A single clip plays as it is; with several, one is picked at random.
        if (SFX)
        {
            if (GetDamageSound.Length == 1)
            {
                SFX.PlaySFX(GetDamageSound[0], transform.position);
            }
            else
            if (GetDamageSound.Length > 1)
            {
                SFX.PlaySFX(GetDamageSound[Random.Range(0, GetDamageSound.Length)], transform.position);
            }
        }
    }

    /// <summary>
    /// Within 4 units, each AIController that has no target and for which ObstacleToTarget toward
    /// this position returns true gets OverlapTargets(false).
    /// </summary>
    void AttackNoise()
    {
        Collider2D[] overlaps = Physics2D.OverlapCircleAll(transform.position, 4f);
        for (int i = 0; i < overlaps.Length; i++)
        {
            if (overlaps[i].GetComponent<AIController>() != null && !overlaps[i].GetComponent<AIController>().HasTarget())
            {
                if (overlaps[i].GetComponent<AIController>().ObstacleToTarget(transform.position))
                    overlaps[i].GetComponent<AIController>().OverlapTargets(false);
            }
        }
    }

    /// <summary>
    /// The particle burst has a 30% chance per call. Ground decals follow separately and do not
    /// depend on that roll.
    /// </summary>
    public void CreateBlood()
    {
        if (Random.value < 0.3)
            if (bloodParticle && SettingsManager.Instance.main_blood.isOn)
            {
                Destroy(Instantiate(bloodParticle, transform.position - transform.forward, Quaternion.identity), 1f);
            }
            else
            if (bloodSlimeParticle)
            {
                Destroy(Instantiate(bloodSlimeParticle, transform.position - transform.forward, Quaternion.identity), 1f);
            }

        // No decals for undead Mobs. Mutant Mobs always get decals, even with the blood setting
        // off.
        if (bloodGo != null && (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.undead) && (SettingsManager.Instance.main_blood.isOn || (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.mutant)))
        {

            // Random.Range(int,int) leaves out the upper bound, so 1 to 3 decals; on a kill 2 to
            // 6, spread 1.5 times wider.
            int count = Random.Range(1, 4);
            float spread = 1f;
            if (HP_cur <= 0)
            {
                count *= 2;
                spread = 1.5f;
            }
            for (int i = 0; i < count; i++)
            {
                // Each decal lands up to ±0.5*spread from the creature on each axis, turned to a
                // random angle.
                var GB = Instantiate(bloodGo, (Vector2)transform.position + new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)) * spread, Quaternion.Euler(0, 0, Random.Range(0, 360)));
                float GB_randomG = Random.Range(0f, 0.5f);
                float GB_randomA = Random.Range(0f, 0.2f);
                Color GB_col = GB.GetComponent<SpriteRenderer>().color;
                // Mutant decals are tinted green and get an enabled CircleCollider2D. Others
                // darken the prefab color by up to 0.2 and get alpha 0.6 to 1.
                if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.mutant)
                {
                    GB.GetComponent<SpriteRenderer>().color = new Color(GB_randomA, 1 - GB_randomG, GB_randomA, Random.Range(0.75f, 1f));
                    GB.GetComponent<CircleCollider2D>().enabled = true;
                }
                else
                {
                    GB.GetComponent<SpriteRenderer>().color = new Color(GB_col.r - GB_randomA, GB_col.g - GB_randomA, GB_col.b - GB_randomA, Random.Range(0.6f, 1f));
                }

                // The more decals GameManager tracks, the shorter new ones live: under 35 they
                // last 35–80 s, under 50 they last 15–25 s, otherwise 6–18 s.
                if (GameManager.Instance.bloodsGo.Count < 35)
                    Destroy(GB, Random.Range(35f, 80f));
                else
                    if (GameManager.Instance.bloodsGo.Count < 50)
                    Destroy(GB, Random.Range(15f, 25f));
                else
                    Destroy(GB, Random.Range(6f, 18f));

                // The list is updated before the new decal is added, then the decal is appended.
                GameManager.Instance.UpdateBloodList();
                GameManager.Instance.bloodsGo.Add(GB);
            }
        }
    }

    /// <summary>
    /// Empty here; subclasses add their own death handling.
    /// </summary>
    public virtual void Death()
    {

    }

    /// <summary>
    /// Set by the DieExplosion buff and read in OnDeath_Root.
    /// </summary>
    protected bool explOnDie;
    /// <summary>
    /// Death follow-ups: an explosion, then either raising a copy or sharing healing. Resurrection
    /// and NecroLife rule each other out; resurrection wins.
    /// </summary>
    public void OnDeath_Root()
    {
        if (explOnDie)
        {
            if (BuffsContainsType(BuffTypes.DieExplosion) && BuffsGet(BuffTypes.DieExplosion).OnUseGo)
            {
                Destroy(Instantiate(BuffsGet(BuffTypes.DieExplosion).OnUseGo, transform.position, transform.rotation), 1.5f);
            }

            // Within 1.5 units and past the ObstacleToTarget check: other factions take twice
            // Damage, the same faction takes 1, and Containers take 1.
            Collider2D[] overlaps = Physics2D.OverlapCircleAll(transform.position, 1.5f);
            for (int i = 0; i < overlaps.Length; i++)
            {
                if (overlaps[i].GetComponent<Creature>() && !ctrl.ObstacleToTarget(overlaps[i].transform.position))
                {
                    if (overlaps[i].GetComponent<Creature>().faction != faction)
                    {
                        overlaps[i].GetComponent<Creature>().SetDamage(Damage * 2);
                    }
                    else
                        if (overlaps[i].GetComponent<Creature>().faction == faction)
                    {
                        overlaps[i].GetComponent<Creature>().SetDamage(1f);
                    }
                }
                else
                    if (overlaps[i].GetComponent<Container>() && !ctrl.ObstacleToTarget(overlaps[i].transform.position))
                {
                    overlaps[i].GetComponent<Container>().SetDamage(1);
                }
            }
        }

        if (necroRessurection)
        {
            // Loads the prefab named by the child SavingObject's path and spawns a copy that is
            // human faction, gives no gold or XP, has the same lvl, drains HP over time from the
            // stored value, is tinted black, and becomes the player's pet. Init runs before the
            // drain is set.
            var risen = Instantiate((GameObject)Resources.Load(GetComponentInChildren<SavingObject>().path), transform.position, transform.rotation).GetComponent<Mob>();
            if (risen)
            {
                risen.faction = c.Factions.Human;
                risen.mobPrice = 0;
                risen.XP_price = 0;
                risen.lvl = lvl;
                risen.Init();
                risen.hpDamagePerSecond = hpDamagePerSecond_temp;
                risen.uncheckInGM = true;
                risen.GetComponentInChildren<SpriteRenderer>().color = Color.black;
                ((PlayerController)GameManager.Instance.playerChar.ctrl).AddPet(risen.gameObject, true);
            }
        }
        else
        if (necroLife)
        {
            // Splits (HP_max + necrBloodHpRes) by the number of colliders found, counting ones
            // that are not healed. Example: 60+20 with 4 colliders gives 20 to each other-faction
            // creature in view.
            Collider2D[] overlaps = Physics2D.OverlapCircleAll(transform.position, 4f);
            if (overlaps.Length > 0)
                for (int i = 0; i < overlaps.Length; i++)
                {
                    if (overlaps[i].gameObject.GetComponent<Creature>() && overlaps[i].gameObject.GetComponent<Creature>().faction != faction && !ctrl.ObstacleToTarget(overlaps[i].transform.position))
                    {
                        overlaps[i].GetComponent<Creature>().AddHP((HP_max + necrBloodHpRes) / overlaps.Length);
                    }
                }
        }
    }

    #region buffs&debuffs

    /// <summary>
    /// Running sums written by UseEffect and reversed by RemoveEffect. damageMod, defenceMod and
    /// debuffGetDamageMod are fractions; hpMod and mpMod are added to the maximums; debuffDamage is
    /// damage per second.
    /// </summary>
    protected float hpReg_mod, stReg_mod, hpMod, mpMod, damageMod, xpMod, debuffDamage, debuffGetDamageMod, defenceMod, necrBloodHpRes;
    public float getGoldModEffect = 0;
    public bool GetGoldNow = false;

    protected float armorMod;
    /// <summary>
    /// Switches set while their buff is active; SetDamage, CheckBerserkerSpecials and OnDeath_Root
    /// read them.
    /// </summary>
    protected bool maxDefence, rageDamageMod, combatMadness, battleHPonKill, necroLife, necroRessurection;

    public bool shield_AddDamage, shield_heal;

    /// <summary>
    /// Time of the next damage-over-time tick, one second apart.
    /// </summary>
    float nextPoison;

    /// <summary>
    /// Uses Time.deltaTime, so the caller runs it once per frame. It does nothing until Init has
    /// run and a GameManager exists.
    /// </summary>
    public void UpdateTick()
    {
        if (!GameManager.Instance || !initialed)
            return;

        if (!SFX)
            SFX = GameManager.Instance.SFX;

        if (!Popup)
            Popup = GameManager.Instance.GetComponent<PopupTextManager>();

        // Passive regen runs only when no percent drain is active and canRegen is set;
        // HunterSign's hpReg_mod of -HP_reg cancels it.
        if (HP_cur < HP_max)
            if (hpDamagePerSecond == 0 && canRegen)
            {
                HP_cur += Time.deltaTime * (HP_reg + hpReg_mod);
            }

        // A hollowBlock warrior regains 0.5+0.1*spec HP per second while blocking.
        if (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec3_hollowBlock && this is Character)
        {
            if (ctrl.anim.GetBool("Block"))
            {
                HP_cur += (0.5f + (0.1f * warSpec3)) * Time.deltaTime;
            }
        }

        if (hpDamagePerSecond > 0)
            HP_cur -= HP_max * hpDamagePerSecond * 0.65f * Time.deltaTime;

        // Calls OnDie with no source when the drain or anything else left HP at 0; alive keeps
        // repeat calls harmless.
        if (HP_cur <= 0)
        {
            OnDie();
        }

        // Poison and bleeding are paid once per second through SetDamage, skipping shields. A
        // mutant Mob gets the negative value and heals instead. The poison gauge drains at 1 per
        // second only while no such damage is active.
        if (debuffDamage > 0)
        {
            if (Time.time > nextPoison)
            {
                SetDamage((this is Character || (this is Mob && ((Mob)this).mobClass != Mob.MobClassess.mutant)) ? debuffDamage : -debuffDamage, 1, !(ctrl is PlayerController), ignoreShield: true);
                nextPoison = Time.time + 1;
            }
        }
        else
        {
            PoisonCur -= Time.deltaTime;
        }
        if (PertificationCur > 0)
        {
            PertificationCur -= Time.deltaTime;
        }

        // Blocking regenerates at 30%, the wizard shield drains at 30%, stealth or running drains
        // at 50%, and otherwise stamina regenerates at 1+stReg_mod. Example: ST_reg 3 while
        // running gives -1.5 per second.
        if (this is Character)
            stMod = ctrl.anim.GetBool("Block") ? 0.3f : ctrl.wizShield.activeInHierarchy ? -0.3f : (ctrl.stealth || ctrl.run) ? -0.5f : 1f + stReg_mod;

        ST_cur += Time.deltaTime * ST_reg * stMod;
        ST_cur = Mathf.Clamp(ST_cur, 0f, ST_max);
        // An out-of-stamina Character drops the wizard shield and stealth, and ctrl is cast to
        // PlayerController to set its RP flags.
        if (ST_cur <= 0 && this is Character)
        {
            if (ctrl.wizShield)
                ctrl.wizShield.SetActive(false);
            if (ctrl.stealth)
                ctrl.ChangeAlpha();
            ((PlayerController)ctrl).RP.panelPress = false;
            ((PlayerController)ctrl).RP.disableOnNoMana = true;
        }

        UpdateBuffs();
    }

    /// <summary>
    /// Counts down timed effects. time 0 means permanent. After one expires it recurses to rescan
    /// the changed list from that place on (those before it are counted down already), then
    /// returns, so each outer call removes expired entries in a cascade.
    /// </summary>
    void UpdateBuffs(int from = 0)
    {
        if (buffsList.Count > 0)
        {
            for (int i = from; i < buffsList.Count; i++)
            {
                if (buffsList[i].time != 0)
                {
                    if (buffsList[i].timeReal > 0)
                    {
                        buffsList[i].timeReal -= Time.deltaTime;
                    }
                    else
                    {
                        // RemoveEffect shifts later entries down, so the recursive call starts at
                        // i, where the next entry now sits.
                        RemoveEffect(buffsList[i]);
                        UpdateBuffs(i);
                        if (PIM == null)
                        {
                            PIM = GameManager.Instance.PIM;
                        }
                        // Runs after the nested calls return; PIM falls back to GameManager's for
                        // creatures that did not set it in Init.
                        PIM.UpdateBuffsList();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// While combatMadness is on, each call adds 0.01 to the damage taken, up to 15 times (0.15
    /// extra). battleHPonKill hands hp_Max to the controller's BersSpecAddHP.
    /// </summary>
    public void CheckBerserkerSpecials(float hp_Max)
    {
        if (combatMadness && combatMadKilledCount < 15)
        {
            combatMadKilledCount++;
            debuffGetDamageMod += 0.01f;
        }
        if (battleHPonKill)
        {
            ctrl.BersSpecAddHP(hp_Max);
        }
    }

    /// <summary>
    /// Counters for the Rage and BattleMad stacks; RemoveEffect resets them when those buffs end.
    /// </summary>
    int rageKilledCount, combatMadKilledCount;

    /// <summary>
    /// HP_add, MP_add, HealMe, Antidot and ThrowKnife act at once and are never stored. Any other
    /// effect is copied into a new ScriptableObject, so the template asset is not changed, and the
    /// copy replaces earlier entries of the same type.
    /// </summary>
    public void AddEffect(IEffect effect, bool pop = true)
    {
        if (effect == null)
            return;

        if (buffsList == null || buffsList.Count == 0)
        {
            buffsList = new List<IEffect>();
        }

        bool buff = effect is Buff;

        if (buff && ((Buff)effect).buffType == BuffTypes.HP_add)
        {
            HP_cur += effect.value;
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + effect.value.ToString("F1"), Color.green);
        }
        else
        if (buff && ((Buff)effect).buffType == BuffTypes.MP_add)
        {
            ST_cur += effect.value;
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + effect.value.ToString("F1"), Color.blue);
        }
        else
        if (buff && ((Buff)effect).buffType == BuffTypes.HealMe)
        {
            // For a Character the heal amount is HP_max minus HP_cur with the fraction cut off.
            // Example: 40.7/100 heals 60 and clamps at 100. The Character's pets are healed too,
            // stamina is filled and Poison is cleared.
            if (this is Character)
            {
                ((Character)this).AddHP(HP_max - (int)HP_cur);
                ctrl.HealPets();
            }
            else
                HP_cur = HP_max;

            ST_cur = ST_max;
            RemoveEffect(DebuffTypes.Poison);
        }
        else
        if (buff && ((Buff)effect).buffType == BuffTypes.Antidot)
        {
            // The antidote clears five debuff types, each reset to neutral by type.
            RemoveEffect(DebuffTypes.HunterSign);
            RemoveEffect(DebuffTypes.Slowly);
            RemoveEffect(DebuffTypes.Poison);
            RemoveEffect(DebuffTypes.Stun);
            RemoveEffect(DebuffTypes.Bleeding);
        }
        else
        if (buff && ((Buff)effect).buffType == BuffTypes.ThrowKnife)
        {
            // Throwing costs 1 stamina, fires the GetDamage animation, and spawns the projectile
            // 0.3 units ahead, with effect.value as its damage.
            ST_cur -= 1;
            ctrl.anim.SetTrigger("GetDamage");
            Instantiate(effect.OnUseGo, transform.position + transform.right * 0.3f, Quaternion.identity).GetComponent<ArrowController>().Init(transform.right, faction, effect.value, 1f, 1, 1f, 1f, 0f, 1, GameManager.Instance.SFX, false, ctrl);
        }
        else
        {
            // Removes earlier same-type entries and takes back their modifiers before the copy is
            // made; passive buffs are kept.
            NormalizeEffects(effect);

            IEffect copy;

            if (effect is Buff)
            {
                copy = ScriptableObject.CreateInstance<Buff>();
                ((Buff)copy).buffType = ((Buff)effect).buffType;
                copy.OnUseGo = ((Buff)effect).OnUseGo;
            }
            else
            {
                // A Character with stoneForce armor resists a stun with 30% chance; the debuff is
                // then dropped entirely.
                if (((Debuff)effect).debuffType == DebuffTypes.Stun && Random.value < 0.3f && ArmorEffect_Contains(ArmorEffect.stoneForce))
                    return;

                copy = ScriptableObject.CreateInstance<Debuff>();

                ((Debuff)copy).debuffType = ((Debuff)effect).debuffType;
            }
            copy.icon = effect.icon;
            copy.time = effect.time;
            copy.timeReal = effect.timeReal;
            copy.value = effect.value;
            // After NormalizeEffects, a same-type entry can remain only if it is a passive buff;
            // it is removed here through RemoveEffect, which uses the new copy's value and type.
            if (buffsList.Count > 0)
                if (BuffsContains(copy))
                {
                    RemoveEffect(copy);
                    if (this is Character)
                    {
                        PIM.UpdateBuffsList();
                    }
                }
            // UseEffect applies the modifiers, resets timeReal to time and appends the copy.
            UseEffect(copy, pop);
        }
    }

    /// <summary>
    /// Returns the effect of the first passive usable item in the Character's inventory whose buff
    /// type matches. Returns null for non-Characters or when nothing matches.
    /// </summary>
    public Buff InventoryGetBuffs(BuffTypes type)
    {
        if (this is Character)
            if (((Character)this).inventory != null && ((Character)this).inventory.Count > 0)
            {
                foreach (var item in ((Character)this).inventory)
                {
                    if (item is SO_ItemUsable && ((SO_ItemUsable)item).passive)
                    {
                        if (((SO_ItemUsable)item).effect.buffType == type)
                        {
                            return ((SO_ItemUsable)item).effect;
                        }
                    }
                }
            }
        return null;
    }

    /// <summary>
    /// Matches on kind and type, not on the same object, so a fresh copy finds an existing entry of
    /// its type.
    /// </summary>
    public bool BuffsContains(IEffect effect)
    {
        if (buffsList.Count > 0)
        {
            foreach (var item in buffsList)
            {
                if (effect is Buff && item is Buff)
                    if (((Buff)effect).buffType == ((Buff)item).buffType)
                    {
                        return true;
                    }
                if (effect is Debuff && item is Debuff)
                    if (((Debuff)effect).debuffType == ((Debuff)item).debuffType)
                    {
                        return true;
                    }
            }
        }
        return false;
    }

    public bool BuffsContainsType(BuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var item in buffsList)
            {
                if (item is Buff)
                    if (type == ((Buff)item).buffType)
                    {
                        return true;
                    }
            }
        }
        return false;
    }

    public bool BuffsContainsType(DebuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var item in buffsList)
            {
                if (item is Debuff)
                    if (type == ((Debuff)item).debuffType)
                    {
                        return true;
                    }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first stored entry of the same kind and type, or null.
    /// </summary>
    public IEffect BuffsGet(IEffect effect)
    {
        if (buffsList.Count > 0)
        {
            foreach (var item in buffsList)
            {
                if (effect is Buff && item is Buff)
                    if (((Buff)effect).buffType == ((Buff)item).buffType)
                    {
                        return item;
                    }
                if (effect is Debuff && item is Debuff)
                    if (((Debuff)effect).debuffType == ((Debuff)item).debuffType)
                    {
                        return item;
                    }
            }
        }
        return null;
    }

    public IEffect BuffsGet(BuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var item in buffsList)
            {
                if (item is Buff)
                    if (type == ((Buff)item).buffType)
                    {
                        return item;
                    }
            }
        }
        return null;
    }

    public IEffect BuffsGet(DebuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var item in buffsList)
            {
                if (item is Debuff)
                    if (type == ((Debuff)item).debuffType)
                    {
                        return item;
                    }
            }
        }
        return null;
    }

    void NormalizeEffects(IEffect effect)
    {
        // Walks backward so that removals do not skip entries; passive buffs of the same type are
        // left alone.
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if ((effect is Buff && buffsList[i] is Buff && ((Buff)buffsList[i]).buffType == ((Buff)effect).buffType && !((Buff)buffsList[i]).Passive) || (effect is Debuff && buffsList[i] is Debuff && ((Debuff)buffsList[i]).debuffType == ((Debuff)effect).debuffType))
            {
                RemoveEffect(buffsList[i]);
            }
        }
    }

    /// <summary>
    /// Applies the effect object itself for effect.time seconds and then reverses it; UseEffect
    /// also stores that same object in buffsList.
    /// </summary>
    public IEnumerator BuffCoroutine(IEffect effect)
    {
        UseEffect(effect);
        yield return new WaitForSeconds(effect.time);
        RemoveEffect(effect);
    }

    /// <summary>
    /// Applies one effect's modifiers and appends it without checking for duplicates; AddEffect
    /// handles replacement. Popups use the localization key "itemUsableTypes_" plus the type name.
    /// </summary>
    public void UseEffect(IEffect effect, bool pop = true)
    {
        if (!Popup && pop)
        {
            Popup = GameManager.Instance.GetComponent<PopupTextManager>();
        }

        if (effect is Buff)
        {

            if (Popup && pop)
            {
                Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((Buff)effect).buffType.ToString()), Color.cyan, 1.2f);
            }

            switch (((Buff)effect).buffType)
            {
                case BuffTypes.HP_reg:
                    hpReg_mod += effect.value;
                    break;
                case BuffTypes.ST_reg:
                    stReg_mod += effect.value;
                    break;
                // Raises both the maximum and the current HP by the value, then clamps HP to the
                // new maximum.
                case BuffTypes.HP_mod:
                    hpMod += effect.value;
                    HP_cur += effect.value;
                    if (HP_cur > HP_max)
                    {
                        HP_cur = HP_max;
                    }
                    break;
                case BuffTypes.ST_mod:
                    mpMod += effect.value;
                    ST_cur += effect.value;
                    break;
                // The value is in percent: 25 adds 0.25 to damageMod.
                case BuffTypes.damageMod:
                    damageMod += effect.value / 100f;
                    break;
                case BuffTypes.XP_mod:
                    xpMod += effect.value;
                    break;
                case BuffTypes.XP_And_Armor_Temp:
                    damageMod += effect.value / 100f;
                    armorMod += 30;
                    break;
                case BuffTypes.XP_Mod_Temp:
                    damageMod += effect.value / 100f;
                    break;
                case BuffTypes.Gold_mod:
                    getGoldModEffect += effect.value;
                    break;
                case BuffTypes.Gold_GetMe:
                    GetGoldNow = true;
                    break;
                case BuffTypes.FullDefence:
                    maxDefence = true;
                    break;
                // Unlike the damageMod buff, Rage adds its value as a fraction, plus 0.1, to both
                // defence and damage, and lowers the stamina maximum by 15. The visual lasts
                // effect.time.
                case BuffTypes.Rage:
                    rageDamageMod = true;
                    defenceMod += 0.1f + effect.value;
                    damageMod += 0.1f + effect.value;
                    if (effect.OnUseGo)
                    {
                        Destroy(Instantiate(effect.OnUseGo, transform), effect.time);
                    }
                    mpMod -= 15f;
                    break;
                // Takes 20% more damage and deals 0.2+value more, with 15 less maximum stamina.
                case BuffTypes.BattleMad:
                    combatMadness = true;
                    debuffGetDamageMod += 0.2f;
                    damageMod += 0.2f + effect.value;
                    mpMod -= 15f;
                    break;
                case BuffTypes.RaptureOfBattle:
                    battleHPonKill = true;
                    mpMod -= 20f;
                    break;
                case BuffTypes.DieExplosion:
                    explOnDie = true;
                    break;
                // An AI that already has POISON_ATTACK returns here, before the entry is appended,
                // so no second entry is stored.
                case BuffTypes.PoisonDamage:
                    if (ctrl is AIController)
                    {
                        if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                        {
                            ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);
                        }
                        else
                            return;
                    }
                    break;
                case BuffTypes.Lvl_mod:
                    // RemoveEffect has no case for Lvl_mod, so removing it leaves lvl raised.
                    lvl += 5;
                    break;
                case BuffTypes.AddInvSlots:
                    if (this is Character)
                        ((Character)this).inv_mod += (int)effect.value;
                    break;
                // Clears the right hand, hides its sprite, puts the torch object in its place and
                // turns off the SFLight.
                case BuffTypes.GetWeapon_Torch:
                    if (this is Character)
                    {
                        if (ctrl.stealth)
                            ctrl.AlphaOff();

                        if (((Character)this).RightHandSprite.transform.childCount > 0)
                        {
                            for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                            {
                                Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                            }
                        }
                        ((Character)this).RightHandSprite.color = Color.clear;
                        Debug.Log(" ` On Use Go: " + effect.OnUseGo);
                        Instantiate(effect.OnUseGo, ((Character)this).RightHandSprite.transform);
                        _light.enabled = false;
                        torch = true;
                    }
                    break;
                case BuffTypes.ArmorDefence_Mod:
                    Destroy(Instantiate(effect.OnUseGo, transform), effect.time);
                    armorMod += effect.value;
                    break;
                case BuffTypes.DamageModMulti:
                    damageMod += effect.value / 100f;
                    break;
                case BuffTypes.DamageMirror:
                case BuffTypes.UndeadStunOnAttack:
                case BuffTypes.PushOnEnemyAttack:
                    Destroy(Instantiate(effect.OnUseGo, transform), 1f);
                    break;
                // Adds to the base HP_reg and not to hpReg_mod, so the zero floor that
                // RemoveEffect applies to hpReg_mod does not cover it.
                case BuffTypes.LifeAura:
                    HP_reg += effect.value;
                    break;
                // Trades 10 maximum HP for 10 maximum stamina and +0.1 damage; HP is clamped to
                // the lower maximum.
                case BuffTypes.Blood:
                    damageMod += 0.1f;
                    mpMod += 10;
                    hpMod -= 10;
                    if (HP_cur > HP_max)
                    {
                        HP_cur = HP_max;
                    }
                    break;
            }
        }
        else
        {
            // Debuff popups sit half a unit higher in screen space, in a pink-red color.
            if (pop)
            {
                Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position) + Vector3.up / 2f, SmartLocalization.LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((Debuff)effect).debuffType.ToString()), new Color(1, 0.1f, 0.4f), 1.2f);
            }

            switch (((Debuff)effect).debuffType)
            {
                case DebuffTypes.Poison:
                    debuffDamage += effect.value;
                    break;
                case DebuffTypes.ItemBroken:
                    break;
                // The value becomes the speed multiplier itself, not a reduction.
                case DebuffTypes.Slowly:
                    ctrl.speed_modSlowly = effect.value;
                    break;
                // Stops movement, sets the controller's staing to 0 and starts the stun animation;
                // RemoveEffect restores staing to 1.
                case DebuffTypes.Stun:
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    ctrl.Staing(0f);
                    ctrl.anim.SetBool("stun", true);
                    if (stuningParticles)
                        stuningParticles.SetActive(true);
                    break;
                // Sets hpReg_mod to -HP_reg so that passive HP regen nets to zero, and raises
                // damage taken by the value.
                case DebuffTypes.HunterSign:
                    hpReg_mod = -HP_reg;
                    debuffGetDamageMod += effect.value;
                    break;
                // Sets speed to 15% and swaps in DamagedMaterial on every child sprite.
                case DebuffTypes.Pertification:
                    ctrl.speed_modSlowly = 0.15f;
                    if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                    {
                        foreach (var ch in GetComponentsInChildren<SpriteRenderer>())
                        {
                            ch.material = DamagedMaterial;
                        }
                    }
                    break;
                case DebuffTypes.NecroLife:
                    necroLife = true;
                    necrBloodHpRes = effect.value;
                    break;
                case DebuffTypes.NecroRessurection:
                    necroRessurection = true;
                    hpDamagePerSecond_temp = effect.value;
                    break;
                case DebuffTypes.MP_Seal:
                    mpMod -= 12;
                    break;
                // Deals 5% of HP_max at once, then the value per second. Example: HP_max 80 takes
                // 4 right away.
                case DebuffTypes.Bleeding:
                    SetDamage(HP_max * 0.05f);
                    debuffDamage += effect.value;
                    break;
            }
        }
        // Every applied effect starts with its full duration, whatever timeReal AddEffect copied.
        effect.timeReal = effect.time;
        buffsList.Add(effect);
        if (this is Character && PIM != null)
        {
            PIM.UpdateBuffsList();
            PIM.UpdateBarsSize();
        }
    }

    /// <summary>
    /// Reverses by effect.value, floors some sums at 0, and then RemoveEffectType drops every list
    /// entry of that type.
    /// </summary>
    public void RemoveEffect(IEffect effect)
    {

        if (effect is Buff)
        {
            switch (((Buff)effect).buffType)
            {
                case BuffTypes.HP_reg:
                    hpReg_mod -= effect.value;
                    // The floor stops repeated removals from leaving a negative regen bonus.
                    if (hpReg_mod < 0)
                        hpReg_mod = 0;
                    break;
                case BuffTypes.ST_reg:
                    stReg_mod -= effect.value;
                    if (stReg_mod < 0)
                        stReg_mod = 0;
                    break;
                // Lowers the maximum and clamps HP to it. Example: 120/120 with a 20 buff ends at
                // 100/100.
                case BuffTypes.HP_mod:
                    hpMod -= effect.value;

                    if (HP_cur > HP_max)
                    {
                        HP_cur = HP_max;
                    }
                    break;
                case BuffTypes.ST_mod:
                    mpMod -= effect.value;
                    if (ST_cur > ST_max)
                    {
                        ST_cur = ST_max;
                    }
                    break;
                case BuffTypes.damageMod:
                    damageMod -= effect.value / 100f;
                    if (damageMod < 0)
                        damageMod = 0;
                    break;
                case BuffTypes.DamageModMulti:
                    damageMod -= effect.value / 100f;
                    if (damageMod < 0)
                        damageMod = 0;
                    break;
                case BuffTypes.XP_mod:
                    xpMod -= effect.value;
                    break;
                case BuffTypes.XP_And_Armor_Temp:
                    damageMod -= effect.value / 100f;
                    armorMod -= 30;
                    break;
                case BuffTypes.XP_Mod_Temp:
                    damageMod -= effect.value / 100f;
                    break;
                case BuffTypes.Gold_mod:
                    getGoldModEffect -= effect.value;
                    break;
                case BuffTypes.Gold_GetMe:
                    GetGoldNow = false;
                    break;
                case BuffTypes.FullDefence:
                    maxDefence = false;
                    break;
                case BuffTypes.Control:
                    ctrl.Pets_OverlapTargets();
                    break;
                // Rage and BattleMad reset damageMod to 0 as a whole, which also clears damage
                // bonuses from other buffs.
                case BuffTypes.Rage:
                    rageDamageMod = false;
                    defenceMod = 0;
                    damageMod = 0;
                    rageKilledCount = 0;
                    mpMod += 15f;
                    break;
                case BuffTypes.BattleMad:
                    combatMadness = false;
                    damageMod = 0;
                    debuffGetDamageMod = 0;
                    combatMadKilledCount = 0;
                    mpMod += 15f;
                    break;
                case BuffTypes.RaptureOfBattle:
                    battleHPonKill = false;
                    mpMod += 20f;
                    break;
                case BuffTypes.DieExplosion:
                    explOnDie = false;
                    break;
                case BuffTypes.PoisonDamage:
                    if (ctrl is AIController)
                        if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                        {
                            ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.POISON_ATTACK);
                        }
                    break;
                case BuffTypes.GetWeapon_Torch:
                    if (this is Character)
                    {
                        if (((Character)this).RightHandSprite.transform.childCount > 0)
                        {
                            for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                            {
                                Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                            }
                        }
                        ((Character)this).RightHandSprite.color = Color.white;
                        _light.enabled = true;
                        torch = false;
                    }
                    break;
                case BuffTypes.ArmorDefence_Mod:
                    armorMod -= effect.value;
                    break;
                case BuffTypes.DamageMirror:
                case BuffTypes.UndeadStunOnAttack:
                case BuffTypes.PushOnEnemyAttack:
                    break;
                case BuffTypes.LifeAura:
                    HP_reg -= effect.value;
                    break;
                case BuffTypes.Blood:
                    damageMod -= 0.1f;
                    mpMod -= 10;
                    hpMod += 10;
                    if (HP_cur > HP_max)
                    {
                        HP_cur = HP_max;
                    }
                    break;
            }
        }
        else
        {
            switch (((Debuff)effect).debuffType)
            {
                case DebuffTypes.Poison:
                case DebuffTypes.Bleeding:
                    debuffDamage -= effect.value;
                    if (debuffDamage < 0)
                        debuffDamage = 0;
                    break;
                case DebuffTypes.ItemBroken:
                    break;
                case DebuffTypes.Slowly:
                // Both return speed to 1 and restore NormalMaterial on the child sprites.
                case DebuffTypes.Pertification:
                    ctrl.speed_modSlowly = 1;
                    if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                    {
                        foreach (var ch in GetComponentsInChildren<SpriteRenderer>())
                        {
                            ch.material = NormalMaterial;
                        }
                    }
                    break;
                case DebuffTypes.Stun:
                    ctrl.Staing(1f);

                    if (stuningParticles)
                        stuningParticles.SetActive(false);

                    ctrl.anim.SetBool("stun", false);
                    break;
                case DebuffTypes.HunterSign:
                    hpReg_mod = 0;
                    debuffGetDamageMod = 0;
                    break;
                case DebuffTypes.NecroLife:
                    necroLife = false;
                    necrBloodHpRes = 0;
                    break;
                case DebuffTypes.NecroRessurection:
                    necroRessurection = false;
                    hpDamagePerSecond_temp = 0;
                    break;
                case DebuffTypes.MP_Seal:
                    mpMod += 12;
                    break;
            }
        }
        // Removes every entry of this type, while the by-type overloads below remove only one.
        RemoveEffectType(effect);
        if (this is Character && PIM != null)
        {
            PIM.UpdateBuffsList();
            PIM.UpdateBarsSize();
        }
    }

    /// <summary>
    /// Walks backward so that RemoveAt does not skip the next entry.
    /// </summary>
    void RemoveEffectType(IEffect effect)
    {
        if (buffsList.Count > 0)
        {
            for (int i = buffsList.Count - 1; i >= 0; i--)
            {
                if (buffsList[i] is Buff)
                {
                    if (effect is Buff)
                        if (((Buff)buffsList[i]).buffType == ((Buff)effect).buffType)
                        {
                            buffsList.RemoveAt(i);
                        }
                }
                else
                if (buffsList[i] is Debuff)
                {
                    if (effect is Debuff)
                        if (((Debuff)buffsList[i]).debuffType == ((Debuff)effect).debuffType)
                        {
                            buffsList.RemoveAt(i);
                        }
                }
            }
        }
    }

    /// <summary>
    /// Clears a debuff by type: the fields are reset to neutral, not reduced by the value, and only
    /// one list entry is removed. A stun frees movement and hides its particles at once. PIM must
    /// be set for Characters.
    /// </summary>
    public void RemoveEffect(DebuffTypes debuffType)
    {
        switch (debuffType)
        {
            case DebuffTypes.Poison:
            case DebuffTypes.Bleeding:
                debuffDamage = 0;
                break;
            case DebuffTypes.ItemBroken:
                break;
            case DebuffTypes.Slowly:
            case DebuffTypes.Pertification:
                ctrl.speed_modSlowly = 1;
                if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                {
                    foreach (var ch in GetComponentsInChildren<SpriteRenderer>())
                    {
                        ch.material = NormalMaterial;
                    }
                }
                break;
            case DebuffTypes.Stun:
                ctrl.Staing(1f);
                if (stuningParticles)
                    stuningParticles.SetActive(false);
                ctrl.anim.SetBool("stun", false);
                break;
            case DebuffTypes.HunterSign:
                hpReg_mod = 0;
                debuffGetDamageMod = 0;
                break;
            case DebuffTypes.NecroLife:
                necroLife = false;
                necrBloodHpRes = 0;
                break;
            case DebuffTypes.NecroRessurection:
                necroRessurection = false;
                hpDamagePerSecond_temp = 0;
                break;
            case DebuffTypes.MP_Seal:
                mpMod += 12;
                break;
        }

        // The backward scan removes only the last matching entry.
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i] is Debuff)
                if (((Debuff)buffsList[i]).debuffType == debuffType)
                {
                    buffsList.RemoveAt(i);
                    break;
                }
        }

        if (this is Character)
        {
            PIM.UpdateBuffsList();
        }
    }

    /// <summary>
    /// Resets the matching field to zero instead of subtracting a value; types without a case here,
    /// such as Rage or Blood, only lose their list entry. Only the last matching entry is removed,
    /// and Characters need PIM set.
    /// </summary>
    public void RemoveEffect(BuffTypes buffType)
    {
        Debug.Log("Removing effect by type..");
        switch (buffType)
        {
            case BuffTypes.HP_reg:
                hpReg_mod = 0;
                break;
            case BuffTypes.ST_reg:
                stReg_mod = 0;
                break;
            case BuffTypes.HP_mod:
                hpMod = 0;

                if (HP_cur > HP_max)
                {
                    HP_cur = HP_max;
                }
                break;
            case BuffTypes.ST_mod:
                mpMod = 0;
                if (ST_cur > ST_max)
                {
                    ST_cur = ST_max;
                }
                break;
            case BuffTypes.damageMod:
            case BuffTypes.XP_Mod_Temp:
                damageMod = 0;
                break;
            case BuffTypes.FullDefence:
                maxDefence = false;
                break;
            case BuffTypes.XP_mod:
                xpMod = 0;
                break;
            case BuffTypes.XP_And_Armor_Temp:
                damageMod = 0;
                armorMod = 0;
                break;
            case BuffTypes.Gold_mod:
                getGoldModEffect = 0;
                break;
            case BuffTypes.Gold_GetMe:
                GetGoldNow = false;
                break;
            case BuffTypes.DieExplosion:
                explOnDie = false;
                break;
            case BuffTypes.PoisonDamage:
                if (ctrl is AIController)
                    if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                    {
                        ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.POISON_ATTACK);
                    }
                break;
            case BuffTypes.GetWeapon_Torch:
                if (this is Character)
                {
                    if (((Character)this).RightHandSprite.transform.childCount > 0)
                    {
                        for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                        {
                            Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                        }
                    }
                    ((Character)this).RightHandSprite.color = Color.white;
                    _light.enabled = true;
                    torch = false;
                }
                break;
            case BuffTypes.ArmorDefence_Mod:
                armorMod = 0;
                break;
            default:
                break;
        }
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i] is Buff)
                if (((Buff)buffsList[i]).buffType == buffType)
                {
                    buffsList.RemoveAt(i);
                    break;
                }
        }

        if (this is Character)
        {
            PIM.UpdateBuffsList();
        }
    }

    /// <summary>
    /// Elementals are immune. The gauge builds only while no poison or bleeding damage is active.
    /// Example: value 3 with time 2 adds 1.5 per hit; at lvl 1 with PoisonMax 10 the 7th hit
    /// reaches the cap of 10.1 and poisons.
    /// </summary>
    public void AddPoison(Debuff poison)
    {
        if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.elemental)
            return;

        if (debuffDamage == 0)
        {
            PoisonCur += (poison.value / poison.time);
            if (PoisonCur >= PoisonMax + ((lvl - 1) * 0.1f))
            {
                AddEffect(poison);
                // The gauge is emptied once the debuff lands, so it must build up again from 0.
                PoisonCur = 0;
                if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.mutant)
                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("PoisonedCaps"), Color.red, this is Character ? 2 : 1);
            }
        }
    }

    /// <summary>
    /// Elementals are immune, and no petrification builds while one is already active. The value
    /// adds straight to the gauge.
    /// </summary>
    public void AddPetrification(Debuff effect)
    {
        if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.elemental)
            return;

        if (!BuffsContains(effect))
        {
            PertificationCur += effect.value;
            if (PertificationCur >= PertificationMax + ((lvl - 1) * 0.1f))
            {
                AddEffect(effect);
                // Costs a third of current HP through SetDamage, so armor, defence and crit still
                // scale it. Example: 90 HP gives a base of 30.
                SetDamage(HP_cur * 0.33334f, notPlayerDamage: true, ignoreShield: true);
                PertificationCur = 0;
                Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("PertificationCaps"), Color.red, this is Character ? 2 : 1);
            }
        }
    }



    /// <summary>
    /// Gives a window without damage, half as long for non-Characters. Example: immortalCD 0.2
    /// gives 0.1 s for a Mob. A call while the window is open ends at once without extending it.
    /// </summary>
    public IEnumerator ImmortalCoroutine()
    {
        if (!Immortal)
        {
            Immortal = true;
            yield return new WaitForSeconds(immortalCD / ((this is Character) ? 1 : 2));
            Immortal = false;
        }
    }

    /// <summary>
    /// Runs the Body, Head and Shield effect lists in that order on the same damage, and writes the
    /// attacker back only if the source was a Controller.
    /// </summary>
    public void ArmorEffect_CheckEffects(ref Object source, ref float damage)
    {
        if (this is Character)
        {
            Controller attacker = null;
            if (source is Controller)
                attacker = (Controller)source;
            if (((Character)this).Body && ((Character)this).Body.effects != null)
            {
                ArmorEffect_CheckEffects(((Character)this).Body.effects, ref attacker, ref damage);
            }
            if (((Character)this).Head && ((Character)this).Head.effects != null)
            {
                ArmorEffect_CheckEffects(((Character)this).Head.effects, ref attacker, ref damage);
            }
            if (((Character)this).Shield && ((Character)this).Shield.effects != null)
            {
                ArmorEffect_CheckEffects(((Character)this).Shield.effects, ref attacker, ref damage);
            }

            if (source is Controller)
                source = attacker;
        }
    }

    public void ArmorEffect_CheckEffects(List<ItemEffectArmor> effects, ref Controller source, ref float damage)
    {
        if (effects != null)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                Debug.Log("USE Armor'S EFFECT: " + effects[i]);
                switch (effects[i].effect)
                {
                    // Reflects 15% of the damage as it stands at this step, marked
                    // notPlayerDamage, so several mirror items reflect several times.
                    case ArmorEffect.mirror:
                        if (source)
                        {
                            source._creature.SetDamage(damage * 0.15f, notPlayerDamage: true);
                        }
                        break;
                    case ArmorEffect.stoneForce:
                        if (source)
                            if (Random.value < 0.05f)
                            {
                                source._creature.AddEffect(stuning);
                            }
                        break;
                    // Any positive hit gives back 0.5 to 2 stamina.
                    case ArmorEffect.asceticism:
                        if (damage > 0)
                            ST_cur += Random.Range(0.5f, 2f);
                        break;
                    case ArmorEffect.bloodAssassin:
                        break;
                    case ArmorEffect.life:
                        break;
                    case ArmorEffect.speed_inBattle:
                        break;
                    case ArmorEffect.speed_outBattle:
                        break;
                    // Each class defence item cuts 20%, and they multiply. Example: two matching
                    // items leave 64%.
                    case ArmorEffect.defence_undead:
                        if (source)
                            if (source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.undead)
                            {
                                damage *= 0.8f;
                            }
                        break;
                    case ArmorEffect.defence_demons:
                        if (source)
                            if (source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.demon)
                            {
                                damage *= 0.8f;
                            }
                        break;
                    case ArmorEffect.defence_animals:
                        if (source)
                            if (source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.animal)
                            {
                                damage *= 0.8f;
                            }
                        break;
                    case ArmorEffect.defence_humanoid:
                        if (source)
                            if (source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.humanoid)
                            {
                                damage *= 0.8f;
                            }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public bool ArmorEffect_Contains(ArmorEffect effect)
    {
        if (this is Character)
        {
            if (((Character)this).Body && ((Character)this).Body.effects != null)
                if (ArmorEffect_Contains(((Character)this).Body.effects, effect))
                {
                    return true;
                }
            if (((Character)this).Head && ((Character)this).Head.effects != null)
                if (ArmorEffect_Contains(((Character)this).Head.effects, effect))
                {
                    return true;
                }
            if (((Character)this).Shield && ((Character)this).Shield.effects != null)
                if (ArmorEffect_Contains(((Character)this).Shield.effects, effect))
                {
                    return true;
                }
        }
        return false;
    }

    /// <summary>
    /// True if any entry in this one list has the given effect; false for null or empty lists.
    /// </summary>
    public bool ArmorEffect_Contains(List<ItemEffectArmor> effects, ArmorEffect effect)
    {
        if (effects != null && effects.Count > 0)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].effect == effect)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Static check over a weapon's effect list; logs every comparison it makes.
    /// </summary>
    public static bool WeaponEffects_Contains(List<ItemEffectWeapon> effects, WeaponEffects eff)
    {
        if (effects != null)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                Debug.Log($"Effect {effects[i]} == {eff.ToString()} is: {(effects[i].effect == eff)}");
                if (effects[i].effect == eff)
                {
                    return true;
                }
            }
        }
        return false;
    }
    #region WeaponEffection
    /// <summary>
    /// Holds the single running fire loop: a new fire hit stops the old loop and starts over with
    /// the new damage.
    /// </summary>
    IEnumerator tempFireCoroutine;
    void WeaponEffect_FireDamage(float damage, float count)
    {
        if (tempFireCoroutine != null)
        {
            StopCoroutine(tempFireCoroutine);
        }
        tempFireCoroutine = WE_FireCoroutine(damage, count);
        StartCoroutine(tempFireCoroutine);
    }

    /// <summary>
    /// count 4 gives 4 ticks over 2 s.
    /// </summary>
    IEnumerator WE_FireCoroutine(float damage, float count)
    {
        while (count > 0)
        {
            yield return new WaitForSeconds(0.5f);
            // The source is a Transform and not a MonoBehaviour, so ticks get no flank bonus or
            // retarget; they keep the default 1% crit chance.
            SetDamage(damage, notPlayerDamage: true, source: transform);
            count -= 1;
        }
        tempFireCoroutine = null;
    }

    void WeaponEffect_PoisonDamage(float damage, Sprite icon)
    {
        AddPoison(new Debuff { debuffType = DebuffTypes.Poison, time = 2, timeReal = 2, value = damage });
    }

    /// <summary>
    /// Multiplies the damage by 1.3 only when this creature is an undead Mob; the demon and boss
    /// versions below follow the same pattern.
    /// </summary>
    void WeaponEffect_UndeadDamage(ref float damage)
    {
        if (this is Mob)
            if (((Mob)this).mobClass == Mob.MobClassess.undead)
            {
                damage *= 1.3f;
            }
    }

    void WeaponEffect_DemonDamage(ref float damage)
    {
        if (this is Mob)
            if (((Mob)this).mobClass == Mob.MobClassess.demon)
            {
                damage *= 1.3f;
            }
    }

    void WeaponEffect_BossDamage(ref float damage)
    {
        if (this is Mob)
            if (((Mob)this).mobPriority == Mob.MobPriority.boss)
            {
                damage *= 1.3f;
            }
    }

    /// <summary>
    /// At 15% of HP_max or less, there is a 30% chance the hit becomes the current HP and skips
    /// both shield stages. Example: 12/100 HP makes dmg 12 before armor and the later multipliers.
    /// </summary>
    void WeaponEffect_Reaper(ref float damage, ref bool ignoreShields)
    {
        if (HP_cur <= HP_max * 0.15f && Random.value < 0.3f)
        {
            damage = HP_cur;
            ignoreShields = true;
        }
    }
    #endregion

    #endregion

    /// <summary>
    /// Earliest time at which an AI may switch to a new attacker; SetDamage sets it 4 s ahead.
    /// </summary>
    float nextTargetChange;
}
