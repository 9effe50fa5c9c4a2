using Zallevex.JsonContractor;

/// <summary>
/// Server reply to gym/ahgetheroinfo: the full stats of one listed hero; hero.guid names it in
/// gym/ahbuyhero.
/// </summary>
public class TradingHeroDetailInfo
{
    public TradingHeroDetailInfo()
    {
    }

    public int result;

    public HeroStats hero;
}
