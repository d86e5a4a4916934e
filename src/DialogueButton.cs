/*
 * Shows one answer on a button and acts when pressed. SetNode must run first: it stores the answer
 * and writes its text, optionally numbered, in the language saved under "lang" (1 picks the RU
 * text, anything else EN). OnPressAnswer then stores the answer's variable, messages its target
 * object, plays a sound and hands the next node to the dialogue system.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueButton : MonoBehaviour
{
    // данные 
    public Text answerText;

    DialogueAnswerNode AnswerNode;
    public AudioClip clickSound;

    public void SetNode(DialogueAnswerNode node, int index = -1)
    {
        AnswerNode = node;
        answerText.text = string.Empty;
        // An index of -1 means the text gets no number prefix.
        if (index != -1)
        {
            answerText.text = index.ToString() + ". ";
        }
        if (FileBasedPrefs.GetInt("lang", 0) == 1)
        {
            answerText.text += AnswerNode.answerRU;
        }
        else
        {
            answerText.text += AnswerNode.answerEN;
        }
    }
    // Обработка нажатия на кнопку.
    public void OnPressAnswer()
    {
        // An empty variable key means the answer stores nothing.
        if (AnswerNode.value.variable != string.Empty)
        {
            FileBasedPrefs.SetInt(AnswerNode.value.variable, AnswerNode.value.value);
        }

        if (!string.IsNullOrEmpty(AnswerNode.targetObjectName))
        {
            AnswerNode.targetObject.SendMessage(AnswerNode.targetObjectEvent);
        }
        SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);
        FindObjectOfType<DialogueSystem>().NextDialogueNode(AnswerNode.nextNode);
    }
}
