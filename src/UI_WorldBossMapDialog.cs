using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Where a world boss appears: its name and the spawn point's coordinates.
/// </summary>
public class UI_WorldBossMapDialog : MonoBehaviour
{
    [SerializeField]
    private Text BossName;

    [SerializeField]
    private Text Position;

    public void Init(float lat, float lng, string bossname)
    {
        BossName.text = bossname;
        Position.text = string.Format("{0:0.000000}, {1:0.000000}", lat, lng);
    }

    public void OnCloseButton()
    {
        gameObject.SetActive(false);
    }
}
