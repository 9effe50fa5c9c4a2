using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Result of a hatch: the new hero, the incubator it came from and the items that came with it.
/// A hatch by command has no incubator to show.
/// </summary>
public class UI_HeroHatch : MonoBehaviour
{
    [SerializeField] private Image heroIcon;
    [SerializeField] private Text heroName;
    [SerializeField] private Image incubatorIcon;
    [SerializeField] private Transform rewardContent;
    [SerializeField] private GameObject rewardPrefab;

    private List<GameObject> mRewards = new List<GameObject>();

    public void Init(int heroId, int incubatorId, List<RewardItem> rewardItems, bool isCommand)
    {
        heroIcon.sprite = ClientUtils.LoadHeroIcon(heroId);
        heroName.text = HeroRepo.GetHeroById(heroId).localizedname;
        incubatorIcon.gameObject.SetActive(!isCommand);
        if (!isCommand)
        {
            incubatorIcon.sprite = ClientUtils.LoadItemIcon(incubatorId);
        }

        foreach (GameObject go in mRewards)
        {
            Destroy(go);
        }
        mRewards.Clear();
        if (rewardItems != null)
        {
            foreach (RewardItem item in rewardItems)
            {
                GameObject go = Instantiate(rewardPrefab);
                go.transform.SetParent(rewardContent, false);
                go.GetComponent<RewardItemIcon>().Init(item.itemid, item.amount);
                mRewards.Add(go);
            }
        }
        gameObject.SetActive(true);
    }
}
