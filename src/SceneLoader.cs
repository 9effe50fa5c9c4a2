using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches scenes by type; each type loads the scene of the same name.
/// </summary>
public class SceneLoader : MonoSingleton<SceneLoader>
{
    public enum SceneType
    {
        Login,
        Loading,
        Customisation,
        Map,
    }

    public void GoToSceneType(SceneType type)
    {
        Debug.LogFormat("[SceneLoader] {0}", type);
        SceneManager.LoadScene(type.ToString());
        if (type == SceneType.Customisation)
        {
            SceneManager.sceneLoaded += OnCustomisationLoaded;
        }
    }

    /// <summary>
    /// The avatar screen starts once its scene is loaded.
    /// </summary>
    void OnCustomisationLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnCustomisationLoaded;
        FindObjectOfType<UI_Customize>().OnSceneLoaded();
    }

    /// <summary>
    /// The loading phase of the map: loads the player's avatar model, which the map shows
    /// first; GoToSceneType(Map) then opens the map.
    /// </summary>
    public IEnumerator StartLoadingGame(Action<float> progress)
    {
        progress(0f);
        string avatarPath = GameInfo.gPlayerInfo.gender != 0 ? GameInfo.gFemalePrefabPath : GameInfo.gMalePrefabPath;
        yield return MonoSingleton<AssetLoader>.Instance.LoadAsyncCoroutine<GameObject>(avatarPath, (GameObject avatar) =>
        {
            progress(1f);
        });
    }
}
