/*
 * One answer choice in a dialogue, holding its text in two languages, the node it leads to, an
 * object and message to send when chosen, and variables that gate it and get set on choosing.
 */
using System.Xml.Serialization;
using UnityEngine;

[CreateAssetMenu(menuName = "Quests/Dialogues/AnswerNode")]
[XmlType("DialogueAnswerNode")]
public class DialogueAnswerNode : ScriptableObject
{
    [TextArea]
    public string answerRU;
    [TextArea]
    public string answerEN;

    [Space()]
    public DialogueNode nextNode;

    public string targetObjectName;
    public string targetObjectEvent;
    [HideInInspector] public MonoBehaviour targetObject
    {
        // Looked up by name on every read, so it resolves to whichever object bears that name at
        // that moment.
        get { return GameObject.Find(targetObjectName).GetComponent<MonoBehaviour>(); }
    }

    [XmlElement("ConditionVariable")] public SerializedVarialbe condition;
    [XmlElement("SetVariable")] public SerializedVarialbe value;
}
