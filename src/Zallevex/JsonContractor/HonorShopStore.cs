using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class HonorShopRefreshData
    {
        //honor shop coin id 
        public int coinid;
        //refresh cost. 
        public int coin;
    }

    public class HonorShopStoreItem
    {
        //store item. 
        public int itemid;
        //store item amount 
        public int amount;
        //coin id buy cost.   
        public int coinid;
        //coin value buy cost. 
        public int coin;
    }

    public class HonorShopStoreData
    {
        /// <summary>
        /// Entries are referenced by their position in this list, as PurchaseHonorItemResult.index
        /// shows.
        /// </summary>
        public List<HonorShopStoreItem> goods;
        public HonorShopRefreshData refresh;

        // honor shop update time.
        public string updatetime;
    }

    public class HonorShopStoreDataResult
    {
        //0 - success, -1 - failed
        // 1 - can`t find account
        public int result;
        //full data for honor store data
        public HonorShopStoreData store;
    }

    public class RefreshHonorShopResult
    {
        //0 - success, -1 - failed
        // 1 - can`t find account       
        // 2 - resource nothing   
        // 3 - resource count can`t get    
        public int result;
        // new honor store date after refresh.  
        public HonorShopStoreData store;
        // refresh cost item id and amount      
        public ItemInfo cost;
        // new account diamond after refresh.
        public int diamond;
    }

    public class PurchaseHonorItemResult
    {
        //0 - success, -1 - failed
        // 1 - can`t find account          
        // 2 - buy amount exceed the limit for per day.
        // 3 - resource nothing
        // 4 - resource count can`t get
        public int result;
        // item index in honor store
        public int index;
        //purchase honor store item info
        public ItemInfo item;
        // honor store item amount. 
        public ItemInfo cost;
        // new account diamond after purchase. 
        public int diamond;
    }
}
