/*
 * Displays a list of heroes as a recycling grid: an empty placeholder is created for every data
 * row so the scroll content has its full height, but only enough real row objects for the visible
 * area plus padding are instantiated and parented under placeholders. InitHeroScrollView must run
 * first to cache the ScrollRect, layout and cells per row. Populate then rebuilds placeholders and
 * rows and fills them. Scroll events move real rows between placeholders, refilling each from the
 * shared heroes list and selection map. Refresh rewrites the shown rows in place, and Clear
 * destroys everything Populate built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zallevex.JsonContractor;
using Zallevex.Common;
using System;
using System.Linq;

public class HeroScrollView : MonoBehaviour {

    /* UI variables */
    ScrollRect scrollRect;
    Transform contentTransform;
    VerticalLayoutGroup verticalLayout;
    [Tooltip("Additional rows for scroll padding. Default 2"), Range(2, 4)]
    public int paddingRows = 2;
    public GameObject rowPrefab;
    bool bInitialized;
    /// <summary>
    /// Real row instances in on-screen order; entry 0 sits under placeholder currentTopIndex and
    /// each next entry under the following placeholder.
    /// </summary>
    List<GameObject> contentRowList;
    /// <summary>
    /// One placeholder per data row in list order; after InitRows its count equals maxRows.
    /// </summary>
    List<GameObject> emptyRowList;
    int maxRows;
    float visibleHeight;
    int numRowsAvailable;
    int numRowsVisible;
    Vector2 lastScrollPos;
    float topPadding;
    float iconHeight;
    float cellHeight;
    float maxHeight;
    int cellsPerRow;
    /// <summary>
    /// Zero-based data row, and placeholder index, held by contentRowList[0].
    /// </summary>
    int currentTopIndex = 0;
    /// <summary>
    /// One-based number of the topmost row seen at the last scroll update, compared with TopRowSeen
    /// to detect a row change.
    /// </summary>
    int currentFirstRow = 1;
    List<IndexHeroStats> heroes;
    Dictionary<int,HeroStats> selectedHeroes;
    /* Data */
	private void OnDisable()
	{
        // Rows and placeholders are destroyed when the view is disabled, so showing it again needs
        // a new Populate.
        Clear();
        selectedHeroes = null;
    }
    public void InitHeroScrollView()
    {
        currentTopIndex = 0;
        currentFirstRow = 1;
        scrollRect = gameObject.GetComponent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = 1f;  // top  position is 1f. bottom is 0f
            emptyRowList = new List<GameObject>();
            contentRowList = new List<GameObject>();
            contentTransform = scrollRect.content.transform;
            verticalLayout = scrollRect.content.GetComponent<VerticalLayoutGroup>();
            visibleHeight = this.gameObject.GetComponent<RectTransform>().rect.height;
        }
        // cellsPerRow is the number of heroes per row in all index math below, read from the
        // prefab grid's column constraint.
        if (rowPrefab != null)
        {
            GridLayoutGroup gridLayoutGroup = rowPrefab.GetComponent<GridLayoutGroup>();
            cellsPerRow = gridLayoutGroup.constraintCount;
        }
    }
    public void Populate(List<IndexHeroStats> heroes, IInventoryItem useItem = null, GameObject healAnim = null, Dictionary<int,HeroStats> selectedheroes = null)
    {
        Clear();
        // Rounds up so a partial last row still gets a placeholder; e.g. 10 heroes with 4 per row
        // gives 3 rows.
        int rowcount = Mathf.CeilToInt(heroes.Count * 1.0f / cellsPerRow);
        InitRows(rowcount);
        this.heroes = heroes;
        int scrollNdx = 0;
        // Starts from currentTopIndex, which InitRows may have clamped, so contentRowList[k] shows
        // data row currentTopIndex + k.
        int dataOffset = currentTopIndex;
        while (scrollNdx < numRowsAvailable)
        {
            int curstart = dataOffset * cellsPerRow;// Get the half idx based on the content rows
            GameObject item = contentRowList[scrollNdx];
            for (int c = 0; c < cellsPerRow; ++c)
            {
                var heroRowData = item.GetComponent<HeroRowData>();
                int dataIdx = curstart + c;
                // Stops early on the final partial row, leaving its remaining cells without data.
                if (dataIdx >= this.heroes.Count)
                    break;
                IndexHeroStats indexhero = this.heroes[dataIdx];
                HeroStats hero = this.heroes[dataIdx].herostats;//get ownings idx
                int selectedValue = -1;
                // The map is kept so RefreshNewRow can read it when rows are recycled during
                // scrolling.
                selectedHeroes = selectedheroes;
                if (selectedHeroes != null)
                {
                    // With no entry holding this hero, FirstOrDefault yields a default pair whose
                    // Key is 0, so only keys of 1 or more mark a hero as selected below.
                    selectedValue = selectedHeroes.FirstOrDefault(h => h.Value == hero).Key;
                }
                heroRowData.AddData(hero, indexhero.index, dataIdx,null, indexhero.disabledBtn, useItem, healAnim, selectedValue < 1 ? false : true);
            }
            scrollNdx++;
            dataOffset++;
        }
    }

    /// <summary>
    /// Rewrites the shown rows from a new list without recreating rows or placeholders, so the list
    /// should keep the row count of the last Populate; selection state is not touched.
    /// </summary>
    public void Refresh(List<IndexHeroStats> heroes, IInventoryItem useItem = null, GameObject healAnim = null)
    {
        this.heroes = heroes;
        int scrollNdx = 0;
        int dataOffset = currentTopIndex;
        while (scrollNdx < numRowsAvailable)
        {
            int curstart = dataOffset * cellsPerRow;// Get the half idx based on the content rows
            GameObject item = contentRowList[scrollNdx];
            for (int c = 0; c < cellsPerRow; ++c)
            {
                var heroRowData = item.GetComponent<HeroRowData>();
                int dataIdx = curstart + c;
                if (dataIdx >= this.heroes.Count)
                    break;
                IndexHeroStats indexhero = this.heroes[dataIdx];
                HeroStats hero = this.heroes[dataIdx].herostats;//get ownings idx

                heroRowData.UpdateData(c, hero, indexhero.index, dataIdx);
            }
            scrollNdx++;
            dataOffset++;
        }
    }

    public void InitRows(int maxrows)
    {
        maxRows = maxrows;

        if (scrollRect != null)
        {//fill empty
            topPadding = verticalLayout.padding.top;
            iconHeight = rowPrefab.GetComponent<RectTransform>().rect.height;// icon
            cellHeight = verticalLayout.spacing + iconHeight; //with spaceing
            maxHeight = maxRows * cellHeight + iconHeight; // the whole height for empty rows and real one icon

            // Rounds up so a partly visible row counts; e.g. a 500 high view with 110 per row
            // gives 5.
            numRowsVisible = (int)Math.Ceiling(visibleHeight / cellHeight);
            int capacity = numRowsVisible + paddingRows; // extend number
            // e.g. 5 visible plus 2 padding gives 7; with only 3 data rows just 3 real rows are
            // made.
            int boundary = maxRows >= capacity ? capacity : maxRows;
            numRowsAvailable = boundary;//how many which we need to print

            GameObject content = verticalLayout.gameObject;

            // init emptyRowList
            for (int c = 1; c <= maxRows; ++c)
            {
                GameObject newrow = new GameObject("row " + c);
                RectTransform _RectTransform = newrow.AddComponent<RectTransform>();
                LayoutElement _LayoutElement = newrow.AddComponent<LayoutElement>();
                // Each placeholder is one row tall so the VerticalLayoutGroup gives the content
                // its full scroll height even where no real row is attached.
                _LayoutElement.preferredHeight = iconHeight;
                newrow.transform.SetParent(content.transform, false);
                emptyRowList.Add(newrow);
            }

            int totalListingCount = emptyRowList.Count;

            // reset to top
            if (currentTopIndex + numRowsAvailable >= totalListingCount)
            {
                // When all rows fit on screen the window starts at row 0; otherwise it is moved so
                // it ends at the last placeholder, e.g. 20 rows, 7 available and a kept top of 15
                // (15 + 7 ≥ 20) becomes 13.
                if (totalListingCount < numRowsVisible)
                {
                    currentTopIndex = 0;
                    currentFirstRow = 1;
                }
                else
                {
                    // reset to top
                    currentTopIndex = totalListingCount - numRowsAvailable;
                    if (currentTopIndex < 0)
                    {
                        currentTopIndex = 0;
                    }
                    // The first row seen follows the rows moved up, so scrolling back up from it
                    // recycles no further than the first placeholder.
                    currentFirstRow = currentTopIndex + 1;
                }
            }

            // Each real row takes its layout position from the placeholder it is parented to, and
            // HeroRowData.Init runs on it before use.
            for (int i = currentTopIndex; i < (currentTopIndex + numRowsAvailable); ++i)
            {
                GameObject newRow = GameObject.Instantiate(rowPrefab);
                newRow.GetComponent<HeroRowData>().Init();
                GameObject emptyRow = emptyRowList[i];
                newRow.transform.SetParent(emptyRow.transform, false);
                newRow.SetActive(true);

                contentRowList.Add(newRow);
            }
            // The previous call's listener is taken off first, so each scroll runs it once.
            scrollRect.onValueChanged.RemoveListener(OnUpdateScroll);
            scrollRect.onValueChanged.AddListener(OnUpdateScroll);

            bInitialized = true;
        }
    }

    /// <summary>
    /// Recycles rows when the topmost visible row changes: rows leaving one edge are reparented to
    /// the placeholder just past the other edge and refilled with that placeholder's data row.
    /// </summary>
    void OnUpdateScroll(Vector2 scrollpos)
    {

        float posy = contentTransform.localPosition.y;
        // The content's local y grows as it moves up, so after removing the top padding it is the
        // scrolled distance into the rows.
        posy -= topPadding; //remove top padding
        // ScrollRect's normalized y falls toward 0 when moving to the bottom, so up is true while
        // the view moves further down the list.
        var up = lastScrollPos.y > scrollpos.y;
        // The clamp keeps the window's last row within maxRows; e.g. 20 rows with 7 available caps
        // the first row at 14.
        int firstrow = Mathf.Clamp(TopRowSeen(posy), 1, maxRows - numRowsAvailable + 1);
        int lastrow = firstrow + numRowsVisible - 1;

        //Is still within the same row, no need to update
        if (currentFirstRow != firstrow)
        {
            //check if new rows are needed
            if (up && firstrow > 1 && lastrow < maxRows && (currentTopIndex + numRowsAvailable) < emptyRowList.Count)
            {
                //copy upper rows to lower rows
                int iNewRows = firstrow - currentFirstRow; // the rows need to be replaced
                // Each pass moves the first row to the end, under placeholder currentTopIndex +
                // numRowsAvailable; e.g. 7 available, top 0 and the first row going from 1 to 3
                // fills placeholders 7 and 8 and leaves top at 2. The bounds test above is checked
                // once, before the loop.
                for (int i = 0; i < iNewRows; ++i)
                {
                    int dataoffset = currentTopIndex + numRowsAvailable;
                    GameObject tempRow = contentRowList[0];
                    //change index
                    contentRowList.RemoveAt(0);
                    contentRowList.Add(tempRow);
                    GameObject emptyRow = emptyRowList[dataoffset];
                    tempRow.transform.SetParent(emptyRow.transform, false);
                    RefreshNewRow(tempRow, dataoffset);
                    currentTopIndex++;
                }
            }
            else if (!up && lastrow < maxRows - 1 && currentTopIndex > 0)
            {
                // copy lower rows to upper rows 
                int iNewRows = currentFirstRow - firstrow;
                // Mirror of the branch above: the last row moves to the front under placeholder
                // currentTopIndex - 1, and RefreshNewRow returns early for a negative index.
                for (int i = 0; i < iNewRows; ++i)
                {
                    GameObject tempRow = contentRowList[numRowsAvailable - 1];
                    contentRowList.RemoveAt(numRowsAvailable - 1);
                    contentRowList.Insert(0, tempRow);
                    int dataoffset = currentTopIndex - 1;
                    RefreshNewRow(tempRow, dataoffset);
                    GameObject emptyRow = emptyRowList[dataoffset];
                    tempRow.transform.SetParent(emptyRow.transform, false);
                    currentTopIndex--;
                }
            }
            // Stored even when neither branch ran, so a skipped change is not replayed on the next
            // event.
            currentFirstRow = firstrow;
        }

        lastScrollPos = scrollpos;
    }

    /// <summary>
    /// Only pooled rows get the callback; recycling reuses the same objects so it stays with them
    /// while scrolling, but Populate destroys them, so call this again after each Populate.
    /// </summary>
    public void SetHeroDataCallback(UnityAction<int, HeroData> callback)
    {
        for (int i = 0; i < contentRowList.Count; i++)
        {

            HeroRowData row = contentRowList[i].GetComponent<HeroRowData>();
            row.SetCallbacks(callback);
        }
    }

    /// <summary>
    /// One-based row at offset posY; e.g. 250 with cellHeight 110 gives floor(2.27) + 1 = 3, and a
    /// negative offset gives 0 or less before the caller's clamp.
    /// </summary>
    int TopRowSeen(float posY)
    {
        double rem = Math.Floor(posY / cellHeight);
        return (int)rem + 1;
    }

    public void OpenHeroDetail(int index)
    {
        // index is a position in the shown list, the dataIdx given to rows, while data.index is
        // passed along as a separate value.
        var data = heroes[index];
        UIManager.OpenWindow(WindowTypes.HeroDetail, (GameObject dialog) =>
        {
            UI_Hero_Detail detailUI = dialog.GetComponent<UI_Hero_Detail>();
            detailUI.Init(index, data.index, data.herostats, UI_Hero_Detail.HeroDetailSetting.Default);
        });
    }

    public int FindDisplayIndex(HeroStats stats)
    {
        // Compares with == and returns -1 when no entry holds this stats object.
        return heroes.FindIndex(obj => obj.herostats == stats);
    }
    public void InitHeroClick()
    {
        // Null entries are skipped here and in InitItemDetails.
        for(int i = 0; i < contentRowList.Count; i++)
        {
            var item = contentRowList[i];
            if (item != null)
            {
                var script = item.GetComponent<HeroRowData>();
                script.InitHeroClick();
            }
        }
    }
    public void InitItemDetails(IInventoryItem useItem)
    {
        for (int i = 0; i < contentRowList.Count; i++)
        {
            var item = contentRowList[i];
            if (item != null)
            {
                var script = item.GetComponent<HeroRowData>();
                script.InitItemDetails(useItem);
            }
        }
    }

    public void ToggleClickSell(bool show)
    {
        for (int i = 0; i < contentRowList.Count; ++i)
        {
            HeroRowData row = contentRowList[i].GetComponent<HeroRowData>();
            row.ToggleOnClickSell(show);
        }
    }
	/// <summary>
	/// Clears the row's old cells and fills it with data row newIndex, i.e. heroes from newIndex *
	/// cellsPerRow for up to cellsPerRow entries, stopping at the list end; selection uses the map
	/// stored by Populate with the same key-of-1-or-more rule.
	/// </summary>
	void RefreshNewRow(GameObject newRow, int newIndex)
	{
		if (newIndex < 0) {
			return;
		}
        HeroRowData rowdata = newRow.GetComponent<HeroRowData>();
        rowdata.ClearRefresh();
        for (int c = 0; c < cellsPerRow; ++c)
		{
			int curstart = newIndex * cellsPerRow;
			int dataIdx = curstart + c;
			if(dataIdx >= heroes.Count)
				break;
            IndexHeroStats indexhero = heroes[dataIdx];
            HeroStats hero = heroes[dataIdx].herostats;
            int selectedValue = -1;
            if(selectedHeroes != null)
            {
                selectedValue = selectedHeroes.FirstOrDefault(h => h.Value == hero).Key;
            }
            rowdata.AddRefresh(hero, indexhero.index, dataIdx, indexhero.disabledBtn, selectedValue < 1 ? false : true);
		}
	}
    /// <summary>
    /// Destroys real rows and placeholders; real rows are children of placeholders, which carry no
    /// HeroRowData, so the null check skips them. Both lists are emptied but kept, and
    /// currentTopIndex is not reset here.
    /// </summary>
    public void Clear()
    {
        // clear objects
        if (contentRowList != null)
        {
            for (int i = 0; i < contentRowList.Count; i++)
            {
                GameObject item = contentRowList[i];
                if (item != null)
                {
                    HeroRowData rowdata = item.GetComponent<HeroRowData>();
                    if(rowdata != null)
                        rowdata.Clear();
                    GameObject.Destroy(item);
                    item = null;
                }
            }
            contentRowList.Clear();
        }

        if (emptyRowList != null)
        {
            for (int i = 0; i < emptyRowList.Count; i++)
            {
                GameObject item = emptyRowList[i];
                if (item != null)
                {
                    HeroRowData rowdata = item.GetComponent<HeroRowData>();
                    if (rowdata != null)
                        rowdata.Clear();
                    GameObject.Destroy(item);
                    item = null;
                }
            }
            emptyRowList.Clear();
        }
    }
}//EOF
