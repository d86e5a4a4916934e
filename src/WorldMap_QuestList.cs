/*
 * Rebuilds the quest list on Start or Initialize. All children of QuestList_Parent are destroyed,
 * then one WorldMap_QuestItem row is created for each radiant quest whose IsReady is false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMap_QuestList : MonoBehaviour
{
	List<Quest> quests;

	public GameObject QuestItem_Prefab;
	public Transform QuestList_Parent;

	public void Start()
	{
		Initialize();
	}

	public void Initialize()
	{
		// The shown list is the manager's radiant quests.
		quests = FindObjectOfType<QuestManager>().GetRadiantQuestsList();

		if (QuestList_Parent.childCount > 0)
		{
			// Destroy takes effect at frame end, so old rows still count as children for the rest
			// of this frame.
			for (int i = QuestList_Parent.childCount - 1; i >= 0; i--)
			{
				Destroy(QuestList_Parent.GetChild(i).gameObject);
			}
		}


		foreach (Quest q in quests)
		{
			if (!q.IsReady)
			Instantiate(QuestItem_Prefab, QuestList_Parent).GetComponent<WorldMap_QuestItem>().Set(q);
		}
	}
}
