/*
 * Instantiates each listed particle prefab once at Start under this object on the UI_Viewport
 * layer, keeps it by prefab name stopped and inactive, and later plays or hides those instances by
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 抓捕結果的特效
/// </summary>
public class MonsterEffect : MonoBehaviour
{
    public List<GameObject> effectList;

    private Dictionary<string, ParticleSystem> effectMap;

    // Use this for initialization
    void Start()
    {
        effectMap = new Dictionary<string, ParticleSystem>();

        foreach (var effect in effectList)
        {
            GameObject tmp = GameObject.Instantiate(effect);
            ClientUtils.SetLayerRecursively(tmp, LayerMask.NameToLayer("UI_Viewport"));

            tmp.transform.SetParent(gameObject.transform, false);
            // Keys are prefab names, so a second prefab with the same name replaces the earlier
            // entry.
            effectMap[effect.name] = tmp.GetComponent<ParticleSystem>();
            var ps = effectMap[effect.name];
            ps.Stop();
            ps.gameObject.SetActive(false);
        }
    }

	
    public void StopAll()
    {
        // Before Start has built the map, calls do nothing.
        if (effectMap == null)
            return;

        foreach (var effect in effectMap)
        {
            effect.Value.gameObject.SetActive(false);
        }
    }

    public void Play(string name)
    {
        if (effectMap == null)
            return;

        // An unknown name throws, as the dictionary indexer does for missing keys.
        GameObject go = effectMap[name].gameObject;
        // Turning the object off before on re-enables the effect even when it is still active from
        // an earlier play.
        go.SetActive(false);
        go.SetActive(true);
    }
}
