using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour swatch of the family emblem editor.
/// </summary>
public class UI_FamilyColor : MonoBehaviour
{
    [SerializeField]
    private Image ColorImage;

    /// <summary>
    /// An unparsable colour leaves the swatch fully transparent, as UI_FamilyIcon does.
    /// </summary>
    public void Init(string colorstring)
    {
        Color co;
        ColorUtility.TryParseHtmlString(colorstring, out co);
        ColorImage.color = co;
    }
}
