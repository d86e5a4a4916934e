/*
 * Shows a tooltip through the TipsManager singleton. Pointer enter or select sends an anchor point
 * and the text for the saved language. Exit, deselect, click or disabling the object hides the
 * tip. The anchor is cached on enable and again a quarter second after Start, unless
 * getVectorEveryTime recomputes it on each enter or select.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TipOnSelect : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{

	public string text_RU;
	public string text_EN;

	Vector2 tempVector;

	public Transform customPosition;

	public bool left;

	public bool getVectorEveryTime;

	// Use this for initialization
	IEnumerator Start()
	{
		// The realtime wait still elapses when timeScale is 0, so the anchor is recomputed in
		// paused menus too.
		yield return new WaitForSecondsRealtime(0.25f);
		ResetTempVector();
	}

    private void OnEnable()
    {
		ResetTempVector();
	}

    public void ResetTempVector()
        {
		// The anchor starts at customPosition if set, else at this object. It shifts a fifth of
		// the rect width (right when left is set, otherwise left) and down a third of the height.
		// For example, width 200, height 60 and left true give x +40 and y -18.
		tempVector = customPosition != null ? customPosition.position : transform.position;
		if (left)
		tempVector.x += GetComponent<RectTransform>().sizeDelta.x / 5;
		else
			tempVector.x -= GetComponent<RectTransform>().sizeDelta.x /5;

		tempVector.y -= GetComponent<RectTransform>().sizeDelta.y /3;
		}
	public void OnSelect(BaseEventData eventData)
	{
		if (getVectorEveryTime)
        {
			tempVector = customPosition != null ? customPosition.position : transform.position;
			if (left)
				tempVector.x += GetComponent<RectTransform>().sizeDelta.x / 5;
			else
				tempVector.x -= GetComponent<RectTransform>().sizeDelta.x / 5;

			tempVector.y -= GetComponent<RectTransform>().sizeDelta.y / 3;
		}
		// A saved lang of 0 picks text_EN, and any other value picks text_RU.
		if (TipsManager.Instance)
			TipsManager.Instance.OnObjectSelected(tempVector, FileBasedPrefs.GetInt("lang", 0) == 0 ? text_EN:text_RU, left);
	}

	public void OnDeselect(BaseEventData eventData)
	{
		if (TipsManager.Instance)
			TipsManager.Instance.Disable();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (TipsManager.Instance)
			TipsManager.Instance.Disable();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (getVectorEveryTime)
		{
			tempVector = customPosition != null ? customPosition.position : transform.position;
			if (left)
				tempVector.x += GetComponent<RectTransform>().sizeDelta.x / 5;
			else
				tempVector.x -= GetComponent<RectTransform>().sizeDelta.x / 5;

			tempVector.y -= GetComponent<RectTransform>().sizeDelta.y / 3;
		}
		if (TipsManager.Instance)
			TipsManager.Instance.OnObjectSelected(tempVector, FileBasedPrefs.GetInt("lang", 0) == 0 ? text_EN : text_RU, left);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (TipsManager.Instance)
			TipsManager.Instance.Disable();
	}

    private void OnDisable()
    {
		// The tip is hidden only if its text still matches this object's text, so disabling this
		// object does not close a tip another object has shown since.
		if (TipsManager.Instance && TipsManager.Instance.tip.text == (FileBasedPrefs.GetInt("lang", 0) == 0 ? text_EN : text_RU))
			TipsManager.Instance.Disable();
	}
}
