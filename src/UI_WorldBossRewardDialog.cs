using System.Collections.Generic;
using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

/// <summary>
/// World boss rewards: the lucky picks for winning and losing by rank range, and for the damage
/// dealt.
/// </summary>
public class UI_WorldBossRewardDialog : MonoBehaviour
{
    [SerializeField]
    private Transform WinRewardContent;

    [SerializeField]
    private Transform LoseRewardContent;

    [SerializeField]
    private GameObject RankRewardData;

    [SerializeField]
    private Transform DamageRewardContent;

    [SerializeField]
    private GameObject DamageRewardData;

    private List<GameObject> mRewardList = new List<GameObject>();

    public void Init(int luckypickid, int loseluckypickid, int dmgluckypickid)
    {
        Clear();

        // The rank lists are keyed by lucky pick amount, each with the rank range that gets it.
        foreach (KeyValuePair<int, RankRewardData> reward in WorldBossRepo.GetRankRewardList())
        {
            AddRankReward(WinRewardContent, luckypickid, reward.Key, reward.Value);
        }
        foreach (KeyValuePair<int, RankRewardData> reward in WorldBossRepo.GetLoseRankRewardList())
        {
            AddRankReward(LoseRewardContent, loseluckypickid, reward.Key, reward.Value);
        }
        foreach (WorldBossRewardDamageJson reward in WorldBossRepo.GetDamageRewardList().Values)
        {
            GameObject gameobj = Instantiate(DamageRewardData);
            gameobj.transform.SetParent(DamageRewardContent, false);
            gameobj.GetComponent<UI_WorldBossDamageRewardData>().Init(reward.damage, dmgluckypickid, reward.luckypickamt);
            mRewardList.Add(gameobj);
        }
    }

    /// <summary>
    /// Example: ranks 4 to 10 with 2 of an item show "4 - 10  name x2"; a one-rank range shows the
    /// rank alone.
    /// </summary>
    void AddRankReward(Transform content, int itemid, int amount, RankRewardData ranks)
    {
        ItemJson item = GameRepo.ItemFactory.GetItemById(itemid);
        string rank = ranks.minrank == ranks.maxrank ? ranks.minrank.ToString() : string.Format("{0} - {1}", ranks.minrank, ranks.maxrank);

        GameObject gameobj = Instantiate(RankRewardData);
        gameobj.transform.SetParent(content, false);
        gameobj.GetComponent<Text>().text = string.Format("{0}  {1} x{2}", rank, item == null ? string.Empty : item.localizedname, amount);
        mRewardList.Add(gameobj);
    }

    void Clear()
    {
        foreach (GameObject gameobj in mRewardList)
        {
            if (gameobj != null)
            {
                Destroy(gameobj);
            }
        }
        mRewardList.Clear();
    }

    public void OnCloseButton()
    {
        gameObject.SetActive(false);
    }
}
