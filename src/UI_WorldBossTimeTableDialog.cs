/*
 * Builds the schedule dialog's two lists. The schedule list holds the next fights after the server
 * time, and the spawn-point list holds the points of one enter id. Each row is a fresh copy of a
 * prefab placed under its own content. All rows go into one list, so Clear can destroy an earlier
 * Init's rows before the next fill. A spawn-point row's button sends that point's coordinates to
 * the parent's OnOpenMap.
 */
using System.Collections.Generic;
using System.Globalization;
using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

/// <summary>
/// World boss schedule: the next fights this month and the spawn points of the boss near the
/// player; a spawn point opens the world boss map on it.
/// </summary>
public class UI_WorldBossTimeTableDialog : MonoBehaviour
{
    /// <summary>
    /// At most this many upcoming schedules are asked for.
    /// </summary>
    private const int ScheduleCount = 5;

    [SerializeField]
    private Text BossName;

    [SerializeField]
    private Transform ScheduleContent;

    [SerializeField]
    private GameObject ScheduleData;

    [SerializeField]
    private Transform PositionContent;

    [SerializeField]
    private GameObject PositionData;

    /// <summary>
    /// Set by Init and used by every position button's click handler, so Init must run before any
    /// button is clicked.
    /// </summary>
    private UI_WorldBoss mParent;

    private List<GameObject> mRowList = new List<GameObject>();

    public void Init(UI_WorldBoss parent, int enterid, WorldBossJson data, WorldBossStatsJson stats)
    {
        mParent = parent;
        BossName.text = stats == null ? data.name : stats.localizedname;

        // Clearing before both fills keeps a reopened dialog from stacking new rows onto the
        // previous set.
        Clear();

        // Example: day 12, 20:00 to 20:30 shows "12  20:00 - 20:30".
        List<WorldBossJson> schedules = WorldBossRepo.GetNextSchedules(ClientUtils.GetServerDT(), ScheduleCount);
        // A null list from the repository leaves that section empty.
        if (schedules != null)
        {
            foreach (WorldBossJson schedule in schedules)
            {
                GameObject gameobj = Instantiate(ScheduleData);
                gameobj.transform.SetParent(ScheduleContent, false);
                gameobj.GetComponent<Text>().text = string.Format("{0}  {1:00}:{2:00} - {3:00}:{4:00}", schedule.day,
                    schedule.timestart, schedule.timestartmin, schedule.timestop, schedule.timestopmin);
                mRowList.Add(gameobj);
            }
        }

        List<WorldBossPosJson> positions = WorldBossRepo.GetWorldPosListByEnterId(enterid);
        if (positions != null)
        {
            foreach (WorldBossPosJson position in positions)
            {
                // latlong is "lat,lng", read as WorldBossRepo's nearest search reads it.
                string[] val = position.latlong.Split(',');
                // An entry without exactly one comma gets no row.
                if (val.Length != 2)
                {
                    continue;
                }
                // The invariant culture reads "." as the decimal point whatever the device locale
                // is. A malformed number throws here and stops the remaining rows.
                float lat = float.Parse(val[0], CultureInfo.InvariantCulture);
                float lng = float.Parse(val[1], CultureInfo.InvariantCulture);

                GameObject gameobj = Instantiate(PositionData);
                gameobj.transform.SetParent(PositionContent, false);
                gameobj.GetComponent<Text>().text = position.name;
                // lat and lng are locals of this iteration, so each button's lambda keeps its own
                // point.
                gameobj.GetComponent<Button>().onClick.AddListener(() => { mParent.OnOpenMap(lat, lng); });
                mRowList.Add(gameobj);
            }
        }
    }

    void Clear()
    {
        foreach (GameObject gameobj in mRowList)
        {
            // Rows that Unity has already destroyed compare equal to null and are skipped.
            if (gameobj != null)
            {
                Destroy(gameobj);
            }
        }
        mRowList.Clear();
    }

    public void OnCloseButton()
    {
        gameObject.SetActive(false);
    }
}
