using UnityEngine;

/// <summary>
/// Gives a skinned model a mesh collider baked from its current pose, so shots hit the shape the
/// player sees.
/// </summary>
public class MeshColliderUpdate : MonoBehaviour
{
    MeshCollider meshCollider;
    Mesh bakedMesh;

    void Awake()
    {
        meshCollider = gameObject.AddComponent<MeshCollider>();
    }

    public void BakeCollider()
    {
        SkinnedMeshRenderer skin = GetComponentInChildren<SkinnedMeshRenderer>();
        if (skin == null)
            return;

        if (bakedMesh == null)
            bakedMesh = new Mesh();
        skin.BakeMesh(bakedMesh);

        // The collider only rebuilds when its mesh reference changes.
        meshCollider.sharedMesh = null;
        meshCollider.sharedMesh = bakedMesh;
    }

    public void EnableCollider(bool enable)
    {
        meshCollider.enabled = enable;
    }
}
