using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

/// <summary>
/// Team picker of the family boss fight: each slot holds a hero index (-1 when empty) chosen from
/// the hero list; the fight button hands the slots to UI_Summon.GotoBossFight.
/// </summary>
public class UI_SummonTeamDialog : MonoBehaviour
{
    [SerializeField]
    UI_SummonHeroData[] HeroSlots;

    [SerializeField]
    Text JoinCount;

    [SerializeField]
    Button FightButton;

    UI_Summon mParent;
    List<int> mHeroList = new List<int>();

    public void Init(UI_Summon parent, int joincount, int maxjoincount)
    {
        mParent = parent;
        JoinCount.text = string.Format("{0}/{1}", joincount, maxjoincount);
        FightButton.interactable = joincount < maxjoincount;

        mHeroList.Clear();
        for (int i = 0; i < HeroSlots.Length; ++i)
        {
            mHeroList.Add(-1);
            HeroSlots[i].Init(this, i);
        }
    }

    public void OpenHeroInv(int slot)
    {
        UIManager.OpenDialog(WindowTypes.Heroes, null);
        // Heroes already in another slot are left out of the picker.
        List<IndexHeroStats> available = GameInfo.gPlayerInfo.GetFightAvailableHero().FindAll(x => !mHeroList.Contains(x.index));

        UI_Heroes heroes = UIManager.GetWindowGameObject(WindowTypes.Heroes).GetComponentInChildren<UI_Heroes>();
        heroes.SetOverrideCB((int index, HeroData herodata) => { OnHeroSelected(slot, index); });
        heroes.InitSwitchHeroes(available);
    }

    public void OnHeroSelected(int slot, int index)
    {
        UIManager.GetWindowGameObject(WindowTypes.Heroes).GetComponent<UIWindow>().closeButton.onClick.Invoke();

        HeroStats hero = GameInfo.gPlayerInfo.GetHeroByIndex(index);
        if (hero != null)
        {
            mHeroList[slot] = index;
            HeroSlots[slot].UpdateHero(hero, mParent.GetSummonBossElement());
        }
    }

    public void RemoveHero(int slot)
    {
        mHeroList[slot] = -1;
        HeroSlots[slot].UpdateHero(null);
    }

    public void OnFightButton()
    {
        mParent.GotoBossFight(mHeroList);
    }

    public void OnCloseButton()
    {
        gameObject.SetActive(false);
    }
}
