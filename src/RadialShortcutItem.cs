/*
 * View holder for one shortcut button: its icon image and count text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadialShortcutItem : MonoBehaviour
{
    public Image itemIcon;
    public Text countText;
}
