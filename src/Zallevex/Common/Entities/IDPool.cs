using System.Collections.Generic;

namespace Zallevex.Common.Entities
{
    /// <summary>
    /// Hands out entity IDs. A freed ID is handed out again only after ReuseDelay ticks, so a late
    /// callback still holding it cannot reach the entity that took it next.
    /// </summary>
    public class IDPool
    {
        const uint ReuseDelay = 100;

        int mNextID;
        Queue<KeyValuePair<int, uint>> mFreeIDs = new Queue<KeyValuePair<int, uint>>();

        /// <summary>
        /// With reuse false a fresh ID is always taken.
        /// </summary>
        public int AllocID(uint tick, bool reuse)
        {
            if (reuse && mFreeIDs.Count > 0 && tick - mFreeIDs.Peek().Value >= ReuseDelay)
            {
                return mFreeIDs.Dequeue().Key;
            }
            return mNextID++;
        }

        public void FreeID(int id, uint tick)
        {
            mFreeIDs.Enqueue(new KeyValuePair<int, uint>(id, tick));
        }
    }
}
