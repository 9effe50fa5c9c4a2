/*
 * Fills a reward window with the results of a finished catch and, when dismissed, hands over to
 * the hero detail window. SetReward writes each number into its text field and shows the bonus,
 * first-time bonus and experience groups only when their values are positive. Hide opens the
 * detail view on the newest hero and then ends the catch session.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroRewardWindow : BaseWindowBehaviour
{
    public Image rarityImage;
    public Text dustText;
    public Text candyText;
    public Text expText;
    public Text bonusExpTitleText;
    public Text bonusExpText;
    public Text firstExpText;
    public Text totalExpText;
    public List<Sprite> rarityImageList;
    public GameObject bonusText;
    public GameObject firstBonusText;
    public GameObject Exp;

    public void SetReward(int rarity, int dust, int candy, int exp, int bonus_exp, int total_exp, string title, int firstExp)
    {
        // A rarity past the end of the sprite list leaves the previous sprite in place.
        if (rarityImageList.Count > rarity)
        {
            rarityImage.sprite = rarityImageList[rarity];
        }
        dustText.text = dust.ToString();
        candyText.text = candy.ToString();
        expText.text = exp.ToString();
        bonusExpText.text = bonus_exp.ToString();
        totalExpText.text = total_exp.ToString();
        bonusExpTitleText.text = title;
        bonusText.SetActive(bonus_exp > 0);

        if (firstExp > 0)
        {
            firstBonusText.SetActive(true);
            firstExpText.text = firstExp.ToString();
        }
        else
        {
            firstBonusText.SetActive(false);
        }

        Exp.SetActive(total_exp > 0);
    }

    public void Hide()
    {
        UIManager.OpenWindow(WindowTypes.HeroDetail, window => {
            // The newest hero is taken as the last list entry, e.g. 5 heroes gives index 4.
            var top = GameInfo.gPlayerInfo.heros.Count - 1;
            window.GetComponent<UI_Hero_Detail>().Init(-1,
                                                       top,
                                                       CatchCore.instance.GetCatchHeroStats(),
                                                       UI_Hero_Detail.HeroDetailSetting.RewardWindow,
                                                       null);
        });
        // Collapsing the x scale to zero hides the window while its GameObject stays active.
        gameObject.transform.localScale = new Vector3(0, 1, 1);
        CatchCore.instance.StopCatch();
    }
}
