using System.Collections.Generic;
using UnityEngine;
using Zallevex.Common;
using Zallevex.JsonContractor;

/// <summary>
/// Lucky-pick tab of the Items window: one row per lucky pick the player holds (ids from 10001).
/// A row opens the dialog that uses the pick, or shows what the pick holds.
/// </summary>
public class UI_LuckyPick : MonoBehaviour
{
    private const int firstLuckyPickID = 10001;

    [SerializeField] private Transform luckyPickContent;
    [SerializeField] private GameObject luckyPickPrefab;
    [SerializeField] private UI_ViewLuckyPick viewLuckyPick;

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

    public void OnClicked_Use(int itemId)
    {
        IInventoryItem item = GameRepo.ItemFactory.GetInventoryItem(itemId);
        item.StackCount = (ushort)GameInfo.gPlayerInfo.GetLuckyPickCount(itemId);
        UIManager.OpenDialog(WindowTypes.UseLuckyPickDialog, (GameObject window) =>
        {
            window.GetComponent<UI_UseLuckyPickDialog>().InitUseLuckyPickDialog(item);
        });
    }

    public void OnClicked_View(int itemId)
    {
        viewLuckyPick.Init(GameRepo.ItemFactory.GetItemById(itemId).longdescript);
    }
}
