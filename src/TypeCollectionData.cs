/*
 * Builds and runs one collection row: its name, an icon for each requirement showing current
 * against required amounts, an icon for each reward, and a claim button. Init fills the row from a
 * CollectionData. ClaimReward checks locally and then asks the server to grant the reward, and
 * OnClaimRewardCB shows the outcome, adds the items to the player, marks the collection as
 * collected and refreshes the buttons through SetButtonStates. Clear destroys the icons Init
 * created, and the owning list calls it before it rebuilds its rows.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class TypeCollectionData : MonoBehaviour
{
    public Text collectionNameText;

    public GameObject collectBtnObj;
    public Button collectBtn;
    public GameObject collectedBtnObj;

    public GameObject collectionRewardListObj;

    public GameObject collectTrgtIconPrefab;
    public GameObject targetListParent;
    public GameObject rewardIconPrefab;
    public GameObject rewardListParent;

    private int _id;
    private CollectionData _data;

    private List<GameObject> _targetList = new List<GameObject>();
    private List<GameObject> _rewardList = new List<GameObject>();

	void Start ()
    {

	}

    public void Init(int collectID, CollectionData data)
    {
        // _id is the value sent to the server and used after a claim; UI_Collection passes the
        // same value as data.json.collectid.
        _id = collectID;
        _data = data;

        collectionNameText.text = data.json.localizedname;

        if(data.reward.Count > 0)
        {
            collectionRewardListObj.SetActive(true);
        }
        else
        {
            collectionRewardListObj.SetActive(false);
        }

        // setup requirement
        {
            HeroDex heroDex = GameInfo.gHeroDex;
            PlayerInfo playerInfo = GameInfo.gPlayerInfo;

            for (int i = 0; i < data.requirement.Count; ++i)
            {
                ItemIDAmount itemIDAmount = data.requirement[i];
                GameObject obj = Instantiate(collectTrgtIconPrefab);
                obj.transform.SetParent(targetListParent.transform, false);

                CollectionTargetIcon targetIcon = obj.GetComponent<CollectionTargetIcon>();

                // Ids from 101 to 1400 are read as heroes: the dex entry is looked up at id minus
                // 100 (id 105 uses entry 5), and its caught value is shown as the current amount.
                if (itemIDAmount.id >= 101 && itemIDAmount.id <= 1400)
                {
                    HeroDexEntry dex = heroDex.GetHeroDexEntry(itemIDAmount.id - 100);
                    targetIcon.InitHero(new TargetData(itemIDAmount.id, dex.caught, itemIDAmount.amount));
                }
                else
                {
                    // Once the collection is completed, items show as fully met, with current
                    // equal to required, in place of the player's present count.
                    if(CollectionController.GetCollectionInventory().IsCompleted(data.json.collectid))
                    {
                        targetIcon.InitItem(new TargetData(itemIDAmount.id, itemIDAmount.amount, itemIDAmount.amount));
                    }
                    else
                    {
                        int amount = playerInfo.GetItemCount(itemIDAmount.id);
                        targetIcon.InitItem(new TargetData(itemIDAmount.id, amount, itemIDAmount.amount));
                    }
                }

                _targetList.Add(obj);
            }
        }

        // setup reward
        {
            for (int i = 0; i < data.reward.Count; ++i)
            {
                ItemIDAmount itemIDAmount = data.reward[i];
                GameObject rewardObj = Instantiate(rewardIconPrefab);
                rewardObj.transform.SetParent(rewardListParent.transform, false);

                RewardItemIcon rewardIcon = rewardObj.GetComponent<RewardItemIcon>();
                rewardIcon.Init(itemIDAmount.id, itemIDAmount.amount);

                _rewardList.Add(rewardObj);
            }
        }

        SetButtonStates(data.json.collectid);
    }

    public void ClaimReward()
    {
        PlayerInfo playerInfo = GameInfo.gPlayerInfo;
        if (playerInfo == null)
        {
            return;
        }

        // The checks run in this order, and the first that fails shows its message and stops the
        // claim: hero bag full, hero egg bag full, item bag full, already collected.
        if (playerInfo.IsHeroBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroBagFull"), true);
            return;
        }

        if (playerInfo.IsHeroEggBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroEggBagFull"), true);
            return;
        }

        if (playerInfo.IsItemBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"), true);
            return;
        }

        if (CollectionController.GetCollectionInventory().IsCollected(_id))
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("achievement_CollectionRewardAlreadyClaimed"), true);
            return;
        }

        Dictionary<string, string> packages = new Dictionary<string, string>();
        packages.Add("id", _id.ToString());
        // The request carries only the collection id, and the hourglass started here is stopped
        // when OnClaimRewardCB runs.
        StartCoroutine(NetworkHandler.SendWebRequest("users/checkcollectreward", packages, OnClaimRewardCB));
        UIManager.StartHourglass(10.0f);
    }

    void OnClaimRewardCB(object res)
    {
        UIManager.StopHourglass();

        var jsonObj = (JObject)res;
        CollectionRewardInfo reward = jsonObj.ToObject<CollectionRewardInfo>();

        PlayerInfo playerInfo = GameInfo.gPlayerInfo;

        // Result 1 applies the reward, while 0, 2 and 3 only show a message; any other value does
        // nothing beyond stopping the hourglass.
        switch(reward.result)
        {
            case 0:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("achievement_CollectionRewardClaimFailed"), true);
                break;
            case 1:
                {
                    List<RewardItem> rewardItems = new List<RewardItem>();
                    int rewardCnt = reward.rewards.Count;
                    // The dialog lists at most eight entries: fewer than 8 rewards are listed as
                    // they are, and 8 or more list the first 7 plus one entry with item id -100
                    // whose amount is the number left out, so 10 rewards give 7 items and an entry
                    // with amount 3.
                    if (rewardCnt < 8)
                    {
                        for (int i = 0; i < rewardCnt; ++i)
                        {
                            RewardItem rewardItem = new RewardItem();
                            rewardItem.itemid = reward.rewards[i].id;
                            rewardItem.amount = reward.rewards[i].amount;
                            rewardItems.Add(rewardItem);
                        }
                    }
                    else
                    {
                        int surplus = rewardCnt - 7;
                        for (int i = 0; i < 7; ++i)
                        {
                            RewardItem rewardItem = new RewardItem();
                            rewardItem.itemid = reward.rewards[i].id;
                            rewardItem.amount = reward.rewards[i].amount;
                            rewardItems.Add(rewardItem);
                        }
                        RewardItem rewardItem2 = new RewardItem();
                        rewardItem2.itemid = -100;
                        rewardItem2.amount = surplus;
                        rewardItems.Add(rewardItem2);
                    }

                    // Every reward goes into the bag, including those folded into the extra dialog
                    // entry; only entries with a negative amount are skipped.
                    for (int i = 0; i < rewardCnt; ++i)
                    {
                        ItemIDAmount itemIDAmount = reward.rewards[i];
                        if (itemIDAmount.amount < 0)
                        {
                            continue;
                        }
                        playerInfo.AddItemCount(itemIDAmount.id, itemIDAmount.amount);// add to player bag
                    }

                    UIManager.OpenDialog(WindowTypes.Dialog_Reward, (window) =>
                    {
                        window.GetComponent<UI_RewardDialog>().Init(rewardItems);
                    });

                    // The collection is marked as collected before SetButtonStates runs, so the
                    // row switches to the collected button.
                    CollectionController.UpdateCollected(_id);
                    SetButtonStates(_id);
                }
                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("achievement_CollectionRewardAlreadyClaimed"), true);
                break;
            case 3:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("achievement_CollectionTargetNotReached"), true);
                break;
        }
    }

    void SetButtonStates(int collectID)
    {
        // Every branch below sets both objects again, so these two calls are always overridden.
        collectBtnObj.SetActive(true);
        collectedBtnObj.SetActive(true);

        // Completed and collected shows the collected button; completed but not collected shows an
        // enabled claim button; not completed shows the claim button disabled.
        if (CollectionController.GetCollectionInventory().IsCompleted(collectID))
        {
            if (CollectionController.GetCollectionInventory().IsCollected(collectID))
            {
                collectBtnObj.SetActive(false);
                collectedBtnObj.SetActive(true);
            }
            else
            {
                collectBtnObj.SetActive(true);
                collectedBtnObj.SetActive(false);
                collectBtn.interactable = true;
            }
        }
        else
        {
            collectBtnObj.SetActive(true);
            collectedBtnObj.SetActive(false);
            collectBtn.interactable = false;
        }
    }

    public void Clear()
    {
        for(int i = 0; i < _targetList.Count; ++i)
        {
            CollectionTargetIcon targetIcon = _targetList[i].GetComponent<CollectionTargetIcon>();
            targetIcon.Clear();
            Destroy(_targetList[i]);
            _targetList[i] = null;
        }

        for (int i = 0; i < _rewardList.Count; ++i)
        {
            RewardItemIcon iconCtl = _rewardList[i].GetComponent<RewardItemIcon>();
            iconCtl.Clear();
            Destroy(_rewardList[i]);
            _rewardList[i] = null;
        }
        // The lists are emptied so a second Clear or the next Init does not touch destroyed icons.
        _targetList.Clear();
        _rewardList.Clear();
    }
}
