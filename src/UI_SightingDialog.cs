using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common.Entities;
using Zallevex.Repository;

/// <summary>
/// The nearby heroes dialog: one row per sighting, nearest first, with the hero's name and
/// distance.
/// </summary>
public class UI_SightingDialog : MonoBehaviour
{
    public Text ItemPrefab;
    public Transform ContentParent;

    /// <summary>
    /// Rebuilds the rows from the entity system's sorted sightings.
    /// </summary>
    public void Refresh()
    {
        foreach (Transform child in ContentParent)
        {
            Destroy(child.gameObject);
        }

        var sightings = GameInfo.gCombat.mEntitySystem.mSightOrderList;
        for (int i = 0; i < sightings.Count; i++)
        {
            Sightness sightness = sightings[i];
            Text row = Instantiate<Text>(ItemPrefab);
            row.transform.SetParent(ContentParent, false);
            row.text = string.Format("{0}  {1}m", HeroRepo.GetHeroById(sightness.id).localizedname, (int)sightness.distance);
        }
    }
}
