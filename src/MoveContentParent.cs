/*
 * Pages a scroll view through a row of content panels, one panel per page, which slide sideways
 * together. AddEntry places items into the panels in fill order and raises the page total. The
 * optional arrow buttons slide every panel by one width and step the page number. UpdatePage then
 * refreshes the text, hides the arrow at either end and points the scroll view at the current
 * page's panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoveContentParent : MonoBehaviour {

    [SerializeField]
    private List<MoveContent> list_moveContent;

    [SerializeField]
    private ScrollRect scollView;

    [Header("Null-able")]
	[SerializeField]
	private Button leftBtn;
	[SerializeField]
	private Button rightBtn;
    [SerializeField]
    private Text pageText;

    private int curPage;
    private int totalPage;

    private int totalNumOfEntry;

    [SerializeField]
    private int numOfEntryPerPage = 10;

    // Use this for initialization
    void Start ()
    {
        if(leftBtn != null)
        {
            leftBtn.onClick.AddListener(()=> 
            {
                Move(true);
            });
        }

        if(rightBtn != null)
        {
            rightBtn.onClick.AddListener(() =>
            {
                Move(false);
            });
        }

        curPage = 1;
        totalPage = 1;
        UpdatePage();
	}

    void Move(bool isLeft)
    {
        ResetContentPosition();

        foreach (var v in list_moveContent)
        {
            // Each panel moves the opposite way to the arrow, so going to the previous page slides
            // the contents right.
            v.Move(v.gameObject, !isLeft);
        }

        // update page no
        if (isLeft)
        {
            curPage--;
        }
        else
        {
            curPage++;
        }

        UpdatePage();
    }

    void UpdatePage()
    {
        if(pageText != null)
        {
            pageText.text = curPage.ToString() + "/" + totalPage.ToString();
        }

        if(leftBtn != null)
        {
            if (curPage <= 1)
            {
                leftBtn.gameObject.SetActive(false);
            }
            else
            {
                leftBtn.gameObject.SetActive(true);
            }
        }

        if (rightBtn != null)
        {
            if (curPage >= totalPage)
            {
                rightBtn.gameObject.SetActive(false);
            }
            else
            {
                rightBtn.gameObject.SetActive(true);
            }
        }

        // Page numbers start at 1, so page 1 uses panel index 0.
        if (curPage > 0)
        {
            scollView.content = list_moveContent[curPage - 1].GetComponent<RectTransform>();
        }
    }

    public void AddEntry(GameObject item)
    {
        // Entries fill panels in order: with 10 per page the 26th entry (index 25) goes into panel
        // 2, and the page total becomes (26-1)/10+1 = 3.
        item.transform.SetParent(list_moveContent[totalNumOfEntry / numOfEntryPerPage].transform);
        ++totalNumOfEntry;
        totalPage = (totalNumOfEntry - 1) / numOfEntryPerPage + 1;
        UpdatePage();
    }

    public void Reset()
    {
        // Only the counters are reset; the panels keep their positions and the items already
        // placed in them.
        totalNumOfEntry = 0;
        totalPage = 1;
        curPage = 1;
        UpdatePage();
    }

    void ResetContentPosition()
    {
        scollView.verticalNormalizedPosition = 1;
    }
}
