using UnityEngine;
using Zallevex.JsonContractor;

/// <summary>
/// Dex page of one hero. From the dex the next and previous seen heroes can be browsed; a stop
/// prize may be a hero not seen yet, so that page has no browsing.
/// </summary>
public class UI_HeroDexDetail : MonoBehaviour
{
    [SerializeField] private UI_HeroDexDetailContent content;
    [SerializeField] private GameObject nextButton;
    [SerializeField] private GameObject prevButton;

    private int mHeroId;

    public void Setup(int heroId, bool fromStopPrize)
    {
        mHeroId = heroId;
        HeroDex heroDex = GameInfo.gHeroDex;
        HeroDexEntry entry = heroDex.GetHeroDexEntry(heroId);
        content.gameObject.SetActive(true);
        content.Setup(heroId, entry == null ? 0 : entry.seen, entry == null ? 0 : entry.caught);

        nextButton.SetActive(!fromStopPrize && heroDex.GetNextSeen(heroId) != 0);
        prevButton.SetActive(!fromStopPrize && heroDex.GetPrevSeen(heroId) != 0);
    }

    public void OnClicked_Next()
    {
        Setup(GameInfo.gHeroDex.GetNextSeen(mHeroId), false);
    }

    public void OnClicked_Prev()
    {
        Setup(GameInfo.gHeroDex.GetPrevSeen(mHeroId), false);
    }
}
