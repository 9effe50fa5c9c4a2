/*
 * Fills one reward slot with the amount and the item icon. If the icon carries a TooltipItem, the
 * tooltip also gets the item's localized name, tinted lime, above its description, both looked up
 * by item id.
 */
using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

public class UI_Mail_Item : MonoBehaviour
{

    public Text Stack;
    public Image Icon;

    public void Init(ItemInfo iteminfo)
    {
        Stack.text = iteminfo.amount.ToString();
        Icon.sprite = ClientUtils.LoadItemIcon(iteminfo.id);

        var tooltip = Icon.gameObject.GetComponent<TooltipItem>();
        if (tooltip != null)
        {
            ItemJson json = GameRepo.ItemFactory.GetItemById(iteminfo.id);
            tooltip.Desciption = string.Format("<color=lime>{0}</color>\n{1}", json.localizedname, json.localizeddescription);
        }
    }
}
