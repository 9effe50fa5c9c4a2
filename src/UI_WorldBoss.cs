/*
 * Drives the world boss window in two modes. InitBossInfo finds the nearest scheduled boss from
 * the player's position and the server time. It shows the boss's name, weakness, catch count and
 * model, and reports dead or joined-elsewhere states. After the scheduled start it asks the server
 * whether the boss is alive, at most once every 30 seconds. InitBossFight reuses the boss stored
 * globally by the info view and shows the model and a hero slot. The fight button only sets
 * clickFight and plays the close animation; OnDisable then starts the fight once the window is
 * hidden. The leaderboard, timetable, reward and map buttons open child dialogs from the stored
 * boss data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Obsanex.JsonContracts;
using Zallevex.Repository;
using Zallevex.Common;
using Zallevex.JsonContractor;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections;

public class UI_WorldBoss : MonoBehaviour
{
	[SerializeField]
	private Text BossName;

    [SerializeField]
    private Text BossWeakness;

    [SerializeField]
    private Text BossCatchCount;

    [SerializeField]
	private Transform BossContent;

    [SerializeField]
    private Transform HeroIconContent;

    [SerializeField]
    private GameObject HeroIconData;

    [SerializeField]
    private GameObject BossFightMenu;

    [SerializeField]
    private GameObject BossInfoMenu;
            
    [SerializeField]
    private GameObject RewardDialog;

    [SerializeField]
    private GameObject LeaderboardDialog;

    [SerializeField]
    private GameObject TimetableDialog;
                            
    [SerializeField]
    private GameObject MapDialog;

    [SerializeField]
    private Animator AnimatorObj;
    
    [SerializeField]
    private GameObject GameObject_Fight_DEFAULTOFF;

    /// <summary>
    /// The boss currently shown, set by InitBossInfo from position and time or by InitBossFight
    /// from GameInfo.gWorldBossData.
    /// </summary>
    private NearestWorldBossData mWorldBoss;
    /// <summary>
    /// The boss the leaderboard is requested for, and the one passed to its dialog.
    /// </summary>
    private NearestWorldBossData mLastWorldBoss;
    private WorldBossStatsJson mWorldBossStats;
    private GameObject mBossAvatar;
    private int mWorldBossId;

    private GameObject mHeroSelection;
    private HeroStats mSelectedHero;
    private int mSelectedHeroIndex;

    /// <summary>
    /// Set only by OnFightButton. OnDisable reads it to decide whether closing the window starts a
    /// fight.
    /// </summary>
    private bool clickFight;
    /// <summary>
    /// Time.time of the last alive check, where zero means none yet. OnEnable does not clear it, so
    /// the 30-second spacing carries across reopenings.
    /// </summary>
    private float mLastCheckBossAlive;

    /// <summary>
    /// Resets per-opening state so that no boss, avatar or hero choice carries over from a previous
    /// opening. mLastWorldBoss and mLastCheckBossAlive are kept.
    /// </summary>
    void OnEnable()
    {
		mWorldBoss = null;
        mWorldBossStats = null;
        mBossAvatar = null;
        mWorldBossId = -1;
        mHeroSelection = null;
        mSelectedHero = null;
        mSelectedHeroIndex = -1;

		clickFight = false;
    }

	public void InitBossInfo()
	{
        Vector2 playerposition = new Vector2(GameInfo.gLocalPlayer.Latitude, GameInfo.gLocalPlayer.Longitude);
        DateTime serverdt = ClientUtils.GetServerDT();

        // The result is also stored globally, which is where InitBossFight picks it up.
        GameInfo.gWorldBossData = mWorldBoss = WorldBossRepo.GetNearestWorldBoss(playerposition, serverdt);
		if (mWorldBoss != null)
		{
            mWorldBossId = mWorldBoss.data.heroid;
            mWorldBossStats = WorldBossRepo.GetWorldBossStatsByHeroID(mWorldBossId);
			if (mWorldBossStats != null)
			{
                BossName.text = mWorldBossStats.localizedname;
                BossWeakness.text = mWorldBossStats.weakness;
                BossCatchCount.text = mWorldBossStats.catchbosscount.ToString();

                // Nothing gives mBossAvatar a model, so this call does not reach the spawned one.
                DestroyBossAvatar();

                if (!BossContent.GetComponent<HeroAsyncModel>())
                    BossContent.gameObject.AddComponent<HeroAsyncModel>();
                StartCoroutine(SpawnBossAvatar());
            }

            // The local status is checked first. Only a boss not known to be dead or joined
            // elsewhere can lead to a server check.
            WorldBossStatus status = GameInfo.gCombat.WorldBossController.GetWorldBossStatus(mWorldBoss.data.scheduleid, mWorldBoss.enterid);

            if (status == WorldBossStatus.Dead)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_Dead"));
            }
            else if (status == WorldBossStatus.JoinFightInOtherArea)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_AlreadyJoinOtherBossFight"));
            }
            else
            {
                // The start time is built in the server's current year and month from the
                // schedule's day, hour and minute. For example, day 12 at 20:30 is in the past
                // against a server time of the 12th at 20:45, so the alive check runs.
                DateTime bossfighttime = new DateTime(serverdt.Year, serverdt.Month, mWorldBoss.data.day, mWorldBoss.data.timestart, mWorldBoss.data.timestartmin, 0);
                if (bossfighttime < serverdt)
                {
                    float now = Time.time;
                    // For example, a check at Time.time 100 blocks further checks until 130.
                    if (mLastCheckBossAlive == 0 || now - mLastCheckBossAlive >= 30)
                    {
                        mLastCheckBossAlive = now;

                        // Stopped in OnCheckBossAliveCB.
                        UIManager.StartHourglass(10, false);

                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add("scheduleid", mWorldBoss.data.scheduleid.ToString());
                        parameters.Add("pos", mWorldBoss.enterid.ToString());

                        // The ids are those of the boss asked about, whichever boss is current when
                        // the response arrives.
                        NearestWorldBossData boss = mWorldBoss;
                        StartCoroutine(NetworkHandler.SendWebRequest("worldboss/getalive", parameters, (res) =>
                        {
                            OnCheckBossAliveCB(res, boss.data.scheduleid, boss.enterid);
                        }));
                    }
                }
            }
		}
		else
		{
			UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("wb_BossNotAvailable"));
		}

		BossFightMenu.SetActive(false);
        BossInfoMenu.SetActive(true);
	}

	/// <summary>
	/// Waits one second, then spawns the boss model under BossContent with the boss's UI scale and
	/// BossContent's layer.
	/// </summary>
	IEnumerator SpawnBossAvatar()
	{
		yield return new WaitForSeconds(1.0f);
		HeroAsyncModel avatar = BossContent.GetComponent<HeroAsyncModel>();
		avatar.SpawnModel(mWorldBossStats.heroid, "Models_boss_prefabs/prefab_worldboss_{0}.prefab");
		avatar.SetLocalScale(mWorldBossStats.uiscale);
		avatar.SetLayer(LayerMask.LayerToName(BossContent.gameObject.layer));
		avatar.SetParent(BossContent);
	}

    private void OnCheckBossAliveCB(object res, int scheduleid, int enterid)
    {
        UIManager.StopHourglass();

        JObject jsonRes = (JObject)res;
        var getAlive = jsonRes.ToObject<WorldBossGetAlive>();
        // Result 1 carries the alive flag and result 2 shows a debug notice. Other results change
        // nothing.
        if (getAlive.result == 1)
        {
			if (getAlive.alive == 0)
			{
                // The ids come from the request, so the boss that was asked about is marked dead
                // even if another boss is now shown.
                GameInfo.gCombat.WorldBossController.DisableCurrentWorldBoss(scheduleid, enterid, WorldBossStatus.Dead);

				// The message appears only if the boss on screen is the one reported dead.
				if (mWorldBoss != null && mWorldBoss.IsSameBoss(scheduleid, enterid))
				{
                	UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_Dead"));
				}
			}
        }
        else if (getAlive.result == 2)        
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_DebugNow"));
        }       
    }

	public void InitBossFight()
	{
		// Relies on InitBossInfo having stored a boss. If none was found, only the menus switch.
		mWorldBoss = GameInfo.gWorldBossData;

		if (mWorldBoss != null)
		{
            mWorldBossId = mWorldBoss.data.heroid;
            mWorldBossStats = WorldBossRepo.GetWorldBossStatsByHeroID(mWorldBossId);
			if (mWorldBossStats != null)
			{
                BossName.text = mWorldBossStats.localizedname;
                BossWeakness.text = mWorldBossStats.weakness;

				DestroyBossAvatar();

                if (!BossContent.GetComponent<HeroAsyncModel>())
                    BossContent.gameObject.AddComponent<HeroAsyncModel>();
               	// Unlike the info view, the model spawns at once, without the one-second wait.
               	HeroAsyncModel avatar = BossContent.GetComponent<HeroAsyncModel>();
				avatar.SpawnModel(mWorldBossStats.heroid, "Models_boss_prefabs/prefab_worldboss_{0}.prefab");
                avatar.SetLocalScale(mWorldBossStats.uiscale);
                avatar.SetLayer(LayerMask.LayerToName(BossContent.gameObject.layer));
                avatar.SetParent(BossContent);
            }

            // Removes the previous hero slot so that reopening does not stack slots under
            // HeroIconContent.
            DestroyHeroSelection();

            mHeroSelection = Instantiate(HeroIconData);
			// The slot starts empty, with null stats and index -1, and calls OnSelectHero when
			// pressed.
			mHeroSelection.GetComponent<HeroData>().InitHeroData(null, -1, OnSelectHero, false);
            mHeroSelection.transform.SetParent(HeroIconContent, false);
        }

		BossFightMenu.SetActive(true);
        BossInfoMenu.SetActive(false);
	}
	    
    private void OnSelectHero()
    {
        // Opens the heroes dialog limited to heroes that can fight, and routes its selection to
        // OnHeroSelected.
        UIManager.OpenDialog(WindowTypes.Heroes, null);
        List<IndexHeroStats> fightAvailableHeros = GameInfo.gPlayerInfo.GetFightAvailableHero();

        UIManager.GetWindowGameObject(WindowTypes.Heroes).GetComponentInChildren<UI_Heroes>().SetOverrideCB(OnHeroSelected);
        UIManager.GetWindowGameObject(WindowTypes.Heroes).GetComponentInChildren<UI_Heroes>().InitSwitchHeroes(fightAvailableHeros);
    }

    private void OnHeroSelected(int index, HeroData herodata = null)
    {
        // Closes the heroes dialog through its close button before applying the choice.
        UIManager.GetWindowGameObject(WindowTypes.Heroes).GetComponent<UIWindow>().closeButton.onClick.Invoke();

        HeroStats stats = GameInfo.gPlayerInfo.GetHeroByIndex(index);
        // An index with no hero leaves the previous choice in place.
        if (stats != null)
        {
            mSelectedHeroIndex = index;
            mSelectedHero = stats;

			mHeroSelection.GetComponent<HeroData>().UpdateHeroData(stats, index);
        }
	}

	public void OnFightButton()
	{
        // Without a chosen hero nothing starts. With one, the fight itself waits for OnDisable
        // after the close animation.
        if (mSelectedHero != null)
        {
			clickFight = true;
			AnimatorObj.Play("UI_Close_Fight");
			GameObject_Fight_DEFAULTOFF.SetActive(true);
        }
        else
        {
			UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_NoHeroSelected"));
        }
	}

	public void OnLeaderboardButton()
	{
		UIManager.StartHourglass(10, false);

		Vector2 playerposition = new Vector2(GameInfo.gLocalPlayer.Latitude, GameInfo.gLocalPlayer.Longitude);
        DateTime serverdt = ClientUtils.GetServerDT();

        // The lookup uses only the server day, hour and minute. If no boss is found, the request
        // ends with a failure message and the hourglass stops.
        mLastWorldBoss = WorldBossRepo.GetLastNearestWorldBoss(playerposition, serverdt.Day, serverdt.Hour, serverdt.Minute);
		if (mLastWorldBoss == null)
		{
			UIManager.StopHourglass();
			UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_GetDamageListFailed"));
			return;
		}

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("scheduleid", mLastWorldBoss.data.scheduleid.ToString());
        parameters.Add("pos", mLastWorldBoss.enterid.ToString());

        // The leaderboard is shown only for a boss the server reports dead: getalive is sent
        // first, then getdamagelist with the same parameters.
        StartCoroutine(NetworkHandler.SendWebRequest("worldboss/getalive", parameters, (res) =>
        {
			UIManager.StopHourglass();

            JObject jsonRes = (JObject)res;
            var getAlive = jsonRes.ToObject<WorldBossGetAlive>();
            switch (getAlive.result)
            {
            case 0:
                // error
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_GetDamageListFailed"));
                break;

            case 1:
                // An alive value of 0 means dead and leads to the damage list, and 2 is treated as
                // a failure. Any other value shows that the fight has no leaderboard.
                if (getAlive.alive == 0)
                {
                    // if boss is dead then send request to get the leaderboard
					UIManager.StartHourglass(10, false);
                    // A second hourglass covers this request because the first was stopped on
                    // entering this callback. OnGetDamageListCB stops it.
                    StartCoroutine(NetworkHandler.SendWebRequest("worldboss/getdamagelist", parameters, OnGetDamageListCB));
                }
                else if (getAlive.alive == 2)
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_GetDamageListFailed"));
                }
                else
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_FightNoLeaderboard"));
                }
                break;

			// For debug
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_DebugNow"));
                break;
            }

        }));
    }

    private void OnGetDamageListCB(object res)
    {
        UIManager.StopHourglass();

        JObject jsonRes = (JObject)res;
        var getDamagelist = jsonRes.ToObject<WorldBossDamageList>();
        // CorrectParse runs before the list is read. A missing or empty list counts as a failure.
        getDamagelist.CorrectParse();

        if (getDamagelist.result == 1 && getDamagelist.list != null && getDamagelist.list.Count > 0)
        {
            LeaderboardDialog.SetActive(true);
            // mLastWorldBoss, not mWorldBoss, is passed, which matches the boss the list was
            // requested for.
            LeaderboardDialog.GetComponent<UI_WorldBossLeaderboardDialog>().Init(getDamagelist, mLastWorldBoss);
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("worldboss_GetDamageListFailed"));
        }
    }

    public void OnTimetableButton()
    {
        // These buttons read mWorldBoss directly and do nothing while no boss has been found.
        if (mWorldBoss == null) { return; }
        TimetableDialog.SetActive(true);
        TimetableDialog.GetComponent<UI_WorldBossTimeTableDialog>().Init(this, mWorldBoss.enterid, mWorldBoss.data, mWorldBossStats);
    }

    public void OnRewardButton()
	{
        if (mWorldBoss == null) { return; }
        RewardDialog.SetActive(true);
		RewardDialog.GetComponent<UI_WorldBossRewardDialog>().Init(mWorldBoss.data.luckypickid, mWorldBoss.data.loseluckypickid, mWorldBoss.data.dmgluckypickid);
	}

	public void OnMapButton()
	{
        if (mWorldBoss == null) { return; }
		OnOpenMap(mWorldBoss.lat, mWorldBoss.lng);
    }

    public void OnOpenMap(float lat, float lng)
    {
        MapDialog.SetActive(true);
        // Without boss stats the map dialog gets an empty name.
        MapDialog.GetComponent<UI_WorldBossMapDialog>().Init(lat, lng, (mWorldBossStats == null ? string.Empty : mWorldBossStats.localizedname));
    }

    public void OnCloseButton()
    {
        AnimatorObj.Play("UI_Close");
    }

    private void DestroyBossAvatar()
	{
        if (mBossAvatar != null)
        {
            Destroy(mBossAvatar);
        }
	}

    private void DestroyHeroSelection()
    {
        if (mHeroSelection != null)
        {
            Destroy(mHeroSelection);
        }
    }

    /// <summary>
    /// Removes the boss avatar and hero slot. If the fight button was pressed, it opens the catch
    /// window and starts the boss fight with the stored schedule, entry and hero index. The
    /// UIWindow calls below then run in the order their comments require.
    /// </summary>
    void OnDisable()
	{
		DestroyBossAvatar();
		DestroyHeroSelection();

		if (clickFight)
        {
			UIManager.OpenWindow(WindowTypes.HeroCatch);
        	CatchCore.instance.StartBossFight(mWorldBoss.data.scheduleid, mWorldBoss.enterid, mSelectedHeroIndex);

            UIWindow thisWindow = this.GetComponent<UIWindow>();
            thisWindow.OnClosing(); // For hide OPEN/CLOSE button
            thisWindow.ShowCanvas(true); // Reset Animator for next start
            thisWindow.OnCloseClicked(); // Must close for avoid open close animation play twice
        }
    }
}
