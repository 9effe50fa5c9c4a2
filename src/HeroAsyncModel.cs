/*
 * Shows a hero model that is instantiated asynchronously from an asset bundle, and lets callers
 * configure it before it exists. SpawnModel records the requested bundle name and starts the load.
 * Until onLoaded confirms a result with that same name, setters such as SetParent,
 * SetLocalPosition or PlayAnimation add themselves to onLoadedFinishedCallback and replay once the
 * model arrives. Comparing finishedSpawnBundleName with spawnBundleName is the shared test for
 * whether the current model is ready. Rotate and PlayAttack are not queued and do nothing before
 * the load finishes.
 */
using UnityEngine;
using Zallevex.Common;
using System;
using System.Globalization;

/// <summary>
/// This file intentionally has no namespaces. We do not want the prefab to be bond with name of specific project or zallevex code.
/// </summary>
public class HeroAsyncModel : MonoBehaviour
{
    System.Action onLoadedFinishedCallback;

    GameObject heroModel;

    /// <summary>
    /// Last angle given to SetDefaultRotation, which RestoreDefaultRotation applies again.
    /// </summary>
    float defaultAngle;

    /// <summary>
    /// Lower-cased path of the current request; it is empty when no request has been made since
    /// start or since OnDisable.
    /// </summary>
    string spawnBundleName = string.Empty;
    // Null until a load finishes, so a model never spawned does not count as loaded.
    string finishedSpawnBundleName = null;

    /// <summary>
    /// When bosspath is given it is used as the format string, with the id padded to four digits.
    /// For example, id 7 with no bosspath gives models_hero_prefabs/prefab_hero_0007.prefab after
    /// lower-casing. Asking again for the path already requested returns early and keeps the
    /// current model and queue.
    /// </summary>
    public void SpawnModel(int id, string bosspath = null)
    {
        string filepath = string.Format(bosspath ?? "Models_hero_prefabs/prefab_hero_{0}.prefab", id.ToString("0000"));
        if (filepath.ToLower() == spawnBundleName)
        {
            return;
        }

        spawnBundleName = filepath;
        // The empty finished name marks the new request as pending, and clearing the queue drops
        // calls meant for the previous model.
        finishedSpawnBundleName = string.Empty;
        onLoadedFinishedCallback = null;

        if (heroModel != null)
        {
            Destroy(heroModel);
        }
        heroModel = null;

        spawnBundleName = spawnBundleName.ToLower();
        MonoSingleton<AssetLoader>.Instance.InstantiateAsync(spawnBundleName, onLoaded);
    }

    public void SetName(string name)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            heroModel.name = name;
        }
        else
        {
            // Queued calls run in the order they were added and re-enter this method, which then
            // takes the loaded branch.
            onLoadedFinishedCallback += () => SetName(name);
        }
    }

    public void SetParent(Transform parent)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            heroModel.transform.SetParent(parent, false);
        }
        else
        {
            onLoadedFinishedCallback += () => SetParent(parent);
        }
    }

    /// <summary>
    /// Accepts "x;y;z" with invariant-culture numbers, so "0.5;-1;2" gives (0.5, -1, 2), while null
    /// or empty gives the origin. A non-empty string needs at least three parts, and any extra
    /// parts are ignored.
    /// </summary>
    public void SetLocalPosition(string camerapos)
    {
        if (string.IsNullOrEmpty(camerapos))
        {
            SetLocalPosition(Vector3.zero);
        }
        else
        {
            var position = camerapos.Split(';');
            float x = float.Parse(position[0], CultureInfo.InvariantCulture);
            float y = float.Parse(position[1], CultureInfo.InvariantCulture);
            float z = float.Parse(position[2], CultureInfo.InvariantCulture);
            SetLocalPosition(new Vector3(x, y, z));
        }
    }

    public void SetLocalPosition(Vector3 pos)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            heroModel.transform.localPosition = pos;
        }
        else
        {
            onLoadedFinishedCallback += () => SetLocalPosition(pos);
        }
    }

    public void SetLocalScale(float scale)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            heroModel.transform.localScale = new Vector3(scale, scale, scale);
        }
        else
        {
            onLoadedFinishedCallback += () => SetLocalScale(scale);
        }
    }

    public void SetDefaultRotation(float angle)
    {
        // The angle is stored even while loading, so RestoreDefaultRotation still has it after a
        // later Rotate.
        defaultAngle = angle;
        if (finishedSpawnBundleName == spawnBundleName)
        {
            SetAngle(angle);
        }
        else
        {
            onLoadedFinishedCallback += () => SetAngle(angle);
        }
    }

    public void RestoreDefaultRotation()
    {
        SetDefaultRotation(defaultAngle);
    }

    public void SetLayer(string layerName)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            ClientUtils.SetLayerRecursively(heroModel, LayerMask.NameToLayer(layerName));
        }
        else
        {
            onLoadedFinishedCallback += () => SetLayer(layerName);
        }
    }

    public bool IsLoadedCorrectly()
    {
        return finishedSpawnBundleName == spawnBundleName;
    }

    void SetAngle(float angle)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            heroModel.transform.localRotation = Quaternion.Euler(0, angle, 0);
        }
    }

    /// <summary>
    /// Adds the angle to the current yaw and resets pitch and roll to zero; a call made before the
    /// model loads is dropped, not queued.
    /// </summary>
    public void Rotate(float angle)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            Quaternion getRot = heroModel.transform.localRotation;
            Quaternion newRotation = Quaternion.Euler(0, getRot.eulerAngles.y + angle, 0);
            heroModel.transform.localRotation = newRotation;
        }
    }
    /// <summary>
    /// Plays dexanim2, or atk1 when dexanim2 is null or empty, and returns the clip length in
    /// milliseconds read from the Animation component. For example, a 1.25 s clip gives 1250.
    /// Returns 0 without playing anything when the model is not loaded.
    /// </summary>
    public long PlayAttack(string dexanim2)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            // 2017.07.19 - Use given atk (can get by Hero.HeroModelData.DexAnim2)
            string atk = "atk1";
            if (!string.IsNullOrEmpty(dexanim2))
            {
                atk = dexanim2;
            }
            var anim = heroModel.GetComponent<Animation>();

            var playSound = heroModel.GetComponent<PlayAnimationWithSound>();
            if (playSound != null)
            {
                playSound.PlayAnimation(atk);
            }
            else
            {
                anim.CrossFade(atk, 0.1f);
            }

            return (long)(anim.GetClip(atk).length * 1000);
        }
        return 0;
    }

    /// <summary>
    /// A PlayAnimationWithSound component, when present, is used instead of a direct 0.1 s
    /// cross-fade.
    /// </summary>
    public void PlayAnimation(string name)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            var playSound = heroModel.GetComponent<PlayAnimationWithSound>();
            if (playSound != null)
            {
                playSound.PlayAnimation(name);
            }
            else
            {
                var anim = heroModel.GetComponent<Animation>();
                anim.CrossFade(name, 0.1f);
            }
        }
        else
        {
            onLoadedFinishedCallback += () => PlayAnimation(name);
        }
    }

    void onLoaded(GameObject go)
    {
        if(go != null)
        {
            // A result whose name differs from the current request comes from an older SpawnModel
            // call and is destroyed, leaving the finished name as it was.
            if (spawnBundleName == go.GetComponent<AssetLoaderResource>()._bundleName)
            {
                // The finished name and heroModel are set before the queue runs, so each queued
                // call finds the model ready and applies itself instead of queuing again.
                finishedSpawnBundleName = spawnBundleName;
                if (heroModel != null)
                {
                    Destroy(heroModel);
                }
                heroModel = go;
                if (onLoadedFinishedCallback != null)
                {
                    onLoadedFinishedCallback();
                }
            }
            else
            {
                Destroy(go);
            }
        }
        else
        {
            // A failed load falls back to hero 3, keeping the queued setters. If hero 3 fails
            // too, it is not asked for again, as SpawnModel skips the same path.
            System.Action queued = onLoadedFinishedCallback;
            SpawnModel(3);
            onLoadedFinishedCallback = queued;
        }
    }

    /// <summary>
    /// Replaces the whole local position with (0, 0, z), so earlier x and y offsets are lost. Size
    /// S gives -0.9, M gives -0.3, and L or any other size gives 0.
    /// </summary>
    public void SetZPosForUI(Zallevex.Common.MonsterSize size)
    {
        if (finishedSpawnBundleName == spawnBundleName)
        {
            //Model XYZ positioning
            float posZ = 0;

            //0, MonsterSize 0
            if (size == MonsterSize.S)
            {
                posZ = posZ - 0.9f;

            }
            else if (size == MonsterSize.M)
            {
                posZ = posZ - 0.3f;
            }
            else if (size == MonsterSize.L)
            {
                posZ = 0;
            }

            heroModel.transform.localPosition = new Vector3(0, 0, posZ);
        }
        else
        {
            onLoadedFinishedCallback += () => SetZPosForUI(size);
        }
    }


    /// <summary>
    /// Clearing the names makes IsLoadedCorrectly false, and lets a later SpawnModel with the same
    /// id load again instead of returning early.
    /// </summary>
    void OnDisable()
    {
        if (heroModel != null)
        {
            Destroy(heroModel);
        }

        spawnBundleName = string.Empty;
        finishedSpawnBundleName = null;
        onLoadedFinishedCallback = null;
    }
}
