/*
 * Shows one follower's icon and localized name, and reports the follower id to the callback given
 * in Init when clicked.
 */
using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_Follower_GameIcon : MonoBehaviour
{
    public delegate void FollowerIconCBDelegate(int followerid);

    public Image Icon;
    public Text Name;

    private int mFollowerid;
    private FollowerIconCBDelegate mCallback;

    /// <summary>
    /// Init must run before OnClick, since the click forwards the id stored here.
    /// </summary>
    public void Init(int followerid, FollowerIconCBDelegate callback)
    {
        mFollowerid = followerid;
        mCallback = callback;

        //Init Icon
        Icon.sprite = ClientUtils.LoadFollowerIcon(followerid + 20000);

        //Init Name
        FollowerJson js = FollowerRepo.GetFollowerById(followerid);
        Name.text = js.localizedname;
    }

    public void OnClick()
    {
        // A null callback is allowed and makes the click do nothing.
        if (mCallback != null)
        {
            mCallback(mFollowerid);
        }
    }
}
