using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rewards of one family boss rank: the lucky pick for clearing it and the one for hitting it.
/// </summary>
public class UI_SummonRewardDialog : MonoBehaviour
{
    [SerializeField]
    Text RankName;

    [SerializeField]
    Image ClearIcon;
    [SerializeField]
    Text ClearName;

    [SerializeField]
    Image HitIcon;
    [SerializeField]
    Text HitName;

    public void Init(int clearid, int hitid, string rankname)
    {
        RankName.text = rankname;

        ItemJson clear = GameRepo.ItemFactory.GetItemById(clearid);
        ClearIcon.sprite = ClientUtils.LoadItemIcon(clearid);
        ClearName.text = clear == null ? string.Empty : clear.localizedname;

        ItemJson hit = GameRepo.ItemFactory.GetItemById(hitid);
        HitIcon.sprite = ClientUtils.LoadItemIcon(hitid);
        HitName.text = hit == null ? string.Empty : hit.localizedname;
    }

    public void OnCloseButton()
    {
        gameObject.SetActive(false);
    }
}
