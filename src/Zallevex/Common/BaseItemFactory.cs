using System.Collections.Generic;
using Obsanex.JsonContracts;

namespace Zallevex.Common
{
    /// <summary>
    /// Item catalogue built from the Item table, and the factory of the inventory items made from
    /// it. Items are keyed by itemid, not by the row id.
    /// </summary>
    public abstract class BaseItemFactory
    {
        protected Dictionary<int, ItemJson> mItemById = new Dictionary<int, ItemJson>();
        protected Dictionary<ItemType, List<ItemJson>> mItemsByType = new Dictionary<ItemType, List<ItemJson>>();

        public BaseItemFactory()
        {
        }

        /// <summary>
        /// Clears both maps first, so a second call replaces the catalogue. A repeated itemid
        /// keeps the later row.
        /// </summary>
        public void InitGameData(GameDBRepo db)
        {
            mItemById.Clear();
            mItemsByType.Clear();
            foreach (KeyValuePair<int, ItemJson> row in db.Item)
            {
                mItemById[row.Value.itemid] = row.Value;
                if (!mItemsByType.ContainsKey(row.Value.itemtype))
                    mItemsByType[row.Value.itemtype] = new List<ItemJson>();
                mItemsByType[row.Value.itemtype].Add(row.Value);
            }
        }

        /// <summary>
        /// Returns null for an unknown item id.
        /// </summary>
        public ItemJson GetItemById(int itemId)
        {
            ItemJson json;
            mItemById.TryGetValue(itemId, out json);
            return json;
        }

        /// <summary>
        /// A new item with a stack count of 1 on every call, or null for an unknown item id.
        /// </summary>
        public IInventoryItem GetInventoryItem(int itemId)
        {
            ItemJson json = GetItemById(itemId);
            if (json == null)
                return null;

            HItem item = new HItem();
            item.LoadJson(json);
            return item;
        }

        /// <summary>
        /// Items of the type in table order, or null when the table has none of that type.
        /// </summary>
        public List<ItemJson> GetItemsByItemType(ItemType itemType)
        {
            List<ItemJson> list;
            mItemsByType.TryGetValue(itemType, out list);
            return list;
        }
    }
}
