/*
 * Mail window that loads the mail list the first time it is enabled and builds one UI_Mail_Detail
 * row per mail. It keeps a running count shown over a fixed 30. Rows report successful claims
 * through OnClaimed, which lowers the count. When the count reaches zero, on load or after claims,
 * OnNoMail hides the HUD mail icon, clears the player's mail flag and restarts the local player's
 * mail check timer.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Zallevex.JsonContractor;

public class UI_Mail : MonoBehaviour
{
    public GameObject ContentParent;
    public GameObject ItemPrefab;

    public Text MailCount;

    bool mInitialized = false;

    int mTotalMails = 0;

    private void OnEnable()
    {
        // mInitialized is set only after a reply with result 1, so after a failed load the next
        // enable requests again.
        if (mInitialized)
        {
            return;
        }

        var animator = UIManager.UIHud.Mail.GetComponent<Animator>();
        animator.Play("Stop");

        UIManager.StartHourglass();
        StartCoroutine(NetworkHandler.SendWebRequest("mail/getlist", OnGetMailInfoCB));
    }

    void CleanUp()
    {
        foreach (Transform item in ContentParent.transform)
        {
            Destroy(item.gameObject);
        }
    }

    void OnGetMailInfoCB(object res)
    {
        UIManager.StopHourglass();
        JObject j = (JObject)res;
        MailList maildata = j.ToObject<MailList>();
        if (maildata.result == 1)
        {
            mInitialized = true;
            // Removes any earlier rows before rebuilding.
            CleanUp();

            var maillist = maildata.maillist;
            // A null list returns before the count text is updated or OnNoMail runs.
            if (maillist == null)
                return;

            var listCount = maillist.Count;
            mTotalMails = listCount;
            MailCount.text = string.Format("{0}/30", mTotalMails);

            if (mTotalMails == 0)
            {
                OnNoMail();
                return;
            }

            // Walks from the last entry, so the rows appear in reverse list order.
            for (int i = listCount - 1; i >= 0; i--)
            {
                var data = maillist[i];

                var obj = Instantiate(ItemPrefab);
                obj.transform.SetParent(ContentParent.transform, false);

                obj.GetComponent<UI_Mail_Detail>().Init(data);
            }
        }
    }

    public void OnClaimed()
    {
        mTotalMails--;
        MailCount.text = string.Format("{0}/30", mTotalMails);

        if (mTotalMails == 0)
        {
            OnNoMail();
        }
    }

    void OnNoMail()
    {
        UIManager.UIHud.Mail.SetActive(false);
        GameInfo.gPlayerInfo.hasMail = false;
        GameInfo.gLocalPlayer.StartCheckMailTimer();
        
    }
}
