/*
 * Wraps each collection row with its requirement and reward lists, parsed once at load, indexes
 * them by collection id, and answers ordering and completion queries. IsCompleted reads the
 * player's hero dex through GameInfo, so both Init and that dex must be ready before it is called.
 */
using System.Collections.Generic;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using System.Linq;

namespace Zallevex.Repository
{
    public class CollectionData
    {
        public CollectionJson json;
        public List<ItemIDAmount> requirement;
        public List<ItemIDAmount> reward;

        public CollectionData(CollectionJson data)
        {
            this.json = data;
            this.requirement = ClientUtils.GetItemIDAmountListFromFormatString(data.itemidcount);
            this.reward = ClientUtils.GetItemIDAmountListFromFormatString(data.rewardidcount);
        }
    }

    public static class CollectionRepo
    {
        public static Dictionary<int, CollectionData> mIdMap = new Dictionary<int, CollectionData>();

        public static void Init(GameDBRepo gameData)
        {
            mIdMap.Clear();
            foreach (KeyValuePair<int, CollectionJson> obj in gameData.Collection)
            {
                // The indexer replaces rather than throws, so a later row with the same collectid
                // wins.
                mIdMap[obj.Value.collectid] = new CollectionData(obj.Value);
            }
        }

        public static CollectionData GetById(int id)
        {
            if (mIdMap.ContainsKey(id))
            {
                return mIdMap[id];
            }
            else
            {
                return null;
            }
        }

        public static List<CollectionData> GetDisplayOrederedList()
        {
            // OrderBy is stable, so rows with equal displayorder keep the map's enumeration order.
            return mIdMap.Values.OrderBy(x => x.json.displayorder).ToList();
        }

        public static bool IsCompleted(int collectionid)
        {
            CollectionData collection = CollectionRepo.GetById(collectionid);
            if (collection == null)
                return false;

            HeroDex dex = GameInfo.gHeroDex;
            for (int i = 0; i < collection.requirement.Count; i++)
            {
                ItemIDAmount elem = collection.requirement[i];
                // Ids 101 to 1400 map to dex entries by subtracting 100, so 150 checks entry 50
                // against the required amount; any other id makes the collection count as
                // incomplete.
                if (elem.id >= 101 && elem.id <= 1400)
                {
                    HeroDexEntry monster = dex.GetHeroDexEntry(elem.id - 100);
                    if (monster == null || monster.caught < elem.amount)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            
            // Reached only when every requirement is met, including when the list is empty.
            return true;
        }
    }
}
