/*
 * Lets the player pick a gender and a colour index for each avatar part, previews the choice on an
 * avatar instantiated under a spawner transform, and sends it to the server. Awake caches
 * per-gender tables from AvatarRepo, keyed by part and then colour index: icon colours for the
 * swatch and material paths for the avatar. m_SelectedColor maps each part's int value to its
 * current colour index and drives the swatch (UpdateColor), the avatar materials
 * (UpdateBodiesColor, UpdateBodyColor) and the saved data. Selecting a part sets a target pose
 * that Update eases the spawner toward each frame. In create-profile mode OK opens a nickname
 * dialog that leads to users/usercreate; otherwise a yes/no dialog leads to users/customize.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Zallevex.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using Zallevex.Repository;
using eui = UnityEngine.EventSystems;

public class UI_Customize : BaseWindowBehaviour
{
    /// <summary>
    /// Parent of the instantiated avatar; this transform is what gets moved and rotated to frame a
    /// part, and its layer is copied onto the avatar.
    /// </summary>
    [SerializeField]
    private Transform AvartarSpawner;

    /// <summary>
    /// Multiplied by Time.deltaTime as the lerp factor in Update: at 10 and 60 fps each frame
    /// covers about a sixth of the remaining angle.
    /// </summary>
    [SerializeField]
    private float RotateSpeed = 10;

    /// <summary>
    /// Same lerp scaling for position: at 10 and 60 fps about a sixth of the remaining distance is
    /// covered per frame.
    /// </summary>
    [SerializeField]
    private float MoveSpeed = 10;

    [SerializeField]
    private GameObject NicknameDialog;

    [SerializeField]
    private GameObject BackButton;

    [SerializeField]
    private Image ColorImage;

    [SerializeField]
    private UnityEngine.UI.Text Nickname;

    [SerializeField]
    private GameObject NicknameNotification;

    [SerializeField]
    private UnityEngine.UI.Text NicknameNotificationText;

    [SerializeField]
    private GameObject Hourglass;

    /// <summary>
    /// Starts as the PartType value 0 until OnChangePart sets it; every colour lookup and camera
    /// focus uses it.
    /// </summary>
    private PartType m_SelectedPart;

    /// <summary>
    /// Key is a PartType cast to int, value is that part's colour index, kept between 1 and the
    /// part's icon colour count by the next and previous buttons.
    /// </summary>
    private Dictionary<int, int> m_SelectedColor = new Dictionary<int, int>();
    /// <summary>
    /// Per-gender tables: part, then colour index, then a material path (here) or an HTML colour
    /// string (the icon tables).
    /// </summary>
    private Dictionary<PartType, Dictionary<int, string>> m_MaleMaterialPath = new Dictionary<PartType, Dictionary<int, string>>();
    private Dictionary<PartType, Dictionary<int, string>> m_FemaleMaterialPath = new Dictionary<PartType, Dictionary<int, string>>();
    private Dictionary<PartType, Dictionary<int, string>> m_MaleIconColor = new Dictionary<PartType, Dictionary<int, string>>();
    private Dictionary<PartType, Dictionary<int, string>> m_FemaleIconColor = new Dictionary<PartType, Dictionary<int, string>>();

    /// <summary>
    /// Chooses the save flow: nickname plus users/usercreate when true, confirmation plus
    /// users/customize when false.
    /// </summary>
    private bool m_bIsCreateProfile;
    /// <summary>
    /// True while Update is still easing the spawner toward m_EndPosition and m_EndRotation.
    /// </summary>
    private bool m_bIsMoving;

    private Vector3 m_EndPosition;
    private Quaternion m_EndRotation;
    /// <summary>
    /// Stored as the int value of AvatarGender so it can be compared with and assigned from
    /// gPlayerInfo.gender.
    /// </summary>
    private int m_Gender;

    GameObject m_Avatar;

    private void Awake()
    {
        m_MaleIconColor = AvatarRepo.GetIconColorList(AvatarGender.Male);
        m_FemaleIconColor = AvatarRepo.GetIconColorList(AvatarGender.Female);

        // Every PartType gets an entry in both material tables, so the lookups by part in
        // UpdateBodiesColor and UpdateBodyColor find a table.
        foreach (PartType part in System.Enum.GetValues(typeof(PartType)))
        {
            Dictionary<int, string> material_m = AvatarRepo.GetMaterialPathList(AvatarGender.Male, part);
            Dictionary<int, string> material_f = AvatarRepo.GetMaterialPathList(AvatarGender.Female, part);
            m_MaleMaterialPath.Add(part, material_m);
            m_FemaleMaterialPath.Add(part, material_f);
        }

        ResetSelectedColor();
    }

    /// <summary>
    /// Builds a fresh map with keys 0 to 8, all at colour index 1. These keys set how many parts
    /// UpdateBodiesColor applies and how many values SaveCustomizeData sends. GetColorCode and the
    /// colour buttons index the map by (int)m_SelectedPart, so the selected part's value must be
    /// one of them.
    /// </summary>
    void ResetSelectedColor()
    {
        m_SelectedColor = new Dictionary<int, int>();

        m_SelectedColor.Add(0, 1);
        m_SelectedColor.Add(1, 1);
        m_SelectedColor.Add(2, 1);
        m_SelectedColor.Add(3, 1);
        m_SelectedColor.Add(4, 1);
        m_SelectedColor.Add(5, 1);
        m_SelectedColor.Add(6, 1);
        m_SelectedColor.Add(7, 1);
        m_SelectedColor.Add(8, 1);
    }

    /// <summary>
    /// Profile creation always starts as Female; Init(true) keeps the current colour indices
    /// instead of reading them from player info.
    /// </summary>
    public void OnSceneLoaded()
    {
        m_Gender = (int)AvatarGender.Female;
        Init(true);
    }

    /// <summary>
    /// Runs the edit flow only when the player already has colours; it hides the profile window's
    /// avatar, which OnDisable shows again.
    /// </summary>
    void OnEnable()
    {
        if (GameInfo.gPlayerInfo.colors != null)
        {
            var profile_go = UIManager.GetWindowGameObject(WindowTypes.Profile);
            if (profile_go != null)
                profile_go.GetComponent<UI_Profile>().SetAvatarDisplayStatus(false);

            Init(false);
        }
    }

    /// <summary>
    /// In edit mode the gender and colours come from gPlayerInfo, with list position i setting part
    /// key i. The swatch is refreshed before the avatar is rebuilt, and OnUpdateAvatar then sets
    /// the camera target for whichever part is selected.
    /// </summary>
    public void Init(bool createProfile = false)
    {
        if (createProfile)
        {
            BackButton.SetActive(false);
        }
        else
        {
            m_Gender = GameInfo.gPlayerInfo.gender;

            for (int i = 0; i < GameInfo.gPlayerInfo.colors.Count; i++)
            {
                m_SelectedColor[i] = GameInfo.gPlayerInfo.colors[i];
            }
        }

        UpdateColor();

        m_bIsCreateProfile = createProfile;
        LoadAvatar();
        OnUpdateAvatar();
    }

    void LoadAvatar()
    {
        // Only one preview avatar exists at a time; the old one is destroyed before the prefab for
        // the current gender is instantiated.
        if (m_Avatar != null)
            GameObject.Destroy(m_Avatar);

        string characterPrefabPath = m_Gender == (int)AvatarGender.Male ? GameInfo.gMalePrefabPath : GameInfo.gFemalePrefabPath;
        m_Avatar = GameObject.Instantiate(MonoSingleton<AssetLoader>.Instance.Load<GameObject>(characterPrefabPath));
        ClientUtils.SetLayerRecursively(m_Avatar, AvartarSpawner.gameObject.layer);

        // Passing false keeps the prefab's local pose, so the avatar sits relative to the spawner
        // and follows its movement.
        m_Avatar.transform.SetParent(AvartarSpawner, false);
        UpdateBodiesColor();
    }

    /// <summary>
    /// Builds one material path per entry of m_SelectedColor, in the map's enumeration order, and
    /// applies them all. For example, key 2 with value 3 adds the path at index 3 of part 2's table
    /// for the current gender.
    /// </summary>
    void UpdateBodiesColor()
    {
        List<string> colors = new List<string>();
        var material_color = m_Gender == (int)AvatarGender.Male ? m_MaleMaterialPath : m_FemaleMaterialPath;

        foreach (KeyValuePair<int, int> pair in m_SelectedColor)
        {
            PartType part = (PartType)pair.Key;
            colors.Add(material_color[part][pair.Value]);
        }

        if (m_Avatar != null)
        {
            AvatarCustomizeController avatar = m_Avatar.GetComponent<AvatarCustomizeController>();
            if (avatar != null)
                avatar.UpdateBodiesColor(colors);
        }
    }

    /// <summary>
    /// Re-applies only the selected part's material; the colour buttons use this instead of
    /// rebuilding every part.
    /// </summary>
    void UpdateBodyColor()
    {
        var material_color = m_Gender == (int)AvatarGender.Male ? m_MaleMaterialPath : m_FemaleMaterialPath;

        if (m_Avatar != null)
        {
            int color_index = m_SelectedColor[(int)m_SelectedPart];

            AvatarCustomizeController avatar = m_Avatar.GetComponent<AvatarCustomizeController>();
            if (avatar != null)
                avatar.UpdateBodyColor(m_SelectedPart, material_color[m_SelectedPart][color_index]);
        }
    }

    /// <summary>
    /// The string from the UI must match a PartType name exactly, because Enum.Parse is
    /// case-sensitive here and throws on an unknown name.
    /// </summary>
    public void OnChangePart(string type)
    {
        m_SelectedPart = (PartType)System.Enum.Parse(typeof(PartType), type);
        UpdateColor();
        OnUpdateAvatar();
    }

    /// <summary>
    /// Maps the selected part to a camera framing; Skin and any unmatched value use the whole-body
    /// framing.
    /// </summary>
    void OnUpdateAvatar()
    {
        switch (m_SelectedPart)
        {
            case PartType.Skin:
                OnFocusNone();
                break;
            case PartType.Hair:
                OnFocusHair();
                break;
            case PartType.Earphone:
                OnFocusEarphone();
                break;
            case PartType.Gloves:
                OnFocusGloves();
                break;
            case PartType.Upper:
                OnFocusUpper();
                break;
            case PartType.Lower:
                OnFocusLower();
                break;
            case PartType.Shoe:
                OnFocusShoe();
                break;
            case PartType.Bag:
                OnFocusBag();
                break;
            case PartType.Glasses:
                OnFocusGlass();
                break;
            default:
                OnFocusNone();
                break;

        }
    }

    /// <summary>
    /// Whole-body pose, the same values ResetAvartarSpawner restores on disable.
    /// </summary>
    void OnFocusNone()
    {
        m_bIsMoving = true;
        m_EndPosition = new Vector3(0.018f, -0.501f, 2.25f);
        m_EndRotation = Quaternion.Euler(new Vector3(0f, 180f, 0));
    }

    /// <summary>
    /// Like the other focus methods, this only sets a target and raises m_bIsMoving; Update does
    /// the motion. The values differ by gender because each gender loads its own prefab.
    /// </summary>
    void OnFocusHair()
    {
        m_bIsMoving = true;
        if (m_Gender == (int)AvatarGender.Male)
        {
            m_EndPosition = new Vector3(0.006f, -0.945f, 0.509f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 205f, 0));
        }
        else
        {
            m_EndPosition = new Vector3(0.006f, -0.882f, 0.386f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 205.7031f, 0));
        }
    }

    void OnFocusGlass()
    {
        m_bIsMoving = true;
        if (m_Gender == (int)AvatarGender.Male)
        {
            m_EndPosition = new Vector3(0.001f, -0.997f, 0.36f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 190.3f, 0));
        }
        else
        {
            m_EndPosition = new Vector3(0.003f, -0.919f, 0.308f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 174.4f, 0));
        }
    }

    void OnFocusEarphone()
    {
        m_bIsMoving = true;
        if (m_Gender == (int)AvatarGender.Male)
        {
            m_EndPosition = new Vector3(0.024f, -0.997f, 0.36f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 233.8f, 0));
        }
        else
        {
            m_EndPosition = new Vector3(0.003f, -0.919f, 0.386f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 228.7f, 0));
        }
    }

    void OnFocusUpper()
    {
        m_bIsMoving = true;
        if (m_Gender == (int)AvatarGender.Male)
        {
            m_EndPosition = new Vector3(0.008f, -0.767f, 0.929f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 204.7f, 0));
        }
        else
        {
            m_EndPosition = new Vector3(-0.001953125f, -0.738f, 0.783f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 204.7f, 0));
        }
    }

    void OnFocusGloves()
    {
        m_bIsMoving = true;
        if (m_Gender == (int)AvatarGender.Male)
        {
            m_EndPosition = new Vector3(0.0f, -0.58f, 0.583f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 145.9f, 0));
        }
        else
        {
            m_EndPosition = new Vector3(-0.001953125f, -0.58f, 0.583f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 58.49998f, 0));
        }
    }

    void OnFocusLower()
    {
        m_bIsMoving = true;
        if (m_Gender == (int)AvatarGender.Male)
        {
            m_EndPosition = new Vector3(0.022f, -0.464f, 0.834f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 232f, 0));
        }
        else
        {
            m_EndPosition = new Vector3(0.0369873f, -0.563f, 0.503f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 181.2f, 0));
        }
    }

    void OnFocusShoe()
    {
        m_bIsMoving = true;

        if (m_Gender == (int)AvatarGender.Male)
        {
            m_EndPosition = new Vector3(0.022f, -0.105f, 0.834f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 252.8f, 0));
        }
        else
        {
            m_EndPosition = new Vector3(-0.001953125f, -0.196f, 0.918f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 205.7341f, 0));
        }
    }

    void OnFocusBag()
    {
        m_bIsMoving = true;

        if (m_Gender == (int)AvatarGender.Male)
        {
            m_EndPosition = new Vector3(0.027f, -0.641f, 0.505f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 258.1f, 0));
        }
        else
        {
            m_EndPosition = new Vector3(0f, -0.659f, 0.416f);
            m_EndRotation = Quaternion.Euler(new Vector3(0f, 211.7f, 0));
        }
    }

    /// <summary>
    /// Colour indices are kept across the switch and looked up again in the other gender's tables.
    /// The avatar is rebuilt from the new prefab and re-framed on the current part.
    /// </summary>
    public void OnGenderButton()
    {
        m_Gender = m_Gender == (int)AvatarGender.Male ? (int)AvatarGender.Female : (int)AvatarGender.Male;
        // The swatch takes the new gender's icon colour.
        UpdateColor();
        LoadAvatar();
        OnUpdateAvatar();
    }

    /// <summary>
    /// Creation asks for a nickname first; editing asks for confirmation and saves through
    /// OnConfirmEdit.
    /// </summary>
    public void OnOkButton()
    {
        if (m_bIsCreateProfile)
        {
            NicknameDialog.SetActive(true);
        }
        else
        {
            UIManager.OpenYesNoDialog(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CustomizeConfirmation"), OnConfirmEdit, null);
        }
    }

    void OnConfirmEdit()
    {
        SaveCustomizeData();
    }

    /// <summary>
    /// The name must be one or more CJK unified ideographs, ASCII letters or digits, and at most 8
    /// UTF-16 characters. "Abc123" passes; "ab c" fails on the space. GetVulgarities returns the
    /// offending text, which is shown in brackets, or an empty result when the name is acceptable.
    /// </summary>
    public void OnNicknameDialogYesButton()
    {
        var strPattern = "^[\\p{IsCJKUnifiedIdeographs}0-9A-Za-z]+$";
        Regex r = new Regex(strPattern);
        Match match = r.Match(Nickname.text);

        if (match.Success && Nickname.text.Length <= 8)
        {
            var result = VulgaritiesRepo.GetVulgarities(Nickname.text, false);
            if (string.IsNullOrEmpty(result))
            {
                HideSystemMessage();
                SaveCustomizeData();
            }
            else
            {
                ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_Has_Vulgarities") + " [" + result + "]");
            }
        }
        else
        {
            ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_NickNameHasInvalidChar"));
        }
    }

    public void OnNicknameDialogNoButton()
    {
        NicknameDialog.SetActive(false);
    }

    /// <summary>
    /// Colours go out as a JSON array of the map's values; with every part at the default it is
    /// "[1,1,1,1,1,1,1,1,1]". Creation shows this window's own Hourglass, while editing uses the
    /// shared UIManager hourglass, which EditAvatarCB stops.
    /// </summary>
    void SaveCustomizeData()
    {
        Dictionary<string, string> wwwForm = new Dictionary<string, string>();

        if (m_bIsCreateProfile)
        {
            Hourglass.SetActive(true);
            wwwForm.Add("gender", m_Gender.ToString());
            wwwForm.Add("colors", JsonConvert.SerializeObject(m_SelectedColor.Values.ToArray()));
            wwwForm.Add("nickname", Nickname.text);
            StartCoroutine(NetworkHandler.SendWebRequest("users/usercreate", wwwForm, CreateAvatarCB));
        }
        else
        {
            UIManager.StartHourglass();
            wwwForm.Add("gender", m_Gender.ToString());
            wwwForm.Add("colors", JsonConvert.SerializeObject(m_SelectedColor.Values.ToArray()));
            StartCoroutine(NetworkHandler.SendWebRequest("users/customize", wwwForm, EditAvatarCB));
        }
    }

    /// <summary>
    /// A result of 0 means the nickname is taken: the Hourglass animator gets "Signal" and a
    /// message is shown. A result of 1 stores the new player info and loads server data, the scene
    /// and scene init before going to the map. Any other result does nothing.
    /// </summary>
    void CreateAvatarCB(object res)
    {
        JObject json = (JObject)res;
        Zallevex.JsonContractor.PlayerInfo playerInfo = json.ToObject<Zallevex.JsonContractor.PlayerInfo>();
        if (playerInfo.result == 0)
        {
            Hourglass.GetComponent<Animator>().SetTrigger("Signal");
            ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_NickNameUsed"));
        }
        else if (playerInfo.result == 1)
        {
            NicknameDialog.SetActive(false);
            GameInfo.gPlayerInfo = playerInfo;
            List<GameLoader.TypeOfLoading> types = new List<GameLoader.TypeOfLoading>();
            types.Add(GameLoader.TypeOfLoading.RetrieveDataFromServer);
            types.Add(GameLoader.TypeOfLoading.Scene);
            types.Add(GameLoader.TypeOfLoading.SceneInit);
            MonoSingleton<GameLoader>.Instance.LoadAssets(types, () =>
            {
                MonoSingleton<SceneLoader>.Instance.GoToSceneType(SceneLoader.SceneType.Map);
            });
        }
    }

    void ShowSystemMessage(string message)
    {
        NicknameNotificationText.text = message;
        NicknameNotification.SetActive(true);
    }

    void HideSystemMessage()
    {
        NicknameNotification.SetActive(false);
    }

    /// <summary>
    /// The hourglass is stopped before the result is checked, so it clears on failure too. On
    /// success the profile window, the cached player info, the local player avatar (when no
    /// replacement is set) and the HUD portrait are refreshed. The window then closes through its
    /// close button's onClick, so that button's listeners run.
    /// </summary>
    void EditAvatarCB(object res)
    {
        UIManager.StopHourglass();
        JObject json = (JObject)res;
        Zallevex.JsonContractor.EditAvatarInfo info = json.ToObject<Zallevex.JsonContractor.EditAvatarInfo>();
        if (info.result == 1)
        {
            var profile_go = UIManager.GetWindowGameObject(WindowTypes.Profile);
            profile_go.GetComponent<UI_Profile>().RefreshAvatar(info.colors, info.gender);

            Zallevex.JsonContractor.PlayerInfo playerInfo = GameInfo.gPlayerInfo;
            playerInfo.gender = info.gender;
            playerInfo.colors = info.colors;

            //refresh character avatar if there is no costume attached
            if (playerInfo.followerInventory.replaceid == 0)
            {
                GameInfo.gLocalPlayer.LoadAvatar();
            }

            UIManager.UIHud.RefreshPortrait();
            GetComponent<UIWindow>().closeButton.onClick.Invoke();
        }
        else
        {
            UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_CustomizeAvatarFailed"), true);
        }
    }

    /// <summary>
    /// Wraps to 1 past the last colour: with 5 colours, index 5 becomes 6 and is reset to 1.
    /// </summary>
    public void OnNextColor()
    {
        int maxCount = GetMaxColorCount();
        m_SelectedColor[(int)m_SelectedPart] += 1;
        if (m_SelectedColor[(int)m_SelectedPart] > maxCount)
            m_SelectedColor[(int)m_SelectedPart] = 1;

        UpdateColor();
        UpdateBodyColor();
    }

    /// <summary>
    /// Wraps to the last colour below 1: with 5 colours, index 1 becomes 0 and is set to 5.
    /// </summary>
    public void OnPreviousColor()
    {
        int maxCount = GetMaxColorCount();
        m_SelectedColor[(int)m_SelectedPart] -= 1;
        if (m_SelectedColor[(int)m_SelectedPart] < 1)
            m_SelectedColor[(int)m_SelectedPart] = maxCount;

        UpdateColor();
        UpdateBodyColor();
    }

    /// <summary>
    /// The return value of TryParseHtmlString is ignored, so an unparseable code still assigns
    /// whatever colour the call leaves in the out value.
    /// </summary>
    void UpdateColor()
    {
        Color color = new Color();
        ColorUtility.TryParseHtmlString(GetColorCode(), out color);
        ColorImage.color = color;
    }

    string GetColorCode()
    {
        int index = m_SelectedColor[(int)m_SelectedPart];
        if (m_Gender == (int)AvatarGender.Male)
            return m_MaleIconColor[m_SelectedPart][index];
        else
            return m_FemaleIconColor[m_SelectedPart][index];
    }

    int GetMaxColorCount()
    {
        if (m_Gender == (int)AvatarGender.Male)
            return m_MaleIconColor[m_SelectedPart].Count;
        else
            return m_FemaleIconColor[m_SelectedPart].Count;
    }

    /// <summary>
    /// Eases the spawner's local position and world rotation toward the target each frame. Once
    /// within 0.1 degrees and 0.1 units it snaps exactly onto the target and stops. A missing
    /// spawner stops the motion.
    /// </summary>
    void Update()
    {
        if (m_bIsMoving)
        {
            if (AvartarSpawner == null)
            {
                m_bIsMoving = false;
                return;
            }

            AvartarSpawner.transform.localPosition = Vector3.Lerp(AvartarSpawner.transform.localPosition, m_EndPosition, Time.deltaTime * (MoveSpeed));
            AvartarSpawner.transform.rotation = Quaternion.Lerp(AvartarSpawner.transform.rotation, m_EndRotation, Time.deltaTime * (RotateSpeed));

            if (Quaternion.Angle(AvartarSpawner.transform.rotation, m_EndRotation) <= 0.1f && Vector3.Distance(AvartarSpawner.transform.localPosition, m_EndPosition) <= 0.1f)
            {
                AvartarSpawner.transform.rotation = m_EndRotation;
                AvartarSpawner.transform.localPosition = m_EndPosition;
                m_bIsMoving = false;
            }
        }
    }

    /// <summary>
    /// Leaves the spawner in the whole-body pose for the next opening, destroys the preview avatar
    /// and shows the profile window's avatar again.
    /// </summary>
    void OnDisable()
    {
        ResetAvartarSpawner();

        if (m_Avatar != null)
            GameObject.Destroy(m_Avatar);

        var profile_go = UIManager.GetWindowGameObject(WindowTypes.Profile);
        if (profile_go != null)
            profile_go.GetComponent<UI_Profile>().SetAvatarDisplayStatus(true);
    }

    void ResetAvartarSpawner()
    {
        AvartarSpawner.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        AvartarSpawner.transform.localPosition = new Vector3(0.018f, -0.501f, 2.25f);
    }
}
