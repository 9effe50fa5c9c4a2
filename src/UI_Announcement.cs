/*
 * Requests the server announcement when the component starts and adds one item under ContentParent
 * for each announcement in a successful reply. A failed request sets a retry flag and timestamp
 * that FixedUpdate polls. Once more than 2 seconds of game time have passed, it requests again, so
 * failures keep retrying at that interval.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Announcement : MonoBehaviour
{
    public GameObject ContentParent;
    public GameObject ItemPrefab;

    private bool refetch;
    private float refetchStartTime;


    void Start()
    {
        refetch = false;
        // Only read after an error sets refetch, which first overwrites this with the current
        // time.
        refetchStartTime = -9999.0f;
        StartCoroutine(NetworkHandler.GetServerAnnouncement(OnNotificationCB));
    }

    void OnNotificationCB(bool error, string text)
    {
        if (error)
        {
            refetchStartTime = Time.time;
            refetch = true;
        }
        else
        {
            Zallevex.JsonContractor.Announcement announcementdata = ClientUtils.ParseAnnouncement(text);
            for (int i = 0; i < announcementdata.announcements.Count; i++)
            {
                var annoItem = announcementdata.announcements[i];

                var obj = Instantiate(ItemPrefab);
                // Passing false keeps the prefab's local layout values when it is parented under
                // the content area.
                obj.transform.SetParent(ContentParent.transform, false);

                obj.GetComponent<UI_Announcement_Item>().Init(annoItem.title, annoItem.date, annoItem.content);
            }
        }
    }

    void FixedUpdate()
    {
        if (refetch)
        {
            float curtime = Time.time;
            if(curtime - refetchStartTime > 2)
            {
                // Cleared before the new request so that only one retry is started; a further
                // error sets it again.
                refetch = false;
                Debug.LogFormat("Refetch notification at {0}", curtime);
                StartCoroutine(NetworkHandler.GetServerAnnouncement(OnNotificationCB));
            }
        }
    }
}
