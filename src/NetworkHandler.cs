using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Every server call. Each Send* coroutine posts a route and its form fields to its server and
/// hands the JSON answer, a JObject, to the callback; a failed connection hands
/// {"result": 0}, which every caller reads as a failure. The login answer's session cookie is
/// kept in CookieStr and sent with every later request.
/// All servers (login, game, gym, guild, world boss, patch, announcement) answer at ServerURL:
/// GAME_SERVER_URL when set, else http://127.0.0.1:8080/. LoginServerIp is the one address
/// that may be set apart from it (Login.InitLoginServerIp, for the servers it lists).
/// </summary>
public static class NetworkHandler
{
    public delegate void NetworkRequestDelegate(object res);

    public delegate void AnnouncementDelegate(bool error, string text);

    const string DefaultServerURL = "http://127.0.0.1:8080/";

    public static string CookieStr = string.Empty;

    static string mLoginServerIp;
    static string mAnnouncementPage = string.Empty;

    /// <summary>
    /// Read on each request, so a changed setting takes effect at once.
    /// </summary>
    public static string ServerURL
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            return string.IsNullOrEmpty(url) ? DefaultServerURL : url;
        }
    }

    public static string LoginServerIp
    {
        get { return mLoginServerIp ?? ServerURL; }
        set { mLoginServerIp = value; }
    }

    public static string PatchServerIp
    {
        get { return ServerURL; }
    }

    public static string BillingServerIp
    {
        get { return ServerURL; }
    }

    public static string APKPatchServerIp
    {
        get { return ServerURL; }
    }

    /// <summary>
    /// Login hands the news page's full address; the page is read from ServerURL.
    /// </summary>
    public static string AnnouncementServerURL
    {
        get { return ServerURL + mAnnouncementPage; }
        set { mAnnouncementPage = new Uri(value).AbsolutePath.TrimStart('/'); }
    }

    #region Login server
    /// <summary>
    /// Keeps the session cookie the answer sets.
    /// </summary>
    public static IEnumerator SendLoginRequest(string route, Dictionary<string, string> parameters, NetworkRequestDelegate cb)
    {
        return Post(LoginServerIp, route, parameters, cb, true);
    }

    public static IEnumerator SendRegisterRequest(string route, Dictionary<string, string> parameters, NetworkRequestDelegate cb)
    {
        return Post(LoginServerIp, route, parameters, cb, false);
    }
    #endregion

    #region Game server
    public static IEnumerator SendWebRequest(string route, NetworkRequestDelegate cb)
    {
        return Post(ServerURL, route, null, cb, false);
    }

    /// <summary>
    /// serverUrl names another server (a stop's message board); every server answers at
    /// ServerURL here, so the route goes there.
    /// </summary>
    public static IEnumerator SendWebRequest(string route, Dictionary<string, string> parameters, NetworkRequestDelegate cb, string serverUrl = null)
    {
        return Post(ServerURL, route, parameters, cb, false);
    }

    public static IEnumerator SendWorldBossWebRequest(string route, NetworkRequestDelegate cb)
    {
        return Post(ServerURL, route, null, cb, false);
    }

    public static IEnumerator SendGuildWebRequest(string route, NetworkRequestDelegate cb)
    {
        return Post(ServerURL, route, null, cb, false);
    }

    public static IEnumerator SendGuildWebRequest(string route, Dictionary<string, string> parameters, NetworkRequestDelegate cb)
    {
        return Post(ServerURL, route, parameters, cb, false);
    }
    #endregion

    #region Gym server
    /// <summary>
    /// Enters the gym server of the gym: on result 1 the player is in it until "gym/leave-gym"
    /// (GameInfo.OnGymLogoutCB), and the gym's data is ready there, which the local player is told
    /// when the log-in is its own gym entry (cb is its callback); the market's and MyGym's log-ins
    /// are not, so they open no gym window.
    /// </summary>
    public static IEnumerator SendGymLoginRequest(string route, int gymId, Dictionary<string, string> parameters, NetworkRequestDelegate cb)
    {
        return Post(ServerURL, route, GymForm(gymId, parameters), (object res) =>
        {
            if ((int)((JObject)res)["result"] == 1)
            {
                GameInfo.gIsInGymServer = true;
                if (GameInfo.gLocalPlayer != null && cb != null && cb.Target == (object)GameInfo.gLocalPlayer)
                {
                    GameInfo.gLocalPlayer.OnGetGymInfo();
                }
            }
            if (cb != null)
            {
                cb(res);
            }
        }, false);
    }

    public static IEnumerator SendGymRequest(string route, int gymId, NetworkRequestDelegate cb)
    {
        return Post(ServerURL, route, GymForm(gymId, null), cb, false);
    }

    public static IEnumerator SendGymRequest(string route, int gymId, Dictionary<string, string> parameters = null, NetworkRequestDelegate cb = null)
    {
        return Post(ServerURL, route, GymForm(gymId, parameters), cb, false);
    }

    /// <summary>
    /// The gym's id goes with every gym request as "gymid"; the caller's fields are copied, as
    /// callers reuse their dictionary.
    /// </summary>
    static Dictionary<string, string> GymForm(int gymId, Dictionary<string, string> parameters)
    {
        Dictionary<string, string> form = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
        form["gymid"] = gymId.ToString();
        return form;
    }
    #endregion

    #region Announcement and images
    public static IEnumerator GetServerAnnouncement(AnnouncementDelegate cb)
    {
        UnityWebRequest www = UnityWebRequest.Get(AnnouncementServerURL);
        www.Send();
        while (!www.isDone)
        {
            yield return null;
        }

        if (www.isError)
        {
            Debug.LogWarningFormat("[NetworkHandler] announcement: {0}", www.error);
            cb(true, www.error);
        }
        else
        {
            cb(false, www.downloadHandler.text);
        }
    }

    /// <summary>
    /// Reads a picture from the patch server; the callback runs only when one arrives.
    /// </summary>
    public static IEnumerator GetImage(string url, Action<Texture2D> cb)
    {
        UnityWebRequest www = UnityWebRequest.Get(PatchServerIp + url);
        www.Send();
        while (!www.isDone)
        {
            yield return null;
        }

        if (www.isError)
        {
            Debug.LogWarningFormat("[NetworkHandler] image {0}: {1}", url, www.error);
        }
        else
        {
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(www.downloadHandler.data);
            cb(texture);
        }
    }
    #endregion

    static IEnumerator Post(string server, string route, Dictionary<string, string> parameters, NetworkRequestDelegate cb, bool keepCookie)
    {
        string url = server.TrimEnd('/') + "/" + route;
        UnityWebRequest www = UnityWebRequest.Post(url, parameters ?? new Dictionary<string, string>());
        if (!string.IsNullOrEmpty(CookieStr))
        {
            www.SetRequestHeader("Cookie", CookieStr);
        }
        www.Send();
        while (!www.isDone)
        {
            yield return null;
        }

        JObject res;
        if (www.isError)
        {
            Debug.LogWarningFormat("[NetworkHandler] {0}: {1}", route, www.error);
            res = new JObject(new JProperty("result", 0));
        }
        else
        {
            if (keepCookie)
            {
                string cookie = www.GetResponseHeader("Set-Cookie");
                if (!string.IsNullOrEmpty(cookie))
                {
                    CookieStr = cookie.Split(';')[0];
                }
            }
            res = JObject.Parse(www.downloadHandler.text);
        }

        if (cb != null)
        {
            cb(res);
        }
    }
}
