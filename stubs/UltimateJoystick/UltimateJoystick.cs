// Plain stand-in for the Ultimate Joystick asset (an on-screen touch stick): no touch screen is drawn here;
// the axes read 0 unless pointer events move the stick. Holds the fields the game sets.
using UnityEngine;
using UnityEngine.EventSystems;

public class UltimateJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>The name GetUltimateJoystick finds it by (the game asks for "Movement").</summary>
    public string joystickName = "Movement";

    /// <summary>Size of the stick's reach, in units of BaseRadius screen pixels.</summary>
    public float radiusModifier = 4.5f;
    public const float BaseRadius = 20f;

    /// <summary>Running is done by pushing the stick to its rim (then `run` is true while it is there).</summary>
    public bool stickRun;
    public bool run;

    /// <summary>Set while the settings screen shows the stick.</summary>
    public bool settingsMod;

    Vector2 center;
    Vector2 axes;

    public static UltimateJoystick GetUltimateJoystick(string name)
    {
        foreach (var joystick in FindObjectsOfType<UltimateJoystick>())
            if (joystick.joystickName == name)
                return joystick;
        return null;
    }

    public float GetHorizontalAxis() => axes.x;

    public float GetVerticalAxis() => axes.y;

    /// <summary>Nothing is laid out on screen here.</summary>
    public void UpdatePositioning() { }

    public void OnPointerDown(PointerEventData eventData)
    {
        center = eventData.position;
        axes = Vector2.zero;
        run = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        float radius = BaseRadius * radiusModifier;
        Vector2 offset = (eventData.position - center) / radius;
        run = stickRun && offset.magnitude >= 1f;
        axes = offset.magnitude > 1f ? offset.normalized : offset;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        axes = Vector2.zero;
        run = false;
    }
}
