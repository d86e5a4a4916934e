/*
 * Drives a fired projectile from launch to its end. Init sets its velocity, facing, damage and
 * remaining hit budgets. FixedUpdate can home it once onto a sensed target and steers a returning
 * projectile back to its thrower. OnTriggerEnter2D handles hits on walls, creatures and
 * containers. After a hit the target and hop budgets drop, and the projectile then re-aims at a
 * nearby enemy by calling Init again, splashes damage, heads back to its source, sticks into what
 * it hit, or is destroyed. Because Init runs again at every hop, the fields carry the remaining
 * budgets and damage from one hop to the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowController : MonoBehaviour {

    /// <summary>
    /// Layers treated as walls; a trigger on any of these layers takes the obstacle branch of
    /// OnTriggerEnter2D.
    /// </summary>
    public LayerMask obstacles;

    /// <summary>
    /// When set, each hit damages every other enemy creature within explRadius, and this takes
    /// priority over neighbour seeking in the search loops.
    /// </summary>
    public bool explOnDestr;
    /// <summary>
    /// Optional sensor; FixedUpdate homes onto the first entry of its targetsList.
    /// </summary>
    public RangeTrigger findTargetTrigger;
    public GameObject explParticles;

    /// <summary>
    /// When set and explOnDestr is not, a hit re-aims the projectile at the nearest enemy within
    /// explRadius, chaining between creatures.
    /// </summary>
    public bool findNeighbours;

    /// <summary>
    /// Multiplies the base speed of 12 units per second; homing raises it by 1.3 and the new value
    /// persists into later Init calls.
    /// </summary>
    public float speedMod = 1f;

    /// <summary>
    /// Transform a returning projectile flies back to; set in Init only on the return path.
    /// </summary>
    Transform par;
    /// <summary>
    /// Limits homing to a single re-aim, because nothing in this class clears it.
    /// </summary>
    bool homed;

    public Debuff debuff;
    public Debuff[] randomDebuffArray;
    /// <summary>
    /// Percent chance from 0 to 100, rolled separately for debuff and for randomDebuffArray, so one
    /// hit can apply both.
    /// </summary>
    [Range(0, 100)]
    public float debuffChance;

    /// <summary>
    /// Creatures and containers the projectile may still hit; every hit, wall hits included,
    /// subtracts one.
    /// </summary>
    private int maxTargets = 1;
    /// <summary>
    /// Chain hops left for findNeighbours; a findNeighbours projectile given 0 by Init is sent home
    /// or destroyed.
    /// </summary>
    private int maxNeighbours = 1;

    /// <summary>
    /// Radius of the OverlapCircleAll used for both splash damage and the neighbour search.
    /// </summary>
    private float explRadius = 0f;

    public bool useDoubleDamage;
    /// <summary>
    /// Mob class that takes 1.5 times damage on a direct hit, and 0.75 instead of 0.5 in splash,
    /// when useDoubleDamage is set.
    /// </summary>
    public Mob.MobClassess doubleDamage;

    [Header("For manual input")]

    public c.Factions parent;

    /// <summary>
    /// Copied onto each struck creature as its stunningMod before the damage is applied.
    /// </summary>
    private float stunMod = 1f;

    /// <summary>
    /// When set, a spent projectile turns back toward its source instead of being destroyed or
    /// embedded.
    /// </summary>
    public bool returnToFather = false;

    /// <summary>
    /// criticalChance and criticalMod reach SetDamage only as their product on direct hits; splash
    /// passes 1 instead.
    /// </summary>
    private float criticalChance = 1f;
    private float criticalMod = 1f;

    /// <summary>
    /// Damage of the next direct hit; every re-aim passes 80 percent of it to Init.
    /// </summary>
    [SerializeField]
    private float dmg;

    /// <summary>
    /// Flight direction. After homing it is the raw offset to the target and is not normalized, so
    /// a target 5 units away at speedMod 1.3 gives a speed of 5 × 12 × 1.3 = 78.
    /// </summary>
    public Vector2 dir;

    /// <summary>
    /// Passed as SetDamage's fifth argument on ordinary creature hits; double-damage hits pass true
    /// there instead.
    /// </summary>
    private bool strAttack;

    /// <summary>
    /// Weapon effects handed to each struck creature and checked for destroyContainers on container
    /// hits. Init appends rather than replaces, and the re-aiming calls in this class pass none, so
    /// the list from the first Init is kept.
    /// </summary>
    private List<ItemEffectWeapon> effects = new List<ItemEffectWeapon>();

    [Header("AUDIO")]
    public AudioClip StartSound;
    public AudioClip HitSound;
    public AudioClip HitWallSound;
    public AudioClip HitContainterSound;

    private SFXController SFX;

    /// <summary>
    /// The shooter; it is the return target and must be a Controller for container hits to count.
    /// </summary>
    private Object source;

    /// <summary>
    /// Called once by the shooter and again by this class at each re-aim or return, so it has to
    /// accept being rerun on a live projectile. A direction of zero leaves the projectile still
    /// unless FixedUpdate then steers it home.
    /// </summary>
    public void Init(Vector2 direction, c.Factions parent,
        float dmg, float stunMod = 1f, int maxTargets = 1, float criticalChance = 1f, float criticalMod = 1f, float explRadius = 0f, int maxNeighbours = 1, SFXController sfx = null,
        bool strAttack = false, Object source = null, List<ItemEffectWeapon> effects = null) {

        // Only a non-null value replaces the stored source, so later calls cannot clear it.
        if (source != null) {
            this.source = source;
        }

        // Zero hops left on a chaining projectile: it either turns toward its source or is
        // destroyed. Destroy takes effect at the end of the frame, so the rest of this method
        // still runs.
        if (findNeighbours && maxNeighbours == 0) {

            if (returnToFather) {

                // The source may be the shooter's Transform or any MonoBehaviour on it; either one
                // yields par.
                if(source is Transform) {
                    par = (Transform)source;
                } else {
                    par = ((MonoBehaviour)source).transform;
                }

                // Replaces whatever direction was passed, often Vector3.zero, with a 1.5-length
                // heading to par, giving 18 × speedMod on launch.
                direction 
                = (par.position - transform.position).normalized * 1.5f;

            } else {
                Destroy(gameObject);
            }
        }

        // Falls back to a scene lookup when no controller is passed; the start sound then plays on
        // every Init, each re-aim included.
        if (sfx == null) {
            SFX = GameObject.FindObjectOfType<SFXController>();
        } else {
            SFX = sfx;
        }

        SFX.PlaySFX(StartSound, SFX.transform.position);

        // For example, direction (0.6, 0.8) with speedMod 1 gives velocity (7.2, 9.6).
        GetComponent<Rigidbody2D>().velocity = direction * 12f * speedMod;
        // Atan2 in degrees turns the sprite's +x axis along the flight direction, so (0, 1) gives
        // 90.
        float ang = Mathf.Atan2(direction.y, direction.x) * 180.0f / Mathf.PI;
        transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);

        this.parent = parent;

        this.dmg = dmg;
        this.dir = direction;

        this.stunMod = stunMod;

        this.maxTargets = maxTargets;
        this.maxNeighbours = maxNeighbours;

        this.criticalChance = criticalChance;
        this.criticalMod = criticalMod;

        this.explRadius = explRadius;

        this.strAttack = strAttack;

        if(effects != null && effects.Count > 0) {
            this.effects.AddRange(effects.ToArray());
        }
    }

	void FixedUpdate () {

        // Homing needs a non-null first target and happens only once per projectile.
        if(findTargetTrigger != null && findTargetTrigger.targetsList.Count > 0 && findTargetTrigger.targetsList[0] != null && !homed) {

            speedMod *= 1.3f;

            dir = findTargetTrigger.targetsList[0].position - transform.position;
            GetComponent<Rigidbody2D>().velocity = dir * 12f * speedMod;
            float ang = Mathf.Atan2(dir.y, dir.x) * 180.0f / Mathf.PI;
            transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);

            homed = true;

        } 

        // par exists only after a return began. Within a squared distance of 0.15 (about 0.39
        // units) the projectile is handed back through ShieldThrowGet; otherwise it flies straight
        // at par at 12, ignoring speedMod.
        if(returnToFather && par) {
            if((par.transform.position - transform.position).sqrMagnitude < 0.15f) {
                par.GetComponent<Controller>().ShieldThrowGet(); 
            } else {
                GetComponent<Rigidbody2D>().velocity = (par.transform.position - transform.position).normalized * 12f;
            }
        }
    }

    /// <summary>
    /// Branches on what was touched: an obstacle layer first, then a Creature, then a Container
    /// when the source is a Controller.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll) {

        // Bitmask test: an object on layer 8 gives 256, which must be set in obstacles.
        if((1 << coll.gameObject.layer & obstacles) != 0) {
            SFX.PlaySFX(HitWallSound, SFX.transform.position);

            if (explOnDestr || findNeighbours) {
                
                // The particle instance is destroyed after 1 second.
                Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1f);

                Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, explRadius);
                // minDist is a squared distance, so a neighbour farther than about 9.95 units is
                // never picked, even when explRadius is larger.
                float minDist = 99;
                Transform neighbour = null;

                maxTargets--;
                maxNeighbours--;

                foreach (Collider2D nearby in cols) {

                    // Candidates exclude the collider just hit, creatures of the projectile's own
                    // faction, and any creature whose Controller reports an obstacle between it
                    // and the projectile.
                    if (nearby != coll && nearby.GetComponent<Creature>() && nearby.GetComponent<Creature>().faction != parent && !nearby.GetComponent<Controller>().ObstacleToTarget(transform.position)) {

                        if (explOnDestr) {
                            // Wall splash deals full dmg with a critical factor of 1.
                            nearby.GetComponent<Creature>().SetDamage(dmg, 1f);

                        } else if (findNeighbours) {

                            if ((nearby.transform.position - transform.position).sqrMagnitude < minDist) {
                                neighbour = nearby.transform;
                                minDist = (nearby.transform.position - transform.position).sqrMagnitude;
                            }

                        }
                    }
                }

                // && binds tighter than ||, so this chains when a neighbour is found with targets
                // left, or whenever the projectile returns. A chain re-aim uses length 3, which is
                // 36 × speedMod; otherwise Init gets a zero direction and zero budgets.
                if(neighbour != null && maxTargets > 0 || returnToFather) {

                    Init(neighbour != null && maxTargets>0 ? ((neighbour.position - transform.position).normalized * 3f) : Vector3.zero
                        , parent
                        , dmg * 0.8f
                        , stunMod
                        , neighbour != null && maxTargets > 0 ? maxTargets : 0
                        , criticalChance
                        , criticalMod
                        , explRadius
                        , neighbour != null && maxTargets > 0 ? maxNeighbours : 0, SFX,
                        strAttack, source);

                    
                } else {
                    Destroy(gameObject);
                }

            } else {

               
                // A plain projectile loses its body and collider, so it stays where it struck, and
                // disappears after 6 seconds.
                Destroy(GetComponent<Rigidbody2D>());
                Destroy(GetComponent<Collider2D>());
                Destroy(gameObject, 6f);
            }

        } else if (coll.GetComponent<Creature>()) {

            Creature cr = coll.GetComponent<Creature>();

            // Creatures of the shooter's faction are passed through untouched.
            if (cr.faction == parent) { return; }

            if (explParticles) { Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1f); }

            if (HitSound != null && SFX) {

                SFX.PlaySFX(HitSound, SFX.transform.position);
            }


            cr.stunningMod = stunMod;

            // A matching mob class takes 1.5 times damage, so dmg 10 becomes 15, and strAttack is
            // forced to true.
            if (useDoubleDamage && cr is Mob && doubleDamage == ((Mob)cr).mobClass) {
                cr.SetDamage(dmg * 1.5f, criticalChance * criticalMod, false, source, true, false, this, this.effects);
            } else {
                cr.SetDamage(dmg, criticalChance * criticalMod
                    , false
                    , source
                    , strAttack
                    , false
                    , this
                    , this.effects);
            }

            // With debuffChance 25, a debuff is applied when Random.value falls below 0.25.
            if (debuff && Random.value < debuffChance / 100f) {

                cr.AddEffect(debuff, true);

            }

            if (randomDebuffArray != null && randomDebuffArray.Length > 0 && Random.value < debuffChance / 100f) {

                if (randomDebuffArray.Length == 1) {
                    cr.AddEffect(randomDebuffArray[0], true);
                } else {
                    // The integer Random.Range excludes its upper bound, so any index from 0 to
                    // Length − 1 can be picked.
                    cr.AddEffect(randomDebuffArray[Random.Range(0, randomDebuffArray.Length)], true);
                }

            }

            maxTargets--;
            maxNeighbours--;


            if (explOnDestr || findNeighbours) {

                Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1f);
                // Hops are used up. The search below still runs in this call, and the Init here
                // has already set par for a returning projectile.
                if (findNeighbours && maxNeighbours <= 0) {
                    if (returnToFather) {
                        Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, SFX, strAttack, source);
                    } else {
                        Destroy(gameObject);
                    }
                }

                Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, explRadius);
                float minDist = 99;
                Transform neighbour = null;

                foreach (Collider2D nearby in cols) {

                    if (nearby != coll && nearby.GetComponent<Creature>() && nearby.GetComponent<Creature>().faction != parent && !nearby.GetComponent<Controller>().ObstacleToTarget(transform.position)) {

                        if (explOnDestr) {

                            // Splash is reduced: with dmg 10, a matching mob class takes 7.5 and
                            // any other creature takes 5.
                            if (useDoubleDamage && nearby.GetComponent<Mob>() && doubleDamage == ((Mob)nearby.GetComponent<Creature>()).mobClass) {
                                nearby.GetComponent<Creature>().SetDamage(dmg * .75f, 1f);
                            } else {
                                nearby.GetComponent<Creature>().SetDamage(dmg * .5f, 1f);
                            }

                        } else if (findNeighbours) {

                            if ((nearby.transform.position - transform.position).sqrMagnitude < minDist) {
                                neighbour = nearby.transform;
                                minDist = (nearby.transform.position - transform.position).sqrMagnitude;
                            }
                        }
                    }
                }

                // Re-aims at unit length, so the speed is 12 × speedMod and the damage is 80
                // percent.
                if (findNeighbours && neighbour != null && maxNeighbours > 0) {

                    Debug.Log("find target (" + maxTargets + ", " + maxNeighbours + ")");
                    Init((neighbour.position - transform.position).normalized, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);

                } else if (maxTargets <= 0 || (findNeighbours && (maxNeighbours <= 0 || (findNeighbours && neighbour == null)))) {
                    // Reached when the pierce targets are spent, or when a chaining projectile has
                    // no hops left or no neighbour in range.
                    if (returnToFather) {
                        // One already sent home above (par set) flies on.
                        if (!par) Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, SFX, strAttack, source);
                    } else {
                        Destroy(gameObject);
                    }
                }
            } else {

                // Without splash or chaining the projectile pierces while maxTargets stays above
                // zero, then returns or embeds.
                if (maxTargets <= 0) {
                    if (returnToFather) {
                        Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, SFX, strAttack, source);
                    } else {
                        // Embedding removes the body and collider almost at once and parents the
                        // projectile to the creature's first child so it moves with it; it is
                        // destroyed 10 seconds later.
                        Destroy(GetComponent<Rigidbody2D>(), 0.003f);
                        Destroy(GetComponent<Collider2D>(), 0.003f);
                        transform.SetParent(coll.transform.GetChild(0));
                        Destroy(gameObject, 10f);
                    }
                }
            }

            // Piercing loses 20% damage per creature still to go: 10, then 8, then 6.4. A
            // neighbour-seeking projectile already lost it when re-aimed above.
            if(maxTargets > 0 && !findNeighbours) {
                dmg *= 0.8f;
            }

        } else if (coll.GetComponent<Container>() && source is Controller) {

            // The hit is ignored when the container is a barricade within 1 unit (squared distance
            // 1) of the shooter.
            if (!coll.GetComponent<Container>().canBarricadeArch || (coll.transform.position - ((Controller)source).transform.position).sqrMagnitude > 1f) {

                if (SFX && HitContainterSound) {

                    SFX.PlaySFX(HitContainterSound, SFX.transform.position);
                }

                Container cont = coll.GetComponent<Container>();
                // The destroyContainers weapon effect decides the third argument of the
                // container's SetDamage.
                bool destroyFlag = Creature.WeaponEffects_Contains(effects, WeaponEffects.destroyContainers);

                // A container always takes a flat 1 damage, whatever dmg is.
                cont.SetDamage(1f, false, destroyFlag);

                maxTargets--;
                maxNeighbours--;

                if (explOnDestr || findNeighbours) {

                    Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1f);

                    Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, explRadius);
                    float minDist = 99;
                    Transform neighbour = null;

                    foreach (Collider2D nearby in cols) {

                        if (nearby != coll && nearby.GetComponent<Creature>() && nearby.GetComponent<Creature>().faction != parent && !nearby.GetComponent<Controller>().ObstacleToTarget(transform.position)) {

                            if (explOnDestr) {
                                // Splash from a container hit deals full dmg with no class bonus.
                                nearby.GetComponent<Creature>().SetDamage(dmg, 1f);

                            } else if (findNeighbours) {

                                if ((nearby.transform.position - transform.position).sqrMagnitude < minDist) {
                                    neighbour = nearby.transform;
                                    minDist = (nearby.transform.position - transform.position).sqrMagnitude;
                                }
                            }
                        }
                    }

                    if (neighbour != null && maxNeighbours > 0) {

                        Debug.Log("find target (" + maxTargets + ")");
                        // A container re-aim uses length 1.5, which is 18 × speedMod.
                        Init((neighbour.position - transform.position).normalized * 1.5f, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);

                    } else if (returnToFather) {
                        // Budgets are kept only when a neighbour was found but no hops were left;
                        // otherwise both go to 0.
                        Init(Vector3.zero, parent, dmg * 0.8f, stunMod
                            , neighbour ? maxTargets : 0
                            , criticalChance, criticalMod, explRadius,
                            neighbour ? maxNeighbours : 0, SFX, strAttack, source);
                    } else {
                        Destroy(gameObject);
                    }

                } else if (coll.transform != null) {

                    // A plain projectile sticks to the container, follows it as a child, and is
                    // destroyed after 10 seconds.
                    Destroy(GetComponent<Rigidbody2D>());
                    Destroy(GetComponent<Collider2D>());

                    transform.SetParent(coll.transform);
                    Destroy(gameObject, 10f);

                } else {
                    Destroy(gameObject);
                }
            }
        }
    }
}
