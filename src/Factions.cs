namespace c
{
    /// <summary>
    /// Creatures of the same faction do not hit each other. Player covers the player, pets and
    /// mercenaries; Human the friendly townsfolk and shop keepers; HumanNoFriendly people who
    /// turned hostile; Monster the dungeon mobs.
    /// </summary>
    public enum Factions
    {
        Player,
        Monster,
        Human,
        HumanNoFriendly
    }
}
