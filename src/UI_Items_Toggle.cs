using UnityEngine;

/// <summary>
/// Root of the Items window with its item tab and lucky-pick tab; Refresh rebuilds both lists.
/// </summary>
public class UI_Items_Toggle : MonoBehaviour
{
    public UI_Items uiItems;
    public UI_LuckyPick uiLuckyPick;

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        uiItems.RefreshItems();
        uiLuckyPick.RefreshItems();
    }
}
