/*
 * Shows one quest in a menu row and pays out its reward. Initialize must run first: it picks the
 * row layout from IsReady, fills the texts, and keeps the quest for GetReward. GetReward removes
 * the quest's ID from the saved "radiantToday" list, spawns gems, destroys the row and, by
 * default, makes two calls to BaseManager about the daily quest list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class QuestBaseMenuButton : MonoBehaviour
{
    public GameObject checkmark;

    public Text questDescription;
    public GameObject getRewardButton;
    public Text rewardValue;

    public Image rewardIcon;
    private Quest quest;

    /// <summary>
    /// x is the description's left offset and y its width. The min values are used when the reward
    /// button is visible, and the max values when it is hidden.
    /// </summary>
    public Vector2 minDescrPosition;
    public Vector2 maxDescrPosition;

    public GameObject FloatGemPREFAB;

    public void Initialize(Quest q)
    {
        if (q.IsReady)
        {
            checkmark.SetActive(true);
            getRewardButton.SetActive(true);
            questDescription.rectTransform.offsetMin = new Vector2(minDescrPosition.x, questDescription.rectTransform.offsetMin.y);
            questDescription.rectTransform.sizeDelta = new Vector2(minDescrPosition.y, questDescription.rectTransform.sizeDelta.y);
        }
        else
        {
            checkmark.SetActive(false);
            getRewardButton.SetActive(false);
            questDescription.rectTransform.offsetMin = new Vector2(maxDescrPosition.x, questDescription.rectTransform.offsetMin.y);
            questDescription.rectTransform.sizeDelta = new Vector2(maxDescrPosition.y, questDescription.rectTransform.sizeDelta.y);
        }
        questDescription.text = q.DescriptionID();   
        rewardValue.text = "+" + q.rewardValue.ToString();
        quest = q;
    }

    public void GetReward(bool reload = true)
    {
        // The saved list separates IDs with '*'. Each kept piece is written back followed by '*',
        // empty pieces included, and GetRadiantQuestsList skips empty IDs when reading.
        string[] rtodayQuestIDs = FileBasedPrefs.GetString("radiantToday", string.Empty).Split('*');
        string newRadiantToday = string.Empty;

        foreach (string rid in rtodayQuestIDs)
        {
            if (rid != quest.questID)
            {
                newRadiantToday += rid + '*';
            }
        }
        FileBasedPrefs.SetString("radiantToday", newRadiantToday);
        // The gems start at the reward button's position, and the amount passed is the quest's
        // rewardValue.
        BaseManager.Instance.GemsSpawn(FloatGemPREFAB, getRewardButton.GetComponent<RectTransform>().position, quest.rewardValue);
        quest.DeleteQuest();
        Destroy(gameObject, 0.05f);
        if (reload)
        {
            // The two calls pass false and then true; both are skipped when reload is false.
            BaseManager.Instance.ShowDailyQuestsWithoutChangeState(false);
            BaseManager.Instance.ShowDailyQuestsWithoutChangeState(true);
        }
    }
    private IEnumerator ReloadDailyQuests()
    {
        Debug.Log("hide");
        BaseManager.Instance.CheckTodayQuestsToList();
        yield return new WaitForSecondsRealtime(0.01f);
        Debug.Log("show");
        BaseManager.Instance.ShowDailyQuestsWithoutChangeState(true);
    }
}
