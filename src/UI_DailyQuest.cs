using UnityEngine;

/// <summary>
/// The daily quest dialog's news part: one UI_Announcement_Item row per announcement the local
/// player last pulled.
/// </summary>
public class UI_DailyQuest : MonoBehaviour
{
    public GameObject ItemPrefab;
    public GameObject ContentParent;

    /// <summary>
    /// Rebuilds the rows from GameInfo.gLocalPlayer.mCurrentAnnouncement.
    /// </summary>
    public void UpdateNotification()
    {
        foreach (Transform child in ContentParent.transform)
        {
            Destroy(child.gameObject);
        }

        var announcement = GameInfo.gLocalPlayer.mCurrentAnnouncement;
        for (int i = 0; i < announcement.announcements.Count; i++)
        {
            var annoItem = announcement.announcements[i];

            var obj = Instantiate(ItemPrefab);
            obj.transform.SetParent(ContentParent.transform, false);

            obj.GetComponent<UI_Announcement_Item>().Init(annoItem.title, annoItem.date, annoItem.content);
        }
    }
}
