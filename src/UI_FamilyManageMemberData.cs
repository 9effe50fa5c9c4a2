/*
 * Fills one member row in the leader's panel with the name, the rank text from the parent and the
 * level, and wires its kick and assign buttons to the given actions.
 */
using Zallevex.JsonContractor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_FamilyManageMemberData : MonoBehaviour
{
    [SerializeField]
    private Text PlayerName;

    [SerializeField]
    private Text Rank;

    [SerializeField]
    private Text Level;

    [SerializeField]
    private Button Delete;

    [SerializeField]
    private Button AssignRank;

    private UI_Family mParent;

    public void Init(UI_Family parent, MemberInfo memberinfo, bool isLead, UnityEngine.Events.UnityAction kickaction, UnityEngine.Events.UnityAction assignaction)
    {
        mParent = parent;

        PlayerName.text = memberinfo.nickname;
        Rank.text = mParent.GetFamilyPosition(memberinfo.guildposition);
        Level.text = memberinfo.playerlevel.ToString();
        
        // The leader's row still shows both buttons, but they cannot be clicked, so the leader
        // cannot be kicked or reassigned from here.
        Delete.interactable = !isLead;
        AssignRank.interactable = !isLead;
        Delete.onClick.AddListener(kickaction);
        AssignRank.onClick.AddListener(assignaction);
    }
}
