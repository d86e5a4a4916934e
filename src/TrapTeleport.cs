/*
 * A one-shot trap that fades in like the rune trap after a creature enters, then acts on
 * everything within its radius. While other teleport traps remain, each creature caught is moved
 * to a random one, and the last one chosen is destroyed along with this trap. With none left,
 * creatures take damage and containers take one point instead. The list of other traps is built
 * once on enable.
 */
using UnityEngine;

public class TrapTeleport : MonoBehaviour
{
    public float activateSpeed;
    public float radius = 1f;
    public float damage = 15;
    public GameObject DestroyParticles;
    public GameObject UseParticles;
    public LayerMask targets;
    public AudioClip ActivateSound;
    public AudioClip DestroySound;

    SpriteRenderer SR;
    bool activated;
    System.Collections.Generic.List<TrapTeleport> TT;

    void OnEnable()
    {
        SR = GetComponent<SpriteRenderer>();
        // Same depth scaling as the rune trap: realDeep times 0.8 to 1.2, truncated, added again
        // on each enable.
        damage += (int)(FileBasedPrefs.GetInt("realDeep", 0) * Random.Range(0.8f, 1.2f));

        // A snapshot of the teleport traps active at enable time, minus this one; traps enabled
        // later are not included.
        TT = new System.Collections.Generic.List<TrapTeleport>(FindObjectsOfType<TrapTeleport>());
        TT.Remove(this);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!activated && collision.GetComponent<Creature>())
        {
            activated = true;
            StartCoroutine(Activate());
        }
    }

    System.Collections.IEnumerator Activate()
    {
        if (ActivateSound)
        {
            FindObjectOfType<SFXController>().PlaySFX(ActivateSound, transform.position);
        }

        while (SR.color.r < 0.7f)
        {
            SR.color = Color.Lerp(SR.color, Color.white, activateSpeed * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }
        Collider2D[] colls;

        colls = Physics2D.OverlapCircleAll(transform.position, radius, targets);
        int index = -1;
        if (TT != null && TT.Count > 0)
        {
            // Drops traps destroyed since enable, walking backwards so removal keeps the remaining
            // indices valid.
            for (int i = TT.Count - 1; i >= 0; i--)
            {
                if (TT[i] == null)
                {
                    TT.RemoveAt(i);
                }
            }
        }

        foreach (Collider2D c in colls)
        {
            if (c.GetComponent<Creature>())
            {
                if (TT != null && TT.Count > 0)
                {
                    // Each creature draws its own destination, so with several creatures index
                    // holds only the last draw.
                    index = TT.Count == 1 ? 0 : Random.Range(0, TT.Count);
                    c.transform.position = TT[index].transform.position;
                    if (DestroySound)
                    {
                        FindObjectOfType<SFXController>().PlaySFX(DestroySound, transform.position);
                    }
                    // The use particles appear at the creature's new position.
                    Destroy(Instantiate(UseParticles, c.transform.position, Quaternion.identity), 1.2f);
                }
                else
                {
                    c.GetComponent<Creature>().SetDamage(damage, 1f, true, null, true);
                }
            }
            else
            {
                if (TT == null || TT.Count == 0)
                {
                    if (c.GetComponent<Container>())
                    {
                        c.GetComponent<Container>().SetDamage(1, true);
                    }
                }
            }
        }

        if (DestroySound)
        {
            FindObjectOfType<SFXController>().PlaySFX(DestroySound, transform.position);
        }
        // Only the last chosen destination is destroyed; index stays -1 when no creature was
        // teleported.
        if (index != -1)
        {
            Destroy(Instantiate(DestroyParticles, TT[index].transform.position, Quaternion.identity), 1.2f);
            Destroy(TT[index].gameObject);
        }
        Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 1.2f);
        Destroy(gameObject);
    }
}
