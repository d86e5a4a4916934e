/*
 * Each frame after movement, writes this object's 2D position into the shared fog material under
 * "_Player<number>_Pos"; for example, number 1 sets "_Player1_Pos".
 */
using UnityEngine;

public class FogOfWarPlayer : MonoBehaviour{
    public UnityEngine.Renderer FogOfWarRenderer;
    public int number;

    private Vector3 pos;

	void LateUpdate(){
        pos.x = transform.position.x;
        // World y goes into the vector's z, and pos.y stays 0.
        pos.z = transform.position.y;

        FogOfWarRenderer.sharedMaterial.SetVector("_Player" + number + "_Pos", pos);
    }
}
