using UnityEngine;

/// <summary>
/// Paged auction list of the trading window; each row is a UI_TradingListData set up with the gym
/// the list came from.
/// </summary>
public class UI_TradeListContent : ListContentBase<AuctionHero>
{
    public int gymId;

    public bool neerPlayer;

    protected override void RefreshItem(GameObject item, AuctionHero data)
    {
        item.GetComponent<UI_TradingListData>().Setup(data, gymId, neerPlayer);
    }
}
