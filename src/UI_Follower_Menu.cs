/*
 * Pops up a toggle for replacing the player model with the follower, and hides itself once the
 * player changes the toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Follower_Menu : MonoBehaviour
{
    public Toggle Replace;

    private bool mEnableToggle;

    public void Show(bool replace)
    {
        // Setting isOn raises the toggle's value-changed event, so this flag keeps that
        // programmatic change from reaching OnToggleReplace.
        mEnableToggle = false;
        gameObject.SetActive(true);
        Replace.isOn = replace;
        mEnableToggle = true;
    }

    public void OnToggleReplace(bool ison)
    {
        if (mEnableToggle)
        {
            UIManager.GetWindowGameObject(WindowTypes.Follower).GetComponent<UI_Follower_Detail>().ReplacePlayerModel(ison);
            gameObject.SetActive(false);
        }
    }
}
