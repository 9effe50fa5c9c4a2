using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Dialog of one egg: its name and incubation time. An egg not yet in an incubator lists the
/// incubators the player holds, each an IncubatorData tile that starts the incubation when tapped.
/// </summary>
public class UI_HeroEggIncubate_Dialog : MonoBehaviour
{
    // Incubator item ids; 38 is the limited one PlayerInfo.GetUsedLimitedIncubators counts.
    private static readonly int[] IncubatorIds = { 37, 38 };

    [SerializeField] private Image eggIcon;
    [SerializeField] private Text eggName;
    [SerializeField] private Text timeText;
    [SerializeField] private Transform incubatorContent;
    [SerializeField] private GameObject incubatorPrefab;

    private List<GameObject> mIncubators = new List<GameObject>();

    public void InitEggData(Egg egg, int eggIndex, int secondsLeft)
    {
        eggIcon.sprite = ClientUtils.LoadItemIcon(egg.id);
        eggName.text = GameRepo.ItemFactory.GetItemById(egg.id).localizedname;
        timeText.text = GUILocalizationRepo.GetLocalizedTimeString(secondsLeft);

        foreach (GameObject go in mIncubators)
        {
            Destroy(go);
        }
        mIncubators.Clear();

        // An egg already incubating only shows its time left.
        bool incubating = egg.incubatorid > 0;
        incubatorContent.gameObject.SetActive(!incubating);
        if (incubating)
        {
            return;
        }

        foreach (int incubatorId in IncubatorIds)
        {
            int stackcount = GameInfo.gPlayerInfo.GetItemCount(incubatorId);
            if (stackcount <= 0)
            {
                continue;
            }
            GameObject go = Instantiate(incubatorPrefab);
            go.transform.SetParent(incubatorContent, false);
            IncubatorData incubator = go.GetComponent<IncubatorData>();
            incubator.InitIncubatorData(egg, eggIndex, incubatorId, stackcount, incubator.OnClickIncubate);
            mIncubators.Add(go);
        }
    }
}
