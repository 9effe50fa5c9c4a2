/*
 * Fills a join request row with the applicant's nickname and level, and hooks the given actions to
 * the accept and reject buttons.
 */
using Zallevex.JsonContractor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Join request row of the leader dialog with accept and reject buttons.
/// </summary>
public class UI_FamilyRequestMemberData : MonoBehaviour
{
    [SerializeField]
    private Text PlayerName;

    [SerializeField]
    private Text Level;

    [SerializeField]
    private Button Accept;

    [SerializeField]
    private Button Reject;

    public void Init(MemberInfo applicant, UnityEngine.Events.UnityAction acceptaction, UnityEngine.Events.UnityAction rejectaction)
    {
        PlayerName.text = applicant.nickname;
        Level.text = applicant.playerlevel.ToString();

        // Listeners are added, not replaced, so each Init call adds one more handler to each
        // button.
        Accept.onClick.AddListener(acceptaction);
        Reject.onClick.AddListener(rejectaction);
    }
}
