using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zallevex.Common.Entities;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Game-wide state: the player, the local player on the map, the map controller, the caches
/// filled while loading, the version settings and which server the player is in; and the moves
/// between those states (sign-out, entering and leaving a guild or gym server).
/// </summary>
public static class GameInfo
{
    public static PlayerInfo gPlayerInfo;
    public static PlayerGhost gLocalPlayer;
    public static ClientCombat gCombat;
    public static LocationManager gLocationManager;
    public static TradingInfo_MyHero gTradingHeroInfo;
    public static HeroDex gHeroDex;
    public static ShopItemList gShopItemList;
    public static NearestWorldBossData gWorldBossData;
    public static GameVersion GameVersion;

    // While in a gym or guild server, requests to the game server are held back.
    public static bool gIsInGymServer;
    public static bool gIsInGuildSever;
    public static bool gInGuildBaseMode;
    public static bool gIsFIGHTDebugging;

    public static string gMalePrefabPath = "Models_avatar_prefabs/prefab_avatar_male.prefab";
    public static string gFemalePrefabPath = "Models_avatar_prefabs/prefab_avatar_female.prefab";

    public static string Language;

    /// <summary>
    /// Ends the session and goes back to the sign-in screen, which then waits for the player
    /// instead of signing in again by itself.
    /// </summary>
    public static void Logout()
    {
        NetworkHandler.CookieStr = string.Empty;
        gIsInGymServer = false;
        gIsInGuildSever = false;
        gInGuildBaseMode = false;
        LoginData.Instance.SetLogout(true);
        LoginData.Instance.SerializeToFile(string.Format("{0}/{1}", Application.persistentDataPath, "LoginData.json"));
        MonoSingleton<GameLoader>.Instance.StopLoading();
        MonoSingleton<SceneLoader>.Instance.GoToSceneType(SceneLoader.SceneType.Login);
    }

    public static bool CanSendToGameServer()
    {
        return !gIsInGymServer && !gIsInGuildSever;
    }

    /// <summary>
    /// A tap on the map moves the player only while no window covers the map.
    /// </summary>
    public static bool IsValidClickMove(Vector3 worldPoint)
    {
        return UIManager.GetOpenedWindows().Count == 0;
    }

    public static void RefreshSightness()
    {
        if (gCombat)
        {
            gCombat.mEntitySystem.RefreshSightness();
        }
    }

    /// <summary>
    /// Every server answers at one address here, so switching to the guild server only marks
    /// the player as in it.
    /// </summary>
    public static void ChangeGuildServer(int guildId, Action onSwitched)
    {
        Debug.LogFormat("[GameInfo] guild server {0}", guildId);
        gIsInGuildSever = true;
        if (onSwitched != null)
        {
            onSwitched();
        }
    }

    /// <summary>
    /// Answer to "gym/leave-gym": result 1 is back in the game server; otherwise, still in the
    /// gym server, the session cannot go on.
    /// </summary>
    public static void OnGymLogoutCB(object result)
    {
        if ((int)((JObject)result)["result"] == 1)
        {
            gIsInGymServer = false;
            UIManager.StopHourglass();
        }
        else if (gIsInGymServer)
        {
            Logout();
        }
    }

    /// <summary>
    /// Answer to "guild/leave-guild", as OnGymLogoutCB for the guild server.
    /// </summary>
    public static void OnLeaveGuildCB(object result)
    {
        if ((int)((JObject)result)["result"] == 1)
        {
            gIsInGuildSever = false;
            gInGuildBaseMode = false;
            UIManager.StopHourglass();
        }
        else if (gIsInGuildSever)
        {
            Logout();
        }
    }
}
