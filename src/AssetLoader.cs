using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads assets by path ("GameData_GameRepo/gamedata.json", "Models_hero_prefabs/...prefab")
/// from Resources; the extension is dropped, as Resources.Load wants. The async forms hand the
/// asset over on the next frame.
/// </summary>
public class AssetLoader : MonoSingleton<AssetLoader>
{
    public T Load<T>(string path) where T : UnityEngine.Object
    {
        return Resources.Load<T>(ResourcePath(path));
    }

    public void LoadAsync<T>(string path, Action<T> onLoaded) where T : UnityEngine.Object
    {
        StartCoroutine(LoadAsyncCoroutine<T>(path, onLoaded));
    }

    public IEnumerator LoadAsyncCoroutine<T>(string path, Action<T> onLoaded) where T : UnityEngine.Object
    {
        yield return null;
        onLoaded(Load<T>(path));
    }

    /// <summary>
    /// The callback gets the copy, or null when the path has no prefab.
    /// </summary>
    public void InstantiateAsync(string path, Action<GameObject> onLoaded)
    {
        LoadAsync<GameObject>(path, (GameObject prefab) =>
        {
            if (prefab == null)
            {
                onLoaded(null);
                return;
            }
            GameObject instance = Instantiate(prefab);
            instance.AddComponent<AssetLoaderResource>()._bundleName = path.ToLower();
            onLoaded(instance);
        });
    }

    /// <summary>
    /// Loads the effects the map shows on the player, reporting the share done from 0 to 1.
    /// </summary>
    public IEnumerator Preload(Action<float> progress01)
    {
        string[] effects = { "detection_effect", "incense" };
        for (int i = 0; i < effects.Length; i++)
        {
            ClientUtils.LoadPCEffectPrefab(effects[i]);
            progress01((i + 1) / (float)effects.Length);
            yield return null;
        }
    }

    static string ResourcePath(string path)
    {
        return Path.ChangeExtension(path, null);
    }
}
