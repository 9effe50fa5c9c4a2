namespace Zallevex.JsonContractor
{
    /// <summary>
    /// One mall goods entry. type 0 is items, 1 boosts and 2 real-money packs (sold by productid);
    /// coin is the price in the currency coinid names.
    /// </summary>
    public class ShopItemInfo
    {
        public int type;
        public string productid;
        public int itemid;
        public int amount;
        public string icon;
        public int coinid;
        public int coin;
    }
}
