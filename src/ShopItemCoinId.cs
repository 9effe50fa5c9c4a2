/// <summary>
/// Currency of a mall item; the values are the currencies' item ids.
/// </summary>
public enum ShopItemCoinId
{
    Coin = 0,
    Diamond = 3
}
