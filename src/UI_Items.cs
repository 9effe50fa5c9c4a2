using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

/// <summary>
/// Item tab of the Items window: one row per item the player holds, the bag items (ids above the
/// currencies 0 to 5) then the candies (ids from 1401), and the bag count against its size.
/// </summary>
public class UI_Items : MonoBehaviour
{
    private const int firstBagItemID = 6;
    private const int firstCandyID = 1401;

    [SerializeField] private Transform itemContent;
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private Text bagCountText;

    private List<GameObject> mRows = new List<GameObject>();

    public void RefreshItems()
    {
        foreach (GameObject row in mRows)
        {
            Destroy(row);
        }
        mRows.Clear();

        PlayerInfo info = GameInfo.gPlayerInfo;
        for (int i = firstBagItemID; i < info.items.Count; i++)
        {
            AddRow(i, info.items[i]);
        }
        for (int i = 0; i < info.candies.Count; i++)
        {
            AddRow(firstCandyID + i, info.candies[i]);
        }
        bagCountText.text = string.Format("{0}/{1}", info.GetBagAmount(), info.itemmax);
    }

    void AddRow(int itemId, int amount)
    {
        if (amount <= 0)
        {
            return;
        }
        GameObject row = Instantiate(itemPrefab);
        row.transform.SetParent(itemContent, false);
        row.GetComponent<RewardItemIcon>().Init(itemId, amount);
        mRows.Add(row);
    }
}
