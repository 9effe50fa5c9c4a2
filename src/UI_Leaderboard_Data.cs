/*
 * Fills one leaderboard row from a RankingData entry. A positive rank shows the rank (a medal icon
 * and colored frame for 1 to 3, the number otherwise), a movement arrow, the name, a value labeled
 * from the leaderboard's table row, and a family icon on guild boards. A rank of 0 or below shows
 * the no-rank state. The stored index lets a click ask the Leaderboard window for that entry's
 * hero details.
 */
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using UnityEngine;
using UnityEngine.UI;

public class UI_Leaderboard_Data : MonoBehaviour
{
	public GameObject HasRank;
	public GameObject NoRank;
	public Image Frame;
    public GameObject TopRank;
    public Image TopRankIcon;
    public Text NormalRank;
	public Image Arrow;
	public Sprite ArrowUp;
	public Sprite ArrowDown;
	public GameObject HeroIcon;
	public GameObject FamilyIconParent;
	public GameObject FamilyIconPrefab;
	public Text Name;
	public Text RankValue;

	/// <summary>
	/// Row position passed to Init; it is sent back to the Leaderboard window on click and gates
	/// the hero icon.
	/// </summary>
	private int mIndex;

	public void Init(int index, RankingData data, int type)
	{
		mIndex = index;

		int rank = data.rank;
		if (rank > 0)
		{
			HasRank.SetActive(true);
			NoRank.SetActive(false);

			// Ranks 1 to 3 get a medal and their own frame color; for example rank 5 takes the
			// else branch and shows the text "5".
			if (rank >= 1 && rank <= 3)
			{
				TopRankIcon.sprite = ClientUtils.LoadFamilyRankIcon(rank);
				TopRank.SetActive(true);
                NormalRank.gameObject.SetActive(false);
				
				switch (rank)
				{
					case 1:
                        Frame.color = new Color32(255, 255, 000, 212);
					    break;
					case 2:
                        Frame.color = new Color32(255, 255, 255, 212);
					    break;
					case 3:
                        Frame.color = new Color32(255, 142, 000, 212);
					    break;
				}
			}
			else
			{
				Frame.color = new Color32(000, 086, 187, 212);
				TopRank.SetActive(false);
                NormalRank.gameObject.SetActive(true);
                NormalRank.text = rank.ToString();
			}

			// updown 2 shows a red down arrow, 3 or 4 a cyan up arrow, and any other value hides
			// the arrow.
			switch (data.updown)
			{
				case 2:
					Arrow.gameObject.SetActive(true);
					Arrow.sprite = ArrowDown;
					Arrow.color = new Color32(255, 000, 000, 255);
					break;
				case 3:
				case 4:
					Arrow.gameObject.SetActive(true);
					Arrow.sprite = ArrowUp;
					Arrow.color = new Color32(000, 255, 255, 255);
					break;
				default:
					Arrow.gameObject.SetActive(false);
					break;
			}

			LeaderboardJson row = LeaderboardRepo.GetByType(type);
			// The hero icon appears only on the LV board and only for an index of 1 or more.
			HeroIcon.SetActive((type == (int)LeaderboardType.LV) && mIndex >= 1);

			if (row.kind == "guild")
			{
				FamilyIconParent.SetActive(true);
				GameObject icon = Instantiate(FamilyIconPrefab);
				icon.transform.SetParent(FamilyIconParent.transform, false);
				UI_FamilyIcon ui = icon.GetComponent<UI_FamilyIcon>();
				ui.InitWithRawData(data.icon, data.level);
			}
			else 
			{
				FamilyIconParent.SetActive(false);
			}

			Name.text = data.name;
			// The value text is the row's localized description, a space, then the value.
			RankValue.text = string.Format("{0} {1}", row.localizeddescript, data.value);
		}
		else
		{
			Frame.color = new Color32(000, 086, 187, 212);
			HasRank.SetActive(false);
			NoRank.SetActive(true);
		}
	}

	public void OnClick_HeroDetail()
	{
		UIManager.GetWindowGameObject(WindowTypes.Leaderboard).GetComponent<UI_Leaderboard>().OnClick_HeroDetail(mIndex);
	}
}
