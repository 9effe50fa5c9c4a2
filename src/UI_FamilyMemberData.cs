/*
 * Fills one member row with name, rank, level, caught count and family points, and keeps a click
 * action that ButtonClick runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_FamilyMemberData : MonoBehaviour
{
    [SerializeField]
    private Text PlayerName;

    [SerializeField]
    private Text Rank;

    [SerializeField]
    private Text Level;

    [SerializeField]
    private Text Caught;

    [SerializeField]
    private Text FamilyPoint;

    [SerializeField]
    private GameObject AlchemyButton;

    private UnityEngine.Events.UnityAction buttonClick;

    public void Init(string nickname, string rank, int level, int caught, int honor, int contribution, int canhelps, UnityEngine.Events.UnityAction mbuttonClick)
    {
        PlayerName.text = nickname;
        Rank.text = rank;
        Level.text = level.ToString();
        Caught.text = caught.ToString();
        // Points show contribution first and honor second; for example, 40 and 120 appear as "40 /
        // 120".
        FamilyPoint.text = contribution.ToString() + " / " + honor.ToString();

        buttonClick = mbuttonClick;

        // The alchemy button appears only when canhelps is above zero.
        AlchemyButton.SetActive(canhelps > 0 ? true : false);
    }

    public void ButtonClick()
    {
        // If Init was given a null action, ButtonClick does nothing.
        if(buttonClick != null)
        {
            buttonClick.Invoke();
        }
    }
}
