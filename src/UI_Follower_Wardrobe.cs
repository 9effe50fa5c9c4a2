/*
 * Lists every suit of one follower as a prefab under Content while the panel is open, and destroys
 * the entries when it is disabled.
 */
using Obsanex.JsonContracts;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_Follower_Wardrobe : MonoBehaviour
{
    public Transform Content;
    public GameObject SuitPrefab;

    /// <summary>
    /// Init adds entries without clearing Content. OnDisable empties it, so each close-and-open
    /// cycle starts from an empty list.
    /// </summary>
    public void Init(int followerid)
    {
        List<FollowerSuitJson> jsons = FollowerRepo.GetSuitByFollower(followerid);
        for (int i = 0; i < jsons.Count; ++i)
        {
            GameObject o = GameObject.Instantiate(SuitPrefab);
            o.transform.SetParent(Content, false);
            o.GetComponent<UI_Follower_WardrobePrefab>().Init(followerid, jsons[i]);
        }

        gameObject.SetActive(true);
    }

    public void OnClicked_Close()
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        foreach (Transform child in Content)
        {
            Destroy(child.gameObject);
        }
    }
}
