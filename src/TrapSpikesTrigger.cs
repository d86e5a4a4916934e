/*
 * Spikes that damage any creature entering the trigger and deal one point to containers. With
 * animator set, the parent animator is paused at Start and started after a delay with a chosen or
 * random index and a speed.
 */
using UnityEngine;

public class TrapSpikesTrigger : MonoBehaviour
{
    public float damage = 1;
    public bool animator;

    public float customSpeed = 1;
    public float customTimeOffset = 0;
    [Range(-1, 1), Tooltip("-1 - dont use")] public int customType = -1;

    Animator parent;

    void Start()
    {
        if (animator)
        {
            parent = GetComponentInParent<Animator>();
            parent.enabled = false;
            // A zero offset means a random delay of 0.5 to 2 seconds.
            Invoke("StartParent", customTimeOffset != 0 ? customTimeOffset : Random.Range(0.5f, 2f));
        }
    }

    void StartParent()
    {
        parent.enabled = true;
        // The integer Range(0, 2) yields 0 or 1.
        parent.SetInteger("Index", customType != -1 ? customType : Random.Range(0, 2));
        parent.speed = customSpeed;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
        {
            coll.GetComponent<Creature>().SetDamage(damage, 1, true, null, false);
        }
        else if (coll.GetComponent<Container>())
        {
            coll.GetComponent<Container>().SetDamage(1, true);
        }
    }
}
