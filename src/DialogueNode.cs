/*
 * Defines one dialogue line with two-language text, its answers and a condition, plus XML load and
 * save. Load reads a file under the streaming assets folder and deserializes it with DTD
 * processing prohibited and no resolver. Save writes a node's XML under the data path.
 * SerializedVarialbe pairs a preference key with an integer, used both as a condition to match and
 * as a value to store.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Quests/Dialogues/DialogNode")]
[XmlRoot("DialogueNode")]
[XmlInclude(typeof(DialogueAnswerNode))]
public class DialogueNode : ScriptableObject
{
    [TextArea(5,12), XmlElement("RUS")]
    public string dialogueRU;
    [TextArea(5,12), XmlElement("ENG")]
    public string dialogueEN;

    [XmlArray("answersList"), XmlArrayItem(typeof(DialogueAnswerNode), ElementName = "answerNode")]
    public List<DialogueAnswerNode> answersList;
    public SerializedVarialbe condition;

    const string fullPath = "/DialoguesData/_testDialog2.xml";

    public static DialogueNode Load(string path)
    {
        string fullPath = Application.streamingAssetsPath + "/DialoguesData/" + path;

        WWW www = new WWW(fullPath);
        // Spins on the calling thread until the request finishes, so the frame cannot advance
        // while the file loads.
        while (!www.isDone) { }

        XmlSerializer serializer = new XmlSerializer(typeof(DialogueNode));
        System.IO.MemoryStream stream = new System.IO.MemoryStream(www.bytes);
        www.Dispose();
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
        DialogueNode dialogueNode = serializer.Deserialize(reader) as DialogueNode;
        stream.Close();
        return dialogueNode;
    }
    public static void Save(DialogueNode node, string path = "/Resources/DialoguesData/")
    {
        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(DialogueNode));
        // The English text, each character a file name cannot hold made '_', is the file name,
        // so two nodes with the same English line overwrite each other.
        string name = string.Join("_", node.dialogueEN.Split(System.IO.Path.GetInvalidFileNameChars()));
        var stream = new System.IO.FileStream(Application.dataPath + path + name + ".xml", System.IO.FileMode.Create);
        serializer.Serialize(stream, node);
        stream.Close();
        Debug.LogFormat("Saved Successfully ({0})", Application.dataPath + path + name + ".xml");
    }
}

[System.Serializable]
[XmlType("SerializedVarialbe")]
public class SerializedVarialbe
{
    /// <summary>
    /// Starts empty, which the dialogue code reads as no condition or nothing to set.
    /// </summary>
    public string variable = string.Empty;
    public int value;
}
