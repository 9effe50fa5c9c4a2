/*
 * Holds the three Text labels of one announcement row, and Init copies the given strings into
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Announcement_Item : MonoBehaviour
{
    public Text Title;
    public Text Date;
    public Text Content;

    public void Init(string title, string date, string content)
    {
        Title.text = title;
        Date.text = date;
        Content.text = content;
    }
}
