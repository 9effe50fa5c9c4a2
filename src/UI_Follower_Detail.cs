/*
 * Drives the follower detail window: it shows one follower's 3D model and info, moves the avatar
 * camera framing between body parts, and sends the follower's server requests (avatar save, model
 * replacement, feeding, level-up, explore start and end). Init loads the follower's catalog data
 * and cached runtime info into mFollowerJson and mFollowerInfo, and every other method reads those
 * two fields. Model load and destroy callbacks from FollowerAsyncModel keep ScreenInteract and the
 * AR button in step with the model that is actually loaded. Each request shows an hourglass and
 * names a callback; the callback stops the hourglass, writes the server's result into
 * GameInfo.gPlayerInfo and refreshes the widgets when the result is for the follower on screen.
 */
using Obsanex.JsonContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
using Zallevex.Repository;

public class UI_Follower_Detail : MonoBehaviour
{
    /// <summary>
    /// Info panel for the shown follower. It has the same name as the FollowerInfo data type, so
    /// inside this class the bare name refers to this panel, not to the type.
    /// </summary>
    public UI_Follower_Info FollowerInfo;

    public GameObject TopContent;

    [Header("-----Explore-----")]
    public Button ExploreBtn;
    public Text ExploreText;
    public GameObject ExploreGetReward;

    [Header("-----Egg-----")]
    public Text EggText;

    [Header("-----Dialog-----")]
    public GameObject Menu;
    public UI_Follower_Customize Customize;
    public UI_Follower_ChangeFollower ChangeFollowerDialog;
    public UI_Follower_Gacha Gacha;

    [Header("-----Bottom Buttons-----")]
    public GameObject BtmButtons;

    [Header("-----Avatar-----")]
    public FollowerAsyncModel FollowerAsyncModel;
    public UI_Follower_Interact ScreenInteract;

    [Header("-----Other-----")]
    public Button Button_ArCamera;
    /// <summary>
    /// Rate factor for the rotation easing in Update: each frame closes roughly deltaTime *
    /// RotateSpeed of the remaining angle.
    /// </summary>
    [SerializeField] private float RotateSpeed = 5f;
    /// <summary>
    /// Rate factor for both the position and the scale easing in Update.
    /// </summary>
    [SerializeField] private float MoveSpeed = 5f;

    public FollowerJson mFollowerJson;
    public FollowerInfo mFollowerInfo;

    /// <summary>
    /// Part whose camera framing was last applied; SelectPart uses it to ignore a repeat selection.
    /// </summary>
    private string m_SelectedPart;
    /// <summary>
    /// True while Update is easing AvatarContent toward the m_End* targets. Interaction stays off
    /// until the easing finishes.
    /// </summary>
    private bool m_bIsMoving;
    private Vector3 m_EndPosition;
    private Quaternion m_EndRotation;
    private Vector3 m_EndScale;
    /// <summary>
    /// Seconds left until the next once-per-second countdown refresh in Update.
    /// </summary>
    private float mTimerUpdate = 1;

    void Awake()
    {
        // Creates a blob shadow under the avatar. It is placed at (0, 0.01, 0), just above the
        // origin. Because SetParent is called with worldPositionStays false, that value becomes
        // its local position under AvatarContent.
        GameObject goCheapShadow = Resources.Load("Shadow/CheapShadow") as GameObject;

        GameObject goShadow = Instantiate(goCheapShadow);
        goShadow.name = "Shadow";
        goShadow.transform.position = new Vector3(0f, 0.01f, 0f);
        goShadow.transform.SetParent(FollowerAsyncModel.AvatarContent.transform, false);
        // The shadow takes the content's layer, so any layer-based culling that shows the avatar
        // shows the shadow too.
        ClientUtils.SetLayerRecursively(goShadow, FollowerAsyncModel.AvatarContent.gameObject.layer);

        // These callbacks keep ScreenInteract's model reference and the AR button's state matched
        // to the model as it loads and unloads.
        FollowerAsyncModel.SetModelLoadCB(OnFollowerAnimObjLoaded);
        FollowerAsyncModel.SetModelDestroyCB(OnFollowerAnimObjDestroy);
    }

    void OnEnable()
    {
        // Each time the window is shown, it opens on the inventory's default follower, whatever
        // was shown before.
        Init(GameInfo.gPlayerInfo.followerInventory.GetDefaultFollower());
    }

    public void Init(FollowerInfo follower)
    {
        // The AR button stays off until OnFollowerAnimObjLoaded reports a loaded model.
        Button_ArCamera.interactable = false;

        // mFollowerJson must be set before SelectPart, which reads its camera strings.
        // mFollowerInfo must be set before InitAction, which reads its action.
        mFollowerJson = FollowerRepo.GetFollowerById(follower.id);
        mFollowerInfo = follower;

        FollowerInfo.Init(follower.id);

        FollowerAsyncModel.Init(follower, false);

        // Clearing the selection first means "Default" is never rejected as a repeat. The framing
        // then snaps into place without easing.
        m_SelectedPart = string.Empty;
        SelectPart("Default", false);

        Customize.gameObject.SetActive(false);
        Customize.Wardrobe.gameObject.SetActive(false);
        Menu.SetActive(false);

        BtmButtons.SetActive(true);

        InitAction();

        ScreenInteract.SetFollower(mFollowerJson);
        ScreenInteract.EnableOnClick(true);
    }

    void OnFollowerAnimObjLoaded()
    {
        OnFollowerAnimObjChanged();
        Button_ArCamera.interactable = true;
    }

    void OnFollowerAnimObjDestroy()
    {
        OnFollowerAnimObjChanged();
        Button_ArCamera.interactable = false;
    }

    void OnFollowerAnimObjChanged()
    {
        ScreenInteract.Model = FollowerAsyncModel.mModel;
        ScreenInteract.ClearAttackTimer();
    }


    //------------------------------------------------------------------------

    public bool SelectPart(string part, bool moving = true)
    {
        // The model's own rotation is reset even when the part is already selected and the method
        // returns false.
        if (FollowerAsyncModel.mModel != null)
            FollowerAsyncModel.mModel.transform.localRotation = Quaternion.Euler(0, 0, 0);

        //Check if active
        if (m_SelectedPart == part)
        {
            return false;
        }

        m_SelectedPart = part;

        // Each camera string holds at least four ';'-separated numbers: [0] x, [1] y, [2] uniform
        // scale, [3] yaw in degrees. For example, "0.5;1.2;1.5;30" gives local position (0.5, 1.2,
        // current z), scale 1.5 on all axes and a 30° turn about Y. Any part name not listed uses
        // cameradefault.
        string[] UIpetConfig = null;
        switch (m_SelectedPart)
        {
            case "Hair":
                UIpetConfig = mFollowerJson.camerahair.Split(new char[] { ';' });
                break;

            case "Face":
                UIpetConfig = mFollowerJson.cameraface.Split(new char[] { ';' });
                break;

            case "Eye":
                UIpetConfig = mFollowerJson.cameraeye.Split(new char[] { ';' });
                break;

            case "Back":
                UIpetConfig = mFollowerJson.cameraback.Split(new char[] { ';' });
                break;

            default:
                UIpetConfig = mFollowerJson.cameradefault.Split(new char[] { ';' });
                break;
        }

        m_bIsMoving = moving;
        // InvariantCulture makes '.' the decimal separator whatever the device locale. The z value
        // is kept, so only x and y change.
        m_EndPosition = new Vector3(
            float.Parse(UIpetConfig[0], CultureInfo.InvariantCulture),
            float.Parse(UIpetConfig[1], CultureInfo.InvariantCulture),
            FollowerAsyncModel.AvatarContent.transform.localPosition.z
        );

        m_EndRotation = Quaternion.Euler(new Vector3(0, float.Parse(UIpetConfig[3], CultureInfo.InvariantCulture), 0));

        float zoom = float.Parse(UIpetConfig[2], CultureInfo.InvariantCulture);
        m_EndScale = new Vector3(zoom, zoom, zoom);

        // While easing, interaction is switched off. Update switches it back on when the targets
        // are reached.
        if (moving)
        {
            ScreenInteract.EnableInterace(false);
        }
        else
        {
            // Without easing, all three targets are written at once. Rotation is set in world
            // space, while position and scale are local.
            Transform petTransform = FollowerAsyncModel.AvatarContent;

            petTransform.rotation = m_EndRotation;
            petTransform.localPosition = m_EndPosition;
            petTransform.localScale = m_EndScale;

            // A snap ends any easing still under way, which had turned interaction off.
            ScreenInteract.EnableInterace(true);
        }
        return true;
    }

    void Update()
    {
        if (m_bIsMoving)
        {
            Transform petTransform = FollowerAsyncModel.AvatarContent;

            // Lerp with deltaTime * speed is an exponential approach. At 60 fps with speed 5 the
            // factor is about 0.083, so each frame covers roughly 8% of the gap that remains.
            petTransform.localPosition = Vector3.Lerp(petTransform.localPosition, m_EndPosition, Time.deltaTime * MoveSpeed);
            petTransform.rotation = Quaternion.Lerp(petTransform.rotation, m_EndRotation, Time.deltaTime * RotateSpeed);
            petTransform.localScale = Vector3.Lerp(petTransform.localScale, m_EndScale, Time.deltaTime * MoveSpeed);

            // The exponential approach never lands exactly on its target, so within 0.1° of
            // rotation, 0.1 units of distance and 0.01 of x-scale the values snap to their targets
            // and the easing ends.
            if (Quaternion.Angle(petTransform.rotation, m_EndRotation) <= 0.1f && Vector3.Distance(petTransform.localPosition, m_EndPosition) <= 0.1f && Mathf.Abs(petTransform.localScale.x - m_EndScale.x) <= 0.01f)
            {
                petTransform.rotation = m_EndRotation;
                petTransform.localPosition = m_EndPosition;
                petTransform.localScale = m_EndScale;

                m_bIsMoving = false;

                ScreenInteract.EnableInterace(true);
            }

        }

        // Runs whether or not easing is under way. The timer resets to 1 rather than carrying the
        // overshoot, so refreshes come at least one second apart.
        mTimerUpdate -= Time.deltaTime;
        if (mTimerUpdate <= 0) {
            mTimerUpdate = 1;
            UpdateAction();
        }
    }
    //------------------------------------------------------------------------
    public void OnActionChanged(int followerid)
    {
        // Change notices for other followers, or that arrive while the window is hidden, are
        // ignored. OnEnable/Init rebuild the state when the window is shown again.
        if (gameObject.activeInHierarchy && mFollowerInfo != null && mFollowerInfo.id == followerid)
        {
            InitAction();
        }
    }

    /// <summary>
    /// Sets the explore button and the egg text from action.type. Type 0 leaves exploring enabled.
    /// Type 1 also enables exploring but puts a countdown in the egg text. Type 2 disables
    /// exploring and shows either a countdown or the claim-reward prompt. Any other type changes
    /// only the egg text.
    /// </summary>
    private void InitAction()
    {
        // The egg text is reset to the help string first; only case 1 replaces it.
        EggText.text = GUILocalizationRepo.GetLocalizedString("followers_HelpIncubation");
        switch (mFollowerInfo.action.type)
        {
            case 0:
                ExploreBtn.interactable = true;
                ExploreText.text = GUILocalizationRepo.GetLocalizedString("followers_Explore");
                ExploreGetReward.SetActive(false);
                break;
            case 1:
                ExploreBtn.interactable = true;
                ExploreText.text = GUILocalizationRepo.GetLocalizedString("followers_Explore");
                ExploreGetReward.SetActive(false);
                // GetTimeLeft is divided by 1000 with integer division before formatting. For
                // example, 90500 becomes 90.
                EggText.text = GUILocalizationRepo.GetLocalizedTimeString(ClientUtils.GetTimeLeft(mFollowerInfo.action.time) / 1000);
                break;
            case 2:
                ExploreBtn.interactable = false;
                // At zero or below the wait is over, so the claim prompt and reward marker are
                // shown in place of the countdown.
                long lefttime = ClientUtils.GetTimeLeft(mFollowerInfo.action.time);
                if (lefttime <= 0)
                {
                    ExploreText.text = GUILocalizationRepo.GetLocalizedString("com_ClaimReward");
                    ExploreGetReward.SetActive(true);
                }
                else
                {
                    ExploreText.text = GUILocalizationRepo.GetLocalizedTimeString(lefttime / 1000);
                    ExploreGetReward.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Called once per second from Update. It changes only text that counts down, plus the claim
    /// state once a type-2 wait runs out. Type 0 has nothing to refresh.
    /// </summary>
    private void UpdateAction()
    {
        switch (mFollowerInfo.action.type)
        {
            case 1:
                EggText.text = GUILocalizationRepo.GetLocalizedTimeString(ClientUtils.GetTimeLeft(mFollowerInfo.action.time) / 1000);
                break;
            case 2:
                long lefttime = ClientUtils.GetTimeLeft(mFollowerInfo.action.time);
                if (lefttime <= 0)
                {
                    ExploreText.text = GUILocalizationRepo.GetLocalizedString("com_ClaimReward");
                    ExploreGetReward.SetActive(true);
                }
                else
                {
                    ExploreText.text = GUILocalizationRepo.GetLocalizedTimeString(lefttime / 1000);
                }
                break;
        }
    }

    //------------------------------------------------------------------------

    #region On Clicked Buttons

    public void OnClicked_OpenMenu()
    {
        // The menu is told whether this follower is the one set in replaceid, the same id that
        // ReplacePlayerModel sends.
        Menu.GetComponent<UI_Follower_Menu>().Show(GameInfo.gPlayerInfo.followerInventory.replaceid == mFollowerInfo.id);
    }

    public void OnClicked_OpenCustomize()
    {
        // Hides the window's own controls while customizing and turns off tapping the model.
        BtmButtons.SetActive(false);
        TopContent.SetActive(false);

        Customize.Init(mFollowerInfo.id, this);
        Menu.SetActive(false);
        ScreenInteract.EnableOnClick(false);
    }

    public void OnClicked_CloseCustomize()
    {
        BtmButtons.SetActive(true);
        TopContent.SetActive(true);
        // SaveAvatar starts a coroutine on this component, which Unity rejects on an inactive
        // GameObject, so a hidden window doesn't save.
        if (gameObject.activeInHierarchy)
        {
            SaveAvatar();
        }
        ScreenInteract.EnableOnClick(true);
    }

    public void ChangeSuit(int suitid)
    {
        FollowerAsyncModel.ChangeSuit(suitid);
        Customize.Wardrobe.gameObject.SetActive(false);
    }


    public void OnClicked_Feed()
    {
        Menu.SetActive(false);
        // The dialog is created asynchronously; the callback sets it up for this follower once it
        // exists.
        UIManager.OpenDialog(WindowTypes.Dialog_FollowerPowerUp, (GameObject gameObject) => {
            gameObject.GetComponent<UI_Follower_Feed>().Init(mFollowerInfo.id);
        });
    }

    public void OnClicked_LuckyPick()
    {
        Menu.SetActive(false);
        Gacha.gameObject.SetActive(true);
        Gacha.Init();
    }

    public void OnClicked_ARCamera()
    {
        Menu.SetActive(false);
        UIManager.OpenWindow(WindowTypes.FollowerAr, (GameObject gameObject) => {
            // The AR window receives the loaded model, which can be null if it hasn't loaded. The
            // AR button is interactable only while a model is loaded.
            gameObject.GetComponent<UI_FollowerAR>().Init(FollowerAsyncModel.mModel);
        });
    }

    public void OnClicked_ChangeFollower()
    {
        ChangeFollowerDialog.Init();
    }

    public void ChangeFollower(int followerid)
    {
        ChangeFollowerDialog.gameObject.SetActive(false);
        // Choosing the follower already shown only closes the dialog and keeps the current framing
        // and state.
        if (mFollowerInfo.id != followerid)
        {
            Init(GameInfo.gPlayerInfo.followerInventory.GetFollowerInfo(followerid));
        }
    }

    public void OnToggleUI(bool ison)
    {
        // Turning the toggle on hides this window's whole canvas, and turning it off shows it
        // again.
        GetComponent<UIWindow>().windowCanvas.enabled = !ison;
    }

    #endregion

    #region Explore

    public void OnClicked_Explore()
    {
        // Only action type 0 opens the explore setup; any other type shows the not-idle message.
        if (mFollowerInfo.action.type == 0)
        {
            UIManager.OpenDialog(WindowTypes.Dialog_FollowerExplore, (GameObject gameObject) => {
                gameObject.GetComponent<UI_Follower_Explore>().Init();
            });
        }
        else
        {// still searching, show message
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Follower_NotIdle"));
        }
    }
    #endregion

    #region  Egg
    public void OnClicked_Incubation()
    {
        UIManager.OpenWindow(WindowTypes.Heroes, (GameObject gameobject) =>
        {
            // Opens the Heroes window with its egg tab selected.
            gameobject.GetComponent<UI_HeroToggle>().heroEggToggle.isOn = true;
        });
    }
    #endregion

    #region Global

    public void RefreshOnPetPick()
    {
        FollowerInfo.RefreshOnInventoryChanged();
        Gacha.RefreshCost();
    }

    // Save on customize close
    public void SaveAvatar()
    {
        // Sends only the avatar entries that differ from the model's stored state. An empty diff
        // sends nothing.
        var diff = FollowerAsyncModel.GetAvatarDiff();
        if (diff.Count > 0)
        {
            int followerid = mFollowerInfo.id;
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars.Add("id", followerid.ToString());
            vars.Add("avatar", JsonConvert.SerializeObject(diff));

            // A 10-second blocking hourglass stays up until the callback stops it.
            UIManager.StartHourglass(10f, false);
            StartCoroutine(NetworkHandler.SendWebRequest(
                "follower/changeavatar", 
                vars, 
                OnChangeAvatarCB));
        }
    }

    private void OnChangeAvatarCB(object res)
    {
        UIManager.StopHourglass();
        // Any result other than 1 is dropped silently, with no message shown.
        var result = ((JObject)res).ToObject<FollowerChangeAvatarResult>();
        if (result.result == 1)
        {
            var followerInventory = GameInfo.gPlayerInfo.followerInventory;
            var followerInfo = followerInventory.GetFollowerInfo(result.id);
            followerInfo.avatar = result.avatar;

            // When this follower is the one replacing the player's model, the local player reloads
            // its avatar so it shows the new look.
            if (followerInventory.replaceid == result.id)
            {
                GameInfo.gLocalPlayer.LoadAvatar();
            }
        }
    }

    public void ReplacePlayerModel(bool replace)
    {
        UIManager.StartHourglass(10f, false);
        Dictionary<string, string> vars = new Dictionary<string, string>();
        // Sending "0" in place of the follower id clears the replacement.
        vars.Add("id", replace ? mFollowerInfo.id.ToString() : "0");
        StartCoroutine(NetworkHandler.SendWebRequest(
            "follower/changefollowerid",
            vars, 
            OnChangeFollowerIdCB));
    }

    private void OnChangeFollowerIdCB(object res)
    {
        UIManager.StopHourglass();
        var result = ((JObject)res).ToObject<FollowerChangeIdResult>();
        if (result.result == 1)
        {
            GameInfo.gPlayerInfo.followerInventory.replaceid = result.id;
            GameInfo.gLocalPlayer.LoadAvatar();
        }
    }

    public void UseExpItem(int count)
    {
        UIManager.StartHourglass(10f, false);
        Dictionary<string, string> vars = new Dictionary<string, string>();
        vars.Add("id", mFollowerInfo.id.ToString());
        vars.Add("count", count.ToString());
        StartCoroutine(NetworkHandler.SendWebRequest(
            "follower/useexpitem", 
            vars, 
            OnUseExpItemCB));
    }

    private void OnUseExpItemCB(object res)
    {
        UIManager.StopHourglass();
        var result = ((JObject)res).ToObject<FollowerUseExpItemResult>();

        switch (result.result)
        {
            case 1:
                var followerInventory = GameInfo.gPlayerInfo.followerInventory;
                var followerInfo = followerInventory.GetFollowerInfo(result.id);

                // The cached level and exp are compared before they are overwritten. A level gain
                // plays the level-up effect and takes priority over the exp-gain effect. If
                // neither value rose, no effect plays.
                if (followerInfo.lv < result.lv)
                {
                    FollowerAsyncModel.PlayFeedEffect(mFollowerJson.effectlvlup);
                }
                else if (followerInfo.exp < result.exp)
                {
                    FollowerAsyncModel.PlayFeedEffect(mFollowerJson.effectexpup);
                }

                followerInfo.exp = result.exp;
                followerInfo.lv = result.lv;
                followerInventory.expitem = result.expitem;

                FollowerInfo.OnExpChanged();
                // The server may have added enough exp to reach the next threshold; CheckUpLevel
                // asks it to apply the level.
                CheckUpLevel(result.id);
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"));
                break;
        }
    }

    public void CheckUpLevel(int followerid)
    {
        FollowerInfo followerInfo = GameInfo.gPlayerInfo.followerInventory.GetFollowerInfo(followerid);
        // A threshold of zero or below marks the maximum level, so no request is sent. For
        // example, with lv 3, threshold 500 and exp 520, a level-up request goes out.
        int expToNextLevel = FollowerRepo.GetExpByLv(followerInfo.lv);
        if (expToNextLevel > 0 && followerInfo.exp >= expToNextLevel)
        {
            UIManager.StartHourglass(10f, false);
            Dictionary<string, string> vars = new Dictionary<string, string>();
            vars.Add("id", followerid.ToString());
            // The request runs on the Coroutiner singleton instead of this component, so it
            // doesn't depend on this window being active. OnEndSearchCB also calls this for
            // followers that aren't on screen.
            MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest(
                "follower/uplevel",
                vars,
                OnUpLevelCB));
        }
    }

    private void OnUpLevelCB(object res)
    {
        UIManager.StopHourglass();
        var result = ((JObject)res).ToObject<FollowerUpLevelResult>();
        switch (result.result)
        {
            case 1:
                var followerInventory = GameInfo.gPlayerInfo.followerInventory;
                var followerInfo = followerInventory.GetFollowerInfo(result.id);
                // Only the level is updated here; the cached exp stays as the earlier callbacks
                // set it.
                followerInfo.lv = result.lv;

                // The panel is refreshed only when the levelled follower is the one on screen.
                if (gameObject.activeInHierarchy && mFollowerInfo != null && mFollowerInfo.id == result.id)
                {
                    FollowerInfo.OnExpChanged();
                }
                break;
        }
    }

    public void StartSearch(int hour, bool pay)
    {
        UIManager.StartHourglass(10f, false);
        Dictionary<string, string> vars = new Dictionary<string, string>();
        vars.Add("id", mFollowerInfo.id.ToString());
        vars.Add("hour", hour.ToString());
        vars.Add("pay", pay ? "1" : "0");
        StartCoroutine(NetworkHandler.SendWebRequest(
            "follower/startsearch", 
            vars,
            OnStartSearchCB));
    }

    private void OnStartSearchCB(object res)
    {
        UIManager.StopHourglass();
        var result = ((JObject)res).ToObject<FollowerStartSearchResult>();
        switch (result.result)
        {
            case 1:
                PlayerInfo playerInfo = GameInfo.gPlayerInfo;
                playerInfo.followerInventory.GetFollowerInfo(result.id).action = result.action;
                // -1 marks a currency the server left unchanged.
                if (result.coin != -1)
                    playerInfo.SetCoin(result.coin);
                if (result.diamond != -1)
                    playerInfo.SetDiamond(result.diamond);
                if (result.id == mFollowerInfo.id)
                {
                    // Only the button is changed at once; the next call to InitAction reads the
                    // new action from the follower info.
                    ExploreBtn.interactable = false;
                }
                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Follower_NotIdle"));
                break;
            case 3:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_DiamondNotEnough"));
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"));
                break;
        }
    }

    public void EndSearch()
    {
        // The bag check is done here before any request is sent. The server can still reply 3 for
        // a full item bag.
        if (GameInfo.gPlayerInfo.IsItemBagFull())
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"));
            return;
        }
            
        UIManager.StartHourglass(10f, false);
        Dictionary<string, string> vars = new Dictionary<string, string>();
        vars.Add("id", mFollowerInfo.id.ToString());
        StartCoroutine(NetworkHandler.SendWebRequest(
            "follower/endsearch", 
            vars,
            OnEndSearchCB));
    }

    private void OnEndSearchCB(object res)
    {
        UIManager.StopHourglass();
        var result = ((JObject)res).ToObject<FollowerEndSearchResult>();
        switch (result.result)
        {
            case 1:
                PlayerInfo playerInfo = GameInfo.gPlayerInfo;
                FollowerInfo followerInfo = playerInfo.followerInventory.GetFollowerInfo(result.id);

                // Marks the follower idle first, then records whether exp changed before
                // overwriting it, so the level check and panel refresh run only when exp actually
                // moved.
                followerInfo.action.SetIdle();
                bool expChanged = result.exp != followerInfo.exp;
                followerInfo.exp = result.exp;

                List<ItemInfo> items = result.items;
                for (int i = 0; i < items.Count; i++)
                {
                    ItemInfo item = items[i];
                    // A reward that carries a hero goes to the hero list; any other reward is
                    // added to item counts by id and amount.
                    if (item.hero != null)
                    {
                        playerInfo.AddHero(item.hero, false, true);
                    }
                    else
                    {
                        playerInfo.AddItemCount(item.id, item.amount);
                    }
                }

                ClientUtils.ShowReward(items);

                // The follower on screen gets a full refresh. Another follower only gets the level
                // check.
                if (mFollowerInfo.id == result.id)
                {
                    InitAction();
                    if (expChanged)
                    {
                        FollowerInfo.OnExpChanged();
                        CheckUpLevel(followerInfo.id);
                    }
                    FollowerInfo.RefreshOnInventoryChanged();
                }
                else if (expChanged)
                {
                    CheckUpLevel(followerInfo.id);
                }
                break;
            case 2:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Follower_NotSearch"));
                break;
            case 3:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"));
                break;
            case 4:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroBagFull"));
                break;
            case 5:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_HeroEggBagFull"));
                break;
            default:
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"));
                break;
        }
    }

    #endregion

    void OnDisable()
    {
        // Drops the model reference and attack timer while hidden. OnEnable's Init sets them up
        // again through the load callback.
        ScreenInteract.Model = null;
        ScreenInteract.ClearAttackTimer();
        Button_ArCamera.interactable = false;
    }
}
