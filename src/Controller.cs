/*
 * Runs a creature's movement, facing, target choice and class-specific combat, for both the player
 * and AI creatures, and branches on `this is PlayerController` or `AIController` checks. Attack
 * and the special-button methods mostly reset or set per-attack modifier fields and fire Animator
 * triggers. The public hit methods (AttackEvent, ArchEvent, WizEvent, ExplosionEvent, the roll
 * events and others) are called from outside this class and read those same fields, so each hit
 * uses whatever the last Attack call left. Skill levels are loaded from FileBasedPrefs only for
 * the player; other controllers keep their serialized values. Many hits, target picks and spawn
 * positions check line of sight through ObstacleToTarget, which caches raycast results in
 * GameManager under positions rounded to 0.1. Necromancer summons and other companions are held in
 * two lists that UpdateSpawnedMobsList prunes; the lists are moved, healed, buffed and finally
 * destroyed along with this controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

public class Controller : MonoBehaviour
{
	/// <summary>
	/// Cached in OnEnable. Move writes its velocity, PushCoroutine overrides it, and Direction
	/// reads it back, so Direction is the current movement and not the facing.
	/// </summary>
	protected Rigidbody2D rigid;
	/// <summary>
	/// Time.time value that Attack must pass before it accepts the next call. Attack sets it to
	/// Time.time + attackCD whenever the gate opens, even when the chosen case only ends in NoMana.
	/// </summary>
	public float nextAttack;
	/// <summary>
	/// The Creature on the same GameObject, fetched in OnEnable. It supplies stats, faction,
	/// stamina (ST_cur), sounds and effects to every method here, so most methods assume OnEnable
	/// has already run.
	/// </summary>
	public Creature _creature;
	/// <summary>
	/// Only written when this object is tagged "Player". When the target is a Mob, it is marked
	/// through UpdateTargetProperties(true, ...) on selection and unmarked with (false, false)
	/// before it is replaced or cleared.
	/// </summary>
	public Creature playerTarget;
	public Vector2 Direction { get { return rigid.velocity; } }
	public Animator anim { get; private set; }
	/// <summary>
	/// Global multiplier for this controller: Move scales velocity by it, Rotate scales its slerp
	/// step by it, and Attack and WizSpecial refuse to act while it is 0. HUNTER_MultiArch sets it
	/// to 0 during a volley and back to 1 afterwards.
	/// </summary>
	public float staing = 1;
	/// <summary>
	/// Movement multiplier that stealth, the berserker spin, black fire and the necromancer breath
	/// lower and later reset to exactly 1. Only one of these states can own it at a time, because
	/// each writes it directly.
	/// </summary>
	protected float speed_mod = 1;
	/// <summary>
	/// A separate movement multiplier that Move applies next to speed_mod. Nothing in this class
	/// writes it, so it keeps its serialized value unless other code changes it.
	/// </summary>
	public float speed_modSlowly = 1;
	/// <summary>
	/// Awake multiplies speed_move by 0.725 once (8 becomes 5.8). speed_rotate sets how fast Rotate
	/// turns, attackRotateRange sets SetTarget's search radius (times 1.3), and animSpeed is the
	/// Animator "speed" value that Move keeps in sync.
	/// </summary>
	public float speed_move = 8, speed_rotate = 10, attackRotateRange = 2, animSpeed = 1;
    /// <summary>
    /// Arrows per ranged shot. Attack resets it to 1, and case 11 raises it to 3, 5 or 7 for the
    /// player. ArchEvent has branches for exactly those four values.
    /// </summary>
    protected int multiArch = 1;

    /// <summary>
    /// Necromancer summons created by Necr_SpawnPet, in spawn order. Index 0 is the one sacrificed
    /// by a long special press in UpdateTick. Entries can go stale until UpdateSpawnedMobsList
    /// removes destroyed or inactive objects.
    /// </summary>
    protected List<GameObject> SpawnedMobs = new List<GameObject>();
    /// <summary>
    /// Companions other than the necromancer summons. This class never adds to the list, but
    /// repositions, heals, buffs, prunes and finally destroys its entries together with
    /// SpawnedMobs.
    /// </summary>
    protected List<GameObject> Pets = new List<GameObject>();

    /// <summary>
    /// Base radius of both ExplosionEvent branches. The archer branch scales it by 1 + 0.05 per
    /// level, and the warrior branch by 1.5.
    /// </summary>
    public float explRadius = 1.5f;
    /// <summary>
    /// Per-attack modifiers that the hit methods read. Attack resets all but stealthDamageMod to 1
    /// before each attack, so stealthDamageMod keeps whatever case 13 or ArchEvent last wrote to
    /// it.
    /// </summary>
    protected float attackDamageMod = 1, attackStunningMod = 1, rangeMod = 1, attackDistanceMod = 1, stealthDamageMod = 1;
    /// <summary>
    /// Number of targets an arrow may pass, given to ArrowController.Init. Attack resets it to 1,
    /// case 14 sets 2, and ArchEvent can add half the pierce skill level.
    /// </summary>
    private int arrowThroughs = 1;
    /// <summary>
    /// Set by several Attack cases (1.4 for the AI power attack, 0.7 for the stealth shot, 0.8 for
    /// the berserker range hit) and reset to 1 by Attack.
    /// </summary>
    protected float attackSpeedMod = 1;

    /// <summary>
    /// Move sets this back to true on every call and clears it only while a warrior blocks with
    /// spec2_getPain. Rotate does nothing while it is false.
    /// </summary>
    private bool canRotate = true;
    /// <summary>
    /// Scratch values reused by ObstacleToTarget. They hold the own position and the target rounded
    /// to 0.1, and form the four-component cache key.
    /// </summary>
    private Vector4 key = Vector4.zero;
    private Vector2 source = Vector2.zero;
    /// <summary>
    /// Run multiplier in Move's velocity formula. It ramps between 1 and 1.35 while the run panel
    /// is held and falls back when the panel is released.
    /// </summary>
    protected float runSpeed = 1;
    /// <summary>
    /// Seconds between footstep sounds: 0.45 when walking and 0.2 while running. Move switches
    /// between the two values.
    /// </summary>
    private float stepTime = 0.45f;
    /// <summary>
    /// Cleared for the duration of PushCoroutine so that Move cannot overwrite the knockback
    /// velocity. The coroutine sets it again when it ends.
    /// </summary>
    private bool canMove = true;

    /// <summary>
    /// Selected skill in each group for this class. The matching float level fields below scale the
    /// numbers. The three Buff assets are added by Block, one for each warrior special skill, and
    /// BloodDebuff is the template that AttackEvent copies for bleed hits.
    /// </summary>
    [Header("Warrior")]
    public WarriorSkillsSpeed warriorSkill_Speed;
    public WarriorSkillsStrength warriorSkill_Strength;
    public WarriorSkillsSpecial warriorSkill_Special;
    public Buff shield_Mirror, shield_DamageMod, shield_UndeadStun, shield_PushOnDamage;
    public Debuff BloodDebuff;
    /// <summary>
    /// Archer selections plus the projectile prefabs used by ArchEvent (arrowGo, arrowGoSlowly),
    /// ThrowKnives (arrowGoKnive) and both roll events (rollParticles).
    /// </summary>
    [Header("Archer")]
    public ArcherSkillsSpeed archerSkill_Speed;
    public ArcherSkillsStrength archerSkill_Strength;
    public ArcherSkillsSpecial archerSkill_Special;
    public GameObject arrowGo, arrowGoKnive, arrowGoSlowly, rollParticles;
    /// <summary>
    /// Wizard selections and spell prefabs that WizEvent and WizSpecial spawn. controlledMob is the
    /// single AI currently under mind control; casting control on a new mob releases the previous
    /// one first.
    /// </summary>
    [Header("Wizard")]
    public WizardSkillsSpeed wizardSkill_Speed;
    public WizardSkillsStrength wizardSkill_Strength;
    public WizardSkillsSpecial wizardSkill_Special;
    public GameObject fireball, lightball, lightsword, darkFlame, healParticles, fireExpl, wizShield, controlParticles;
    public AIController controlledMob;
    public Sprite ctrl_icon;
    /// <summary>
    /// Buff added to the caster while control lasts. Each successful cast writes time and timeReal
    /// on this referenced asset to 8 + skill level before adding it.
    /// </summary>
    public Buff ctrl_effect;
    /// <summary>
    /// Hunter selections. hunterSignDebuff is copied for the hunter's mark, and the berserker
    /// defence skill also applies it directly on a chance.
    /// </summary>
    [Header("Hunter")]
    public HunterSkillsSpeed hunterSkill_Speed;
    public HunterSkillsStrength hunterSkill_Strength;
    public HunterSkillsSpecial hunterSkill_Special;
    public GameObject hunterSignParticles;
    public Debuff hunterSignDebuff;
    /// <summary>
    /// Berserker selections and the buff templates that BersSpec copies and scales by skill level.
    /// </summary>
    [Header("Berserker")]
    public BerserkerSkillsSpeed bersSkill_Speed;
    public BerserkerSkillsStrength bersSkill_Strength;
    public BerserkerSkillsSpecial bersSkill_Special;
    public Buff BersRage, BersCombatMad, BersVampHP;
    /// <summary>
    /// Necromancer selections. necroArrows holds three tiers picked by skill level, and the
    /// Skeletons, SkeletonArchers and Zombies arrays are indexed by the tier that Necr_SpawnPet
    /// chooses. mp_seal is the template copied onto the caster for each rune's lifetime.
    /// </summary>
    [Header("Necromancer")]
    public NecromSkillSpeed NecroSPD;
    public NecromSkillStrength NecroSTR;
    public NecromSkillSpecial NecroSPEC;
    public GameObject[] necroArrows;
    public GameObject necroFire, necroSoul, necroRune_Spawner, necroRune_Blood, necroRune_Ressurection;
    public Debuff mp_seal;
    public GameObject[] Skeletons, SkeletonArchers, Zombies;

    /// <summary>
    /// stealth is flipped by ChangeAlpha and cleared by AlphaOff. obstaclesLayer limits every
    /// line-of-sight raycast and the roll wall checks.
    /// </summary>
    [Header("Other")]
    public bool stealth;
    public LayerMask obstaclesLayer;
    public GameObject ExplClouds;
    public Debuff AttackDebuff, SlowlyDebuff;
    /// <summary>
    /// Chances that AttackEvent rolls for berserker slow and defence debuffs. Attack cases 36 and
    /// 37 set them, and Attack does not reset them, so they hold the last value set.
    /// </summary>
    protected float slowlyChance = 0, defenceDebuffChance = 0;
    protected bool roll = false;

    /// <summary>
    /// Earliest Time.time at which Move may play the next footstep sound.
    /// </summary>
    private float stepNext;
    /// <summary>
    /// Transform cached in OnEnable. ObstacleToTarget, SetTarget, Move and the hit methods read it,
    /// so they rely on OnEnable having run.
    /// </summary>
    protected Transform myTransform;
    /// <summary>
    /// Scratch state for SetTarget and RotateToTarget. target is the current auto-target and
    /// persists between calls; FrontRollEvent also uses it to clamp roll distance.
    /// </summary>
    Collider2D[] colls;
    float minRange;
    Transform target;
    Vector3 direction;
    /// <summary>
    /// The thrown warrior shield while it is out. While it is non-null, Attack case 5 and Block
    /// recall it instead of throwing again; ShieldThrowGet destroys it and sets the field back to
    /// null.
    /// </summary>
    ArrowController shieldThrowTemp;

    /// <summary>
    /// Skill levels, stored as floats and used directly in the formulas below. LoadPrefs fills them
    /// only for the player; AI controllers keep their inspector values, which matters for AI paths
    /// such as HUNTER_MultiArch that read huntStrAtck2.
    /// </summary>
    [SerializeField] float warSpAtck1, warSpAtck2, warSpAtck3, warStrAtck1, warStrAtck2, warStrAtck3, warSpec3;
    [SerializeField] float archSpAtck1, archSpAtck2, archSpAtck3, archStrAtck1, archStrAtck2, archStrAtck3, archSpec1, archSpec2, archSpec3;
    [SerializeField] float wizSpAtck1, wizSpAtck2, wizSpAtck3, wizStrAtck1, wizStrAtck2, wizStrAtck3, wizSpec1, wizSpec2;
    [SerializeField] float huntSpAtck1, huntSpAtck2, huntSpAtck3, huntStrAtck1, huntStrAtck2, huntStrAtck3, huntSpec1, huntSpec2, huntSpec3;
    [SerializeField] float bersSpAtck1, bersSpAtck2, bersSpAtck3, bersStrAtck1, bersStrAtck2, bersStrAtck3, bersSpec1, bersSpec2, bersSpec3;
    [SerializeField] float necrSpAtck1, necrSpAtck2, necrSpAtck3, necrStrAtck1, necrStrAtck2, necrStrAtck3, necrSpec1, necrSpec2, necrSpec3;
    /// <summary>
    /// When true, melee and hunter hits also apply _creature.stuning to non-boss victims. Attack
    /// resets it to false.
    /// </summary>
    bool stunAttack = false;

    /// <summary>
    /// Layer mask for target searches and hit overlaps. ExplosionEvent, ThrowKnives,
    /// FrontRollEvent, the spin and the inferno overlap without it and filter by Creature and
    /// faction instead.
    /// </summary>
    public LayerMask targets;
    /// <summary>
    /// Handle of the running berserker spin. It is set back to null when the spin stops itself for
    /// lack of stamina, so a later button release skips the reset code.
    /// </summary>
    private IEnumerator rotateAttackCor;

    public GameObject BersMoveToTargetTrail;
    /// <summary>
    /// Handle of the running berserker dash. A new dash stops the old one first, and the coroutine
    /// clears the handle once its damage is dealt.
    /// </summary>
    private IEnumerator bersMoveToTargetCoroutine;

    /// <summary>
    /// _wizFireCoroutine and _necroHealCoroutine hold the channel loops so that a release can stop
    /// them. necrBreathActive remembers the last breath button state, so repeated calls with the
    /// same state do nothing.
    /// </summary>
    private IEnumerator _wizFireCoroutine;
    private IEnumerator _necroHealCoroutine;
    private bool necrBreathActive;

    /// <summary>
    /// Long-press state of the necromancer special. specTimePress adds up seconds while the button
    /// is held (in UpdateTick), specTimeDestroyed records that a summon was already sacrificed
    /// during this hold, and NecrCurrentRune is the one live rune.
    /// </summary>
    private float specTimePress;
    private bool specTimeDestroyed;
    private GameObject NecrCurrentRune;
    private bool specPressed;
    /// <summary>
    /// True while the player holds the run panel and moves. Move sets it each call.
    /// </summary>
    public bool run;

    protected void Awake()
    {
        // Only the player reads saved skill levels. Every other controller uses the values
        // serialized in the prefab.
        if (this is PlayerController) LoadPrefs();
        // Applied once per Awake, so every later formula sees the reduced value: a serialized 8
        // becomes 5.8.
        speed_move *= 0.725f;
    }

    public void OnEnable()
    {
        // Components are fetched on every enable, not only once. The Animator must exist here,
        // because the following SetFloat calls and most other methods use it.
        rigid = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        _creature = GetComponent<Creature>();

        anim.SetFloat("speed", animSpeed);
        // Cached here and not in Awake, so methods that read myTransform rely on the object having
        // been enabled at least once.
        myTransform = transform;
        anim.SetFloat("speedAttack", 1);
    }

    private void LoadPrefs()
    {
        // Each level is read under its own key. Most groups default to 1 for their first skill and
        // 0 for the rest, so a fresh save starts with one usable skill per group. The wizard heal
        // level also defaults to 1.
        warSpAtck1 = FileBasedPrefs.GetInt("skill_spdAtck", 1);
        warSpAtck2 = FileBasedPrefs.GetInt("skill_spdAtckStun", 0);
        warSpAtck3 = FileBasedPrefs.GetInt("skill_spdAtckDmg", 0);
        warStrAtck1 = FileBasedPrefs.GetInt("skill_strAtck", 1);
        warStrAtck3 = FileBasedPrefs.GetInt("skill_strAtckRange", 0);
        warStrAtck2 = FileBasedPrefs.GetInt("skill_strAtck360", 0);
        warSpec3 = FileBasedPrefs.GetInt("skill_blockWalkable", 0);

        archSpAtck1 = FileBasedPrefs.GetInt("skill_spdArch", 1);
        archSpAtck2 = FileBasedPrefs.GetInt("skill_spdArchSpeed", 0);
        archSpAtck3 = FileBasedPrefs.GetInt("skill_spdArchMulti", 0);
        archStrAtck1 = FileBasedPrefs.GetInt("skill_strArch", 1);
        archStrAtck2 = FileBasedPrefs.GetInt("skill_strAtckSniper", 0);
        archStrAtck3 = FileBasedPrefs.GetInt("skill_strArchThrough", 0);
        archSpec1 = FileBasedPrefs.GetInt("skill_spcArchHide", 1);
        archSpec2 = FileBasedPrefs.GetInt("skill_spcArchExpl", 0);
        archSpec3 = FileBasedPrefs.GetInt("skill_spcArchRoll", 0);

        wizSpAtck1 = FileBasedPrefs.GetInt("skill_wizFireball", 1);
        wizSpAtck2 = FileBasedPrefs.GetInt("skill_wizLightball", 0);
        wizSpAtck3 = FileBasedPrefs.GetInt("skill_wizLightblade", 0);
        wizStrAtck1 = FileBasedPrefs.GetInt("skill_wizControl", 1);
        wizStrAtck2 = FileBasedPrefs.GetInt("skill_wizPoison", 0);
        wizStrAtck3 = FileBasedPrefs.GetInt("skill_wizHeal", 1);
        wizSpec1 = FileBasedPrefs.GetInt("skill_wizInferno", 0);
        wizSpec2 = FileBasedPrefs.GetInt("skill_wizBlackFire", 0);

        huntSpAtck1 = FileBasedPrefs.GetInt("skill_huntAtckSpd", 1);
        huntSpAtck2 = FileBasedPrefs.GetInt("skill_huntAtckBlood", 0);
        huntSpAtck3 = FileBasedPrefs.GetInt("skill_huntAtckRange", 0);
        huntStrAtck1 = FileBasedPrefs.GetInt("skill_huntArchMain", 1);
        huntStrAtck2 = FileBasedPrefs.GetInt("skill_huntArchMulti", 0);
        huntStrAtck3 = FileBasedPrefs.GetInt("skill_huntArchStun", 0);
        huntSpec1 = FileBasedPrefs.GetInt("skill_huntSpecStep", 1);
        huntSpec2 = FileBasedPrefs.GetInt("skill_huntSpecThrow", 0);
        huntSpec3 = FileBasedPrefs.GetInt("skill_huntSpecSign", 0);

        bersSpAtck1 = FileBasedPrefs.GetInt("skill_bersAtckStun", 1);
        bersSpAtck2 = FileBasedPrefs.GetInt("skill_bersAtckDefence", 0);
        bersSpAtck3 = FileBasedPrefs.GetInt("skill_bersAtckBloodMP", 0);
        bersStrAtck1 = FileBasedPrefs.GetInt("skill_bersStrRotate", 1);
        bersStrAtck2 = FileBasedPrefs.GetInt("skill_bersStrRandom", 0);
        bersStrAtck3 = FileBasedPrefs.GetInt("skill_bersStrRangeOnce", 0);
        bersSpec1 = FileBasedPrefs.GetInt("skill_bersSpecAngry", 1);
        bersSpec2 = FileBasedPrefs.GetInt("skill_bersSpecMad", 0);
        bersSpec3 = FileBasedPrefs.GetInt("skill_bersSpecBloodHP", 0);

        necrSpAtck1 = FileBasedPrefs.GetInt("skill_necrSpd_DarkSphere", 1);
        necrSpAtck2 = FileBasedPrefs.GetInt("skill_necrSpd_Flame", 0);
        necrSpAtck3 = FileBasedPrefs.GetInt("skill_necrSpd_Soul", 0);
        necrStrAtck1 = FileBasedPrefs.GetInt("skill_necrStr_Spawner", 1);
        necrStrAtck2 = FileBasedPrefs.GetInt("skill_necrStr_Blood", 0);
        necrStrAtck3 = FileBasedPrefs.GetInt("skill_necrStr_Ress", 0);
        necrSpec1 = FileBasedPrefs.GetInt("skill_necrSpec_Skeletons", 1);
        necrSpec2 = FileBasedPrefs.GetInt("skill_necrSpec_Archers", 0);
        necrSpec3 = FileBasedPrefs.GetInt("skill_necrSpec_Zombies", 0);
    }

    /// <summary>
    /// Returns true when something on obstaclesLayer lies between this creature and target. Results
    /// are cached in GameManager.raycastsCash, so repeated queries between the same 0.1-unit cells
    /// skip the raycast. The cache is used only when GameManager exists and its dictionary is
    /// non-null.
    /// </summary>
    public bool ObstacleToTarget(Vector3 target)
    {
        // The int cast truncates toward zero at 0.1 resolution: x = 3.47 gives 34, so 3.4; x =
        // -3.47 gives -34, so -3.4. Nearby positions therefore share one cache key.
        source.x = ((int)(myTransform.position.x * 10)) / 10f;
        source.y = ((int)(myTransform.position.y * 10)) / 10f;

        // target is a struct parameter, so rounding it changes only the local copy. The raycast
        // below then runs from the exact own position to this rounded target.
        target.x = ((int)(target.x * 10)) / 10f;
        target.y = ((int)(target.y * 10)) / 10f;

        key.x = source.x;
        key.y = source.y;
        key.z = target.x;
        key.w = target.y;

        // A cache hit returns the stored answer even if the scene has changed since it was
        // recorded.
        if (GameManager.Instance && GameManager.Instance.raycastsCash != null && GameManager.Instance.raycastsCash.ContainsKey(key))
        {
            return GameManager.Instance.raycastsCash[key];
        }

        // The ray length is the exact distance to the rounded target, so obstacles behind the
        // target do not count. Any hit on obstaclesLayer means blocked.
        if (Physics2D.Raycast(myTransform.position, target - myTransform.position, Vector2.Distance(myTransform.position, target), obstaclesLayer))
        {
            if (GameManager.Instance && GameManager.Instance.raycastsCash != null)
            {
                // Add cannot meet a duplicate key here, because ContainsKey was false just above
                // in the same call.
                GameManager.Instance.raycastsCash.Add(key, true);
            }

            // DrawLine draws red for blocked and green for clear lines in the Scene view for
            // debugging, using the rounded points.
            Debug.DrawLine(source, target, Color.red);

            return true;
        }

        Debug.DrawLine(source, target, Color.green);

        if (GameManager.Instance && GameManager.Instance.raycastsCash != null)
        {
            GameManager.Instance.raycastsCash.Add(key, false);
        }

        return false;
    }

    public virtual void UpdateTick()
    {
        // Long-press sacrifice for the necromancer special. After more than 0.75 s held, the
        // oldest summon takes damage equal to its current HP. The flag stops a second kill during
        // the same hold and tells NecrSpecial not to fire its release trigger.
        if (specPressed)
        {
            specTimePress += Time.deltaTime;
            if(specTimePress > 0.75f && !specTimeDestroyed)
            {
                // With no summon, or with a destroyed first entry, nothing happens and the check
                // repeats every tick while the button is held.
                if(SpawnedMobs.Count >= 1 && SpawnedMobs[0] != null)
                {
                    SpawnedMobs[0].GetComponent<Creature>().SetDamage(SpawnedMobs[0].GetComponent<Creature>().HP_cur, 1);

                    // Prunes the list at once so the dead summon no longer counts as index 0 for
                    // other callers.
                    UpdateSpawnedMobsList();

                    specTimeDestroyed = true;
                }
            }
        }
    }

    /// <summary>
    /// FixedUpdateTick, HasTarget, MoveMain, OverlapTargets and OnDamage do nothing here; HasTarget
    /// reports false. They are virtual so derived controllers can give them behaviour, and
    /// Necr_SpawnPet and Pets_OverlapTargets call OverlapTargets on the AIController of each
    /// summon.
    /// </summary>
    public virtual void FixedUpdateTick()
    {

    }

    public virtual bool HasTarget()
    {
        return false;
    }

    public virtual void MoveMain(Vector3 target, float sqrDist)
    {

    }

    public virtual void OverlapTargets(bool force)
    {

    }

    public virtual void OnDamage()
    {

    }

    /// <summary>
    /// Turns a direction into rigidbody velocity. The order matters: block and class scaling first,
    /// then a cap at length 1, then body speed and run multipliers, then footsteps and the Move
    /// animator flag.
    /// </summary>
    protected void Move(Vector3 direction)
    {
        // During a push, input is ignored entirely, so the knockback velocity is not overwritten.
        if (!canMove) return;

        // Rotation is re-enabled on every call. Only the getPain block branch below clears it
        // again for this frame.
        canRotate = true;
        float speedMod = 0;
        // While blocking, mobs get a -70% speed modifier. A player warrior's input is scaled by
        // the selected block skill: 0.2, 0.1, or 0.5 + level / 30 for hollowBlock (level 15 gives
        // 1.0, full speed).
        if (anim.GetBool("Block"))
        {
            if (_creature is Mob)
            {
                speedMod = -0.7f;
            }
            else
            {
                switch (warriorSkill_Special)
                {
                    case WarriorSkillsSpecial.spec1_block:
                        direction *= 0.2f;
                        break;
                    case WarriorSkillsSpecial.spec2_getPain:
                        canRotate = false;
                        direction *= 0.1f;
                        break;
                    case WarriorSkillsSpecial.spec3_hollowBlock:
                        direction *= 0.5f + warSpec3 / 30f;
                        break;
                }
            }
        }
        else if (_creature is Mob && ((Mob)_creature).mobPriority == Mob.MobPriority.boss) { }
        else 
        {
            // The animator is written only when the value differs, to avoid setting the same
            // parameter every frame.
            if(anim.GetFloat("speed") != animSpeed)
            {
                anim.SetFloat("speed", animSpeed);
            }
        }
         
        // Only vectors longer than 1 are normalized, so diagonal input is not faster, while analog
        // input below 1 still gives slower movement.
        if (direction.magnitude > 1)  direction.Normalize();

        // A Character's body speed replaces speedMod, including the block value, and is read as a
        // percentage: 10 makes the base speed_move × 1.1.
        if (_creature is Character && ((Character)_creature).Body)
        {
            speedMod = ((Character)_creature).Body.Speed;
        }

        // Player-only run handling. runSpeed rises 0.4 per second while running and falls 1.4 per
        // second otherwise, clamped to [1, 1.35]: from 1 it reaches the cap after about 0.875 s
        // and drops back in about 0.25 s. Running also breaks stealth through AlphaOff.
        if (this is PlayerController)
        {
            try
            {
                if (((PlayerController)this).RP.panelPress && direction != Vector3.zero)
                {
                    if (stealth) AlphaOff();
                    runSpeed = Mathf.Clamp(runSpeed + Time.deltaTime * 0.4f, 1, 1.35f);
                    run = true;
                    animSpeed = 1.32f;
                    stepTime = 0.2f;
                    anim.SetFloat("speed", animSpeed);
                }
                else
                {
                    runSpeed = Mathf.Clamp(runSpeed - Time.deltaTime * 1.4f, 1, 1.35f);
                    run = false;
                    animSpeed = 1;
                    stepTime = 0.45f;
                    anim.SetFloat("speed", animSpeed);
                }
            }
            catch (System.Exception e) { Debug.LogError(e); }
        }

        // Velocity = direction × 20 × staing × speed_move × (1 + speedMod / 100) × both speed
        // multipliers × runSpeed × fixedDeltaTime. For a unit direction, speed_move 5.8, no
        // modifiers and fixedDeltaTime 0.02: 20 × 5.8 × 0.02 = 2.32 units per second. staing 0
        // stops all movement.
        rigid.velocity = direction * 20 * staing * (speed_move + speed_move * speedMod / 100f) * speed_mod * speed_modSlowly * runSpeed * Time.fixedDeltaTime;

        // A random step clip plays at most once per stepTime while moving. Errors from the sound
        // call are logged, and the next step time is still advanced.
        if (rigid.velocity != Vector2.zero && Time.time > stepNext && _creature.StepsSound.Length > 0)
        {
            try
            {
                _creature.SFX.PlaySFX(_creature.StepsSound[Random.Range(0, _creature.StepsSound.Length)], myTransform.position);
            }
            catch (System.Exception e) { Debug.LogError(e); }

            stepNext = Time.time + stepTime;
        }

        // The Move flag needs a speed above about 0.32 (squared speed 0.1) and a non-frozen
        // controller.
        anim.SetBool("Move", rigid.velocity.sqrMagnitude > 0.1f && !(staing == 0));
    }

    IEnumerator PushCoroutineTemp;
    public void PushMe(float str)
    {
        // A new push restarts the knockback instead of stacking. Stopping the old coroutine midway
        // leaves canMove false until the new one finishes and sets it back.
        if (PushCoroutineTemp != null) StopCoroutine(PushCoroutineTemp);
        PushCoroutineTemp = PushCoroutine(str);
        StartCoroutine(PushCoroutineTemp);
    }

    /// <summary>
    /// For 0.12 s of frame time the rigidbody is set every frame to 5 units per second opposite to
    /// the facing (-transform.right), while Move is locked out.
    /// </summary>
    IEnumerator PushCoroutine(float str)
    {
        canMove = false;

        float time = 0;
        while (time < 0.12f)
        {
            rigid.velocity = 5 * -transform.right;
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        canMove = true;
    }

    protected void RotateToTarget(bool rotate = true)
    {
        // Does nothing while the game is paused (timeScale 0).
        if (Time.timeScale == 0)
            return;

        // With auto-targeting on, the nearest valid enemy around the own position is picked again
        // on every call, before turning.
        if (GameManager.Instance.autoTarget)
        {
            SetTarget(Vector2.zero);
        }

        // Snaps straight to face the target, unlike Rotate's gradual turn. Without a target, or
        // with rotate false, the facing is left alone.
        if (rotate && target)
        {
            direction = (target.position - myTransform.position).normalized;
            myTransform.rotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg, Vector3.forward);
        }
    }

    /// <summary>
    /// Toggles the player's lock: if a target is held it is released and unmarked, otherwise a new
    /// one is searched around position + offset.
    /// </summary>
    public void UpdTarget(Vector2 offset)
    {
        if (playerTarget)
        {
            if (playerTarget is Mob)
                ((Mob)playerTarget).UpdateTargetProperties(false, false);
            playerTarget = null;
        }
        else
        {
            SetTarget(offset);
        }
    }

    public void SetTarget(Vector2 offset)
    {
        // Searches within attackRotateRange × 1.3 of position + offset (2 gives 2.6) on the
        // targets mask. minRange starts at 99 as a squared distance, so any candidate inside a
        // radius under about 9.9 beats it.
        colls = Physics2D.OverlapCircleAll(myTransform.position + (Vector3)offset, attackRotateRange * 1.3f, targets);
        minRange = 99;

        target = null;

        foreach (Collider2D coll in colls)
        {
            // A candidate must carry a Creature, allow locking and belong to another faction. Line
            // of sight is checked only for candidates nearer than the current best, which saves
            // raycasts.
            if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().lockAsTarget && coll.GetComponent<Creature>().faction != _creature.faction)
            {
                if ((myTransform.position + (Vector3)offset - coll.transform.position).sqrMagnitude < minRange)
                {
                    if (!ObstacleToTarget(coll.transform.position))
                    {
                        minRange = (myTransform.position + (Vector3)offset - coll.transform.position).sqrMagnitude;
                        target = coll.transform;
                    }
                }
            }
        }

        // The old target is unmarked before the result is applied, so a target that is picked
        // again is unmarked and then marked again.
        if (playerTarget && playerTarget is Mob)
            ((Mob)playerTarget).UpdateTargetProperties(false, false);

        if (target != null)
        {
            // Only the player stores the pick in playerTarget and marks Mobs, passing whether its
            // own creature carries a torch.
            if (tag == "Player")
            {
                playerTarget = target.GetComponent<Creature>();
                if (playerTarget is Mob)
                    ((Mob)playerTarget).UpdateTargetProperties(true, _creature.torch);
            }
        }
        else if (tag == "Player")
        {
            playerTarget = null;
        }
    }

    /// <summary>
    /// Turns gradually toward an input direction. A zero direction keeps the current heading, and a
    /// paused game skips turning.
    /// </summary>
    public void Rotate(Vector2 direction, bool nonDirection = false)
    {
        if (Time.timeScale == 0)
            return;

        if (direction.magnitude > 1)
            direction = direction.normalized;

        if ((direction != Vector2.zero) && canRotate)
        {
            // The slerp step is staing × speed_rotate × 0.05 of the remaining angle per call: 1 ×
            // 10 × 0.05 = 0.5, halfway each call. staing 0 stops turning.
            float rotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.AngleAxis(rotation, Vector3.forward), staing * speed_rotate * 0.05f);
        }
    }

    /// <summary>
    /// Freezes or unfreezes the controller: 0 stops Move's velocity, Rotate's turning and Attack,
    /// as the wizard heal and inferno presses do.
    /// </summary>
    public void Staing(float mod)
    {
        staing = mod;
    }

    /// <summary>
    /// Index is a flat skill id: 0–5 warrior, 9–14 archer, 18–23 wizard, 27–32 hunter, 36–41
    /// berserker, 45 and 47 necromancer. Other values fall through without an action but still
    /// start the cooldown.
    /// </summary>
    public void Attack(int index)
    {
        if (staing > 0 && nextAttack < Time.time)
        {
            // Resets the shared modifiers so nothing from the previous attack carries into this
            // one. slowlyChance, defenceDebuffChance and stealthDamageMod are not reset here.
            attackDamageMod = 1;
            attackStunningMod = 1;
            rangeMod = 1;
            multiArch = 1;
            attackSpeedMod = 1;
            attackDistanceMod = 1;
            arrowThroughs = 1;
            stunAttack = false;

            switch (index)
            {
                //SPEED WARRIOR	
                case 0:
                    // Warrior speed attacks add 3% damage per level of their own skill: level 10
                    // gives a multiplier of 1.3.
                    attackDamageMod = 1 + 0.03f * warSpAtck1;
                    anim.SetTrigger("Attack");
                    break;
                case 1:
                    attackDamageMod = 1 + 0.03f * warSpAtck2;
                    anim.SetTrigger("Attack");
                    break;
                case 2:
                    attackDamageMod = 1 + 0.03f * warSpAtck3;
                    anim.SetTrigger("Attack");
                    break;

                //STRENGTH WARRIOR
                case 3:
                    // Needs strictly more stamina than the price, but spends none here; the hit
                    // methods pay. Level 4 gives 1.35 + 0.2 = 1.55 times damage.
                    if (_creature.ST_cur > _creature.attackSTPrice)
                    {
                        anim.SetTrigger("AttackStr");
                        attackDamageMod = 1.35f + 0.05f * warStrAtck1;
                    }
                    else
                    {
                        NoMana();
                    }
                    break;
                case 4:
                    // AI warriors use this slot as a wide power swing: level 10 gives 2.0 times
                    // damage and 1.45 times radius. The player instead triggers the warrior
                    // shockwave in ExplosionEvent, which needs more than twice the price.
                    if (this is AIController)
                    {
                        attackSpeedMod = 1.4f;
                        attackDamageMod = 1.5f + 0.05f * warStrAtck2;
                        rangeMod = 1.15f + 0.03f * warStrAtck2;
                        anim.SetTrigger("AttackStr");
                    }
                    else if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        anim.SetTrigger("ArchExpl");
                    }
                    else
                    {
                        NoMana();
                    }
                    break;
                case 5:
                    if (this is AIController)
                    {
                        // attackDistanceMod 0 centres AttackEvent's circle on the attacker, which
                        // makes the swing a full circle. Level 10 gives 2.1 times damage, 1.57
                        // times radius and stunning 0.5.
                        attackDistanceMod = 0;
                        attackDamageMod = 1.6f + 0.05f * warStrAtck3;
                        rangeMod = 1.27f + 0.03f * warStrAtck3;
                        attackStunningMod = 0.6f - 0.01f * warStrAtck3;
                        anim.SetTrigger("Attack360");
                    }
                    else if (shieldThrowTemp != null)
                    {
                        ShieldThrowReturns();
                    }
                    else if (_creature.ST_cur > _creature.attackSTPrice)
                    {
                        anim.SetTrigger("Arch");
                    }
                    else
                    {
                        NoMana();
                    }
                    break;

                //ARCHER
                case 9:
                    anim.SetTrigger("Arch");
                    break;
                case 10:
                    // Fast shots: level 10 gives 1.1 × 1.5 = 1.65.
                    attackSpeedMod = 1.1f * (1 + 0.05f * archSpAtck2);
                    anim.SetTrigger("Arch");
                    break;
                case 11:
                    // Only the player gets a volley: level 15 selects 5 arrows, level 20 and above
                    // 7. AI archers on this index fire a single arrow.
                    if (this is PlayerController)
                    {
                        if (archSpAtck3 < 10) multiArch = 3;
                        else if (archSpAtck3 < 20) multiArch = 5;
                        else multiArch = 7;
                    }
                    anim.SetTrigger("Arch");
                    break;
                case 12:
                    if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        anim.SetTrigger("ArchStr");
                    }
                    else
                    {
                        NoMana();
                    }
                    break;
                case 13:
                    if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        // The stealth bonus counts only if the archer is hidden at the moment
                        // Attack runs. stealthDamageMod 2 then stays set for later shots because
                        // Attack does not reset it.
                        if (stealth) attackDamageMod += 0.05f * archStrAtck2;
                        attackSpeedMod = 0.7f;
                        attackStunningMod = 1.3f;
                        stealthDamageMod = 2;
                        anim.SetTrigger("ArchStr");
                    }
                    else
                    {
                        NoMana();
                    }
                    break;
                case 14:
                    if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        // A piercing shot: each arrow can hit two targets at 80% damage.
                        attackDamageMod = 0.8f;
                        arrowThroughs = 2;
                        anim.SetTrigger("ArchStr");
                    }
                    else
                    {
                        NoMana();
                    }
                    break;

                //WIZARD
                case 18:
                    // Wizard indexes only start animations. WizEvent applies the chosen spell when
                    // called with the matching slot.
                    anim.SetTrigger("WizAtckSpd");
                    break;
                case 19:
                    anim.SetTrigger("WizAtckSpd");
                    break;
                case 20:
                    anim.SetTrigger("WizAtckSpd");
                    break;
                case 21:
                    anim.SetTrigger("WizStr");
                    break;
                case 22:
                    anim.SetTrigger("WizStr");
                    break;
                case 23:
                    anim.SetTrigger("WizStr");
                    break;
                //HUNTER
                case 27:
                    // Hunter melee hits scale 5% or 3% per level. Index 29 also widens the hit
                    // radius: level 10 gives 1.5 times damage and 1.45 times radius.
                    attackDamageMod = 1 + 0.05f * huntSpAtck1;
                    anim.SetTrigger("attackForward");
                    break;
                case 28:
                    attackDamageMod = 1 + 0.03f * huntSpAtck2;
                    anim.SetTrigger("attackForward");
                    break;
                case 29:
                    attackDamageMod = 1 + 0.05f * huntSpAtck3;
                    rangeMod = 1.15f + 0.03f * huntSpAtck3;
                    anim.SetTrigger("AttackStr");
                    break;
                case 30:
                    anim.SetTrigger("Arch");
                    break;
                case 31:
                    anim.SetTrigger("ArchStr");
                    break;
                case 32:
                    anim.SetTrigger("Arch");
                    break;
                //BERSERKER
                case 36:
                    // The slow chance is read later by AttackEvent: level 5 gives 1.25 times
                    // damage and a 0.30 chance.
                    attackDamageMod = 1 + 0.05f * bersSpAtck1;
                    slowlyChance = 0.15f + 0.03f * bersSpAtck1;
                    anim.SetTrigger("Attack");
                    break;
                case 37:
                    attackDamageMod = 1 + 0.04f * bersSpAtck2;
                    defenceDebuffChance = 0.15f + 0.03f * bersSpAtck2;
                    anim.SetTrigger("Attack");
                    break;
                case 38:
                    attackDamageMod = 1 + 0.06f * bersSpAtck3;
                    anim.SetTrigger("Attack");
                    break;
                case 39:
                    // The spin starts at once and not through the animator; its own coroutine pays
                    // for it.
                    BersRotateAttackLoop(true);
                    break;
                case 40:
                    // The same trigger is used by the archer's stealth press in ArchSpecial.
                    anim.SetTrigger("DarkOn");
                    break;
                case 41:
                    attackSpeedMod = 0.8f;
                    // A slower heavy swing: level 5 gives 1.5 times damage and 1.18 times radius.
                    attackDamageMod = 1.25f + 0.05f * bersStrAtck3;
                    rangeMod = 1.08f + 0.02f * bersStrAtck3;
                    anim.SetTrigger("AttackStr");
                    break;

                //NECROMANCER
                case 45:
                    // Index 47 reads the same necrSpAtck1 level as index 45, at 3% instead of 2%
                    // per level.
                    attackDamageMod = 1 + 0.02f * necrSpAtck1;
                    anim.SetTrigger("WizAtckSpd");
                    break;

                case 47:
                    attackDamageMod = 1 + 0.03f * necrSpAtck1;
                    anim.SetTrigger("WizAtckSpd");
                    break;
            }

            // The cooldown starts on every call that passed the gate, including calls that ended
            // in NoMana or matched no case.
            nextAttack = Time.time + _creature.attackCD;
        }
    }

    public void PlayBowSFX()
    {
        _creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
    }

    /// <summary>
    /// The Animator "Block" flag is what Move and AttackEvent read to slow the blocker and cut its
    /// damage. The warrior's block buff is added on press only; this method does not remove it on
    /// release.
    /// </summary>
    public void Block(bool press)
    {
        anim.SetBool("Block", press);
        if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
        {
            switch (warriorSkill_Special)
            {
                case WarriorSkillsSpecial.spec1_block:
                    if (press) _creature.AddEffect(shield_Mirror);
                    break;
                case WarriorSkillsSpecial.spec2_getPain:
                    if (press) _creature.AddEffect(shield_PushOnDamage);
                    break;
                case WarriorSkillsSpecial.spec3_hollowBlock:
                    if (press) _creature.AddEffect(shield_UndeadStun);
                    break;
            }

            // Raising the shield also recalls a shield that is in flight.
            if (shieldThrowTemp)
            {
                ShieldThrowReturns();
            }
        }
    }

    /// <summary>
    /// Every branch acts only on press. AttackEvent and ArchEvent call this with false, which
    /// leaves all three skills untouched.
    /// </summary>
    public void ArchSpecial(bool press)
    {
        if (archerSkill_Special == ArcherSkillsSpecial.stealth)
        {
            if (press)
            {
                // Pressing stealth slows to 0.2 at once. ChangeAlpha later sets its own stealth
                // speed when it switches stealth on.
                speed_mod = 0.2f;
                anim.SetTrigger("DarkOn");
            }
        }
        else if (archerSkill_Special == ArcherSkillsSpecial.roll)
        {
            if (press)
            {
                anim.SetTrigger("BackRoll");
            }
        }
        else if (archerSkill_Special == ArcherSkillsSpecial.explosion)
        {
            if (press)
            {
                anim.SetTrigger("ArchExpl");
            }
        }
    }

    IEnumerator StealthTimeOut()
    {
        yield return new WaitForSeconds(0.15f);
        stealth = false;
    }

    /// <summary>
    /// index 0 is the archer's explosion with a smoke cloud. Other indexes skip the cost and cloud
    /// but still hit. The entry check uses the single price even though 2 times the price is spent,
    /// so stamina can run down to 0.
    /// </summary>
    public void ExplosionEvent(int index)
    {
        if (_creature.ST_cur < _creature.attackSTPrice)
        {
            NoMana();
            return;
        }

        // Non-Character creatures also take the archer branch. Only index 0 pays twice the price,
        // spawns the smoke cloud and uses the reduced stunning of 0.35; other indexes hit with
        // full stunning and no cost.
        if (!(_creature is Character) || ((Character)_creature).charClass == CharacterClasses.ARCHER)
        {
            float stunningMod = 1;
            if (index == 0)
            {
                _creature.ST_cur -= _creature.attackSTPrice * 2f;
                Instantiate(ExplClouds, myTransform.position, Quaternion.identity);
                stunningMod = 0.35f;
            }

            // No layer mask and no line-of-sight check: every enemy Creature within the radius is
            // hit. explRadius 1.5 at level 10 gives 2.25.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(myTransform.position, explRadius * (1 + 0.05f * archSpec2));
            foreach (Collider2D coll in colliders)
            {
                if (coll.GetComponent<Creature>())
                {
                    Creature creature = coll.GetComponent<Creature>();
                    if (creature.faction != _creature.faction)
                    {
                        creature.stunningMod = stunningMod;
                        // Flat damage of 0.5 + 0.05 per level: level 10 deals 1.0 and passes the
                        // crit flag as true.
                        creature.SetDamage(0.5f + (archSpec2 * 0.05f), 1, false, this, true, false);
                        // Stun chance is level / 40 (level 10 gives 25%), and bosses are never
                        // stunned.
                        if (Random.value < archSpec2 / 40f)
                        {
                            if(!(creature is Mob) || ((Mob)creature).mobPriority != Mob.MobPriority.boss)
                                creature.AddEffect(_creature.stuning);
                        }
                    }
                }
            }
        }
        else if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
        {
            {
                // The warrior shockwave: a stamina cost of twice the price, a cloud that is
                // removed after 1 s, and a radius of 1.5 × explRadius.
                _creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);

                _creature.ST_cur -= _creature.attackSTPrice * 2f;
                Destroy(Instantiate(ExplClouds, myTransform.position, Quaternion.identity), 1);
                float damagePercent = 0.01f + Mathf.FloorToInt((warStrAtck2) / 5f) / 2f;
                Collider2D[] colliders = Physics2D.OverlapCircleAll(myTransform.position, explRadius * 1.5f);
                foreach (Collider2D coll in colliders)
                {
                    // Unlike the archer branch, line of sight is checked before a Creature or
                    // Container is touched, and only lockable enemies are hit.
                    if (coll.GetComponent<Creature>() && !ObstacleToTarget(coll.transform.position))
                    {
                        Creature creature = coll.GetComponent<Creature>();
                        if (creature.faction != _creature.faction)
                        {
                            if (creature.lockAsTarget)
                            {
                                // Damage is a share of the victim's own max HP, so it grows with
                                // the victim and not with the caster's stats.
                                creature.SetDamage(creature.HP_max * damagePercent, 1, false, this, true, false);
                                // Stun chance is 0.2 + 0.01 per level (level 10 gives 30%). Bosses
                                // are excluded, and each hit enemy is also knocked back through
                                // its own controller.
                                if (Random.value < 0.2f + warStrAtck2 * 0.01f)
                                {
                                    if (!(creature is Mob) || ((Mob)creature).mobPriority != Mob.MobPriority.boss)
                                        creature.AddEffect(_creature.stuning);
                                }
                                creature.ctrl.PushMe(70);
                            }
                        }
                    }
                    else if (coll.GetComponent<Container>() && !ObstacleToTarget(coll.transform.position))
                    {
                        coll.GetComponent<Container>().SetDamage(0.5f);
                    }
                }
            }
        }

    }

    /// <summary>
    /// The berserker reuses this entry point for its dash and returns at once. For other classes it
    /// flips stealth, and the flag is toggled only at the end.
    /// </summary>
    public void ChangeAlpha()
    {
        // The cast assumes _creature is a Character, so this path is meant for player-class
        // creatures.
        if (((Character)_creature).charClass == CharacterClasses.BERSERKER)
        {
            BersMoveToTargetAttack();
            return;
        }

        if (!stealth)
        {
            // Entering stealth drops the torch buff first.
            if (_creature.BuffsContainsType(BuffTypes.GetWeapon_Torch))
            {
                _creature.RemoveEffect(BuffTypes.GetWeapon_Torch);
            }

            // Every child sprite except the one named "ShieldEffect" becomes 30% opaque, so the
            // shield visual stays fully visible.
            SpriteRenderer[] renderers = transform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer s in renderers)
            {
                if (s.gameObject.name != "ShieldEffect")
                    s.color = new Color(1f, 1f, 1f, 0.3f);
            }

            // Stealth movement speed is 0.35 + 0.03 per level: level 10 gives 0.65.
            speed_mod = 0.35f + 0.03f * archSpec1;
            // Each mob that currently has a target and has no line of sight to this creature loses
            // that target with a chance of 0.23 + 0.02 per level (level 10 gives 43%), stops, and
            // has "Walk" invoked one second later.
            foreach (GameObject g in GameManager.Instance.mobsGo)
            {
                if (Random.value < (0.23f + archSpec1 * 0.02f) && g.GetComponent<AIController>()._target != null && ObstacleToTarget(g.transform.position))
                {
                    g.GetComponent<AIController>()._target = null;
                    g.GetComponent<AIController>().rigid.velocity = Vector2.zero;
                    g.GetComponent<AIController>().Invoke("Walk", 1);
                }
            }
        }
        else
        {
            // Leaving stealth restores full opacity, except on the shield effect, which was never
            // faded, and resets speed to 1.
            SpriteRenderer[] renderers = transform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer s in renderers)
            {
                if (s.gameObject.name != "ShieldEffect")
                    s.color = new Color(1f, 1f, 1f, 1f);
            }

            speed_mod = 1;
        }

        stealth = !stealth;
    }

    /// <summary>
    /// Unlike ChangeAlpha, this resets every child sprite, including "ShieldEffect". Speed is
    /// restored only if stealth was on, so a non-stealth speed_mod is not overwritten.
    /// </summary>
    public void AlphaOff()
    {
        SpriteRenderer[] renderers = transform.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer s in renderers)
        {
            s.color = new Color(1f, 1f, 1f, 1f);
        }

        if(stealth)
        {
            speed_mod = 1;
            stealth = false;
        }
    }

    /// <summary>
    /// Melee hit in a circle ahead of the attacker. mod above 1 marks a strong, crit-flagged hit
    /// with a wider radius and a stamina cost of price × mod; mod 1 costs a flat 3. Stamina is paid
    /// even when nothing is hit.
    /// </summary>
    public void AttackEvent(float mod = 1)
    {
        // Centre = position + facing × attackDistance × attackDistanceMod; radius = attackRange ×
        // rangeMod × mod. With attackRange 1, rangeMod 1.15 and mod 1 the radius is 1.15.
        Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position + myTransform.right * _creature.attackDistance * attackDistanceMod, _creature.attackRange * rangeMod * mod, targets);

        bool isCrit = mod > 1;

        // While blocking, damage drops to one eighth. The cut is written into attackDamageMod, so
        // it lasts until the next Attack resets that field.
        if (anim.GetBool("Block")) attackDamageMod *= 0.125f;

        if (_creature.SFX)
        {
            if (_creature.HitSound.Length > 0)
            {
                _creature.SFX.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)], _creature.SFX.transform.position);
            }
            else if (_creature.HitSound.Length > 0)
            {
                _creature.SFX.PlaySFX(_creature.HitSound[0], _creature.SFX.transform.position);
            }
        }

        // A strong hit with mod 1.5 and a price of 6 costs 9 stamina.
        if (mod > 1)
            _creature.ST_cur -= _creature.attackSTPrice * mod;
        else
            _creature.ST_cur -= 3;

        if (colls.Length > 0)
        {
            for (int i = 0; i < colls.Length; i++)
            {
                if (colls[i].GetComponent<Creature>())
                {
                    Creature victim = colls[i].GetComponent<Creature>();
                    if (victim.faction != _creature.faction)
                    {
                        // Each enemy victim is hit only with a clear line of sight. stunningMod is
                        // set on the victim before SetDamage so the damage call sees this attack's
                        // stun strength.
                        if (!ObstacleToTarget(victim.transform.position))
                        {
                            victim.stunningMod = attackStunningMod;
                            float raceMod = 0f;

                            // Behaviour-driven extras for AI attackers: poison on every hit, a 5%
                            // chance for the melee debuff, and life or stamina steal.
                            if (this is AIController)
                            {
                                if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                                {
                                    victim.AddPoison(AttackDebuff);
                                }
                                if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.MELEE_ATTACK_DEBUFF) && Random.value < 0.05f)
                                {
                                    victim.AddEffect(AttackDebuff);
                                }
                                if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE))
                                {
                                    if (_creature.HP_cur < _creature.HP_max)
                                    {
                                        // Vampire mobs heal half their Damage per victim hit.
                                        _creature.HP_cur += _creature.Damage / 2;
                                        _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(_creature.Damage / 2), Color.green, 1);
                                    }
                                }
                                if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE_MP))
                                {
                                    // Stamina steal moves Damage / 2 from the victim to the
                                    // attacker, but only while the attacker is below max stamina.
                                    if (_creature.ST_cur < _creature.ST_max)
                                    {
                                        _creature.ST_cur += _creature.Damage / 2;
                                        _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(_creature.Damage / 2), Color.blue, 1);
                                        victim.ST_cur -= _creature.Damage / 2;
                                    }
                                }
                            }

                            // Class on-hit effects apply only to normal hits (mod 1) by
                            // Characters.
                            if (mod == 1 && _creature is Character)
                            {
                                if (((Character)_creature).charClass == CharacterClasses.BERSERKER)
                                {
                                    if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckStun)
                                    {
                                        // Uses the chance that Attack case 36 stored: 0.15 + 0.03
                                        // per level.
                                        if (Random.value <= slowlyChance)
                                        {
                                            victim.AddEffect(SlowlyDebuff);
                                        }
                                    }
                                    else if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckDefence)
                                    {
                                        if (Random.value <= defenceDebuffChance)
                                        {
                                            victim.AddEffect(hunterSignDebuff);
                                        }
                                    }
                                    else if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckBloodMP)
                                    {
                                        // Stamina refund when the hit would leave the victim at 1
                                        // HP or less: ceil((Damage + WeaponDamage) ×
                                        // attackDamageMod × (0.05 + 0.02 × level)). With Damage
                                        // 20, weapon 10, mod 1.2 and level 5 that is ceil(36 ×
                                        // 0.15) = ceil(5.4) = 6.
                                        if ((_creature.Damage + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * attackDamageMod >= victim.HP_cur - 1)
                                        {
                                            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + Mathf.CeilToInt((_creature.Damage * attackDamageMod + ((Character)_creature).WeaponDamage) * (0.05f + 0.02f * bersSpAtck3)).ToString("F1"), Color.blue, 1);

                                            _creature.ST_cur += Mathf.CeilToInt((_creature.Damage + ((Character)_creature).WeaponDamage) * attackDamageMod * (0.05f + 0.02f * bersSpAtck3));
                                        }
                                    }
                                }
                                else if (((Character)_creature).charClass == CharacterClasses.WARRIOR)
                                {
                                    if (warriorSkill_Speed == WarriorSkillsSpeed.spd1_Humanoid && victim is Mob && ((Mob)victim).mobClass == Mob.MobClassess.humanoid)
                                    {
                                        // The race bonuses add to attackDamageMod for this victim
                                        // only. Example: three humanoids get +0.25 each.
                                        raceMod = 0.25f;
                                    }
                                    else if (warriorSkill_Speed == WarriorSkillsSpeed.spd2_Undead && victim is Mob)
                                    {
                                        if (((Mob)victim).mobClass == Mob.MobClassess.undead || ((Mob)victim).mobClass == Mob.MobClassess.demon)
                                        {
                                            raceMod = 0.1f;
                                        }
                                    }
                                    else if (warriorSkill_Speed == WarriorSkillsSpeed.spd3_Blood && Random.value < 0.15f + 0.01f * warSpAtck3)
                                    {
                                        // Bleed chance is 0.15 + 0.01 per level. A new Debuff is
                                        // built from the template with a value of 25% of Damage,
                                        // so the template keeps its own value.
                                        Debuff debuff = new Debuff(BloodDebuff);
                                        debuff.value = _creature.Damage * 0.25f;
                                        victim.AddEffect(debuff);
                                    }
                                }
                            }

                            // The combined list is a new list, so adding the shield's effects does
                            // not change the weapon's own list. Without a shield the weapon's list
                            // is passed as it is.
                            List<ItemEffectWeapon> effects = null;
                            if (_creature is Character && ((Character)_creature).Weapon)
                            {
                                if (((Character)_creature).ShieldWeapon)
                                {
                                    effects = new List<ItemEffectWeapon>(((Character)_creature).Weapon.effects.Count + ((Character)_creature).ShieldWeapon.effects.Count);
                                    effects.AddRange(((Character)_creature).Weapon.effects);
                                    effects.AddRange(((Character)_creature).ShieldWeapon.effects);
                                }
                                else
                                {
                                    effects = ((Character)_creature).Weapon.effects;
                                }
                            }

                            // Hunter execute: victims at or below 30% of max HP (30 of 100) get
                            // crit chance + 20 + level, but no race bonus.
                            if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.HUNTER && hunterSkill_Speed == HunterSkillsSpeed.huntAtckRange && victim.HP_cur <= victim.HP_max * 0.3f)
                            {
                                victim.SetDamage((_creature.Damage + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * attackDamageMod, ((Character)_creature).CriticalChance + 20 + huntSpAtck3, false, this, isCrit, false, null, effects);
                            }
                            else
                            {
                                // The crit chance falls back to 5 for mobs above normal priority
                                // and 1 for normal mobs.
                                victim.SetDamage((_creature.Damage + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * (attackDamageMod + raceMod), _creature is Character ? ((Character)_creature).CriticalChance : _creature is Mob && ((Mob)_creature).mobPriority != Mob.MobPriority.normal ? 5 : 1, false, this, isCrit, false, null, effects);
                            }

                            // The stun is applied after the damage and never to bosses.
                            if (stunAttack)
                            {
                                if (!(victim is Mob) || ((Mob)victim).mobPriority != Mob.MobPriority.boss)
                                    victim.AddEffect(_creature.stuning);
                            }
                        }
                    }
                }
                else if (colls[i].GetComponent<Container>() && !ObstacleToTarget(colls[i].transform.position))
                {
                    // Containers in sight take 1 damage. A destroyContainers effect on either the
                    // weapon or the shield is passed along, and so is whether the attacker is AI.
                    if (_creature is Character && ((Character)_creature).Weapon)
                    {
                        bool destroyContainers = Creature.WeaponEffects_Contains(((Character)_creature).Weapon.effects, WeaponEffects.destroyContainers) || (((Character)_creature).ShieldWeapon && Creature.WeaponEffects_Contains(((Character)_creature).ShieldWeapon.effects, WeaponEffects.destroyContainers));
                        colls[i].GetComponent<Container>().SetDamage(1, this is AIController, destroyContainers);
                    }
                    else
                    {
                        colls[i].GetComponent<Container>().SetDamage(1, this is AIController);
                    }
                }
            }
        }

        ArchSpecial(false);
    }

    /// <summary>
    /// Fires the bow or throw shot. mod above 1 is a strong shot that costs price × mod and gains
    /// skill bonuses; mod 1 costs 3. The resulting damage is then split by multiArch and sent to
    /// one of the four spawn patterns.
    /// </summary>
    public void ArchEvent(float mod = 1)
    {
        if (stealth)
        {
            // Firing from stealth breaks it 0.35 s later.
            Invoke("AlphaOff", 0.35f);
        }

        float attackDamageNow = 0;
        if (mod > 1)
        {
            _creature.ST_cur -= _creature.attackSTPrice * mod;
            if (this is PlayerController)
            {
                if (((Character)_creature).charClass == CharacterClasses.ARCHER)
                {
                    if (archerSkill_Strength == ArcherSkillsStrength.strengthArchMain)
                    {
                        // Archer strong-shot bonuses add to mod itself: archStrAtck1 10 turns mod
                        // 1.5 into 2.0, and damage is (Damage + WeaponDamage) × mod.
                        mod += 0.05f * archStrAtck1;
                    }
                    else if (archerSkill_Strength == ArcherSkillsStrength.stealthArchAttack)
                    {
                        mod += 0.03f * archStrAtck2;
                        // archStrAtck2 is a float, so this adds half the level exactly: level 10
                        // adds 5 to stealthDamageMod, which carries over to later shots.
                        stealthDamageMod += archStrAtck2 / 2;
                    }
                    else
                    {
                        mod += 0.03f * archStrAtck3;
                        // The int cast floors half the level: level 5 adds 2 extra pierces.
                        arrowThroughs += (int)(archStrAtck3 / 2);
                    }
                    attackDamageNow = (_creature.Damage + ((Character)_creature).WeaponDamage) * mod;
                }
                else if (((Character)_creature).charClass == CharacterClasses.HUNTER)
                {
                    if (hunterSkill_Strength == HunterSkillsStrength.huntArchMulti)
                    {
                        // The hunter volley has already paid the strong-shot stamina above and
                        // returns here; the coroutine spawns its own arrows.
                        StartCoroutine(HUNTER_MultiArch(2 + Mathf.FloorToInt(huntStrAtck2 / 8)));
                        return;
                    }
                    else
                    {
                        // The hunter's strong shot deals 60% of Damage plus the armor of its
                        // Shield slot.
                        attackDamageNow = _creature.Damage * 0.6f + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0);
                    }
                }
            }
            else
            {
                // Non-player strong shots deal 80% of Damage. AI hunters with MULTIARCH_HUNTER
                // switch to the volley coroutine and use their serialized huntStrAtck2.
                attackDamageNow = _creature.Damage * 0.8f;

                if (this is AIController && ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.MULTIARCH_HUNTER))
                {
                    StartCoroutine(HUNTER_MultiArch(2 + Mathf.FloorToInt(huntStrAtck2 / 8)));
                    return;
                }
            }
        }
        else
        {
            // Normal shots cost a flat 3 stamina.
            _creature.ST_cur -= 3;
            if (this is PlayerController)
            {
                if (((Character)_creature).charClass == CharacterClasses.ARCHER)
                {
                    if (archerSkill_Speed == ArcherSkillsSpeed.speedArchMain)
                    {
                        mod += 0.05f * archSpAtck1;
                    }
                    else if (archerSkill_Speed == ArcherSkillsSpeed.speedArchNoStunAttack)
                    {
                        mod += 0.03f * archSpAtck2;
                    }
                    else
                    {
                        mod += 0.03f * archSpAtck3;
                    }
                    // Weapon damage is added after the mod here, not multiplied: Damage 10, level
                    // 10 (mod 1.5) and weapon 4 give 19.
                    attackDamageNow = (_creature.Damage * mod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0));
                }
                else
                {
                    // Non-archer players, for example a warrior or a hunter, deal Damage plus the
                    // armor of their Shield slot.
                    attackDamageNow = (_creature.Damage + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0));
                }
            }
            else
            {
                attackDamageNow = (_creature.Damage * mod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0));
            }
        }

        // Volley arrows each deal (1 - multiArch / 12) of the base: 3 arrows 0.75, 5 arrows about
        // 0.58, 7 arrows about 0.42.
        if (multiArch > 1)
        {
            attackDamageNow *= 1 - (multiArch / 12f);
        }

        // Projectiles start 1/8 unit ahead along the facing.
        Vector2 hitPos = myTransform.position + myTransform.right / 8;
        GameObject arrowInstance;
        ArrowController arrow;

        // isCrit is judged on mod after the skill bonuses added above.
        bool isCrit = mod > 1;

        // Single-shot path. A player hunter with a stun or main skill spawns a hunter arrow here.
        if (multiArch == 1)
        {
            // A hunter with the stun skill spawns the slowing arrow: damage × (1 + 0.025 per
            // level). The arrow's debuff is copied so the prefab keeps its own, its chance rises
            // by the level, and its value falls by 0.01 per level.
            if (this is PlayerController && ((Character)_creature).charClass == CharacterClasses.HUNTER)
            {
                if (hunterSkill_Strength == HunterSkillsStrength.huntArchStun)
                {
                    attackDamageNow *= 1 + 0.025f * huntStrAtck3;

                    arrowInstance = Instantiate(arrowGoSlowly, hitPos, Quaternion.identity);
                    arrow = arrowInstance.GetComponent<ArrowController>();
                    arrow.Init(myTransform.right, _creature.faction, attackDamageNow * attackDamageMod, attackStunningMod, arrowThroughs, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 0, 1, GameManager.Instance.SFX, isCrit, this);
                    arrow.debuff = new Debuff(arrow.debuff);
                    arrow.debuffChance += huntStrAtck3;
                    arrow.debuff.value -= huntStrAtck3 * 0.01f;
                }
                else if (hunterSkill_Strength == HunterSkillsStrength.huntArchMain)
                {
                    // A hunter with the main skill gains 3% damage per level and carries the
                    // weapon's effects.
                    attackDamageNow *= 1 + 0.03f * huntStrAtck1;

                    arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
                    arrow = arrowInstance.GetComponent<ArrowController>();
                    arrow.Init(myTransform.right, _creature.faction, attackDamageNow * attackDamageMod, attackStunningMod, arrowThroughs, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 0, 1, GameManager.Instance.SFX, isCrit, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                }
            }

            else if (this is PlayerController && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
            {
                // A warrior throws the shield: Damage plus armor × (0.1 + 0.02 per level), so
                // armor 50 at level 10 adds 15. The right-hand sprite is hidden until
                // ShieldThrowGet; pierce and the bounce-like last count are both 1 + floor(level /
                // 4).
                attackDamageNow = _creature.Damage + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor * (0.1f + 0.02f * warStrAtck3) : 0);
                shieldThrowTemp = Instantiate(arrowGo, hitPos, Quaternion.identity).GetComponent<ArrowController>();
                shieldThrowTemp.debuffChance = 10 + 1 * warStrAtck3;
                ((Character)_creature).RightHandSprite.color = Color.clear;
                shieldThrowTemp.Init(myTransform.right, _creature.faction, attackDamageNow * attackDamageMod, attackStunningMod, 1 + Mathf.FloorToInt(warStrAtck3 / 4), _creature is Character ? ((Character)_creature).CriticalChance : 1, 1, 2, 1 + Mathf.FloorToInt(warStrAtck3 / 4), GameManager.Instance.SFX, isCrit, this);
            }
            else
            {
                // The default single arrow carries attackDamageMod, stunning, pierce, crit chance,
                // the stealth bonus and weapon effects.
                arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
                arrow = arrowInstance.GetComponent<ArrowController>();
                arrow.Init(myTransform.right, _creature.faction, attackDamageNow * attackDamageMod, attackStunningMod, arrowThroughs, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 0, 1, GameManager.Instance.SFX, isCrit, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            }
        }
        else if (multiArch == 3)
        {
            // Volley arrows ignore attackDamageMod, stun, crit chance and stealth bonus. Each uses
            // base attackDamageNow with neutral modifiers and no crit. Side arrows fan out by
            // adding fractions of the up vector to the direction.
            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right - myTransform.up / 3, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right + myTransform.up / 3, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
        }
        else if (multiArch == 7)
        {
            // Seven arrows spread by ±up/5, ±up/3.5 and ±up/2 around the facing.
            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(transform.right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right - myTransform.up / 5, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right + myTransform.up / 5, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right + myTransform.up / 3.5f, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right - myTransform.up / 3.5f, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right - myTransform.up / 2, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right + myTransform.up / 2, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

        }
        else if (multiArch == 5)
        {
            // Five arrows spread by ±up/4 and ±up/2 around the facing.
            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right - myTransform.up / 4, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right + myTransform.up / 4, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right + myTransform.up / 2, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

            arrowInstance = Instantiate(arrowGo, hitPos, Quaternion.identity);
            arrow = arrowInstance.GetComponent<ArrowController>();
            arrow.Init(myTransform.right - myTransform.up / 2, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
        }

        ArchSpecial(false);
    }

    /// <summary>
    /// Calls Init on the thrown shield again with a zero direction and zero stats. shieldThrowTemp
    /// stays set until ShieldThrowGet clears it, so repeated recalls just call Init again.
    /// </summary>
    public void ShieldThrowReturns()
    {
        if (shieldThrowTemp)
        {
            shieldThrowTemp.Init(Vector3.zero, c.Factions.Human, 0, 0, 0, 0, 0, 0, 0, null, false, this);
        }
    }

    /// <summary>
    /// Restores the hidden hand sprite and destroys the returned shield. Clearing the field lets
    /// case 5 throw again.
    /// </summary>
    public void ShieldThrowGet()
    {
        if (shieldThrowTemp)
        {
            ((Character)_creature).RightHandSprite.color = Color.white;
            Destroy(shieldThrowTemp.gameObject);
            shieldThrowTemp = null;
        }
    }

    /// <summary>
    /// Fires count arrows 0.14 s apart along the facing taken at the start. Damage starts at Damage
    /// (plus Shield armor for the player) × (1 + 0.02 per level) and halves per arrow: 20, 10, 5
    /// for three arrows. Each arrow crits on a coin flip.
    /// </summary>
    IEnumerator HUNTER_MultiArch(int count)
    {
        float attackDamageNow = _creature.Damage;
        if (this is PlayerController)
        {
            attackDamageNow += (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0);
        }

        attackDamageNow *= 1 + 0.02f * huntStrAtck2;

        Vector2 right = myTransform.right;
        while (count > 0)
        {
            ArrowController arrow = Instantiate(arrowGo, myTransform.position + myTransform.right / 8, Quaternion.identity).GetComponent<ArrowController>();

            arrow.Init(right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, Random.value < 0.5f, this);

            attackDamageNow /= 2;
            // staing 0 freezes movement, turning and new attacks for the whole volley. It is set
            // back to 1 when the volley ends.
            staing = 0;
            count--;

            yield return new WaitForSeconds(0.14f);
        }

        staing = 1;
    }

    /// <summary>
    /// Backward dodge. A speed of 0 is ignored, and a hunter is redirected to the forward roll.
    /// Others need at least one price of stamina and pay it.
    /// </summary>
    public void BackRollEvent(float speed)
    {
        if (speed == 0)
            return;

        if (((Character)_creature).charClass == CharacterClasses.HUNTER)
        {
            FrontRollEvent(speed);
        }
        else if (_creature.ST_cur >= _creature.attackSTPrice)
        {
            // Roll distance grows 6% per level: 2 at level 5 becomes 2.6.
            speed *= 1 + 0.06f * archSpec3;

            _creature.ST_cur -= _creature.attackSTPrice;

            Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 2f);

            RaycastHit2D wall;
            // If a wall lies within the roll, the distance is cut to the hit point plus half a
            // unit back toward the front, so the roll stops short of the wall.
            if((wall = Physics2D.Raycast(myTransform.position, -myTransform.right, speed, obstaclesLayer)))
            {
                speed = Vector2.Distance(myTransform.position, wall.point + (Vector2)myTransform.right / 2);
            }

            // Translate uses local space, so -right moves backward relative to the facing.
            myTransform.Translate(-Vector2.right * speed);

            Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 0.5f);
        }
        else
        {
            NoMana();
        }
    }

    /// <summary>
    /// Hunter thrust: one ray of length 2 × attackDistance along the facing hits every target on
    /// the mask, each checked for line of sight, for a flat 3 stamina.
    /// </summary>
    public void HunterAttack()
    {
        if (_creature.HitSound.Length > 0)
        {
            _creature.SFX.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)], _creature.SFX.transform.position);
        }
        else if (_creature.HitSound.Length > 0)
        {
            _creature.SFX.PlaySFX(_creature.HitSound[0], _creature.SFX.transform.position);
        }

        _creature.ST_cur -= 3;

        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, transform.right, _creature.attackDistance * 2, targets);

        for (int i = 0; i < hits.Length; i++)
        {
            Debug.DrawRay(transform.position, transform.right);
            if (hits[i].transform.GetComponent<Creature>() && !ObstacleToTarget(hits[i].transform.position))
            {
                Creature creature = hits[i].transform.GetComponent<Creature>();
                if (creature.faction != _creature.faction)
                {
                    creature.stunningMod = attackStunningMod;

                    if (this is AIController && ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                    {
                        creature.AddPoison(AttackDebuff);
                    }
                    if (this is AIController && ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE))
                    {
                        if (_creature.HP_cur < _creature.HP_max)
                        {
                            _creature.HP_cur += _creature.Damage / 2;
                            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(_creature.Damage / 2), Color.green, 1);
                        }
                    }

                    // Damage = Damage × attackDamageMod, plus WeaponDamage for the player only.
                    float currentAttack = (_creature.Damage * attackDamageMod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0));

                    float random = Random.value;

                    if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.HUNTER && hunterSkill_Speed == HunterSkillsSpeed.huntAtckBlood)
                    {
                        // If the hit will kill, the hunter heals with a chance of 0.7 + 0.01 per
                        // level, by 20% + 1% per level of the victim's max HP: level 10 and a max
                        // of 50 give 15 HP at 80%. The check runs before SetDamage.
                        if (currentAttack >= creature.HP_cur && random < 0.7f + 0.01f * huntSpAtck2)
                        {
                            _creature.HP_cur += creature.HP_max * (0.2f + 0.01f * huntSpAtck2);
                            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(creature.HP_max * (0.2f + 0.01f * huntSpAtck2)), Color.green, 1);
                        }
                    }

                    if (stunAttack)
                    {
                        if (!(creature is Mob) || ((Mob)creature).mobPriority != Mob.MobPriority.boss)
                            creature.AddEffect(_creature.stuning);
                    }

                    // Hits here pass false as the crit flag; only the Character's crit chance
                    // applies.
                    creature.SetDamage(currentAttack, _creature is Character ? ((Character)_creature).CriticalChance : 1, false, this, false, false, null, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

                }
            }
            else if (hits[i].transform.GetComponent<Container>() && !ObstacleToTarget(hits[i].transform.position))
            {
                if (_creature is Character && ((Character)_creature).Weapon)
                {
                    bool destroyContainers = Creature.WeaponEffects_Contains(((Character)_creature).Weapon.effects, WeaponEffects.destroyContainers);
                    hits[i].transform.GetComponent<Container>().SetDamage(1, this is AIController, destroyContainers);
                }
                else
                {
                    hits[i].transform.GetComponent<Container>().SetDamage(1, this is AIController);
                }
            }
        }
    }

    /// <summary>
    /// Each hunter special only starts an animation; the effect comes from the method tied to that
    /// animation.
    /// </summary>
    public void HunterSpecial(bool press)
    {
        if (press)
        {
            if (hunterSkill_Special == HunterSkillsSpecial.huntSpecDefence)
            {
                anim.SetTrigger("BackRoll");
            }
            else if (hunterSkill_Special == HunterSkillsSpecial.huntSpecThrow)
            {
                anim.SetTrigger("knives360");
            }
            else if (hunterSkill_Special == HunterSkillsSpecial.huntSpecSign)
            {
                anim.SetTrigger("hunterSpec");
            }
        }
    }

    /// <summary>
    /// Shared entry for the third special. Berserker and necromancer are redirected first;
    /// otherwise the hunter's mark is applied around the caster.
    /// </summary>
    public void HunterSign()
    {
        if (((Character)_creature).charClass == CharacterClasses.BERSERKER)
        {
            BersSpec();
            return;
        }
        else if (((Character)_creature).charClass == CharacterClasses.NECROM)
        {
            Necr_StrAttack_RUNES();
            return;
        }

        // Radius 3 × (1 + 0.1 per level): level 5 gives 4.5. The debuff copy gains 0.03 value per
        // level.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 3f * (1 + huntSpec3 * 0.1f));
        Debuff _debuff = new Debuff(hunterSignDebuff);
        _debuff.value += huntSpec3 * 0.03f;

        for (int i = 0; i < colliders.Length; i++)
        {
            // Stamina is checked before each victim, so marking stops once it is used up.
            if (_creature.ST_cur <= 0)
                return;

            // Enemies that already carry this mark are skipped and cost nothing.
            if (colliders[i].GetComponent<Creature>() && colliders[i].GetComponent<Creature>().faction != _creature.faction && !colliders[i].GetComponent<Creature>().BuffsContains(_debuff))
            {
                if (!ObstacleToTarget(colliders[i].transform.position))
                {
                    _creature.ST_cur -= 3;
                    colliders[i].GetComponent<Creature>().AddEffect(_debuff);
                    // The sign effect is parented to the victim and removed when the mark's time
                    // runs out.
                    GameObject signParticle = Instantiate(hunterSignParticles, colliders[i].transform);
                    signParticle.transform.localScale = Vector3.one;
                    signParticle.transform.localPosition = Vector2.zero;
                    Destroy(signParticle, _debuff.time);
                }
            }
        }
    }

    /// <summary>
    /// Forward dash that hits on landing. It needs and pays one price of stamina and travels 6%
    /// farther per level.
    /// </summary>
    public void FrontRollEvent(float speed)
    {
        if (speed == 0)
            return;

        if (_creature.ST_cur >= _creature.attackSTPrice)
        {
            speed *= 1 + 0.06f * huntSpec1;
            _creature.ST_cur -= _creature.attackSTPrice;
            Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 2f);

            RaycastHit2D wall;
            if ((wall = Physics2D.Raycast(myTransform.position, myTransform.right, speed, obstaclesLayer)))
            {
                // A wall ahead cuts the dash to the hit point minus half a unit, keeping the
                // roller off the wall.
                speed = Vector2.Distance(myTransform.position, wall.point - (Vector2)myTransform.right / 2);
            }
            // With a current target the dash is clamped between 0.5 and the distance to it, so it
            // does not overshoot the target.
            if (target != null)
                speed = Mathf.Clamp(speed, 0.5f, Vector2.Distance(transform.position, target.position));

            myTransform.Translate(Vector2.right * speed);

            Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 0.5f);

            // Every enemy Creature within 1 + 0.05 per level of the landing point takes 0.5 + 0.1
            // per level, with no mask or line-of-sight check.
            Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position, 1 + 0.05f * huntSpec1);
            foreach (Collider2D coll in colls)
            {
                if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
                {
                    coll.GetComponent<Creature>().SetDamage(0.5f + 0.1f * huntSpec1, 1, false, this);
                }
            }
        }
        else
        {
            NoMana();
        }
    }

    /// <summary>
    /// Knife burst: the cost is paid without a stamina check, enemies within 1.2 take Damage × (0.5
    /// + 0.05 per level), and then knives fly outward at the same damage.
    /// </summary>
    public void ThrowKnives()
    {
        _creature.ST_cur -= _creature.attackSTPrice;

        float attackDamageNow = _creature.Damage * (0.5f + 0.05f * huntSpec2);

        Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position, 1.2f);
        foreach (Collider2D coll in colls)
        {
            if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
            {
                coll.GetComponent<Creature>().SetDamage(attackDamageNow, 1, false, this);
            }
        }

        Vector2 pos = myTransform.position;

        // knives = 3 + 0.4 per level picks a pattern of 3, 5, 7, 9 or 11 knives: level 6 gives
        // 5.4, so 5 knives; 7 knives from level 10, 9 from 15, 11 from 20.
        float knives = 3 + huntSpec2 * 0.4f;

        if (knives < 5)
        {
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(-myTransform.right - myTransform.up, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(-myTransform.right + myTransform.up, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
        }
        else if (knives < 7)
        {
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 1.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 1.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
        }
        else if (knives < 9)
        {
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 1.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 1.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
        }
        else if (knives < 11)
        {
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.up, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(-myTransform.up, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 1.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 1.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
        }
        else
        {
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.up, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init(-myTransform.up, _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 1.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 1.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
            Instantiate(arrowGoKnive, pos, Quaternion.identity).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 0.5f), _creature.faction, attackDamageNow, 1, 1, 1, 1, 0, 1, GameManager.Instance.SFX, false, this);
        }
    }

    #region BERSERKER
    /// <summary>
    /// Press starts the spin if more than 4 stamina is left; stamina regeneration is stopped and
    /// speed becomes 0.35 + 0.02 per level. Release undoes this only if the spin is still running.
    /// </summary>
    public void BersRotateAttackLoop(bool press)
    {
        if (press)
        {
            if (_creature.ST_cur <= 4)
            {
                NoMana();
                return;
            }

            _creature.ST_reg = 0;

            anim.SetBool("bersRotateLoop", true);
            speed_mod = 0.35f + 0.02f * bersStrAtck1;
            rotateAttackCor = BersRotateAttackCoroutine();

            StartCoroutine(rotateAttackCor);
        }
        else
        {
            if (rotateAttackCor != null)
            {
                _creature.ST_reg = 4;

                anim.SetBool("bersRotateLoop", false);
                speed_mod = 1;
                StopCoroutine(rotateAttackCor);
            }
        }
    }

    /// <summary>
    /// Every 0.3 s, every enemy within 1 unit takes Damage × attackDamageMod × (0.3 + 0.05 per
    /// level): 20 at level 4 gives 10. Each tick costs 4 × (1 - 0.02 per level), 3.2 at level 10.
    /// </summary>
    IEnumerator BersRotateAttackCoroutine()
    {
        while(true)
        {
            Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 1);
            foreach(Collider2D coll in colls)
            {
                if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
                {
                    Creature creature = coll.GetComponent<Creature>();
                    float BersRotateAttackDamage = _creature.Damage * attackDamageMod * (0.3f + 0.05f * bersStrAtck1);

                    creature.SetDamage(BersRotateAttackDamage, 1, this is AIController, this, false, false, null, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                }
                else if (coll.GetComponent<Container>())
                {
                    coll.GetComponent<Container>().SetDamage(1, this is AIController);
                }
            }

            _creature.ST_cur -= (4 * (1 - 0.02f * bersStrAtck1));

            // Running dry ends the spin from inside and clears the handle, so a later release
            // finds nothing to stop.
            if (_creature.ST_cur <= 0)
            {
                anim.SetBool("bersRotateLoop", false);
                _creature.ST_reg = 4;
                speed_mod = 1;
                NoMana();
                rotateAttackCor = null;
                break;
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Needs 7 stamina. A random enemy in line of sight within 4 × (1 + 0.05 per level) is chosen
    /// (6 at level 10). With none in range it returns without cost.
    /// </summary>
    void BersMoveToTargetAttack()
    {
        if (_creature.ST_cur < 7)
        {
            NoMana();
            return;
        }

        if (bersMoveToTargetCoroutine != null) StopCoroutine(bersMoveToTargetCoroutine);

        Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 4f * (1 + 0.05f * bersStrAtck2), targets);
        List<Collider2D> colliders = new List<Collider2D>(colls);

        if(colliders.Count > 0)
        {
            // Filtering runs backward so RemoveAt does not skip entries.
            for(int i = colliders.Count - 1; i >= 0; i--)
            {
                if (colliders[i] == null ||
                    !colliders[i].GetComponent<Creature>() ||
                    colliders[i].GetComponent<Creature>().faction == _creature.faction ||
                    ObstacleToTarget(colliders[i].transform.position))
                {
                    colliders.RemoveAt(i);
                }
            }
        }

        if (colliders.Count == 0)
            return;

        int index = Random.Range(0, colliders.Count);

        bersMoveToTargetCoroutine = BersMoveToTargetCoroutine(colliders[index].transform);
        StartCoroutine(bersMoveToTargetCoroutine);
    }

    IEnumerator BersMoveToTargetCoroutine(Transform target)
    {
        // The use button is hidden when the dash starts.
        GameManager.Instance.UseButton.gameObject.SetActive(false);

        BersMoveToTargetTrail.SetActive(true);

        Vector3 startPosition = transform.position;
        Vector3 direction = transform.right;
        float distance = Vector2.Distance(target.position, transform.position);

        Destroy(Instantiate(rollParticles, transform.position, transform.rotation), 1);

        // The own collider is off during the dash so the berserker passes through creatures on the
        // way.
        transform.GetComponent<Collider2D>().enabled = false;
        // The dash moves at 35 units per second until within about 0.22 units of the target, or
        // stops where it is if the target is destroyed mid-dash.
        while (target && (target.position - transform.position).sqrMagnitude > 0.05f)
        {
            transform.position = Vector2.MoveTowards(transform.position, target.position, Time.deltaTime * 35);
            yield return new WaitForEndOfFrame();
        }
        transform.GetComponent<Collider2D>().enabled = true;

        Debug.DrawRay(startPosition, direction, Color.red, 1f);
        // After arriving, a ray along the facing at dash start, as long as the starting distance,
        // hits every other enemy on the path for (Damage × mod + weapon) × (0.5 + 0.03 per level).
        // The dash target itself is excluded.
        RaycastHit2D[] hits = Physics2D.RaycastAll(startPosition, direction, distance, targets);
        foreach (RaycastHit2D hit in hits)
        {
            if(hit.transform != transform && hit.transform != target)
            {
                if (hit.transform.GetComponent<Creature>() && hit.transform.GetComponent<Creature>().faction != _creature.faction)
                {
                    Creature creature = hit.transform.GetComponent<Creature>();
                    float passDamage = (_creature.Damage * attackDamageMod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * (0.5f + 0.03f * bersStrAtck2);

                    creature.SetDamage(passDamage, 1, this is AIController, this, false);
                }
            }
        }

        Creature trueTarget = target ? target.GetComponent<Creature>() : null;
        // The target takes × (1 + 0.05 per level) with the crit flag set, if it still exists.
        // Stamina is paid only after the hits.
        float damage = (_creature.Damage * attackDamageMod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * (1 + 0.05f * bersStrAtck2);

        if (trueTarget)
            trueTarget.SetDamage(damage, 1, this is AIController, this, true, false, null, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

        Destroy(Instantiate(rollParticles, transform.position, transform.rotation), 1);

        _creature.ST_cur -= 7;

        bersMoveToTargetCoroutine = null;

        yield return new WaitForSeconds(0.2f);
        BersMoveToTargetTrail.SetActive(false);
    }

    public void CheckBerserkerSpecials(float hp_max)
    {
        _creature.CheckBerserkerSpecials(hp_max);
    }

    /// <summary>
    /// Heals ceil(hpMax × (0.05 + 0.01 per level)), doubled on a crit with chance 0.08 + 0.02 per
    /// level: hpMax 200 at level 5 heals 20, or 40 at an 18% chance.
    /// </summary>
    public void BersSpecAddHP(float hpMax)
    {
        int newHP = Mathf.CeilToInt(hpMax * (0.05f + bersSpec3 * 0.01f));
        bool crit = Random.value < 0.08f + bersSpec3 * 0.02f;

        _creature.HP_cur += crit ? newHP * 2 : newHP;
        _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + (crit ? newHP * 2 : newHP), Color.green, 1);
    }

    public void BersSpecFunction(bool press)
    {
        if (press)
        {
            anim.SetTrigger("hunterSpec");
        }
    }

    /// <summary>
    /// Needs more than 10 stamina but spends none. Each buff is a fresh copy of its template,
    /// scaled by level, with timeReal matched to the new time: Angry level 10 adds 0.1 value and 2
    /// s.
    /// </summary>
    void BersSpec()
    {
        if (_creature.ST_cur <= 10)
        {
            NoMana();
            return;
        }

        Buff _buff;

        switch (bersSkill_Special)
        {
            case BerserkerSkillsSpecial.bersSpecAngry:
                _buff = new Buff(BersRage);
                // Angry adds 0.01 value per level; Mad below adds 0.02; BloodHP only lengthens its
                // time, by 0.3 s per level.
                _buff.value = _buff.value + bersSpec1 * 0.01f;
                _buff.time += bersSpec1 * 0.2f;
                _buff.timeReal = _buff.time;
                _creature.AddEffect(_buff);
                break;
            case BerserkerSkillsSpecial.bersSpecMad:
                _buff = new Buff(BersCombatMad);
                _buff.value = _buff.value + bersSpec2 * 0.02f;
                _buff.time += bersSpec2 * 0.2f;
                _buff.timeReal = _buff.time;
                _creature.AddEffect(_buff);
                break;
            case BerserkerSkillsSpecial.bersSpecBloodHP:
                _buff = new Buff(BersVampHP);
                _buff.time += bersSpec3 * 0.3f;
                _buff.timeReal = _buff.time;
                _creature.AddEffect(_buff);
                break;
        }
    }
    #endregion

    #region WIZARD
    /// <summary>
    /// Applies the wizard-style spell for slot index. AI casters run their behaviour hooks instead,
    /// and necromancers use slots 0 and 2 for their own spells.
    /// </summary>
    public void WizEvent(int index)
    {
        // stMod is a stamina discount from the Shield's DamageDefence: a price of 5 and 0.2 give
        // 1, so spells costing (price - stMod) × n use 4 per unit.
        float stMod = 0;
        if(_creature is Character && _creature && ((Character)_creature).Shield != null)
        {
            stMod = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
        }

        if (this is AIController)
        {
            // AI casters with a magic behaviour run MagicEvent and show heal particles and sound;
            // RUN_ATTACK runs its own event. No stamina is spent in this branch.
            if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.USE_MAGIC_DEBUFF) ||
                ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.USE_MAGIC_BUFF))
            {
                ((AIController)this).MagicEvent();

                Destroy(Instantiate(healParticles, myTransform.position, Quaternion.identity), 2f);
                _creature.SFX.PlaySFX(_creature.WizHealSound, _creature.SFX.transform.position);
            }
            else if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.RUN_ATTACK))
            {
                ((AIController)this).RunAttackEvent();
            }
        }
        else if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.NECROM)
        {
            // Necromancer slot 0 costs 3 stamina with no check. Dark sphere tier: levels 0–9 use
            // the first arrow, 10–19 the second and 20 and above the third; damage is Damage × mod
            // × (1 + 0.02 per level) plus weapon, and debuff chance is 3 + 0.5 per level.
            if (index == 0)
            {
                if (NecroSPD == NecromSkillSpeed.necrSpdDefence)
                {
                    int attackArrow = 0;
                    if (necrSpAtck1 >= 20)
                    {
                        attackArrow = 2;
                    }
                    else if (necrSpAtck1 >= 10)
                    {
                        attackArrow = 1;
                    }

                    GameObject necroArrowGo = Instantiate(necroArrows[attackArrow], myTransform.position + myTransform.right / 2, Quaternion.identity);
                    ArrowController necroArrow = necroArrowGo.GetComponent<ArrowController>();
                    necroArrow.Init(myTransform.right, _creature.faction, _creature.Damage * attackDamageMod * (1 + 0.02f * necrSpAtck1) + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                    necroArrowGo.GetComponent<ArrowController>().debuffChance = 3 + 0.5f * necrSpAtck1;
                }
                else if (NecroSPD == NecromSkillSpeed.necrSpdSoul)
                {
                    // Soul shots deal 3% more per level. Exactly level 25 adds two souls at ±0.15
                    // up; levels 12–24 add one with a random spread of up to ±0.3.
                    ArrowController soul = Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponentInChildren<ArrowController>();

                    soul.Init(myTransform.right, _creature.faction, _creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

                    if(necrSpAtck3 == 25)
                    {
                        soul = Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponentInChildren<ArrowController>();
                        soul.Init(myTransform.right + myTransform.up * 0.15f, _creature.faction, _creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                        soul = Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponentInChildren<ArrowController>();
                        soul.Init(myTransform.right - myTransform.up * 0.15f, _creature.faction, _creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                    }
                    else if(necrSpAtck3 >= 12)
                    {
                        soul = Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponentInChildren<ArrowController>();
                        soul.Init(myTransform.right + myTransform.up * Random.Range(-0.1f, 0.1f) * 3, _creature.faction, _creature.Damage * attackDamageMod * (1 + 0.03f * necrSpAtck3) + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                    }
                }

                _creature.ST_cur -= 3;
            }

            if (index == 2)
            {
                // Spawning needs 16 stamina here, although Necr_SpawnPet itself charges 14.
                if(_creature.ST_cur >= 16)
                {
                    Necr_SpawnPet();
                }
                else
                {
                    NoMana();
                }
            }
        }
        else
        {
            if (index == 0)
            {
                // This needs more than 1 stamina but costs 3, so stamina can run down to 0.
                if (_creature.ST_cur > 1)
                {
                    _creature.ST_cur -= 3;
                    if (wizardSkill_Speed == WizardSkillsSpeed.speedWizFireball)
                    {
                        // Each bolt scales 5% per level of its own skill and carries stunning,
                        // crit chance, the stealth bonus and weapon effects.
                        ArrowController fireballArrow = Instantiate(fireball, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponent<ArrowController>();
                        fireballArrow.Init(myTransform.right, _creature.faction, _creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck1) + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                    }
                    else if (wizardSkill_Speed == WizardSkillsSpeed.speedWizLightball)
                    {
                        GameObject lightBall = Instantiate(lightball, myTransform.position + myTransform.right / 2, Quaternion.identity);
                        ArrowController lightBallArrow = lightBall.GetComponent<ArrowController>();
                        // The light ball passes 2 + floor(level / 2) targets: level 5 gives 4.
                        lightBallArrow.Init(myTransform.right, _creature.faction, _creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck2) + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 2 + Mathf.FloorToInt(wizSpAtck2 / 2), _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 2, 2 + Mathf.FloorToInt(wizSpAtck2 / 2), GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                    }
                    else if (wizardSkill_Speed == WizardSkillsSpeed.speedWizLightblade)
                    {
                        GameObject lightsGo = Instantiate(lightsword, myTransform.position + myTransform.right / 4, Quaternion.identity);
                        ArrowController sword = lightsGo.GetComponent<ArrowController>();
                        // The light blade passes up to 10 targets.
                        sword.Init(myTransform.right, _creature.faction, _creature.Damage * attackDamageMod * (1 + 0.05f * wizSpAtck3) + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 10, _creature is Character ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 0, 1, GameManager.Instance.SFX, false, this, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                    }
                }
                else
                {
                    NoMana();
                }
            }
            else if (index == 1)
            {
                // The attack shield toggles for free on every cast.
                if (wizardSkill_Strength == WizardSkillsStrength.strengthWizAttackShield)
                {
                    wizShield.SetActive(!wizShield.activeInHierarchy);
                    _creature.SFX.PlaySFX(_creature.WizShieldSound, _creature.SFX.transform.position);
                }
                else if (_creature.ST_cur > (_creature.attackSTPrice - stMod) * 3)
                {
                    // Control needs more than 3 × (price - stMod) stamina but pays only when a
                    // target is found.
                    if (wizardSkill_Strength == WizardSkillsStrength.strengthWizControl)
                    {
                        {
                            Transform theMostTarget = null;
                            float minRange = 99;
                            Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position, 4f);
                            foreach (Collider2D coll in colls)
                            {
                                if (coll.GetComponent<AIController>() && coll.GetComponent<Creature>().faction != _creature.faction)
                                {
                                    // A target qualifies if the caster's level plus 2 per skill
                                    // level is at least the target's, or by a chance of 3% plus 1%
                                    // per level. Only normal mobs in line of sight count.
                                    if (_creature.lvl + wizStrAtck1 * 2 >= coll.GetComponent<Creature>().lvl || Random.value < 0.03f + wizStrAtck1 * 0.01f)
                                    {
                                        if (coll.GetComponent<Mob>().mobPriority == Mob.MobPriority.normal && !ObstacleToTarget(coll.transform.position))
                                        {
                                            // Higher-level candidates win; ties go to the nearer
                                            // one. minRange is updated only when a candidate is
                                            // taken.
                                            if (theMostTarget == null || (theMostTarget.GetComponent<Creature>().lvl < coll.GetComponent<Creature>().lvl || (theMostTarget.GetComponent<Creature>().lvl == coll.GetComponent<Creature>().lvl && (myTransform.position - coll.transform.position).sqrMagnitude < minRange)))
                                            {
                                                minRange = (myTransform.position - coll.transform.position).sqrMagnitude;
                                                theMostTarget = coll.transform;
                                            }
                                        }
                                    }
                                }
                            }

                            if (theMostTarget != null)
                            {
                                _creature.ST_cur -= (_creature.attackSTPrice - stMod) * 3;

                                GameObject controll = Instantiate(controlParticles, theMostTarget.position, Quaternion.identity);
                                controll.transform.SetParent(theMostTarget);

                                _creature.SFX.PlaySFX(_creature.WizCntrlSound, _creature.SFX.transform.position);

                                // Only one mob can be controlled: the previous one is released
                                // before the new one is taken.
                                if (controlledMob != null) controlledMob.ControllOff();

                                controlledMob = theMostTarget.GetComponent<AIController>();
                                // Control lasts 8 + level seconds (12 at level 4), and the caster
                                // buff gets the same time.
                                controlledMob.Control(controll.transform, 8 + wizStrAtck1, transform);

                                GameManager.Instance.PetUI.AddCompanion(controlledMob._creature, ctrl_icon);
                                ctrl_effect.time = 8 + wizStrAtck1;
                                ctrl_effect.timeReal = 8 + wizStrAtck1;

                                _creature.AddEffect(ctrl_effect);
                            }
                            else
                            {
                                _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), LanguageManager.Instance.GetTextValue("ui_fail"), Color.red, 1);
                            }
                        }
                    }
                    else if (wizardSkill_Strength == WizardSkillsStrength.strengthWizDeadExplosion)
                    {
                        _creature.ST_cur -= (_creature.attackSTPrice - stMod) * 3;

                        // Blood pools in squared-distance range 12 + 2 per level turn poisonous:
                        // level 2 gives 16, a radius of 4. They get a random green tint and their
                        // trigger collider is turned on. The cost is paid even when no pool is in
                        // range.
                        GameObject[] gos = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().bloodsGo.ToArray();

                        float range = 12 + (wizStrAtck2 * 2);
                        foreach (GameObject go in gos)
                        {
                            if ((go.transform.position - myTransform.position).sqrMagnitude < range)
                            {
                                if (go.GetComponent<PoisonTrigger>())
                                {
                                    float greenLoss = Random.Range(0f, 0.5f);
                                    float redBlue = Random.Range(0f, 0.2f);
                                    go.GetComponent<SpriteRenderer>().color = new Color(redBlue, 1 - greenLoss, redBlue, Random.Range(0.75f, 1f));
                                    go.GetComponent<CircleCollider2D>().enabled = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    NoMana();
                }
            }
            else if (index == 2)
            {
                if (wizardSkill_Special == WizardSkillsSpecial.heal)
                {
                    // Heal needs 4 × (price - stMod) stamina: a price of 5 and stMod 1 need 16.
                    if (_creature.ST_cur >= (_creature.attackSTPrice - stMod) * 4)
                    {
                        if (_creature.HP_cur < _creature.HP_max)
                        {
                            Destroy(Instantiate(healParticles, myTransform.position, Quaternion.identity), 2f);
                            _creature.SFX.PlaySFX(_creature.WizHealSound, _creature.SFX.transform.position);

                            _creature.ST_cur -= (_creature.attackSTPrice - stMod) * 4;
                            // Heals attackSTPrice + stMod + level, up to max HP. Heal is cast only
                            // below max HP.
                            _creature.HP_cur += _creature.attackSTPrice + stMod + wizStrAtck3;
                            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + (int)(_creature.attackSTPrice + stMod + wizStrAtck3) + "HP", Color.green, 1f);
                        }
                    }
                    else
                    {
                        NoMana();
                    }
                }
                else if (wizardSkill_Special == WizardSkillsSpecial.inferno)
                {
                    // Inferno costs 2 × (price - stMod). Enemies and containers in sight within 3
                    // + 0.05 per level take attackDamage × (1 + 0.1 per level), and the camera
                    // shakes.
                    if (_creature.ST_cur > (_creature.attackSTPrice - stMod) * 2)
                    {
                        _creature.ST_cur -= (_creature.attackSTPrice - stMod) * 2;

                        GameObject fireboom = Instantiate(fireExpl, myTransform.position, Quaternion.identity);
                        fireboom.transform.SetParent(myTransform);
                        Destroy(fireboom, 1f);

                        Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position, 3 + 0.05f * wizSpec1);
                        foreach (Collider2D coll in colls)
                        {
                            if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction && !ObstacleToTarget(coll.transform.position))
                            {
                                coll.GetComponent<Creature>().SetDamage(_creature.attackDamage * (1 + 0.1f * wizSpec1), 1, false, this, false, false, null, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                            }
                            else if (coll.GetComponent<Container>() && !ObstacleToTarget(coll.transform.position))
                            {
                                coll.GetComponent<Container>().SetDamage(_creature.attackDamage);
                            }
                        }

                        GameManager.Instance.CC.Stop();
                        GameManager.Instance.CC.Shake(0.2f, 0.35f);
                        if (_creature.ExplosionSound)
                        {
                            _creature.SFX.PlaySFX(_creature.ExplosionSound, _creature.SFX.transform.position);
                        }
                    }
                    else
                    {
                        NoMana();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Button handler for the wizard special. Black fire is channelled while held; heal and inferno
    /// only start an animation and freeze the caster with Staing(0).
    /// </summary>
    public void WizSpecial(bool press)
    {
        float stMod = 0;
        if (_creature is Character && _creature && ((Character)_creature).Shield != null)
        {
            stMod = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
        }


        // A frozen caster ignores presses, but releases still go through so a channel can end.
        if (staing == 0 && press)
        {
            return;
        }

        if (wizardSkill_Special == WizardSkillsSpecial.blackFire)
        {
            // Black fire needs 3.5 stamina to start, pays 1.5 up front, slows to 0.1 and stops
            // regeneration. FireTimedDamage then drains per tick until release or empty.
            darkFlame.SetActive(press && _creature.ST_cur >= 3.5f);
            anim.SetBool("WizSpecial", press && _creature.ST_cur >= 3.5f);
            if (press && _creature.ST_cur >= 3.5f)
            {
                _creature.ST_cur -= 1.5f;
                speed_mod = 0.1f;
                _creature.ST_reg = 0;
                _wizFireCoroutine = FireTimedDamage(0.35f);
                StartCoroutine(_wizFireCoroutine);
            }
            else if (!press)
            {
                speed_mod = 1;
                _creature.ST_reg = 4;
                if (_wizFireCoroutine != null) StopCoroutine(_wizFireCoroutine);
            }
            else if (_creature.ST_cur < 3.5f)
            {
                NoMana();
            }
        }
        else if (press && wizardSkill_Special == WizardSkillsSpecial.heal)
        {
            anim.SetTrigger("WizHeal");
            Staing(0);
        }
        else if (press && wizardSkill_Special == WizardSkillsSpecial.inferno)
        {
            if (_creature.ST_cur > (_creature.attackSTPrice - stMod) * 2)
            {
                anim.SetTrigger("WizHeal");
                Staing(0);
            }
            else
            {
                NoMana();
            }
        }
    }

    /// <summary>
    /// Only the player sees the "no stamina" popup; AI controllers fail silently.
    /// </summary>
    private void NoMana()
    {
        if (this is PlayerController)
        {
            _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), LanguageManager.Instance.GetTextValue("ui_noMP"), Color.cyan, 1.5f);
        }
    }

    /// <summary>
    /// Each tick costs (price - stMod) / 3 (2 for a price of 6) and burns every Creature or
    /// Container in sight within 2 units of a point 2 units ahead, for Damage × (0.3 + 0.1 per
    /// level). Ticks repeat every cooldown seconds.
    /// </summary>
    IEnumerator FireTimedDamage(float cooldown)
    {
        float stMod = 0;
        if (_creature is Character && _creature && ((Character)_creature).Shield != null)
        {
            stMod = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
        }
        
        while (cooldown > 0)
        {
            if (_creature.ST_cur > (_creature.attackSTPrice - stMod) / 3 && _creature.HP_cur > 0)
            {
                _creature.ST_cur -= (_creature.attackSTPrice - stMod) / 3;

                Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position + myTransform.right * 2f, 2f);
                _creature.SFX.PlaySFX(_creature.FireCoroutineSound[Random.Range(0, _creature.FireCoroutineSound.Length)], myTransform.position);

                foreach (Collider2D coll in colls)
                {
                    if (!ObstacleToTarget(coll.transform.position))
                    {
                        if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
                        {
                            coll.GetComponent<Creature>().SetDamage(_creature.Damage * (0.3f + 0.1f * wizSpec2), 1, false, this, false);
                        }
                        else if (coll.GetComponent<Container>())
                        {
                            coll.GetComponent<Container>().SetDamage(1);
                        }
                    }
                }
                yield return new WaitForSeconds(cooldown);
            }
            else
            {
                // Running dry calls the release path, which also stops this coroutine through its
                // stored handle; cooldown 0 ends the loop as well.
                NoMana();
                WizSpecial(false);
                cooldown = 0;
            }
        }
    }

    /// <summary>
    /// Acts only when the pressed state changes. Press starts the breath (2 stamina up front, 0.4
    /// speed, no regeneration); release stops it and restores speed 1 and regeneration 4.
    /// </summary>
    public void Necr_AttackSpd_Health(bool press)
    {
        if (necrBreathActive != press)
        {
            necroFire.SetActive(press && _creature.ST_cur >= 1);
            anim.SetBool("WizSpecial", press && _creature.ST_cur >= 1);
            if (press && _creature.ST_cur >= 1.5f)
            {
                _creature.ST_cur -= 2;
                speed_mod = 0.4f;
                _creature.ST_reg = 0;
                _necroHealCoroutine = NecroHealCoroutine(0.35f);
                StartCoroutine(_necroHealCoroutine);
            }
            else
            {
                speed_mod = 1;
                _creature.ST_reg = 4;
                if (_necroHealCoroutine != null)
                {
                    StopCoroutine(_necroHealCoroutine);
                    _necroHealCoroutine = null;
                }
            }
            necrBreathActive = press;
        }
    }

    /// <summary>
    /// Life-drain breath. Cooldown shrinks with weapon attack speed: 0.35 - 0.35 / 3 × SpeedAttack,
    /// so 1 gives about 0.233 s. The loop runs while the fire object is active and the caster is
    /// not frozen.
    /// </summary>
    IEnumerator NecroHealCoroutine(float cooldown)
    {
        float damageMod = 0.4f;
        if (_creature is Character && ((Character)_creature).Weapon)
        {
            cooldown = cooldown - (cooldown / 3 * ((Character)_creature).Weapon.SpeedAttack);
        }

        Debug.Log("CD: " + cooldown);

        while (cooldown > 0 && necroFire.activeInHierarchy && staing > 0)
        {
            if (_creature.HP_cur > 0)
            {
                // Each tick costs 1 stamina and rays 4 units forward on the targets mask.
                _creature.ST_cur -= 1;

                RaycastHit2D[] colls = Physics2D.RaycastAll(myTransform.position, myTransform.right, 4f, targets);
                foreach (RaycastHit2D coll in colls)
                {
                    if (!ObstacleToTarget(coll.transform.position))
                    {
                        if (coll.transform.GetComponent<Creature>() && coll.transform.GetComponent<Creature>().faction != _creature.faction)
                        {
                            // Base damage uses half the weapon damage for the player, scaled by 3%
                            // per level.
                            float damage = (_creature.Damage + (this is PlayerController ? ((Character)_creature).WeaponDamage * 0.5f : 0)) * attackDamageMod * (1 + 0.03f * necrSpAtck2);
                            
                            // Below max HP the hit lands in full and heals damage × (0.06 + 0.01
                            // per level) × damageMod: 20 at level 4 and damageMod 0.4 hits 8 and
                            // heals 0.8. At full HP the hit drops to 70% with no heal.
                            if (_creature.HP_cur < _creature.HP_max)
                            {
                                coll.transform.GetComponent<Creature>().SetDamage(damage * damageMod, 1, false, this, false, false, null, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                                damage *= (0.06f + 0.01f * necrSpAtck2);
                                _creature.AddHP(damage * damageMod);
                            }
                            else
                            {
                                coll.transform.GetComponent<Creature>().SetDamage(damage * 0.7f * damageMod, 1, false, this, false);
                            }

                            // damageMod ramps per enemy hit, not per tick, and persists through
                            // the whole channel: +0.15 below 1 (0.4, 0.55, 0.7 …), then +0.08
                            // below 1.4, then +0.03 with no cap.
                            if (damageMod < 1)
                            {
                                damageMod += 0.15f;
                            }
                            else if (damageMod < 1.40f)
                            {
                                damageMod += 0.08f;
                            }
                            else
                            {
                                damageMod += 0.03f;
                            }
                        }
                        else if (coll.transform.GetComponent<Container>())
                        {
                            coll.transform.GetComponent<Container>().SetDamage(1);
                        }
                    }
                }

                _creature.SFX.PlaySFX(_creature.FireCoroutineSound[Random.Range(0, _creature.FireCoroutineSound.Length)], myTransform.position);

                yield return new WaitForSeconds(cooldown);
            }

            // Below 1 stamina, or at 0 HP, the loop ends on its next check.
            if(_creature.ST_cur < 1 || _creature.HP_cur <= 0)
            {
                NoMana();
                cooldown = 0;
            }
        }

        // The breath is switched off however the loop ends; the call does nothing if it was
        // already released.
        Necr_AttackSpd_Health(false);
    }

    /// <summary>
    /// Tracks the hold for UpdateTick. A release without a sacrifice fires "WizHeal"; both counters
    /// reset so the next hold starts clean.
    /// </summary>
    public void NecrSpecial(bool press)
    {
        specPressed = press;
        if(!press)
        {
            if (!specTimeDestroyed)
            {
                anim.SetTrigger("WizHeal");
            }

            specTimePress = 0;
            specTimeDestroyed = false;
        }
    }

    /// <summary>
    /// Spawns one necromancer summon. Skill level sets the maximum count and the prefab tier,
    /// surplus older summons are killed, a free spot near the front is found, and the new summon is
    /// set to follow this creature. It costs 14 stamina.
    /// </summary>
    public void Necr_SpawnPet()
    {
        int count = 1;
        int spawnMob = 0;

        UpdateSpawnedMobsList();

        if (NecroSPEC == NecromSkillSpecial.necrSkeleton)
        {
            // Skeleton count by level: 2 from 2, 3 from 4, 4 from 10, 5 from 18, 6 from 25. A
            // MaxPets shield buff adds its value.
            if (necrSpec1 >= 25)
            {
                count = 6;
            }
            else if (necrSpec1 >= 18)
            {
                count = 5;
            }
            else if (necrSpec1 >= 10)
            {
                count = 4;
            }
            else if (necrSpec1 >= 4)
            {
                count = 3;
            }
            else if (necrSpec1 >= 2)
            {
                count = 2;
            }

            if(((Character)_creature).Shield && ((Character)_creature).Shield.newPetsBuff != null && ((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
            {
                count += (int)((Character)_creature).Shield.newPetsBuff.value;
            }

            // Summons at index count - 1 and above are killed to make room: with count 3 and three
            // summons, index 2 dies, so two stay plus the new one. The dead remain in the list
            // until the next prune.
            for (int i = 0; i < SpawnedMobs.Count; i++)
            {
                if (i >= count - 1)
                {
                    SpawnedMobs[i].GetComponent<Creature>().SetDamage(SpawnedMobs[i].GetComponent<Creature>().HP_cur, 1);
                }
            }

            // From level 25 the top skeleton spawns if none of its kind exists, else tier 2; tier
            // 2 from 15, tier 1 from 6, otherwise tier 0.
            if (necrSpec1 >= 25)
            {
                if (SpawnedMobs.Count == 0 || !ListContainsMob(SpawnedMobs, Skeletons[3].GetComponent<Mob>()))
                {
                    spawnMob = 3;
                }
                else
                {
                    spawnMob = 2;
                }
            }
            else if (necrSpec1 >= 15)
            {
                spawnMob = 2;
            }
            else if (necrSpec1 >= 6)
            {
                spawnMob = 1;
            }
        }
        else if (NecroSPEC == NecromSkillSpecial.necrSkeletonArcher)
        {
            // Archer count: 2 from 5, 3 from 12, 4 from 20, 5 from 25. At 25 the top archer spawns
            // if absent; tier 1 from 16.
            if (necrSpec2 >= 25)
            {
                count = 5;
            }
            else if (necrSpec2 >= 20)
            {
                count = 4;
            }
            else if (necrSpec2 >= 12)
            {
                count = 3;
            }
            else if (necrSpec2 >= 5)
            {
                count = 2;
            }

            if (((Character)_creature).Shield && ((Character)_creature).Shield.newPetsBuff != null && ((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
            {
                count += (int)((Character)_creature).Shield.newPetsBuff.value;
            }

            for (int i = 0; i < SpawnedMobs.Count; i++)
            {
                if (i >= count - 1)
                {
                    SpawnedMobs[i].GetComponent<Creature>().SetDamage(SpawnedMobs[i].GetComponent<Creature>().HP_cur, 1);
                }
            }

            if (necrSpec2 >= 25)
            {
                if (SpawnedMobs.Count == 0 || !ListContainsMob(SpawnedMobs, SkeletonArchers[2].GetComponent<Mob>()))
                {
                    spawnMob = 2;
                }
                else
                {
                    spawnMob = 1;
                }
            }
            else if (necrSpec2 >= 16)
            {
                spawnMob = 1;
            }
        }
        else if (NecroSPEC == NecromSkillSpecial.necrSkeletonZombie)
        {
            // Zombie count: 2 from 12, 3 from 20. Tiers: 1 from 4, 2 from 16, and at 25 the top
            // zombie if absent.
            if (necrSpec3 >= 20)
            {
                count = 3;
            }
            else if (necrSpec3 >= 12)
            {
                count = 2;
            }

            if (((Character)_creature).Shield && ((Character)_creature).Shield.newPetsBuff != null && ((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
            {
                count += (int)((Character)_creature).Shield.newPetsBuff.value;
            }

            for (int i = 0; i < SpawnedMobs.Count; i++)
            {
                if (i >= count - 1)
                {
                    SpawnedMobs[i].GetComponent<Creature>().SetDamage(SpawnedMobs[i].GetComponent<Creature>().HP_cur, 1);
                }
            }

            if (necrSpec3 >= 25)
            {
                if (SpawnedMobs.Count == 0 || !ListContainsMob(SpawnedMobs, Zombies[3].GetComponent<Mob>()))
                {
                    spawnMob = 3;
                }
                else
                {
                    spawnMob = 2;
                }
            }
            else if (necrSpec3 >= 16)
            {
                spawnMob = 2;
            }
            else if (necrSpec3 >= 4)
            {
                spawnMob = 1;
            }
        }

        // Starts half a unit ahead and random-walks ±0.3 per try until the spot is in line of
        // sight. After 26 tries it falls back to the caster's own position.
        Vector2 newPos = transform.position + (transform.right / 2);
        int tries = 0;
        do
        {
            newPos += new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));

            if (tries > 25)
            {
                newPos = transform.position;
                break;
            }
            tries++;
        } while (ObstacleToTarget(newPos));


        Creature mob = Instantiate(NecroSPEC == NecromSkillSpecial.necrSkeleton ? Skeletons[spawnMob] :
                                   NecroSPEC == NecromSkillSpecial.necrSkeletonArcher ? SkeletonArchers[spawnMob] :
                                   Zombies[spawnMob], newPos, transform.rotation).GetComponent<Creature>();

        // The summon's level equals the skill level, and it takes the caster's faction before
        // Init.
        mob.lvl = (int)(NecroSPEC == NecromSkillSpecial.necrSkeleton ? necrSpec1 :
                  NecroSPEC == NecromSkillSpecial.necrSkeletonArcher ? necrSpec2 :
                  necrSpec3);


        mob.faction = _creature.faction;

        // Non-MaxPets shield buffs change the summon. Lvl_mod is applied before Init so it affects
        // stats. Other buffs are applied after Init, as a copy of the shield's buff whose value is
        // a tenth of the summon's max HP.
        if(this is PlayerController && ((Character)_creature).Shield != null && ((Character)_creature).Shield.newPetsBuff != null && ((Character)_creature).Shield.newPetsBuff.buffType != BuffTypes.MaxPets)
        {
            if(((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.Lvl_mod)
            {
                mob.AddEffect(((Character)_creature).Shield.newPetsBuff);
                mob.Init();
            }
            else
            {
                mob.Init();
                Buff buff = new Buff(((Character)_creature).Shield.newPetsBuff);
                buff.value = mob.HP_max / 10;
                mob.AddEffect(buff);
            }
        }
        else
        {
            mob.Init();
        }

        // The summon follows this transform and searches for enemies right away.
        mob.GetComponent<AIController>().followTarget = transform;
        mob.GetComponent<AIController>().firstTarget = true;
        mob.GetComponent<AIController>().OverlapTargets(false);

        SpawnedMobs.Add(mob.gameObject);

        GameManager.Instance.PetUI.AddCompanion(mob, mob.icon);
        // Prunes through the player's controller, which also removes summons killed by the cull
        // above.
        GameManager.Instance.playerChar.ctrl.UpdateSpawnedMobsList();

        // Summons survive scene loads; SetSpawnedMobsPositions places them again afterwards.
        DontDestroyOnLoad(mob.gameObject);

        _creature.ST_cur -= 14f;

        GameManager.Instance.CC.Stop();
        GameManager.Instance.CC.Shake(0.1f, 0.15f);

        // The summon's death sound and blood burst are played at the spawn.
        _creature.SFX.PlaySFX(mob.DeathSound);

        Destroy(Instantiate(mob.bloodParticle, mob.transform.position, mob.transform.rotation), 1);
    }

    /// <summary>
    /// Puts every summon and pet near this creature again, for example after a load. Each starts 1
    /// unit ahead and random-walks ±0.5 until in sight, for at most 26 tries, then InitPetAfterLoad
    /// runs and the summon or pet is optionally re-added to the pet UI.
    /// </summary>
    public void SetSpawnedMobsPositions(bool addToUI = true)
    {
        // The pet UI is looked up once among the GameManager's children if it is not set.
        if (GameManager.Instance && GameManager.Instance.PetUI == null)
        {
            GameManager.Instance.PetUI = GameManager.Instance.GetComponentInChildren<PetUI_container>();
        }

        UpdateSpawnedMobsList();

        if (SpawnedMobs.Count > 0)
        {
            for (int i = SpawnedMobs.Count - 1; i >= 0; i--)
            {
                Vector2 newPos = transform.position + transform.right;
                int tries = 0;
                do
                {
                    newPos += new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));

                    if (tries > 25)
                    {
                        newPos = transform.position;
                        break;
                    }
                    tries++;
                } while (ObstacleToTarget(newPos));

                SpawnedMobs[i].transform.position = newPos;
                SpawnedMobs[i].GetComponent<AIController>().InitPetAfterLoad();

                if (GameManager.Instance && addToUI)
                {
                    GameManager.Instance.PetUI.AddCompanion(SpawnedMobs[i].GetComponent<Creature>(), SpawnedMobs[i].GetComponent<Creature>().icon);
                }
            }
        }

        if (Pets.Count > 0)
        {
            for (int i = Pets.Count - 1; i >= 0; i--)
            {
                Vector2 newPos = transform.position + transform.right;
                int tries = 0;
                do
                {
                    newPos += new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));

                    if (tries > 25)
                    {
                        newPos = transform.position;
                        break;
                    }
                    tries++;
                } while (ObstacleToTarget(newPos));

                Pets[i].transform.position = newPos;
                Pets[i].GetComponent<AIController>().InitPetAfterLoad();
                if (GameManager.Instance && addToUI)
                {
                    GameManager.Instance.PetUI.AddCompanion(Pets[i].GetComponent<Creature>(), Pets[i].GetComponent<Creature>().icon);
                }
            }
        }
    }

    /// <summary>
    /// Matches by creatureID, so a spawned copy counts as the same kind as its prefab. Entries
    /// without a Creature are ignored.
    /// </summary>
    public static bool ListContainsMob(List<GameObject> list, Mob mob)
    {
        foreach (GameObject go in list)
        {
            if (go.GetComponent<Creature>() && (go.GetComponent<Creature>().creatureID == mob.creatureID))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes destroyed entries and destroys and removes inactive ones. Loops run backward so
    /// RemoveAt does not skip entries. The UI is then refreshed, and any exception inside is
    /// swallowed.
    /// </summary>
    public void UpdateSpawnedMobsList()
    {
        try
        {
            if (SpawnedMobs.Count > 0)
            {
                for (int i = SpawnedMobs.Count - 1; i >= 0; i--)
                {
                    if (SpawnedMobs[i] == null || !SpawnedMobs[i].activeInHierarchy)
                    {
                        if (SpawnedMobs[i]) Destroy(SpawnedMobs[i].gameObject);
                        SpawnedMobs.RemoveAt(i);
                    }
                }
            }
            if (Pets.Count > 0)
            {
                for (int i = Pets.Count - 1; i >= 0; i--)
                {
                    if (Pets[i] == null || !Pets[i].activeInHierarchy)
                    {
                        if (Pets[i]) Destroy(Pets[i].gameObject);
                        Pets.RemoveAt(i);
                    }
                }
            }

            if (GameManager.Instance)
            {
                GameManager.Instance.PetUI.CheckComp();
                GameManager.Instance.CheckPetsUiRightButton();
            }
        }
        catch { }
    }

    /// <summary>
    /// Heals each summon and pet by its missing HP, up to max.
    /// </summary>
    public void HealPets()
    {
        foreach (GameObject sm in SpawnedMobs)
        {
            if (sm.GetComponent<Creature>())
            {
                sm.GetComponent<Creature>().AddHP(sm.GetComponent<Creature>().HP_max - sm.GetComponent<Creature>().HP_cur);
            }
        }
        foreach (GameObject sm in Pets)
        {
            if (sm.GetComponent<Creature>())
            {
                sm.GetComponent<Creature>().AddHP(sm.GetComponent<Creature>().HP_max - sm.GetComponent<Creature>().HP_cur);
            }
        }
    }

    /// <summary>
    /// The same effect instance is handed to every summon and pet.
    /// </summary>
    public void AddEffect_Pets(IEffect effect)
    {
        foreach (GameObject sm in SpawnedMobs)
        {
            if (sm.GetComponent<Creature>())
            {
                sm.GetComponent<Creature>().AddEffect(effect);
            }
        }
        foreach (GameObject sm in Pets)
        {
            if (sm.GetComponent<Creature>())
            {
                sm.GetComponent<Creature>().AddEffect(effect);
            }
        }
    }

    public void RemoveEffect_Pets(IEffect effect)
    {
        foreach (GameObject sm in SpawnedMobs)
        {
            if (sm.GetComponent<Creature>())
            {
                sm.GetComponent<Creature>().RemoveEffect(effect);
            }
        }
        foreach (GameObject sm in Pets)
        {
            if (sm.GetComponent<Creature>())
            {
                sm.GetComponent<Creature>().RemoveEffect(effect);
            }
        }
    }

    public void Pets_OverlapTargets()
    {
        foreach (GameObject sm in SpawnedMobs)
        {
            if (sm.GetComponent<Creature>())
            {
                sm.GetComponent<AIController>().OverlapTargets(false);
            }
        }
        foreach (GameObject sm in Pets)
        {
            if (sm.GetComponent<Creature>())
            {
                sm.GetComponent<AIController>().OverlapTargets(false);
            }
        }
    }

    #region NECROMANCER
    /// <summary>
    /// A rune needs 12 stamina, which Necr_CreateRune then pays.
    /// </summary>
    public void Necr_StrAttack_RUNES()
    {
        if (_creature.ST_cur >= 12)
        {
            Necr_CreateRune();
        }
        else
        {
            NoMana();
        }
    }

    /// <summary>
    /// Only one rune exists at a time. The spot is found like a summon's, starting 1 unit ahead.
    /// The caster gets a copy of mp_seal lasting as long as the rune: spawner level 5 lasts 4.5 +
    /// 2.5 = 7 s.
    /// </summary>
    public void Necr_CreateRune()
    {
        if (NecrCurrentRune != null)
        {
            Destroy(NecrCurrentRune);
        }

        Vector2 newPos = transform.position + (transform.right);
        int tries = 0;
        do
        {
            newPos += new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));

            if (tries > 25)
            {
                newPos = transform.position;
                break;
            }
            tries++;
        } while (ObstacleToTarget(newPos));

        _creature.ST_cur -= 12f;

        Debuff debuff = new Debuff(mp_seal);

        if (NecroSTR == NecromSkillStrength.necrStrSpawner)
        {
            NecrCurrentRune = Instantiate(necroRune_Spawner, newPos, Quaternion.identity);
            Destroy(NecrCurrentRune, 4.5f + necrStrAtck1 * 0.5f);
            debuff.time = 4.5f + necrStrAtck1 * 0.5f;
        }
        else if (NecroSTR == NecromSkillStrength.necrStrBlood)
        {
            NecrCurrentRune = Instantiate(necroRune_Blood, newPos, Quaternion.identity);
            Destroy(NecrCurrentRune, 8f + necrStrAtck2 * 0.5f);
            // Zone effects are set after Init: blood 1 + 0.01 per level, resurrection 0.4 + 0.02
            // per level.
            NecrCurrentRune.GetComponent<DeBuffZone>().Init();
            NecrCurrentRune.GetComponent<DeBuffZone>().effect.value = 1 + 0.01f * necrStrAtck2;
            debuff.time = 8 + necrStrAtck2 * 0.5f;
        }
        else if (NecroSTR == NecromSkillStrength.necrStrRessurection)
        {
            NecrCurrentRune = Instantiate(necroRune_Ressurection, newPos, Quaternion.identity);
            Destroy(NecrCurrentRune, 7 + necrStrAtck3 * 0.5f);
            NecrCurrentRune.GetComponent<DeBuffZone>().Init();
            NecrCurrentRune.GetComponent<DeBuffZone>().effect.value = 0.4f + 0.02f * necrStrAtck3;
            debuff.time = 7 + necrStrAtck3 * 0.5f;
        }

        debuff.timeReal = debuff.time;
        _creature.AddEffect(debuff);

        _creature.SFX.PlaySFX(_creature.WizShieldSound);
    }
    #endregion
    #endregion

    /// <summary>
    /// Summons and pets are kept across scene loads, so they are destroyed here together with their
    /// owner after a final prune.
    /// </summary>
    private void OnDestroy()
    {
        UpdateSpawnedMobsList();

        if (SpawnedMobs != null && SpawnedMobs.Count > 0)
        {
            for (int i = SpawnedMobs.Count - 1; i >= 0; i--)
            {
                Destroy(SpawnedMobs[i]);
            }
        }

        if (Pets != null && Pets.Count > 0)
        {
            for (int i = Pets.Count - 1; i >= 0; i--)
            {
                Destroy(Pets[i]);
            }
        }
    }
}
