/*
 * Builds one gym row in a list. InitData chooses between a single-hero layout, with one hero icon
 * and a coin reward, and a team layout, with a title, one icon and CP per HeroIcons slot, and the
 * first reward item. It switches the matching GameObjects so only one layout shows. It then fills
 * the shared rank and elapsed-time text. The unregister button is enabled only when no collect
 * countdown is pending and the entry is at least 20 hours old. The delete callback is stored last
 * and is fired by OnClickDelete.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using System;
using System.Linq;
using Zallevex.Repository;

public class UI_LeftData : MonoBehaviour {

    private System.Action mCallback;

    [SerializeField]
    private Text Rank;

    [SerializeField]
    private Text RegisterTime;

    [SerializeField]
    private Button UnregisterButton;

    #region Normal Gym
    [Header("-------Normal Gym-------")]
    [SerializeField]
    private Transform HeroIconSpawner;

    [SerializeField]
    private GameObject HeroIcon;

    [SerializeField]
    private GameObject CoinObject;

    [SerializeField]
    private Text Coin;
    #endregion

    #region Master Gym
    [Header("-------Master Gym-------")]
    [SerializeField]
    private GameObject MasterGymTeam;

    [SerializeField]
    private Text Title;

    [SerializeField]
    private GameObject[] HeroObjects;

    [SerializeField]
    private Image[] HeroIcons;

    [SerializeField]
    private GameObject[] HeroCPObjects;

    [SerializeField]
    private Text[] HeroCPs;

    [SerializeField]
    private GameObject Reward;

    [SerializeField]
    private Image RewardItem;

    [SerializeField]
    private Text RewardAmount;
    #endregion

    #region normal gym
    /// <summary>
    /// heroes must be non-null. A count of exactly one takes the single-hero layout; any other
    /// count, zero included, takes the team layout.
    /// </summary>
    public void InitData(GymRewardInfo rewardinfo, long remainingCollectTime_ticks, List<HeroStats> heroes, Action deletecb)
    {
        int herocount = heroes.Count;
        if (herocount == 1)
        {
            // Coin is the reward entry with id 0. If there is none, FirstOrDefault gives null and
            // reading .amount throws.
            int coin = rewardinfo.reward.FirstOrDefault(r => r.id == 0).amount;

            Coin.text = coin.ToString();
            // A new HeroData icon is created on every call. It takes the spawner's layer across
            // its whole hierarchy before parenting, and it gets the hero's index in the player's
            // hero list, which is -1 if the hero is absent, as List.IndexOf returns.
            GameObject heroicon = Instantiate(HeroIcon);
            ClientUtils.SetLayerRecursively(heroicon, HeroIconSpawner.gameObject.layer);
            heroicon.transform.SetParent(HeroIconSpawner, false);
            heroicon.GetComponent<HeroData>().InitHeroData(heroes[0], GameInfo.gPlayerInfo.heros.IndexOf(heroes[0]));
            heroicon.GetComponent<HeroData>().hpBar.gameObject.SetActive(false);
            MasterGymTeam.SetActive(false);
            CoinObject.SetActive(true);
            HeroIconSpawner.gameObject.SetActive(true);
        }
        else
        {
            Title.text = string.Format("{0} {1}", GUILocalizationRepo.GetLocalizedString("mymastergym_Title"), rewardinfo.name);
            // HeroIcons.Length sets the number of slots, so HeroObjects, HeroCPObjects and HeroCPs
            // need at least that many entries. Slots past the hero count are hidden, and heroes
            // past the slot count are not shown; with 3 slots and 2 heroes, slot 2 is hidden.
            for (int i = 0; i < HeroIcons.Length; ++i)
            {
                if (i < herocount)
                {
                    HeroIcons[i].sprite = ClientUtils.LoadHeroIcon(heroes[i].id);
                    HeroCPs[i].text = heroes[i].cp.ToString();
                }
                else
                {
                    HeroObjects[i].SetActive(false);
                    HeroCPObjects[i].SetActive(false);
                }
            }

            // Only the first reward entry is shown. An empty reward list hides the whole reward
            // block.
            if (rewardinfo.reward.Count > 0)
            {
                ItemInfo itemInfo = rewardinfo.reward[0];
                RewardItem.sprite = ClientUtils.LoadItemIcon(itemInfo.id);
                RewardAmount.text = itemInfo.amount.ToString();
                var tooltip = RewardItem.gameObject.GetComponent<TooltipItem>();
                // The tooltip on the reward image is optional. Its text is the item's localized
                // name in lime, then its description on the next line.
                if(tooltip != null)
                {
                    var item = GameRepo.ItemFactory.GetItemById(itemInfo.id);
                    tooltip.Desciption = string.Format(
                        "<color=lime>{0}</color>\n{1}",
                        item.localizedname,
                        item.localizeddescription
                    );
                }
            }
            else
            {
                Reward.SetActive(false);
            }
            MasterGymTeam.SetActive(true);
            CoinObject.SetActive(false);
            HeroIconSpawner.gameObject.SetActive(false);
        }

        // The displayed rank is 10 minus the server rank, so a rank of 3 shows as 7.
        Rank.text = (10 - rewardinfo.rank).ToString();

        // Time elapsed since the entry's timestamp, read as milliseconds.
        TimeSpan span = TimeSpan.FromMilliseconds(ClientUtils.GetTimePast(rewardinfo.timestamp));

        // Unregistering needs the collect countdown finished and 20 hours passed. With 0 ticks
        // remaining and 19.5 hours elapsed, the button stays disabled.
        bool canunregister = (remainingCollectTime_ticks <= 0) && span.TotalHours >= 20.0;

        // A zero or negative elapsed span is shown as zero time instead of a negative value.
        if (span.Ticks > 0)
        {
            RegisterTime.text = GUILocalizationRepo.GetLocalizedTimeString((long)span.TotalSeconds);
        }
        else
        {
            RegisterTime.text = GUILocalizationRepo.GetLocalizedTimeString(0);
        }
        UnregisterButton.interactable = canunregister;
        // The callback is set only after all fields are filled, and it replaces any earlier one.
        mCallback = deletecb;
    }
    #endregion

    #region public call
    public void OnClickDelete()
    {
        // Does nothing until InitData has supplied a callback.
        if (mCallback != null)
        {
            mCallback();
        }
    }
    #endregion
}
