/*
 * Once within 2 units of the player, pulls this object's parent toward the player by the offset
 * times the frame time, so it slows as it closes in.
 */
using UnityEngine;

public class MoveToPlayer : MonoBehaviour {

    float sqrDistance;
    Transform target;

    void FixedUpdate() {
        if (!target) {
            target = FindObjectOfType<PlayerController>().transform;
        }

        sqrDistance = (target.transform.position - transform.position).sqrMagnitude;
        if (sqrDistance < 4f)
            transform.parent.Translate((target.transform.position - transform.position) * Time.deltaTime);
    }
}
