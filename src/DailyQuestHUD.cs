using UnityEngine;

/// <summary>
/// HUD button of the daily quests and news: a badge each for a new day's quests and for new
/// announcements; a click opens the daily quest dialog and clears both.
/// </summary>
public class DailyQuestHUD : MonoBehaviour
{
    public GameObject QuestBadge;
    public GameObject NewsBadge;

    public void UpdateDailyQuest()
    {
        QuestBadge.SetActive(true);
    }

    public void OnNewAnnouncement()
    {
        NewsBadge.SetActive(true);
    }

    public void OnClick()
    {
        QuestBadge.SetActive(false);
        NewsBadge.SetActive(false);
        UIManager.OpenDialog(WindowTypes.Dialog_DailyQuest);
    }
}
