using System.Collections.Generic;
using UnityEngine;
using Zallevex.Common;

/// <summary>
/// On the player avatar prefab: one renderer per PartType (index = part), each taking the
/// material its colour names (AvatarRepo.GetMaterialPath).
/// </summary>
public class AvatarCustomizeController : MonoBehaviour
{
    public Renderer[] PartRenderers;

    /// <summary>
    /// materialPaths[i] is the material of part i.
    /// </summary>
    public void UpdateBodiesColor(List<string> materialPaths)
    {
        for (int i = 0; i < materialPaths.Count; i++)
        {
            UpdateBodyColor((PartType)i, materialPaths[i]);
        }
    }

    public void UpdateBodyColor(PartType part, string materialPath)
    {
        // A colour with no material path leaves the part as it is.
        if (string.IsNullOrEmpty(materialPath))
            return;
        PartRenderers[(int)part].material = MonoSingleton<AssetLoader>.Instance.Load<Material>(materialPath);
    }
}
