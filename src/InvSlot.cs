/*
 * Caches this object's Image on Awake, and DisplaySlot copies the assigned item's Icon into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvSlot : MonoBehaviour
{

    Image icon;
    public ItemEquip item;
    private void Awake()
    {
        icon = GetComponent<Image>();
    }
    void DisplaySlot()
    {
        icon.sprite = item.Icon;
    }

}
