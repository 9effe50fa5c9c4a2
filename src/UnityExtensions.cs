/*
 * Lets a GameObject or Transform call the two ClientUtils helpers in method form, with the
 * arguments passed on unchanged.
 */
using UnityEngine;

/// <summary>
/// Extension forms of ClientUtils.SetLayerRecursively and ClientUtils.FindDeepChild.
/// </summary>
public static class UnityExtensions
{
    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        ClientUtils.SetLayerRecursively(go, layer);
    }

    public static Transform FindDeepChild(this Transform parent, string name)
    {
        return ClientUtils.FindDeepChild(parent, name);
    }
}
