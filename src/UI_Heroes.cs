using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

/// <summary>
/// Hero tab of the Heroes window: the player's heroes in the saved sort order. A tap opens the
/// hero's detail, unless a picker set an override callback before InitSwitchHeroes.
/// </summary>
public class UI_Heroes : MonoBehaviour
{
    [SerializeField] private HeroScrollView heroScrollView;
    [SerializeField] private Text heroCountText;

    private Action<int, HeroData> mOverrideCB;

    void OnEnable()
    {
        mOverrideCB = null;
        heroScrollView.InitHeroScrollView();
        Populate(ToIndexHeroStats(GameInfo.gPlayerInfo.SortHeroBy(GameSettings.HeroSortSetting)));
    }

    public void SetOverrideCB(Action<int, HeroData> cb)
    {
        mOverrideCB = cb;
    }

    /// <summary>
    /// Shows only the heroes given, e.g. those able to fight, with the override callback if one is set.
    /// </summary>
    public void InitSwitchHeroes(List<IndexHeroStats> heroes)
    {
        Populate(heroes);
    }

    public void OnClicked_Sort()
    {
        UIManager.OpenDialog(WindowTypes.DialogStart, (GameObject window) =>
        {
            window.GetComponent<UI_HeroSort_Dialog>().InitSortDialog((HeroSortSetting setting) =>
            {
                Populate(ToIndexHeroStats(GameInfo.gPlayerInfo.SortHeroBy(setting)));
            });
        });
    }

    /// <summary>
    /// Rewrites the rows in place, e.g. after a hero was renamed or powered up in its detail.
    /// </summary>
    public void Refresh()
    {
        heroScrollView.Refresh(ToIndexHeroStats(GameInfo.gPlayerInfo.SortHeroBy(GameSettings.HeroSortSetting)));
    }

    void Populate(List<IndexHeroStats> heroes)
    {
        PlayerInfo info = GameInfo.gPlayerInfo;
        heroCountText.text = string.Format("{0}/{1}", info.heros.Count, info.heromax);
        heroScrollView.Populate(heroes);
        if (mOverrideCB != null)
        {
            heroScrollView.SetHeroDataCallback((int index, HeroData data) => mOverrideCB(index, data));
        }
        else
        {
            heroScrollView.InitHeroClick();
        }
    }

    List<IndexHeroStats> ToIndexHeroStats(List<HeroStats> heroes)
    {
        List<HeroStats> bag = GameInfo.gPlayerInfo.heros;
        List<IndexHeroStats> list = new List<IndexHeroStats>();
        foreach (HeroStats hero in heroes)
        {
            list.Add(new IndexHeroStats(bag.IndexOf(hero), hero));
        }
        return list;
    }
}
