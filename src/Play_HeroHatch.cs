/*
 * Starts the hero hatch cutscene by passing the hero id, incubator id, optional rewards and
 * command flag to UI_HeroHatch.
 */
using UnityEngine;
using Zallevex.JsonContractor;
using System.Collections.Generic;

public class Play_HeroHatch : MonoBehaviour {
    public UI_HeroHatch uiHeroHatch;

    public void PlayHeroHatchCutscene(int heroid, int incubatorid, List<RewardItem> rewardItems = null, bool isCommand = false)
    {
        uiHeroHatch.Init(heroid, incubatorid, rewardItems, isCommand);
    }
}
