/*
 * Carry a result code with either a list of collection ints or reward items.
 */
using System.Collections.Generic;

namespace Zallevex.JsonContractor
{
    public class CollectionInfo
    {
        public int result;
        public List<int> collection;
    }

    public class CollectionRewardInfo
    {
        public int result;
        public List<ItemIDAmount> rewards;
    }
}
