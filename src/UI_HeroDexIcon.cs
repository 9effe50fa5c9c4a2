/*
 * Shows one hero slot in the dex grid, with the icon, frame, number and click behaviour depending
 * on whether the hero was caught, seen or neither. Setup(int) reads the status from
 * GameInfo.gHeroDex and passes it on to Setup(int, HeroIconStatus). For caught or seen heroes, a
 * click opens the hero detail window for the stored id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_HeroDexIcon : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text idText;
    [SerializeField]
    private Button button;
    [SerializeField]
    private Transform iconbase;
    [SerializeField]
    private Image image_frame;

    public enum HeroIconStatus
    {
        Caught,
        Seen,
        None,
    }

    void Awake() 
    {
        if (icon == null 
            || idText == null 
            || button == null)
        {
            Debug.LogWarning("one of the entry in UI_HeroDexIcon is wrong : " + gameObject.name);
        }         
    }

    int heroid;

    public void Setup(int id)
    {
        HeroIconStatus type = HeroIconStatus.None;
        // Caught takes precedence over seen; with neither count above zero the status stays None.
        if (GameInfo.gHeroDex.dic_entry[id].caught > 0)
            type = HeroIconStatus.Caught;
        else if (GameInfo.gHeroDex.dic_entry[id].seen > 0)
            type = HeroIconStatus.Seen;

        Setup(id, type);
    }

    public void Setup(int id, HeroIconStatus type)
    {
        // Removing the listener first keeps repeated Setup calls from stacking click handlers, and
        // leaves None slots with no handler at all.
        button.onClick.RemoveListener(Execute);                        
        // Ids up to 50 always show; higher ids are hidden while their display id is past the last
        // seen display id.
        if (id > 50 &&
            Zallevex.Repository.HeroRepo.GetDisplayID(id) > GameInfo.gHeroDex.lastSeenHeroDisplayID)
        {
            gameObject.SetActive(false); 
        }
        else
            gameObject.SetActive(true);

        icon.sprite = ClientUtils.LoadHeroIcon(id);
        icon.color = IconColor(type);
        heroid = id;
        // Unknown heroes show the frame and number and no base, and are not clickable.
        if (type == HeroIconStatus.None)
        {
            image_frame.gameObject.SetActive(true);
            idText.gameObject.SetActive(true);            
            iconbase.gameObject.SetActive(false);

        }
        else
        {
            image_frame.gameObject.SetActive(false);
            idText.gameObject.SetActive(false);
            iconbase.gameObject.SetActive(true);

            button.onClick.AddListener(Execute);
        } 
    }

    public void Execute()
    {
        UIManager.OpenWindow(WindowTypes.HeroDexDetail, (window) =>
        {
            window.GetComponent<UI_HeroDexDetail>().Setup(heroid, false);
        });
    }

    Color IconColor(HeroIconStatus type)
    {
        switch (type)
        {
            case HeroIconStatus.Caught:
                return Color.white;
            case HeroIconStatus.Seen:
                // Seen heroes appear as a half-transparent black silhouette; None makes the icon
                // fully transparent.
                return new Color(0, 0, 0, 0.5f);
            case HeroIconStatus.None:
                return Color.clear;
        }
        return Color.clear;
    }
}
