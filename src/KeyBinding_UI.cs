using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one KeyContainer row per rebindable action and wires vertical gamepad navigation between
/// rows, keeping the scroll view following the selected row.
/// </summary>
public class KeyBinding_UI : MonoBehaviour {

    public GameObject KeyContainer_Prefab;
    public Transform ContainerTransform;
    public Scrollbar VerticalScroll;
    private int containerSize;
    private Navigation nav;

    void Start() {
        Initialize();
    }

    public void Initialize() {
        Debug.Log("Inialize");
        AllButtons[] allBut = AllButtons.GetValues(typeof(AllButtons)) as AllButtons[];
        // The last four actions in playerActions get no row; allBut is indexed in step with
        // Actions, so the two orders must match.
        int containersAmount = KeyBinding.Instance.playerActions.Actions.Count - 4;
        for (int i = 0; i < containersAmount; i++) {
            // Existing rows are reused and refreshed, so Initialize can run again after each
            // rebind without duplicating rows.
            if (i < ContainerTransform.childCount) {
                ContainerTransform.GetChild(i).GetComponent<KeyContainer>().SetKey(allBut[i], KeyBinding.Instance.playerActions.Actions[i]);
            } else {
                Instantiate(KeyContainer_Prefab, ContainerTransform).GetComponent<KeyContainer>().SetKey(allBut[i], KeyBinding.Instance.playerActions.Actions[i]);
            }
            // The row name is its index as text; SelectVertical parses it back to compute the
            // scroll position.
            ContainerTransform.GetChild(i).name = i.ToString();
            for (int j = 1; j <= 3; j++) {
                // Row 0 has no row above it, so links start from row 1; children 1 to 3 of a row
                // are its three binding buttons.
                if (i > 0) {
                    Nav(i, j);
                }
            }
        }
        containerSize = ContainerTransform.childCount;
    }

    /// <summary>
    /// Links button column of row and of row - 1 both ways. Navigation is a struct, so each copy is
    /// edited and assigned back.
    /// </summary>
    void Nav(int row, int column) {
        nav = ContainerTransform.GetChild(row).GetChild(column).GetComponent<Button>().navigation;
        nav.selectOnUp = ContainerTransform.GetChild(row - 1).GetChild(column).GetComponent<Button>();
        ContainerTransform.GetChild(row).GetChild(column).GetComponent<Button>().navigation = nav;
        nav = ContainerTransform.GetChild(row - 1).GetChild(column).GetComponent<Button>().navigation;
        nav.selectOnDown = ContainerTransform.GetChild(row).GetChild(column).GetComponent<Button>();
        ContainerTransform.GetChild(row - 1).GetChild(column).GetComponent<Button>().navigation = nav;
    }

    IEnumerator tempCoroutine;
    public void SelectVertical(GameObject go) {
        float row = 0;
        if (float.TryParse(go.name, out row)) {

            if (tempCoroutine != null) {
                StopCoroutine(tempCoroutine);
            }
            // Rows 0 to 4 use (size - row) / size, later rows take one more row off. With 20 rows,
            // row 2 gives 0.9 and row 10 gives 0.45.
            if (row < 5) {
                tempCoroutine = VerticalLerp((containerSize - row) / containerSize);
            } else {
                tempCoroutine = VerticalLerp((containerSize - row - 1) / containerSize);
            }
            StartCoroutine(tempCoroutine);
        }
    }

    IEnumerator VerticalLerp(float yPos) {
        Debug.Log($"Vertical: {yPos}");
        // Lerp only approaches the target, so the coroutine ends once within 0.001 of it; a newer
        // SelectVertical stops it.
        while (Mathf.Abs(VerticalScroll.value - yPos) > 0.001f) {
            // Unscaled time keeps the scroll moving while the game is paused.
            VerticalScroll.value = Mathf.Lerp(VerticalScroll.value, yPos, 6.5f * Time.unscaledDeltaTime);
            yield return new WaitForEndOfFrame();
        }
    }
}
