using System.Collections.Generic;
using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Damage ranking of the last world boss near the player, with the player's own rank and damage
/// in a row of its own.
/// </summary>
public class UI_WorldBossLeaderboardDialog : MonoBehaviour
{
    [SerializeField]
    private Text BossName;

    [SerializeField]
    private Transform RankContent;

    [SerializeField]
    private GameObject RankData;

    [SerializeField]
    private UI_WorldBossLeaderboardData MyRankData;

    private List<GameObject> mRankList = new List<GameObject>();

    public void Init(WorldBossDamageList damagelist, NearestWorldBossData worldboss)
    {
        WorldBossStatsJson stats = WorldBossRepo.GetWorldBossStatsByHeroID(worldboss.data.heroid);
        BossName.text = stats == null ? worldboss.data.name : stats.localizedname;

        Clear();
        for (int i = 0; i < damagelist.list.Count; ++i)
        {
            GameObject gameobj = Instantiate(RankData);
            gameobj.transform.SetParent(RankContent, false);
            gameobj.GetComponent<UI_WorldBossLeaderboardData>().Init(i + 1, damagelist.list[i]);
            mRankList.Add(gameobj);
        }

        // Outside the listed ranks the own row shows no rank; no damage sent (-1) shows as 0.
        int myrank = damagelist.list.FindIndex(x => x.nickName == GameInfo.gPlayerInfo.nickname) + 1;
        MyRankData.Init(myrank, damagelist.real_selfdmg < 0 ? 0 : damagelist.real_selfdmg, GameInfo.gPlayerInfo.nickname);
    }

    void Clear()
    {
        foreach (GameObject gameobj in mRankList)
        {
            if (gameobj != null)
            {
                Destroy(gameobj);
            }
        }
        mRankList.Clear();
    }

    public void OnCloseButton()
    {
        gameObject.SetActive(false);
    }
}
