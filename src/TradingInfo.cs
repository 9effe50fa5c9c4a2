using System.Collections.Generic;

/// <summary>
/// Server reply to gym/ahgetlist: the heroes listed at one gym.
/// </summary>
public class TradingInfo
{
    public TradingInfo()
    {
    }

    public int result;

    public List<AuctionHero> list;
}
