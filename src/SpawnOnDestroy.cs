/*
 * Pre-spawns hidden objects around this one at Start and reveals them when this object is
 * destroyed. Start keeps instantiating random prefabs from obj at clear spots within range,
 * deactivating each one, until enough objects with a Mob exist. OnDestroy, if its guards pass,
 * activates them, registers the mobs with the GameManager and plays a blood effect for each mob at
 * this position.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnOnDestroy : MonoBehaviour
{
    public GameObject[] obj;
    public int minMobsCount;
    public int maxMobsCount;
    public float range;
    public LayerMask obstacles;
    private List<GameObject> objects;

    void Start()
    {
        objects = new List<GameObject>();
        // The integer Random.Range excludes the maximum: min 2 and max 5 give 2, 3 or 4 mobs, and
        // equal bounds give exactly that count.
        int mobsLeft = Mathf.RoundToInt(Random.Range(minMobsCount, maxMobsCount));
        while (mobsLeft > 0)
        {
            int times = 0;
            Vector3 dist = Vector3.zero;
            // Tries random offsets inside a square of side 2 times range. An offset is kept when a
            // 0.5-radius circle there touches no obstacle and the line to it is clear; after 30
            // failed tries the object is placed at the center.
            while (true)
            {
                dist = Vector2.zero + new Vector2(Random.Range(-range, range), Random.Range(-range, range));
                times++;
                if (times > 30)
                {
                    dist = Vector2.zero;
                    break;
                }

                if (!Physics2D.OverlapCircle(transform.position + dist, 0.5f, obstacles) && !Physics2D.Raycast(transform.position, dist, dist.magnitude, obstacles))
                {
                    break;
                }
            }

            GameObject go = Instantiate(obj[obj.Length > 0 ? Random.Range(0, obj.Length) : 0], transform.position + dist, Quaternion.identity);
            // Only objects with a Mob count toward mobsLeft; other objects are still kept and
            // revealed with the rest.
            if(go.GetComponent<Mob>())
            {
                mobsLeft--;
            }
            go.SetActive(false);
            objects.Add(go);
        }
    }

    private void OnDestroy()
    {
        // Releases nothing when the bounds or obj are unusable, when timeScale is 0, or when the
        // GameManager is missing or has no mobs.
        if(minMobsCount <= maxMobsCount && maxMobsCount > 0 && obj.Length > 0 && Time.timeScale > 0 && GameManager.Instance && GameManager.Instance.mobsGo.Count > 0)
        {
            foreach (GameObject go in objects)
            {
                // Objects destroyed elsewhere compare equal to null and are skipped.
                if (go)
                {
                    if(go.GetComponent<Mob>())
                    {
                        if (go.GetComponent<Mob>().bloodParticle || go.GetComponent<Mob>().bloodSlimeParticle)
                        {
                            // bloodParticle takes priority over bloodSlimeParticle, and the effect
                            // instance is removed after 1 second.
                            Destroy(Instantiate(go.GetComponent<Mob>().bloodParticle ? go.GetComponent<Mob>().bloodParticle : go.GetComponent<Mob>().bloodSlimeParticle, transform.position, transform.rotation), 1);
                        }
                        GameManager.Instance.AddMob(go.GetComponent<AIController>());
                    }
                    go.SetActive(true);
                }
            }
        }
    }
}
