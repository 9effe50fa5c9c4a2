using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Root of the Heroes window: switches between the hero tab, the egg tab and the dex tab. The
/// window opens on the hero tab; callers turn heroEggToggle on to show the eggs. The dex tab lays
/// out one icon per dex entry each time it is shown.
/// </summary>
public class UI_HeroToggle : MonoBehaviour
{
    public Toggle heroEggToggle;
    public Toggle heroDexToggle;
    [SerializeField] private UI_Heroes heroes;
    [SerializeField] private UI_HeroEggs heroEggs;
    [SerializeField] private GameObject heroDex;
    [SerializeField] private GameObject dexIconPrefab;

    private List<GameObject> mDexIcons = new List<GameObject>();

    void Awake()
    {
        heroEggToggle.onValueChanged.AddListener((bool on) => Show());
        heroDexToggle.onValueChanged.AddListener((bool on) => Show());
    }

    void OnEnable()
    {
        heroEggToggle.isOn = false;
        heroDexToggle.isOn = false;
        Show();
    }

    /// <summary>
    /// The tab buttons: each turns its toggle on and the others off.
    /// </summary>
    public void OnClicked_Heroes()
    {
        heroEggToggle.isOn = false;
        heroDexToggle.isOn = false;
    }

    public void OnClicked_Eggs()
    {
        heroDexToggle.isOn = false;
        heroEggToggle.isOn = true;
    }

    public void OnClicked_Dex()
    {
        heroEggToggle.isOn = false;
        heroDexToggle.isOn = true;
    }

    void Show()
    {
        bool eggs = heroEggToggle.isOn;
        bool dex = !eggs && heroDexToggle.isOn;
        heroes.gameObject.SetActive(!eggs && !dex);
        heroEggs.gameObject.SetActive(eggs);
        heroDex.SetActive(dex);
        if (dex)
        {
            PopulateDex();
        }
    }

    void PopulateDex()
    {
        foreach (GameObject icon in mDexIcons)
        {
            Destroy(icon);
        }
        mDexIcons.Clear();

        foreach (int heroId in GameInfo.gHeroDex.dic_entry.Keys.OrderBy(id => id))
        {
            GameObject icon = Instantiate(dexIconPrefab);
            icon.transform.SetParent(heroDex.transform, false);
            icon.GetComponent<UI_HeroDexIcon>().Setup(heroId);
            mDexIcons.Add(icon);
        }
    }
}
