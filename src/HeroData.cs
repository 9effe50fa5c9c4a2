using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zallevex.JsonContractor;
using Zallevex.Repository;

/// <summary>
/// One hero tile of the hero lists: icon, name, CP and HP, and a badge on a hero new to the dex.
/// A tap runs the action handed to InitHeroData, otherwise the list callback with the hero's bag
/// index and this tile.
/// </summary>
public class HeroData : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text nameText;
    [SerializeField] private Text cpText;
    [SerializeField] private Button button;
    [SerializeField] private GameObject info;
    [SerializeField] private GameObject disabledMask;
    [SerializeField] private GameObject selectedMark;
    [SerializeField] private GameObject sellMark;
    [SerializeField] private UI_Hero_New newBadge;
    public UI_ProgressBarC hpBar;

    private int mBagIndex = -1;
    /// <summary>
    /// Position of the hero in the list the scroll view shows, as HeroScrollView.OpenHeroDetail takes it.
    /// </summary>
    public int dataIndex;

    private Action mOnClick;
    private UnityAction<int, HeroData> mCallback;
    private GameObject mHealAnim;

    void Awake()
    {
        button.onClick.AddListener(OnClicked);
    }

    /// <summary>
    /// A null hero makes an empty slot; showInfo false hides name, CP and HP until a hero is set.
    /// </summary>
    public void InitHeroData(HeroStats hero, int index, Action onClick = null, bool showInfo = true)
    {
        mOnClick = onClick;
        UpdateHeroData(hero, index);
        info.SetActive(showInfo && hero != null);
    }

    public void UpdateHeroData(HeroStats hero, int index)
    {
        mBagIndex = index;
        if (hero == null)
        {
            icon.sprite = null;
            info.SetActive(false);
            return;
        }

        icon.sprite = ClientUtils.LoadHeroIcon(hero.id);
        nameText.text = string.IsNullOrEmpty(hero.name) ? HeroRepo.GetHeroById(hero.id).localizedname : hero.name;
        cpText.text = hero.cp.ToString();
        newBadge.gameObject.SetActive(hero.isNew);
        hpBar.Max = hero.hpMax;
        hpBar.Value = hero.hp;
        info.SetActive(true);
    }

    /// <summary>
    /// A disabled tile still shows its hero but takes no taps.
    /// </summary>
    public void SetState(bool disabled, bool selected)
    {
        button.interactable = !disabled;
        disabledMask.SetActive(disabled);
        selectedMark.SetActive(selected);
    }

    public void SetCallback(UnityAction<int, HeroData> callback)
    {
        mCallback = callback;
    }

    /// <summary>
    /// With an item to use, the hero's HP is shown and a tap plays the heal effect on the tile.
    /// </summary>
    public void SetUseItem(bool useItem, GameObject healAnim)
    {
        hpBar.gameObject.SetActive(useItem);
        mHealAnim = healAnim;
    }

    public void ShowSell(bool show)
    {
        sellMark.SetActive(show);
    }

    void OnClicked()
    {
        if (mOnClick != null)
        {
            mOnClick();
            return;
        }
        if (mHealAnim != null)
        {
            GameObject anim = Instantiate(mHealAnim);
            anim.transform.SetParent(transform, false);
        }
        if (mCallback != null)
        {
            mCallback(mBagIndex, this);
        }
    }
}
