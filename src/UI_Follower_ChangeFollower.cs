/*
 * Builds a panel listing each follower in the player's inventory as a selectable icon, with a
 * summary of side-effect values combined across all followers. Init creates the icons. RefreshSE
 * then totals each follower's base and level-scaled side effects, adds bonuses for completed
 * suits, and writes one text row per side-effect type. Picking an icon forwards the follower id to
 * the follower detail window. Disabling the object destroys the generated rows, so the next Init
 * starts from empty content.
 */
using System.Collections.Generic;
using UnityEngine;
using Zallevex.Repository;
using Zallevex.Common;
using UnityEngine.UI;

public class UI_Follower_ChangeFollower : MonoBehaviour
{
    public Transform FollowerContent;
    public GameObject FollowerPrefab;
    public Transform AbilityContent;
    public GameObject AbilityPrefab;

    public UI_Follower_ChangeFollower()
    {
    }

    /// <summary>
    /// Adds rows without clearing first. It relies on OnDisable having emptied both content
    /// transforms; otherwise icons from an earlier opening would remain.
    /// </summary>
    public void Init()
    {
        foreach (var follower in GameInfo.gPlayerInfo.followerInventory.followers)
        {
            GameObject icon = Instantiate(FollowerPrefab);
            icon.transform.SetParent(FollowerContent, false);
            icon.GetComponent<UI_Follower_GameIcon>().Init(follower.Key, ChangeFollower);
        }
        RefreshSE();
        gameObject.SetActive(true);
    }

    private void RefreshSE()
    {
        // Keyed by side-effect type. Values from every follower and every completed suit are
        // summed into one entry per type.
        Dictionary<int, float> SideEffect = new Dictionary<int, float>();
        var followers = GameInfo.gPlayerInfo.followerInventory.followers;
        foreach (var follower in followers)
        {
                int followerId = follower.Key;
                Zallevex.JsonContractor.FollowerInfo followerInfo = follower.Value;

                //** Calculate follower SE
                var feapairs = FollowerRepo.ParseSideEffects(FollowerRepo.GetFollowerById(followerId).sideeffects);
                foreach (var pair in feapairs)
                {
                    var sideeffect = FollowerRepo.GetFollowerSEByType(pair.Key);
                    // Adds a level bonus to the base value. For example, base 3, lv 10, lvinterval
                    // 5 and lvvalue 2 give 3 + 10 / 5 * 2 = 7.
                    float value = pair.Value + followerInfo.lv / sideeffect.lvinterval * sideeffect.lvvalue;
                    if (SideEffect.ContainsKey(pair.Key))
                        SideEffect[pair.Key] += value;
                    else
                        SideEffect[pair.Key] = value;
                }

                        var wardrobe = followerInfo.wardrobe;
                        // Only indices present in all four slot lists are checked, so the shortest
                        // list limits how many suits can count.
                        int size = Mathf.Min(wardrobe.hair.Count, wardrobe.face.Count, wardrobe.body.Count, wardrobe.back.Count);
                        for (int i = 0; i < size; i++)
                        {
                            // A suit bonus applies only when hair, face, body and back are all 1
                            // at the same index. Suit values are added flat, with no level
                            // scaling.
                            if (wardrobe.hair[i] == 1 && wardrobe.face[i] == 1 && wardrobe.body[i] == 1 && wardrobe.back[i] == 1)
                            {
                                //** Calculate Suit SE
                                var suitJson = FollowerRepo.GetSuitByFollowerAndWardrobeIndex(followerInfo.id, i);
                                if (suitJson != null)
                                {
                                    var spairs = FollowerRepo.ParseSideEffects(suitJson.sideeffects);
                                    foreach (var pair in spairs)
                                    {
                                        if (SideEffect.ContainsKey(pair.Key))
                                            SideEffect[pair.Key] += pair.Value;
                                        else
                                            SideEffect[pair.Key] = pair.Value;
                                    }
                                }
                            }
                        }
        }

        foreach (var feaValue in SideEffect)
        {
            GameObject seint = Instantiate(AbilityPrefab);
            seint.transform.SetParent(AbilityContent, false);
            Text text = seint.GetComponent<Text>();
            FollowerRepo.SetSEText(text, feaValue.Key, feaValue.Value);
            text.color = new Color(0.17f, 0.17f, 0.17f, 1f);
        }
    }

    /// <summary>
    /// Callback handed to each icon. It finds the follower window and switches its detail view to
    /// the chosen id.
    /// </summary>
    void ChangeFollower(int followerid)
    {
        UIManager.GetWindowGameObject(WindowTypes.Follower).GetComponent<UI_Follower_Detail>().ChangeFollower(followerid);
    }

    void Clear()
    {
        foreach (Transform child in FollowerContent)
            Destroy(child.gameObject);

        foreach (Transform child in AbilityContent)
            Destroy(child.gameObject);
    }

    void OnDisable()
    {
        Clear();
    }
}
