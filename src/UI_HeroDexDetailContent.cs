/*
 * Shows the detail panel for one hero: name, seen and caught counts, type names, dex text, and a
 * horizontal row of evolution stages separated by arrows. Setup rebuilds all of this, and SetupEvo
 * reports which stage holds the shown hero. When the row is long enough to scroll, Setup stores a
 * target position and sets a flag, and the next OnGUI call applies that position once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Zallevex.Repository;

public class UI_HeroDexDetailContent : MonoBehaviour
{
    [SerializeField]
    private Text nameText;

    [SerializeField]
    private ScrollRect ScrollRect;

    [SerializeField]
    private Transform ContentParent;

    [SerializeField]
    private GameObject StagePrefab;

    [SerializeField]
    private GameObject ArrowPrefab;

    [SerializeField]
    private HeroDexEvoIcon dexIconPrefab;

    [SerializeField]
    private Text seenText;

    [SerializeField]
    private Text caughtText;

    [SerializeField]
    private Text typeText; 

    [SerializeField]
    private Text storyText;

    /// <summary>
    /// False only while a computed scroll position is waiting for OnGUI to apply it.
    /// </summary>
    private bool mScrollPositionApplied = false;
    /// <summary>
    /// Target scroll value kept between Setup and OnGUI, between 0 and 1.
    /// </summary>
    private float horizontalNormalizedPosition = 0.0f;

    public void Setup(int heroID, int seen, int caught)
    {
        // Cancels any scroll position still waiting from an earlier Setup; only the scrolling
        // branch below sets it back to false.
        mScrollPositionApplied = true;
        // Clears the previous stages and arrows; Unity's Destroy removes them at the end of the
        // frame, not right away.
        foreach (Transform child in ContentParent)
        {
            Destroy(child.gameObject);
        }
        if (heroID == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            nameText.text = HeroRepo.GetHeroById(heroID).localizedname;
            seenText.text = seen.ToString();
            caughtText.text = caught.ToString(); 
            // The type text is set only when the first type resolves; a second type is appended
            // after a slash.
            if (HeroRepo.GetTypeInfo(HeroRepo.GetHeroById(heroID).type1) != null)
            {
                typeText.text = HeroRepo.GetTypeInfo(HeroRepo.GetHeroById(heroID).type1).localizedname;
            }
            if (HeroRepo.GetTypeInfo(HeroRepo.GetHeroById(heroID).type2) != null)
            {
                typeText.text += "/" + HeroRepo.GetTypeInfo(HeroRepo.GetHeroById(heroID).type2).localizedname;
            }
            // Dex text is visible only once the hero has been caught at least once.
            if (caught==0) storyText.gameObject.SetActive(false);
            else storyText.gameObject.SetActive(true);
            storyText.text = HeroRepo.GetHeroById(heroID).dexentry;

            List<string> evoPath = HeroRepo.GetEvolutionPath(heroID);
            int evoPathCount = evoPath.Count;
            int evoCount = evoPath.Count - 1;
            // One-based index of the stage that contains heroID; it stays 1 if no stage matches.
            int selectedIndex = 1;
            for (int i = 0; i <= evoCount; i++)
            {
                if (SetupEvo(heroID, evoPath[i]))
                {
                    selectedIndex = i + 1;
                }
                // Arrows go only between stages, so N stages get N-1 arrows.
                if (i < evoCount) AddArrow();
            }

            // Scrolling is enabled only with four or more stages (evoCount is stages minus one).
            ScrollRect.enabled = evoCount > 2;
            // Three stages fit without scrolling, and a selected stage 1 or 2 is already in view
            // from the left edge.
            if (evoPathCount <= 3 || selectedIndex <= 2)
            {
                ScrollRect.horizontalNormalizedPosition = 0.0f;
            }
            else
            {
                // Example: 5 stages with stage 4 selected gives section = 1/(5-3) = 0.5 and a
                // position of 0.5*(4-2) = 1.0; stage 3 would give 0.5.
                float section = 1.0f / (evoPathCount - 3);
                horizontalNormalizedPosition = section * (selectedIndex - 2);
                if (horizontalNormalizedPosition >= 1f)
                    horizontalNormalizedPosition = 1f;
                mScrollPositionApplied = false;
            }
        }
    }

    /// <summary>
    /// Builds one stage under ContentParent from a ';'-separated list of hero ids and returns true
    /// if currentHeroID is among them.
    /// </summary>
    bool SetupEvo(int currentHeroID, string herostring)
    {
        GameObject stage = Instantiate(StagePrefab);
        stage.transform.SetParent(ContentParent);
        // Scale is reset to 1 after reparenting, because SetParent keeps the world transform by
        // default.
        stage.transform.localScale = new Vector3(1, 1, 1);
        string[] ids = herostring.Split(';');

        List<int> stageIds = new List<int>();
        bool ret = false;

        foreach (string idStr in ids)
        {
            int id;
            // Entries that are not integers are skipped, and repeated ids in one stage get only
            // one icon; a stage with no valid id still adds an empty stage object.
            if (int.TryParse(idStr, out id))
            {
                if (stageIds.Contains(id))
                {
                    continue;
                }

                if (id == currentHeroID)
                    ret = true;

                stageIds.Add(id);

                GameObject icon = Instantiate(dexIconPrefab.gameObject);
                icon.transform.SetParent(stage.transform, false);
                icon.transform.localScale = new Vector3(1, 1, 1);
                icon.GetComponent<HeroDexEvoIcon>().Setup(id);
            }
        }

        return ret;
    }

    void AddArrow()
    {
        GameObject arrow = Instantiate(ArrowPrefab);
        arrow.transform.SetParent(ContentParent);
        arrow.transform.localScale = new Vector3(1, 1, 1);
    }

    void OnGUI()
    {
        // Applies the stored position exactly once, on the first OnGUI call after Setup requested
        // it.
        if (!mScrollPositionApplied)
        {
            mScrollPositionApplied = true;
            ScrollRect.horizontalNormalizedPosition = horizontalNormalizedPosition;
        }
    }
}
