/*
 * Relays pointer events to a child VirtualJoystick, moving it to the press point and back to its
 * recorded start position on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveVJ : MonoBehaviour,IDragHandler,IPointerDownHandler,IPointerUpHandler
{
	VirtualJoystick VJ;
	Vector2 VJ_startPosition;
	RectTransform VJ_RT;

	RectTransform RT;


	void Start()
	{
		VJ = GetComponentInChildren<VirtualJoystick>();
		VJ_RT = VJ.GetComponent<RectTransform>();
		VJ_startPosition = VJ_RT.anchoredPosition;
		RT = GetComponent<RectTransform>();
	}

	public virtual void OnDrag(PointerEventData ped)
	{
		VJ.OnDrag(ped);
	}

	public virtual void OnPointerDown(PointerEventData ped)
	{

		// Skips a press while the joystick is already touched, so it isn't moved mid-drag.
		if(VJ.touched == false)
		{
			VJ_RT.anchoredPosition = new Vector3(ped.position.x, ped.position.y);
			VJ.OnPointerDown(ped);
		}

	}

	public virtual void OnPointerUp(PointerEventData ped)
	{
		VJ_RT.anchoredPosition = VJ_startPosition;
		VJ.OnPointerUp(ped);
	}
}
