/*
 * Shows one selectable item in a follower customization list: Init binds the cell to a parent, an
 * item id, an item type and a toggle group, and turning the toggle on reports the choice to the
 * parent. Icon sprite and tint are set separately.
 */
using Zallevex.Common;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;


public class UI_Follower_Customize_DressData : MonoBehaviour
{
    public Toggle Toggle;
    public Image Icon;
    private UI_Follower_Customize mParent;
    private int mItemid;
    private ItemType mItemType;
    /// <summary>
    /// Must run before onToggleChanged fires, since that handler reads mParent, mItemid and
    /// mItemType.
    /// </summary>
    public void Init(UI_Follower_Customize parent, ToggleGroup togglegroup, int itemid, ItemType itemtype, bool ison)
    {
        this.mParent = parent;
        this.mItemid = itemid;
        this.mItemType = itemtype;
        this.Toggle.isOn = ison;
        this.Toggle.group = togglegroup;
    }

    public void SetItemIcon()
    {
        Icon.sprite = ClientUtils.LoadFollowerIcon(this.mItemid);
    }

    public void SetIcon(Sprite sprite)
    {
        Icon.sprite = sprite;
    }

    public void SetColor(string colorcode)
    {
        Color curColor = new Color();
        // An unparseable code leaves the icon's current colour unchanged.
        if (ColorUtility.TryParseHtmlString(colorcode, out curColor))
        {
            this.Icon.color = curColor;
        }
    }

    public void onToggleChanged(bool ison)
    {
        // Turning a toggle off does nothing, so only the toggle that becomes selected reports to
        // the parent.
        if (ison)
        {
            switch (this.mItemType)
            {
                case ItemType.FollowerBack:
                    // For back items, an id of 0 or below removes the back. Other types ignore
                    // such ids.
                    if (this.mItemid > 0)
                    {
                        mParent.onItemSelected(this.mItemid);
                    }
                    else
                    {
                        mParent.RemoveBack();
                    }
                    break;
                default:
                    if (this.mItemid > 0)
                    {
                        mParent.onItemSelected(this.mItemid);
                    }
                    break;
            }
        }
    }
}
