/*
 * Singleton owning one tooltip Text, created from tipPrefab under canvasTransform and hidden at
 * start. OnObjectSelected moves, aligns and shows it, and Disable hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsManager : MonoBehaviour
{
	public GameObject tipPrefab;
	public Transform canvasTransform;
	public Text tip;

	public static TipsManager Instance;

	// Use this for initialization
	void Awake()
	{
		if (Instance == null)
		{
			tip = Instantiate(tipPrefab, canvasTransform).GetComponent<Text>();

			Disable();

			Instance = this;
		}
		else
			Destroy(this);
    }

	public void OnObjectSelected(Vector2 position, string text, bool left)
	{
		tip.text = text;
		tip.transform.position = position;
		tip.alignment = left?TextAnchor.UpperRight:TextAnchor.UpperLeft;
		// Pivot x is 1 for left, so the tip extends leftwards from the given position.
		tip.rectTransform.pivot = new Vector2(left?1:0, 1);
		tip.gameObject.SetActive(true);
	}

	public void Disable()
    {
		tip.gameObject.SetActive(false);
    }
}
