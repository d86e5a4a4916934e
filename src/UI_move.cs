/*
 * Restores the control's saved position on enable. While moveUI is set, dragging moves it within
 * clamped bounds and saves each move. Reset restores and saves the default position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Draggable on-screen button; positions, the default one too, are in 1280x800 reference units,
/// stored under id + "_x" and id + "_y" and scaled to the resolution on enable.
/// </summary>
public class UI_move : MonoBehaviour, IDragHandler
{
	public Vector2 defaultPosition;
	public Vector2 clampPositionMin;
	public Vector2 clampPositionMax;
	public bool moveUI;

	public string id = "butt_";

	public void OnEnable()
    {
		// The scale uses the saved set_resX and set_resY when present, and the monitor resolution
		// otherwise. For example, a width of 1920 gives 1.5, so a saved x of 100 lands at 150.
		float coefficientX = PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width) / (float)1280;
		float coefficientY = PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height) / (float)800;

		GetComponent<RectTransform>().position = new Vector2(
			coefficientX * PlayerPrefs.GetFloat(id + "_x", defaultPosition.x),
			coefficientY * PlayerPrefs.GetFloat(id + "_y", defaultPosition.y));
	}

	public void Reset()
    {
		float coefficientX = PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width) / (float)1280;
		float coefficientY = PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height) / (float)800;


		GetComponent<RectTransform>().position = new Vector2(
			coefficientX * defaultPosition.x,
			coefficientY * defaultPosition.y);

		// Dividing by the coefficient stores the position back in reference units, for example 150
		// / 1.5 = 100.
		PlayerPrefs.SetFloat(id + "_x", GetComponent<RectTransform>().position.x/coefficientX);
		PlayerPrefs.SetFloat(id + "_y", GetComponent<RectTransform>().position.y/coefficientY);
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		if (moveUI)
		{
			// Clamping and saving here use the monitor resolution, whereas OnEnable scales by
			// set_resX and set_resY when those are saved.
			GetComponent<RectTransform>().position = new Vector2(
				Mathf.Clamp(eventData.position.x, clampPositionMin.x * Screen.currentResolution.width / 1280, clampPositionMax.x * Screen.currentResolution.width / 1280),
				Mathf.Clamp(eventData.position.y, clampPositionMin.y * Screen.currentResolution.height / 800, clampPositionMax.y * Screen.currentResolution.height / 800));

			PlayerPrefs.SetFloat(id + "_x", GetComponent<RectTransform>().position.x/Screen.currentResolution.width*1280);
			PlayerPrefs.SetFloat(id + "_y", GetComponent<RectTransform>().position.y /Screen.currentResolution.height*800);
		}
	}
}
