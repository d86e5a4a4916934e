/*
 * One row of the key-binding list: it shows an action's localized title and up to three bound
 * inputs, and starts a rebind for one of them. SetKey(keyCode, action) stores the action and
 * redraws the row. SetNewKey marks one button and has the InControl action listen for a new
 * binding. A coroutine then waits until listening stops and calls KeyBinding_UI.Initialize, which
 * redraws every row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InControl;
using SmartLocalization;

public class KeyContainer : MonoBehaviour {

    public AllButtons keyCode;
    public Text title;
    public Button but1, but2, but3;
    private int index;
    private KeyBinding_UI KB;
    private PlayerAction action;
    private IEnumerator bindingWait;

    /// <summary>
    /// Instantiate runs OnEnable before SetKey can pass an action, so the redraw is skipped until
    /// an action has been stored.
    /// </summary>
    public void OnEnable() {
        if (action != null) {
            SetKey();
        }
        KB = FindObjectOfType<KeyBinding_UI>();
    }

    public void SetKey(AllButtons keyCode, PlayerAction action) {
        this.keyCode = keyCode;
        this.action = action;
        SetKey();
    }
    public void SetKey() {
        title.text = LanguageManager.Instance.GetTextValue($"key_{keyCode}");
        // Each button shows the binding at its own slot, or an empty label when the action has
        // fewer bindings. The 0.45 alpha is the idle look.
        but1.GetComponentInChildren<Text>().text = action.Bindings.Count >= 1 ? action.Bindings[0].Name : string.Empty;
        but1.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
        but2.GetComponentInChildren<Text>().text = action.Bindings.Count >= 2 ? action.Bindings[1].Name : string.Empty;
        but2.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
        but3.GetComponentInChildren<Text>().text = action.Bindings.Count >= 3 ? action.Bindings[2].Name : string.Empty;
        but3.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
    }

    /// <summary>
    /// Index 0 to 2 picks the button. An existing binding in that slot is replaced, and an empty
    /// slot gets a new binding. Any other index changes no button and starts no listening.
    /// </summary>
    public void SetNewKey(int index) {
        if (index == 0) {
            but1.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
            but1.GetComponentInChildren<Text>().text = $"...";
            if (action.Bindings.Count >= 1) {
                action.ListenForBindingReplacing(action.Bindings[0]);
            } else {
                action.ListenForBinding();
            }
        } else if (index == 1) {
            but2.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
            but2.GetComponentInChildren<Text>().text = $"...";
            if (action.Bindings.Count >= 2) {
                action.ListenForBindingReplacing(action.Bindings[1]);
            } else {
                action.ListenForBinding();
            }
        } else if (index == 2) {
            but3.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
            but3.GetComponentInChildren<Text>().text = $"...";
            if (action.Bindings.Count >= 3) {
                action.ListenForBindingReplacing(action.Bindings[2]);
            } else {
                action.ListenForBinding();
            }
        }
        this.index = index;
        // Stopping the earlier wait leaves a single coroutine to refresh the list for the latest
        // rebind.
        if (bindingWait != null) {
            StopCoroutine(bindingWait);
        }
        bindingWait = SetNewKeyCoroutine();
        StartCoroutine(bindingWait);
    }

    IEnumerator SetNewKeyCoroutine() {
        // The realtime wait still runs while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.05f);
        Debug.Log("START BINDING.");
        while (action.IsListeningForBinding) {
            Debug.Log($"try change {keyCode}...");
            yield return null;
        }
        // Once listening ends, all rows are rebuilt so that every row shows the current bindings.
        KB.Initialize();
    }

    /// <summary>
    /// KeyBinding_UI reads this GameObject's name as the row number when it scrolls.
    /// </summary>
    public void SelectVertical() {
        KB.SelectVertical(gameObject);
    }
}
