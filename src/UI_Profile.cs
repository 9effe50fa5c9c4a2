using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Common;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// Player profile: nickname, level, coin, diamond and honor, and the avatar dressed in the saved
/// colours, one material per part as PlayerGhost dresses it on the map. Its customise panel
/// (UI_Customize, edit mode) is hidden until its button opens it.
/// </summary>
public class UI_Profile : MonoBehaviour
{
    [SerializeField] private Text Nickname;
    [SerializeField] private Text Level;
    [SerializeField] private Text Token;
    [SerializeField] private Text Diamond;
    [SerializeField] private Text HonorPoint;
    [SerializeField] private Transform AvatarSpawner;
    [SerializeField] private UI_Customize Customize;

    private GameObject m_Avatar;

    void Awake()
    {
        Customize.gameObject.SetActive(false);
    }

    public void OnCustomizeButton()
    {
        Customize.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        PlayerInfo info = GameInfo.gPlayerInfo;
        Nickname.text = info.nickname;
        Level.text = info.level.ToString();
        UpdateToken();
        RefreshAvatar(info.colors, info.gender);
    }

    public void UpdateToken()
    {
        PlayerInfo info = GameInfo.gPlayerInfo;
        Token.text = info.GetCoin().ToString();
        Diamond.text = info.GetDiamond().ToString();
        HonorPoint.text = info.GetHonor().ToString();
    }

    /// <summary>
    /// Replaces the shown avatar; colors holds one colour index per PartType, in its order.
    /// </summary>
    public void RefreshAvatar(List<int> colors, int gender)
    {
        if (m_Avatar != null)
            Destroy(m_Avatar);
        if (colors == null)
            return;

        string prefabPath = gender == (int)AvatarGender.Male ? GameInfo.gMalePrefabPath : GameInfo.gFemalePrefabPath;
        m_Avatar = Instantiate(MonoSingleton<AssetLoader>.Instance.Load<GameObject>(prefabPath));
        ClientUtils.SetLayerRecursively(m_Avatar, AvatarSpawner.gameObject.layer);
        m_Avatar.transform.SetParent(AvatarSpawner, false);

        List<string> materials = new List<string>();
        for (int i = 0; i < colors.Count; i++)
        {
            materials.Add(AvatarRepo.GetMaterialPath((AvatarGender)gender, (PartType)i, colors[i]));
        }
        AvatarCustomizeController avatar = m_Avatar.GetComponent<AvatarCustomizeController>();
        if (avatar != null)
            avatar.UpdateBodiesColor(materials);
    }

    /// <summary>
    /// Hidden while the customise screen shows its own avatar.
    /// </summary>
    public void SetAvatarDisplayStatus(bool show)
    {
        AvatarSpawner.gameObject.SetActive(show);
    }
}
