/*
 * Shows a hero's limit skills: the summed cost of its skill groups, the skill level, an experience
 * bar for progress within the current level, and one list item per skill group at that level.
 * RefreshSkills redraws all of this from heroStats and keeps the level and experience it saw. A
 * later call with play_anim can then animate the bar from the old values and, on a level-up, show
 * the gain as "+n". Animations run as coroutines on the shared Coroutiner: the bar fills over two
 * seconds, and list items appear half a second apart after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obsanex.JsonContracts;
using Zallevex.JsonContractor;
using Zallevex.Common;
using Zallevex.Repository;
using UnityEngine.UI;

public class UI_Hero_LimitSkill : MonoBehaviour
{
    [SerializeField] private GameObject UpgradeButton;
    [SerializeField] private GameObject LearnButton;
    [SerializeField] private UI_ProgressBarC ExpProgressBar;
    [SerializeField] private Text SkillDescText;
    [SerializeField] private Text SkillLvText;
    [SerializeField] private Text IncreaseLvText;
    [SerializeField] private GameObject LimitSkillItemPrefab;
    [SerializeField] private GameObject SkillDescList;
    [SerializeField] private GameObject NoLimitSkillText;

    private HeroStats heroStats;
    private UI_Hero_Detail detailUI;
    /// <summary>
    /// Level and experience from the previous RefreshSkills call; both are 0 until the first call
    /// that finds a limit skill.
    /// </summary>
    private int lastLv;
    private int lastExp;

    /// <summary>
    /// Without editing rights, the upgrade button is hidden after RefreshSkills has shown it, and
    /// the learn button is off.
    /// </summary>
    public void Init(HeroStats stats, bool can_edit)   
    {
        heroStats = stats;
        RefreshSkills();

        if (!can_edit)
        {
            UpgradeButton.SetActive(false);
        }
        LearnButton.SetActive(can_edit);
    }

    public void RefreshSkills(bool play_anim = false, bool upgrading = false)
    {
        // A hero with no limit skill gets only the placeholder text. This also skips the update of
        // lastLv and lastExp at the end.
        if (!heroStats.HasLimitSkill())
        {
            NoLimitSkillText.SetActive(true);
            UpgradeButton.SetActive(false);
            SkillDescList.transform.parent.gameObject.SetActive(false);
            return;
        }
        NoLimitSkillText.SetActive(false);
        UpgradeButton.SetActive(true);
        SkillDescList.transform.parent.gameObject.SetActive(true);

        int cur_lv = heroStats.lmsks.lv;
        bool is_max_lv = CommonRepo.GetLimitSkillMaxLv() == cur_lv;

        var cost = 0;
        // Groups with no class data add nothing to the cost.
        foreach (var group_id in heroStats.lmsks.sks)
        {
            var class_ref = HeroRepo.GetLimitSkillClassById(group_id);
            if (class_ref != null)
            {
                cost += class_ref.cost;
            }
        }
        var dict = new Dictionary<string, string>();
        dict["cost"] = cost.ToString();
        SkillDescText.text = GUILocalizationRepo.GetLocalizedString("hero_LimitedSkill_Cost", dict);
        // During an upgrade that raised the level, the old level and the gain show first;
        // PlayProgressBar_LevelUp writes the new level when the bar finishes.
        if (play_anim && upgrading && cur_lv > lastLv)
        {
            SkillLvText.text = lastLv.ToString();
            IncreaseLvText.gameObject.SetActive(true);
            IncreaseLvText.text = "+" + (cur_lv - lastLv).ToString();
        }
        else
        {
            if (is_max_lv)
                SkillLvText.text = string.Format("{0}({1})", cur_lv, GUILocalizationRepo.GetLocalizedString("com_MaxLv"));
            else
                SkillLvText.text = cur_lv.ToString();

            IncreaseLvText.gameObject.SetActive(false);
        }

        // Destroy in Unity takes effect only at the end of the frame, so the old items are hidden
        // first.
        for (int i = 0; i < SkillDescList.transform.childCount; ++i)
        {
            Transform item = SkillDescList.transform.GetChild(i);
            item.gameObject.SetActive(false);
        }

        float total_wait_time = 0.0f;
        // A fresh skill at level 1 with no experience has nothing to animate, so it is drawn the
        // same way as a non-animated refresh.
        if (play_anim == false || (play_anim && heroStats.lmsks.lv == 1 && heroStats.lmsks.exp == 0))
        {
            // At the maximum level the bar is shown empty, on a scale of 100.
            if (is_max_lv)
            {
                ExpProgressBar.Max = 100;
                ExpProgressBar.Value = 0;
            }
            else if (cur_lv == 1)
            {
                ExpProgressBar.Max = CommonRepo.GetLimitSkillUpgradeExp(cur_lv);
                ExpProgressBar.Value = heroStats.lmsks.exp;
            }
            else if (cur_lv > 1)
            {
                // Upgrade experience values are cumulative thresholds, so the bar spans from the
                // previous level's threshold to this one's. For example, thresholds of 100 and 250
                // with 180 experience at level 2 give Max 150 and Value 80.
                var max_limit_upgrade_exp = CommonRepo.GetLimitSkillUpgradeExp(cur_lv);
                var cur_limit_upgrade_exp = CommonRepo.GetLimitSkillUpgradeExp(cur_lv - 1);
                ExpProgressBar.Max = max_limit_upgrade_exp - cur_limit_upgrade_exp;
                ExpProgressBar.Value = heroStats.lmsks.exp - cur_limit_upgrade_exp;
            }
            ExpProgressBar.Refresh();
        }
        else
        {           
            total_wait_time = 2.0f;
            // Same level: the bar fills from its current value up to the new experience within the
            // level.
            if (lastLv == heroStats.lmsks.lv)
            {
                var pre_limit_upgrade_exp = cur_lv > 1 ? CommonRepo.GetLimitSkillUpgradeExp(cur_lv - 1) : 0;
                var pre_exp = heroStats.lmsks.exp - pre_limit_upgrade_exp;
                MonoSingleton<Coroutiner>.Instance.StartCoroutine(PlayProgressBar_LevelEqual(pre_exp, total_wait_time, 0.01f));
            }
            else
            {
                // Level-up: the bar first fills to its old Max, then restarts on the new level's
                // span.
                var max_limit_upgrade_exp = CommonRepo.GetLimitSkillUpgradeExp(cur_lv);
                var pre_limit_upgrade_exp = cur_lv > 1 ? CommonRepo.GetLimitSkillUpgradeExp(cur_lv - 1) : 0;
                var new_max_exp = max_limit_upgrade_exp - pre_limit_upgrade_exp;
                var new_pre_exp = heroStats.lmsks.exp - pre_limit_upgrade_exp;
                MonoSingleton<Coroutiner>.Instance.StartCoroutine(PlayProgressBar_LevelUp(new_pre_exp, new_max_exp, total_wait_time, 0.01f));
            }
        }
        // The first item waits for the bar animation plus a second, and each later item half a
        // second more: 1 s, 1.5 s and so on without a bar animation, or 3 s, 3.5 s and so on with
        // one.
        var item_wait_time = 0.5f + total_wait_time;

        //refresh skill
        int skill_index = 0;
        ClearLimitSkill();
        foreach (var group_id in heroStats.lmsks.sks)
        {
            LimitSkillJson skill_ref = HeroRepo.GetLimitSkillByClassIdLvl(group_id, cur_lv);
            if (skill_ref != null)
            {
                var class_ref = HeroRepo.GetLimitSkillClassById(group_id);
                if (class_ref != null)
                {
                    var skill_dict = new Dictionary<string, string>();
                    skill_dict["interval"] = skill_ref.interval.ToString();
                    skill_dict["duration"] = skill_ref.duration.ToString();
                    skill_dict["value"] = skill_ref.value.ToString();
                    var des = ClientUtils.FormatString(class_ref.description, skill_dict);
                    GameObject new_limit_skill = Instantiate<GameObject>(LimitSkillItemPrefab);
                    new_limit_skill.transform.SetParent(SkillDescList.transform, false);
                    // skill_index gives each item its colour slot in list order.
                    new_limit_skill.GetComponent<UI_Hero_LimitSkill_Ability>().Init(class_ref.localizedname, des, skill_index++, true);
                    new_limit_skill.SetActive(false);

                    if (play_anim && !upgrading)
                    {
                        MonoSingleton<Coroutiner>.Instance.StartCoroutine(ShowLimitSkill(new_limit_skill, item_wait_time += 0.5f));
                    }
                    else if (upgrading && cur_lv > lastLv)
                    {
                        MonoSingleton<Coroutiner>.Instance.StartCoroutine(ShowLimitSkill(new_limit_skill, item_wait_time += 0.5f));
                    }
                    else
                    {
                        new_limit_skill.gameObject.SetActive(true);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("not exist limit skill data, skill group id = {0}", group_id);
                }
            }
            else
            {
                Debug.LogErrorFormat("not exist limit skill data, skill group id = {0}, lv = {1}", group_id, cur_lv);
            }
        }

        // Stored last, so the next animated refresh starts from these values.
        lastExp = heroStats.lmsks.exp;
        lastLv = heroStats.lmsks.lv;
    }

    private IEnumerator ShowLimitSkill(GameObject item, float wait_time)
    {
        yield return new WaitForSeconds(wait_time);
        item.SetActive(true);
    }

    /// <summary>
    /// Steps the bar by speed times interval after each wait, aiming to cover the gap in about
    /// duration_sec. If new_val is not above the current value, the loop never runs.
    /// </summary>
    private IEnumerator PlayProgressBar_LevelEqual(int new_val, float duration_sec, float interval = 0.01f)
    {
        float curVal = ExpProgressBar.Value;
        float diffVal = new_val - curVal;
        float speed = diffVal / duration_sec;
        while (ExpProgressBar.Value < new_val)
        {
            ExpProgressBar.Value += speed * interval;
            yield return new WaitForSeconds(interval);
        }
    }

    /// <summary>
    /// Spends half the duration filling the old span up to Max, then resets to the new span and
    /// fills it to new_val in the other half. It then replaces the old level text that
    /// RefreshSkills left with the new level and hides the "+n" text.
    /// </summary>
    private IEnumerator PlayProgressBar_LevelUp(int new_val, int new_max, float duration_sec, float interval = 0.01f)
    {
        float half_duration = duration_sec / 2.0f;
        float speed = (ExpProgressBar.Max - ExpProgressBar.Value) / half_duration;
        while (ExpProgressBar.Value < ExpProgressBar.Max)
        {
            ExpProgressBar.Value += speed * interval;
            yield return new WaitForSeconds(interval);
        }
        ExpProgressBar.Max = new_max;
        ExpProgressBar.Value = 0;
        ExpProgressBar.Refresh();

        speed = new_val / half_duration;
        while (ExpProgressBar.Value < new_val)
        {
            ExpProgressBar.Value += speed * interval;
            yield return new WaitForSeconds(interval);
        }

        var new_lv = heroStats.lmsks.lv;
        if (CommonRepo.GetLimitSkillMaxLv() == new_lv)
        {
            SkillLvText.text = string.Format("{0}({1})", new_lv, GUILocalizationRepo.GetLocalizedString("com_MaxLv"));
        }
        else
        {
            SkillLvText.text = new_lv.ToString();
        }
        IncreaseLvText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Removes every item under the list before RefreshSkills builds the new ones.
    /// </summary>
    private void ClearLimitSkill()
    {

        foreach (Transform item in SkillDescList.transform)
        {
            Destroy(item.gameObject);
        }
    }



    public void OnClick_ShowTips()
    {
        TutorialController.ShowTips("LimitSkill");
    }
}
