/*
 * Init fills the window with the gym's name, under the master or normal title. It then rebuilds
 * one ranker row per trainer in the list. Each row shows the trainer's name, the localized name
 * and icon of the hero whose id is ranker.id, and the CP. Disabling the window destroys the rows.
 * Closing it tells UI_Gym to leave the gym.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Master gym window: the gym's name under the master or normal title and its ranked trainers.
/// </summary>
public class UI_MasterGym : BaseWindowBehaviour
{
    [SerializeField]
    private Text Title;

    [SerializeField]
    private Text GymName;

    [SerializeField]
    private Transform RankerContent;

    [SerializeField]
    private GameObject RankerData;

    private List<GameObject> mRankerList = new List<GameObject>();

    public void Init(int gymid, bool ismaster, GymInfo gyminfo, bool isnear)
    {
        // The title is chosen by ismaster alone.
        Title.text = GUILocalizationRepo.GetLocalizedString(ismaster ? "mastergym_MasterTitle" : "mastergym_Title");
        GymName.text = gyminfo.name;

        ClearRankers();
        // A null ranker list leaves the window with no rows, because the old ones are already
        // cleared.
        if (gyminfo.rankerlist != null)
        {
            // The server sends the rankers already sorted by rank.
            foreach (TrainerInfo ranker in gyminfo.rankerlist)
            {
                GameObject gameobj = Instantiate(RankerData);
                gameobj.transform.SetParent(RankerContent, false);
                // An id unknown to HeroRepo gives a row with an empty hero name, but the icon is
                // still loaded.
                MonsterJson hero = HeroRepo.GetHeroById(ranker.id);
                gameobj.GetComponent<UI_LeaderboardData>().InitData(ranker.name, hero == null ? string.Empty : hero.localizedname,
                    ClientUtils.LoadHeroIcon(ranker.id), ranker.cp, null);
                mRankerList.Add(gameobj);
            }
        }
    }

    void ClearRankers()
    {
        foreach (GameObject gameobj in mRankerList)
        {
            if (gameobj != null)
            {
                Destroy(gameobj);
            }
        }
        mRankerList.Clear();
    }

    void OnDisable()
    {
        ClearRankers();
    }

    /// <summary>
    /// Closing the window leaves the gym through UI_Gym.
    /// </summary>
    public override void OnCloseWindow()
    {
        UI_Gym.Leave();
    }
}
