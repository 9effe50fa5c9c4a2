using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Runs the sign-in flows of the Login screen: Google (the platform's social sign-in), Facebook,
/// guest (this device's unique id) and the game's own accounts. Each one records the account in
/// LoginData and sends "users/login" with the login type, the unique id and its credentials
/// through Login.SendLoginRequest; a failed service sign-in goes back to Login.
/// </summary>
public class LoginController : MonoSingleton<LoginController>
{
    const string LoginRoute = "users/login";

    // Key of the saved password; each save draws a new IV.
    static readonly byte[] PasswordKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("LoginData.Password"));

    static readonly List<string> Permissions = new List<string>() { "public_profile", "email", "user_friends" };

    Login mLogin;

    public void OnLoginEnabled(Login ui)
    {
        mLogin = ui;
    }

    public void OnLoginDestroyed()
    {
        mLogin = null;
    }

    public void OnClickedGoogleLogin()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (mLogin == null)
            {
                return;
            }
            if (!success)
            {
                mLogin.OnGoogleLogInFailed();
                return;
            }
            LoginData.Instance.Username = Social.localUser.id;
            SendLogin(LoginType.Google, new Dictionary<string, string>() { { "id", Social.localUser.id } });
        });
    }

    public void OnClickedFacebookLogin()
    {
        if (FB.IsInitialized)
        {
            FacebookLogin();
        }
        else
        {
            FB.Init(FacebookLogin);
        }
    }

    public void OnClickedGuestLogin()
    {
        LoginData.Instance.Username = GetUniqueId();
        SendLogin(LoginType.Guest, new Dictionary<string, string>());
    }

    public void OnClickedOfficialLogin(string user, string password)
    {
        LoginData data = LoginData.Instance;
        data.Username = user;
        data.Password = EncryptPass(password);
        SendLogin(LoginType.Official, new Dictionary<string, string>() { { "account", user }, { "password", password } });
    }

    /// <summary>
    /// The saved password in clear; empty when none is saved.
    /// </summary>
    public string DecryptPass()
    {
        LoginData data = LoginData.Instance;
        if (string.IsNullOrEmpty(data.Password))
        {
            return string.Empty;
        }
        using (Aes aes = Aes.Create())
        {
            aes.Key = PasswordKey;
            aes.IV = Convert.FromBase64String(data.IV);
            byte[] cipher = Convert.FromBase64String(data.Password);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
        }
    }

    string EncryptPass(string password)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = PasswordKey;
            aes.GenerateIV();
            LoginData.Instance.IV = Convert.ToBase64String(aes.IV);
            byte[] plain = Encoding.UTF8.GetBytes(password);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    void FacebookLogin()
    {
        FB.LogInWithReadPermissions(Permissions, (ILoginResult result) =>
        {
            if (mLogin == null)
            {
                return;
            }
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
            {
                mLogin.OnFBLogInFailed();
                return;
            }
            LoginData.Instance.Username = result.AccessToken.UserId;
            SendLogin(LoginType.Facebook, new Dictionary<string, string>() { { "token", result.AccessToken.TokenString } });
        });
    }

    /// <summary>
    /// The device's id, made once and kept in LoginData.
    /// </summary>
    string GetUniqueId()
    {
        if (string.IsNullOrEmpty(LoginData.Instance.UniqueId))
        {
            LoginData.Instance.UniqueId = Guid.NewGuid().ToString();
        }
        return LoginData.Instance.UniqueId;
    }

    void SendLogin(LoginType type, Dictionary<string, string> parameters)
    {
        LoginData.Instance.Logintype = (int)type;
        parameters["type"] = ((int)type).ToString();
        parameters["uniqueid"] = GetUniqueId();
        mLogin.SendLoginRequest(LoginRoute, parameters);
    }
}
