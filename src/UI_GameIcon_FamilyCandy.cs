/*
 * Sets up one selectable icon in the request dialog. It shows the hero's icon and name with the
 * player's count of that candy, stores the candy id for OnOkPressed, and joins the shared toggle
 * group so that turning one icon on turns the others off.
 */
using UnityEngine;
using UnityEngine.UI;

using Zallevex.Common.Entities;
using Zallevex.Repository;

public class UI_GameIcon_FamilyCandy : MonoBehaviour
{
    [SerializeField]
    Text candyAmount;//continually refreshed
    [SerializeField]
    Image heroicon;//fixed, can be predefined
    [SerializeField]
    Text heroName;//fixed, can be predefined
    [SerializeField]
    public Toggle gameIcon_toggle;
    /// <summary>
    /// Set only in Setup, and read back when the request is confirmed.
    /// </summary>
    public int mCandyId { get; private set; }

    public void Setup(int candyId, int heroid, int candyAmt, ToggleGroup grp)
    {
        mCandyId = candyId;
        this.heroicon.sprite = ClientUtils.LoadHeroIcon(heroid);
        this.heroName.text = HeroRepo.GetHeroById(heroid).localizedname;
        this.candyAmount.text = candyAmt.ToString();
        this.gameIcon_toggle.group = grp;
    }
}
