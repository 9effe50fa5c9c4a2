/*
 * Fills the after-fight score board from a crystal fight result. On close, it shuts the window
 * first and then runs the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

/// <summary>
/// Score board window after a fight.
/// </summary>
public class WinLoseInit : MonoBehaviour
{
    public GameObject Win;
    public GameObject Lose;
    public Text Text_Time;
    public Text Text_DamageDealt;
    public Text Text_DamageTaken;
    public Text Text_FamilyEnergy;
    public Text Text_FamilyPoint;
    public Text Text_HonorPoint;
    public Button Button_Close;

    Action onClose;

    public void InitCrystalFightResult(CrystalFightScoreBoard result, Action onClose)
    {
        this.onClose = onClose;

        // Exactly one of Win and Lose is shown, chosen by result.win.
        Win.SetActive(result.win);
        Lose.SetActive(!result.win);
        Text_Time.text = GUILocalizationRepo.GetLocalizedTimeString(result.time_elapsed);
        // Damage dealt is shown with one decimal, so 12.34 shows as "12.3".
        Text_DamageDealt.text = result.damage_dealt.ToString("0.0");
        Text_DamageTaken.text = result.damage_taken.ToString();
        Text_FamilyEnergy.text = result.familyEnergy.ToString();
        Text_FamilyPoint.text = result.familyPoint.ToString();
        Text_HonorPoint.text = result.honorPoint.ToString();

        // Removing old listeners first keeps a reused window from running OnClickClose once for
        // each earlier Init.
        Button_Close.onClick.RemoveAllListeners();
        Button_Close.onClick.AddListener(OnClickClose);
    }

    /// <summary>
    /// Closes the score board, then lets the fight close itself.
    /// </summary>
    public void OnClickClose()
    {
        GetComponent<UIWindow>().closeButton.onClick.Invoke();
        // With a null onClose only the window closes.
        if (onClose != null)
        {
            onClose();
        }
    }
}
