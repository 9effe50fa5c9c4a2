/*
 * Runs a dialog for picking a family icon, an icon color and a border color. Init records the
 * parent and the three current ids, puts a ToggleGroup on each container, and fills each container
 * with one toggle per FamilyRepo entry, switching on the toggle whose key matches the current id.
 * Each toggle change stores its key and sends a preview to the parent through UpdateIcon(true,
 * ...). OnConfirm sends the same ids with false, and OnCancel asks the parent to revert. Update
 * shows the OK button only while all three ids are set, and disabling the object destroys the
 * created toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Zallevex.Repository;

public class UI_EditIconDialog : MonoBehaviour
{
    [SerializeField]
    Transform IconContent;

    [SerializeField]
    GameObject FamilyIcon;

    [SerializeField]
    Transform FrameColorContent;

    [SerializeField]
    Transform IconColorContent;

    [SerializeField]
    GameObject ColorButton;

    [SerializeField]
    GameObject OkButton;

    [SerializeField]
    Button PreviousButton;

    [SerializeField]
    Button NextButton;

    /// <summary>
    /// Receives the preview, confirm and revert calls.
    /// </summary>
    UI_Family mParent;

    /// <summary>
    /// Holds the instances Init creates, so ClearIcon can destroy them.
    /// </summary>
    List<GameObject> mIconList;
    List<GameObject> mIconColorList;
    List<GameObject> mBorderColorList;

    /// <summary>
    /// Current ids; -1 in any of them hides the OK button in Update.
    /// </summary>
    int mSelectedIcon;
    int mSelectedIconColor;
    int mSelectedBorderColor;

    /// <summary>
    /// Each group makes its container's toggles mutually exclusive.
    /// </summary>
    ToggleGroup mIconGroup;
    ToggleGroup mIconColorGroup;
    ToggleGroup mBorderColorGroup;

    public void Init(UI_Family parent, int iconid, int iconcolorid, int bordercolorid)
    {
        mParent = parent;
        mSelectedIcon = iconid;
        mSelectedIconColor = iconcolorid;
        mSelectedBorderColor = bordercolorid;
        mIconList = new List<GameObject>();
        mIconColorList = new List<GameObject>();
        mBorderColorList = new List<GameObject>();
        // The paging buttons start on the first page, with previous off and next on.
        PreviousButton.interactable = false;
        NextButton.interactable = true;

        // An existing ToggleGroup is reused, so calling Init again does not add a second group to
        // the same container.
        mIconGroup = IconContent.gameObject.GetComponent<ToggleGroup>();
        if (mIconGroup == null) mIconGroup = IconContent.gameObject.AddComponent<ToggleGroup>();

        mIconColorGroup = IconColorContent.gameObject.GetComponent<ToggleGroup>();
        if (mIconColorGroup == null) mIconColorGroup = IconColorContent.gameObject.AddComponent<ToggleGroup>();
        
        mBorderColorGroup = FrameColorContent.gameObject.GetComponent<ToggleGroup>();
        if (mBorderColorGroup == null) mBorderColorGroup = FrameColorContent.gameObject.AddComponent<ToggleGroup>();

        InitIcon();
        InitIconColor();
        InitFrameColor();
    }

    void InitIcon()
    {
        var Iconlist = FamilyRepo.GetFamilyIcon();
        foreach (var iter in Iconlist)
        {
            GameObject go = Instantiate(FamilyIcon);
            go.GetComponent<UI_FamilyIcon>().Init(iter.Value);
            // The listener captures this local copy of the key, so each toggle reports its own id.
            int id = iter.Key;

            // isOn is set before the listener and group are attached, so this initial state does
            // not call OnIconButton.
            if (id == mSelectedIcon)
                go.GetComponent<Toggle>().isOn = true;
            else
                go.GetComponent<Toggle>().isOn = false;

            // The listener ignores isOn, so a toggle that the group switches off also calls
            // OnIconButton with its own id.
            go.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) { OnIconButton(id); });
            go.GetComponent<Toggle>().group = mIconGroup;

            // Passing false keeps the prefab's local layout under the container instead of its
            // world position.
            go.transform.SetParent(IconContent, false);
            mIconList.Add(go);
        }
    }

    void InitIconColor()
    {
        var colorList = FamilyRepo.GetFamilyIconColor();
        foreach (var iter in colorList)
        {
            GameObject go = Instantiate(ColorButton);
            go.GetComponent<UI_FamilyColor>().Init(iter.Value);
            int id = iter.Key;
            if (id == mSelectedIconColor)
                go.GetComponent<Toggle>().isOn = true;
            else
                go.GetComponent<Toggle>().isOn = false;

            go.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) { OnIconColorButton(id); });
            go.GetComponent<Toggle>().group = mIconColorGroup;
            go.transform.SetParent(IconColorContent, false);
            mIconColorList.Add(go);
        }
    }

    void InitFrameColor()
    {
        var colorList = FamilyRepo.GetFamilyBorderColor();
        foreach (var iter in colorList)
        {
            // Border colors reuse the ColorButton prefab from the icon-color list, with their own
            // group and container.
            GameObject go = Instantiate(ColorButton);
            go.GetComponent<UI_FamilyColor>().Init(iter.Value);
            int id = iter.Key;
            if (id == mSelectedBorderColor)
                go.GetComponent<Toggle>().isOn = true;
            else
                go.GetComponent<Toggle>().isOn = false;

            go.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) { OnBorderColorButton(id); });
            go.GetComponent<Toggle>().group = mBorderColorGroup;
            go.transform.SetParent(FrameColorContent, false);
            mBorderColorList.Add(go);
        }
    }

    void OnIconButton(int id)
    {
        mSelectedIcon = id;
        // true marks a preview; only OnConfirm sends false.
        mParent.UpdateIcon(true, mSelectedIcon, mSelectedIconColor, mSelectedBorderColor);
    }

    void OnIconColorButton(int id)
    {
        mSelectedIconColor = id;
        mParent.UpdateIcon(true, mSelectedIcon, mSelectedIconColor, mSelectedBorderColor);
    }

    void OnBorderColorButton(int id)
    {
        mSelectedBorderColor = id;
        mParent.UpdateIcon(true, mSelectedIcon, mSelectedIconColor, mSelectedBorderColor);
    }

    public void OnConfirm() 
    {
        mParent.UpdateIcon(false, mSelectedIcon, mSelectedIconColor, mSelectedBorderColor);
    }

    public void OnCancel()
    {
        // The selected ids are left as they are; the parent restores its own icon.
        mParent.RevertIcon();
    }

    private void Update()
    {
        // Checked every frame, so the button follows any change to the three ids.
        if (mSelectedIcon != -1 && mSelectedIconColor != -1 && mSelectedBorderColor != -1)
            OkButton.SetActive(true);
        else
            OkButton.SetActive(false);
    }

    void OnDisable()
    {
        // Because the toggles are destroyed here, Init must run again before the dialog is reused,
        // or the containers stay empty.
        ClearIcon();
    }

    void ClearIcon()
    {
        // The null checks cover a disable that happens before Init has ever run.
        if (mIconList != null)
        {
            foreach (var go in mIconList)
                Destroy(go);
        }

        if (mIconColorList != null)
        {
            foreach (var go in mIconColorList)
                Destroy(go);
        }

        if (mBorderColorList != null)
        {
            foreach (var go in mBorderColorList)
                Destroy(go);
        }
    }	
}
