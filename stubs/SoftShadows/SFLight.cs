// Plain stand-in for the soft-shadow 2D lighting asset: a light. No lighting is drawn here; the game only
// turns it on and off (enabled).
using UnityEngine;

public class SFLight : MonoBehaviour
{
}
