using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class ShopItemList
    {
        public int result;
        public List<ShopItemInfo> goods;
        /// <summary>
        /// Time until the goods list expires; the unit matches the server's other timestamps.
        /// </summary>
        public long limittime;
    }

    public class PurchaseItemResult
    {
        // 0 - success, -1 - failed
        //1 - can't find account.
        //2 - buy amount exceed the limit for per day.
        //3 - buy amount exceed the limit for life time.
        //4 - VIP level limit not pass.
        //5 - level limit not pass.
        //6 - resouce consume failed

        // 7 - Transaction Specific, Symbolic ID for Receipt Validation
        public int result;

        //purchase item result new item info
        public ItemInfo item;

        //new account info 
        public int coin;
        /// <summary>
        /// Diamond total after the purchase, not the amount spent.
        /// </summary>
        public int diamond;

        /// <summary>
        /// How many of the item were added by this purchase.
        /// </summary>
        public int addamount;
        
        public long limittime;
    }

    public class GetCoinResult
    {
        //0 - success, -1 - failed
        //1 - can't find account
        //2 - resouce nothing   
        //3 - resouce count can`t get
        public int result;
        //new account coin after success.
        public int coin;
        //new account diamond after success.
        public int diamond;

        /// <summary>
        /// Running total of payments made on the account.
        /// </summary>
        public int paymenttotal;
    }

    public class GetChargeRewardResult
    {
        //0 - success, -1 - failed 
        //1 - can`t find account.
        //2 - get chaege reward failed 
        public int result;
        //the charge reward items optained. 
        public List<ItemInfo> item;
        //new bmp flag for recevie charge reward.  
        public int receiveflag;
    }
}
