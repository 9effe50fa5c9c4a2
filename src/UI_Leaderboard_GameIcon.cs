/*
 * Shows one leaderboard type's icon and name, and on click asks the Leaderboard window to switch
 * to that stored type.
 */
using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;

public class UI_Leaderboard_GameIcon : MonoBehaviour {
	public Image Icon;
	public Text Name;

	private int mType;

	public void Init(LeaderboardJson info)
	{
		mType = info.type;
		Icon.sprite = ClientUtils.LoadLeaderboardIcon(info.image);
		Name.text = info.localizedname;
	}

	public void OnClick()
	{
		UIManager.GetWindowGameObject(WindowTypes.Leaderboard).GetComponent<UI_Leaderboard>().OnClick_Type(mType, true);
	}
}
