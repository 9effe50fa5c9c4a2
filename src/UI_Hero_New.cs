/*
 * Picks the badge sprite by the HeroNewType's numeric value, keeps the current sprite when
 * TypeSprites has none at that index, and closes its dialog when the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Zallevex.Common;

public class UI_Hero_New : MonoBehaviour
{
    [SerializeField] private List<Sprite> TypeSprites;
    [SerializeField] private Image image;
    public void SetNewType(HeroNewType type)
    {
        int i = (byte)type;
        if (TypeSprites.Count > i && TypeSprites[i] != null)
        {
            image.sprite = TypeSprites[i];
        }
    }
    public void OnAnimationEnd()
    {
        GetComponent<UIDialog>().OnClosing();
    }
}
