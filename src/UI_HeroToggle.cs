using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Root of the Heroes window: switches between the hero tab and the egg tab. The window opens on
/// the hero tab; callers turn heroEggToggle on to show the eggs.
/// </summary>
public class UI_HeroToggle : MonoBehaviour
{
    public Toggle heroEggToggle;
    [SerializeField] private UI_Heroes heroes;
    [SerializeField] private UI_HeroEggs heroEggs;

    void Awake()
    {
        heroEggToggle.onValueChanged.AddListener(ShowEggs);
    }

    void OnEnable()
    {
        heroEggToggle.isOn = false;
        ShowEggs(false);
    }

    void ShowEggs(bool show)
    {
        heroes.gameObject.SetActive(!show);
        heroEggs.gameObject.SetActive(show);
    }
}
