/*
 * Account panel for email and password sign-in and registration. Both buttons first run
 * InputfieldErrorCheck, which requires non-empty fields, an email-shaped account and a password of
 * at least six characters with no spaces. Registration also needs a matching confirmation. Sign-in
 * passes the credentials to LoginController. Registration posts them to the register endpoint, and
 * on success signs in with the same fields. Messages appear in a status text that Update hides
 * after a three-second countdown, and each new message restarts that countdown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class UI_OfficialAccount : MonoBehaviour
{
    [SerializeField]
    Login UILogin;

    [SerializeField]
    [Header("Register")]
    GameObject gameobjRegisterPanel;
    [SerializeField]
    Text txtStatusRegister;
    [SerializeField]
    InputField[] inputfieldRegister;

    [SerializeField]
    [Header("SignIn")]
    GameObject gameobjSignInPanel;
    [SerializeField]
    Text txtStatusSignIn;
    [SerializeField]
    InputField[] inputfieldSignIn;

    /// <summary>
    /// Reused for every register request and cleared first, since Add throws on a key that is
    /// already present.
    /// </summary>
    Dictionary<string, string> parameters = new Dictionary<string, string>();

    /// <summary>
    /// Set inside the Regex.Replace evaluator, which can only return a string, and reset at the
    /// start of each IsValidEmail call.
    /// </summary>
    bool invalid;

    readonly float cooldown = 3.0f;
    float timeLeft;
    bool timerChk;

    void Start()
    {

    }

    private void OnDestroy()
    {
        UILogin = null;
    }

    // Update is called once per frame
    void Update()
    {
        // timeLeft only counts down while a status is showing; at zero, both status texts are
        // hidden and the timer is rearmed for the next message.
        if (timerChk && timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
        }

        if(timerChk && timeLeft <= 0)
        {
            timerChk = false;
            timeLeft = cooldown;
            HideStatus();
        }
    }

    private void OnEnable()
    {
        // Every enable starts on the sign-in panel with no status showing and no countdown
        // running.
        timerChk = false;
        timeLeft = cooldown;
        EnableSignInPanel();
        HideStatus();
    }

    void HideStatus()
    {
        txtStatusRegister.gameObject.SetActive(false);
        txtStatusSignIn.gameObject.SetActive(false);
    }

    public void EnableRegisterPanel()
    {
        gameobjRegisterPanel.SetActive(true);
        gameobjSignInPanel.SetActive(false);
    }

    public void EnableSignInPanel()
    {
        gameobjRegisterPanel.SetActive(false);
        gameobjSignInPanel.SetActive(true);

        // Prefills the fields only when the stored login type is Official and both a username and
        // a stored password exist.
        var user = LoginData.Instance.Username;
        if (LoginData.Instance.Logintype == (int)LoginType.Official)
        {
            if (!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(LoginData.Instance.Password))
            {
                inputfieldSignIn[0].text = user;
                inputfieldSignIn[1].text = LoginController.Instance.DecryptPass();
            }   
        }
    }

    public void OnClickSignIn()
    {
        if(InputfieldErrorCheck(true))
        {
            var user = inputfieldSignIn[0].text;
            var pwd = inputfieldSignIn[1].text;

            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
                return;

            UILogin.ShowHourGlass(true);
            LoginController.Instance.OnClickedOfficialLogin(user, pwd);
        }
    }

    public void OnClickRegister()
    {
        if (InputfieldErrorCheck(false))
        {
            var user = inputfieldRegister[0].text;
            var pwd = inputfieldRegister[1].text;

            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
                return;

            parameters.Clear();
            parameters.Add("account", user);
            parameters.Add("password", pwd);

            UILogin.ShowHourGlass(true);
            StartCoroutine(NetworkHandler.SendRegisterRequest("users/register", parameters, OnRegisterCB));

        }
    }

    void OnRegisterCB(object res)
    {
        UILogin.ShowHourGlass(false);

        JObject o = (JObject)res;
        // The cast throws if result is missing or not numeric, and every value other than 1 shows
        // the same failure message.
        int result = (int)o["result"];
        if(result == 1)
        {
            // The success message goes to the register panel's status, and the same fields then
            // log in straight away.
            ShowStatus(false, "成功");
            var user = inputfieldRegister[0].text;
            var pwd = inputfieldRegister[1].text;

            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
                return;

            UILogin.ShowHourGlass(true);
            LoginController.Instance.OnClickedOfficialLogin(user, pwd);
        }
        else
        {
            ShowStatus(false, "帳號已被使用");
        }
    }

    public bool InputfieldErrorCheck(bool isSignIn)
    {
        string user = string.Empty, pwd = string.Empty, pwdc = string.Empty;

        if (isSignIn)
        {
            user = inputfieldSignIn[0].text;
            pwd = inputfieldSignIn[1].text;

            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
                return false;
        }
        else
        {
            user = inputfieldRegister[0].text;
            pwd = inputfieldRegister[1].text;
            pwdc = inputfieldRegister[2].text;

            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd) || string.IsNullOrEmpty(pwdc))
                return false;
        }

        if (!IsValidEmail(user))
        {
            ShowStatus(isSignIn, "請檢查信箱是否正確");
            return false;
        }

        // For example, "abc 12" has six characters but fails for its space, while "abcdef" passes.
        if (pwd.Length < 6 || pwd.Contains(" "))
        {
            ShowStatus(isSignIn, "密碼長度最少6個字元，不可使用空白字元");
            return false;
        }

        // Only a CompareTo result of 0 counts as a match; this check applies to registration only.
        if(!isSignIn && (pwd.CompareTo(pwdc) != 0))
        {
            ShowStatus(isSignIn, "密碼與密碼確認不同");
            return false;
        }

        return true;
    }

    public void ShowStatus(bool isSignIn, string msg)
    {
        // Sign-in errors show on the sign-in status and register errors on the register status.
        Text status = isSignIn ? txtStatusSignIn : txtStatusRegister;

        status.text = msg;
        status.gameObject.SetActive(true);

        timerChk = true;
        timeLeft = cooldown;
    }

    public bool IsValidEmail(string strIn)
    {
        invalid = false;
        if (String.IsNullOrEmpty(strIn))
            return false;

        // Use IdnMapping class to convert Unicode domain names.
        try
        {
            // Replaces everything after the first '@' with its IDNA ASCII form through
            // DomainMapper. A mapping failure sets invalid instead of throwing.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper,
                                  RegexOptions.None);
        }
        catch (Exception e)
        {
            return false;
        }

        if (invalid)
            return false;

        // Return true if strIn is in valid e-mail format.
        try
        {
            // Accepts a quoted or dot-atom local part that starts and ends with a letter or digit.
            // After the '@' it accepts either a bracketed IPv4 literal or dotted labels whose last
            // label is 2 to 24 letters, digits or hyphens.
            return Regex.IsMatch(strIn,
                   @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                   @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                   RegexOptions.IgnoreCase);
        }
        catch (Exception e)
        {
            return false;
        }
    }

    private string DomainMapper(Match match)
    {
        // IdnMapping class with default property values.
        IdnMapping idn = new IdnMapping();

        // Group 1 is the '@' and group 2 the domain, so the '@' is put back in front of the
        // converted domain.
        string domainName = match.Groups[2].Value;
        try
        {
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException)
        {
            // The domain is returned unconverted, and this flag makes IsValidEmail return false.
            invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }
}
