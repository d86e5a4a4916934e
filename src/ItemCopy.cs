public static class ItemCopy
{
    public static ItemEquip CopyBase(ItemEquip item)
    {
        // The copy is a component on a new GameObject, as in Item.Copy. Price takes the raw price,
        // so the shop markup is added once when Price is read.
        ItemEquip copy = new UnityEngine.GameObject().AddComponent<ItemEquip>();
        copy.Name = item.Name;
        copy.Icon = item.Icon;
        copy.Price = item.PriceNormal;
        copy.Quality = item.Quality;
        copy.EquipSlot = item.EquipSlot;
        return copy;
    }

    public static ItemWeapon Copy(ItemWeapon item)
    {
        ItemWeapon weaponCopy = new UnityEngine.GameObject().AddComponent<ItemWeapon>();
        weaponCopy.Name = item.Name;
        weaponCopy.Icon = item.Icon;
        weaponCopy.Price = item.PriceNormal;
        weaponCopy.Quality = item.Quality;
        weaponCopy.EquipSlot = item.EquipSlot;

        weaponCopy._damageMin = item._damageMin;
        weaponCopy._damageMax = item._damageMax;
        weaponCopy.CriticalChance = item.CriticalChance;
        weaponCopy.SpeedAttack = item.SpeedAttack;

        return weaponCopy;
    }
}
