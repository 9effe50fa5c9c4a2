/*
 * Shows one damage reward row: the damage amount, the name of the item found by luckypickid, and
 * the count. An unknown item id shows an empty name.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_WorldBossDamageRewardData : MonoBehaviour
{
    [SerializeField]
    private Text Damage;

    [SerializeField]
    private Text ItemName;

    [SerializeField]
    private Text ItemCount;

    public void Init(int dmg, int luckypickid, int amount)
    {
        Damage.text = dmg.ToString();
        var item = GameRepo.ItemFactory.GetItemById(luckypickid);
        ItemName.text = (item == null ? string.Empty : item.localizedname);
        ItemCount.text = amount.ToString();
    }
}
