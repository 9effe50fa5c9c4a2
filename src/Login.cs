/*
 * Drives the login screen: on startup it loads saved settings and login data, reads the game
 * version and sets the login server, then either logs in again with the saved login type or waits
 * for a button. Each login path disables the buttons and hands off to LoginController, and the
 * server reply arrives in OnLoginCB, which checks the result code and installer version, saves
 * login data and requests the player info. OnGetPlayerInfoCB then starts asset loading toward the
 * map or hero creation scene, or arms a timed retry that FixedUpdate sends. The three refetch
 * fields are the state shared between that callback and FixedUpdate.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SIS;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

public class Login : MonoBehaviour
{
    [SerializeField]
    public string Language;

    [SerializeField]
    public Button GoogleButton;

    [SerializeField]
    private Button FacebookButton;

    [SerializeField]
    private Button GuestButton;
    [SerializeField]
    private Button AccountButton;

    [SerializeField] 
    private Toggle AutoLoginToggle;
    
    [SerializeField]
    private Text Status;

    [SerializeField]
    private Text TxtVersion;

    [SerializeField]
    private GameObject panelUpdateGame; // 版本不一致要強制更新玩家版本

    [SerializeField]
    private GameObject gameObjPrivacyPanel; // 隱私權聲明

    [SerializeField]
    private Button buttonClosePolicy; // 隱私權聲明 - 取消

    [SerializeField]
    private Toggle toggleIAgree; // 隱私權聲明 - 同意

    [SerializeField]
    private UI_Hourglass fakeHourglass;

    [SerializeField]
    private GameObject ResetBtn;

    [SerializeField]
    private UI_OfficialAccount panelAccount;

    /// <summary>
    /// Set only by ClearGuestData and cleared in Awake; NonSerialized keeps the inspector from
    /// storing a value for it.
    /// </summary>
    [System.NonSerialized]
    public bool isResetPressed;

    /// <summary>
    /// Set by OnGetPlayerInfoCB to arm one retry; FixedUpdate clears it when it sends, so each
    /// arming sends exactly one request.
    /// </summary>
    private bool refetchUserInfo;
    /// <summary>
    /// Time.time when the retry was armed; FixedUpdate waits until more than 2 seconds have passed
    /// since this value.
    /// </summary>
    private float refetchStartTime;
    /// <summary>
    /// Retries sent for the current login. Traced: the first reply fails at count 0 and arms a
    /// retry; FixedUpdate raises it to 1, 2, then 3; a failure at count 3 no longer arms, so at
    /// most three retries follow the first request.
    /// </summary>
    private int refetchCount;

    /// <summary>
    /// Copied into NetworkHandler during Awake.
    /// </summary>
    public string AnnouncementServerURL = "https://announce.example/topnews.aspx";

	List<string> permissions = new List<string>(){"public_profile", "email", "user_friends"};

    /// <summary>
    /// Numeric codes from the login reply's result field; OnLoginCB casts the integer to this enum,
    /// and any value outside 0 to 5 falls to its default branch.
    /// </summary>
    public enum LoginResult : byte
    {
        LoginFailed = 0,
        LoginSuccess,
        VersionError,
        AccountLocked,
        AccountDoesNotExist,
        BadPassword,
    }

    private void Awake()
    {
        Debug.Log("Login Awake");

        // Loads the saved settings, or the defaults, before anything reads them.
        GameSettings.Deserialize(new SettingsData());

        Application.targetFrameRate = 30;
        Screen.fullScreen = true;

        // The inspector's language value becomes the game-wide language.
        GameInfo.Language = Language;

        SetIOSLoginLayout();

        // Hands this component to LoginController, which the button handlers below call into;
        // OnDestroy pairs with it through OnLoginDestroyed.
        LoginController.Instance.OnLoginEnabled(this);

        Status.text = string.Empty;

        isResetPressed = false;

      	// Clears retry state so a reloaded screen starts with no pending retry and a zero count.
      	refetchUserInfo = false;
        refetchStartTime = -9999f;
        refetchCount = 0;

        NetworkHandler.AnnouncementServerURL = AnnouncementServerURL;

        ResetBtn.SetActive(false);
    }

	void OnDestroy()
    {
        LoginController.Instance.OnLoginDestroyed();
    }

    // Use this for initialization
    private System.Collections.IEnumerator Start()
    {
        // Conversion reporting is set up and reported for both iOS and Android each time this
        // screen starts, before any login attempt.
        AdWordsConversionReporter.Init("YOUR_CONVERSION_ID", true,
                                        "YOUR_CONVERSION_ID", //Conversion ID = Account ID
                                        "YOUR_CONVERSION_LABEL_IOS", //Conversion Label    
                                        "1.00");                 //Conversion value
        AdWordsConversionReporter.reportConversionIOS("YOUR_CONVERSION_LABEL_IOS", "1.00", false);
        AdWordsConversionReporter.reportConversionAndroid("YOUR_CONVERSION_LABEL_ANDROID", "1.00", false);


        InitAppsFlyer();

        InitSoundFXSetting();

        // The file is read only when the in-memory username or password is empty, so credentials
        // already held in LoginData are kept as they are.
        if (string.IsNullOrEmpty(LoginData.Instance.Username) || string.IsNullOrEmpty(LoginData.Instance.Password))
        {
            DeserializeLoginData();
        }

        // The toggle is on when the saved data is not marked as logged out, which is also the
        // condition CheckAutoLogin uses.
        AutoLoginToggle.isOn = !LoginData.Instance.Islogout;

        // The privacy panel stays visible and its close button stays disabled until the player has
        // agreed, so it cannot be dismissed without agreeing.
        gameObjPrivacyPanel.SetActive(!LoginData.Instance.IsAgreedPrivacy);
        toggleIAgree.isOn = LoginData.Instance.IsAgreedPrivacy;
        if (LoginData.Instance.IsAgreedPrivacy)
        {
            toggleIAgree.gameObject.SetActive(false);
        }
        buttonClosePolicy.interactable = LoginData.Instance.IsAgreedPrivacy;

        Debug.Log("Login Start");

        // Waits for the version lookup, which also sets the login server address, before any
        // automatic login request is sent.
        yield return InitGameVersion();

        CheckAutoLogin();
    }

    public void InitAppsFlyer()
    {
        AppsFlyer.setIsDebug(true);
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
    }

    public void  CheckAutoLogin()
    {

        // Automatic login needs both a not-logged-out flag and a saved username; a saved type
        // outside the four cases below sends nothing but still logs the message.
        if (!LoginData.Instance.Islogout && !string.IsNullOrEmpty(LoginData.Instance.Username) )
        {
            LoginType loginType = (LoginType) LoginData.Instance.Logintype;

            switch (loginType)
            {
                case LoginType.Facebook:
                    OnClickFacebookLogin();
                    break;
                case LoginType.Google:
                    OnClickGoogleLogin();
                    break;
                case LoginType.Guest:
                    OnClickGuestLogin();
                    break;
                case LoginType.Official:
                    // Official accounts log in with the stored username and the password decrypted
                    // by LoginController.
                    OnClickUsernameLogin(true);
                    break;
            }
            Debug.Log("Login data found! Auto Login...");
        }

    }

    public void SetIOSLoginLayout()
    {
     
    }

    public void SerializeLoginData()
    {
        // Writes to the same persistentDataPath file that DeserializeLoginData reads.
        LoginData.Instance.SerializeToFile(string.Format("{0}/{1}", Application.persistentDataPath, "LoginData.json"));
    }

    public void StartGymDebug()
    {
    }

    /// <summary>
    /// Copies every saved field into the LoginData singleton whenever the file exists, but returns
    /// true only if UniqueId, Username and Password are all non-empty; Start ignores the result.
    /// </summary>
    public bool DeserializeLoginData()
    {
        string path = string.Format("{0}/{1}", Application.persistentDataPath, "LoginData.json");

        if (System.IO.File.Exists(path))
        {
            LoginData data = LoginData.Instance.DeserializeFromFile(path);

            LoginData.Instance.Logintype = data.Logintype;
            LoginData.Instance.UniqueId = data.UniqueId;
            LoginData.Instance.Username = data.Username;
            LoginData.Instance.Password = data.Password;
            LoginData.Instance.IV = data.IV;
            LoginData.Instance.Islogout = data.Islogout;
            LoginData.Instance.IsAgreedPrivacy = data.IsAgreedPrivacy;

            if (!string.IsNullOrEmpty(data.UniqueId) &&
                !string.IsNullOrEmpty(data.Username) &&
                !string.IsNullOrEmpty(data.Password))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Resets the retry state so each new login gets its own three retries of the player info
    /// request.
    /// </summary>
    public void SendLoginRequest(string route, Dictionary<string, string> parameters)
    {
        refetchUserInfo = false;
        refetchCount = 0;

        StartCoroutine(NetworkHandler.SendLoginRequest(route, parameters, OnLoginCB));
    }


    #region UI Events
    public void OnClickGoogleLogin()
    {
        Status.text = "連接中...";
        DisableButtons();

        LoginController.Instance.OnClickedGoogleLogin();

    }

    public void OnGoogleLogInFailed()
    {
        Status.text = "Google驗證失敗";
        EnableButtons();
    }

    public void OnClickFacebookLogin()
    {
        Status.text = "連接中...";
        DisableButtons();
        LoginController.Instance.OnClickedFacebookLogin();
    }

    public void OnFBLogInFailed()
    {
        Status.text = "Facebook登陸失敗";
        EnableButtons();
    }

    public void OnClickGuestLogin()
    {
        Status.text = "連接中...";
        DisableButtons();

        LoginController.Instance.OnClickedGuestLogin();
    }

    /// <summary>
    /// With autoLogin the stored credentials are sent directly; a button press only opens the
    /// account panel for entry.
    /// </summary>
    public void OnClickUsernameLogin(bool autoLogin = false)
    {
        if (autoLogin)
        {
            Status.text = "連接中...";
            DisableButtons();
            LoginController.Instance.OnClickedOfficialLogin( LoginData.Instance.Username, LoginController.Instance.DecryptPass());
        }
        else
        {
            panelAccount.gameObject.SetActive(true);
        }        	
    }
    #endregion


    private void OnLoginCB(object res)
    {
        // A reply without a result field counts as LoginFailed.
        var node = (JObject)res;
        int result = node["result"] == null ? (int)LoginResult.LoginFailed : (int)node["result"];

        // Every outcome except success re-enables the buttons here; on success they stay disabled
        // while the player info request follows.
        if ((node["result"] == null) || result != (int)LoginResult.LoginSuccess)
        {
            EnableButtons();
        }

        switch ((LoginResult)result)
        {
            case LoginResult.LoginFailed:
                OnConnectFailUpdateUI();
                break;
            case LoginResult.LoginSuccess:
                string version = (string)node["ver"];
                // A reply from a different installer version shows the forced update panel instead
                // of continuing.
                if (GameInfo.GameVersion.IsSameInstallerVersion(version))
                {                    
                    // A success reply with no cookie stored in NetworkHandler is handled as a
                    // connection failure.
                    if (string.IsNullOrEmpty(NetworkHandler.CookieStr))
                    {
                        EnableButtons();
                        OnConnectFailUpdateUI();
                    }
                    else
                    {
                        Debug.LogFormat("Login version = {0}, asset = {1}", version, node["asset"].ToString());
                        GameInfo.GameVersion.SetServerVersion(version, node["asset"].ToString());
                        JToken assetmax;
                        // assetmax is optional; without it the cache size keeps its current value.
                        if (node.TryGetValue("assetmax", out assetmax))
                        {
                            GameInfo.GameVersion.UpdateAssetCachingSize((int) node["assetmax"]);
                        }
                        Debug.LogFormat("Asset Caching Size = {0}MB", GameInfo.GameVersion.GetAssetCachingSize());
                        // Login data is saved to disk only after a login fully succeeds.
                        SerializeLoginData();
                        GetPlayerInfo();
                        IAPManager.GetInstance().serverUrl = NetworkHandler.BillingServerIp;
                    }
                }
                else
                {
                    EnableButtons();
                    Status.text = "版本不符";
                    if (panelUpdateGame != null)
                    {
                        panelUpdateGame.SetActive(true);
                    }
                }
                break;

            case LoginResult.VersionError:
                Status.text = "版本不符";
                if (panelUpdateGame != null)
                {
                    panelUpdateGame.SetActive(true);
                }
                break;
            case LoginResult.AccountLocked:
                Status.text = "賬號被鎖定";
                break;
            case LoginResult.AccountDoesNotExist:
                Status.text = "註冊帳號登入不存在";
				// The account panel repeats the message only when it is open.
				if (panelAccount.gameObject.activeSelf)
                {
					panelAccount.ShowStatus(true, "註冊帳號登入不存在");
				}
                break;
            case LoginResult.BadPassword:
                Status.text = "帳號密碼錯誤";
				if (panelAccount.gameObject.activeSelf)
                {
					panelAccount.ShowStatus(true, "帳號密碼錯誤");
				}
                break;
            default:
                OnConnectFailUpdateUI();
				break;
        }
    }

	private void OnConnectFailUpdateUI()
	{
		Status.text = "連接失敗,請重新嘗試";

		// The message is copied into the account panel only for Official logins while that panel
		// is open.
		if (LoginData.Instance.Logintype == (int)LoginType.Official && panelAccount.gameObject.activeSelf)
        {
			panelAccount.ShowStatus(true, "連接失敗,請重新嘗試");
		}
	}

    /// <summary>
    /// Wipes the saved login data both in memory and on disk, then marks the reset as pressed.
    /// </summary>
    public void ClearGuestData()
    {        
        LoginData.Instance.ResetData();
        SerializeLoginData();
        isResetPressed = true;
    }

    /// <summary>
    /// Turning the toggle on clears the logout flag, so the next start logs in automatically.
    /// </summary>
    public void OnValueChangeAutoLoginToggle(bool val)
    {
        LoginData.Instance.SetLogout(!val);
    }

    /// <summary>
    /// Agreeing hides the toggle, so agreement cannot be withdrawn from this screen, and enables
    /// the close button.
    /// </summary>
    public void OnValueChangePrivacyAgreeToggle(bool val)
    {
        LoginData.Instance.SetAgreedPrivacy(val);
        if (LoginData.Instance.IsAgreedPrivacy)
        {
            toggleIAgree.gameObject.SetActive(false);
        }
        buttonClosePolicy.interactable = LoginData.Instance.IsAgreedPrivacy;
    }

    #region 網路連線
    /// <summary>
    /// Buttons stay disabled while the player info request is pending.
    /// </summary>
    private void GetPlayerInfo()
    {
        DisableButtons();
		StartCoroutine(NetworkHandler.SendWebRequest("users/userinfo", OnGetPlayerInfoCB));
    }

    private void OnGetPlayerInfoCB(object res)
    {
        var node = (JObject)res;
        // result 1 leads to the map, 2 to hero creation, and 0 with the "No Authenticated"
        // description arms a retry while fewer than three have been sent.
        GameInfo.gPlayerInfo = node.ToObject<PlayerInfo>();

		if (GameInfo.gPlayerInfo.result == 1) // success, go to map
		{
            // The map path loads patch, database, assets, server data and the scene before the
            // completion callback changes scene.
            MonoSingleton<GameLoader>.Instance.LoadAssets(
				new List<GameLoader.TypeOfLoading> { 
					GameLoader.TypeOfLoading.Patch, 
					GameLoader.TypeOfLoading.GameDB,
					GameLoader.TypeOfLoading.Asset,
					GameLoader.TypeOfLoading.RetrieveDataFromServer,
					GameLoader.TypeOfLoading.Scene,
                    GameLoader.TypeOfLoading.SceneInit
				},
				() =>
                {
                    MonoSingleton<SceneLoader>.Instance.GoToSceneType(SceneLoader.SceneType.Map);
				});
            MonoSingleton<IncenseNotification>.Instance.Init();
		}
		else if (GameInfo.gPlayerInfo.result == 2) // success, go to create new hero
		{
            // Hero creation loads only patch, database and assets before switching to the
            // customisation scene.
            MonoSingleton<GameLoader>.Instance.LoadAssets(
				new List<GameLoader.TypeOfLoading> { 
					GameLoader.TypeOfLoading.Patch, 
					GameLoader.TypeOfLoading.GameDB,
                    GameLoader.TypeOfLoading.Asset
				},
				() =>
                {
                    MonoSingleton<SceneLoader>.Instance.GoToSceneType(SceneLoader.SceneType.Customisation);
				});
            MonoSingleton<IncenseNotification>.Instance.Init();
		}
        // result == 0 sometimes happens even login through guest successfully, refetch info if failed
		else if (GameInfo.gPlayerInfo.result == 0 && refetchCount < 3 && GameInfo.gPlayerInfo.description == "No Authenticated")
		{
			// Arms the retry and appends one dot to the status text per attempt as visible
			// progress.
			refetchStartTime = Time.time;
			refetchUserInfo = true;
			Status.text += ".";
		}
		else
		{
			// Any other result, or a retry limit reached, ends the attempt and lets the player try
			// again.
			EnableButtons();
			Status.text = "獲取資料失敗,請重新嘗試";
		}
    }
    #endregion

    /// <summary>
    /// Polls for an armed retry. Example: armed at 10.0 s, the request goes out at the first fixed
    /// step after 12.0 s.
    /// </summary>
    private void FixedUpdate()
    {
		if(refetchUserInfo)
		{
			float currentTime = Time.time;
			if(currentTime - refetchStartTime > 2f){
				refetchUserInfo = false;
				refetchCount++;
				Debug.LogFormat("Refetch userinfo at {0} tries = {1}", currentTime, refetchCount);
				StartCoroutine(NetworkHandler.SendWebRequest("users/userinfo", OnGetPlayerInfoCB));
			}
		}
    }

    /// <summary>
    /// AccountButton is null-checked, so the scene may leave it unassigned; the hourglass is shown
    /// for 15 seconds.
    /// </summary>
    private void DisableButtons()
    {
        FacebookButton.interactable = false;
        GoogleButton.interactable = false;
        if (AccountButton)
        {
            AccountButton.interactable = false;
        }
		GuestButton.interactable = false;
        fakeHourglass.Show(15, false, null, true);
    }

    /// <summary>
    /// Mirrors DisableButtons and stops the hourglass it started.
    /// </summary>
    private void EnableButtons()
    {
        FacebookButton.interactable = true;
        GoogleButton.interactable = true;
        if (AccountButton)
        {
            AccountButton.interactable = true;
        }
        GuestButton.interactable = true;
        fakeHourglass.Stop();
    }

    public void ShowHourGlass(bool show, float countdown = 15)
    {
        if (show)
        {
            fakeHourglass.Show(countdown, false, null, true);
        }
        else
        {
            fakeHourglass.Stop();
        }
    }

    #region Version
    /// <summary>
    /// Loads the GameVersion asset from Resources only when none is set; if the asset is missing,
    /// GameInfo.GameVersion stays null.
    /// </summary>
    private void LoadGameVersion()
    {
        if (GameInfo.GameVersion == null)
        {
            GameVersion resource = Resources.Load<GameVersion>("GameVersion");
            if (resource != null)
            {
                GameInfo.GameVersion = resource;
            }
        }
    }

    /*
     * 1. 只會讀出 Assets - Resources 內的 GameVersion
     */
    private System.Collections.IEnumerator InitGameVersion()
    {
        Debug.Log("Login InitGameVersion");
        LoadGameVersion();

        if (GameInfo.GameVersion != null)
        {
            GameVersion version = GameInfo.GameVersion;
            // GetVersionForLogin reports the version string through SetLoginGameVersion, which
            // updates the label.
            yield return StartCoroutine(version.GetVersionForLogin(SetLoginGameVersion));

            InitLoginServerIp();
        }
        else
        {
            // Without a GameVersion the login server address is left unset.
            yield return null;
        }
    }

    private void InitLoginServerIp()
    {
        // Maps the configured server kind to a login address; any value not listed leaves
        // NetworkHandler.LoginServerIp unchanged.
        LoginServerIp serverIp = GameInfo.GameVersion.GetLoginServerIp();

        Debug.LogFormat("[Login] server {0}", serverIp.ToString());

        switch (serverIp)
        {   
            case LoginServerIp.ClientPrivate:
                NetworkHandler.LoginServerIp = "https://login-client.example:3000";
				break;
			case LoginServerIp.ServerPrivate:
				NetworkHandler.LoginServerIp = "https://login-server.example:3000";
                break;
            case LoginServerIp.StagingServer:
                NetworkHandler.LoginServerIp = "https://login-staging.example:3000";
                break;
            case LoginServerIp.LiveServer:
				NetworkHandler.LoginServerIp = "https://login-live.example:3000"; 
                break;

            case LoginServerIp.SC_Audit:
                NetworkHandler.LoginServerIp = "https://login-audit.example:3000";
                break;
        }
    }
    #endregion

    /// <summary>
    /// Sound is muted exactly when the saved setting disables sound effects.
    /// </summary>
    private void InitSoundFXSetting()
    {
        if (GameSettings.SoundFXEnabled == false)
        {
            SoundFX.Instance.MuteSound(true);
        }
        else
        {
            SoundFX.Instance.MuteSound(false);
        }
    }

    // UI callback
    public void SetLoginGameVersion(string version)
    {
        TxtVersion.text = string.Format("版本: {0}", version);
    }

    public void OnClickUpdateGame()
    {
        // Opens the patch server address and hides the update panel.
        Application.OpenURL(NetworkHandler.APKPatchServerIp);
        panelUpdateGame.SetActive(false);
    }
}
