using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

/// <summary>
/// Egg tab of the Heroes window: one row per egg in the bag. A tap opens the incubate dialog of
/// that egg.
/// </summary>
public class UI_HeroEggs : MonoBehaviour
{
    [SerializeField] private Transform eggContent;
    [SerializeField] private GameObject eggPrefab;
    [SerializeField] private Text eggCountText;

    private List<GameObject> mRows = new List<GameObject>();

    void OnEnable()
    {
        StartPopulateHeroEgg();
    }

    public void StartPopulateHeroEgg()
    {
        foreach (GameObject row in mRows)
        {
            Destroy(row);
        }
        mRows.Clear();

        List<Egg> eggs = GameInfo.gPlayerInfo.eggs;
        for (int i = 0; i < eggs.Count; i++)
        {
            int eggIndex = i;
            GameObject row = Instantiate(eggPrefab);
            row.transform.SetParent(eggContent, false);
            row.GetComponent<HeroEggData>().Init(eggs[i], SecondsLeft(eggs[i]), () => OnClicked_Egg(eggIndex));
            mRows.Add(row);
        }
        eggCountText.text = string.Format("{0}/9", eggs.Count);
    }

    /// <summary>
    /// Eggs placed in the incubator with this item id.
    /// </summary>
    public int GetUsedIncubatorCount(int incubatorId)
    {
        int used = 0;
        foreach (Egg egg in GameInfo.gPlayerInfo.eggs)
        {
            if (egg.incubatorid == incubatorId)
            {
                ++used;
            }
        }
        return used;
    }

    /// <summary>
    /// The tap on an egg's row: opens the incubate dialog of that egg.
    /// </summary>
    public void OnClicked_Egg(int eggIndex)
    {
        Egg egg = GameInfo.gPlayerInfo.eggs[eggIndex];
        UIManager.OpenDialog(WindowTypes.Dialog_HeroEggIncubate, (GameObject window) =>
        {
            window.GetComponent<UI_HeroEggIncubate_Dialog>().InitEggData(egg, eggIndex, SecondsLeft(egg));
        });
    }

    /// <summary>
    /// Incubation takes the egg item's status1 in minutes, counted from the egg's timestamp, as
    /// IncubatorData counts it.
    /// </summary>
    int SecondsLeft(Egg egg)
    {
        if (egg.incubatorid <= 0)
        {
            return 0;
        }
        int incubationTime = GameRepo.ItemFactory.GetItemById(egg.id).status1 * 60;
        int timepast = (int)(ClientUtils.GetTimePast(egg.timestamp) / 1000);
        return Mathf.Max(0, incubationTime - timepast);
    }
}
