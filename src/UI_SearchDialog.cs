using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Search box of the trading window; the search button hands the typed text to the callback from
/// Setup, and the caller hides the dialog when its search is done.
/// </summary>
public class UI_SearchDialog : MonoBehaviour
{
    [SerializeField]
    private InputField searchInput;

    private Action<string> onSearch;

    public void Setup(Action<string> mOnSearch)
    {
        searchInput.text = string.Empty;
        onSearch = mOnSearch;
    }

    public void OnSearchPress()
    {
        if (onSearch != null)
            onSearch(searchInput.text);
    }

    public void OnCancelPress()
    {
        gameObject.SetActive(false);
    }
}
