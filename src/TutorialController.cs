using System.Collections.Generic;
using System.Linq;
using Obsanex.JsonContracts;
using Zallevex.Repository;

/// <summary>
/// Tutorial state and pages. Each step number is one bit of the player's step value; a tutorial
/// or tip shows its pages one after another in OK dialogs.
/// </summary>
public static class TutorialController
{
    /// <summary>
    /// Set when the player's step value has changed and is still to be saved.
    /// </summary>
    public static bool IsStepUpdated;

    public static void Init()
    {
        IsStepUpdated = false;
    }

    public static bool IsStepDone(int step)
    {
        return (GameInfo.gPlayerInfo.step & (1 << step)) != 0;
    }

    public static void SetStepDone(int step)
    {
        GameInfo.gPlayerInfo.step |= 1 << step;
    }

    public static void SetStep(int step)
    {
        GameInfo.gPlayerInfo.step = step;
        IsStepUpdated = true;
    }

    /// <summary>
    /// An unknown tutorial id shows nothing.
    /// </summary>
    public static void ShowTutorial(int id)
    {
        List<TutorialJson> pages = TutorialRepo.GetTutorial(id);
        if (pages != null)
            ShowPage(pages.Select(x => x.localizeddescript).ToList(), 0);
    }

    /// <summary>
    /// The key is the tips' systemid; an unknown key shows nothing.
    /// </summary>
    public static void ShowTips(string key)
    {
        List<TipsJson> pages = TutorialRepo.GetTips(key);
        if (pages != null)
            ShowPage(pages.Select(x => x.localizeddescript).ToList(), 0);
    }

    static void ShowPage(List<string> pages, int index)
    {
        if (index >= pages.Count)
            return;
        UIManager.OpenOkDialog(pages[index], () => ShowPage(pages, index + 1));
    }
}
