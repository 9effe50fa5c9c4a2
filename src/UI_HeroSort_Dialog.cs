using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sort-order chooser: one toggle per HeroSortSetting in the enum's order. The choice is saved in
/// the settings and handed to the callback, then the dialog closes.
/// </summary>
public class UI_HeroSort_Dialog : MonoBehaviour
{
    [SerializeField] private Toggle[] sortToggles;

    private Action<HeroSortSetting> mOnSort;

    public void InitSortDialog(Action<HeroSortSetting> onSort)
    {
        mOnSort = onSort;
        int current = (int)GameSettings.HeroSortSetting;
        for (int i = 0; i < sortToggles.Length; i++)
        {
            sortToggles[i].isOn = i == current;
        }
    }

    public void OnClicked_Sort(int setting)
    {
        GameSettings.SetHeroSortSetting((HeroSortSetting)setting);
        if (mOnSort != null)
        {
            mOnSort((HeroSortSetting)setting);
        }
        GetComponent<UIDialog>().closeButton.onClick.Invoke();
    }
}
