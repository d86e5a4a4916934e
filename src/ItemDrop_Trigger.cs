using UnityEngine;

/// <summary>
/// Forwards trigger events from a child collider to the ItemDrop on a parent, resolving it again if
/// it was not found yet.
/// </summary>
public class ItemDrop_Trigger : MonoBehaviour
{
    ItemDrop ID;

    void OnEnable()
    {
        ID = transform.GetComponentInParent<ItemDrop>();
    }


    void OnTriggerExit2D(Collider2D collision)
    {
        if (ID == null) {
            ID = transform.GetComponentInParent<ItemDrop>();
        }

        ID.OnTriggerExit2D_Function(collision);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (ID == null) {
            ID = transform.GetComponentInParent<ItemDrop>();
        }

        ID.OnTriggerEnter2D_Function(collision);
    }
}
