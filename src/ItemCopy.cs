public static class ItemCopy
{
    public static ItemEquip CopyBase(ItemEquip item)
    {
        // Price is read through the getter, so the copy stores the shop-marked-up price as its raw
        // price.
        return new ItemEquip
        {
            Name = item.Name,
            Icon = item.Icon,
            Price = item.Price,
            Quality = item.Quality,
            EquipSlot = item.EquipSlot
        };
    }

    public static ItemWeapon Copy(ItemWeapon item)
    {
        ItemWeapon weaponCopy = new ItemWeapon
        {
            Name = item.Name,
            Icon = item.Icon,
            Price = item.Price,
            Quality = item.Quality,
            EquipSlot = item.EquipSlot
        };

        weaponCopy.Damage = item.Damage;
        weaponCopy.CriticalChance = item.CriticalChance;
        weaponCopy.SpeedAttack = item.SpeedAttack;

        return weaponCopy;
    }
}
