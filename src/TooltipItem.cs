using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tooltip of an item icon; the icon's owner fills Desciption, and a press shows it in the tooltip
/// text until pressed again.
/// </summary>
public class TooltipItem : MonoBehaviour
{
    public string Desciption;

    [SerializeField]
    private Text TooltipText;

    public void OnClick()
    {
        TooltipText.text = Desciption;
        TooltipText.gameObject.SetActive(!TooltipText.gameObject.activeSelf);
    }
}
