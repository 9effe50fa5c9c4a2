using System.Collections.Generic;
using UnityEngine;
using Obsanex.JsonContracts;
using Zallevex.Repository;

/// <summary>
/// Hit effects of a hero's skills, one instance per skill kept under the hero. Effect prefabs are
/// cached across players until ClearCache.
/// </summary>
public class EffectsPlayer
{
    static Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();

    Dictionary<int, GameObject> skillEffects = new Dictionary<int, GameObject>();

    public EffectsPlayer(List<int> skillIds, Transform hero)
    {
        foreach (int skill_id in skillIds)
        {
            MonsterSkillsJson skill = HeroRepo.GetSkillById(skill_id);
            if (skill == null || skillEffects.ContainsKey(skill_id))
                continue;

            GameObject effect = (GameObject)Object.Instantiate(LoadPrefab(string.Format("Effects_skill_prefab/skill_fx_{0}.prefab", skill.fxgrpid)));
            effect.transform.SetParent(hero, false);
            effect.SetActive(false);
            skillEffects.Add(skill_id, effect);
        }
    }

    static GameObject LoadPrefab(string path)
    {
        GameObject prefab;
        if (!prefabCache.TryGetValue(path, out prefab))
        {
            prefab = AssetLoader.Instance.Load<GameObject>(path);
            prefabCache[path] = prefab;
        }
        return prefab;
    }

    public static void ClearCache()
    {
        prefabCache.Clear();
    }

    /// <summary>
    /// Restarts the effect at this place; switching it off and on replays its particles.
    /// </summary>
    public static void PlayEffectAt(GameObject effect, Vector3 position, Quaternion rotation, Vector3 scale, int layer)
    {
        effect.transform.position = position;
        effect.transform.rotation = rotation;
        effect.transform.localScale = scale;
        ClientUtils.SetLayerRecursively(effect, layer);
        effect.SetActive(false);
        effect.SetActive(true);
    }

    /// <summary>
    /// Plays the skill's effect on the target (the hero itself for a support skill).
    /// </summary>
    public void PlaySkillEfx(int skillId, GameObject target, int layer)
    {
        GameObject effect;
        if (!skillEffects.TryGetValue(skillId, out effect))
            return;

        PlayEffectAt(effect, target.transform.position, target.transform.rotation, effect.transform.localScale, layer);
    }

    public void CleanUp()
    {
        foreach (GameObject effect in skillEffects.Values)
        {
            if (effect != null)
                Object.Destroy(effect);
        }
        skillEffects.Clear();
    }
}
