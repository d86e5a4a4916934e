/*
 * Fills one quest log button with an icon, a title and a status, refreshing whenever the button is
 * enabled or given a new quest. On click it makes the scene's QuestManagerUI select its quest.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class QuestButton : MonoBehaviour
{
    public Image Icon;
    public Text Title;
    public Text Description;

    public Quest quest;
    
    /// <summary>
    /// This array is indexed by the QType's int value, so its order must follow the enum as listed
    /// in the tooltip, and it needs all five entries.
    /// </summary>
    [Tooltip("KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC")]
    public Sprite[] defaultIcons = new Sprite[5];
    void OnEnable()
    {
        UpdateDescription();
    }

    public void SetQuest(Quest q)
    {
        quest = q;
        UpdateDescription();
    }

    private void UpdateDescription()
    {
        if (quest)
        {
            if (quest.daily) //radiant
            {
                Icon.sprite = defaultIcons[(int)quest.QType];
                Title.text = LanguageManager.Instance.GetTextValue("questType_" + quest.QType.ToString());
            }
            else
            {
                Icon.sprite = quest.icon;
                Title.text = "NO TRANSLATE";
            }

            if (quest.IsReady)
            {
                // A finished quest shows a done text in place of its progress counter.
                Description.text = LanguageManager.Instance.GetTextValue("questDONE");
            }
            else
            {
                Description.text = quest.DescriptionID();
            }
        }
    }

    public void SelectQuestButton()
    {
        FindObjectOfType<QuestManagerUI>().SelectQuest(quest);
    }
}
