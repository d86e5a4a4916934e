/*
 * Each physics step, adds HP to any Creature inside the trigger, at a rate of speed points per
 * second.
 */
using UnityEngine;

public class HealthRegen : MonoBehaviour
{
    public float speed;

	private void OnTriggerStay2D(Collider2D coll)
    {
        if(coll.GetComponent<Creature>())
        {
            coll.GetComponent<Creature>().HP_cur += Time.deltaTime * speed;
        }        
    }
}
