/*
 * Drives paged tutorial dialogue. ShowMessage stores the pages, plays the right- or left-panel
 * show animation and writes the first page plus a localized continue hint chosen by input type.
 * Each Confirm press in Update calls RequestMessage, which either plays a change animation and
 * writes the next page ten frames later, or, after the last page, plays the hide animation,
 * notifies ScriptManager and clears the camera's dialogueOffset. The showed flag gates input while
 * the change coroutine is pending. A separate animated message is shown by ShowTutorialMessage
 * after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialNew : MonoBehaviour
{
	public string show = "tutorial_show";
	public string change = "tutorial_change";
	public string hide = "tutorial_hide";

	public string showLeft = "tutorial_showLeft";
	public string changeLeft = "tutorial_changeLeft";
	public string hideLeft = "tutorial_hideLeft";

	public Text tutorialText;
	public Text tutorialTextLeft;

	public Transform Hand;

	private ScriptManager Manager;

	string[] strs;

	Animation animator;

	int index = 0;

	CameraController _cc;
	private CameraController CC { get
        {
			// The lookup is lazy, so the property still works if the camera controller was missing
			// in Awake or has been destroyed since.
			if (!_cc)
				_cc = FindObjectOfType<CameraController>();
			return _cc;
        }
		set
        {
			_cc = value;
        }
	}

	bool right;
	bool showed;

	public Text tutMessageText;
	Animator tutMessageAnim;

	bool canClose = true;

	// Use this for initialization
	void Awake()
	{
		animator = GetComponent<Animation>();
		CC = FindObjectOfType<CameraController>();
		Manager = FindObjectOfType<ScriptManager>();
		tutMessageAnim = tutMessageText.GetComponent<Animator>();
	}

	public void ShowMessage(string[] strs, bool canClose = true, bool right = true)
	{
		// An empty array leaves the pages and showed untouched, but canClose is still overwritten
		// below.
		if (strs.Length > 0)
		{
			showed = true;
			this.right = right;
			index = 0;

            string closeString = String.Empty;
			// Closable pages get the Confirm hint. Unclosable right-side pages get a TAB or BACK
			// hint on PC or gamepad. Unclosable left-side pages, and right-side pages on other
			// input types, get no hint.
			if (canClose)
			{
				if (GameManager.Instance.inputType == GameManager.InputTypes.PC)
					closeString = (FileBasedPrefs.GetInt("lang", 0) == 0 ?
						"\n\n<color=white> -press SPACE to continue- </color>"
						: "\n\n<color=white> -нажмите ПРОБЕЛ чтобы продолжить- </color>");
				else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
					closeString = (FileBasedPrefs.GetInt("lang", 0) == 0 ?
						"\n\n<color=white> -press A to continue- </color>"
						: "\n\n<color=white> -нажмите A чтобы продолжить- </color>");
				else
					closeString = (FileBasedPrefs.GetInt("lang", 0) == 0 ?
						"\n\n<color=white> -press to continue- </color>"
						: "\n\n<color=white> -нажмите чтобы продолжить- </color>");
				
			}else if (right)
            {
				if (GameManager.Instance.inputType == GameManager.InputTypes.PC)
					closeString = (FileBasedPrefs.GetInt("lang", 0) == 0 ?
						"\n\n<color=white> -press TAB to continue- </color>"
						: "\n\n<color=white> -нажмите TAB чтобы продолжить- </color>");
				else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
					closeString = (FileBasedPrefs.GetInt("lang", 0) == 0 ?
						"\n\n<color=white> -press BACK to continue- </color>"
						: "\n\n<color=white> -нажмите BACK чтобы продолжить- </color>");
			}


			if (right)
            {
				animator.Play(show);

				tutorialText.text = strs[index] + closeString;
			}
			else
            {
				print(showLeft);
				animator.Play(showLeft);
				tutorialTextLeft.text = strs[index] + closeString;
            }
				

			// Set here and cleared in this class only when the last page is closed.
			CC.dialogueOffset = true;

			this.strs = strs;
		}
		this.canClose = canClose;
	}

	public void ShowTutorialMessage(string message, float delay = 1.8f)
    {
		tutMessageText.text = message;
		Invoke(nameof(ShowTutorialMessageInvoke), delay);
    }

	void ShowTutorialMessageInvoke()
    {
		tutMessageAnim.SetBool("pingPong", true);
	}

	public void HideTutorialMessage()
    {
		tutMessageAnim.SetBool("pingPong", false);
    }

	// Update is called once per frame
	public void Update()
	{
		if (showed && KeyBinding.Instance.playerActions.Confirm.WasPressed)
		{
			RequestMessage();
		}
	}

	public void RequestMessage(bool closeAnyway = false)
	{
		// Returns while the change coroutine is pending or the pages are unclosable, unless
		// closeAnyway forces it. With two pages, the first call shows page index 1, and the second
		// raises index to 2 and hides the panel.
		if (!showed || (!canClose && !closeAnyway))
			return;

		index++;

		if (strs.Length > index)
		{
			animator.Play(right ? change : changeLeft);
			StartCoroutine(ChangeTextCoroutine());
		}
		else
		{
			animator.Play(right ? hide : hideLeft);
			Manager.EndOfTutorial();
			CC.dialogueOffset = false;
		}

		// After the last page, showed stays false, so Confirm is ignored until ShowMessage runs
		// again.
		showed = false;
	}

    public void SetHandPosition(Vector2 position, Vector3 angle)
	{
		// Converts from 1280x800 reference coordinates to the monitor resolution. For example,
		// (640, 400) on 1920x1080 becomes (960, 540).
		position.x /= 1280;
		position.y /= 800;

		position.x = position.x * Screen.currentResolution.width;
		position.y = position.y * Screen.currentResolution.height;


		Hand.GetComponent<RectTransform>().localPosition = position;
		// Rotate adds angle to the current rotation, so repeated calls accumulate.
		Hand.GetComponent<RectTransform>().Rotate(angle);
	}

	IEnumerator ChangeTextCoroutine()
	{
		// Waits ten frames before swapping the text, and only then re-enables input by setting
		// showed.
		for (int i = 0; i < 10; i++)
			yield return null;

		showed = true;

		string closeString = string.Empty;

		if (canClose)
		{
			if (GameManager.Instance.inputType == GameManager.InputTypes.PC)
				closeString = (FileBasedPrefs.GetInt("lang", 0) == 0 ?
					"\n\n<color=white> -press SPACE to continue- </color>"
					: "\n\n<color=white> -нажмите ПРОБЕЛ чтобы продолжить- </color>");
			else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
				closeString = (FileBasedPrefs.GetInt("lang", 0) == 0 ?
					"\n\n<color=white> -press A to continue- </color>"
					: "\n\n<color=white> -нажмите A чтобы продолжить- </color>");
			else
				closeString = (FileBasedPrefs.GetInt("lang", 0) == 0 ?
					"\n\n<color=white> -press to continue- </color>"
					: "\n\n<color=white> -нажмите чтобы продолжить- </color>");

		}

		// Unlike ShowMessage, later pages of unclosable messages get no TAB or BACK hint here.
		if (right)
			tutorialText.text = strs[index] + (canClose ? closeString : string.Empty);
		else
			tutorialTextLeft.text = strs[index] + (canClose ? closeString : string.Empty);
	}
}
