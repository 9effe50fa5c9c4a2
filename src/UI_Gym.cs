using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Gym window: the gym's name and its trainers by CP, a button to register the gym and one to open
/// its trading market.
/// </summary>
public class UI_Gym : BaseWindowBehaviour
{
    [SerializeField]
    private Text GymName;

    [SerializeField]
    private Transform TrainerContent;

    [SerializeField]
    private GameObject TrainerData;

    [SerializeField]
    private Button RegisterButton;

    private int mGymId;

    private GymInfo mGymInfo;

    private bool mIsNear;

    private List<GameObject> mTrainerList = new List<GameObject>();

    public void InitGym(int gymid, GymInfo gyminfo, bool isnear)
    {
        mGymId = gymid;
        mGymInfo = gyminfo;
        mIsNear = isnear;

        GymName.text = gyminfo.name;

        ClearTrainers();
        if (gyminfo.trainerlist != null)
        {
            foreach (TrainerInfo trainer in gyminfo.trainerlist)
            {
                GameObject gameobj = Instantiate(TrainerData);
                gameobj.transform.SetParent(TrainerContent, false);
                MonsterJson hero = HeroRepo.GetHeroById(trainer.id);
                gameobj.GetComponent<UI_LeaderboardData>().InitData(trainer.name, hero == null ? string.Empty : hero.localizedname,
                    ClientUtils.LoadHeroIcon(trainer.id), trainer.cp, null);
                mTrainerList.Add(gameobj);
            }
        }

        // A gym can be registered only from nearby, once, and while fewer than three are held.
        RegisterButton.interactable = isnear && !GameInfo.gPlayerInfo.IsRegistedGym(gymid) && GameInfo.gPlayerInfo.RegisterGymValid_TotalCount();
    }

    public void OnRegisterButton()
    {
        UIManager.StartHourglass(10.0f);
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("id", mGymId.ToString());
        StartCoroutine(NetworkHandler.SendWebRequest("gym/regist", parameter, OnRegisterGymCB));
    }

    void OnRegisterGymCB(object res)
    {
        UIManager.StopHourglass();
        GymRegisterInfo registerinfo = ((JObject)res).ToObject<GymRegisterInfo>();
        if (registerinfo.result == 1)
        {
            GameInfo.gPlayerInfo.RegisterGym(new FavGymInfo() { id = registerinfo.id, name = mGymInfo.name });
            RegisterButton.interactable = false;
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RegistGymSuccess"), true);
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_RegistGymFailed"), true);
        }
    }

    public void OnTradingButton()
    {
        // Heroes can be listed only while standing at the gym.
        UIManager.OpenWindow(WindowTypes.Trading, (GameObject window) =>
        {
            window.GetComponent<UI_Trading>().Setup(mGymId, mIsNear, mIsNear);
        });
    }

    void ClearTrainers()
    {
        foreach (GameObject gameobj in mTrainerList)
        {
            if (gameobj != null)
            {
                Destroy(gameobj);
            }
        }
        mTrainerList.Clear();
    }

    void OnDisable()
    {
        ClearTrainers();
    }

    public override void OnCloseWindow()
    {
        Leave();
    }

    /// <summary>
    /// A closed gym window leaves the gym as the map's own leave path does: the gym state goes back
    /// to idle and the gym server's session ends.
    /// </summary>
    public static void Leave()
    {
        GameInfo.gLocalPlayer.LeaveGym(string.Empty);
        UIManager.StartHourglass(10f, true);
        MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("gym/leave-gym", GameInfo.OnGymLogoutCB));
    }
}
