/*
 * Builds the quest log from QuestList, shows the details of one selected quest, and keeps up to
 * three followed quests on screen. Followed slots live both in questItems and in the saved strings
 * "questInList0" to "questInList2", which hold questIDs. Start depends on its order: it finds
 * QuestList, then LoadQuestsUI merges saved radiant quests and redraws the buttons, then
 * LoadFollowedQuests matches the saved slot IDs against those lists, and finally the panels are
 * cleared and drawn. QuestManager calls UpdateFollowedQuests after progress changes.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class QuestManagerUI : MonoBehaviour
{
    [Header("UI - Objects")]
    public Transform MainQuestsContainer;
    public Transform RadiantQuestsContainer;

    public GameObject QuestButton_Prefab;
    public GameObject QuestListItem_Prefab;

    [Header("UI - Quest Description")]
    public Text QuestTitle;
    public Text QuestGoal;
    public Text QuestReward;
    public Text QuestDescription;

    public GameObject FollowButton;

    private QuestList QL;
    public Quest selected;
    private bool isEmpty;

    #region Followed Quests
    /// <summary>
    /// questTexts runs parallel to questItems by index, and each text's parent is the slot panel
    /// that gets shown or hidden.
    /// </summary>
    [Header("UI - Followed Quests")]
    [SerializeField] Text[] questTexts = new Text[3];
    Quest[] questItems = new Quest[3];
    #endregion

    void Start()
    {
        questItems = new Quest[3];
        QL = FindObjectOfType<QuestList>();             
        LoadQuestsUI();
        LoadFollowedQuests();
        SelectQuest(null);
        UpdateFollowedQuests();
    }

    void LoadQuestsUI()
    {
        QL.LoadRadiantQuests();
        if (MainQuestsContainer.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so the old buttons still count as
            // children while this method runs.
            for (int i = MainQuestsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(MainQuestsContainer.GetChild(i).gameObject);
            }
        }

        if (RadiantQuestsContainer.childCount > 0)
        {
            for (int i = RadiantQuestsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(RadiantQuestsContainer.GetChild(i).gameObject);
            }
        }

        if (QL.questsMain.Count > 0)
        {
            foreach (Quest q in QL.questsMain)
            {
                var buttonObj = Instantiate(QuestButton_Prefab, MainQuestsContainer);
                var buttonScript = buttonObj.GetComponent<QuestButton>();

                buttonScript.SetQuest(q);
            }
        }
        if (QL.questsRadiant.Count > 0)
        {
            foreach (Quest q in QL.questsRadiant)
            {
                var buttonObj = Instantiate(QuestButton_Prefab, RadiantQuestsContainer);
                var buttonScript = buttonObj.GetComponent<QuestButton>();

                buttonScript.SetQuest(q);
            }
        }
    }

    void LoadFollowedQuests()
    {
        foreach (var q in QL.questsMain)
        {
            // The else-if chain lets one quest fill at most one slot; an empty saved slot never
            // matches.
            if (FileBasedPrefs.GetString("questInList0", string.Empty) != string.Empty && FileBasedPrefs.GetString("questInList0", string.Empty) == q.questID)
            {
                questItems[0] = q;
            }
            else if (FileBasedPrefs.GetString("questInList1", string.Empty) != string.Empty && FileBasedPrefs.GetString("questInList1", string.Empty) == q.questID)
            {
                questItems[1] = q;
            }
            else if (FileBasedPrefs.GetString("questInList2", string.Empty) != string.Empty && FileBasedPrefs.GetString("questInList2", string.Empty) == q.questID)
            {
                questItems[2] = q;
            }
        }
        foreach (var q in QL.questsRadiant)
        {
            if (FileBasedPrefs.GetString("questInList0", string.Empty) != string.Empty && FileBasedPrefs.GetString("questInList0", string.Empty) == q.questID)
            {
                questItems[0] = q;
            }
            else if (FileBasedPrefs.GetString("questInList1", string.Empty) != string.Empty && FileBasedPrefs.GetString("questInList1", string.Empty) == q.questID)
            {
                questItems[1] = q;
            }
            else if (FileBasedPrefs.GetString("questInList2", string.Empty) != string.Empty && FileBasedPrefs.GetString("questInList2", string.Empty) == q.questID)
            {
                questItems[2] = q;
            }
        }
    }

    public void ButtonFollowThisQuest() //followButton onClick 
    {
        isEmpty = false;
        if (questItems[0])
        {
            print("selected: " + '"' + selected.questID + '"' + "\nquestItems[0]: " + '"' + questItems[0].questID + '"');
        }
        // Toggles the selected quest. The first empty slot takes it if it is not followed yet, a
        // slot holding it is cleared, and any change ends the loop. For example, with slots A,
        // empty, B and B selected, slot 1 is passed over because B is already followed, and slot 2
        // is cleared. If other quests fill all three slots, nothing changes.
        for (int i = 0; i < 3; i++) //list count
        {
            // This needs a selected quest; the follow button is hidden while none is selected.
            if (questItems[i] == null && !FollowedContains(selected))
            {
                questItems[i] = selected;
                FileBasedPrefs.SetString("questInList" + i, questItems[i].questID);//quest x is at pos y

                print("index " + i + " is null, break");
            }
            else if (questItems[i] != null && string.Equals(questItems[i].questID, selected.questID))
            {
                questItems[i] = null;
                FileBasedPrefs.SetString("questInList" + i, string.Empty);

                print("index " + i + " equals himself, break");
            }
            else
            {
                print("continue... [" + i + "]");
                continue;
            }
            isEmpty = true;
            break;
        }

        UpdateFollowedQuests();
    }

    public void UpdateFollowedQuests()
    {
        for (int i = 0; i < questItems.Length; i++)
        {
            // A slot panel is shown only when its slot holds a quest.
            questTexts[i].transform.parent.gameObject.SetActive(questItems[i] != null);
            if (questItems[i] != null)
            {
                questTexts[i].text = questItems[i].DescriptionID();
                // The grandchild at path 0/0 is the ready mark, the same path Quest.UpdateFollowed
                // uses.
                questTexts[i].transform.parent.GetChild(0).GetChild(0).gameObject.SetActive(questItems[i].IsReady);
            }
        }
        if (FollowedContains(selected))
        {
            FollowButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("questFollowOFF");
        }
        else
        {
            FollowButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("questFollowON");
        }
    }

    bool FollowedContains(Quest q)
    {
        if (q != null)
        {
            for (int i = 0; i < questItems.Length; i++)
            {
                // Quests are compared by questID because radiant quests are rebuilt as new
                // objects.
                if (questItems[i] != null && questItems[i].questID == q.questID)
                    return true;
            }
        }
        return false;
    }

    public void SelectQuest(Quest q)
    {
        // A null selection clears the panel and hides the follow button, but leaves selected
        // unchanged.
        if (q == null)
        {
            QuestTitle.text = string.Empty;
            QuestGoal.text = string.Empty;
            QuestReward.text = string.Empty;
            QuestDescription.text = string.Empty;
            FollowButton.SetActive(false);
        }
        else
        {
            QuestTitle.text = LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString());
            QuestGoal.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_GOAL") + "</color>" + q.DescriptionID();
            QuestReward.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_REWARD") + "</color>" +
                " +" + q.rewardValue + " " + LanguageManager.Instance.GetTextValue("ui_" + q.rewardStr);
            

            if (q.daily)
            {
                // The hours left are 24 minus the current hour, so at 15:40 this shows 9.
                QuestDescription.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_DESCRIPTION") + "</color>" +
                    LanguageManager.Instance.GetTextValue("quest_DAILY") + " " + (24 - System.DateTime.Now.Hour) + " " + LanguageManager.Instance.GetTextValue("ui_hours") + ")";
            }
            else
            {
                QuestDescription.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_DESCRIPTION") + "</color>" + q.ToString();
            }
            FollowButton.SetActive(true);
            // selected is set before UpdateFollowedQuests so that the follow label reflects this
            // quest.
            selected = q;
            UpdateFollowedQuests();
        }
    }
}
