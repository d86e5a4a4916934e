/*
 * Keeps the player's active main and radiant quests and records that a quest was taken by saving a
 * value under its questID. AddQuest is the entry point for new quests, and LoadRadiantQuests
 * merges in today's radiant quests rebuilt by QuestManager. CheckQuests and CheckQuestsList read
 * saved values to pick out taken main quests and the quests placed in three slots.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

public class QuestList : MonoBehaviour
{
    public List<Quest> questsMain;
    public List<Quest> questsRadiant;

    /// <summary>
    /// This is the catalogue of main quests that QuestManager.SendMainQuest picks from by index.
    /// </summary>
    public List<Quest> questsMainList;

    [Header("Effects")]
    public AudioClip GetMainQuest, GetRadiantQuest;

    public void AddQuest(Quest q)
    {
        // A non-zero key means the quest was already taken, so repeated adds do nothing.
        if (FileBasedPrefs.GetInt(q.questID, 0) == 0)
        {
            if (q.daily)
            {
                questsRadiant.Add(q);
                // Radiant quests keep their goal under the ID key and their reward under
                // "_reward", which is the layout QuestManager.GetRadiantQuestsList reads back.
                FileBasedPrefs.SetInt(q.questID, q.conditionValue);
                FileBasedPrefs.SetInt(q.questID + "_reward", q.rewardValue);
                FindObjectOfType<GameManager>().ShowMessage(LanguageManager.Instance.GetTextValue("questGet1") + " " + '"' + q.DescriptionID() + '"', GetRadiantQuest);
            }
            else
            {
                questsMain.Add(q);
                FileBasedPrefs.SetInt(q.questID, 1);
                FindObjectOfType<GameManager>().ShowMessage(LanguageManager.Instance.GetTextValue("questGet1") + " " + '"' + LanguageManager.Instance.GetTextValue(q.questID) + '"', GetMainQuest);
            }
        }
    }

    public void CheckQuests(ref List<Quest> main, ref List<Quest> radiant)
    {
        foreach (Quest q in questsMain)
        {
            if (FileBasedPrefs.GetInt(q.questID, 0) > 0)
            {
                // The saved value of a main quest is only its taken flag (1, from AddQuest); its goal
                // stays the asset's conditionValue.
                main.Add(q);

            }
        }

    }

    public void LoadRadiantQuests()
    {
        // With no saved radiant IDs there is nothing to merge.
        if (FileBasedPrefs.GetString("radiantToday", string.Empty) != string.Empty)
        {
            foreach (Quest q in FindObjectOfType<QuestManager>().GetRadiantQuestsList())
            {
                bool add = true;
                // Rebuilt quests are new objects on every call, so duplicates are found by questID
                // rather than by reference.
                foreach (Quest q2 in questsRadiant)
                {
                    if (q.questID == q2.questID)
                    {
                        add = false;
                        break;
                    }
                }
                if (add)
                {
                    questsRadiant.Add(q);
                }
            }

        }
    }
    public Quest[] CheckQuestsList(List<Quest> main, List<Quest> radiant)
    {
        Quest[] quests = new Quest[3];
        int slot = 0;
        foreach (Quest q in main)
        {
            // A saved slot of 1, 2 or 3 maps to index 0, 1 or 2; a value of 0 or anything else
            // leaves the quest out.
            slot = FileBasedPrefs.GetInt(q.questID + "_inList", 0);
            if (slot == 1)
            {
                quests[0] = q;
            }
            else if (slot == 2)
            {
                quests[1] = q;
            }
            else if (slot == 3)
            {
                quests[2] = q;
            }
        }
        // Radiant quests are handled after main ones, so a radiant quest in the same slot replaces
        // the main one. Within one list, the later quest wins.
        foreach (Quest q in radiant)
        {
            slot = FileBasedPrefs.GetInt(q.questID + "_inList", 0);
            if (slot == 1)
            {
                quests[0] = q;
            }
            else if (slot == 2)
            {
                quests[1] = q;
            }
            else if (slot == 3)
            {
                quests[2] = q;
            }
        }
        // Slots that nothing claimed stay null.
        return quests;
    }
}
