/*
 * Wall torch that starts lit with probability activateChance. Taking a lit torch puts it out and
 * releases a torch drop that Initialize made once and kept hidden. A Character carrying torchItem
 * can relight an unlit torch, which removes the item and shows a popup. active flips only when one
 * of these two paths ran.
 */
using SmartLocalization;
using UnityEngine;

public class UO_Torch : IUO 
{
    public GameObject activeTorch;
    private GameObject torchDrop;
    public SO_Item torchItem;

    private bool active = false;

    [Range(0,1)]
    public float activateChance = 0.5f;

    public override void Initialize()
    {
        // With activateChance 0 the torch never starts lit; otherwise about that fraction of
        // torches start lit.
        if (Random.value < activateChance) active = true;
        activeTorch.SetActive(active);
        torchDrop = torchItem.CreateDrop();
        torchDrop.SetActive(false); 
    }

    public override bool Condition(Creature t)
    {
        return active || (t is Character && ((Character)t).InventoryContainsItem(torchItem));
    }

    public override void OnUse()
    {
        if(active)
        {
            activeTorch.SetActive(false);
            torchDrop.transform.position = transform.position;
            torchDrop.SetActive(true);
            torchDrop.GetComponent<ItemDrop>().Init(0.1f);
        }
        else if (target is Character && ((Character)target).InventoryContainsItem(torchItem))
        {
            ((Character)target).RemoveItem(torchItem);
            activeTorch.SetActive(true);
            torchDrop.GetComponentInChildren<ItemDrop>().isPlayerDrop = true;
            GameObject.FindGameObjectWithTag("GameController").GetComponentInChildren<PopupTextManager>().
                CreatePopupText(Camera.main.WorldToScreenPoint(transform.position),
                LanguageManager.Instance.GetTextValue("uo_torchOn"), Color.magenta, 1.5f);
        }
        else return;
        active = !active;
    }
}
