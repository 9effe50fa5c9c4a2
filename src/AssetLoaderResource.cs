using UnityEngine;

/// <summary>
/// Put by AssetLoader.InstantiateAsync on each copy it makes: the path it was loaded from, in
/// lower case, so a late result can be told from the current request.
/// </summary>
public class AssetLoaderResource : MonoBehaviour
{
    public string _bundleName;
}
