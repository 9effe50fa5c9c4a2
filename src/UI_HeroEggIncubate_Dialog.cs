using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Dialog of one egg: its name and incubation time. An egg not yet in an incubator lists the
/// incubators the player holds, each an IncubatorData tile that starts the incubation when tapped;
/// an incubating egg shows its incubator, whose tap breaks the egg open.
/// </summary>
public class UI_HeroEggIncubate_Dialog : MonoBehaviour
{
    // Incubator item ids: 34 that of the game data, 38 the limited one
    // PlayerInfo.GetUsedLimitedIncubators counts.
    private static readonly int[] IncubatorIds = { 34, 38 };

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

        // An egg already incubating shows only its incubator, whose tap breaks the egg.
        bool incubating = egg.incubatorid > 0;
        foreach (int incubatorId in incubating ? new[] { egg.incubatorid } : IncubatorIds)
        {
            int stackcount = GameInfo.gPlayerInfo.GetItemCount(incubatorId);
            if (stackcount <= 0)
            {
                continue;
            }
            GameObject go = Instantiate(incubatorPrefab);
            go.transform.SetParent(incubatorContent, false);
            IncubatorData incubator = go.GetComponent<IncubatorData>();
            incubator.InitIncubatorData(egg, eggIndex, incubatorId, stackcount, incubating ? (UnityAction)incubator.OpenBreakEggDialog : incubator.OnClickIncubate);
            // The egg's own incubator is in use, yet its tap (breaking the egg) stays open.
            incubator.clickButton.interactable |= incubating;
            mIncubators.Add(go);
        }
    }
}
