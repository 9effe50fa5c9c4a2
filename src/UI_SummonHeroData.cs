/*
 * Displays one hero slot in the team dialog: combat power, icon, name and markers comparing the
 * hero's basic and special skill elements with the boss element. Clicking asks the parent dialog
 * to open the hero inventory for this slot, and the return button asks it to remove the slot's
 * hero.
 */
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_SummonHeroData : MonoBehaviour
{
    [SerializeField] Text CombatPower;
    [SerializeField] Image Icon;
    [SerializeField] GameObject AtkGroup;
    [SerializeField] GameObject AtkAdvantage;
    [SerializeField] GameObject AtkWeakness;
    [SerializeField] GameObject SkGroup;
    [SerializeField] GameObject SkAdvantage;
    [SerializeField] GameObject SkWeakness;
    [SerializeField] Text Name;
    [SerializeField] GameObject ReturnButton;

    UI_SummonTeamDialog mParent;
    int mSlot;

    /// <summary>
    /// slot is the index passed back to the dialog; the slot starts empty.
    /// </summary>
    public void Init(UI_SummonTeamDialog parent, int slot)
    {
        mParent = parent;
        mSlot = slot;
        UpdateHero(null);
    }

    /// <summary>
    /// A null hero shows an empty slot: combat power "0", the icon for id 0, no name and no return
    /// button. bosselement 0, as UI_Summon.GetSummonBossElement returns when unknown, hides both
    /// marker groups.
    /// </summary>
    public void UpdateHero(HeroStats hero, int bosselement = 0)
    {
        MonsterJson entry = hero == null ? null : HeroRepo.GetHeroById(hero.id);
        CombatPower.text = hero == null ? "0" : hero.cp.ToString();
        Icon.sprite = hero == null ? ClientUtils.LoadHeroIcon(0) : ClientUtils.LoadHeroIcon(hero.id);
        if (bosselement == 0 || entry == null)
        {
            AtkGroup.SetActive(false);
            SkGroup.SetActive(false);
        }
        else
        {
            // Each skill gets an effectiveness multiplier against the boss element: 1 hides its
            // group, above 1 shows the advantage marker and below 1 the other one, e.g. 2.0 shows
            // advantage and 0.5 the opposite marker.
            float atkeft = HeroRepo.GetTypeEffectiveness(bosselement, HeroRepo.GetSkillById(hero.sk.bsid).propertyid);
            float skeft = HeroRepo.GetTypeEffectiveness(bosselement, HeroRepo.GetSkillById(hero.sk.spid).propertyid);
            // The attack and skill groups are decided on their own, so one can show while the
            // other stays hidden.
            if (atkeft != 1f)
            {
                AtkGroup.SetActive(true);
                if (atkeft > 1f)
                {
                    AtkAdvantage.SetActive(true);
                    AtkWeakness.SetActive(false);
                }
                else
                {
                    AtkAdvantage.SetActive(false);
                    AtkWeakness.SetActive(true);
                }
            }
            else
            {
                AtkGroup.SetActive(false);
            }
            if (skeft != 1f)
            {
                SkGroup.SetActive(true);
                if (skeft > 1f)
                {
                    SkAdvantage.SetActive(true);
                    SkWeakness.SetActive(false);
                }
                else
                {
                    SkAdvantage.SetActive(false);
                    SkWeakness.SetActive(true);
                }
            }
            else
            {
                SkGroup.SetActive(false);
            }
        }

        Name.text = entry == null ? string.Empty : entry.localizedname;
        // Only a filled slot can be emptied through the return button.
        ReturnButton.SetActive(hero == null ? false : true);
    }

    public void OnClick()
    {
        mParent.OpenHeroInv(mSlot);
    }

    public void OnRemove()
    {
        mParent.RemoveHero(mSlot);
    }
}
