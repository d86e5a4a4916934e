// Plain stand-in for an on-screen virtual joystick (touch stick): nothing is drawn; it keeps whether a
// pointer is on it (the game reads only that).
using UnityEngine;
using UnityEngine.EventSystems;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public bool touched;

    public void OnPointerDown(PointerEventData ped)
    {
        touched = true;
    }

    public void OnDrag(PointerEventData ped)
    {
    }

    public void OnPointerUp(PointerEventData ped)
    {
        touched = false;
    }
}
