/*
 * Copies the target's position each frame. When the target is gone it destroys, by default, the
 * whole root hierarchy, or only this object when destroyRoot is off.
 */
using UnityEngine;

public class FollowForObject : MonoBehaviour {

    public Transform target;
    Transform myTransform;
    public bool destroyWithoutTarget = true;
    public bool destroyRoot = true;

    void Awake(){
        myTransform = transform;
    }

    void Update(){
        // Unity's null check is also true once the target object has been destroyed.
        if (target == null) {
            if (destroyWithoutTarget){
                Destroy(destroyRoot ? myTransform.root.gameObject : gameObject);
            }
            return;
        }

		myTransform.position = target.position;        
    }
}
