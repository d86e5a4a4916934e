/*
 * Toggles ActivatedGo, keeping it active for timeEnabled seconds and inactive for timeDisabled
 * seconds.
 */
using UnityEngine;

public class TrapEnableDisable : MonoBehaviour
{
    float time;
    public float timeEnabled;
    public float timeDisabled;
    public GameObject ActivatedGo;

	void FixedUpdate () {
		if(Time.time > time)
        {
            ActivatedGo.SetActive(!ActivatedGo.activeInHierarchy);
            time += ActivatedGo.activeInHierarchy ? timeEnabled : timeDisabled;
        }
	}
}
