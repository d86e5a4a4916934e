/*
 * Keeps this object active only during October and on November 1 (local time).
 */
using UnityEngine;

public class TempXP_Bonus : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		 this.gameObject.SetActive(System.DateTime.Now.Month == 10 || (System.DateTime.Now.Month == 11 && System.DateTime.Now.Day <= 1));
	}
	
}
