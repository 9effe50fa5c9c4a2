/*
 * Shows one row of a gym's trading list for a hero on offer. Setup stores the offer, the gym id
 * and whether the player is near. A click asks the server for the hero's details and opens the
 * hero detail window in buy mode. Its buy action opens a price dialog, and confirming that dialog
 * starts OnPurchaseHero. The purchase result code picks a failure message or, on success, adds the
 * hero, sets diamonds, closes the dialog and detail window and refreshes the trading list. An
 * hourglass covers each request and is stopped in that request's response handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_TradingListData : MonoBehaviour
{
	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Text heroNameText;

	[SerializeField]
	private Text cpText;

	[SerializeField]
	private Text ivText;

	[SerializeField]
	private Text coinText;

	[SerializeField]
	private Image passwordImage;

	private int gymid;

	private AuctionHero mHero;

	private bool mNearPlayer;

	public void Setup(AuctionHero hero, int mGymid, bool nearPlayer)
	{
		iconImage.sprite = ClientUtils.LoadHeroIcon(hero.id);
		heroNameText.text  = HeroRepo.GetHeroById(hero.id).localizedname;
		cpText.text = hero.cp.ToString();
		// The iv value is scaled by 100 for display, so 0.5 shows as "50%".
		ivText.text = (hero.iv * 100).ToString() + "%";
		passwordImage.gameObject.SetActive(hero.isPw());
		coinText.text = hero.diamond.ToString();
		this.gymid = mGymid;
		mHero = hero;
		mNearPlayer = nearPlayer;
	}

	public void OnClick()
	{
		UIManager.StartHourglass(10, false, null, true);

		Dictionary<string, string> param = new Dictionary<string, string>();

		param = new Dictionary<string, string>();
		param.Add("id", gymid.ToString());
		param.Add("idx", mHero.idx.ToString());

		// The request is keyed by gym id and the hero's idx, and OnRetreiveTradingHeroDetail
		// handles the reply.
		StartCoroutine(NetworkHandler.SendGymRequest("gym/ahgetheroinfo", gymid, param, OnRetreiveTradingHeroDetail));
	}

	private void OnRetreiveTradingHeroDetail(object res)
	{
		JObject jsonRes = (JObject)res;
		TradingHeroDetailInfo heroInfo = jsonRes.ToObject<TradingHeroDetailInfo>();

		// Any result other than 1 shows a generic request failure and opens no window.
		if (heroInfo.result == 1)
		{
			UIManager.OpenWindow(WindowTypes.HeroDetail, (GameObject heroDetailWindow) =>
			{
				// hero.Update runs on the received stats before the detail window reads them.
				heroInfo.hero.Update();

				heroDetailWindow.GetComponent<UI_Hero_Detail>().Init(-1, mHero.idx, heroInfo.hero, UI_Hero_Detail.HeroDetailSetting.TradingBuy, delegate
				{ 
					// Nearness is checked only when buying, so a player who is far away can still
					// view the details.
					if (!mNearPlayer)
					{
						UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_TooFarAway"), true);
						return;
					}
					UIManager.OpenDialog(WindowTypes.Dialog_InputPrice, (go)=>
						{ go.GetComponent<UI_DialogInputPrice>().SetupBuy(mHero.diamond,
							mHero.isPw(),
							(pw, useless)=>
							{
								// The guid from the detail reply and the entered password go to
								// the purchase request. The second callback argument is ignored.
								StartCoroutine(OnPurchaseHero(heroDetailWindow, heroInfo.hero.guid, pw));
								UIManager.CloseDialog(WindowTypes.Dialog_InputPrice);
							});
						});
				});
			});
		}
		else
		{
			UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
		}
		// Stops the hourglass in both branches, right after the window is requested.
		UIManager.StopHourglass();
	}

	private void OnConfirmPurchaseHero()
	{

	}

	IEnumerator OnPurchaseHero(GameObject heroDetailWindow, string guid, string pw)
	{
		UIManager.StartHourglass(10, false, null, true);
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("id", gymid.ToString());
		param.Add("guid", guid);
		param.Add("pw", pw);
		yield return StartCoroutine(NetworkHandler.SendGymRequest("gym/ahbuyhero", gymid, param, (res) =>
			{
				JObject jsonRes = (JObject)res;
				// Result 1 is success. Results 0, 2, 3, 4 and 5 each show their own failure
				// message, and any other value shows nothing.
				TradingPurchaseHeroInfo purchaseHeroInfo = jsonRes.ToObject<TradingPurchaseHeroInfo>();
				// STR10775 TRADING ฟังก์ชัน ซื้อ ที่ทำเทรดไปแล้ว จะมีข้อความแจ้ง (ไม่สามารถซื้อได้ โปรดกลับสู่หน้าหลักแล้วเลือกรายการใหม่ค่ะ)
				if (purchaseHeroInfo.result == 0)
				{
					UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_tradingpurchasefail"), true);
				}
				else if (purchaseHeroInfo.result == 2)
				{
					UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_tradingpurchasefail_password"), true);
				}
				else if (purchaseHeroInfo.result == 3)
				{
					UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_tradingpurchasefail_money"), true);
				}
				else if (purchaseHeroInfo.result == 4)
				{
					UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_tradingpurchasefail_playerhero"), true);
				}
				else if (purchaseHeroInfo.result == 5)
				{
					UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_tradingpurchasefail_full"), true);
				}
				else if (purchaseHeroInfo.result == 1)
				{
					// On success the server's hero and diamond total are applied locally. Then the
					// price dialog and detail window are closed and the trading list is reloaded.
					GameInfo.gPlayerInfo.AddHero(purchaseHeroInfo.hero, false, true);
					GameInfo.gPlayerInfo.SetDiamond(purchaseHeroInfo.diamond);
					UIManager.CloseDialog(WindowTypes.Dialog_InputPrice);
					heroDetailWindow.GetComponent<UIWindow>().closeButton.onClick.Invoke();
					UIManager.GetWindowBehaviour(WindowTypes.Trading).GetComponent<UI_Trading>().Refresh();
				}
				// Runs after every result, matching the hourglass started at the top of this
				// coroutine.
				UIManager.StopHourglass();
			}));

	}


}
