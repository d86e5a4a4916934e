/*
 * Tracks in visible whether any camera currently renders this object.
 */
using UnityEngine;

public class Stairs : MonoBehaviour{
    public bool visible;

    void OnBecameVisible(){
        visible = true;
    }

    void OnBecameInvisible(){
        visible = false;
    }
}
