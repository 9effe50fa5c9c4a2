/*
 * Fills one limit-skill list item with a name, a description and a colour picked by the item's
 * index, cycling through skillColorList, so index 5 with three colours gets the third.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

class UI_Hero_LimitSkill_Ability : MonoBehaviour
{
    public Text Name;
    public Image Image;
    public Text Description;
    public List<Color> skillColorList;

    public void Init(string name, string description, int index, bool showdescription)
    {
        Name.text = name;
        Description.text = description;
        Image.color = GetSkillColor(index);
        if (showdescription)
        {
            Description.gameObject.SetActive(true);
            GetComponent<LayoutElement>().enabled = true;
        }
        else
        {
            Description.gameObject.SetActive(false);
            // Hiding the description also disables the LayoutElement, so its layout settings stop
            // applying.
            GetComponent<LayoutElement>().enabled = false;
        }
    }

    private Color GetSkillColor(int index)
    {
        return skillColorList[index % skillColorList.Count];
    }
}
