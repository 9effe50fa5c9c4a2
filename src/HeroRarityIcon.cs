/*
 * Shows a hero's rarity sprite and turns on an extra effect only for the EX, SS and S rarities.
 */
using Zallevex.Common;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HeroRarityIcon : MonoBehaviour {
    [SerializeField] List<Sprite> list_sprite;

    [SerializeField] private Transform effTransform;

    [SerializeField] private Image image_Rarity;

    void Awake()
    {
        if (effTransform == null || image_Rarity == null || list_sprite == null)
        {
            Debug.LogWarning("one of the element is unassigned in HeroRarityIcon " + gameObject.name);
        }
    }

    public void Setup(MonsterRarity rarity)
    {
        // The rarity's integer value is used as the index, so the sprites must be in the same
        // order as the rarity values.
        image_Rarity.sprite = list_sprite[(int)rarity];
        if (rarity == MonsterRarity.EX || rarity ==MonsterRarity.SS || rarity == MonsterRarity.S)
        {
            effTransform.gameObject.SetActive(true);
        } else
        {
            effTransform.gameObject.SetActive(false);
        }
    }
}
