/*
 * Deactivates this object on enable unless the local date falls within the fixed year, month and
 * day range below.
 */
using UnityEngine;

public class Temp_Nov2017_discount : MonoBehaviour {

	private void OnEnable() {
		this.gameObject.SetActive(System.DateTime.Now.Year == 2018 && System.DateTime.Now.Month == 6 && System.DateTime.Now.Day >= 12 && System.DateTime.Now.Day <= 19);
	}
}
