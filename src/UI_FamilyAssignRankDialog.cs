using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rank choice for one member: leader (0), officer (1) or member (2); the leader dialog asks for
/// confirmation and sends it.
/// </summary>
public class UI_FamilyAssignRankDialog : MonoBehaviour
{
    [SerializeField]
    private Text PlayerName;

    private UI_FamilyLeaderDialog mParent;

    private int mUid;

    private string mNickname;

    public void Init(UI_FamilyLeaderDialog parent, int uid, string nickname)
    {
        mParent = parent;
        mUid = uid;
        mNickname = nickname;

        PlayerName.text = nickname;
    }

    public void OnLeaderButton()
    {
        mParent.OnAssignRankToMember(mUid, mNickname, 0);
    }

    public void OnOfficerButton()
    {
        mParent.OnAssignRankToMember(mUid, mNickname, 1);
    }

    public void OnMemberButton()
    {
        mParent.OnAssignRankToMember(mUid, mNickname, 2);
    }

    public void OnCancelButton()
    {
        gameObject.SetActive(false);
    }
}
