/*
 * Fills one row for another member's candy request. It looks up the hero that the requested candy
 * belongs to, shows that hero's icon and name with the requester's nickname, and wires the agree
 * button to the callback passed in by the trade window.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common;
using Zallevex.Common.Entities;
using Zallevex.Repository;

public class UI_FamilyCandyData_Other : MonoBehaviour
{
    [Header("both")]
    [SerializeField]
    Image heroIcon;
    [SerializeField]
    Text heroName;

    [Header("Others")]
    [SerializeField]
    Text playerName;
    [SerializeField]
    Button AgreeButton;

    public void Setup(Family_Candy entry, UnityEngine.Events.UnityAction OnClickAgree)
    {
        // A candy id with no hero mapping leaves the row with its prefab contents and no agree
        // listener.
        if (!HeroRepo.mCandyIdMap.ContainsKey(entry.candyid))
            return;

        var heroID = HeroRepo.mCandyIdMap[entry.candyid];
        this.heroIcon.sprite = ClientUtils.LoadHeroIcon(heroID);
        this.heroName.text = HeroRepo.GetHeroById(heroID).localizedname;

        // Empty nicknames are replaced on the shared entry object as well, not only on the label.
        if (string.IsNullOrEmpty(entry.nickname))
            entry.nickname = "No Name";

        this.playerName.text = entry.nickname;

        AgreeButton.onClick.AddListener(OnClickAgree);


    }

}
