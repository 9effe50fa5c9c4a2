using System;

/// <summary>
/// One row of the gym's auction list; idx is the listing slot sent to gym/ahgetheroinfo, id the
/// hero id.
/// </summary>
public class AuctionHero
{
    public AuctionHero()
    {
    }

    public int idx;

    public int id;

    public int cp;

    public float iv;

    public int diamond;

    public string pw;

    public bool isPw()
    {
        return !String.IsNullOrEmpty(pw);
    }
}
