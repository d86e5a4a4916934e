// Plain stand-in for the soft-shadow 2D lighting asset: the renderer that would draw lights and shadows
// (nothing is drawn here); it keeps the ambient light colour the game sets.
using UnityEngine;

public class SFRenderer : MonoBehaviour
{
    public Color ambientLight = Color.black;
}
