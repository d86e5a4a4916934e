using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating texts over the game (damage, heals, money, item names). Each one is a copy of
/// PopupTextGO placed under PopupContainer at a screen position; it rises for lifeTime seconds and
/// is then destroyed. Nothing is created while showPopup is off (the pause menu's popups toggle).
/// </summary>
public class PopupTextManager : MonoBehaviour {

    public GameObject PopupTextGO;
    public Transform PopupContainer;

    public bool showPopup = true;
    public float lifeTime = 1f;
    /// <summary>
    /// Rise in screen units per second.
    /// </summary>
    public float floatSpeed = 40f;

    List<Transform> popups = new List<Transform>();

    /// <summary>
    /// position is a screen position (Camera.WorldToScreenPoint); scale multiplies the text's size.
    /// </summary>
    public void CreatePopupText(Vector2 position, string text, Color color, float scale = 1f) {
        if (!showPopup) {
            return;
        }

        GameObject popup = Instantiate(PopupTextGO, PopupContainer);
        popup.transform.position = position;
        popup.transform.localScale = Vector3.one * scale;

        Text popupText = popup.GetComponentInChildren<Text>();
        popupText.text = text;
        popupText.color = color;

        popups.Add(popup.transform);
        Destroy(popup, lifeTime);
    }

    void Update() {
        // Destroyed popups are dropped from the list; the others keep rising.
        for (int i = popups.Count - 1; i >= 0; i--) {
            if (!popups[i]) {
                popups.RemoveAt(i);
            } else {
                popups[i].position += Vector3.up * floatSpeed * Time.deltaTime;
            }
        }
    }
}
