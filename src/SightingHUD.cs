using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common.Entities;

/// <summary>
/// HUD bar of the heroes sighted nearby, nearest first; icons past the list are hidden. A click
/// opens the sightings dialog.
/// </summary>
public class SightingHUD : MonoBehaviour
{
    public Image[] HeroIcons;

    public void UpdateSightings(List<Sightness> sorted)
    {
        for (int i = 0; i < HeroIcons.Length; i++)
        {
            bool shown = i < sorted.Count;
            HeroIcons[i].gameObject.SetActive(shown);
            if (shown)
            {
                HeroIcons[i].sprite = ClientUtils.LoadHeroIcon(sorted[i].id);
            }
        }
    }

    public void OnClick()
    {
        UIManager.OpenDialog(WindowTypes.Dialog_Sightings);
    }
}
