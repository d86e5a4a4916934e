// Plain stand-in for the soft-shadow 2D lighting asset: a shadow-casting polygon. No shadow is drawn here;
// it keeps the outline and light penetration the game gives it.
using UnityEngine;

public class SFPolygon : MonoBehaviour
{
    public float _lightPenetration;

    public Vector2[] verts = new Vector2[0];

    /// <summary>Takes a collider's outline, moved by the offset, as the polygon's outline.</summary>
    public void _CopyVertsFromCollider(Vector2[] colliderVerts, Vector2 offset)
    {
        verts = new Vector2[colliderVerts.Length];
        for (int i = 0; i < colliderVerts.Length; i++)
            verts[i] = colliderVerts[i] + offset;
    }
}
