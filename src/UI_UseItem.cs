using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common;

/// <summary>
/// Window that asks to use one item; during a catch its button uses the item on the monster.
/// </summary>
public class UI_UseItem : MonoBehaviour
{
    public Image Image_Icon;
    public Text Text_Name;
    public Text Text_Count;
    public Button Button_Use;

    IInventoryItem item;

    public void InitUseItem(IInventoryItem item)
    {
        this.item = item;
        Image_Icon.sprite = ClientUtils.LoadItemIcon(item.ItemID);
        Text_Name.text = item.LocalizedName;
        Text_Count.text = GameInfo.gPlayerInfo.GetItemCount(item.ItemID).ToString();
        Button_Use.interactable = false;
    }

    /// <summary>
    /// The item can be used while a catch runs and no buff of it is on yet.
    /// </summary>
    public void InitUseItemCatch()
    {
        Button_Use.interactable = CatchCore.instance.active && !CatchCore.instance.HasBuff();
        Button_Use.onClick.RemoveAllListeners();
        Button_Use.onClick.AddListener(OnClickUse);
    }

    public void OnClickUse()
    {
        CatchCore.instance.UseCatchItem(item.ItemID);
        GetComponent<UIWindow>().closeButton.onClick.Invoke();
    }
}
