/*
 * Shows a list of data one fixed-size page at a time, reusing a pool of item objects made once in
 * Awake from the prefab. Init copies the data, counts the pages and shows page one, and the next
 * and previous buttons step the page number. Each page change runs RefreshPage to set the buttons
 * and the "current/total" text, then RefreshList to fill the pooled items through RefreshItem,
 * which subclasses override because it is empty here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ListContentBase<T> : MonoBehaviour {

    [SerializeField]
    private ScrollRect scollView;

    [SerializeField]
    private Button nextBtn;
    [SerializeField]
    private Button prevBtn;
    [SerializeField]
    private Text pageText;

    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private int numOfItemPerPage = 100;

    private int currentPageNo = 1;
    private int pageCount = 1;

    private List<T> dataList;
    private List<GameObject> listItems;

    private void Awake()
    {
        nextBtn.onClick.AddListener(OnNextPage);
        prevBtn.onClick.AddListener(OnPrevPage);

        listItems = new List<GameObject>();
        // The pool holds exactly numOfItemPerPage objects and RefreshList never indexes past it,
        // so the page size is fixed once Awake has run.
        for (int i = 0; i < numOfItemPerPage; ++i)
        {
            GameObject obj = GameObject.Instantiate(itemPrefab);
            obj.SetActive(false);
            obj.transform.SetParent(transform, false);
            listItems.Add(obj);
        }
    }

    private void OnNextPage()
    {
        if (currentPageNo < pageCount)
        {
            currentPageNo++;
            RefreshPage();
            RefreshList();
        }
    }

    private void OnPrevPage()
    {
        if (currentPageNo > 1)
        {
            currentPageNo--;
            RefreshPage();
            RefreshList();
        }
    }

    public void Init(List<T> list)
    {
        currentPageNo = 1;
        // The list is copied, so later changes to the caller's list do not show until Init runs
        // again.
        dataList = new List<T>(list);
        pageCount = dataList.Count / numOfItemPerPage;
        // Rounds the page count up, and an empty list still gets one page: with 100 per page, 250
        // items give 2 then 3, 200 items stay at 2, and 0 items go from 0 to 1.
        if (dataList.Count > 0 && dataList.Count % numOfItemPerPage > 0 || dataList.Count == 0)
        {
            pageCount++;
        }
        RefreshPage();
        RefreshList();
    }

    private void RefreshPage()
    {
        // With a single page both buttons are hidden; otherwise only the button that would leave
        // the range is hidden.
        if (pageCount == 1)
        {
            prevBtn.gameObject.SetActive(false);
            nextBtn.gameObject.SetActive(false);
        }
        else if(currentPageNo == 1)
        {
            prevBtn.gameObject.SetActive(false);
            nextBtn.gameObject.SetActive(true);
        }
        else if (currentPageNo == pageCount)
        {
            prevBtn.gameObject.SetActive(true);
            nextBtn.gameObject.SetActive(false);
        }
        else
        {
            prevBtn.gameObject.SetActive(true);
            nextBtn.gameObject.SetActive(true);
        }

        if (pageText != null)
        {
            pageText.text = string.Format("{0}/{1}", currentPageNo, pageCount);
        }
    }

    private void RefreshList()
    {
        if (scollView != null)
        {
            scollView.verticalNormalizedPosition = 1;
        }

        // Page 3 with 100 per page starts at data index 200; filling stops after 100 items or at
        // the end of the data, and any pooled items left over are hidden.
        int startIdx = (currentPageNo - 1) * numOfItemPerPage;

        int containerIdx = 0;
        for (int i = startIdx; i < dataList.Count; ++i)
        {
            if (containerIdx == numOfItemPerPage)
            {
                return;
            }
            var obj = listItems[containerIdx++];
            obj.SetActive(true);
            RefreshItem(obj, dataList[i]);
        }
        for (int i = containerIdx; i < numOfItemPerPage; ++i)
        {
            listItems[i].SetActive(false);
        }
    }

    private void Destroy()
    {
        listItems.Clear();
    }

    protected virtual void RefreshItem(GameObject item, T data)
    {

    }
}
