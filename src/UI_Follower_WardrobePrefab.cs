/*
 * Displays one suit row: its name, up to four piece icons lit or dimmed by whether the follower
 * has collected them, and its side-effect texts. The change-suit button is enabled only when every
 * used piece is collected, and it sends the stored suit id to the follower detail window.
 */
using Obsanex.JsonContracts;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Follower_WardrobePrefab : MonoBehaviour
{
    public Text Name;
    public Image[] Icons;
    public Text[] SEDescriptions;
    public Button ChangeSuit;

    private int mSuiteId;

    public void Init(int followerid, FollowerSuitJson suitJson)
    {
        mSuiteId = suitJson.id;

        //Init Name
        Name.text = suitJson.localizedname;

        //Init Icons
        int[] itemIds = new int[] { suitJson.itemid1, suitJson.itemid2, suitJson.itemid3, suitJson.itemid4 };
        bool suitGot = true;
        FollowerInfo followerInfo = GameInfo.gPlayerInfo.followerInventory.GetFollowerInfo(followerid);
        for (int i = 0; i < itemIds.Length; ++i)
        {
            int itemid = itemIds[i];
            // An id of 0 or less marks an unused slot, which is hidden and does not block the
            // suit. A suit with no used slots stays enabled.
            if(itemid > 0)
            {
                Icons[i].sprite = ClientUtils.LoadItemIcon(itemid);
                if (followerInfo.IsCollected(itemid))
                {
                    Icons[i].color = new Color(1, 1, 1, 1);
                }
                else
                {
                    // Uncollected pieces are drawn black at about 38% alpha, and any one of them
                    // disables ChangeSuit.
                    Icons[i].color = new Color(0, 0, 0, 0.376f);
                    suitGot = false;
                }
            }
            else
            {
                Icons[i].gameObject.SetActive(false);
            }
        }

        //Init SEs
        Dictionary<int, float> dict = FollowerRepo.ParseSideEffects(suitJson.sideeffects);
        int index = 0;
        // Texts are filled in dictionary order. SEDescriptions needs at least as many entries as
        // there are effects, and the unused ones are hidden.
        foreach (KeyValuePair<int, float> se in dict)
        {
            FollowerRepo.SetSEText(SEDescriptions[index++], se.Key, se.Value);
        }
        for (int i = index; i < SEDescriptions.Length; i++)
        {
            SEDescriptions[i].gameObject.SetActive(false);
        }

        //ChangeSuit
        ChangeSuit.interactable = suitGot;
    }

    public void OnClicked_ChangeSuit()
    {
        UIManager.GetWindowGameObject(WindowTypes.Follower).GetComponent<UI_Follower_Detail>().ChangeSuit(mSuiteId);
    }
}
