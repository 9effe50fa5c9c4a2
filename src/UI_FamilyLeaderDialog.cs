/*
 * Leader's management panel for a family: from a FamilyInfo it builds one row per member and one
 * per pending join request, and turns row button presses into guild web requests. Kicks and rank
 * changes go through a yes/no dialog first. Every request starts a 10-second hourglass, and each
 * callback stops it before reading the JSON result code. A successful kick edits the member rows
 * in place, while rank changes and answers to requests hand off to the parent UI_Family to reload
 * the guild. The join type, shown as an auto-accept switch, flips only after the server confirms
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class UI_FamilyLeaderDialog : MonoBehaviour
{
    [SerializeField]
    private Transform MemberContent;

    [SerializeField]
    private GameObject MemberData;

    [SerializeField]
    private Transform RequestContent;

    [SerializeField]
    private GameObject RequestData;

    [SerializeField]
    private GameObject ImageOff;

    [SerializeField]
    private GameObject RankDialog;

    [SerializeField]
    private Animator DialogAnimator;
    
    private UI_Family mParent;

    /// <summary>
    /// This is the FamilyInfo passed to Init; its jointype is edited directly once a change is
    /// confirmed, and its registList decides whether the join type may change.
    /// </summary>
    private FamilyInfo mGuildInfo;

    /// <summary>
    /// Member rows are keyed by uid, so the uid in a kick response can find its row and destroy it.
    /// </summary>
    Dictionary<int, GameObject> mMemberList;

    /// <summary>
    /// Request rows are kept here only so that ClearObject can destroy them.
    /// </summary>
    List<GameObject> mRequestList;

    public void Init(UI_Family parent, FamilyInfo guildinfo)
    {
        mParent = parent;
        mGuildInfo = guildinfo;

        RankDialog.SetActive(false);

        // Join type 0 shows the switch off with ImageOff visible; any other value shows it on.
        DialogAnimator.Play(guildinfo.jointype == 0 ? "AutoAccept_Off" : "AutoAccept_On");
        ImageOff.SetActive(mGuildInfo.jointype == 0 ? true : false);
        
        // Old rows must be destroyed before InitMembers and InitRequests replace the collections,
        // otherwise the old rows could no longer be reached.
        ClearObject();
        InitMembers();
        InitRequests();
    }

    private void InitMembers()
    {
        mMemberList = new Dictionary<int, GameObject>();
        if (mGuildInfo.memberList != null)
        {
            List<MemberInfo> member = mGuildInfo.memberList.Values.ToList<MemberInfo>();
            // Members are sorted by highest honor first, with ties broken by higher player level;
            // for example, honor 50 at level 9 comes before honor 50 at level 7.
            List<MemberInfo> query = member.OrderByDescending(x => x.honor).ThenByDescending(x => x.playerlevel).ToList();

            for (int i = 0; i < query.Count; i++)
            {
                var memberinfo = query[i];
                var row = Instantiate(MemberData);

                // These are copied into locals so that each row's buttons capture their own
                // member's uid and name.
                var memberid = memberinfo.uid;
                var membername = memberinfo.nickname;

                // The master is matched by nickname; the flag passed here makes that row's kick
                // and assign buttons unclickable.
                row.GetComponent<UI_FamilyManageMemberData>().Init(mParent, memberinfo, memberinfo.nickname == mGuildInfo.mastername,
                                                                     () => { OnKickButton(memberid, membername); }, () => { OnAssignButton(memberid, membername); });
                row.transform.SetParent(MemberContent, false);

                if (memberinfo.nickname == mGuildInfo.mastername)
                {
                    // This moves the master's row to the top whatever its honor.
                    row.transform.SetSiblingIndex(0);
                }

                // Dictionary.Add throws if a uid appears twice.
                mMemberList.Add(memberid, row);
            }
        }
    }

    private void OnKickButton(int uid, string nickname)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("nickname", nickname);

        UIManager.OpenYesNoDialog(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Family_FireConfirmation", param),
            () => {
                OnConfirmKick(uid);
            } 
        );
    }

    private void OnConfirmKick(int uid)
    {
        UIManager.StartHourglass(10.0f, false, null, true);

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("target", uid.ToString());

        StartCoroutine(
        NetworkHandler.SendGuildWebRequest("guild/firemember", param,
        new NetworkHandler.NetworkRequestDelegate(OnKickMemberCB)));
    }

    private void OnKickMemberCB(object res)
    {
        //hide the icon
        UIManager.StopHourglass();

        var obj = (JObject)res;
        KickMemberResult kick_result = obj.ToObject<KickMemberResult>();

        // Result 1 means the kick went through. The row is found by the uid in the response, not
        // by the uid that was sent, and nothing changes if no row has it. Codes 2 and 3 and any
        // other value each show their own message.
        if (kick_result.result == 1)
        {
            GameObject guild_member;
            if (mMemberList.TryGetValue(kick_result.uid, out guild_member))
            {
                Destroy(guild_member);
                mMemberList.Remove(kick_result.uid);
                mParent.RemoveMember(kick_result.uid.ToString());
            }
        }
        else if (kick_result.result == 2)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_NoAuthorise"), true);
        }
        else if (kick_result.result == 3)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_MemberNotFound"), true);
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_KickFailed"), true);
        }
    }

    private void OnAssignButton(int uid, string nickname)
    {
        RankDialog.SetActive(true);
        RankDialog.GetComponent<UI_FamilyAssignRankDialog>().Init(this, uid, nickname);
    }

    public void OnAssignRankToMember(int uid, string nickname, int rank)
    {
        string template = string.Empty;

        // Rank 0 picks the leader prompt, 1 the officer prompt and anything else the
        // ordinary-member prompt; each is filled with the member's nickname.
        if (rank == 0)
        {
            template = "sys_Family_AssignLead";
        }
        else if (rank == 1)
        {
            template = "sys_Family_AssignOfficer";
        }
        else
        {
            template = "sys_Family_AssignNormalMember";
        }

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("nickname", nickname);

        UIManager.OpenYesNoDialog(GUILocalizationRepo.GetLocalizedSysMsgByName(template, param),
            () => {
                OnConfirmAssignRank(uid, rank);
            } 
        );
    }

    private void OnConfirmAssignRank(int uid, int rank)
    {
        // The rank dialog closes as soon as the choice is confirmed, before any response arrives.
        RankDialog.SetActive(false);
        UIManager.StartHourglass(10.0f, false, null, true);

        Dictionary<string, string> param = new Dictionary<string, string>();

        // Handing over leadership uses its own endpoint and the tuid key. Other ranks go to
        // positionchange, where UI rank 1 is sent as position "2" and any other rank as "3"; for
        // example, rank 2 sends "3".
        if (rank == 0)
        {
            param.Add("tuid", uid.ToString());
            StartCoroutine(
            NetworkHandler.SendGuildWebRequest("guild/changeguildmaster", param,
            new NetworkHandler.NetworkRequestDelegate(OnAssignRankCB)));
        }
        else
        {
            param.Add("target", uid.ToString());
            param.Add("position", rank == 1 ? "2" : "3");
            StartCoroutine(
            NetworkHandler.SendGuildWebRequest("guild/positionchange", param,
            new NetworkHandler.NetworkRequestDelegate(OnPositionChangeCB)));
        }
    }

    private void OnAssignRankCB(object res)
    {
        //hide the icon
        UIManager.StopHourglass();

        JObject json = (JObject)res;

        // The result is compared as text, so either a JSON number 1 or the string "1" counts as
        // success.
        var rankChangeResult = json["result"].ToString();
        if(rankChangeResult == "1")
        {
            // On success the guild is reloaded through the parent instead of the rows being edited
            // here.
            mParent.OnExLeadReloadGuild();
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Family_AssignFailed", null), true);
        }
    }

    private void OnPositionChangeCB(object res)
    {
        //hide the icon
        UIManager.StopHourglass();

        JObject json = (JObject)res;

        var rankChangeResult = json["result"].ToString();
        if (rankChangeResult == "1")
        {
            mParent.OnExLeadReloadGuild();
        }
        else if(rankChangeResult == "2")
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Family_OfficerFull", null), true);
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Family_AssignFailed", null), true);
        }
    }

    private void InitRequests()
    {
        mRequestList = new List<GameObject>();

        if (mGuildInfo.registList != null)
        {
            // registList is walked as key/value pairs and only the values are used; the applicant
            // uid is copied so that each row's buttons capture their own.
            foreach (var member in mGuildInfo.registList)
            {
                var request = Instantiate(RequestData);
                var applicantuid = member.Value.uid;

                request.GetComponent<UI_FamilyRequestMemberData>().Init(member.Value,
                                                                        () => { OnAcceptButton(applicantuid); }, () => { OnRejectButton(applicantuid); });
                request.transform.SetParent(RequestContent, false);
                mRequestList.Add(request);
            }
        }
    }

    private void OnAcceptButton(int uid)
    {
        UIManager.StartHourglass(10.0f, false, null, true);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("target", uid.ToString());

        StartCoroutine(
        NetworkHandler.SendGuildWebRequest("guild/registaccept", param,
        new NetworkHandler.NetworkRequestDelegate(OnAcceptMemberCB)));   
    }

    private void OnAcceptMemberCB(object res)
    {
        //hide the icon
        UIManager.StopHourglass();

        JObject obj = (JObject)res;
        int result = (int)obj["result"];

        // These codes differ from the kick response's, since here 0 is the no-authority case.
        // Codes 1 and 2 both reload the guild, code 1 after a not-found message, and any code not
        // listed just ends with the hourglass stopped.
        if (result == 0)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_NoAuthorise"), true);
        }
        else if (result == 1)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_RequestNotFound"), true);
            OnReloadGuildInfo();
        }
        else if (result == 2)
        {
            OnReloadGuildInfo();
        }
        else if (result == 3)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_Full"), true);
        }
    }

    private void OnRejectButton(int uid)
    {
        UIManager.StartHourglass(10.0f, false, null, true);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("target", uid.ToString());

        StartCoroutine(
        NetworkHandler.SendGuildWebRequest("guild/registreject", param,
        new NetworkHandler.NetworkRequestDelegate(OnRejectMemberCB)));
    }

    private void OnRejectMemberCB(object res)
    {
        //hide the icon
        UIManager.StopHourglass();

        JObject obj = (JObject)res;
        int result = (int)obj["result"];

        // Only codes 0 and 1 are handled; any other code just stops the hourglass.
        if (result == 0)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_NoAuthorise"), true);
        }
        else if (result == 1)
        {
            OnReloadGuildInfo();
        }
    }

    private void OnReloadGuildInfo()
    {
        // Answers to requests reload through the parent's OnLeadReloadGuild, while rank changes
        // use OnExLeadReloadGuild.
        mParent.OnLeadReloadGuild();
    }

    public void OnAutoRequestToggle()
    {
        // The join type can change only while no join requests are pending, and the request asks
        // for the opposite of the current value.
        if (mGuildInfo.registList == null || mGuildInfo.registList.Count <= 0)
        {
            UIManager.StartHourglass(10.0f, false, null, true);

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("jointype", mGuildInfo.jointype == 0 ? "1" : "0");
            StartCoroutine(
            NetworkHandler.SendGuildWebRequest("guild/setjointype", param,
            new NetworkHandler.NetworkRequestDelegate(OnUpdateJoinTypeCB)));
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_CantUpdateJoinType"), true);
        }
    }

    private void OnUpdateJoinTypeCB(object res)
    {
        //hide the icon
        UIManager.StopHourglass();

        JObject json = (JObject)res;

        var updateResult = json["result"].ToString();
        if (updateResult == "1")
        {
            // Local state flips only on result "1"; after that the parent, the switch animation
            // and ImageOff all follow the new value.
            mGuildInfo.jointype = mGuildInfo.jointype == 0 ? 1 : 0;
            mParent.UpdateJoinType(mGuildInfo.jointype);
            DialogAnimator.Play(mGuildInfo.jointype == 0 ? "AutoAccept_Off" : "AutoAccept_On");
            ImageOff.SetActive(mGuildInfo.jointype == 0 ? true : false);
        }
    }

    private void OnDisable()
    {
        // Disabling the panel destroys every row, and Init builds them again.
        ClearObject();
    }

    /// <summary>
    /// This destroys the row objects but does not empty the collections; Init puts new collections
    /// in place right after calling it.
    /// </summary>
    private void ClearObject()
    {       
        if (mMemberList != null)
        {
            foreach (KeyValuePair<int, GameObject> guild_member in mMemberList)
            {
                Destroy(guild_member.Value);
            }
        }
        
        if (mRequestList != null)
        {
            foreach (GameObject apply_member in mRequestList)
            {
                Destroy(apply_member);
            }
        }
    }
}
