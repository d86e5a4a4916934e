/*
 * Update looks for a Character every frame until one is found, then keeps that reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsableSlot : MonoBehaviour {

    public Image icon;
    public Image cd;
    public Text countText;
    public Button SlotBtn;

    float curCD;

    ItemUsable curItem;

    Character character;

    void Update() {
        if (!character) {
            character = FindObjectOfType<Character>();
        }
    }

}
