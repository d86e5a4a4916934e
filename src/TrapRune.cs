/*
 * A one-shot trap. The first creature to enter its trigger starts a coroutine that fades the
 * sprite toward white, then damages every creature in the radius on the target layers and applies
 * effects to them. Containers in the radius also take damage. The trap then plays its sounds,
 * spawns particles and destroys itself. Damage grows on enable with the saved depth value.
 */
using UnityEngine;

public class TrapRune : MonoBehaviour
{
    public float activateSpeed;
    public float damage;
    public float radius = 1f;
    public GameObject DestroyParticles;
    public LayerMask targets;
    public System.Collections.Generic.List<Debuff> effects;
    public bool RandomEffect = false;
    public AudioClip ActivateSound;
    public AudioClip DestroySound;

    SpriteRenderer SR;
    bool activated;

    void OnEnable()
    {
        SR = GetComponent<SpriteRenderer>();
        // Adds realDeep times a random factor from 0.8 to 1.2, truncated; realDeep 10 with factor
        // 1.15 adds 11. This runs on every enable, so enabling the object again adds once more.
        damage += (int)(FileBasedPrefs.GetInt("realDeep", 0) * Random.Range(0.8f, 1.2f));
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // The flag keeps a second creature from starting another coroutine while the first is
        // running.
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

        // Each physics step moves the color toward white by activateSpeed times fixedDeltaTime,
        // and the trap fires once red reaches 0.7; with activateSpeed 0 the color never changes
        // and the loop never ends.
        while (SR.color.r < 0.7f)
        {
            SR.color = Color.Lerp(SR.color, Color.white, activateSpeed * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }
        Collider2D[] colls;

        colls = Physics2D.OverlapCircleAll(transform.position, radius, targets);
        foreach (Collider2D c in colls)
        {
            if (c.GetComponent<Creature>())
            {
                if (damage != 0)
                {
                    c.GetComponent<Creature>().SetDamage(damage, 1f, true, null, true);
                }
                if (effects != null && effects.Count > 0)
                {
                    // A single effect is applied on its own. With several, RandomEffect picks one
                    // uniformly, since the integer Range excludes its upper bound; otherwise all
                    // of them are applied.
                    if (effects.Count == 1)
                    {
                        c.GetComponent<Creature>().AddEffect(effects[0], true);
                    }
                    else
                    {
                        if (RandomEffect)
                        {
                            int d = Random.Range(0, effects.Count);
                            c.GetComponent<Creature>().AddEffect(effects[d], true);
                        }
                        else
                        {
                            foreach (Debuff d in effects)
                            {
                                c.GetComponent<Creature>().AddEffect(d, true);
                            }
                        }
                    }
                }
            }
            else if (damage != 0 && c.GetComponent<Container>())
            {
                c.GetComponent<Container>().SetDamage(1, true);
            }
        }

        if (DestroySound)
        {
            FindObjectOfType<SFXController>().PlaySFX(DestroySound, transform.position);
        }
        // The particles are removed after 1.2 seconds.
        Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 1.2f);
        Destroy(gameObject);
    }
}
