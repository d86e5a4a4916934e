/*
 * Keeps an arrow on the player, pointing at a target set by ChangeTarget or, until then, at the
 * Stairs whenever they are off screen. The child sprite is hidden when there is nothing to point
 * at.
 */
using UnityEngine;

public class UIArrowToTarget : MonoBehaviour{
	
    Stairs stairs;
    Transform characterTransform;
    GameObject image;
    public bool notStairs;
    Transform target;

	// Use this for initialization
	void Start() {
        stairs = FindObjectOfType<Stairs>();
        characterTransform = FindObjectOfType<PlayerController>().transform;
        image = GetComponentInChildren<SpriteRenderer>().gameObject;
    }

    public void ChangeTarget(Transform target) {
        this.target = target;
        // From now on the stairs are no longer tracked; if this target is destroyed, the arrow
        // just hides.
        notStairs = true;
    }

    // Update is called once per frame
    void Update(){
        if (notStairs && target) {
            transform.position = characterTransform.position;
            // Hidden within about 1.22 units (squared distance 1.5) of the target.
            image.SetActive(target && (transform.position - target.position).sqrMagnitude > 1.5f);
            if (!image.activeInHierarchy) {
                return;
            }
            Vector3 difference = target.position - transform.position;
            // Angle from the +x axis in degrees, applied as a z rotation; for example, a target
            // straight above gives 90.
            float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);
        } else if (!notStairs && !stairs.visible){
            transform.position = characterTransform.position;
            Vector3 difference = stairs.transform.position - transform.position;
            float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);
            if (!image.activeInHierarchy) {
                image.SetActive(true);
            }
        } else {
            if (image.activeInHierarchy) {
                image.SetActive(false);
            }
        }
	}
}
