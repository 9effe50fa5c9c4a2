/*
 * Pools HeroData tiles for one row. Each AddData or AddRefresh takes the next tile through
 * NextCell, fills it, and applies the row's stored callback, use-item flag and heal effect. The
 * count field marks how many tiles the current fill has used, so ClearRefresh can hide every tile
 * and keep it for reuse, while Clear destroys them all. The row-wide setters push new callbacks,
 * use-item state or sell marks to every tile made so far, hidden ones included.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zallevex.Common;
using Zallevex.JsonContractor;

/// <summary>
/// One recycled row of HeroScrollView: HeroData tiles made from the tile prefab as they are first
/// needed, filled left to right. ClearRefresh hides them for the next fill; Clear destroys them.
/// </summary>
public class HeroRowData : MonoBehaviour
{
    [SerializeField] private GameObject heroDataPrefab;

    private List<HeroData> cells = new List<HeroData>();
    /// <summary>
    /// Number of tiles used by the current fill; tiles at or past this index are hidden spares.
    /// </summary>
    private int count;
    private UnityAction<int, HeroData> mCallback;
    private IInventoryItem mUseItem;
    private GameObject mHealAnim;

    public void Init()
    {
        Clear();
    }

    /// <summary>
    /// A null callback keeps the one already set on the row.
    /// </summary>
    public void AddData(HeroStats h, int bagIndex, int dataIdx, UnityAction<int, HeroData> cb, bool disabled, IInventoryItem useItem, GameObject healAnim, bool selected)
    {
        if (cb != null)
        {
            mCallback = cb;
        }
        mUseItem = useItem;
        mHealAnim = healAnim;
        AddRefresh(h, bagIndex, dataIdx, disabled, selected);
    }

    public void AddRefresh(HeroStats h, int bagIndex, int dataIdx, bool disabled, bool selected)
    {
        // Reads mCallback, mUseItem and mHealAnim as AddData last stored them, so a refresh keeps
        // the row's settings.
        HeroData cell = NextCell();
        cell.UpdateHeroData(h, bagIndex);
        cell.dataIndex = dataIdx;
        cell.SetState(disabled, selected);
        cell.SetCallback(mCallback);
        cell.SetUseItem(mUseItem != null, mHealAnim);
    }

    /// <summary>
    /// Writes straight into an existing tile without taking a new one; cell must be below the
    /// number of tiles made so far, or the list index throws.
    /// </summary>
    public void UpdateData(int cell, HeroStats h, int bagIndex, int dataIdx)
    {
        cells[cell].UpdateHeroData(h, bagIndex);
        cells[cell].dataIndex = dataIdx;
    }

    /// <summary>
    /// Keeps the objects: with five tiles made, three adds after this reuse tiles 0 to 2 and leave
    /// 3 and 4 hidden.
    /// </summary>
    public void ClearRefresh()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].gameObject.SetActive(false);
        }
        count = 0;
    }

    public void Clear()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            if (cells[i] != null)
            {
                Destroy(cells[i].gameObject);
            }
        }
        cells.Clear();
        count = 0;
    }

    public void SetCallbacks(UnityAction<int, HeroData> cb)
    {
        mCallback = cb;
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].SetCallback(cb);
        }
    }

    /// <summary>
    /// A tap opens the hero's detail window, the plain behaviour of the hero list.
    /// </summary>
    public void InitHeroClick()
    {
        SetCallbacks(OpenHeroDetail);
    }

    public void InitItemDetails(IInventoryItem useItem)
    {
        mUseItem = useItem;
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].SetUseItem(useItem != null, mHealAnim);
        }
    }

    public void ToggleOnClickSell(bool show)
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].ShowSell(show);
        }
    }

    HeroData NextCell()
    {
        // A new tile is instantiated only when every made tile is in use, so the pool grows to the
        // largest fill seen.
        if (count == cells.Count)
        {
            GameObject go = Instantiate(heroDataPrefab);
            go.transform.SetParent(transform, false);
            cells.Add(go.GetComponent<HeroData>());
        }
        HeroData cell = cells[count++];
        cell.gameObject.SetActive(true);
        return cell;
    }

    void OpenHeroDetail(int bagIndex, HeroData data)
    {
        // Finds the hero by the list position set on the tile, not by its bag index.
        GetComponentInParent<HeroScrollView>().OpenHeroDetail(data.dataIndex);
    }
}
