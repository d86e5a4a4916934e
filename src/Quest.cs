/*
 * Holds one quest's definition and reads and writes its progress in FileBasedPrefs under questID +
 * "_value". InitBaseDescr builds a localized base sentence once, and DescriptionID adds the live
 * progress to it, so InitBaseDescr must run before any description is shown. SetValue and PlusOne
 * change the saved progress and then refresh the linked followed list item, if there is one, with
 * the new text and ready mark.
 */
using UnityEngine;
using SmartLocalization;

[CreateAssetMenu(menuName = "Quests/-QuestObj")]
public class Quest : ScriptableObject
{

    [Header("Description")]
    public string questID;
    public Sprite icon;
    public QuestTypes QType;

    [Header("Condition")]
    public string conditionString;
    public int conditionValue;
    public bool daily;

    [Header("Reward")]
    public bool instantReward; //true = give reward just for done task, false = reward gets after end - show menu
    public string rewardStr;
    public int rewardValue;
    public GameObject followedListItem;
    private string baseDescr;
    
    public string DescriptionID()
    {
        // baseDescr is null until InitBaseDescr runs, and C# string concatenation treats null as
        // empty.
        string descr = baseDescr;
        // Floor and NPC quests show no counter; for the others, a base text with CurrentValue 2
        // and conditionValue 5 becomes the text followed by " (2/5)".
        if (QType != QuestTypes.MOVE_TO_FLOOR && QType != QuestTypes.TELL_WITH_NPC)
        {
            descr += (" (" + CurrentValue + "/" + conditionValue + ")");
        }
        return descr;
    }

    public int CurrentValue
    {
        get
        {
            // A missing key reads as 0, so a new quest starts with no progress.
            return FileBasedPrefs.GetInt(questID + "_value", 0);
        }
    }
    public void InitBaseDescr()
    {
        baseDescr = string.Empty;
        // The goal count sits between two localized fragments keyed "questUI_<type>1" and
        // "questUI_<type>2". The switch then appends the quoted localized target name, with the
        // key prefix chosen by type.
        baseDescr += LanguageManager.Instance.GetTextValue("questUI_" + QType.ToString() + "1") + " " + conditionValue + LanguageManager.Instance.GetTextValue("questUI_" + QType.ToString() + "2") + " ";
        switch (QType)
        {
            case QuestTypes.KILLING_MONSTERS:
                baseDescr += '"' + LanguageManager.Instance.GetTextValue("mobName_" + conditionString) + '"';
                break;
            case QuestTypes.KILLING_MONSTERS_CLASS:
                baseDescr += '"' + LanguageManager.Instance.GetTextValue("mobClass_" + conditionString) + '"';
                break;
            case QuestTypes.FIND_ITEM:
                baseDescr += '"' + LanguageManager.Instance.GetTextValue("trash_" + conditionString) + '"';
                break;
            case QuestTypes.MOVE_TO_FLOOR:
                baseDescr += '"' + LanguageManager.Instance.GetTextValue("locations_" + conditionString) + '"';
                break;
            case QuestTypes.TELL_WITH_NPC:
                break;
            default:
                break;

        }
    }

    public string Reward
    {
        get
        {
            return string.Empty;
        }
    }

    public bool IsReady
    {
        get
        {
            // A goal of 0 or less counts as ready at once.
            if (CurrentValue >= conditionValue)
            {
                return true;
            }
            return false;
        }
    }

    public void CheckQuest()
    {
        if (CurrentValue >= conditionValue && instantReward)
        {
            // Adds rewardValue to the counter saved under rewardStr, such as "gems", but only when
            // the quest is ready and instantReward is set.
            FileBasedPrefs.SetInt(rewardStr, FileBasedPrefs.GetInt(rewardStr, 0) + rewardValue);
        }
    }

    public void SetValue(int value)
    {
        FileBasedPrefs.SetInt(questID + "_value", value);
        UpdateFollowed();
    }

    public void PlusOne()
    {
        FileBasedPrefs.SetInt(questID + "_value", FileBasedPrefs.GetInt(questID + "_value", 0) + 1);
        UpdateFollowed();
    }

    public void UpdateFollowed()
    {
        // This is Unity's null check on the GameObject, so a quest with no linked item skips the
        // UI update.
        if (followedListItem)
        {
            followedListItem.GetComponentInChildren<UnityEngine.UI.Text>().text = DescriptionID();
            // The first grandchild is the ready mark; QuestManagerUI.UpdateFollowedQuests toggles
            // the same child path.
            followedListItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(IsReady);
        }
    }

    public void DeleteQuest()
    {
        Debug.Log("Delete quest: " + questID);
    }
}
