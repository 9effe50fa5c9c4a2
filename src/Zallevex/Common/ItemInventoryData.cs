using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zallevex.Common
{
    /// <summary>
    /// The item inventory data container, can be used as local data static
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemInventoryData
    {
        /// <summary>
        /// Under OptIn only Slots is serialized, so currentOpenedSlot is not saved.
        /// </summary>
        [JsonProperty]
        public List<IInventoryItem> Slots = new List<IInventoryItem>();
        public int currentOpenedSlot = 0;
        
        public ItemInventoryData()
        {
            
        }

        /// <summary>
        /// Initialize the default options for starting condition
        /// </summary>
        public void InitDefault()
        {
            currentOpenedSlot = 350;
        }

        public void SetOpenedSlotCount(int num)
        {
            currentOpenedSlot = num;
        }
        
        /// <summary>
        /// Clear the inventory data
        /// </summary>
        public void ClearInventory()
        {
            // Entries are nulled rather than removed, so the list length and slot indices stay the
            // same.
            for (int i = 0; i < Slots.Count; i++)
                Slots[i] = null;
        }

        /// <summary>
        /// The item id is used directly as the slot index. An id at or beyond Slots.Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IInventoryItem GetItemByItemId(ushort itemid)
        {
            return Slots[itemid];
        }

        public bool IsItemExist(ushort itemid)
        {
            return Slots[itemid] != null;
        }
        
        public ushort GetTotalStackcountByItemId(ushort itemid)
        {
            var item = Slots[itemid];
            // An empty slot counts as zero.
            if (item == null)
                return 0;
            return item.StackCount;
        }
        public ushort GetTotalStackcount()
        {
            ushort counter = 0;
            // The ushort sum wraps past 65535 unless checked arithmetic is on.
            for (int i = 0; i < Slots.Count; i++)
            {
                var item = Slots[i];
                if (item != null)
                    counter += item.StackCount;
            }
            return counter;
        }
        
        /// <summary>
        /// Check if certain amount of item are exist in inventory
        /// </summary>
        /// <param name="itemid">target itemid</param>
        /// <param name="stackcount">target stack count</param>
        public bool HasItem(ushort itemid, ushort stackcount)
        {
            // A stackcount of 0 always passes, even for an empty slot, because 0 >= 0.
            return GetTotalStackcountByItemId(itemid) >= stackcount;
        }
        /// <summary>
        /// Check if certain item are exist in inventory
        /// </summary>
        /// <param name="itemid">target itemid</param>
        public bool HasItem(ushort itemid)
        {
            return GetItemByItemId(itemid) != null;
        }

        public void SetSlotItem(int idx, IInventoryItem item)
        {
            // This replaces an existing entry and never grows the list.
            Slots[idx] = item;
        }
        
        /// <summary>
        /// Remove the item on the slot once its stack count is zero
        /// </summary>
        public void ItemRemoveBySlotId(int idx)
        {
            if (Slots[idx] == null)
                return;
            // A slot that still holds units is left untouched.
            if (Slots[idx].StackCount == 0)
            {
                Slots[idx] = null;
            }
        }

        /// <summary>
        /// Count the empty slot inside the bag
        /// </summary>
        /// <returns>empty slot count</returns>
        public int GetEmptySlotCount()
        {
            // This subtracts stacked units, not filled slots. With 350 opened and stacks of 3 and
            // 2, it returns 345.
            return currentOpenedSlot - GetTotalStackcount();
        }
        
        public ushort GetStackcountOnSlot(int slotid)
        {
            return Slots[slotid] == null ? (ushort)0 : Slots[slotid].StackCount;
        }
    }
}
