/*
 * Shows a family emblem: an icon sprite, a tint for it, a tint for its border and, when given, a
 * level label. The id-based Init overloads look up the icon name and two color strings through
 * FamilyRepo and pass them to the private setters. InitWithRawData parses a bracketed id triple
 * before that, and UpdateLevel changes only the label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_FamilyIcon : MonoBehaviour
{
    [SerializeField]
    private Image Icon;

    [SerializeField]
    private Image IconBorder;

    [SerializeField]
    private Text Level;

    public UI_FamilyIcon()
    {

    }

    /// <summary>
    /// Sets only the sprite; both tints and the level label keep their current values.
    /// </summary>
    public void Init(string iconname)
    {
        SetIcon(iconname);
    }

    public void Init(int iconid, int iconcolorid, int bordercolorid, int level)
    {
        string icon = Zallevex.Repository.FamilyRepo.GetFamilyIconById(iconid);
        string iconcolor = Zallevex.Repository.FamilyRepo.GetFamilyIconColorById(iconcolorid);
        string bordercolor = Zallevex.Repository.FamilyRepo.GetFamilyBorderColorById(bordercolorid);

        SetIcon(icon);
        SetIconColor(iconcolor);
        SetBorderColor(bordercolor);
        Level.text = level.ToString();
    }

    /// <summary>
    /// Does the same lookups as the four-argument overload but leaves the level label as it is.
    /// </summary>
    public void Init(int iconid, int iconcolorid, int bordercolorid)
    {
        string icon = Zallevex.Repository.FamilyRepo.GetFamilyIconById(iconid);
        string iconcolor = Zallevex.Repository.FamilyRepo.GetFamilyIconColorById(iconcolorid);
        string bordercolor = Zallevex.Repository.FamilyRepo.GetFamilyBorderColorById(bordercolorid);

        SetIcon(icon);
        SetIconColor(iconcolor);
        SetBorderColor(bordercolor);
    }

    /// <summary>
    /// Brackets become spaces and the rest is split on commas; Convert.ToInt32 accepts the leftover
    /// leading or trailing spaces, so "[3,5,7]" gives ids 3, 5 and 7. Any part count other than
    /// three falls back to ids 1, 1, 1, while a non-numeric part makes Convert.ToInt32 throw
    /// FormatException.
    /// </summary>
    public void InitWithRawData(string raw, int level)
    {
        string unbracketed = raw.Replace('[', ' ');
        unbracketed = unbracketed.Replace(']', ' ');

        string[] res = unbracketed.Split(',');
        if (res.Length == 3)
        {
            Init(System.Convert.ToInt32(res[0]), System.Convert.ToInt32(res[1]), System.Convert.ToInt32(res[2]), level);
        }
        else
        {
            Init(1, 1, 1, level);
        }
    }

    public void UpdateLevel(int level)
    {
        Level.text = level.ToString();
    }

    private void SetIcon(string iconname)
    {
        Icon.sprite = ClientUtils.LoadFamilyIcon(iconname);
    }

    private void SetIconColor(string colorstring)
    {
        Color co;
        // Colors are read in the HTML forms that ColorUtility accepts, such as "#RRGGBB" or a
        // color name.
        ColorUtility.TryParseHtmlString(colorstring, out co);
        Icon.color = co;
    }

    private void SetBorderColor(string colorstring)
    {
        Color co;
        ColorUtility.TryParseHtmlString(colorstring, out co);
        IconBorder.color = co;
    }
}
