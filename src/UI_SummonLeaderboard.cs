/*
 * Init destroys the previous rows and adds one row per damage entry, ranked from 1. A null list
 * leaves the panel empty. The close button only hides the panel, so the rows stay until the next
 * Init.
 */
using System.Collections.Generic;
using UnityEngine;
using Zallevex.JsonContractor;

/// <summary>
/// Damage ranking of the family boss, one row per member in the order the server sends.
/// </summary>
public class UI_SummonLeaderboard : MonoBehaviour
{
    [SerializeField]
    Transform RankContent;

    [SerializeField]
    GameObject RankData;

    List<GameObject> mRankList = new List<GameObject>();

    public void Init(List<WorldBossDamage> damagelist)
    {
        Clear();
        if (damagelist != null)
        {
            for (int i = 0; i < damagelist.Count; ++i)
            {
                GameObject gameobj = Instantiate(RankData);
                gameobj.transform.SetParent(RankContent, false);
                // i + 1 turns the zero-based list position into the shown rank, so the first entry
                // is rank 1.
                gameobj.GetComponent<UI_WorldBossLeaderboardData>().Init(i + 1, damagelist[i]);
                mRankList.Add(gameobj);
            }
        }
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
