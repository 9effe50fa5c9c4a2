using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// One egg of the egg tab: its icon, and the time left while it sits in an incubator.
/// </summary>
public class HeroEggData : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text timeText;
    [SerializeField] private Button button;

    public void Init(Egg egg, int secondsLeft, UnityAction onClick)
    {
        icon.sprite = ClientUtils.LoadItemIcon(egg.id);
        // An egg outside an incubator shows no time.
        timeText.text = egg.incubatorid > 0 ? GUILocalizationRepo.GetLocalizedTimeString(secondsLeft) : string.Empty;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(onClick);
    }
}
