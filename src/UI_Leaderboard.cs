/*
 * Shows the chosen leaderboard for each board in the Leaderboard table. Each opening builds the
 * board buttons and selects the first board. OnClick_Type and OnClick_HeroDetail check the static
 * cache first and send a web request only when it has nothing; the replies fill the cache and
 * update the view. mType holds the board last selected, and every request and reply is checked
 * against it. Closing the window destroys all buttons and rows, but the cache is kept.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard window: one button per board of the Leaderboard table, the chosen board's rows and
/// the player's own row. Boards and top heroes are cached until the daily reset.
/// </summary>
public class UI_Leaderboard : MonoBehaviour
{
	public Transform TypeContent;
	public GameObject TypeIconPrefab;
	public Transform RankContent;
	public GameObject RankDataPrefab;
	public UI_Leaderboard_Data MyRankData;
	public ScrollRect RankScrollView;

	// Kept across openings so the daily cache outlives the window.
	private static RankingDataCacheManager mRankingCache = new RankingDataCacheManager();

	private List<GameObject> mTypeList = new List<GameObject>();
	private List<GameObject> mRankList = new List<GameObject>();
	private int mType;

	void OnEnable()
	{
		// Buttons are rebuilt on every opening. The board order comes from lborder, not from the
		// table's key order.
		Clear(mTypeList);
		List<LeaderboardJson> boards = LeaderboardRepo.mLeaderboardByType.Values.OrderBy(x => x.lborder).ToList();
		foreach (LeaderboardJson board in boards)
		{
			GameObject icon = Instantiate(TypeIconPrefab);
			icon.transform.SetParent(TypeContent, false);
			icon.GetComponent<UI_Leaderboard_GameIcon>().Init(board);
			mTypeList.Add(icon);
		}

		// With an empty table no board is selected, and mType keeps its old value (0 at first).
		if (boards.Count > 0)
		{
			OnClick_Type(boards[0].type, true);
		}
	}

	/// <summary>
	/// resetScroll moves the list back to the top, as a tab press does.
	/// </summary>
	public void OnClick_Type(int type, bool resetScroll)
	{
		// mType is set before any lookup, so a pending reply and a later hero tap both use the
		// board chosen last.
		mType = type;
		if (resetScroll)
		{
			RankScrollView.verticalNormalizedPosition = 1;
		}

		// The cache is keyed by the board type as a string; a null result falls through to a
		// server request.
		GetRankingData cache = mRankingCache.GetRankingData(type.ToString());
		if (cache != null)
		{
			ShowRanking(cache);
			return;
		}

		// The hourglass is stopped in OnGetRankingCB.
		UIManager.StartHourglass(10f, false, null, true);
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("type", type.ToString());
		StartCoroutine(NetworkHandler.SendWebRequest("ranking/getranking", parameters, OnGetRankingCB));
	}

	void OnGetRankingCB(object res)
	{
		UIManager.StopHourglass();
		// Any result other than 1 shows the request-fail message and leaves the current rows in
		// place.
		GetRankingData data = ((JObject)res).ToObject<GetRankingData>();
		if (data.result == 1)
		{
			mRankingCache.UpdateCache(data);
			// A reply for a board left meanwhile is cached but not shown.
			if (data.rankingtype == mType.ToString())
			{
				ShowRanking(data);
			}
		}
		else
		{
			UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
		}
	}

	void ShowRanking(GetRankingData data)
	{
		// Old rows are destroyed first, so switching boards replaces the list instead of adding to
		// it.
		Clear(mRankList);
		// Rows count from 1; index 0 is the player's own row.
		for (int i = 0; i < data.rankingdata.Count; ++i)
		{
			GameObject row = Instantiate(RankDataPrefab);
			row.transform.SetParent(RankContent, false);
			row.GetComponent<UI_Leaderboard_Data>().Init(i + 1, data.rankingdata[i], mType);
			mRankList.Add(row);
		}

		// When the reply has no row for the player, that row is hidden.
		if (data.myrankdata != null)
		{
			MyRankData.gameObject.SetActive(true);
			MyRankData.Init(0, data.myrankdata, mType);
		}
		else
		{
			MyRankData.gameObject.SetActive(false);
		}
	}

	public void OnClick_HeroDetail(int index)
	{
		bool rankingChanged;
		// A cached hero opens at once; null sends a gettophero request for the same board and
		// index.
		HeroStats hero = mRankingCache.GetTopHero(mType.ToString(), index, out rankingChanged);
		if (hero != null)
		{
			OpenHeroDetail(hero);
			return;
		}

		UIManager.StartHourglass(10f, false, null, true);
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("type", mType.ToString());
		parameters.Add("index", index.ToString());
		StartCoroutine(NetworkHandler.SendWebRequest("ranking/gettophero", parameters, (object res) =>
		{
			UIManager.StopHourglass();
			GetTopOneHero data = ((JObject)res).ToObject<GetTopOneHero>();
			if (data.result == 1 && data.herodata != null)
			{
				// The cache key comes from the reply's rankingtype, not from mType, so the hero is
				// stored under the board it was fetched for.
				mRankingCache.UpdateCacheTopHero(data.rankingtype, index, data.herodata);
				OpenHeroDetail(data.herodata);
			}
			else
			{
				UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
			}
		}));
	}

	void OpenHeroDetail(HeroStats hero)
	{
		UIManager.OpenWindow(WindowTypes.HeroDetail, (GameObject window) =>
		{
			window.GetComponent<UI_Hero_Detail>().Init(-1, -1, hero, UI_Hero_Detail.HeroDetailSetting.TradingSee, null);
		});
	}

	void Clear(List<GameObject> list)
	{
		foreach (GameObject gameobj in list)
		{
			// Unity treats a destroyed object as null, so rows already destroyed elsewhere are
			// skipped.
			if (gameobj != null)
			{
				Destroy(gameobj);
			}
		}
		list.Clear();
	}

	/// <summary>
	/// Only the views are cleared here; the static cache outlives the window.
	/// </summary>
	void OnDisable()
	{
		Clear(mTypeList);
		Clear(mRankList);
	}
}
