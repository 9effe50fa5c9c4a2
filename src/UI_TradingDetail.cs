/*
 * Lets the player pick one of their heroes to list for trade. Init stores the upload callback and
 * prepares the scroll view. Setup then fills the view with the given heroes, each tagged with its
 * index in GameInfo.gPlayerInfo.heros and a lock flag. Pressing a hero opens its detail window,
 * whose action opens a price dialog. Confirming there calls the stored callback with the entered
 * string, the diamond price and that index, then closes the dialog and both windows.
 */
using UnityEngine;
using Zallevex.JsonContractor;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UI_TradingDetail : BaseWindowBehaviour
{
    [SerializeField]
    private Transform contentParent;

    [SerializeField]
    private UI_GameIcon_Trading iconPrefab;

    [SerializeField]
    private List<Sprite> sortBySprite;

    [SerializeField]
    private Image heroSortButtonImg;

    private List<GameObject> list_toClear = new List<GameObject>();

    private Action<String, int, int> onPressUpload;

    [SerializeField]
    private HeroScrollView heroScrollView;
    private void Awake()
    {
        if (heroSortButtonImg == null || iconPrefab == null || contentParent == null)
        {
            Debug.LogWarning("one of element in trading detail is null" + gameObject.name);
        }
    }

    /// <summary>
    /// Runs before Setup, as UI_Trading calls it: it initialises the scroll view and sets the sort
    /// button to the saved setting.
    /// </summary>
    public void Init(Action<String, int, int> mOnPressUpload)
    {
        ChangeSprite(GameSettings.HeroSortSetting);

        heroScrollView.InitHeroScrollView();
        onPressUpload = mOnPressUpload;
    }

    public void Setup(List<HeroStats> list_stat)
    {
        var listIndexHeroSTate = new List<IndexHeroStats>();

        foreach (var hero in list_stat)
        {
            bool isLock = false;
            // A hero with hp at or below 0, a locked hero, or one with mf_real set is still
            // listed, but passed with isLock true.
            if (hero.hp <= 0 || hero.IsLocked() || hero.mf_real)
            {
                isLock = true;
            }

            var indexHeroStat = new IndexHeroStats(
                   GameInfo.gPlayerInfo.heros.IndexOf(hero), hero, isLock);

            listIndexHeroSTate.Add(indexHeroStat);

        }

        heroScrollView.Populate(listIndexHeroSTate);
        heroScrollView.SetHeroDataCallback(OnPress);
    }

    public void OnPress(int heroindex, HeroData herodata)
    {
        UIManager.OpenWindow(WindowTypes.HeroDetail, (GameObject window) =>
                 {
                     UI_Hero_Detail UITradingHeroDetail = window.GetComponent<UI_Hero_Detail>();

                     UITradingHeroDetail.Init(-1,
                         heroindex, GameInfo.gPlayerInfo.heros[heroindex],
                          UI_Hero_Detail.HeroDetailSetting.TradingSell,
                         () =>
                         {
                             OnUploadPress(heroindex);
                         });
                 });
    }

    /// <summary>
    /// onPressUpload stays null unless Init was called. After the callback, the price dialog, the
    /// hero detail window and this window are closed through their close buttons, which leaves the
    /// trading window open for OnConfirmUpload's reply.
    /// </summary>
    private void OnUploadPress(int heroindex)
    {
        UIManager.OpenDialog(WindowTypes.Dialog_InputPrice, (GameObject window) =>
        {
            window.GetComponent<UI_DialogInputPrice>().SetupSell((String pass, int diamond) =>
            {
                if (onPressUpload != null)
                    onPressUpload(pass, diamond, heroindex);

                UIManager.CloseDialog(WindowTypes.Dialog_InputPrice);
                UIManager.GetWindowGameObject(WindowTypes.HeroDetail).GetComponent<UIWindow>().closeButton.onClick.Invoke();
                UIManager.GetWindowGameObject(WindowTypes.TradingDetail).GetComponent<UIWindow>().closeButton.onClick.Invoke();
            });
        });
    }

    [Obsolete]
    public void Setup2(List<HeroStats> list_stat)
    {
        // Destroys the icons from any earlier call, so the icons built below don't pile up on top
        // of them.
        this.Cleanup();

        foreach (var hero in list_stat)
        {
            UI_GameIcon_Trading icon = GameObject.Instantiate<UI_GameIcon_Trading>(iconPrefab);
            icon.transform.SetParent(contentParent);
            icon.transform.localScale = Vector3.one;
            int index = GameInfo.gPlayerInfo.heros.IndexOf(hero);
            icon.Setup(hero, index, onPressUpload);
            if (hero.hp <= 0 || hero.IsLocked() || hero.mf_real)
            {
                icon.DisableBtn();
            }
            list_toClear.Add(icon.gameObject);
        }
    }

    private void Cleanup()
    {
        foreach (var go in list_toClear)
        {
            Destroy(go);
        }
        list_toClear.Clear();
    }

    public void OnSortingPress()
    {
        UIManager.OpenDialog(WindowTypes.DialogStart, (GameObject window) =>
        {
            UI_HeroSort_Dialog heroSortDialog = window.GetComponent<UI_HeroSort_Dialog>();
            heroSortDialog.InitSortDialog(Sorting);
        });
    }

    /// <summary>
    /// Cleanup clears only Setup2's icons; Setup refills the scroll view with the list sorted by
    /// the new setting.
    /// </summary>
    private void Sorting(HeroSortSetting setting)
    {
        this.Cleanup();
        Setup(GameInfo.gPlayerInfo.SortHeroBy(setting));
        ChangeSprite(setting);
    }

    private void ChangeSprite(HeroSortSetting setting)
    {
        // sortBySprite needs one sprite for each setting, in enum order; a setting whose value is
        // 2 shows the third sprite.
        heroSortButtonImg.sprite = sortBySprite[(int)setting];
    }

    public override void OnCloseWindow()
    {
        this.Cleanup();
    }
}
