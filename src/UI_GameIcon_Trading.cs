/*
 * Setup fills the icon, name and CP from the hero's stats and keeps its index and the upload
 * callback. OnPress opens the price dialog in sell mode. Its confirm hands the password, diamond
 * price and hero index to that callback, then closes the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Hero icon of the old sell picker; pressing it asks for price and password, then passes them with
/// the hero index to the upload callback.
/// </summary>
public class UI_GameIcon_Trading : MonoBehaviour
{
    [SerializeField]
    private Image heroIconImg;

    [SerializeField]
    private Text heroNameText;

    [SerializeField]
    private Text cpText;

    [SerializeField]
    private Button iconBtn;

    private int heroIndex;

    private Action<string, int, int> onPressUpload;

    public void Setup(HeroStats hero, int mHeroIndex, Action<string, int, int> mOnPressUpload)
    {
        heroIndex = mHeroIndex;
        onPressUpload = mOnPressUpload;

        heroIconImg.sprite = ClientUtils.LoadHeroIcon(hero.id);
        heroNameText.text = HeroRepo.GetHeroById(hero.id).localizedname;
        cpText.text = hero.cp.ToString();
        // Setup re-enables the button, and DisableBtn turns it off again.
        iconBtn.interactable = true;
    }

    public void DisableBtn()
    {
        iconBtn.interactable = false;
    }

    public void OnPress()
    {
        UIManager.OpenDialog(WindowTypes.Dialog_InputPrice, (GameObject window) =>
        {
            window.GetComponent<UI_DialogInputPrice>().SetupSell((string pass, int diamond) =>
            {
                // The dialog closes even when no callback was given.
                if (onPressUpload != null)
                    onPressUpload(pass, diamond, heroIndex);

                UIManager.CloseDialog(WindowTypes.Dialog_InputPrice);
            });
        });
    }
}
