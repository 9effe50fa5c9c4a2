using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens, finds and closes the windows and dialogs named by WindowTypes, and shows the system
/// message, the yes/no and OK dialogs and the hourglass. A window is built once, as its prefab
/// would be: a root named after its type under the "UI" object, carrying the components listed
/// in WindowComponents. Closing hides it; GetWindowGameObject builds a window hidden when it
/// does not exist yet, so callers always get its root.
/// </summary>
public static class UIManager
{
    /// <summary>
    /// Stands in for the window prefabs: the frame first, then the window's own scripts.
    /// </summary>
    static readonly Dictionary<WindowTypes, Type[]> WindowComponents = new Dictionary<WindowTypes, Type[]>
    {
        { WindowTypes.MainMenu, new[] { typeof(UIWindow) } },
        { WindowTypes.Profile, new[] { typeof(UIWindow), typeof(UI_Profile) } },
        { WindowTypes.Heroes, new[] { typeof(UIWindow), typeof(UI_HeroToggle), typeof(Play_HeroHatch) } },
        { WindowTypes.HeroDetail, new[] { typeof(UIWindow), typeof(UI_Hero_Detail) } },
        { WindowTypes.HeroDexDetail, new[] { typeof(UIWindow), typeof(UI_HeroDexDetail) } },
        { WindowTypes.HeroCatch, new[] { typeof(UICatchWindow), typeof(CatchCore) } },
        { WindowTypes.HeroStop, new[] { typeof(UIWindow), typeof(UI_Stop) } },
        { WindowTypes.Items, new[] { typeof(UIWindow), typeof(UI_Items_Toggle) } },
        { WindowTypes.UseItem, new[] { typeof(UIWindow), typeof(UI_UseItem) } },
        { WindowTypes.Shop, new[] { typeof(UIWindow), typeof(UI_Shop) } },
        { WindowTypes.Trading, new[] { typeof(UIWindow), typeof(UI_Trading) } },
        { WindowTypes.TradingDetail, new[] { typeof(UIWindow), typeof(UI_TradingDetail) } },
        { WindowTypes.Gym, new[] { typeof(UIWindow), typeof(UI_Gym) } },
        { WindowTypes.MasterGym, new[] { typeof(UIWindow), typeof(UI_MasterGym) } },
        { WindowTypes.GymScoreBoard, new[] { typeof(UIWindow), typeof(WinLoseInit) } },
        { WindowTypes.Family, new[] { typeof(UIWindow), typeof(UI_Family) } },
        { WindowTypes.FamilyBossFight, new[] { typeof(UIWindow), typeof(BossFIGHTStarter) } },
        { WindowTypes.CrystalFight, new[] { typeof(UIWindow), typeof(CrystalFIGHTStarter) } },
        { WindowTypes.Follower, new[] { typeof(UIWindow), typeof(UI_Follower_Detail) } },
        { WindowTypes.FollowerAr, new[] { typeof(UIWindow), typeof(UI_FollowerAR) } },
        { WindowTypes.PetPick, new[] { typeof(UIWindow), typeof(UI_Follower_PetPick) } },
        { WindowTypes.Leaderboard, new[] { typeof(UIWindow), typeof(UI_Leaderboard) } },
        { WindowTypes.Redeem, new[] { typeof(UIWindow) } },
        { WindowTypes.MyGym, new[] { typeof(UIWindow), typeof(UI_MyGym) } },
        { WindowTypes.AchievementCommon, new[] { typeof(UIWindow), typeof(UI_AchievementCommon) } },
        { WindowTypes.DailyLogin, new[] { typeof(UIWindow), typeof(UI_DailyLogin) } },
        { WindowTypes.FamilyCandy, new[] { typeof(UIDialog), typeof(UI_FamilyCandy) } },
        { WindowTypes.Summon, new[] { typeof(UIWindow), typeof(Animator), typeof(UI_Summon) } },
        { WindowTypes.WorldBoss, new[] { typeof(UIWindow), typeof(UI_WorldBoss) } },
        { WindowTypes.ScreenShot, new[] { typeof(UIWindow), typeof(ScreenShotWindow) } },
        { WindowTypes.Settings, new[] { typeof(UIDialog), typeof(UI_Settings) } },
        { WindowTypes.DialogStart, new[] { typeof(UIDialog), typeof(UI_HeroSort_Dialog) } },
        { WindowTypes.Dialog_BindAccount, new[] { typeof(UIDialog) } },
        { WindowTypes.Dialog_DailyQuest, new[] { typeof(UIDialog), typeof(UI_DailyQuest) } },
        { WindowTypes.Dialog_FollowerExplore, new[] { typeof(UIDialog), typeof(UI_Follower_Explore) } },
        { WindowTypes.Dialog_FollowerPowerUp, new[] { typeof(UIDialog), typeof(UI_Follower_Feed) } },
        { WindowTypes.Dialog_HeroEggIncubate, new[] { typeof(UIDialog), typeof(UI_HeroEggIncubate_Dialog) } },
        { WindowTypes.Dialog_InputPrice, new[] { typeof(UIDialog), typeof(UI_DialogInputPrice) } },
        { WindowTypes.Dialog_Mail, new[] { typeof(UIDialog), typeof(UI_Mail) } },
        { WindowTypes.Dialog_Reward, new[] { typeof(UIDialog), typeof(UI_RewardDialog) } },
        { WindowTypes.Dialog_ShopDetail, new[] { typeof(UIDialog), typeof(UI_ShopDetail) } },
        { WindowTypes.Dialog_Sightings, new[] { typeof(UIDialog), typeof(UI_SightingDialog) } },
        { WindowTypes.Dialog_SystemMessage, new[] { typeof(UIDialog), typeof(UI_OkDialog) } },
        { WindowTypes.Dialog_TradingMessage, new[] { typeof(UIDialog), typeof(UI_TradingMessage) } },
        { WindowTypes.Dialog_YesNo, new[] { typeof(UIDialog), typeof(UI_YesNoDialog) } },
        { WindowTypes.Dialog_Ok, new[] { typeof(UIDialog), typeof(UI_OkDialog) } },
        { WindowTypes.UseLuckyPickDialog, new[] { typeof(UIDialog), typeof(UI_UseLuckyPickDialog) } },
    };

    /// <summary>
    /// What a prefab holds that blank placeholders cannot give (two parts that are one object, a
    /// part's reference to another, parts it keeps hidden); the host sets it as Unity loads the
    /// prefab.
    /// </summary>
    public static Action<WindowTypes, GameObject> PrefabLinks;

    static GameObject mRoot;
    static readonly Dictionary<WindowTypes, GameObject> mWindows = new Dictionary<WindowTypes, GameObject>();
    static UI_Hourglass mHourglass;
    static bool mPriorityMessage;

    /// <summary>
    /// The map HUD; it registers itself when it wakes and stays null until then.
    /// </summary>
    public static UIHud UIHud { get; set; }

    public static void OpenWindow(WindowTypes type, Action<GameObject> onOpened = null)
    {
        Open(type, onOpened);
    }

    public static void OpenDialog(WindowTypes type, Action<GameObject> onOpened = null)
    {
        Open(type, onOpened);
    }

    public static void CloseDialog(WindowTypes type)
    {
        GameObject window;
        if (mWindows.TryGetValue(type, out window) && window != null)
        {
            window.GetComponent<UIWindow>().OnClosing();
        }
    }

    /// <summary>
    /// Windows belong to the scene they were built in; one destroyed with its scene is built
    /// again, hidden.
    /// </summary>
    public static GameObject GetWindowGameObject(WindowTypes type)
    {
        GameObject window;
        if (!mWindows.TryGetValue(type, out window) || window == null)
        {
            window = CreateWindow(type);
            mWindows[type] = window;
        }
        return window;
    }

    public static BaseWindowBehaviour GetWindowBehaviour(WindowTypes type)
    {
        return GetWindowGameObject(type).GetComponent<BaseWindowBehaviour>();
    }

    public static List<UIWindow> GetOpenedWindows()
    {
        List<UIWindow> opened = new List<UIWindow>();
        foreach (GameObject window in mWindows.Values)
        {
            if (window != null && window.activeSelf)
            {
                opened.Add(window.GetComponent<UIWindow>());
            }
        }
        return opened;
    }

    /// <summary>
    /// A priority message stays up until it is closed: ordinary messages sent meanwhile are
    /// dropped. Any message replaces an ordinary one.
    /// </summary>
    public static void ShowSystemMessage(string message, bool isPriorityMessage = false)
    {
        GameObject window = GetWindowGameObject(WindowTypes.Dialog_SystemMessage);
        if (window.activeSelf && mPriorityMessage && !isPriorityMessage)
        {
            Debug.LogFormat("[UIManager] message dropped: {0}", message);
            return;
        }
        mPriorityMessage = isPriorityMessage;
        Open(WindowTypes.Dialog_SystemMessage, (GameObject dialog) =>
        {
            dialog.GetComponent<UI_OkDialog>().Init(message, null);
        });
    }

    public static void OpenYesNoDialog(string message, Action onYes, Action onNo = null, Action<bool> onToggle = null)
    {
        Open(WindowTypes.Dialog_YesNo, (GameObject dialog) =>
        {
            dialog.GetComponent<UI_YesNoDialog>().Init(message, onYes, onNo, onToggle);
        });
    }

    public static void OpenOkDialog(string message, Action onOk = null)
    {
        Open(WindowTypes.Dialog_Ok, (GameObject dialog) =>
        {
            dialog.GetComponent<UI_OkDialog>().Init(message, onOk);
        });
    }

    /// <summary>
    /// Same parameters as UI_Hourglass.Show: a duration of 0 or less never times out.
    /// </summary>
    public static void StartHourglass(float duration = 10f, bool tickToLogin = false, Action timeoutCallback = null, bool showTimeout = true)
    {
        GetHourglass().Show(duration, tickToLogin, timeoutCallback, showTimeout);
    }

    /// <summary>
    /// The Hourglass_Out clip ends by hiding the hourglass; it is hidden here at once all the same,
    /// which also ends its countdown.
    /// </summary>
    public static void StopHourglass()
    {
        UI_Hourglass hourglass = GetHourglass();
        hourglass.Stop();
        hourglass.gameObject.SetActive(false);
    }

    /// <summary>
    /// A hidden window is shown and gets OnOpenWindow then OnWindowShow; one already shown is
    /// brought to the front and gets OnWindowShow only. The callback runs last.
    /// </summary>
    static void Open(WindowTypes type, Action<GameObject> onOpened)
    {
        GameObject window = GetWindowGameObject(type);
        bool wasShown = window.activeSelf;

        window.transform.SetAsLastSibling();
        window.SetActive(true);
        foreach (BaseWindowBehaviour behaviour in window.GetComponents<BaseWindowBehaviour>())
        {
            if (!wasShown)
            {
                behaviour.OnOpenWindow();
            }
            behaviour.OnWindowShow();
        }

        if (onOpened != null)
        {
            onOpened(window);
        }
    }

    /// <summary>
    /// The root is made inactive before its components are added, so they wake when the window
    /// is first shown, as a prefab instantiated inactive would.
    /// </summary>
    static GameObject CreateWindow(WindowTypes type)
    {
        GameObject window = new GameObject(type.ToString());
        window.SetActive(false);
        window.transform.SetParent(GetRoot().transform, false);
        foreach (Type component in WindowComponents[type])
        {
            window.AddComponent(component);
        }
        if (PrefabLinks != null)
        {
            PrefabLinks(type, window);
        }
        return window;
    }

    static UI_Hourglass GetHourglass()
    {
        if (mHourglass == null)
        {
            GameObject go = new GameObject("Hourglass");
            go.SetActive(false);
            go.transform.SetParent(GetRoot().transform, false);
            go.AddComponent<Animator>();
            mHourglass = go.AddComponent<UI_Hourglass>();
        }
        mHourglass.transform.SetAsLastSibling();
        return mHourglass;
    }

    static GameObject GetRoot()
    {
        if (mRoot == null)
        {
            mRoot = new GameObject("UI");
        }
        return mRoot;
    }
}
