/*
 * Shows a given long description in its connected Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ViewLuckyPick : MonoBehaviour
{
    public Text longDescriptionText;

    public void Init(string longDescription)
    {
        longDescriptionText.text = longDescription;
    }
}
