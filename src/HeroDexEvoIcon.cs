using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// One hero of the evolution chain in the dex detail; a hero not caught yet shows as a shadow, a
/// hero not seen yet also hides its name.
/// </summary>
public class HeroDexEvoIcon : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text nameText;

    public void Setup(int heroId)
    {
        HeroDexEntry entry = GameInfo.gHeroDex.GetHeroDexEntry(heroId);
        bool seen = entry != null && entry.seen > 0;
        bool caught = entry != null && entry.caught > 0;

        icon.sprite = ClientUtils.LoadHeroIcon(heroId);
        icon.color = caught ? Color.white : new Color(0, 0, 0, 0.5f);
        nameText.text = seen ? HeroRepo.GetHeroById(heroId).localizedname : "???";
    }
}
