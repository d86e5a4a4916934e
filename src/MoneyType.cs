/// <summary>
/// The two currencies an amount can be counted in: coins and gems.
/// </summary>
public enum MoneyType
{
    Coins,
    Gems
}
