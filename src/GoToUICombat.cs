/*
 * Developer test hooks: one loads a combat scene by name, one sets usingVersion to pick the patch
 * folder InitializeManifest uses, and one empties Unity's asset bundle cache.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zallevex.Repository;
using Zallevex.Common;
using Zallevex.Common.Entities;

public class GoToUICombat : MonoBehaviour
{
    public GoToUICombat()
    {

    }
    public void GoToGym()
    {
        SceneManager.LoadScene("Q_UI_Combat");
    }

    public void PatchVersion(int i)
    {
        GameInfo.GameVersion.usingVersion = i;
        Debug.LogWarning("[DevTest] GameLoader.Instance.usingVersion : " + GameInfo.GameVersion.usingVersion);
    }

    public void ClearCache()
    {
        Caching.CleanCache();
        Debug.LogWarning("[DevTest] CleanCache");
    }



}
