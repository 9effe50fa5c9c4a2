using UnityEngine;
using UnityEngine.UI;
using Zallevex.JsonContractor;
/// <summary>
/// Window with achievement and collection tabs; achToggle alone decides which scroll view is
/// visible.
/// </summary>
public class UI_AchievementCommon : BaseWindowBehaviour
{
    public UI_Achievement uiAchievement;
    public UI_Collection uiCollection;

    public Toggle achToggle;
    public Toggle collectToggle;

    public GameObject achScrollView;
    public GameObject collectScrollView;

    // Use this for initialization
    void Start ()
    {
        // Listeners added from script are dropped first, so one handler stays on achToggle.
        achToggle.onValueChanged.RemoveAllListeners();
        achToggle.onValueChanged.AddListener((value) =>
        {
            ToggleUIAchievementButtons();
        });
    }

    public override void OnOpenWindow()
    {
        base.OnOpenWindow();

        OpenDefault();
    }

    // Update is called once per frame
    void Update () {
		
	}

    void OpenDefault()
    {
        // Turning achToggle on fires onValueChanged, which shows the achievement view.
        // The achievements are built again on every opening, whichever tab was left selected.
        if(!achToggle.isOn)
        {
            achToggle.isOn = true;
            collectToggle.isOn = false;
        }

        // achievement
        uiAchievement.InitAchievement();

        // reset scroll view position
        uiAchievement.AchParent.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        uiAchievement.UpdateAchievement();

        achScrollView.SetActive(true);
        collectScrollView.SetActive(false);
    }

    public void ToggleUIAchievementButtons()
    {
        if (achToggle.isOn)
        {
            achScrollView.SetActive(true);
            collectScrollView.SetActive(false);
        }
        else
        {
            achScrollView.SetActive(false);
            collectScrollView.SetActive(true);
            // The collection list is rebuilt each time this tab is shown.
            uiCollection.Init();
        }
    }
}
