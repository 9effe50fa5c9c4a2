using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Build settings (Resources/GameVersion): installed version, store, login server and asset
/// cache size, plus the server and asset bundle versions the login answer gives.
/// </summary>
public class GameVersion : ScriptableObject
{
    public string installerVersion;
    public ClientPlatform clientPlatform;
    public LoginServerIp loginServerIp;
    // Megabytes.
    public int assetCachingSize;
    // 0 = the server's asset bundle version, 1 and 2 = the fixed "Test1" and "Test2" folders.
    public int usingVersion;

    [NonSerialized]
    public string ServerVersion;
    [NonSerialized]
    public string ServerAssetbundleVersion;

    /// <summary>
    /// The login server gives its version; the installed build must match it exactly.
    /// </summary>
    public bool IsSameInstallerVersion(string serverVer)
    {
        return installerVersion == serverVer;
    }

    public void SetServerVersion(string ver, string asset)
    {
        ServerVersion = ver;
        ServerAssetbundleVersion = asset;
    }

    public void UpdateAssetCachingSize(int mb)
    {
        assetCachingSize = mb;
    }

    public int GetAssetCachingSize()
    {
        return assetCachingSize;
    }

    /// <summary>
    /// Hands the version to show on the sign-in screen.
    /// </summary>
    public IEnumerator GetVersionForLogin(Action<string> onVersion)
    {
        yield return null;
        onVersion(GetVersion());
    }

    public LoginServerIp GetLoginServerIp()
    {
        return loginServerIp;
    }

    public ClientPlatform GetClientPlatform()
    {
        return clientPlatform;
    }

    public string GetVersion()
    {
        return installerVersion;
    }
}
