/*
 * Fills the player's own trade row. While a trade is active, it shows the hero for the requested
 * candy, the amount received against the guild maximum, the remaining time and the retrieve
 * button. When no trade is active, the row is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common;
using Zallevex.Common.Entities;
using Zallevex.Repository;
using System;

public class UI_FamilyCandyData_Self : MonoBehaviour
{
    [Header("both")]
    [SerializeField]
    Image heroIcon;
    [SerializeField]
    Text heroName;

    [Header("My")]
    [SerializeField]
    Text candyCount;
    [SerializeField]
    Text timeLeft;
    [SerializeField]
    Button RetrieveButton;
    [SerializeField]
    Text RetrieveButtonText;

    public void Setup(Family_Candy myTrade, UnityEngine.Events.UnityAction OnClickRetrieve)
    {
        if (myTrade.IsTrading())
        {

            // A candy id with no hero mapping returns before anything changes, so the row keeps
            // its current visibility and contents.
            if (!HeroRepo.mCandyIdMap.ContainsKey(myTrade.candyid))
                return;

            this.gameObject.SetActive(true);


            var heroID = HeroRepo.mCandyIdMap[myTrade.candyid];
            this.heroIcon.sprite = ClientUtils.LoadHeroIcon(heroID);
            this.heroName.text = HeroRepo.GetHeroById(heroID).localizedname;

            // For example, 3 received with a guildcandymax of 10 reads "3/10".
            candyCount.text = myTrade.candyamount + "/" + GameInfo.gPlayerInfo.guildcandymax;

            var timeLeftTimeSpan = TimeSpan.FromMilliseconds(ClientUtils.GetTimeLeft(myTrade.ts));
            timeLeft.text = GUILocalizationRepo.GetLocalizedTimeString((long)timeLeftTimeSpan.TotalSeconds);

            // The button is enabled only once at least one candy has been received.
            RetrieveButton.interactable = myTrade.CanCollect();
            RetrieveButton.onClick.AddListener(OnClickRetrieve);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
