using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One requirement slot of a type collection: the hero or item icon, "had/needed", and a mark
/// once the requirement is met. Hero targets are item ids 101 to 1400, the hero id plus 100.
/// </summary>
public class CollectionTargetIcon : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text progressText;
    [SerializeField] private GameObject doneMark;

    public void InitHero(TargetData d)
    {
        icon.sprite = ClientUtils.LoadHeroIcon(d.id - 100);
        SetProgress(d);
    }

    public void InitItem(TargetData d)
    {
        icon.sprite = ClientUtils.LoadItemIcon(d.id);
        SetProgress(d);
    }

    public void Clear()
    {
        icon.sprite = null;
        progressText.text = string.Empty;
        doneMark.SetActive(false);
    }

    void SetProgress(TargetData d)
    {
        progressText.text = string.Format("{0}/{1}", d.current, d.required);
        doneMark.SetActive(d.current >= d.required);
    }
}
