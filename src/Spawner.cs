/*
 * A timed mob spawner that works near the player. Each FixedUpdate can spawn one mob once the
 * timer has run out, with spawnChance odds, if the player is within 20 units, the global mob count
 * is under 35 and both caps allow it. Hostile mobs are handed to the GameManager. Player-faction
 * mobs are kept in mobsFriendly, and this spawner ticks them itself. With killAllOnDestroy set,
 * spawns still alive are killed when the spawner is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject[] mobs;
    /// <summary>
    /// The Time.time at which a spawn becomes possible; it is reset on enable, after each spawn and
    /// whenever a dead spawn is pruned.
    /// </summary>
    public float next = 10;
    public float timer;
    public float range;
    [Range(0.0f, 1.0f)]
    public float spawnChance;
    public int maxCreatures_OneTime;
    public int maxCreatures_All;
    public bool killAllOnDestroy;
    public LayerMask obstacles;

    private List<GameObject> mobsList;
    private List<AIController> mobsFriendly;
    /// <summary>
    /// Counts every spawn since this component was created; OnEnable does not reset it.
    /// </summary>
    private int spawnedCount;
    private Transform player;

    void OnEnable()
    {
        mobsList = new List<GameObject>();
        mobsFriendly = new List<AIController>();
        // An object tagged Player must exist when the spawner is enabled.
        player = GameObject.FindGameObjectWithTag("Player").transform;
        next = Time.time + timer;
    }

    void Update()
    {
        // Friendly mobs get their creature tick here once per frame; entries that have been
        // destroyed are skipped but stay in the list.
        for(int i = 0; i < mobsFriendly.Count; i++)
        {
            if(mobsFriendly[i])
            {
                mobsFriendly[i]._creature.UpdateTick();
            }
        }
    }

    void FixedUpdate()
    {
        for (int i = 0; i < mobsFriendly.Count; i++)
        {
            if (mobsFriendly[i])
            {
                mobsFriendly[i].FixedUpdateTick();
            }
        }

        // A maxCreatures_All of zero or less means there is no limit on total spawns.
        if (maxCreatures_All > 0 && spawnedCount >= maxCreatures_All)
        {
            return;
        }

        // A maxCreatures_OneTime of zero turns off the live cap; otherwise dead entries are pruned
        // first, and spawning waits while the live count is at the cap.
        if (maxCreatures_OneTime != 0)
        {
            if (mobsList.Count > 0)
            {
                ClearList();
                if (mobsList.Count >= maxCreatures_OneTime)
                {
                    return;
                }
            }
        }

        // Example: with timer 3 and spawnChance 0.1, after 3 seconds each physics step has a 10%
        // chance, so at the default 0.02 s step a spawn follows about 0.2 s later on average.
        if (Time.time > next && Random.value < spawnChance && Vector2.Distance(transform.position, player.position) < 20 && GameManager.Instance.mobsGo.Count < 35)
        {   
            int times = 0;
            Vector3 dist = Vector2.zero;
            while (true)
            {
                dist = Vector2.zero + new Vector2(Random.Range(-range, range), Random.Range(-range, range));
                times++;
                // After 5 failed offsets the mob spawns at the center, unless an obstacle lies
                // within 0.15 of the center, in which case this step spawns nothing.
                if (times > 5)
                {
                    if (Physics2D.OverlapCircle(transform.position, 0.15f, obstacles))
                        return;

                    dist = Vector2.zero;
                    break;
                }

                if (!Physics2D.OverlapCircle(transform.position + dist, 0.5f, obstacles) && !Physics2D.Raycast(transform.position, dist, dist.magnitude, obstacles))
                {
                    break;
                }
            }

            GameObject mob = Instantiate(mobs[Random.Range(0, mobs.Length)], transform.position + dist, Quaternion.identity);
            // Spawned mobs get 70% of their prefab's max HP.
            mob.GetComponent<Mob>().HP_max *= 0.7f;

            mobsList.Add(mob);
            if (mob.GetComponent<Mob>().bloodParticle || mob.GetComponent<Mob>().bloodSlimeParticle)
            {
                Destroy(Instantiate(mob.GetComponent<Mob>().bloodParticle ? mob.GetComponent<Mob>().bloodParticle : mob.GetComponent<Mob>().bloodSlimeParticle, transform.position, transform.rotation), 1);
            }

            if (mob.GetComponent<Mob>().faction != c.Factions.Player)
            {
                GameManager.Instance.AddMob(mob.GetComponent<AIController>());
            }
            else
            {
                mobsFriendly.Add(mob.GetComponent<AIController>());
            }

			spawnedCount++;
			next = Time.time + timer;
        }
    }

    private void ClearList()
    {
        for (int i = mobsList.Count - 1; i >= 0; i--)
        {
            if (mobsList[i] == null)
            {
                mobsList.RemoveAt(i);
                // Each dead spawn that is pruned pushes the next spawn a full timer away.
                next = Time.time + timer;
            }
        }
    }

    private void OnDestroy()
    {
        if(killAllOnDestroy && mobsList.Count > 0)
        {
            foreach (GameObject mob in mobsList)
            {
                if (mob && mob.GetComponent<Creature>())
                {
                    // Each remaining spawn takes damage equal to its current HP.
                    mob.GetComponent<Creature>().SetDamage(mob.GetComponent<Creature>().HP_cur, 1.0f, true, null, false, true);
                }
            }
        }
    }
}
