/*
 * Shows one row of the player's own trading listings. Setup fills in the coin price, the password
 * lock, cp, iv, name and icon from the given stats, and wires the back button to the given action.
 * Pressing the icon opens the hero detail window in view-only trading mode for the stored stats.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_TradingManageData : MonoBehaviour
{
	[SerializeField]
	private Text coinText;

	[SerializeField]
	private Image lockImg;

	[SerializeField]
	private Image heroIconImg;

	[SerializeField]
	private Text heroNameText;

	[SerializeField]
	private Text cpText;

	[SerializeField]
	private Text ivText;

	[SerializeField]
	private Button backbtn;

	private HeroStats stat;

	public void Setup(HeroStats mStat, bool isPassword, int coin, UnityAction onBackPress)
	{
		// Update refreshes the stats before cp and iv are read from them.
		mStat.Update();

		coinText.text = coin.ToString();
		lockImg.gameObject.SetActive(isPassword);
		coinText.text = coin.ToString();
		cpText.text = mStat.cp.ToString();
		ivText.text = mStat.info.iv.ToString() + "%";
		heroNameText.text = HeroRepo.GetHeroById(mStat.id).localizedname;
		heroIconImg.sprite = ClientUtils.LoadHeroIcon(mStat.id);
		backbtn.onClick.AddListener(onBackPress);
		this.stat = mStat;
	}

	public void OnIconPress()
	{
		UIManager.OpenWindow(WindowTypes.HeroDetail, (window) =>
		{
			// Update runs again before the detail window reads the stats.
			stat.Update();
			window.GetComponent<UI_Hero_Detail>().Init(-1, -1, stat, UI_Hero_Detail.HeroDetailSetting.TradingSee, null);
		});
	}
}
