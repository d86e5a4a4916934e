/*
 * Creates random daily quests, feeds game events into active quests, and rebuilds today's radiant
 * quests from saved data. GenerateQuest draws a quest type once, then retries the target and count
 * until a candidate passes the save checks. It scales the count by a day-based difficulty, rounds
 * and clamps the goal and reward, and saves the goal, zeroed progress and reward under keys built
 * from the questID. SendCondition advances matching main and radiant quests; when a radiant quest
 * completes, it grants XP and counts the day's completions. GetRadiantQuestsList reverses the ID
 * format to recreate quest objects from the "radiantToday" list.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

public class QuestManager : MonoBehaviour {

    [Header("Data")]
    public List<Mob> mobsNames;
    public List<Mob.MobClassess> mobClasses;
    public List<Item> itemsArray;
    public List<Locations> locationsArray;
    /// <summary>
    /// This field is static, so all instances share it; SendCondition looks it up again when it is
    /// missing.
    /// </summary>
    private static QuestManagerUI QUI;

    [Header("Audio")]
    public AudioClip QuestDoneSound;

    private QuestList QL;
    private Character Char;
    void Awake()
    {
        QL = FindObjectOfType<QuestList>();
        QUI = FindObjectOfType<QuestManagerUI>();
        Char = FindObjectOfType<Character>();

    }
    /// <summary>
    /// Within kill quests, this is the chance of naming a specific mob instead of a mob class.
    /// </summary>
    [Range(0.05f, 0.95f)]
    public float mobsName_mobClassesCHANCE = 0.5f;

    public Quest GenerateQuest(int day)
    {
        Quest NewQuest = ScriptableObject.CreateInstance<Quest>();
        // This value is drawn once before the loop, so every retry stays in the same branch: below
        // 0.55 gives a kill quest (about 55%), below 0.75 a floor quest (about 20%), and anything
        // else an item quest (about 25%).
        float randomConditionType = Random.value;
        int randomizeNumber = 0;
        NewQuest.rewardStr = "gems";
        float rewardFloat;

        int attempts = 0;

        float difficult = 1f;

        // Days 0 to 8 give 0.5 plus 0.25 per day; any other day, including a negative one, gives
        // 3.
        switch (day)
        {
            case 0: difficult = 0.5f; break;
            case 1: difficult = 0.75f; break;
            case 2: difficult = 1f; break;
            case 3: difficult = 1.25f; break;
            case 4: difficult = 1.5f; break;
            case 5: difficult = 1.75f; break;
            case 6: difficult = 2f; break;
            case 7: difficult = 2.25f; break;
            case 8: difficult = 2.5f; break;
            default: difficult = 3f; break;
        }

        do
        {
            if (randomConditionType < 0.55f) //kill monster
            {
                if (Random.value < mobsName_mobClassesCHANCE)
                {
                    // Random.Range with ints excludes the upper bound, so the result is always a
                    // valid index into a non-empty list.
                    randomizeNumber = Random.Range(0, mobsNames.Count);
                    NewQuest.QType = QuestTypes.KILLING_MONSTERS;
                    NewQuest.conditionString = mobsNames[randomizeNumber].creatureID;
                }
                else
                {
                    randomizeNumber = Random.Range(0, mobClasses.Count);
                    NewQuest.QType = QuestTypes.KILLING_MONSTERS_CLASS;
                    NewQuest.conditionString = mobClasses[randomizeNumber].ToString();
                }
                // Class quests take the first count tier.
                if (NewQuest.QType == QuestTypes.KILLING_MONSTERS && mobsNames[randomizeNumber].mobPriority == Mob.MobPriority.elite)
                {
                    NewQuest.conditionValue = countsEnumKills3[Random.Range(0, countsEnumKills3.Length)];
                }
                else if (NewQuest.QType == QuestTypes.KILLING_MONSTERS && mobsNames[randomizeNumber].normalLvl >= 10)
                {
                    NewQuest.conditionValue = countsEnumKills2[Random.Range(0, countsEnumKills2.Length)];
                }
                else
                {
                    NewQuest.conditionValue = countsEnumKills1[Random.Range(0, countsEnumKills1.Length)];
                }

                // For example, day 3 (1.25) with a drawn 7 gives FloorToInt(8.75) = 8.
                NewQuest.conditionValue = Mathf.FloorToInt(NewQuest.conditionValue * difficult);
                // This multiplier is 2 or 3, because the upper bound is excluded; 8 kills times 3
                // gives a reward base of 24. The reward is based on the count before the later
                // clamp is applied.
                rewardFloat = NewQuest.conditionValue * Random.Range(2, 4);
            }
            else if (randomConditionType < 0.75f) //move to floor
            {
                randomizeNumber = Random.Range(0, locationsArray.Count);
                NewQuest.QType = QuestTypes.MOVE_TO_FLOOR;
                NewQuest.conditionString = locationsArray[randomizeNumber].ToString();

                // Locations with an enum value below 5 draw from the first tier, 5 to 9 from the
                // second, and the rest from the third.
                if ((int)locationsArray[randomizeNumber] < 5)
                {
                    NewQuest.conditionValue = countsEnumFloor1[Random.Range(0, countsEnumFloor1.Length)];
                }
                else if ((int)locationsArray[randomizeNumber] < 10)
                {
                    NewQuest.conditionValue = countsEnumFloor2[Random.Range(0, countsEnumFloor2.Length)];
                }
                else
                {
                    NewQuest.conditionValue = countsEnumFloor3[Random.Range(0, countsEnumFloor3.Length)];
                }

                NewQuest.conditionValue = Mathf.FloorToInt(NewQuest.conditionValue * difficult);
                // This multiplier is 2, 3 or 4.
                rewardFloat = NewQuest.conditionValue * Random.Range(2, 5);
            }
            else //find item
            {
                randomizeNumber = Random.Range(0, itemsArray.Count);
                NewQuest.QType = QuestTypes.FIND_ITEM;
                NewQuest.conditionString = itemsArray[randomizeNumber].Name;

                // Items priced under 200 use the first tier, those under 500 the second, and the
                // rest the third.
                if (itemsArray[randomizeNumber].PriceNormal < 200)
                {
                    NewQuest.conditionValue = countsEnumItems1[Random.Range(0, countsEnumItems1.Length)];
                }
                else if (itemsArray[randomizeNumber].PriceNormal < 500)
                {
                    NewQuest.conditionValue = countsEnumItems2[Random.Range(0, countsEnumItems2.Length)];
                }
                else
                {
                    NewQuest.conditionValue = countsEnumItems3[Random.Range(0, countsEnumItems3.Length)];
                }

                NewQuest.conditionValue = Mathf.FloorToInt(NewQuest.conditionValue * difficult);
                // This multiplier is 3 or 4.
                rewardFloat = NewQuest.conditionValue * Random.Range(3, 5);
            }


            // The ID format is "<type int>~<target>". GetRadiantQuestsList splits IDs on '~' and
            // the saved list on '*', so a target must contain neither character.
            NewQuest.questID = ((int)NewQuest.QType).ToString() + "~" + NewQuest.conditionString;
            attempts++;
            // A candidate is accepted only if its ID has no positive saved value. In addition, a
            // specific mob needs a non-zero value under its creatureID, and a floor needs a
            // non-zero value under "<location>Endless".
            if ((FileBasedPrefs.GetInt(NewQuest.questID, 0) <= 0) && !(NewQuest.QType == QuestTypes.KILLING_MONSTERS && (FileBasedPrefs.GetInt(mobsNames[randomizeNumber].creatureID, 0) == 0)) && 
                !(NewQuest.QType == QuestTypes.MOVE_TO_FLOOR && FileBasedPrefs.GetInt(locationsArray[randomizeNumber].ToString() + "Endless", 0) == 0))
            {
                break;
            }
        }
        while (attempts < 125);
        // If no candidate passes within 125 tries, the last one is kept as it is. This clamp lifts
        // small goals: an elite mob on day 0 gives FloorToInt(1 × 0.5) = 0, which is clamped to 3.
        NewQuest.conditionValue = Mathf.Clamp(NewQuest.conditionValue, 3, 26);
        // These steps snap the reward down to a multiple of 2.5 and then round up: 24 becomes 9,
        // then 22.5, then 23, which is finally clamped to the range 5 to 50.
        rewardFloat = Mathf.FloorToInt(rewardFloat / 2.5f);
        rewardFloat *= 2.5f;
        rewardFloat = Mathf.Ceil(rewardFloat);
        NewQuest.rewardValue = Mathf.Clamp((int)rewardFloat, 5, 50);
        if (FileBasedPrefs.GetInt("Ultimate", 0) == 1)
        {
            // The bonus rounds up, so 23 × 1.2 = 27.6 becomes 28.
            NewQuest.rewardValue = Mathf.CeilToInt(NewQuest.rewardValue * 1.2f);
        }
        NewQuest.InitBaseDescr();
        // This is the same key layout that AddQuest writes for radiant quests, with progress reset
        // to 0.
        FileBasedPrefs.SetInt(NewQuest.questID, NewQuest.conditionValue);
        FileBasedPrefs.SetInt(NewQuest.questID + "_value", 0);
        FileBasedPrefs.SetInt(NewQuest.questID + "_reward", NewQuest.rewardValue);
        return NewQuest;
    }

    #region ArrayValue

    /// <summary>
    /// Repeated values weight the draw: 5 appears four times among these 20 entries, giving it a
    /// 20% chance before scaling.
    /// </summary>
    private int[] countsEnumKills1 = new int[20]  { 3, 5, 5, 5, 5, 7, 7, 7, 7, 8, 8, 8, 10, 10, 12, 12, 12, 15, 15, 20 };
    private int[] countsEnumKills2 = new int[19] { 2, 2, 3, 3, 3, 4, 4, 5, 5, 5, 5, 5, 5, 6, 6, 8, 8, 10, 12 };
    private int[] countsEnumKills3 = new int[12] { 1, 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 5 };

    private int[] countsEnumItems1 = new int[8] { 3, 3, 4, 4, 5, 5, 5, 5 };
    private int[] countsEnumItems2 = new int[9] { 2, 2, 3, 3, 3, 3, 4, 4, 4 };
    private int[] countsEnumItems3 = new int[10] { 1, 1, 1, 2, 2, 2, 2, 2, 3, 3 };

    private int[] countsEnumFloor1 = new int[16] { 4, 4, 5, 5, 5, 6, 6, 6, 6, 7, 7, 7, 8, 8, 10, 12 };
    private int[] countsEnumFloor2 = new int[13] { 3, 3, 3, 4, 4, 5, 5, 5, 6, 6, 6, 7, 8 };
    private int[] countsEnumFloor3 = new int[12] { 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 6, 6 };
    #endregion
    public void SendMainQuest(int index)
    {
        // Only indices above the saved "questMainIndex" are sent. That key is not changed here,
        // and AddQuest still ignores quests that were already taken.
        if (index > FileBasedPrefs.GetInt("questMainIndex",0))
            QL.AddQuest(QL.questsMainList[index]);
    }

    public void SendCondition(QuestTypes type, string value,int valueINT = 0)
    {
        // The character is looked up again only when missing, because completing a radiant quest
        // needs it to grant XP.
        if (!Char)
        {
            Char = FindObjectOfType<Character>();
        }
        if (QL.questsMain.Count > 0)
        {
            foreach (Quest q in QL.questsMain)
            {
                // Ready quests are skipped, so events after completion change nothing.
                if ((q.QType == type) && (q.conditionString == value) && !q.IsReady)
                {
                    // A non-zero valueINT sets the progress outright, while 0 means one more step.
                    if (valueINT != 0)
                    {
                        q.SetValue(valueINT);
                    }
                    else
                    {
                        q.PlusOne();
                    }
                    if (q.IsReady)
                    {
                        GameManager.Instance.ShowMessage(LanguageManager.Instance.GetTextValue("quest") + " "  + '"' + LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString()) + '"' + " " + LanguageManager.Instance.GetTextValue("questReady"), QuestDoneSound);
                    }
                }
            }
        }
        if (QL.questsRadiant.Count > 0)
        {
            foreach (Quest q in QL.questsRadiant)
            {
                if ((q.QType == type) && (q.conditionString == value) && !q.IsReady)
                {
                    if (valueINT != 0)
                    {
                        q.SetValue(valueINT);
                    }
                    else
                    {
                        q.PlusOne();
                    }
                    if (q.IsReady)
                    {
                        GameManager.Instance.ShowMessage(LanguageManager.Instance.GetTextValue("quest") + " " + '"' + LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString()) + '"' + " " + LanguageManager.Instance.GetTextValue("questReady"), QuestDoneSound);
                        print("Daily Quest Reward: " + q.rewardValue);
                        // XP is ten times the reward, so a reward of 23 gives 230 XP.
                        Char.AddXP(q.rewardValue * 10);
                        if (q.daily)
                        {
                            FileBasedPrefs.SetInt("todayCompleted", FileBasedPrefs.GetInt("todayCompleted", 0) + 1);

                            // This tests for equality rather than "at least", so only the
                            // completion that brings the count to exactly 2 records the day and
                            // raises "consecutive".
                            if (FileBasedPrefs.GetInt("todayCompleted", 0) == 2)
                            {
                                FileBasedPrefs.SetInt("radiantQuest_DAY_COMPLETED", System.DateTime.Now.DayOfYear);
                                FileBasedPrefs.SetInt("consecutive", FileBasedPrefs.GetInt("consecutive", 0) + 1);
                            }
                        }
                    }
                }
            }
        }
        if (!QUI)
        {
            QUI = FindObjectOfType<QuestManagerUI>();
        }
        // Refreshing the followed slots makes changed counters and ready marks show at once.
        QUI.UpdateFollowedQuests();
    }

    public List<Quest> GetRadiantQuestsList()
    {
        List<Quest> list = new List<Quest>();
        string radiantToday = FileBasedPrefs.GetString("radiantToday", string.Empty);
        if (radiantToday != string.Empty)
        {
            // Empty pieces left by separators are skipped below.
            string[] IDs = radiantToday.Split('*');
            foreach (string str in IDs)
            {
                if (str != string.Empty)
                {
                    string[] general = str.Split('~');
                    Quest generateQuest = ScriptableObject.CreateInstance<Quest>();
                    
                    generateQuest.questID = str;
                    // int.Parse throws if the part before '~' is not a number.
                    generateQuest.QType = (QuestTypes)int.Parse(general[0]);
                    generateQuest.conditionString = general[1];
                    // The goal and reward come from keys saved by GenerateQuest or AddQuest. A
                    // missing key gives 0, which makes the quest ready at once.
                    generateQuest.conditionValue = FileBasedPrefs.GetInt(str, 0);
                    generateQuest.rewardStr = "gems";
                    generateQuest.rewardValue = FileBasedPrefs.GetInt(str + "_reward", 0);
                    generateQuest.daily = true;
                    // Each call creates new instances, so callers compare quests by questID.
                    generateQuest.InitBaseDescr();

                    list.Add(generateQuest);
                }

            }
        }
        return list;
    }

}
