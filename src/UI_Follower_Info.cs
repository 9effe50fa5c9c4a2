/*
 * Fills the follower info panel from the static follower data and the player's FollowerInfo. It
 * shows the name, level, experience bar, experience item count, level-scaled passive effects and
 * the effects of completed suits. Init redraws everything, while OnExpChanged and
 * RefreshOnInventoryChanged let callers redraw only the parts an experience change or an inventory
 * change touches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;
using Zallevex.JsonContractor;
using Obsanex.JsonContracts;

public class UI_Follower_Info : MonoBehaviour
{
    public Text Name;

    public Text Level;
    public UI_ProgressBarC ExpProgressBar;
    public Text ExpItemCount;

    public Transform PassiveContent;
    public Transform SuitSEContent;
    public GameObject SEDescriptionPrefab;

    private FollowerJson mFollowerJson;
    private FollowerInfo mFollowerInfo;
    /// <summary>
    /// The level last drawn by RefreshLv, kept so OnExpChanged can tell whether the passive list
    /// must be rebuilt.
    /// </summary>
    private int mCurrentLv;

    public void Init(int followerid)
    {
        mFollowerJson = FollowerRepo.GetFollowerById(followerid);
        mFollowerInfo = GameInfo.gPlayerInfo.followerInventory.GetFollowerInfo(followerid);

        Name.text = mFollowerJson.localizedname;

        RefreshLv();
        RefreshExpItem();
        RefreshPassive();
        RefreshSuitSE();
    }
    
    public void OnExpChanged()
    {
        // Compared before RefreshLv runs, because RefreshLv overwrites mCurrentLv with the new
        // level.
        bool levelChanged = mFollowerInfo.lv != mCurrentLv;
        RefreshExpItem();
        RefreshLv();
        if(levelChanged)
        {
            RefreshPassive();
        }
    }

    public void RefreshOnInventoryChanged()
    {
        RefreshExpItem();
        RefreshSuitSE();
    }

    private void RefreshLv()
    {
        int lv = mFollowerInfo.lv;
        mCurrentLv = lv;
        Level.text = lv.ToString();

        // GetExpByLv is used as a cumulative threshold, and the bar spans from the previous
        // level's threshold to this one. With 350 at level 4, 500 at level 5 and 420 exp, the bar
        // max is 150 and the value is 150 - 80 = 70.
        int currentLvExp = FollowerRepo.GetExpByLv(lv);
        // A threshold of zero or less shows an empty bar out of 100.
        if (currentLvExp <= 0)
        {
            ExpProgressBar.Max = 100;
            ExpProgressBar.Value = 0;
        }
        else
        {
            int requireExp = currentLvExp - FollowerRepo.GetExpByLv(lv - 1);
            ExpProgressBar.Max = requireExp;
            int value = requireExp - (currentLvExp - mFollowerInfo.exp);
            // Clamped so that exp below the previous threshold never gives a negative bar.
            if(value < 0)
            {
                value = 0;
            }
            ExpProgressBar.Value = value;
        }
        
        ExpProgressBar.Refresh();
    }

    private void RefreshExpItem()
    {
        ExpItemCount.text = GameInfo.gPlayerInfo.followerInventory.expitem.ToString();
    }

    private void RefreshPassive()
    {
        //Remove All
        foreach (Transform child in PassiveContent)
        {
            // Old children are destroyed before new ones are added, so repeated refreshes do not
            // stack descriptions.
            Destroy(child.gameObject);
        }

        Dictionary<int, float> dict = FollowerRepo.ParseSideEffects(mFollowerJson.sideeffects);
        foreach (KeyValuePair<int, float> se in dict)
        {
            //Get Description Info
            FollowerSideEffectJson fseJson = FollowerRepo.GetFollowerSEByType(se.Key);

            //Instantiate Description
            GameObject o = GameObject.Instantiate(SEDescriptionPrefab);
            o.transform.SetParent(PassiveContent, false);

            // The base value grows by lvvalue for every lvinterval levels. Base 5, level 10,
            // interval 5 and lvvalue 2 give 5 + 2 * 2 = 9.
            float finalvalue = se.Value + (mFollowerInfo.lv / fseJson.lvinterval) * fseJson.lvvalue;

            //Refresh Description
            FollowerRepo.SetSEText(o.GetComponent<Text>(), se.Key, finalvalue);
        }
    }

    private void RefreshSuitSE()
    {
        //Remove All
        foreach (Transform child in SuitSEContent)
        {
            Destroy(child.gameObject);
        }

        Dictionary<int, float> dict = new Dictionary<int, float>();

        //Calculate Each SuitSE
        FollowerWardrobeInfo wi = mFollowerInfo.wardrobe;
        // Only indexes present in all four slot lists are checked, and a suit counts only where
        // every slot holds 1.
        int min = Mathf.Min(wi.hair.Count, wi.face.Count, wi.body.Count, wi.back.Count);
        for (int i = 0; i < min; ++i)
        {
            if (wi.hair[i] == 1 && wi.face[i] == 1 && wi.body[i] == 1 && wi.back[i] == 1)
            {
                //Get SuitInfo
                FollowerSuitJson suit = FollowerRepo.GetSuitByFollowerAndWardrobeIndex(mFollowerInfo.id, i);
                if (suit != null)
                {
                    // Effects of the same type from several completed suits are summed, so 0.1 and
                    // 0.2 show once as 0.3.
                    Dictionary<int, float> se = FollowerRepo.ParseSideEffects(suit.sideeffects);
                    foreach (var item in se)
                    {
                        if (dict.ContainsKey(item.Key))
                        {
                            //AddUp
                            dict[item.Key] += item.Value;
                        }
                        else
                        {
                            dict[item.Key] = item.Value;
                        }
                    }
                }
            }
        }

        //Show Calculated SE
        foreach (KeyValuePair<int, float> se in dict)
        {
            //Instantiate Description
            GameObject o = GameObject.Instantiate(SEDescriptionPrefab);
            o.transform.SetParent(SuitSEContent, false);
            //Refresh Description
            FollowerRepo.SetSEText(o.GetComponent<Text>(), se.Key, se.Value);
        }
    }

    public void OnClick_ShowTips()
    {
        TutorialController.ShowTips("Follower");
    }
}
