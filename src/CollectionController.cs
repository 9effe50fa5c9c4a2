using System.Collections.Generic;
using Zallevex.Repository;

/// <summary>
/// The player's type collections: which are completed (from the hero dex) and which rewards
/// were claimed (from the server).
/// </summary>
public static class CollectionController
{
    public class CollectionInventory
    {
        public List<int> collected = new List<int>();

        public bool IsCompleted(int collectId)
        {
            return CollectionRepo.IsCompleted(collectId);
        }

        public bool IsCollected(int collectId)
        {
            return collected.Contains(collectId);
        }
    }

    private static CollectionInventory mInventory = new CollectionInventory();

    public static void InitInventory(List<int> collection)
    {
        mInventory.collected = new List<int>(collection);
    }

    public static CollectionInventory GetCollectionInventory()
    {
        return mInventory;
    }

    public static void UpdateCollected(int collectId)
    {
        if (!mInventory.collected.Contains(collectId))
            mInventory.collected.Add(collectId);
    }
}
