/*
 * One mail row. Init shows the subject, the send time, the time left and the body, and enables as
 * many reward slots as the mail has items. Collect checks the item bag, then posts the mail's guid
 * on a coroutine owned by the shared Coroutiner, so the request keeps running even if this row is
 * destroyed. On success the callback grants each item or hero, opens a reward dialog, destroys the
 * row and tells the mail window.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Mail_Detail : MonoBehaviour
{
    public Text Title;
    public Text Date;
    public Text Expiry;
    public Text Content;
    public UI_Mail_Item[] Items;

    private Mail mMailData;

    public void Init(Mail mail)
    {
        mMailData = mail;
        Title.text = mail.subject;
        Date.text = ClientUtils.ConvertTimeJSToCSharp(mail.timestamp).ToString("yyyy/MM/dd HH:mm");
        // Counts down from the timestamp plus a fixed offset; the time left is divided by 1000
        // before it is localized.
        Expiry.text = GUILocalizationRepo.GetLocalizedTimeString(ClientUtils.GetTimeLeft(mail.timestamp + 2592000000L) / 1000);
        Content.text = mail.context;

        var items = mail.itemlist;
        var itemCount = items.Count;

        // Slots beyond the item count are hidden. Items beyond Items.Length get no slot, but they
        // are still granted on claim because the callback walks the full itemlist.
        for (int i = 0; i < Items.Length; i++)
        {
            if (i < itemCount)
            {
                Items[i].Init(items[i]);
                Items[i].gameObject.SetActive(true);
            }
            else
            {
                Items[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnClicked_Collect()
    {
        // A local check made before any request; the server can still refuse with result 2.
        if (GameInfo.gPlayerInfo.IsItemBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"), true);
            return;
        }
        UIManager.StartHourglass();

        var param = new Dictionary<string, string>();
        param.Add("guid", mMailData.guid);
        MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("mail/getmailreward", param, OnGetClaimMailOneCB));
    }

    void OnGetClaimMailOneCB(object res)
    {
        // The reply can arrive after this row is destroyed. Unity's overloaded == treats a
        // destroyed object as null, so row-specific work is skipped while the rewards are still
        // granted; the hourglass is stopped either way.
        bool destroyed = this == null || gameObject == null;
        UIManager.StopHourglass();

        JObject j = (JObject)res;
        MailClaimOne claimdata = j.ToObject<MailClaimOne>();

        if (claimdata.result == 1)
        {
            var items = mMailData.itemlist;
            var rewardItems = new List<RewardItem>();
            var playerInfo = GameInfo.gPlayerInfo;
            for (int i = 0; i < items.Count; i++)
            {
                var itemInfo = items[i];
                var itemid = itemInfo.id;
                var amount = itemInfo.amount;

                // Hero entries go to the hero list instead of item counts, but they still reach
                // the dialog when their amount is positive.
                if (itemInfo.hero != null)
                {
                    playerInfo.AddHero(itemInfo.hero);
                }
                else
                {
                    playerInfo.AddItemCount(itemid, amount);
                }

                // Entries with an amount of 0 or less are still passed to the player but are left
                // out of the dialog; if none qualify, no dialog opens.
                if (amount > 0)
                {
                    var rwdItem = new RewardItem();
                    rwdItem.itemid = itemid;
                    rwdItem.amount = amount;
                    rewardItems.Add(rwdItem);
                }
            }

            if (rewardItems.Count > 0)
            {
                UIManager.OpenDialog(WindowTypes.Dialog_Reward, (window) => {
                    window.GetComponent<UI_RewardDialog>().Init(rewardItems);
                });
            }

            if (!destroyed)
            {
                // Destroy takes effect at the end of the frame, so OnClaimed still runs next and
                // lowers the window's count by one.
                Destroy(gameObject);
                UIManager.GetWindowGameObject(WindowTypes.Dialog_Mail).GetComponent<UI_Mail>().OnClaimed();
            }
        }
        else if (claimdata.result == 2)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_BagFull"), true);
        }
    }
}
