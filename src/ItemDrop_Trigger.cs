/*
 * Relays 2D trigger enter and exit events from this collider to the ItemDrop on this object or a
 * parent, looking it up again whenever the cached reference is null.
 */
using UnityEngine;

public class ItemDrop_Trigger : MonoBehaviour
{
    ItemDrop itemDrop;

    void OnEnable()
    {
        itemDrop = transform.GetComponentInParent<ItemDrop>();
    }


    void OnTriggerExit2D(Collider2D collision)
    {
        if (itemDrop == null) {
            itemDrop = transform.GetComponentInParent<ItemDrop>();
        }

        itemDrop.OnTriggerExit2D_Function(collision);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (itemDrop == null) {
            itemDrop = transform.GetComponentInParent<ItemDrop>();
        }

        itemDrop.OnTriggerEnter2D_Function(collision);
    }
}
