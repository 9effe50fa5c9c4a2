using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;

/// <summary>
/// The map HUD: sightings bar, daily quest button, buff timers, the world boss catch timer, mail
/// button and the player's portrait. It registers itself as UIManager.UIHud when it wakes; a local
/// player that entered the game before it gets its buffs, news and mail set up then.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class UIHud : MonoBehaviour
{
    public SightingHUD SightingHUD;
    public DailyQuestHUD dailyQuestHUD;
    public TimerHUD IncenseHUD;
    public TimerHUD LuckyEggHUD;
    public TimerHUD SelfStopHUD;
    public HUD_WBCatchTimer WBCatchTimer;
    public GameObject Mail;

    public Text Nickname;
    public Text Level;
    public Image Portrait;

    void Awake()
    {
        UIManager.UIHud = this;
        if (GameInfo.gLocalPlayer != null)
        {
            GameInfo.gLocalPlayer.InitOnEnterGame();
        }
    }

    void Start()
    {
        RefreshPortrait();
        OpenDailyLogin();
    }

    /// <summary>
    /// The first sign-in of a day opens the daily login window with today's reward, once.
    /// </summary>
    void OpenDailyLogin()
    {
        LoginRewardItem login = GameInfo.gPlayerInfo.loginreward;
        GameInfo.gPlayerInfo.loginreward = null;
        if (login == null || login.first != 1)
        {
            return;
        }
        SignGroup group = login.signgroup;
        UIManager.OpenWindow(WindowTypes.DailyLogin, (GameObject window) =>
        {
            UI_DailyLogin dailyLogin = window.GetComponent<UI_DailyLogin>();
            dailyLogin.Init(group.rewards, group.nextdays, group.nextdaysreward, group.start, group.sign, login.first);
            dailyLogin.PlayAccumulatedLoginRewardAnim();
        });
    }

    /// <summary>
    /// Requests held back while the HUD was hidden are sent when it shows again.
    /// </summary>
    void OnEnable()
    {
        if (GameInfo.gLocalPlayer != null)
        {
            GameInfo.gLocalPlayer.OnShowHUD();
        }
    }

    void OnDestroy()
    {
        if (UIManager.UIHud == this)
        {
            UIManager.UIHud = null;
        }
    }

    public bool IsVisible()
    {
        return gameObject.activeInHierarchy && GetComponent<Canvas>().enabled;
    }

    public void RefreshPortrait()
    {
        PlayerInfo info = GameInfo.gPlayerInfo;
        Nickname.text = info.nickname;
        Level.text = info.level.ToString();
        Portrait.sprite = MonoSingleton<AssetLoader>.Instance.Load<Sprite>(string.Format("Textures_ui_portrait/portrait_{0}", info.gender));
    }

    public void OnClickMail()
    {
        UIManager.OpenDialog(WindowTypes.Dialog_Mail);
    }
}
