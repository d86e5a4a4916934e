/*
 * Damages whatever is inside the trigger at most once every timeCD seconds, with one cooldown
 * shared by all colliders.
 */
using UnityEngine;

public class TrapDamageContinus : MonoBehaviour
{
    float currentTime;
    public float timeCD = 0.2f;
    public float damage = 0.3f;

    private void OnEnable()
    {
        // Zero lets the first contact after enabling hit at once.
        currentTime = 0;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (Time.time > currentTime)
        {
            if (collision.GetComponent<Creature>())
            {
                collision.GetComponent<Creature>().SetDamage(damage, 1.0f, true);
            }
            else if (collision.GetComponent<Container>())
            {
                // A container hit with damage 0.3 takes 0.3; with damage 3 it takes 1.
                collision.GetComponent<Container>().SetDamage(damage < 1 ? damage : damage/3, true);
            }
            currentTime = Time.time + timeCD;
        }
    }
}
