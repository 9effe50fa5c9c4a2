/*
 * Drives the stop panel on the map. Init clears the widgets and posts stop/getstopinfo, and
 * OnGetStopInfoCB then fills the small and big views, the eight roulette slots, the roll cost, the
 * lure and message-board widgets and the stop photo. A roll runs from OnClicked_Roll through an
 * optional confirmation to OnConfirmRoll, and OnRouletteCB advances mCurrentRollIndex and books
 * coins, items or heroes on the player. Using a lure chains users/uselure, then
 * social/openMsgBoard. Board reads and posts go to the host named in stopDetails.ip. The shared
 * parameters dictionary is cleared and refilled before each request, and Awake must run before
 * Init because it creates that dictionary.
 */
#region Using Declarations
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;
using UnityEngine.UI;

using Zallevex.Common.Entities;
using Zallevex.JsonContractor;
using Zallevex.Repository;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zallevex.Common;
#endregion

public class UI_Stop : MonoBehaviour
{
    /// <summary>
    /// Shown instead of a downloaded photo for the player's own stop and for business stops, which
    /// never request an image.
    /// </summary>
    public Sprite DefaultPicture;

    public Text StopName;
    public Image SmallPicture;
    public Text Topic;
    /// <summary>
    /// Filled from the player's diamond and coin totals by UpdateToken.
    /// </summary>
    public Text LabelDiamond;
    public Text LabelCoin;

    /// <summary>
    /// Big-view copies of the small-view name, topic and picture, kept in step by UpdateStopName,
    /// the topic callbacks and OnGetImageCB.
    /// </summary>
    public Text StopNameBig;
    public Text TopicBig;
    public Image BigPicture;

    public GameObject Big;
    /// <summary>
    /// One icon per roulette slot; slot i shows roulette entry mLootItems[i], so the on-screen
    /// order is a shuffle of the roulette order.
    /// </summary>
    public SpriteRenderer[] ItemIcons;
    public Image LootResult;
    public Text LootName;
    public ScrollRect MsgBoardScrollRect;

    public GameObject SpinGroup;

    public Animator LureObjAnimator;

    public Text SpinLeft;
    /// <summary>
    /// Spin meters, disabled from the last index backwards as rolls are used; OnRouletteCB indexes
    /// this array up to mTotalRolls - 1.
    /// </summary>
    public Image[] SpinIcons;
    public Sprite SpinMeter;
    public Sprite SpinMeterDisable;

    public GameObject BindCoin;
    public GameObject SpPriceObj;
    public Text Cost;
    public GameObject HeroLoot;
    public GameObject LureBtn;

    public UI_Stop_LureOn LureOnObj;
    public Image HeroIcon;
    public Transform ChatParent;
    public InputField ChatMsgInputField;
    public InputField TitleInputField;
    public Text LureTextCount;
    public GameObject ChatMessageObj;
    public GameObject SpecialHeroObj;
    public Transform SpecialHeroParent;
    public GameObject SpecialHero3D;
    public GameObject SpecialHero2D;
    public GameObject SpecialHeroTable;
    /// <summary>
    /// Indexed by slot: after a win, the button of the slot that shows the won roulette entry is
    /// invoked.
    /// </summary>
    public Button[] TestButtons;

    /// <summary>
    /// Null until a current, visible response arrives; reset to null on result 0 and in OnDisable,
    /// and the click handlers return early while it is null.
    /// </summary>
    private StopDetails stopDetails;
    /// <summary>
    /// Number of rolls per visit; matches the eight entries Reset puts in mLootItems.
    /// </summary>
    private int mTotalRolls = 8;
    /// <summary>
    /// -1 means no roll yet this visit. The next roll uses cost[mCurrentRollIndex + 1] and wins
    /// roulette[mCurrentRollIndex + 1]; OnDisable posts stop/close only when this is 0 or more.
    /// </summary>
    private int mCurrentRollIndex = -1;
    /// <summary>
    /// Slot-to-roulette mapping, a permutation of 0..7 rebuilt by Reset on each Init.
    /// </summary>
    private List<int> mLootItems = null;
    private int mCurrentChatLength = 0;
    /// <summary>
    /// "-1" marks the player's own stop.
    /// </summary>
    private string mStopId;
    /// <summary>
    /// mCDFinished, mNearToPlayer and mBagFull together decide in CheckSystemMessage whether this
    /// stop may be rolled.
    /// </summary>
    private bool mCDFinished;
    private bool mNearToPlayer;
    private bool mBagFull;
    private PlayerGhost player;

    private bool mIsSelfStop;
    private bool mIsBusinessStop;

    private bool GotVulgarities = false;
    private string Substringtext = string.Empty;

    /// <summary>
    /// Hero of the last hero entry met in slot order while drawing the roulette; opened by
    /// OnClicked_Hero.
    /// </summary>
    private int mHeroPrizeId = 0;

    /// <summary>
    /// Set after a successful post and cleared ten seconds later by EnableInputField.
    /// </summary>
    private bool IsSendMsgCoolDown = false;

    /// <summary>
    /// onEndEdit also fires when the field loses focus, so leaving the chat field submits it
    /// through OnSendChatMessage, whose empty-text check keeps that harmless.
    /// </summary>
    void Awake()
    {
        ChatMsgInputField.onEndEdit.AddListener((string msg) =>
        {
            OnSendChatMessage();
        });

        mLootItems = new List<int>();
        parameters = new Dictionary<string, string>();
        player = GameInfo.gLocalPlayer;

        GotVulgarities = false;
        IsSendMsgCoolDown = false;
        mCurrentChatLength = 0;
        Substringtext = string.Empty;
    }

    /// <summary>
    /// Reset must come before the default picture and self-stop name are set, because it blanks
    /// both. The flags are stored before the request so the callback and CheckSystemMessage see
    /// this visit's values.
    /// </summary>
    public void Init(string stopid, bool cdFinished, bool nearToPlayer, bool businessStop)
    {
        ChatMsgInputField.text = string.Empty;
        TitleInputField.text = string.Empty;
        Topic.text = string.Empty;
        TopicBig.text = string.Empty;
        MsgBoardScrollRect.verticalNormalizedPosition = 1.0f; //auto scroll to top

        // Old board entries are hidden, not destroyed; SetMessage reuses them for the next board.
        for (int i = 0; i < ChatParent.childCount; i++)
        {
            ChatParent.GetChild(i).gameObject.SetActive(false);
        }

        mIsSelfStop = stopid == "-1";

        Reset();

        mStopId = stopid;
        mCDFinished = cdFinished;
        mNearToPlayer = nearToPlayer;
        mIsBusinessStop = businessStop;
        PlayerInfo pi = GameInfo.gPlayerInfo;

        // Read once per visit; a bag that fills up later is not seen until the next Init.
        mBagFull = pi.IsItemBagFull();
        UpdateToken(false);
        LureBtn.SetActive(true);

        // Business stops keep the default picture but still get their name from the server through
        // UpdateStopName; only the self stop gets the localized name and loses the lure button.
        if (mIsSelfStop || businessStop)
        {
            SmallPicture.sprite = DefaultPicture;
            BigPicture.sprite = DefaultPicture;

            if (mIsSelfStop)
            {
                StopName.text = GUILocalizationRepo.GetLocalizedString("stop_Self");
                LureBtn.SetActive(false);
            }
            StopNameBig.text = StopName.text;
        }

        var player = GameInfo.gLocalPlayer;
        // Stopped in OnGetStopInfoCB only for the current, visible response; a stale response
        // leaves the hourglass to the newer request.
        UIManager.StartHourglass(10f);
        parameters.Clear();
        parameters.Add("lng", player.Longitude.ToString(CultureInfo.InvariantCulture));
        parameters.Add("lat", player.Latitude.ToString(CultureInfo.InvariantCulture));
        parameters.Add("id", stopid);

        // "1" only when all three hold; for example, cooldown finished and near but bag full sends
        // "0".
        parameters.Add("near", cdFinished && nearToPlayer && !mBagFull ? "1" : "0");

        // The stamp and the stop go with the request, to be told from the window's later ones.
        float fetchStopInfoTime = mFetchStopInfoTime = Time.time;

        // Run on the Coroutiner singleton, not this component, so the request keeps going if this
        // object is deactivated (Unity stops a component's own coroutines then); the callback
        // checks for that case itself.
        MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("stop/getstopinfo", parameters, (object res) => OnGetStopInfoCB(res, fetchStopInfoTime, stopid)));

        // CheckSystemMessage shows the blocking reason when entry is not allowed, so the tutorial
        // opens only on a stop that can be rolled.
        if (CheckSystemMessage())
        {
            ShowStopTutorial();
        }
    }

    /// <summary>
    /// Shows tutorial 7 at most once: marking step 4 done makes later visits skip it.
    /// </summary>
    void ShowStopTutorial()
    {
        if (!TutorialController.IsStepDone(4))
        {
            TutorialController.ShowTutorial(7);
            TutorialController.SetStepDone(4);
            TutorialController.SetStep(GameInfo.gPlayerInfo.step);
        }
    }

    /// <summary>
    /// Time.time of the latest Init; each getstopinfo callback carries its own copy and compares it
    /// with this field.
    /// </summary>
    private float mFetchStopInfoTime;

    /// <summary>
    /// A fresh shuffle per visit moves roulette entries to new slots. Removing HeroLoot's listeners
    /// keeps the ones added by OnGetStopInfoCB and ActivateSpecialSpin from piling up across
    /// visits.
    /// </summary>
    void Reset()
    {
        SpecialHero3D.SetActive(false);
        SpecialHero2D.SetActive(false);
        SpPriceObj.SetActive(false);

        mCurrentRollIndex = -1;
        mLootItems = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7 };
        ClientUtils.Shuffle(mLootItems);
        mHeroPrizeId = 0;

        StopName.text = string.Empty;
        StopNameBig.text = string.Empty;
        SmallPicture.sprite = null;
        BigPicture.sprite = null;
        for (int i = 0; i < ItemIcons.Length; i++)
        {
            ItemIcons[i].sprite = null;
        }
        LootResult.sprite = null;
        LootName.text = string.Empty;

        SpinGroup.SetActive(false);
        SpinLeft.text = mTotalRolls.ToString();
        for (int i = 0; i < SpinIcons.Length; i++)
        {
            SpinIcons[i].sprite = SpinMeter;
        }

        Cost.text = string.Empty;

        BindCoin.SetActive(false);
        HeroLoot.SetActive(false);
        HeroLoot.GetComponent<Button>().onClick.RemoveAllListeners();
    }

    /// <summary>
    /// The stop/close request also runs on the Coroutiner singleton, since this object is going
    /// inactive. Special-hero entries are destroyed because InitSpecialHeroUI instantiates new ones
    /// each visit.
    /// </summary>
    void OnDisable()
    {
        stopDetails = null;
        UIManager.CloseDialog(WindowTypes.Dialog_SystemMessage);

        // set used if haven't close.
        if (mCurrentRollIndex >= 0)
        {
            MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("stop/close", null));
        }

        LureOnObj.Reset();

        foreach (Transform child in SpecialHeroParent.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Keeps the localized self-stop name from being overwritten by the server name.
    /// </summary>
    void UpdateStopName(string name)
    {
        if (!mIsSelfStop)
        {
            StopName.text = name;
            StopNameBig.text = name;
        }
    }

    /// <summary>
    /// Three levels of validity. The object still exists (Unity's == null is true for a destroyed
    /// object); this is the latest Init (matching stamp); and the panel is visible. Example: Init
    /// at time 5, then at time 9; the time-5 reply fails the stamp test, so it can only book its
    /// enter reward and then returns without touching the UI.
    /// </summary>
    void OnGetStopInfoCB(object res, float fetchStopInfoTime, string stopid)
    {
        bool isSelfDestroyed = this == null;
        bool isCurrentUICall = !isSelfDestroyed && fetchStopInfoTime == mFetchStopInfoTime;
        bool isValidUICall = isCurrentUICall && this.gameObject.activeInHierarchy;

        var jobj = (JObject)(res);
        var sd = jobj.ToObject<StopDetails>();
        sd.CorrectParse();

        // The enter reward is granted server-side whenever result is 2, so it is booked on the
        // player, for the stop it was asked for, even for a stale response, as long as this object
        // still exists.
        if (sd.result == 2 && !isSelfDestroyed) // handle successful stop reward on enter
        {
            ShowRewardOnEnter(sd, stopid);
        }

        if (isValidUICall)
        {
            UIManager.StopHourglass();
            stopDetails = sd;
        }
        else
        {
            return;
        }

        // Result 0 clears stopDetails so the click handlers do nothing, hides the lure and blanks
        // the name, then returns before the board and photo steps. Result 1 shows only the name,
        // and result 2 also draws the roulette and spin group.
        switch (sd.result)
        {
            case 0:
                stopDetails = null;
                LureOnObj.gameObject.SetActive(false);
                UpdateStopName(string.Empty);
                return;
            case 1:
                UpdateStopName(stopDetails.name);
                break;
            case 2:
                UpdateStopName(stopDetails.name);
                // Set when ActivateSpecialSpin has already chosen HeroIcon, so the slot loop below
                // must not replace it.
                bool isSpecialButtonActive = false;
                if (sd.type == "0")
                {
                    HeroLoot.GetComponent<Button>().onClick.AddListener(OnClicked_Hero);
                }
                else if (sd.type == "1")
                {
                    ActivateSpecialSpin();
                    isSpecialButtonActive = true;
                }
                for (int i = 0; i < ItemIcons.Length; i++)
                {
                    // Each of the eight slots shows the roulette entry mLootItems gives it; a slot
                    // whose entry is past the end of a shorter roulette stays empty.
                    if (i >= mLootItems.Count) { break; }
                    if (mLootItems[i] >= stopDetails.roulette.Count) { continue; }
                    int itemid = stopDetails.roulette[mLootItems[i]];

                    int heroid = ClientUtils.GetHeroIdByItemid(itemid);

                    // Hero entries show a generic hero icon in their slot, and the hero itself is
                    // reachable through HeroLoot.
                    if (heroid > 0)
                    {
                        if (!isSpecialButtonActive)
                        {
                            HeroIcon.sprite = ClientUtils.LoadHeroIcon(heroid);
                        }

                        
                        HeroLoot.SetActive(true);
                        ItemIcons[i].sprite = AssetLoader.Instance.Load<Sprite>("UI_Icons_Item/item_GenericHero.png");
                        mHeroPrizeId = heroid;
                    }
                    else
                    {
                        ItemIcons[i].sprite = ClientUtils.LoadItemIcon(itemid);
                    }
                }
                // With mCurrentRollIndex still -1, this prices the first roll from cost[0].
                RefreshCost();
                SpinGroup.SetActive(true);
                break;
        }

        // An empty nickname means no lure is active: the topic and the chat box (the input field's
        // parent) are hidden. Otherwise LureOnObj gets those objects and GetTopic asks the board
        // host for the title, which needs stopDetails already set above.
        if (string.IsNullOrEmpty(stopDetails.nickname))
        {
            LureOnObj.gameObject.SetActive(false);
            Topic.text = string.Empty;
            TopicBig.text = string.Empty;
            ChatMsgInputField.gameObject.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            LureOnObj.Init(stopDetails.nickname, mStopId, ChatMsgInputField.gameObject.transform.parent.gameObject, Topic, TopicBig);
            ChatMsgInputField.gameObject.transform.parent.gameObject.SetActive(true);
            GetTopic();
        }
        // Only ordinary map stops have a photo to download; self and business stops keep
        // DefaultPicture.
        if (!mIsSelfStop && !mIsBusinessStop)
        {
            StartCoroutine(NetworkHandler.GetImage("stop/" + stopDetails.photo + ".jpg", OnGetImageCB));
        }
    }

    /// <summary>
    /// Takes stopid as a parameter, not mStopId, so a stale reply books its reward on the stop it
    /// was asked for. Each entry in items becomes its own reward of amount 1, so a repeated id
    /// gives two entries and adds 1 twice. The self stop updates the player's own cooldown; a map
    /// stop updates the entity system's cooldown and counts toward the Stop achievement.
    /// </summary>
    void ShowRewardOnEnter(StopDetails stopDetails, string stopid)
    {
        List<RewardItem> rewardItems = new List<RewardItem>();
        PlayerInfo pi = GameInfo.gPlayerInfo;
        pi.UpdateStopTimestamp(stopid);
        pi.AddXPGain(stopDetails.getxp_real);
        if (stopid == "-1")
        {
            GameInfo.gLocalPlayer.UpdateSelfStopCD();
        }
        else
        {
            GameInfo.gCombat.mEntitySystem.UpdateStopCD(stopid);
            AchievementController.AddProgress(AchievementType.Stop);
        }

        for (int i = 0; i < stopDetails.items.Count; i++)
        {
            RewardItem rewardItem = new RewardItem();
            rewardItem.itemid = stopDetails.items[i];
            rewardItem.amount = 1;
            rewardItems.Add(rewardItem);

            // update item count
            pi.AddItemCount(rewardItem.itemid,rewardItem.amount);
        }

        UIManager.OpenDialog(WindowTypes.Dialog_Reward, (GameObject window) =>
        {
            window.GetComponent<UI_RewardDialog>().Init(rewardItems);
        });
    }

    /// <summary>
    /// Builds one sprite covering the whole texture, with a bottom-left pivot and one pixel per
    /// unit, and shares it between the small and big pictures.
    /// </summary>
    void OnGetImageCB(Texture2D texture)
    {
        Rect spriteRect = new Rect(0, 0, texture.width, texture.height);
        Sprite newSprite = Sprite.Create(texture, spriteRect, new Vector2(0, 0), 1.0f);
        SmallPicture.sprite = newSprite;
        BigPicture.sprite = newSprite;
    }

    /// <summary>
    /// Prices roll mCurrentRollIndex + 1. Example with cost [0, 10]: at -1, cost[0] is 0, so it
    /// shows "Free" and hides BindCoin; at 0, cost[1] is 10, shown white if GetMoney() is at least
    /// 10, red otherwise; at 1, the index 2 is past the list, so the cost falls to 0 and shows a
    /// white "0" with BindCoin. At index 7 it shows the no-more-rolls text instead.
    /// </summary>
    void RefreshCost()
    {
        // out of limit.
        if (mCurrentRollIndex == mTotalRolls - 1)
        {
            BindCoin.SetActive(false);
            Cost.text = string.Format("<color=red>{0}</color>", GUILocalizationRepo.GetLocalizedSysMsgByName("sys_StopNoMoreRoll"));
        }
        else
        {
            bool isFreeCost = false;
            if (mCurrentRollIndex + 1 < stopDetails.cost.Count
                && stopDetails.cost[mCurrentRollIndex + 1] <= 0)
            {
                BindCoin.SetActive(false);
                Cost.text = string.Format("<color=white>{0}</color>", GUILocalizationRepo.GetLocalizedString("com_Free"));
                isFreeCost = true;
            }

            // enough limit.
            if (!isFreeCost)
            {
                BindCoin.SetActive(true);
                var cost = 0;
                if (mCurrentRollIndex + 1 < stopDetails.cost.Count)
                {
                    cost = stopDetails.cost[mCurrentRollIndex + 1];
                }
                if (GameInfo.gPlayerInfo.GetMoney() >= cost)
                {
                    Cost.text = string.Format("<color=white>{0}</color>", cost);
                }
                else
                {
                    Cost.text = string.Format("<color=red>{0}</color>", cost);
                }
            }
        }
    }

    /// <summary>
    /// Opens the hero detail for mHeroPrizeId; added as HeroLoot's listener for type "0" stops.
    /// </summary>
    public void OnClicked_Hero()
    {
        if(stopDetails == null) { return; }
        UIManager.OpenWindow(WindowTypes.HeroDexDetail, (GameObject window) =>
        {
            window.GetComponent<UI_HeroDexDetail>().Setup(mHeroPrizeId,true);
        });
    }

    /// <summary>
    /// Used by the single-hero HeroLoot listener and by each special-hero table entry.
    /// </summary>
    public void OnClicked_HeroByID(int heroid)
    {
        if (stopDetails == null) { return; }
        UIManager.OpenWindow(WindowTypes.HeroDexDetail, (GameObject window) =>
        {
            window.GetComponent<UI_HeroDexDetail>().Setup(heroid, true);
        });
    }

    #region LURE

    /// <summary>
    /// The count shown is of item 33, the same id OnClicked_Lure looks up and OnUseLureCallback
    /// takes one from.
    /// </summary>
    public void OnOpenLureWindow()
    {
        if (mIsSelfStop) { return; }

        if (mNearToPlayer)
        {
            LureObjAnimator.gameObject.SetActive(true);

            LureTextCount.text = "x" + GameInfo.gPlayerInfo.GetItemCount(33).ToString();
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_TooFarAway"), true);
        }        
    }

    /// <summary>
    /// Checks run in this order and stop at the first failure: a running lure countdown greater
    /// than status1 * 60 (for example status1 30 gives 1800, so a countdown of 2000 is refused); no
    /// item 33 left; an empty title; a title with vulgarities. The title itself is sent later, by
    /// OnUseLureCallback.
    /// </summary>
    public void OnClicked_Lure()
    {
        if (stopDetails == null || mIsSelfStop) { return; }

        var lure = GameRepo.ItemFactory.GetItemById(33);

        if (lure!=null && LureOnObj.GetCurrentLureCountDown() > lure.status1*60)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Lure_Time_Lesser"), true);
            return;
        }

        if (GameInfo.gPlayerInfo.GetItemCount(33) <= 0)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Lure_NotEnough"), true);
            return;
        }
        else if (string.IsNullOrEmpty(TitleInputField.text))
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Lure_Title_Empty"), true);
            return;
        }
        var vul = VulgaritiesRepo.GetVulgarities(TitleInputField.text);
        if (!string.IsNullOrEmpty(vul))
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Has_Vulgarities") + " [" + vul + "]", true);
            return;
        }
        else
        {
            parameters.Clear();
            parameters.Add("lng", player.Longitude.ToString(CultureInfo.InvariantCulture));
            parameters.Add("lat", player.Latitude.ToString(CultureInfo.InvariantCulture));
            parameters.Add("stopid", mStopId.ToString());
            UIManager.StartHourglass(10f);
            StartCoroutine(NetworkHandler.SendWebRequest("users/uselure", parameters, OnUseLureCallback));
        }
    }

    #endregion LURE

    #region ROLL
    /// <summary>
    /// CheckSystemMessage shows the blocking reason and returns false, so a blocked stop shows a
    /// message and does nothing else. The cost lookup matches RefreshCost, so a roll past the cost
    /// list is treated as free.
    /// </summary>
    public void OnClicked_Roll()
    {
        if (stopDetails == null) { return; }

        if (CheckSystemMessage())
        {
            if (stopDetails.result != 2)
            {
                return;
            }

            // out of limit.
            if (mCurrentRollIndex == mTotalRolls - 1)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_StopNoMoreRoll"), true);
            }
            else
            {
                // costs not enough
                var cost = 0;
                if (mCurrentRollIndex + 1 < stopDetails.cost.Count)
                {
                    cost = stopDetails.cost[mCurrentRollIndex + 1];
                }

                if (GameInfo.gPlayerInfo.GetMoney() < cost)
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"), true);
                }
                else
                {
                    // A confirmation is asked only when it is enabled and the roll costs
                    // something. The tip text depends on whether the cost exceeds GetCoin(), while
                    // affordability was checked against GetMoney().
                    if (GameSettings.StopConfirmationEnabled)
                    {
                        string isBindCoinTips = string.Empty;
                        if (cost > GameInfo.gPlayerInfo.GetCoin())
                        {
                            isBindCoinTips = GUILocalizationRepo.GetLocalizedString("shop_DoubleCurrencyConfirmation");
                        }
                        else
                        {
                            isBindCoinTips = GUILocalizationRepo.GetLocalizedString("shop_BindCoinConfirmation");
                        }
                        if (cost > 0)
                        {
                            UIManager.OpenYesNoDialog(isBindCoinTips, OnConfirmRoll, null, OnTipsCallback);
                        }
                        else
                        {
                            OnConfirmRoll();
                        }                        
                    }
                    else
                    {
                        OnConfirmRoll();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A false answer switches confirmations off in GameSettings, so later paid rolls go straight
    /// to OnConfirmRoll.
    /// </summary>
    void OnTipsCallback(bool isOn)
    {
        if (!isOn)
        {
            GameSettings.SetStopConfirmationEnabled(false);
        }
    }

    /// <summary>
    /// The stop id is captured so that a reply arriving after another stop has been opened is not
    /// drawn on it.
    /// </summary>
    void OnConfirmRoll()
    {
        UIManager.StartHourglass(10f);
        string currentStopId = mStopId;
        MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("stop/roulette", (object res) => OnRouletteCB(res, currentStopId)));
    }

    /// <summary>
    /// The hourglass is stopped for every reply. On result 2 the coins, diamonds and prize are
    /// booked even when the reply is stale; only the roll index and the display need a live panel
    /// on the same stop.
    /// </summary>
    void OnRouletteCB(object res, string currentStopId)
    {
        UIManager.StopHourglass();
        var jobj = (JObject)(res);
        var rsp = jobj.ToObject<StopRoulette>();

        bool isValidUICall = this != null && currentStopId == mStopId && this.gameObject.activeInHierarchy;

        switch (rsp.result)
        {
            case 0:
                if (isValidUICall)
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CoinNotEnough"), true);
                }
                break;
            case 1:
                if (isValidUICall)
                {
                    UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_StopNoMoreRoll"), true);
                    SpinGroup.SetActive(false);
                }
                break;
            case 2:
                if (isValidUICall)
                {
                    // Example of a first roll: the index goes from -1 to 0 and the prize is
                    // roulette[0]. If mLootItems is [5, 0, ...], FindIndex gives 1 and
                    // TestButtons[1] fires. next = 8 - 0 - 1 = 7, so SpinIcons[7] is greyed and
                    // SpinLeft shows 7; the eighth roll gives next 0.
                    mCurrentRollIndex++;
                    var itemid = stopDetails.roulette[mCurrentRollIndex];
                    var itemInfo = GameRepo.ItemFactory.GetItemById(itemid);
                    LootResult.sprite = ClientUtils.LoadItemIcon(itemid);
                    string lootName = itemInfo.localizedname;
                    var amount = rsp.reward.amount;
                    if (amount > 1)
                    {
                        lootName = lootName + " x " + amount;
                    }
                    LootName.text = lootName;
                    int index = mLootItems.FindIndex(x => x == mCurrentRollIndex);
                    TestButtons[index].onClick.Invoke();

                    var next = mTotalRolls - mCurrentRollIndex - 1;
                    SpinIcons[next].sprite = SpinMeterDisable;

                    SpinLeft.text = next.ToString();
                }
                var pi = GameInfo.gPlayerInfo;

                pi.SetCoin(rsp.coin);
                pi.SetDiamond(rsp.diamond);

                var hero = rsp.reward.hero;

                // A reward without a hero is a plain item; a hero reward is added and also brings
                // its XP gain.
                if (hero == null)
                {
                    pi.AddItemCount(rsp.reward.id, rsp.reward.amount);
                }
                else
                {
                    pi.AddHero(hero, false, true);
                    pi.AddXPGain(rsp.getxp);
                }

                if (isValidUICall)
                {
                    // Refreshes the balance labels and the price of the next roll after the
                    // server's new coin and diamond values.
                    UpdateToken(true);
                }
                break;
        }
    }
    #endregion

    #region BIG_MAP

    /// <summary>
    /// Only the self stop is refused. Msgid "-1" asks the board for its articles, where GetTopic
    /// uses "-2" for the title. The system message is closed while the big view is open and brought
    /// back by OnClicked_ClosBigMap.
    /// </summary>
    public void OnClicked_BigMap()
    {
        if (mIsSelfStop) { return; }

        // Without an active lure (or before the stop's info) there is no board to load, so the big
        // view just opens.
        if (stopDetails == null || string.IsNullOrEmpty(stopDetails.nickname))
        {
            Big.SetActive(true);
            return;
        }

        parameters.Clear();
        parameters.Add("id", mStopId);
        parameters.Add("msgid", "-1");
        StartCoroutine(NetworkHandler.SendWebRequest("social/getMsgBoard", parameters, OnReceiveArticleCallBack, "https://" + stopDetails.ip));
        Big.SetActive(true);
        UIManager.CloseDialog(WindowTypes.Dialog_SystemMessage);
    }

    /// <summary>
    /// Re-runs CheckSystemMessage so the blocking reason is visible again after the big view
    /// closes.
    /// </summary>
    public void OnClicked_ClosBigMap()
    {
        Big.SetActive(false);
        CheckSystemMessage();
    }

    #endregion BIG_MAP

    /// <summary>
    /// Returns true only when all three checks pass. It shows at most one message, in priority
    /// order: cooldown first, then distance, then full bag, so a stop both in cooldown and far away
    /// shows only sys_StopInCD.
    /// </summary>
    bool CheckSystemMessage()
    {
        if (!mCDFinished)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_StopInCD"), true);
        }
        else if (!mNearToPlayer)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_TooFarAway"), true);
        }
        else if (mBagFull)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_ItemBagFull"), true);
        }
        else
        {
            return true;
        }
        return false;
    }

    public void OnClicked_Close()
    {
        var mapCamera = Camera.main.GetComponent<MapCamera>();
        mapCamera.ReturnCamera();
    }

    #region MESSAGE_BOARD
    /// <summary>
    /// Also reached from onEndEdit. The cooldown check comes first, so leaving even an empty field
    /// during the cooldown shows the cooldown message; an empty field otherwise returns silently.
    /// </summary>
    public void OnSendChatMessage()
    {
        if (IsSendMsgCoolDown)
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_MessageBoard_CD"), true);
            return;
        }

        if (string.IsNullOrEmpty(ChatMsgInputField.text))
        {
            return;
        }

        var vul = Zallevex.Repository.VulgaritiesRepo.GetVulgarities(ChatMsgInputField.text);
        if (!string.IsNullOrEmpty(vul))
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Has_Vulgarities") + " [" + vul + "]", true);
            return;
        }
        else
        {
            UIManager.StartHourglass(10f);

            parameters.Clear();
            parameters.Add("id", mStopId);
            parameters.Add("msg", ChatMsgInputField.text);
            parameters.Add("name", GameInfo.gPlayerInfo.nickname);

            StartCoroutine(NetworkHandler.SendWebRequest("social/leaveMsg", parameters, OnSendChatMessageCallBack, "https://" + stopDetails.ip));
        }
    }

    #endregion MESSAGE_BOARD

    #region CALLBACK_NETWORK
    /// <summary>
    /// On result 1, one lure is taken locally and openMsgBoard is sent with the typed title. The
    /// hourglass keeps running until OnSetTitleNameCallBack stops it. The stop's lure is registered
    /// from the stopid and timestamp in the reply.
    /// </summary>
    void OnUseLureCallback(object res)
    {
        var jobj = (JObject)(res);
        if ((int)jobj["result"] == 1)//lured
        {
            GameInfo.gPlayerInfo.AddItemCount(33, -1);

            parameters.Clear();
            parameters.Add("id", mStopId);
            parameters.Add("title", TitleInputField.text);
            StartCoroutine(NetworkHandler.SendWebRequest("social/openMsgBoard", parameters, OnSetTitleNameCallBack, "https://" + stopDetails.ip));
            LureObjAnimator.Play("LureHide");
            ChatMsgInputField.gameObject.transform.parent.gameObject.SetActive(true);

            GameInfo.gCombat.mEntitySystem.UpdateStopLure(new Lure(jobj["stopid"].ToString(), (long)jobj["timestamp"]));
        }
        else
        {
            Debug.Log("error" + " : " + (int)jobj["result"]);
            UIManager.StopHourglass();
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
        }
    }

    /// <summary>
    /// On success, LureOnObj is started with the player's own nickname and the typed title becomes
    /// the topic. The title field is cleared only after being copied.
    /// </summary>
    void OnSetTitleNameCallBack(object res)
    {
        var jobj = (JObject)(res);
        if ((int)jobj["result"] == 1)
        {
            LureObjAnimator.Play("LureHide");
            LureOnObj.Init(GameInfo.gPlayerInfo.nickname, mStopId, ChatMsgInputField.gameObject.transform.parent.gameObject, Topic,TopicBig);
            Topic.text = TitleInputField.text;
            TopicBig.text = TitleInputField.text;
            TitleInputField.text = string.Empty;

            UIManager.StopHourglass();
        }
        else
        {
            Debug.Log("error" + " : " + (int)jobj["result"]);
            UIManager.StopHourglass();
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RequestFail"), true);
        }
    }

    /// <summary>
    /// A successful post returns the board, which SetMessage redraws. The cooldown is lifted by
    /// calling EnableInputField by name through Invoke after 10 seconds, so renaming that method
    /// would silently break it.
    /// </summary>
    void OnSendChatMessageCallBack(object res)
    {
        var jobj = (JObject)(res);
        if ((int)jobj["result"] == 1)
        {
            SetMessage(jobj);
            
            Invoke("EnableInputField", 10);

            ChatMsgInputField.text = string.Empty;
            IsSendMsgCoolDown = true;
        }
        else
        {
            IsSendMsgCoolDown = false;
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Lure_End"), true);
        }
        UIManager.StopHourglass();
    }

    /// <summary>
    /// Msgid "-2" returns the board title, read as "title" by OnReceiveTitleCallBack.
    /// </summary>
    void GetTopic()
    {
        parameters.Clear();
        parameters.Add("id", mStopId);
        parameters.Add("msgid", "-2");
        StartCoroutine(NetworkHandler.SendWebRequest("social/getMsgBoard", parameters, OnReceiveTitleCallBack, "https://" + stopDetails.ip));
    }

    /// <summary>
    /// Any result other than 1 leaves the topic as it was.
    /// </summary>
    void OnReceiveTitleCallBack(object res)
    {
        var jobj = (JObject)(res);
        Debug.Log("title result: " + (int)jobj["result"]);
        if ((int)jobj["result"] == 1)
        {
            Topic.text = (string)jobj["title"];
            TopicBig.text = Topic.text;
        }
    }

    void OnReceiveArticleCallBack(object res)
    {
        var jobj = (JObject)(res);
        SetMessage(jobj);
    }
    #endregion CALLBACK_NETWORK

    /// <summary>
    /// Existing children are reused in order; extra articles get new instances, and extra children
    /// are hidden. Example: 3 children and 5 articles fill 3 and create 2; 5 children and 2
    /// articles fill 2 and hide 3; equal counts fill all and create none. A reply without "article"
    /// hides them all.
    /// </summary>
    void SetMessage(JObject response)
    {
        var artJArr = (JArray)response["article"];
        if (artJArr == null)
        {
            for (int i = 0; i < ChatParent.childCount; i++)
            {
                ChatParent.GetChild(i).gameObject.SetActive(false);
            }

            return;
        }

        var currentChildCount = 0;
        var notFullLength = false;

        for (int i = 0; i < ChatParent.childCount; i++)
        {
            if (i >= artJArr.Count)
            {
                notFullLength = true;
                break;
            }
            Transform child = ChatParent.GetChild(i);
            child.gameObject.SetActive(true);
            Transform playerNameTransform = ClientUtils.FindDeepChild(child, "PlayerName");
            if (playerNameTransform != null)
                playerNameTransform.GetComponent<Text>().text = (string)artJArr[i]["name"];
            Transform messageTransform = ClientUtils.FindDeepChild(child, "TextMessage");
            if (messageTransform != null)
                messageTransform.GetComponent<Text>().text = (string)artJArr[i]["msg"];

            currentChildCount++;
        }

        if (!notFullLength)
        {
            for (int i = currentChildCount; i < artJArr.Count; i++)
            {
                GameObject chatMessageObj = GameObject.Instantiate(ChatMessageObj);
                chatMessageObj.transform.SetParent(ChatParent, false);
                chatMessageObj.transform.localPosition = Vector3.zero;
                chatMessageObj.transform.localScale = Vector3.one;
                Transform playerNameTransform = ClientUtils.FindDeepChild(chatMessageObj.transform, "PlayerName");
                if (playerNameTransform != null)
                    playerNameTransform.GetComponent<Text>().text = (string)artJArr[i]["name"];
                Transform messageTransform = ClientUtils.FindDeepChild(chatMessageObj.transform, "TextMessage");
                if (messageTransform != null)
                    messageTransform.GetComponent<Text>().text = (string)artJArr[i]["msg"];
            }
        }
        else
        {
            for (int i = currentChildCount; i < ChatParent.childCount; i++)
            {
                ChatParent.GetChild(i).gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Called by name from OnSendChatMessageCallBack through Invoke.
    /// </summary>
    void EnableInputField()
    {
        IsSendMsgCoolDown = false;
    }

    /// <summary>
    /// Created in Awake and shared by every request here; each sender clears it before adding its
    /// keys.
    /// </summary>
    private Dictionary<string, string> parameters;
    void ResetVulgaritiesInfo()
    {
        GotVulgarities = false;
        mCurrentChatLength = 0;
        Substringtext = string.Empty;
    }

    /// <summary>
    /// Init passes false because stopDetails is not loaded yet; OnRouletteCB passes true to reprice
    /// the next roll.
    /// </summary>
    public void UpdateToken(bool refreshcost)
    {
        var pi = GameInfo.gPlayerInfo;

        LabelDiamond.text = pi.GetDiamond().ToString();
        LabelCoin.text = pi.GetCoin().ToString();

        if (refreshcost && stopDetails != null)
        {
            RefreshCost();
        }
    }

    public void OnTokenButton()
    {
        UIManager.OpenWindow(WindowTypes.Shop);
    }

    /// <summary>
    /// Heroes are collected in roulette order and repeats are kept, so two entries for one hero
    /// count as two. With two or more, HeroLoot shows a generic icon and opens the shuffled hero
    /// table. With exactly one, it opens that hero directly. With none, HeroLoot stays as Reset
    /// left it.
    /// </summary>
    private void ActivateSpecialSpin()
    {
        SpecialHero3D.SetActive(true);
        SpecialHero2D.SetActive(true);
        SpPriceObj.SetActive(true);

        var heroIDs = new List<int>();

        for(int i =0; i < stopDetails.roulette.Count; i++)
        {
            int itemid = stopDetails.roulette[i];
            int heroid = ClientUtils.GetHeroIdByItemid(itemid);

            if(heroid > 0)
            {
                heroIDs.Add(heroid);
            }
        }

        if(heroIDs.Count >= 2)
        {
            HeroIcon.sprite = AssetLoader.Instance.Load<Sprite>("UI_Icons_Item/item_GenericHero.png");
            HeroLoot.GetComponent<Button>().onClick.AddListener(OnClickSpecialHeroBtn);
            InitSpecialHeroUI(heroIDs);
            HeroLoot.SetActive(true);
        }

        else if(heroIDs.Count == 1)
        {
            HeroIcon.sprite = ClientUtils.LoadHeroIcon(heroIDs[0]);
            HeroLoot.GetComponent<Button>().onClick.AddListener(() => { OnClicked_HeroByID(heroIDs[0]); });
            HeroLoot.SetActive(true);
        }
    }

    private void OnClickSpecialHeroBtn()
    {
        SpecialHeroTable.SetActive(true);
    }

    /// <summary>
    /// Shuffles the list in place. heroid is declared inside the loop body, so each button's
    /// closure keeps its own hero; capturing i would give every closure the loop's final value.
    /// </summary>
    void InitSpecialHeroUI(List<int> heroIDs)
    {
        ClientUtils.Shuffle(heroIDs);

        for (int i = 0; i < heroIDs.Count; i++)
        {
            var heroid = heroIDs[i];
            GameObject hero = GameObject.Instantiate(SpecialHeroObj);
            hero.transform.SetParent(SpecialHeroParent, false);
            hero.transform.localScale = Vector3.one;
            hero.transform.GetChild(0).GetComponent<Image>().sprite = ClientUtils.LoadHeroIcon(heroid);
            hero.GetComponent<Button>().onClick.AddListener(() => { OnClicked_HeroByID(heroid); });
        }
    }
}
