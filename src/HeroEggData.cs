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

    private Egg mEgg;
    private float mHatchTime;

    public void Init(Egg egg, int secondsLeft, UnityAction onClick)
    {
        mEgg = egg;
        mHatchTime = Time.time + secondsLeft;
        icon.sprite = ClientUtils.LoadItemIcon(egg.id);
        // An egg outside an incubator shows no time.
        timeText.text = egg.incubatorid > 0 ? GUILocalizationRepo.GetLocalizedTimeString(secondsLeft) : string.Empty;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(onClick);
    }

    /// <summary>
    /// The time left counts down while the egg sits in an incubator.
    /// </summary>
    void Update()
    {
        if (mEgg != null && mEgg.incubatorid > 0)
        {
            timeText.text = GUILocalizationRepo.GetLocalizedTimeString(Mathf.Max(0, Mathf.CeilToInt(mHatchTime - Time.time)));
        }
    }
}
