/*
 * Shows one location name on a list row, set through Init.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_FamilyLocationData : MonoBehaviour
{
    [SerializeField]
    private Text Name;

    public UI_FamilyLocationData()
    {

    }

    public void Init(string name)
    {
        Name.text = name;
    }
}
