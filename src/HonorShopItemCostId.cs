/// <summary>
/// Currency of an honor-shop cost; the values are the currencies' item ids.
/// </summary>
public enum HonorShopItemCostId
{
    Coin = 0,
    Diamond = 3,
    Honor = 4
}
