using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Price and password dialog. Selling lets the player type both; buying shows the listed price and
/// asks for the password only when the listing has one. Confirm passes (password, diamond) on.
/// </summary>
public class UI_DialogInputPrice : MonoBehaviour
{
    [SerializeField]
    private InputField priceInput;

    [SerializeField]
    private InputField passwordInput;

    [SerializeField]
    private GameObject passwordGroup;

    private Action<string, int> onConfirm;

    public void SetupSell(Action<string, int> mOnConfirm)
    {
        onConfirm = mOnConfirm;
        priceInput.text = string.Empty;
        priceInput.interactable = true;
        passwordInput.text = string.Empty;
        passwordGroup.SetActive(true);
    }

    public void SetupBuy(int diamond, bool hasPassword, Action<string, int> mOnConfirm)
    {
        onConfirm = mOnConfirm;
        priceInput.text = diamond.ToString();
        priceInput.interactable = false;
        passwordInput.text = string.Empty;
        passwordGroup.SetActive(hasPassword);
    }

    public void OnConfirmPress()
    {
        // An empty or non-numeric price is passed on as 0.
        int diamond;
        int.TryParse(priceInput.text, out diamond);
        if (onConfirm != null)
            onConfirm(passwordInput.text, diamond);
    }

    public void OnCancelPress()
    {
        UIManager.CloseDialog(WindowTypes.Dialog_InputPrice);
    }
}
