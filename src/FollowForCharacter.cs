/*
 * Keeps this object on the player's position, optionally clamped into a rectangle that
 * MinimapController sets.
 */
using UnityEngine;

public class FollowForCharacter : MonoBehaviour {
	
    public bool useBorder;
    public Vector2 minBorder;
    public Vector2 maxBorder;

    Transform target;
    Vector2 targetPos;

    void Update () {
        // Searches for a PlayerController every frame until one exists, so the follower can start
        // before the player spawns.
        if (!target){
            if (FindObjectOfType<PlayerController>()){
                target = FindObjectOfType<PlayerController>().transform;                
            }
        }

        if (target == null){
            return;
        }
        targetPos = target.position;

        if (useBorder){
            targetPos.x = Mathf.Clamp(targetPos.x, minBorder.x, maxBorder.x);
            targetPos.y = Mathf.Clamp(targetPos.y, minBorder.y, maxBorder.y);
        }

        // targetPos is a Vector2, so the resulting z is 0.
        transform.position = targetPos;
    }
}
