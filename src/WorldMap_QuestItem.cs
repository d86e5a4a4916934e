/*
 * Fills one quest row. The icon comes from defaultIcons indexed by the quest type's enum value,
 * the title from a localized key built from the type name, and the reward is shown as "+value".
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMap_QuestItem : MonoBehaviour
{
	public Image icon;
	public Text title,description,reward;
	
	[Tooltip("KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC")]
	public Sprite[] defaultIcons = new Sprite[5];

	public void Set(Quest quest)
	{
		icon.sprite = defaultIcons[(int)quest.QType];
		title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("questType_" + quest.QType.ToString());
		description.text = quest.DescriptionID();
		reward.text = "+" + quest.rewardValue.ToString();
	}
}
