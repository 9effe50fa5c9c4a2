using System.Collections.Generic;
using Obsanex.JsonContracts;
using Zallevex.Common;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// The player's achievement progress: loaded at login and counted up as things happen. Changed
/// entries carry hadChange until they are synced.
/// </summary>
public static class AchievementController
{
    public static Dictionary<int, AchievementInfo> mInventory = new Dictionary<int, AchievementInfo>();

    public static void InitInventory(List<AchievementInfo> list)
    {
        mInventory.Clear();
        foreach (AchievementInfo info in list)
        {
            mInventory[info.id] = info;
        }
    }

    /// <summary>
    /// Adds value to every achievement of the type. For Catch the value is the caught hero's id
    /// and counts 1 for the achievements it matches: the monster (or any monster when monsterid
    /// is 0), or with byelement a monster of the element type.
    /// </summary>
    public static void AddProgress(AchievementType type, int value = 1)
    {
        List<int> ids = AchievementRepo.GetAchievementListByType(type);
        if (ids == null)
            return;

        foreach (int id in ids)
        {
            AchievementJson json = AchievementRepo.GetAchievementDataById(id);
            int amount = value;
            if (type == AchievementType.Catch)
            {
                if (!IsCatchMatch(json, value))
                    continue;
                amount = 1;
            }

            AchievementInfo info;
            if (!mInventory.TryGetValue(id, out info))
            {
                info = new AchievementInfo(id);
                mInventory[id] = info;
            }
            info.count += amount;
            // The level is the number of thresholds reached; a threshold of 0 is unused.
            int lv = 0;
            if (json.level1 > 0 && info.count >= json.level1) lv = 1;
            if (json.level2 > 0 && info.count >= json.level2) lv = 2;
            if (json.level3 > 0 && info.count >= json.level3) lv = 3;
            info.lv = lv;
            info.hadChange = true;
        }
    }

    static bool IsCatchMatch(AchievementJson json, int heroId)
    {
        if (json.byelement)
        {
            MonsterJson hero = HeroRepo.GetHeroById(heroId);
            return hero != null && (hero.type1 == json.elementtype || hero.type2 == json.elementtype);
        }
        return json.monsterid == 0 || json.monsterid == heroId;
    }
}
