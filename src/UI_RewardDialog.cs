using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

/// <summary>
/// Reward popup: one row per reward. An item id of -100 is the "+N other items" line that callers
/// put last when the rewards do not fit; the next button shows while more lucky picks are opening.
/// </summary>
public class UI_RewardDialog : MonoBehaviour
{
    [SerializeField] private Transform rewardContent;
    [SerializeField] private GameObject rewardPrefab;
    [SerializeField] private GameObject otherItems;
    [SerializeField] private Text otherItemsText;
    [SerializeField] private GameObject nextButton;

    private List<GameObject> mRows = new List<GameObject>();

    public void Init(List<RewardItem> items, bool showNextButton = false)
    {
        foreach (GameObject row in mRows)
        {
            Destroy(row);
        }
        mRows.Clear();
        otherItems.SetActive(false);

        foreach (RewardItem item in items)
        {
            if (item.itemid == -100)
            {
                otherItemsText.text = string.Format("+{0}", item.amount);
                otherItems.SetActive(true);
                continue;
            }
            GameObject row = Instantiate(rewardPrefab);
            row.transform.SetParent(rewardContent, false);
            row.GetComponent<RewardItemIcon>().Init(item.itemid, item.amount);
            mRows.Add(row);
        }
        nextButton.SetActive(showNextButton);
    }
}
