/*
 * Shows one leaderboard row, filled either from a damage record or from a rank, damage and name
 * given directly. Both Init overloads apply the same rank display rule.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

public class UI_WorldBossLeaderboardData : MonoBehaviour
{
    [SerializeField]
    private Image Rank;

    [SerializeField]
    private Text RankText;

    [SerializeField]
    private Text PlayerName;

    [SerializeField]
    private Text TotalDamage;

    private readonly int MAX_RANK = 100;

    public void Init(int rank, WorldBossDamage damageinfo)
    {

        // Ranks 1 to 3 show an icon instead of text. Ranks 4 to MAX_RANK show the number, and
        // anything else, such as 0 or 150, shows an empty rank.
        if (rank >= 1 && rank <= 3)
        {
            Rank.gameObject.SetActive(true);
            RankText.gameObject.SetActive(false);

            Rank.sprite = ClientUtils.LoadFamilyRankIcon(rank);
        }
        else
        {
            Rank.gameObject.SetActive(false);
            RankText.gameObject.SetActive(true);

            RankText.text = ((rank > 0 && rank <= MAX_RANK) ? rank.ToString() : string.Empty);
        }

        // A null record stands for the local player, shown with their nickname and damage "0".
        PlayerName.text = (damageinfo == null ? GameInfo.gPlayerInfo.nickname : damageinfo.nickName);
        TotalDamage.text = (damageinfo == null ? "0" : damageinfo.damage.ToString());
    }

    public void Init(int rank, int dmgamount, string playername)
    {

        if (rank >= 1 && rank <= 3)
        {
            Rank.gameObject.SetActive(true);
            RankText.gameObject.SetActive(false);

            Rank.sprite = ClientUtils.LoadFamilyRankIcon(rank);
        }
        else
        {
            Rank.gameObject.SetActive(false);
            RankText.gameObject.SetActive(true);

            // Same rule as the other overload: a rank of 101 shows blank text and no icon.
            RankText.text = ((rank > 0 && rank <= MAX_RANK) ? rank.ToString() : string.Empty);
        }

        PlayerName.text = playername;
        TotalDamage.text = dmgamount.ToString();
    }
}
