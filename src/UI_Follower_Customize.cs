/*
 * Drives the follower customization panel, a parts menu whose buttons each open a list of options
 * for one avatar slot. Each part handler clears old entries through OnSeletePart and tells the
 * parent view which part to focus. It then fills the data and color lists, marking as selected the
 * entry that matches the avatar's current value or the follower's default. Entries report picks
 * through onItemSelected or RemoveBack, which reach the parent's avatar model only while
 * mEnableSelection is set. Init must run before any handler, since they all read mParent and
 * mFollowerInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using Zallevex.Common;
using Zallevex.Repository;

public class UI_Follower_Customize : MonoBehaviour
{
    public UI_Follower_Wardrobe Wardrobe;
    public GameObject PanelParts;
    public GameObject DressList;
    [Header("-----Data-----")]
    public GameObject PanelData;
    public Transform ContentDressData;
    public GameObject PrefabDressData;
    public ToggleGroup ToggleGroupData;
    [Header("-----Colors-----")]
    public GameObject PanelColor;
    public Transform ContentDressColor;
    public GameObject PrefabDressColor;
    public ToggleGroup ToggleGroupColor;
    [Header("-----Bottom Buttons-----")]
    public GameObject BtnBack;
    public GameObject BtnClose;
    public GameObject BtnWardrobe;

    /// <summary>
    /// Set by Init from the player's inventory. PopulateData filters options by what this follower
    /// has collected.
    /// </summary>
    Zallevex.JsonContractor.FollowerInfo mFollowerInfo;
    UI_Follower_Detail mParent;

    /// <summary>
    /// Cleared while a list is built and set again afterwards. Any selection call arriving during
    /// population is therefore ignored, so marking the current option does not push a change to the
    /// avatar.
    /// </summary>
    bool mEnableSelection;

    /// <summary>
    /// Returns the panel to its parts menu with Close and Wardrobe shown. The parent reference is
    /// kept for every later handler and dropped again in OnDisable.
    /// </summary>
    public void Init ( int followerid, UI_Follower_Detail parent )
    {
        mFollowerInfo = GameInfo.gPlayerInfo.followerInventory.GetFollowerInfo(followerid);
        mParent = parent;

        PanelParts.SetActive(true);
        DressList.SetActive(false);

        BtnBack.SetActive( false );
        BtnClose.SetActive ( true );
        BtnWardrobe.SetActive(true);
        gameObject.SetActive(true);
    }

    public void OnClicked_Hair()
    {
        PanelData.SetActive(true);
        PanelColor.SetActive(true);
        OnSeletePart();

        mParent.SelectPart("Hair", true);

        mEnableSelection = false;

        var avatar = mParent.FollowerAsyncModel.mCurrentAvatarInfo;
        // A value above 0 is the avatar's own choice, and 0 falls back to the follower's default:
        // avatar.hair 0 with a default of 12 preselects item 12. Hair styles are checked against
        // this follower's collection, while hair colors are checked against the shared wardrobe.
        PopulateData(ItemType.FollowerHair, avatar.hair > 0 ? avatar.hair : mParent.mFollowerJson.hair);
        PopulateSharedColor(ItemType.FollowerHairColor, avatar.haircolor > 0 ? avatar.haircolor : mParent.mFollowerJson.haircolor);

        mEnableSelection = true;
    }

    public void OnClicked_Face()
    {
        PanelData.SetActive(true);
        PanelColor.SetActive(false);
        OnSeletePart();

        mParent.SelectPart("Face", true);

        mEnableSelection = false;

        var avatar = mParent.FollowerAsyncModel.mCurrentAvatarInfo;
        PopulateData(ItemType.FollowerFace, avatar.face > 0 ? avatar.face : mParent.mFollowerJson.face);

        mEnableSelection = true;
    }

    public void OnClicked_Eye()
    {
        PanelData.SetActive(true);
        PanelColor.SetActive(true);
        OnSeletePart();

        mParent.SelectPart("Eye", true);

        mEnableSelection = false;

        var avatar = mParent.FollowerAsyncModel.mCurrentAvatarInfo;
        // Unlike hair and face, eye shapes are filtered by the inventory-wide wardrobe rather than
        // this follower's own collection.
        PopulateSharedData(ItemType.FollowerEye, avatar.eye > 0 ? avatar.eye : mParent.mFollowerJson.eye);
        PopulateSharedColor(ItemType.FollowerEyeColor, avatar.eyecolor > 0 ? avatar.eyecolor : mParent.mFollowerJson.eyecolor);

        mEnableSelection = true;

    }

    public void OnClicked_Body()
    {
        PanelData.SetActive(true);
        PanelColor.SetActive(false);
        OnSeletePart();

        mParent.SelectPart("Default", true);

        mEnableSelection = false;

        var avatar = mParent.FollowerAsyncModel.mCurrentAvatarInfo;
        PopulateData(ItemType.FollowerBody, avatar.body > 0 ? avatar.body : mParent.mFollowerJson.body);

        mEnableSelection = true;

    }

    public void OnClicked_BodyColor()
    {
        PanelData.SetActive(true);
        PanelColor.SetActive(true);
        OnSeletePart();

        mParent.SelectPart("Default", true);

        mEnableSelection = false;

        // Body Color
        var item = GameObject.Instantiate(PrefabDressData);
        item.transform.SetParent(ContentDressData, false);
        // A single fixed entry with id 0 and the body icon fills the data list, always selected,
        // so the color list holds the real choice.
        item.GetComponent<UI_Follower_Customize_DressData>().Init(this, ToggleGroupData, 0, ItemType.FollowerBodyColor, true);
        item.GetComponent<UI_Follower_Customize_DressData>().SetIcon(MonoSingleton<AssetLoader>.Instance.Load<Sprite>("UI_Icons_Follower/body.png"));

        var avatar = mParent.FollowerAsyncModel.mCurrentAvatarInfo;
        int selectionNow = avatar.bodycolor > 0 ? avatar.bodycolor : mParent.mFollowerJson.bodycolor;
        // Body colors are listed without any collection check, unlike the other color lists.
        var details = FollowerRepo.GetItemDetailsByType(mFollowerInfo.id, ItemType.FollowerBodyColor);
        for (int i = 0; i < details.Count; i++)
        {
            var itemColor = GameObject.Instantiate(PrefabDressColor);
            itemColor.transform.SetParent(ContentDressColor, false);
            itemColor.GetComponent<UI_Follower_Customize_DressData>().Init(this, ToggleGroupColor, details[i].itemid, ItemType.FollowerBodyColor, selectionNow == details[i].itemid);
            itemColor.GetComponent<UI_Follower_Customize_DressData>().SetColor(details[i].color);
        }

        mEnableSelection = true;

    }

    public void OnClicked_Back()
    {
        PanelData.SetActive(true);
        PanelColor.SetActive(false);
        OnSeletePart();

        mParent.SelectPart("Back", true);

        mEnableSelection = false;

        // Back
        var avatar = mParent.FollowerAsyncModel.mCurrentAvatarInfo;
        var itemNone = GameObject.Instantiate(PrefabDressData);
        itemNone.transform.SetParent(ContentDressData, false);
        // Back has no default fallback. A value of 0 means no back and is shown as an extra entry
        // with id 0, selected when the avatar has none.
        itemNone.GetComponent<UI_Follower_Customize_DressData>().Init(this, ToggleGroupData, 0, ItemType.FollowerBack, avatar.back == 0);
        itemNone.GetComponent<UI_Follower_Customize_DressData>().SetIcon(MonoSingleton<AssetLoader>.Instance.Load<Sprite>("UI_Icons_Follower/back_default.png"));

        // With no back, avatar.back is 0, so no listed item matches and only the empty entry is
        // selected.
        PopulateData(ItemType.FollowerBack, avatar.back );

        mEnableSelection = true;
    }

    public void OnClicked_Background()
    {
        PanelData.SetActive(true);
        PanelColor.SetActive(false);
        OnSeletePart();

        mParent.SelectPart("Default", true);

        mEnableSelection = false;

        // Background
        var avatar = mParent.FollowerAsyncModel.mCurrentAvatarInfo;
        PopulateSharedData(ItemType.FollowerBackground, avatar.background > 0 ? avatar.background : mParent.mFollowerJson.bg);

        mEnableSelection = true;
    }

    /// <summary>
    /// Lists this follower's options for one slot, skipping any whose wardrobe index the follower
    /// has not collected. It marks the entry whose item id equals selectionNow.
    /// </summary>
    void PopulateData(ItemType itemtype, int selectionNow)
    {
        var details = FollowerRepo.GetItemDetailsByType(mFollowerInfo.id, itemtype);
        for (int i = 0; i < details.Count; i++)
        {
            if (!mFollowerInfo.IsCollected(itemtype, details[i].wardrobeindex)) continue;

            var item = GameObject.Instantiate(PrefabDressData);
            item.transform.SetParent(ContentDressData, false);
            item.GetComponent<UI_Follower_Customize_DressData>().Init(this, ToggleGroupData, details[i].itemid, itemtype, selectionNow == details[i].itemid);
            item.GetComponent<UI_Follower_Customize_DressData>().SetItemIcon();
        }
    }

    /// <summary>
    /// Works like PopulateData but fills the color list with swatches and checks collection against
    /// the wardrobe shared by all followers.
    /// </summary>
    void PopulateSharedColor(ItemType itemtype, int selectionNow)
    {
        var share = GameInfo.gPlayerInfo.followerInventory.wardrobe;
        var details = FollowerRepo.GetItemDetailsByType(mFollowerInfo.id, itemtype);
        for ( int i = 0; i < details.Count; i++)
        {
            if (!share.IsCollected(itemtype, details[i].wardrobeindex)) continue;

            var item = GameObject.Instantiate(PrefabDressColor);
            item.transform.SetParent(ContentDressColor, false);
            item.GetComponent<UI_Follower_Customize_DressData>().Init(this, ToggleGroupColor, details[i].itemid, itemtype, selectionNow == details[i].itemid);
            item.GetComponent<UI_Follower_Customize_DressData>().SetColor(details[i].color);
        }
    }


    /// <summary>
    /// Shared-wardrobe variant for the data list, used for eyes and backgrounds.
    /// </summary>
    void PopulateSharedData(ItemType itemtype, int selectionNow)
    {
        var share = GameInfo.gPlayerInfo.followerInventory.wardrobe;
        var details = FollowerRepo.GetItemDetailsByType(mFollowerInfo.id, itemtype);
        for (int i = 0; i < details.Count; i++)
        {
            if (!share.IsCollected(itemtype, details[i].wardrobeindex)) continue;

            var item = GameObject.Instantiate(PrefabDressData);
            item.transform.SetParent(ContentDressData, false);
            item.GetComponent<UI_Follower_Customize_DressData>().Init(this, ToggleGroupData, details[i].itemid, itemtype, selectionNow == details[i].itemid); 
            item.GetComponent<UI_Follower_Customize_DressData>().SetItemIcon();
        }
    }

    /// <summary>
    /// Runs at the start of every part handler. It destroys the previous part's entries, swaps the
    /// parts menu for the dress list, and shows Back in place of Close and Wardrobe.
    /// </summary>
    void OnSeletePart()
    {

        DestroyDirty();

        PanelParts.SetActive(false);
        DressList.SetActive(true);

        BtnBack.SetActive(true);
        BtnClose.SetActive(false);
        BtnWardrobe.SetActive(false);
    }

    /// <summary>
    /// Forwards the picked item id to the parent's avatar model. The guard drops calls made while a
    /// list is being populated.
    /// </summary>
    public void onItemSelected(int itemid)
    {
        if (mEnableSelection)
            mParent.FollowerAsyncModel.ChangeItem(itemid);
    }

    /// <summary>
    /// Clears the back slot by passing 0, the same id the empty back entry uses.
    /// </summary>
    public void RemoveBack()
    {
        if ( mEnableSelection )
            mParent.FollowerAsyncModel.ChangeBack(0);
    }

    /// <summary>
    /// Reverses OnSeletePart. It clears both lists, restores the parts menu and its buttons, and
    /// resets the parent's focus to Default.
    /// </summary>
    public void OnClicked_BackPart()
    {
        DestroyDirty();

        PanelParts.SetActive(true);
        DressList.SetActive(false);

        BtnBack.SetActive(false);
        BtnClose.SetActive(true);
        BtnWardrobe.SetActive(true);

        mParent.SelectPart("Default", true);
    }

    public void OnClicked_OpenWardrobe()
    {
        Wardrobe.Init(mParent.mFollowerInfo.id);
    }

    /// <summary>
    /// Empties both option lists. It is called before each new list and on close, so entries from
    /// different parts never mix.
    /// </summary>
    void DestroyDirty()
    {
        foreach (Transform trans in ContentDressData)
            Destroy(trans.gameObject);

        foreach (Transform trans in ContentDressColor)
            Destroy(trans.gameObject);
    }

    void OnDisable()
    {
        DestroyDirty();
        // Tells the parent the customize panel closed, then drops the reference so a repeated
        // disable before the next Init does not notify it again.
        if(mParent != null)
            mParent.OnClicked_CloseCustomize();
        mParent = null;
    }
}
