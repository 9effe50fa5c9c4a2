/*
 * Builds two in-memory tables from the loaded game data, one for ordinary quests and one for
 * family quests, each keyed by the row's own questid. Init must run first; until then, the getters
 * return null.
 */
using System.Collections.Generic;

using ObsanexJSON = Obsanex.JsonContracts;

namespace Zallevex.Repository
{
    public static class QuestRepo
    {
        public static Dictionary<int, ObsanexJSON.QuestJson> mQuestIdMap = new Dictionary<int, ObsanexJSON.QuestJson>();
        public static Dictionary<int, ObsanexJSON.FamilyQuestJson> mFamilyQuestIdMap = new Dictionary<int, ObsanexJSON.FamilyQuestJson>();

        public static void Init(ObsanexJSON.GameDBRepo gameData)
        {
            mQuestIdMap.Clear();
            foreach (var row in gameData.Quest)
            {
                // Add throws on a second row with the same questid, so a duplicate id aborts Init
                // with the tables only partly rebuilt.
                mQuestIdMap.Add(row.Value.questid, row.Value);
            }
            mFamilyQuestIdMap.Clear();
            foreach (var row in gameData.FamilyQuest)
            {
                mFamilyQuestIdMap.Add(row.Value.questid, row.Value);
            }
        }

        public static ObsanexJSON.QuestJson GetQuestById(int questId)
        {
            // An unknown id yields null instead of an exception, so callers must check the result.
            if (mQuestIdMap.ContainsKey(questId))
                return mQuestIdMap[questId];

            return null;
        }


        public static ObsanexJSON.FamilyQuestJson GetFamilyQuestById(int questId)
        {
            if (mFamilyQuestIdMap.ContainsKey(questId))
                return mFamilyQuestIdMap[questId];

            return null;
        }
    }
}
