/*
 * Shows or hides this object's Image, or its Text if it has no Image, depending on whether the
 * saved input preference is gamepad. OnEnable reads that preference once and applies it straight
 * away. FixedUpdate then reapplies the same show value every 0.5 to 1.5 seconds, which undoes
 * outside changes to the component's enabled state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveIfGamepad : MonoBehaviour {

	/// <summary>
	/// Inverts the result: when true, the graphic is disabled in gamepad mode and enabled
	/// otherwise.
	/// </summary>
	public bool deactive;
	public bool show;

	Image image;
	Text text;
	
	/// <summary>
	/// Next Time.time at which FixedUpdate checks again; it starts at 0, so the first FixedUpdate
	/// always checks.
	/// </summary>
	float time;
	float time_delay;

	public void OnEnable(){
		show = (PlayerPrefs.GetInt("input") == (int)GameManager.InputTypes.GAMEPAD);
		image = this.GetComponent<Image>();
		// A random delay per instance keeps the checks from all landing on the same frame.
		time_delay = Random.Range(0.5f, 1.5f);

		if (image) {
			if (show && image.enabled==deactive) {
				image.enabled = !deactive;
			} else if (!show && image.enabled != deactive) {
				image.enabled = deactive;
			}
		} else if (this.GetComponent<Text>()) {
			text = this.GetComponent<Text>();
			if (show && text.enabled == deactive) {
				text.enabled = !deactive;
			} else if (!show && text.enabled != deactive) {
				text.enabled = deactive;
			}
		}
	}

	void FixedUpdate () {
		if (Time.time > time) {
			if (image) {
				if (show && image.enabled == deactive){
					image.enabled = !deactive;
				} else if (!show && image.enabled != deactive) {
					image.enabled = deactive;
				}
			} else if (text) {
				if (show && text.enabled == deactive){
					text.enabled = !deactive;
				} else if (!show && text.enabled != deactive) {
					text.enabled = deactive;
				}
			}

			time = Time.time + time_delay;
		}
	}
}
