/*
 * Receives 2D trigger entries, but its handler does nothing.
 */
using UnityEngine;

public class DamageToGhost : MonoBehaviour {
	private void OnTriggerEnter2D(Collider2D coll) {
	}
}
