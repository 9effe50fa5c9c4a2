/*
 * OnOpenWindow hides the three sub-dialogs and asks the guild server for the family. The response
 * is stored in mGuildInfo, which every label and member row is drawn from. The leader, location
 * and emblem dialogs call back into this class, and each change the server accepts is written into
 * mGuildInfo before the view is redrawn. Each request starts the hourglass, and its callback stops
 * it first. The public helpers that read or write mGuildInfo need a family that has already
 * loaded.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Family (guild) window: loads the family from the guild server when opened and shows its name,
/// level, funds, location, emblem and members. It opens the leader, location and emblem dialogs,
/// which report back here.
/// </summary>
public class UI_Family : BaseWindowBehaviour
{
    [SerializeField]
    private Text FamilyName;

    [SerializeField]
    private Text FamilyLevel;

    [SerializeField]
    private Text Funds;

    [SerializeField]
    private Text Location;

    [SerializeField]
    private Text JoinType;

    [SerializeField]
    private UI_FamilyIcon FamilyIcon;

    [SerializeField]
    private Transform MemberContent;

    [SerializeField]
    private GameObject MemberData;

    [SerializeField]
    private GameObject LeaderButton;

    [SerializeField]
    private GameObject LeaderDialog;

    [SerializeField]
    private GameObject LocationDialog;

    [SerializeField]
    private GameObject EditIconDialog;

    /// <summary>
    /// Stays null until the first getguildinfo response with result 1. A failed reload keeps the
    /// family already held, and later local edits such as funds, join type, removed members,
    /// location and emblem are written straight into it.
    /// </summary>
    private FamilyInfo mGuildInfo;

    /// <summary>
    /// These are the rows RefreshMembers creates. The null check skips rows Unity has already
    /// destroyed, which compare equal to null.
    /// </summary>
    private List<GameObject> mMemberList = new List<GameObject>();

    // Set by OnLeadReloadGuild so the leader dialog is rebuilt from the reloaded family.
    private bool mReinitLeaderDialog;

    /// <summary>
    /// The labels keep their old values until the response arrives.
    /// </summary>
    public override void OnOpenWindow()
    {
        LeaderDialog.SetActive(false);
        LocationDialog.SetActive(false);
        EditIconDialog.SetActive(false);
        LoadGuildInfo();
    }

    /// <summary>
    /// Only the member rows are destroyed. mGuildInfo is kept and is replaced by the next
    /// successful load.
    /// </summary>
    public override void OnCloseWindow()
    {
        ClearMembers();
    }

    void LoadGuildInfo()
    {
        UIManager.StartHourglass(10.0f, false, null, true);
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/getguildinfo", OnGetGuildInfoCB));
    }

    void OnGetGuildInfoCB(object res)
    {
        UIManager.StopHourglass();
        // The response is cast to a JObject. Any result other than 1 shows the failure message and
        // leaves mGuildInfo and the view as they were.
        FamilyInfo guildinfo = ((JObject)res).ToObject<FamilyInfo>();
        if (guildinfo.result == 1)
        {
            mGuildInfo = guildinfo;
            RefreshGuildInfo();
            if (mReinitLeaderDialog)
            {
                LeaderDialog.GetComponent<UI_FamilyLeaderDialog>().Init(this, mGuildInfo);
            }
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_GetInfoFailed"), true);
        }
        // The flag is cleared even when the load fails. A failed reload after a join request
        // leaves the leader dialog as it was, and a later plain reload does not rebuild it.
        mReinitLeaderDialog = false;
    }

    void RefreshGuildInfo()
    {
        FamilyName.text = mGuildInfo.name;
        FamilyLevel.text = mGuildInfo.level.ToString();
        Funds.text = mGuildInfo.funds.ToString();
        // Shows the country name, then the raw area string, then the township name looked up by
        // area and township id.
        Location.text = string.Format("{0} {1} {2}", FamilyRepo.GetCountryNameById(mGuildInfo.country), mGuildInfo.area,
            FamilyRepo.GetTownshipNameByAreaAndId(mGuildInfo.area, mGuildInfo.township));
        UpdateJoinType(mGuildInfo.jointype);
        // The family level is passed along with the emblem ids here. UpdateIcon and RevertIcon
        // pass only the three ids.
        FamilyIcon.Init(mGuildInfo.iconid, mGuildInfo.iconcolorid, mGuildInfo.bordercolorid, mGuildInfo.level);
        // As in the leader dialog, the leader is recognised by nickname.
        LeaderButton.SetActive(mGuildInfo.mastername == GameInfo.gPlayerInfo.nickname);
        RefreshMembers();
    }

    void RefreshMembers()
    {
        // Clearing first keeps a refresh from doubling the rows. A null memberList leaves the list
        // empty.
        ClearMembers();
        if (mGuildInfo.memberList != null)
        {
            foreach (MemberInfo member in mGuildInfo.memberList.Values)
            {
                GameObject gameobj = Instantiate(MemberData);
                gameobj.transform.SetParent(MemberContent, false);
                // Each row's click closure captures its own member.
                MemberInfo shown = member;
                gameobj.GetComponent<UI_FamilyMemberData>().Init(member.nickname, GetFamilyPosition(member.guildposition), member.playerlevel,
                    member.caught, member.honor, member.contribution, member.canhelps, () => ShowMember(shown));
                mMemberList.Add(gameobj);
            }
        }
    }

    /// <summary>
    /// A member row's click names that member with its rank and level.
    /// </summary>
    void ShowMember(MemberInfo member)
    {
        UIManager.ShowSystemMessage(string.Format("{0} {1} {2}", member.nickname, GetFamilyPosition(member.guildposition), member.playerlevel));
    }

    void ClearMembers()
    {
        foreach (GameObject gameobj in mMemberList)
        {
            if (gameobj != null)
            {
                Destroy(gameobj);
            }
        }
        mMemberList.Clear();
    }

    public string GetFamilyPosition(int guildposition)
    {
        // Position 1 is leader and 2 is officer. Any other value, 0 included, is shown as member.
        switch (guildposition)
        {
            case 1:
                return GUILocalizationRepo.GetLocalizedString("family_Leader");
            case 2:
                return GUILocalizationRepo.GetLocalizedString("family_Officer");
            default:
                return GUILocalizationRepo.GetLocalizedString("family_Member");
        }
    }

    public bool IsMember(string uid)
    {
        // Returns false before a family has loaded or when it has no member list. int.Parse throws
        // on a uid that is not a number.
        return mGuildInfo != null && mGuildInfo.memberList != null && mGuildInfo.memberList.ContainsKey(int.Parse(uid));
    }

    public void RemoveMember(string uid)
    {
        // Changes only the local copy and sends no request. Removing a uid that is not listed
        // changes nothing, and the rows are redrawn anyway.
        mGuildInfo.memberList.Remove(int.Parse(uid));
        RefreshMembers();
    }

    public void IncreaseMyGuildCandyReward(int funds)
    {
        // Adds to the locally held funds only. For example, funds of 100 plus 25 show as 125.
        mGuildInfo.funds += funds;
        Funds.text = mGuildInfo.funds.ToString();
    }

    public void UpdateJoinType(int jointype)
    {
        // A join type of 0 means manual accept and any other value means auto accept. The value is
        // written into mGuildInfo, so the family must be loaded.
        mGuildInfo.jointype = jointype;
        JoinType.text = GUILocalizationRepo.GetLocalizedString(jointype == 0 ? "family_ManualAccept" : "family_AutoAccept");
    }

    #region leader
    public void OnLeaderButton()
    {
        // The dialog is activated before Init, so Init runs on an active object.
        LeaderDialog.SetActive(true);
        LeaderDialog.GetComponent<UI_FamilyLeaderDialog>().Init(this, mGuildInfo);
    }

    /// <summary>
    /// After a join request was handled the leader dialog stays open and is rebuilt.
    /// </summary>
    public void OnLeadReloadGuild()
    {
        // OnGetGuildInfoCB reads this flag and rebuilds the leader dialog after a successful load.
        mReinitLeaderDialog = true;
        LoadGuildInfo();
    }

    /// <summary>
    /// After a rank change the player may no longer lead, so the leader dialog closes.
    /// </summary>
    public void OnExLeadReloadGuild()
    {
        // The dialog closes before the reload, so it does not show ranks the player may no longer
        // be allowed to change.
        LeaderDialog.SetActive(false);
        LoadGuildInfo();
    }
    #endregion

    #region location
    public void OnLocationButton()
    {
        LocationDialog.SetActive(true);
        LocationDialog.GetComponent<UI_FamilyLocationDialog>().Init(this, false);
    }

    public void OnLocationDialogCB(bool confirm, int country, string area, int township)
    {
        // The dialog is hidden on cancel and on confirm alike.
        LocationDialog.SetActive(false);
        if (!confirm)
        {
            return;
        }

        UIManager.StartHourglass(10.0f, false, null, true);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("country", country.ToString());
        param.Add("area", area);
        param.Add("township", township.ToString());
        // The location is sent as strings. On success the local fields are updated and
        // RefreshGuildInfo redraws everything, member rows included.
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/setlocation", param, (object res) =>
        {
            UIManager.StopHourglass();
            if ((int)((JObject)res)["result"] == 1)
            {
                mGuildInfo.country = country;
                mGuildInfo.area = area;
                mGuildInfo.township = township;
                RefreshGuildInfo();
            }
            else
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_SetLocationFailed"), true);
            }
        }));
    }
    #endregion

    #region emblem
    public void OnEditIconButton()
    {
        EditIconDialog.SetActive(true);
        EditIconDialog.GetComponent<UI_EditIconDialog>().Init(this, mGuildInfo.iconid, mGuildInfo.iconcolorid, mGuildInfo.bordercolorid);
    }

    /// <summary>
    /// A preview only redraws the emblem; a confirmed choice is also sent to the guild server.
    /// </summary>
    public void UpdateIcon(bool preview, int iconid, int iconcolorid, int bordercolorid)
    {
        // The emblem is redrawn at once for a preview and for a confirm alike.
        FamilyIcon.Init(iconid, iconcolorid, bordercolorid);
        if (preview)
        {
            return;
        }

        // A confirmed choice closes the editor before the request is sent.
        EditIconDialog.SetActive(false);
        UIManager.StartHourglass(10.0f, false, null, true);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("iconid", iconid.ToString());
        param.Add("iconcolorid", iconcolorid.ToString());
        param.Add("bordercolorid", bordercolorid.ToString());
        StartCoroutine(NetworkHandler.SendGuildWebRequest("guild/seticon", param, (object res) =>
        {
            UIManager.StopHourglass();
            if ((int)((JObject)res)["result"] == 1)
            {
                mGuildInfo.iconid = iconid;
                mGuildInfo.iconcolorid = iconcolorid;
                mGuildInfo.bordercolorid = bordercolorid;
            }
            else
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("family_SetIconFailed"), true);
                // On failure the emblem is redrawn from the stored ids, which undoes the choice
                // that was shown.
                FamilyIcon.Init(mGuildInfo.iconid, mGuildInfo.iconcolorid, mGuildInfo.bordercolorid);
            }
        }));
    }

    /// <summary>
    /// This is the editor's cancel path. It drops any preview by redrawing the stored emblem.
    /// </summary>
    public void RevertIcon()
    {
        EditIconDialog.SetActive(false);
        FamilyIcon.Init(mGuildInfo.iconid, mGuildInfo.iconcolorid, mGuildInfo.bordercolorid);
    }
    #endregion
}
