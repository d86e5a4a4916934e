/// <summary>
/// Order is fixed: quest IDs store the type as an int and the icon arrays follow this order.
/// Names are localization keys.
/// </summary>
public enum QuestTypes
{
    KILLING_MONSTERS,
    KILLING_MONSTERS_CLASS,
    FIND_ITEM,
    MOVE_TO_FLOOR,
    TELL_WITH_NPC
}
