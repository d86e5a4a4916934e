/*
 * Each physics step, adds ST to any Creature inside the trigger, at a rate of speed points per
 * second.
 */
using UnityEngine;

public class ManaRegen : MonoBehaviour
{
    public float speed;

	private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
        {
            coll.GetComponent<Creature>().ST_cur += Time.deltaTime * speed;
        }
    }
}
