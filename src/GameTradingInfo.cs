/*
 * Holds the client-side records for hero trading. TradingInfo_MyHero tracks the player's own
 * listed hero. The other classes are shaped as reply objects, and UI_Trading fills the upload and
 * retrieve ones from JSON with ToObject. In TradingInfo_MyHero the result field doubles as the
 * listed flag: AddTradingHero sets it to 1, RemoveTradingHero resets it to 0, and isTradingHero
 * reads it. Each Fake method builds a filled instance locally, with no request.
 */
using System;
using UnityEngine;
using Zallevex.JsonContractor;

public class TradingInfo_MyHero
{
    public TradingInfo_MyHero()
    {
    }

    public int result;

    public HeroStats hero;

    public int diamond;

    public string pw;

    public int gymid;

    public long timestamp;

    /// <summary>
    /// Only clears the flag; hero, diamond, pw and gymid keep their old values until the next
    /// AddTradingHero.
    /// </summary>
    public void RemoveTradingHero()
    {
        this.result = 0;
    }

    /// <summary>
    /// True when pw is neither null nor empty; UI_Trading passes this result to the listed-hero
    /// row.
    /// </summary>
    public bool isPw()
    {
        return !String.IsNullOrEmpty(pw);
    }

    public bool isTradingHero()
    {
        return result == 1;
    }

    public void AddTradingHero(HeroStats mhero,int mdiamond,string mpw,int mgymid)
    {
        result = 1;
        hero = mhero;
        diamond = mdiamond;
        pw = mpw;
        gymid = mgymid;

        // Milliseconds since the Unix epoch in UTC; a clock one and a half seconds past the epoch
        // gives 1500, and the cast drops any fraction of a millisecond.
        timestamp = (long)System.DateTime.UtcNow.Subtract(new System.DateTime(1970,1,1)).TotalMilliseconds;
    }

    /// <summary>
    /// Builds a record with result left at 0, so isTradingHero returns false even though hero,
    /// diamond and gymid are filled; diamond comes from ClientUtils.RandomInt(0,100).
    /// </summary>
    public static TradingInfo_MyHero Fake()
    {
        HeroStats heroStats = new HeroStats();
        heroStats.id = 9;
        heroStats.lv = 1;
        heroStats.info = new HeroCombatStats { sta = 1, atk = 1, def = 1 };
        heroStats.hp = 1;
        heroStats.sk = new Skill { bsid = 1, spid = 1 };
        heroStats.ts = 100;
        heroStats.gym = null;
        heroStats.name = "Fake";
        heroStats.mf = null;

        TradingInfo_MyHero fakeInfo = new TradingInfo_MyHero()
        {
            result = 0,
            hero = heroStats,
            diamond = ClientUtils.RandomInt(0,100),
            gymid = 99
        };

        return fakeInfo;
    }
}

public class TradingRetrieveHeroInfo
{

    public int result;

    public int diamond;

    public HeroStats hero;

    public int invokecount;

    public TradingRetrieveHeroInfo()
    {
    }

    /// <summary>
    /// Fills only result and diamond; hero stays null and invokecount stays 0.
    /// </summary>
    public static TradingRetrieveHeroInfo Fake()
    {
        TradingRetrieveHeroInfo fakeInfo = new TradingRetrieveHeroInfo()
        {
            result = 1,
            diamond = ClientUtils.RandomInt(0, 100)
        };

        return fakeInfo;
    }
}

public class TradingPurchaseHeroInfo
{
    public TradingPurchaseHeroInfo()
    {
    }

    public int result;

    public HeroStats hero;

    public int diamond;

    /// <summary>
    /// Builds the same hero as TradingInfo_MyHero.Fake, but result is 1 here.
    /// </summary>
    public static TradingPurchaseHeroInfo Fake()
    {
        HeroStats heroStats = new HeroStats();
        heroStats.id = 9;
        heroStats.lv = 1;
        heroStats.info = new HeroCombatStats { sta = 1, atk = 1, def = 1 };
        heroStats.hp = 1;
        heroStats.sk = new Skill { bsid = 1, spid = 1 };
        heroStats.ts = 100;
        heroStats.gym = null;
        heroStats.name = "Fake";
        heroStats.mf = null;

        TradingPurchaseHeroInfo fakeInfo = new TradingPurchaseHeroInfo()
        {
            result = 1,
            hero = heroStats,
            diamond = ClientUtils.RandomInt(0,100)
        };

        return fakeInfo;
    }
}

public class UploadHeroInfo
{

    public UploadHeroInfo()
    {
    }

    public int result;

    public int diamond;

    public int invokecount;

    public static UploadHeroInfo Fake()
    {
        UploadHeroInfo fakeInfo = new UploadHeroInfo()
        {
            result = 1,
            diamond = ClientUtils.RandomInt(0,100)
        };

        return fakeInfo;
    }

}
