/*
 * Settings window that mirrors the stored game settings into its toggles and writes each toggle
 * change back. On every open, Initialize sets each toggle through SetToggle, which detaches the
 * change handlers so loading values does not fire them. Each Toggle handler stores the new value,
 * persists it with Serialize and applies its effect, such as resolution, music or guild line
 * display. Guild sight depends on the guild help line: switching the help line off also switches
 * sight off, and inside guild base mode both are forced on. Show Tips closes this dialog and sets
 * a flag so that OnCloseWindow also closes the main menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_Settings : BaseWindowBehaviour
{
    public Toggle toggleHD;
    public Toggle toggleMusic;
    public Toggle toggleSFX;
    public Toggle toggleVibration;
    public Toggle toggleBatterySaver;
    public Toggle toggleStopConfirmation;
    public Toggle toggleShowFlagLine;
    public Toggle toggleGuildSightLine;
    public Toggle toggleWorldBossNotification;
    public Text versionNumText;
    public GameObject textObject;
    public Text scrollText;
    public GameObject redeemSettingObj;
    public Button buttonBindAccount;
    /// <summary>
    /// Set by OnClickShowTips and cleared in OnCloseWindow before use, so the main menu is closed
    /// only once per request.
    /// </summary>
    private bool closeMainMenu;

    private void Start()
    {
    }

    public override void OnOpenWindow()
    {
        Initialize();
    }

    public override void OnCloseWindow()
    {
        if (closeMainMenu)
        {
            // Cleared before invoking the main menu's close button, so a later close of this
            // window does not close the menu again.
            closeMainMenu = false;
            UIManager.GetWindowGameObject(WindowTypes.MainMenu).GetComponent<UIWindow>().closeButton.onClick.Invoke();
        }
    }

    /// <summary>
    /// Reset to false on each open and set true only by OnClickShowTips.
    /// </summary>
    public bool IsShowTips { get; set; }

    private void Initialize()
    {
        IsShowTips = false;

        //Init toggle settings
        SetToggle(toggleHD, GameSettings.HDEnabled);
        SetToggle(toggleMusic, GameSettings.MusicEnabled);
        SetToggle(toggleSFX, GameSettings.SoundFXEnabled);
        SetToggle(toggleVibration, GameSettings.VibrationEnabled);
        SetToggle(toggleBatterySaver, GameSettings.BatterySaverEnabled);
        SetToggle(toggleStopConfirmation, GameSettings.StopConfirmationEnabled);
        SetToggle(toggleShowFlagLine, GameSettings.GuildHelpLineEnabled);
        SetToggle(toggleGuildSightLine, GameSettings.GuildSightEnabled);
        SetToggle(toggleWorldBossNotification, GameSettings.WorldBossNotficationEnabled);

        //Init Version Num
        if (GameInfo.GameVersion != null)
        {
            versionNumText.text = GameInfo.GameVersion.GetVersion();
        }

        //if Guest, cannot bind account
        if (LoginData.Instance.Logintype == (int)LoginType.Guest)
        {
            // Nothing in this class shows the bind button again once it has been hidden.
            buttonBindAccount.gameObject.SetActive(false);
        }
    }

    private void SetToggle(Toggle toggle, bool val)
    {
        //prevent invokeing event callback
        var originalCallback = toggle.onValueChanged;
        // Swapping in an empty event keeps the isOn assignment from running the handlers below,
        // which would serialize settings and restart music or change resolution just from opening
        // the window.
        toggle.onValueChanged = new Toggle.ToggleEvent();

        toggle.isOn = val;

        if (toggle.isOn)
        {
            // Child 0 is shown in the off state and child 1 in the on state.
            toggle.transform.GetChild(0).gameObject.SetActive(false);
            toggle.transform.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            toggle.transform.GetChild(0).gameObject.SetActive(true);
            toggle.transform.GetChild(1).gameObject.SetActive(false);
        }

        // Restoring afterwards matters; skipping it would leave the toggle with no handlers at
        // all.
        toggle.onValueChanged = originalCallback;
    }

    public void ToggleHD()
    {
        GameSettings.SetHDEnabled(toggleHD.isOn);
        GameSettings.Serialize();

        if (GameSettings.HDEnabled)
        {
            Screen.SetResolution(GameSettings.DeviceNativeScreenWidth, GameSettings.DeviceNativeScreenHeight, true);
            TouchManager.SetTouchArea(GameSettings.DeviceNativeScreenWidth, GameSettings.DeviceNativeScreenHeight);
        }
        else
        {
            // Non-HD keeps the aspect ratio at height 1024, with integer math: 1920x1080 gives
            // 1024*1920/1080 = 1820, so 1820x1024.
            Screen.SetResolution(1024 * Screen.width / Screen.height, 1024, true);
            TouchManager.SetTouchArea(1024 * Screen.width / Screen.height, 1024);
        }
    }

    public void ToggleMusic()
    {
        GameSettings.SetMusicEnabled(toggleMusic.isOn);
        GameSettings.Serialize();

        if (GameSettings.MusicEnabled)
        {
            // The music track "world_v2" is always the one faded in here, whatever was playing
            // before.
            Music.Instance.StartFadeInMusic("world_v2", 2f, 2f);
        }
        else
        {
            Music.Instance.StartFadeOutMusic(2);
        }
    }

    public void ToggleSoundFX()
    {
        GameSettings.SetSoundFXEnabled(toggleSFX.isOn);
        GameSettings.Serialize();

        // The stored value is "enabled", so it is negated to get the mute flag.
        SoundFX.Instance.MuteSound(!GameSettings.SoundFXEnabled);
    }

    public void ToggleGuildHelpLine()
    {
        if (GameInfo.gInGuildBaseMode)
        {
            // In guild base mode the toggle is forced back on without firing handlers, and the
            // stored setting is left unchanged.
            SetToggle(toggleShowFlagLine, true);
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_GuildBase_AlwaysShowFlag"));
            return;
        }

        GameSettings.SetGuildHelpLineEnabled(toggleShowFlagLine.isOn);

        if (!toggleShowFlagLine.isOn)
        {
            // Turning the help line off also clears guild sight, both on the toggle and in the
            // stored settings.
            toggleGuildSightLine.isOn = false;
            GameSettings.SetGuildSightEnabled(toggleGuildSightLine.isOn);
        }

        GameSettings.Serialize();

        // Both effects are pushed to the combat entity system with the stored values, so sight
        // follows any change made just above.
        GameInfo.gCombat.mEntitySystem.EnableGuildHelpLines(GameSettings.GuildHelpLineEnabled);
        GameInfo.gCombat.mEntitySystem.EnableGuildSightEfx(GameSettings.GuildSightEnabled);
    }

    public void ToggleGuildSight()
    {
        if (GameInfo.gInGuildBaseMode)
        {
            SetToggle(toggleGuildSightLine, true);
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_GuildBase_AlwaysShowFlag"));
            return;
        }

        // Guild sight is saved only while the help line is on; otherwise the toggle is pushed back
        // off and nothing is stored.
        if (toggleShowFlagLine.isOn)
        {
            GameSettings.SetGuildSightEnabled(toggleGuildSightLine.isOn);
            GameSettings.Serialize();
            GameInfo.gCombat.mEntitySystem.EnableGuildSightEfx(GameSettings.GuildSightEnabled);
        }
        else
        {
            toggleGuildSightLine.isOn = false;
        }
    }

    public void ToggleVibration()
    {
        GameSettings.SetVibrationEnabled(toggleVibration.isOn);
        GameSettings.Serialize();
    }

    public void ToggleBatterySaver()
    {
        GameSettings.SetBatterySaverEnabled(toggleBatterySaver.isOn);
        GameSettings.Serialize();
    }

    public void ToggleStopConfirmation()
    {
        GameSettings.SetStopConfirmationEnabled(toggleStopConfirmation.isOn);
        GameSettings.Serialize();
    }

    public void ToggleWorldBossNotification()
    {
        GameSettings.SetWorldBossNotficationEnabled(toggleWorldBossNotification.isOn);
        GameSettings.Serialize();
    }

    public void OnClickSignOut()
    {
        // Pending notifications and music state are reset before logging out.
        MonoSingleton<IncenseNotification>.Instance.CancelAllNotification();
        MonoSingleton<IncenseNotification>.Instance.Reset();
        Music.Instance.Reset();
        GameInfo.Logout();
    }

    public void OnClickBindAccount()
    {
        UIManager.OpenDialog(WindowTypes.Dialog_BindAccount);
    }

    public void OnClickShowTips()
    {
        IsShowTips = true;
        closeMainMenu = true;
        // Closes this dialog through its own close button; OnCloseWindow then sees closeMainMenu
        // and closes the main menu too.
        base.gameObject.GetComponent<UIDialog>().closeButton.onClick.Invoke();
    }

    public void OnClickHelp()
    {
        // Help, terms and licenses share one scroll panel, so whichever was clicked last replaces
        // the text.
        scrollText.text = GUILocalizationRepo.GetLocalizedString("settings_help_text");
        textObject.SetActive(true);
    }

    public void OnClickTermsOfService()
    {
        scrollText.text = GUILocalizationRepo.GetLocalizedString("settings_terms_text");
        textObject.SetActive(true);
    }

    public void OnClickLicenses()
    {
        scrollText.text = GUILocalizationRepo.GetLocalizedString("settings_licenses_text");
        textObject.SetActive(true);
    }

    public void OnClickRedeem()
    {
        // This window is closed before the redeem window is opened.
        base.gameObject.GetComponent<UIDialog>().closeButton.onClick.Invoke();
        UIManager.OpenWindow(WindowTypes.Redeem);
    }
}
