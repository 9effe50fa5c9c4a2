using System.Collections.Generic;
using UnityEngine;
using Zallevex.JsonContractor;

/// <summary>
/// Lucky-pick tab of the Items window: one row per lucky pick the player holds (ids from 10001).
/// </summary>
public class UI_LuckyPick : MonoBehaviour
{
    private const int firstLuckyPickID = 10001;

    [SerializeField] private Transform luckyPickContent;
    [SerializeField] private GameObject luckyPickPrefab;

    private List<GameObject> mRows = new List<GameObject>();

    public void RefreshItems()
    {
        foreach (GameObject row in mRows)
        {
            Destroy(row);
        }
        mRows.Clear();

        List<int> luckypicks = GameInfo.gPlayerInfo.luckypicks;
        for (int i = 0; i < luckypicks.Count; i++)
        {
            if (luckypicks[i] <= 0)
            {
                continue;
            }
            GameObject row = Instantiate(luckyPickPrefab);
            row.transform.SetParent(luckyPickContent, false);
            row.GetComponent<RewardItemIcon>().Init(firstLuckyPickID + i, luckypicks[i]);
            mRows.Add(row);
        }
    }
}
