using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The brain of every mob, summon, pet, mercenary, NPC and boss. It is ticked from outside
/// (GameManager, PlayerController, Spawner, NPC) through FixedUpdateTick, never by its own Update.
/// Attacks go through Controller.Attack, so damage is dealt by the same animation events as the
/// player's (AttackEvent, HunterAttack, ArchEvent, WizEvent).
/// </summary>
public class AIController : Controller
{
    public enum BEHAVIORS
    {
        COMBAT_MELEE,
        COMBAT_DISTANCE,
        COMBAT_PIKEMAN,
        STRENGTH_ATTACK,
        STRENGTH_DISTANCE,
        ESCAPE_APPROACHING,
        MELEE_ATTACK_DEBUFF,
        POISON_ATTACK,
        VAMPIRE,
        VAMPIRE_MP,
        USE_MAGIC_BUFF,
        USE_MAGIC_DEBUFF,
        RUN_ATTACK,
        CONTINUS_FIRE_COROUTINE,
        MULTIARCH_HUNTER,
        SPAWN_SELF_ON_DIE,
        NO_BODY
    }

    public List<BEHAVIORS> behaviorsList = new List<BEHAVIORS>();
    public Transform _target;
    public Transform followTarget;
    public bool firstTarget;
    public float shieldCD;
    public bool fireEffect;
    public bool continusAttack = true;

    // Distances in world units. Bosses see the whole arena.
    const float sightRange = 7f, bossSightRange = 12f;
    const float escapeRange = 2.5f, followRange = 1.5f;
    // Time an attack animation keeps the AI standing; divided by animSpeed, the attack speed.
    const float attackTime = 0.5f;

    Transform targetCached;
    Creature targetCreature;
    float nextScan, lastSeen, lastMoveMain = -1f;
    float nextMagic, nextRunAttack, busyUntil;
    float runAttackEnd;
    Vector2 runDirection;
    float continusEnd, continusReady;
    bool continusFiring;

    Vector3 home;
    bool homeSet, walking;
    Vector3 walkPoint;
    float walkEnd, nextWalk;

    bool controlled;
    float controlEnd;
    Transform controlMaster, ctrlParticles, followBeforeControl;
    c.Factions factionBeforeControl;

    public override bool HasTarget()
    {
        return _target != null && _target.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Per-frame tick for creatures ticked through their controller (NPC): the creature's own
    /// regeneration and effects run from here.
    /// </summary>
    public override void UpdateTick()
    {
        base.UpdateTick();
        _creature.UpdateTick();
    }

    public override void FixedUpdateTick()
    {
        if (!enabled || _creature == null || _creature.HP_cur <= 0)
            return;

        if (!homeSet)
        {
            home = myTransform.position;
            homeSet = true;
        }

        if (controlled && Time.time > controlEnd)
            ControllOff();

        // The channel also ends by itself when stamina runs out (Controller.FireTimedDamage).
        if (continusFiring && (Time.time > continusEnd || !anim.GetBool("WizSpecial")))
        {
            continusFiring = false;
            WizSpecial(false);
            continusReady = Time.time + 5f;
        }
        else if (!continusFiring && !continusAttack && Time.time > continusReady)
        {
            continusAttack = true;
        }

        if (!CanFight())
        {
            _target = null;
            Idle();
            return;
        }

        if (_target != null && !TargetValid())
            LoseTarget();

        if (Time.time > nextScan)
        {
            nextScan = Time.time + Random.Range(0.4f, 0.6f);
            OverlapTargets(false);
        }

        if (Time.time < runAttackEnd)
        {
            RunAttackMove();
            return;
        }

        if (_target != null)
            Fight();
        else if (followTarget != null && followTarget.gameObject.activeInHierarchy)
            Follow();
        else
            Idle();
    }

    /// <summary>
    /// Looks for the nearest hostile creature in sight; a current target is kept unless force is
    /// set. A follower whose firstTarget is set first takes the target its leader has locked.
    /// </summary>
    public override void OverlapTargets(bool force)
    {
        if (!force && HasTarget())
            return;

        Transform previous = _target;
        _target = null;

        if (!CanFight())
            return;

        if (firstTarget && followTarget != null)
        {
            Controller leader = followTarget.GetComponent<Controller>();
            if (leader != null && leader.playerTarget != null && Targetable(leader.playerTarget) && (NoBody() || !ObstacleToTarget(leader.playerTarget.transform.position)))
            {
                TakeTarget(leader.playerTarget.transform, previous);
                return;
            }
        }

        float range = this is BossAI ? bossSightRange : sightRange;
        Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position, range, targets);
        float minRange = range * range;
        Transform nearest = null;

        foreach (Collider2D coll in colls)
        {
            Creature creature = coll.GetComponent<Creature>();
            if (creature == null || !Targetable(creature))
                continue;

            float sqr = (coll.transform.position - myTransform.position).sqrMagnitude;
            if (sqr < minRange)
            {
                // Followers leave alone what is out of sight of their leader.
                if (followTarget != null && (coll.transform.position - followTarget.position).sqrMagnitude > range * range)
                    continue;

                if (NoBody() || !ObstacleToTarget(coll.transform.position))
                {
                    minRange = sqr;
                    nearest = coll.transform;
                }
            }
        }

        if (nearest != null)
            TakeTarget(nearest, previous);
    }

    /// <summary>
    /// Steps toward target with every speed modifier of Controller.Move, easing in over the last
    /// unit (sqrDist below 1), sliding along walls that block the straight line.
    /// </summary>
    public override void MoveMain(Vector3 target, float sqrDist)
    {
        lastMoveMain = Time.time;

        Vector2 dir = target - myTransform.position;
        if (dir == Vector2.zero)
            return;

        dir = Steer(dir.normalized);
        Move(dir * Mathf.Clamp01(sqrDist));
    }

    public override void OnDamage()
    {
        if (!HasTarget())
            OverlapTargets(false);
    }

    /// <summary>
    /// Wizard mind control: the creature changes to its master's faction, follows the master and
    /// fights its enemies until duration runs out or ControllOff is called.
    /// </summary>
    public void Control(Transform particles, float duration, Transform master)
    {
        if (!controlled)
        {
            factionBeforeControl = _creature.faction;
            followBeforeControl = followTarget;
        }

        controlled = true;
        controlEnd = Time.time + duration;
        controlMaster = master;
        ctrlParticles = particles;

        _creature.faction = master.GetComponent<Creature>().faction;
        followTarget = master;
        firstTarget = true;

        OverlapTargets(true);
    }

    public void ControllOff()
    {
        if (!controlled)
            return;

        controlled = false;
        _creature.faction = factionBeforeControl;
        followTarget = followBeforeControl;

        if (ctrlParticles != null)
            Destroy(ctrlParticles.gameObject);
        ctrlParticles = null;

        if (GameManager.Instance && GameManager.Instance.PetUI)
            GameManager.Instance.PetUI.OnDie(_creature);

        Transform master = controlMaster;
        controlMaster = null;
        if (master != null && master.GetComponent<Character>())
            master.GetComponent<Character>().CheckControlled(this);

        OverlapTargets(true);
    }

    /// <summary>
    /// A pet or summon placed beside the hero after a scene load starts fresh.
    /// </summary>
    public void InitPetAfterLoad()
    {
        _target = null;
        walking = false;
        runAttackEnd = 0;
        busyUntil = 0;
        nextScan = 0;
        homeSet = false;
        Stop();
    }

    /// <summary>
    /// Called from Mob.Death before the object is switched off.
    /// </summary>
    public virtual void OnDeath()
    {
        if (controlled)
            ControllOff();

        if (continusFiring)
        {
            continusFiring = false;
            WizSpecial(false);
        }

        if (behaviorsList.Contains(BEHAVIORS.SPAWN_SELF_ON_DIE))
            SpawnSelf();

        _target = null;
        walking = false;
        runAttackEnd = 0;
        Stop();
    }

    /// <summary>
    /// Animation event through WizEvent: the magic debuff lands on the target, the magic buff on
    /// every ally in sight.
    /// </summary>
    public void MagicEvent()
    {
        if (behaviorsList.Contains(BEHAVIORS.USE_MAGIC_DEBUFF) && HasTarget() && AttackDebuff != null)
        {
            Creature creature = _target.GetComponent<Creature>();
            if (creature != null && Hostile(creature.faction))
                creature.AddEffect(AttackDebuff);
        }

        if (behaviorsList.Contains(BEHAVIORS.USE_MAGIC_BUFF) && _creature.DefenceOnStart != null)
        {
            Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position, sightRange / 2f);
            foreach (Collider2D coll in colls)
            {
                Creature creature = coll.GetComponent<Creature>();
                if (creature != null && creature.HP_cur > 0 && !Hostile(creature.faction) && (creature == _creature || !ObstacleToTarget(coll.transform.position)))
                    creature.AddEffect(_creature.DefenceOnStart);
            }
        }
    }

    /// <summary>
    /// Animation event through WizEvent: a short dash toward the target that ends in a hit.
    /// </summary>
    public void RunAttackEvent()
    {
        if (!HasTarget())
            return;

        runDirection = (_target.position - myTransform.position).normalized;
        runAttackEnd = Time.time + 0.6f;
    }

    /// <summary>
    /// Continuous fire (the black-fire channel of Controller.WizSpecial) for a few seconds, then a
    /// pause before it is ready again.
    /// </summary>
    public void UseContinusAttack()
    {
        if (!continusAttack || staing == 0)
            return;

        WizSpecial(true);
        // Not started: too little stamina (or no black fire on this creature).
        if (!anim.GetBool("WizSpecial"))
            return;

        continusAttack = false;
        continusFiring = true;
        continusEnd = Time.time + 3f;
    }

    /// <summary>
    /// Strolls to a free spot near where the creature stood first (Invoke("Walk") after it lost
    /// its target).
    /// </summary>
    public void Walk()
    {
        if (_target != null || followTarget != null || !homeSet)
            return;

        for (int i = 0; i < 5; i++)
        {
            Vector3 point = home + new Vector3(Random.Range(-2.5f, 2.5f), Random.Range(-2.5f, 2.5f), 0f);
            if (!ObstacleToTarget(point))
            {
                walkPoint = point;
                walking = true;
                walkEnd = Time.time + 4f;
                return;
            }
        }
    }

    void Fight()
    {
        Vector2 diff = _target.position - myTransform.position;
        float dist = diff.magnitude;
        bool visible = NoBody() || !ObstacleToTarget(_target.position);

        if (visible)
        {
            lastSeen = Time.time;
        }
        else if (Time.time - lastSeen > 5f && !(this is BossAI))
        {
            LoseTarget();
            return;
        }

        if (continusFiring)
        {
            Rotate(diff);
            if (dist > 2f) MoveMain(_target.position, diff.sqrMagnitude);
            else Stop();
            return;
        }

        if (Time.time < busyUntil)
        {
            Stop();
            Rotate(diff);
            return;
        }

        if (this is BossAI_Paladin && ((BossAI_Paladin)this).HummerSkill(dist, visible))
            return;

        bool facing = Vector2.Angle(myTransform.right, diff) < 20f;
        bool ranged = behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE);
        bool pike = behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN);
        bool melee = behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE) || (!ranged && !pike);
        float reach = pike ? _creature.attackDistance * 2f : _creature.attackDistance + _creature.attackRange;
        float shootRange = (this is BossAI ? bossSightRange : sightRange) * 0.75f;

        // A cornered escaper (a wall right behind it) stands and fights.
        if (behaviorsList.Contains(BEHAVIORS.ESCAPE_APPROACHING) && dist < escapeRange && (NoBody() || !Physics2D.Raycast(myTransform.position, -diff, 1f, obstaclesLayer)))
        {
            MoveMain(myTransform.position - (Vector3)diff.normalized * 2f, 4f);
            Rotate(-diff);
            return;
        }

        if (behaviorsList.Contains(BEHAVIORS.CONTINUS_FIRE_COROUTINE) && continusAttack && visible && facing && dist < 3f)
        {
            UseContinusAttack();
            if (continusFiring)
            {
                Stop();
                return;
            }
        }

        if ((behaviorsList.Contains(BEHAVIORS.USE_MAGIC_BUFF) || behaviorsList.Contains(BEHAVIORS.USE_MAGIC_DEBUFF)) && visible && dist < shootRange && Time.time > nextMagic)
        {
            Stop();
            Rotate(diff);
            if (facing && StartAttack(21))
                nextMagic = Time.time + 6f;
            return;
        }

        if (behaviorsList.Contains(BEHAVIORS.RUN_ATTACK) && visible && facing && dist > reach * 1.5f && dist < 5f && Time.time > nextRunAttack)
        {
            Stop();
            if (StartAttack(18))
                nextRunAttack = Time.time + 5f;
            return;
        }

        if ((melee || pike) && visible && dist <= reach)
        {
            Stop();
            Rotate(diff);
            if (facing)
            {
                if (behaviorsList.Contains(BEHAVIORS.STRENGTH_ATTACK) && _creature.ST_cur > _creature.attackSTPrice && Random.value < 0.25f)
                    StartAttack(3);
                else
                    StartAttack(pike ? 27 : 0);
            }
            return;
        }

        if (ranged && visible && dist <= shootRange && (!melee || dist > reach * 2f))
        {
            Stop();
            Rotate(diff);
            if (facing)
            {
                if ((behaviorsList.Contains(BEHAVIORS.STRENGTH_DISTANCE) || behaviorsList.Contains(BEHAVIORS.MULTIARCH_HUNTER)) && _creature.ST_cur > _creature.attackSTPrice * 2 && Random.value < 0.25f)
                    StartAttack(12);
                else
                    StartAttack(9);
            }
            return;
        }

        MoveMain(_target.position, diff.sqrMagnitude);
        Rotate(diff);
    }

    /// <summary>
    /// Followers keep close to their leader; a controlled mob follows its master.
    /// </summary>
    void Follow()
    {
        Vector2 diff = followTarget.position - myTransform.position;
        if (diff.sqrMagnitude > followRange * followRange)
        {
            MoveMain(followTarget.position, diff.sqrMagnitude - followRange * followRange);
            Rotate(diff);
        }
        else
        {
            Stop();
        }
    }

    void Idle()
    {
        if (walking)
        {
            Vector2 diff = walkPoint - myTransform.position;
            if (diff.sqrMagnitude < 0.05f || Time.time > walkEnd)
            {
                walking = false;
                Stop();
                nextWalk = Time.time + Random.Range(2f, 5f);
            }
            else
            {
                MoveMain(walkPoint, diff.sqrMagnitude);
                Rotate(diff);
            }
            return;
        }

        // Movement ordered from outside through MoveMain (the tutorial's mentor) is left alone.
        if (Time.time - lastMoveMain > 0.1f)
            Stop();

        if (_creature is Mob && !(this is BossAI) && followTarget == null && Time.time > nextWalk)
        {
            nextWalk = Time.time + Random.Range(2f, 5f);
            Walk();
        }
    }

    void RunAttackMove()
    {
        runSpeed = 2.5f;
        Move(runDirection);
        Rotate(runDirection);

        if (HasTarget() && (_target.position - myTransform.position).magnitude <= _creature.attackDistance + _creature.attackRange)
        {
            runAttackEnd = 0;
            AttackEvent(1);
        }

        if (Time.time >= runAttackEnd)
        {
            runAttackEnd = 0;
            runSpeed = 1;
            Stop();
        }
    }

    /// <summary>
    /// Controller.Attack with the AI's rhythm: the cooldown is the creature's attackCD plus the
    /// attack animation, both shortened by animSpeed (the attack speed), and the AI stands still
    /// while it swings.
    /// </summary>
    bool StartAttack(int index)
    {
        if (staing <= 0 || nextAttack >= Time.time)
            return false;

        Attack(index);
        nextAttack = Time.time + (_creature.attackCD + attackTime) / animSpeed;
        busyUntil = Time.time + attackTime / animSpeed;
        return true;
    }

    void TakeTarget(Transform newTarget, Transform previous)
    {
        _target = newTarget;
        lastSeen = Time.time;
        walking = false;

        if (newTarget != previous && _creature is Mob && ((Mob)_creature).SeeTargetSound && _creature.SFX)
            _creature.SFX.PlaySFX(((Mob)_creature).SeeTargetSound, myTransform.position);
    }

    void LoseTarget()
    {
        _target = null;
        Stop();
    }

    /// <summary>
    /// The current target stays while it can be a target, is not too far and, for a follower, not
    /// too far from the leader.
    /// </summary>
    bool TargetValid()
    {
        if (_target != targetCached)
        {
            targetCached = _target;
            targetCreature = _target.GetComponent<Creature>();
        }

        if (targetCreature == null || !Targetable(targetCreature))
            return false;

        if (this is BossAI)
            return true;

        float lose = sightRange * 1.5f;
        if ((_target.position - myTransform.position).sqrMagnitude > lose * lose)
            return false;

        if (followTarget != null && (_target.position - followTarget.position).sqrMagnitude > lose * lose)
            return false;

        return true;
    }

    bool Targetable(Creature creature)
    {
        if (creature == _creature || !creature.gameObject.activeInHierarchy || creature.HP_cur <= 0 || !creature.lockAsTarget)
            return false;

        // NPCs out of a fight are nobody's enemy.
        if (creature is NPC && !((NPC)creature).atFight)
            return false;

        return Hostile(creature.faction);
    }

    /// <summary>
    /// Other factions are enemies, except that the player's side and the friendly humans
    /// (mercenaries, the mentor) stand together.
    /// </summary>
    bool Hostile(c.Factions other)
    {
        c.Factions mine = _creature.faction;
        if (other == mine)
            return false;

        if ((mine == c.Factions.Player || mine == c.Factions.Human) && (other == c.Factions.Player || other == c.Factions.Human))
            return false;

        return true;
    }

    bool CanFight()
    {
        return !(_creature is NPC) || ((NPC)_creature).atFight;
    }

    bool NoBody()
    {
        return behaviorsList.Contains(BEHAVIORS.NO_BODY);
    }

    /// <summary>
    /// Turns the step up to 90 degrees either way when a wall is right ahead.
    /// </summary>
    Vector2 Steer(Vector2 dir)
    {
        if (NoBody() || !Physics2D.Raycast(myTransform.position, dir, 0.6f, obstaclesLayer))
            return dir;

        // Cosine and sine of 30, 60 and 90 degrees.
        float[] cos = { 0.866f, 0.5f, 0f };
        float[] sin = { 0.5f, 0.866f, 1f };
        for (int i = 0; i < 3; i++)
        {
            for (int side = 1; side >= -1; side -= 2)
            {
                Vector2 turned = new Vector2(dir.x * cos[i] - dir.y * sin[i] * side, dir.x * sin[i] * side + dir.y * cos[i]);
                if (!Physics2D.Raycast(myTransform.position, turned, 0.6f, obstaclesLayer))
                    return turned;
            }
        }

        return dir;
    }

    void Stop()
    {
        if (rigid != null)
            rigid.velocity = Vector2.zero;
        if (anim != null)
            anim.SetBool("Move", false);
    }

    /// <summary>
    /// Two fresh copies of the creature's prefab (found through its SavingObject path) at half its
    /// level take up the fight.
    /// </summary>
    void SpawnSelf()
    {
        SavingObject saving = GetComponentInChildren<SavingObject>();
        if (saving == null || !GameManager.Instance)
            return;

        GameObject prefab = Resources.Load<GameObject>(saving.path);
        if (prefab == null)
            return;

        for (int i = 0; i < 2; i++)
        {
            Vector3 pos = myTransform.position + new Vector3(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f), 0f);
            if (ObstacleToTarget(pos))
                pos = myTransform.position;

            Mob mob = Instantiate(prefab, pos, myTransform.rotation).GetComponent<Mob>();
            mob.lvl = _creature.lvl > 1 ? _creature.lvl / 2 : 1;
            mob.faction = _creature.faction;
            mob.Init();

            AIController ai = mob.GetComponent<AIController>();
            GameManager.Instance.AddMob(ai);
            ai._target = _target;
        }
    }
}
