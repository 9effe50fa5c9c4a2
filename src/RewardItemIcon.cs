using UnityEngine;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Zallevex.Repository;

/// <summary>
/// Icon, name and amount of one reward. Hero rewards come as item ids that map to a hero id.
/// </summary>
public class RewardItemIcon : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text nameText;
    [SerializeField] private Text amountText;

    public void Init(int itemId, int amount)
    {
        int heroId = ClientUtils.GetHeroIdByItemid(itemId);
        if (heroId > 0)
        {
            icon.sprite = ClientUtils.LoadHeroIcon(heroId);
            nameText.text = HeroRepo.GetHeroById(heroId).localizedname;
        }
        else
        {
            ItemJson item = GameRepo.ItemFactory.GetItemById(itemId);
            icon.sprite = ClientUtils.LoadItemIcon(itemId);
            nameText.text = item == null ? string.Empty : item.localizedname;
        }
        amountText.text = string.Format("x{0}", amount);
    }

    public void Clear()
    {
        icon.sprite = null;
        nameText.text = string.Empty;
        amountText.text = string.Empty;
    }
}
