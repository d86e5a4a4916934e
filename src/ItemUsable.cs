/*
 * Consumable item with a buff, a passive flag, a use sound and a stack count starting at 1.
 */
using UnityEngine;
using System;
using SmartLocalization;

[Serializable]
[SerializeField]
[DisallowMultipleComponent]
public class ItemUsable : Item
{
    #region Fields

    /// <summary>
    /// Eфекты
    /// </summary>
    [SerializeField]
    public Buff effect;

    public bool passive;
    public bool destroyOnUsePassive;
    public AudioClip useSound;

    //стек
    public int count = 1;

    #endregion

    /// <summary>
    /// Creates a new ItemUsable when itemOut is null, lets Item.Copy fill the shared fields, then
    /// copies the usable fields, including the stack count.
    /// </summary>
    public ItemUsable Copy(ItemUsable item, ItemUsable itemOut) {
        if (itemOut == null) {
            itemOut = new ItemUsable();
        }
        itemOut = (ItemUsable)Item.Copy(item, itemOut);
        itemOut.effect = item.effect;
        itemOut.passive = item.passive;
        itemOut.destroyOnUsePassive = item.destroyOnUsePassive;
        itemOut.count = item.count;
        itemOut.useSound = item.useSound;

        return itemOut;
    }
}
