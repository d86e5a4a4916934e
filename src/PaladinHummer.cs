/*
 * Drives the boss's thrown weapon. On enable it targets the Character and flies toward it until
 * time reaches timeToActive, tracking the Character if follow is set or else heading for its
 * starting position. It then flies back to parent, and once it is within about 0.71 units it
 * notifies BossAI_Paladin and deactivates itself. A coroutine deals area damage and advances time
 * by 0.3 every 0.3 seconds.
 */
using System.Collections;
using UnityEngine;

public class PaladinHummer : MonoBehaviour {

    public Transform hummer;
    public Transform parent;
    public c.Factions targetFaction;
    public float timeToActive;
    public bool follow;

    Rigidbody2D rigid;

    Vector3 targetPos;
    Transform targetTransform;
    float time;

    void OnEnable()
    {
        targetTransform = FindObjectOfType<Character>().transform;
        targetPos = targetTransform.position;
        time = 0;
        if(rigid == null)
        {
            rigid = GetComponent<Rigidbody2D>();
        }
        StartCoroutine(TimedDamage());
    }

	void Update ()
    {
        if (time < timeToActive)
        {
            if (follow)
            {
                // Velocity is proportional to the remaining offset, so the weapon slows down as it
                // closes in.
                rigid.velocity = (targetTransform.position - transform.position) * 50 * Time.fixedDeltaTime;
            }
            else
            {
                rigid.velocity = (targetPos - transform.position) * 120 * Time.fixedDeltaTime;
            }
        }
        else
        {
            rigid.velocity = (parent.position - transform.position) * 150 * Time.fixedDeltaTime;
            // A sqrMagnitude below 0.5 means the weapon is closer than about 0.71 units.
            if((parent.position - transform.position).sqrMagnitude < 0.5f)
            {
                StopCoroutine(TimedDamage());
                parent.GetComponent<BossAI_Paladin>().HummerSkillEvent();
                gameObject.SetActive(false);
            }
        }
        // Spins the visual child 45 degrees every frame.
        hummer.Rotate(hummer.forward, 45f);
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        SendDamage(collision, 3.0f);
    }

    /// <summary>
    /// A Creature is damaged only if its faction equals targetFaction; a Container always takes a
    /// flat 1, whatever damage is passed.
    /// </summary>
    void SendDamage(Collider2D coll, float damage)
    {
        if(coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction == targetFaction)
        {
            coll.GetComponent<Creature>().SetDamage(damage, 1.0f);
        }
        else if(coll.GetComponent<Container>())
        {
            coll.GetComponent<Container>().SetDamage(1.0f);
        }
    }

    IEnumerator TimedDamage()
    {
        while (gameObject.activeInHierarchy)
        {
            // Caps timeToActive at 10, so the outbound phase lasts no more than about 10 seconds
            // of ticks.
            if(timeToActive > 10)
            {
                timeToActive = 10f;
            }
            // Everything within 1.45 units takes 0.5 per tick, on top of the 3 dealt on trigger
            // contact.
            Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 1.45f);
            foreach (Collider2D coll in colls)
            {
                SendDamage(coll, 0.5f);
            }
            time += 0.3f;
            yield return new WaitForSeconds(0.3f);
        }
    }
}
