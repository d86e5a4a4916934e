/*
 * On each enable, turns the attached SFLight on or off to match the other-light video toggle,
 * unless no SettingsManager instance exists.
 */
using UnityEngine;

[RequireComponent(typeof(SFLight))]
public class OtherLight_OnEnable : MonoBehaviour {

	private SFLight _light;

	void OnEnable () {
        if(!_light)
			_light = GetComponent<SFLight>();
		if(_light && SettingsManager.Instance) {
			_light.enabled = SettingsManager.Instance.vid_otherLight.isOn;
		}
	}
}
