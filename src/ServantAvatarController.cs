using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On follower models: dresses the model by body part. A part is the child object named as the
/// part ("face", "eye", "hair"...); attached prefabs (hair, accessory, back) go under it.
/// </summary>
public class ServantAvatarController : MonoBehaviour
{
    Dictionary<string, GameObject> mAttached = new Dictionary<string, GameObject>();
    // Back items sit on the part their item names; any part but hair and accessory.
    string mBackPart;

    Transform GetPart(string part)
    {
        Transform t = transform.Find(part);
        return t != null ? t : transform;
    }

    static void SetColor(Renderer renderer, string color)
    {
        Color c;
        if (renderer != null && ColorUtility.TryParseHtmlString(color, out c))
        {
            renderer.material.color = c;
        }
    }

    /// <summary>
    /// color is an HTML colour ("#RRGGBB").
    /// </summary>
    public void UpdateColor(string part, string color)
    {
        SetColor(GetPart(part).GetComponent<Renderer>(), color);
    }

    public void UpdateAttachedColor(string part, string color)
    {
        if (mAttached.ContainsKey(part))
        {
            SetColor(mAttached[part].GetComponent<Renderer>(), color);
        }
    }

    /// <summary>
    /// Attaches a copy of prefab to the part, replacing what was attached there; hideOriginal
    /// hides the part's own mesh (custom hair over the default hair).
    /// </summary>
    public void AttachByBodyPart(string part, GameObject prefab, bool hideOriginal)
    {
        Detach(part);
        Transform parent = GetPart(part);
        GameObject obj = Instantiate<GameObject>(prefab);
        obj.transform.SetParent(parent, false);
        obj.layer = gameObject.layer;
        mAttached[part] = obj;
        Renderer original = parent.GetComponent<Renderer>();
        if (original != null)
            original.enabled = !hideOriginal;
        if (part != "hair" && part != "accessory")
            mBackPart = part;
    }

    void Detach(string part)
    {
        if (part != null && mAttached.ContainsKey(part))
        {
            Destroy(mAttached[part]);
            mAttached.Remove(part);
            Renderer original = GetPart(part).GetComponent<Renderer>();
            if (original != null)
                original.enabled = true;
        }
    }

    public void DetachAccessory()
    {
        Detach("accessory");
    }

    public void DetachBack()
    {
        Detach(mBackPart);
        mBackPart = null;
    }

    public Material GetMaterialFromPart(string part)
    {
        return GetPart(part).GetComponent<Renderer>().sharedMaterial;
    }

    public void SwapByBodyPart(string part, Material material)
    {
        GetPart(part).GetComponent<Renderer>().material = material;
    }
}
