/*
 * Builds the power-up dialog for one hero. Init walks level by level from the hero's level toward
 * twice the player's level, spending the player's dust and candy as it goes, and records the
 * running total cost of reaching each level. The spinner picks how many levels to buy.
 * onValueChangeInt maps the spinner value to a level key, shows that level's cumulative cost and,
 * through SetOnBtn, enables or disables the confirm button. The special-candy toggle switches the
 * spinner range between levels paid with normal candy alone and all affordable levels. Confirming
 * hands the spinner value and the special-candy count to the hero detail window.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UIWidgets;
using Zallevex.Common.Entities;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Hero_Dialog_PowerUp : MonoBehaviour
{
	/// <summary>
	/// Item ID looked up in the player's candy counts for every hero; this candy covers any
	/// shortfall of the hero's own normal candy.
	/// </summary>
	private const int specialCandyID = 1535;
	public Text DustTotal;
	public Text CandyTotal;
	public Text DustCost;
	public Text CandyCost;
	public GameObject SpecialCandyCostObj;
	public Text SpecialCandyCost;
	public Toggle SpecialCandyToggle;
	public Text SpecialCandyToggleText;
	public Spinner Spinner;
	public Button OkBtn;

	/// <summary>
	/// Hero level when Init ran; onValueChangeInt adds the spinner value to it to find the cost
	/// key.
	/// </summary>
	int mCurrentLevel = 1;
	/// <summary>
	/// Holds cumulative totals, not per-level amounts: each entry is what it costs to get from the
	/// starting level through that level.
	/// </summary>
	class Cost
	{
		public int dust;
		public int candy;
		public int speccandy;

		public Cost(int dust, int candy, int speccandy) { this.dust = dust; this.candy = candy; this.speccandy = speccandy; }
	}
	/// <summary>
	/// Keyed by the level being left. Init clears it and refills it in ascending order on each
	/// call.
	/// </summary>
	Dictionary<int, Cost> mLevelToCost;
	Dictionary<int, Cost> mLevelToCostSpec;
	/// <summary>
	/// Set once a confirmed power-up is sent; from then on both buttons do nothing until Init runs
	/// again.
	/// </summary>
	bool mPowerUpSend;

	// Use this for initialization
	void Awake()
	{
		mLevelToCost = new Dictionary<int, Cost>();
		Spinner.onValueChangeInt.AddListener(onValueChangeInt);
	}

	public void Init(HeroStats heroStats)
	{
		mCurrentLevel = heroStats.lv;
		mLevelToCost.Clear();
		mPowerUpSend = false;

		var heroRef = HeroRepo.GetHeroById(heroStats.id);
		PlayerInfo info = GameInfo.gPlayerInfo;
		int level = info.level;
		int toLevel = heroStats.lv;
		// The walk stops below twice the player's level, so player level 4 allows keys up to 7.
		int maxLevel = level * 2;

		int availableDust = info.GetDust();
		normalCandyID = heroRef.evolveitemid;
		int availableCurNormalCandy = info.GetCandyCount(normalCandyID);
		int availableSpecialCandy = info.GetCandyCount(specialCandyID);
		int specialCandyLeft = availableSpecialCandy;

		DustTotal.text = availableDust.ToString();
		CandyTotal.text = availableCurNormalCandy.ToString();

		int totalDust = 0, totalCandy = 0, totalSpecCandy = 0;
		// Each pass tries to pay for one more level, first with normal candy alone, then with the
		// rest of the normal candy topped up by special candy, then with special candy alone;
		// running short of dust or of all candy ends the walk. Example: 3 normal, 5 special and 2
		// candy per level from level 5 give key 5 (2 normal), key 6 (3 normal, 1 special) and key
		// 7 (3 normal, 3 special).
		while (toLevel < maxLevel)
		{
			MonsterLevelJson nextInfo = HeroRepo.GetPowerUpInfo(toLevel);
			if (nextInfo.dustreq > availableDust)
				break;
			if (nextInfo.candyreq <= availableCurNormalCandy)
			{
				totalDust += nextInfo.dustreq;
				totalCandy += nextInfo.candyreq;
				availableDust -= nextInfo.dustreq;
				availableCurNormalCandy -= nextInfo.candyreq;
				mLevelToCost.Add(toLevel, new Cost(totalDust, totalCandy, 0));
				++toLevel;
				continue;
			}

			if (nextInfo.candyreq > availableCurNormalCandy + specialCandyLeft)
				break;

			// The last normal candy is spent first, so special candy pays only the difference.
			if (availableCurNormalCandy > 0)
			{
				int cost = nextInfo.candyreq - availableCurNormalCandy;
				totalDust += nextInfo.dustreq;
				totalCandy += availableCurNormalCandy;
				totalSpecCandy += cost;

				availableDust -= nextInfo.dustreq;
				availableCurNormalCandy = 0;
				specialCandyLeft -= cost;
				mLevelToCost.Add(toLevel, new Cost(totalDust, totalCandy, totalSpecCandy));
				++toLevel;
				continue;
			}

			if (nextInfo.candyreq <= specialCandyLeft)
			{
				totalDust += nextInfo.dustreq;
				totalSpecCandy += nextInfo.candyreq;

				availableDust -= nextInfo.dustreq;
				specialCandyLeft -= nextInfo.candyreq;
				mLevelToCost.Add(toLevel, new Cost(totalDust, totalCandy, totalSpecCandy));
				++toLevel;
				continue;
			}

			break;
		}


		int temp = 0;
		levelUpCandyCount = 0;

		// Counts the entries before the first one that uses special candy; that position becomes
		// speccandyBound, which is 1 in the example above.
		foreach( KeyValuePair<int, Cost> p in mLevelToCost)
		{
			if( p.Value.speccandy > 0)
			{
				speccandyBound = temp;
				break;
			}
			if( p.Value.speccandy == 0)
			{
				levelUpCandyCount++;
			}
			temp++;
		}
        
		// Number of affordable levels, 3 in the example.
		maxCandyBound = toLevel - heroStats.lv;

		// When no entry needs special candy, the loop never set speccandyBound, so it takes the
		// full range.
		if( levelUpCandyCount == mLevelToCost.Count)
		{
			speccandyBound = maxCandyBound;
		}
		// If special candy is owned, the spinner starts limited to the levels that need none, with
		// a floor of 1; turning the toggle on lifts the limit.
		Spinner.Max = availableSpecialCandy == 0 ? maxCandyBound : speccandyBound > 0 ? speccandyBound : 1;
		Spinner.Min = Spinner.Value = 1;
		// Shows the one-level cost. If nothing is affordable, no key matches and the button is
		// disabled.
		onValueChangeInt(1);

		SpecialCandyToggle.isOn = false;
		SpecialCandyToggleText.text = availableSpecialCandy.ToString();
	}

	
	private void onValueChangeInt(int value)
	{
		Debug.Log("onValueChangeInt " + value);
		PlayerInfo info = GameInfo.gPlayerInfo;
		// Value 1 maps to the hero's current level, whose entry is the cost of one level up.
		int targetLevel = mCurrentLevel + value - 1;
		if( mLevelToCost.ContainsKey(targetLevel))
        {
			var cost = mLevelToCost[targetLevel];
			DustCost.text = cost.dust.ToString();
			CandyCost.text = cost.candy.ToString();
			SpecialCandyCost.text = cost.speccandy.ToString();
            usedSpecCandy = cost.speccandy;
            SetOnBtn();
        }
		else
		{
			OkBtn.interactable = false;
		}
	}


	public void OnClicked_PowerUp()
	{
		if (mPowerUpSend)
			return;

		UIManager.OpenYesNoDialog(
			GUILocalizationRepo.GetLocalizedString("hero_PowerUpConfirmation"),
			() => {
				GetComponent<UIDialog>().closeButton.onClick.Invoke();
				// Special candy is reported only while the toggle is on.
				int specialCandy = SpecialCandyToggle.isOn ? usedSpecCandy : 0;
				UIManager.GetWindowGameObject(WindowTypes.HeroDetail).GetComponent<UI_Hero_Detail>().OnConfirmPowerUp(Spinner.Value, specialCandy);
				mPowerUpSend = true;
			});
	}


	public void OnClicked_Cancel()
	{
		if (mPowerUpSend)
			return;
		GetComponent<UIDialog>().closeButton.onClick.Invoke();
	}


	private int speccandyBound;
	private int maxCandyBound;
	private int levelUpCandyCount;
    private int normalCandyID;
    private int usedSpecCandy;

    public void ToggleUseSpecialCandy()
	{
		PlayerInfo info = GameInfo.gPlayerInfo;
		SpecialCandyCostObj.SetActive(SpecialCandyToggle.isOn);
		if (SpecialCandyToggle.isOn)
		{
            Spinner.Max = maxCandyBound;
        }
        else
        {
			// With the toggle off, the range shrinks back to the levels that need no special
			// candy, and the value is clamped into it.
			Spinner.Max = speccandyBound > 0 ? speccandyBound : 1;
			if (Spinner.Value > speccandyBound)
            {
				Spinner.Value = speccandyBound > 0 ? speccandyBound : 1;
			}
		}
		// The target's cost decides the button, as a spinner change does.
		onValueChangeInt(Spinner.Value);
	}

    private void SetOnBtn()
    {
        PlayerInfo info = GameInfo.gPlayerInfo;
        // Without the special-candy toggle, the button needs at least one normal candy and a
        // target that needs no special candy.
        if (!SpecialCandyToggle.isOn && (info.GetCandyCount(normalCandyID) == 0 || usedSpecCandy > 0))
        {
            OkBtn.interactable = false;
        }
        else
        {
            OkBtn.interactable = true;
        }
    }
}
