using System.Collections.Generic;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Achievement tab: one row per achievement of the table that is shown by default, with its name,
/// description and the player's count towards the next level.
/// </summary>
public class UI_Achievement : MonoBehaviour
{
    public GameObject AchParent;
    public GameObject achievementDataPrefab;

    private Dictionary<int, GameObject> _achievementDataList = new Dictionary<int, GameObject>();

    public void InitAchievement()
    {
        Clear();
        foreach (AchievementJson json in AchievementRepo.mAchievementById.Values)
        {
            if (json.showdefault)
            {
                GameObject obj = Instantiate(achievementDataPrefab);
                obj.transform.SetParent(AchParent.transform, false);
                _achievementDataList.Add(json.id, obj);
            }
        }
    }

    public void UpdateAchievement()
    {
        foreach (KeyValuePair<int, GameObject> row in _achievementDataList)
        {
            AchievementJson json = AchievementRepo.GetAchievementDataById(row.Key);
            AchievementInfo info;
            AchievementController.mInventory.TryGetValue(row.Key, out info);
            int count = info == null ? 0 : info.count;
            int lv = info == null ? 0 : info.lv;
            // The goal is the next level's threshold; past the last level it stays at level 3's.
            int goal = lv == 0 ? json.level1 : (lv == 1 ? json.level2 : json.level3);
            // Example: 12 caught towards a goal of 50 shows "12 / 50".
            row.Value.GetComponent<Text>().text = string.Format("{0}\n{1}\n{2} / {3}",
                json.localizedname, json.localizeddescription, count, goal);
        }
    }

    void Clear()
    {
        foreach (GameObject obj in _achievementDataList.Values)
        {
            Destroy(obj);
        }
        _achievementDataList.Clear();
    }
}
