/*
 * Builds a follower avatar and restyles it one slot at a time: body, hair, face, eyes, back item,
 * three colors and a background, with every asset loaded asynchronously. Init points
 * mCurrentAvatarInfo at a copy of the follower's saved avatar. The Change methods then edit that
 * copy, where a slot value of 0 means "use the default id from mFollowerJson". A body load
 * destroys the current model, and when the newest one lands OnBodyLoaded applies colors and
 * requests hair, face, eye and back. Those part callbacks drop their result if the slot moved on
 * or the model is gone. GetAvatarDiff reports which slots differ from the saved avatar.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Zallevex.JsonContractor;
using Obsanex.JsonContracts;
using Zallevex.Common;
using Zallevex.Repository;

/// <summary>
/// Init must run before any Change, Load or GetAvatarDiff call, since they all read mFollowerJson
/// and mCurrentAvatarInfo.
/// </summary>
public class FollowerAsyncModel : MonoBehaviour
{
    /// <summary>
    /// Parent for background effect instances; each one takes this transform's layer.
    /// </summary>
    public Transform		BGEffectContent;
    /// <summary>
    /// Parent for the body model and the feed effect; both take its layer when instantiated.
    /// </summary>
    public Transform		AvatarContent;
    /// <summary>
    /// Init loads a background only when this is assigned.
    /// </summary>
    public SpriteRenderer	AvatarBg;
    /// <summary>
    /// Both lights are optional; OnBackgroundLoaded sets each one from the background's light data
    /// only if it is assigned.
    /// </summary>
    public Light            Light1;
    public Light            Light2;

    [HideInInspector]
    public GameObject       mModel = null;
    /// <summary>
    /// Working avatar that the Change methods edit. For the slots that fall back to a default, 0
    /// means the default id from mFollowerJson.
    /// </summary>
    public FollowerAvatarInfo mCurrentAvatarInfo;

    /// <summary>
    /// Effect name the current background wants; OnBackgroundEffectLoaded compares the loaded
    /// prefab's name against it to drop stale loads.
    /// </summary>
    string                  mBackgroundEffectName = string.Empty;
    /// <summary>
    /// Same role as mBackgroundEffectName, for the feed effect.
    /// </summary>
    string                  mFeedEffectName = string.Empty;
    GameObject              mBackgroundEffect = null;
    GameObject              mFeedEffect = null;
    /// <summary>
    /// Default item id per slot, looked up by follower id in Init.
    /// </summary>
    FollowerJson            mFollowerJson;
    /// <summary>
    /// Its avatar is the baseline that GetAvatarDiff compares mCurrentAvatarInfo against.
    /// </summary>
    FollowerInfo            mFollowerInfo;
    System.Action           onModelLoadedCallback = null;
    System.Action           onModelDestroyCallback = null;
    
    bool                    mIsPlayerGhost = false;
    /// <summary>
    /// Incremented by every LoadModel call; a pending body load is kept only if it still matches.
    /// </summary>
    int                     mBodyLoadCount = 0;

    /// <summary>
    /// Fields are set before LoadModel because the load reads them. Callbacks set after this call
    /// only fire for loads that finish after they are set.
    /// </summary>
    public void Init(FollowerInfo follower, bool playerghost)
    {
        mIsPlayerGhost = playerghost;
        mFollowerJson = FollowerRepo.GetFollowerById(follower.id);
        mFollowerInfo = follower;
        mCurrentAvatarInfo = ObjectClone.CloneJson<FollowerAvatarInfo>(mFollowerInfo.avatar);

        LoadModel();
        
        if (AvatarBg != null)
        {
            LoadBackground();
        }
            
    }

    /// <summary>
    /// Only affects models and feed effects instantiated later; an existing mModel stays where it
    /// is.
    /// </summary>
    public void SetParent(Transform parent)
    {
        AvatarContent = parent;
    }

    public void SetModelLoadCB(System.Action callback)
    {
        onModelLoadedCallback = callback;
    }

    /// <summary>
    /// Fired by LoadModel when it destroys the old body, not by OnDisable.
    /// </summary>
    public void SetModelDestroyCB(System.Action callback)
    {
        onModelDestroyCallback = callback;
    }

    /// <summary>
    /// A suit lists four item ids, each dispatched by its item type. Only body, hair, face and back
    /// types are handled, and any other type is skipped. A body item reloads the whole model.
    /// </summary>
    public void ChangeSuit(int suitid)
    {
        FollowerSuitJson suitJson = FollowerRepo.GetFollowerSuitById(suitid);
        int[] itemids = { suitJson.itemid1, suitJson.itemid2, suitJson.itemid3, suitJson.itemid4 };
        foreach(var itemid in itemids)
        {
            var item = GameRepo.ItemFactory.GetItemById(itemid);
            switch (item.itemtype)
            {
                case Zallevex.Common.ItemType.FollowerBody:
                    ChangeModel(itemid);
                    break;
                case Zallevex.Common.ItemType.FollowerHair:
                    ChangeHair(itemid);
                    break;
                case Zallevex.Common.ItemType.FollowerFace:
                    ChangeFace(itemid);
                    break;
                case Zallevex.Common.ItemType.FollowerBack:
                    ChangeBack(itemid);
                    break;
            }
        }
    }

    /// <summary>
    /// Passing 0 asks each slot for its default. For the back slot, 0 means no back item, so it is
    /// detached.
    /// </summary>
    public void ResetModel()
    {
        ChangeModel(0);
        ChangeHair(0);
        ChangeFace(0);
        ChangeBack(0);
        ChangeEye(0);
        ChangeBackground(0);
        ChangeBodyColor(0);
        ChangeHairColor(0);
        ChangeEyeColor(0);
    }

    /// <summary>
    /// Like ChangeSuit but covers every slot type; an item of any other type does nothing.
    /// </summary>
    public void ChangeItem(int itemid)
    {
        var item = GameRepo.ItemFactory.GetItemById(itemid);
        switch (item.itemtype)
        {
            case Zallevex.Common.ItemType.FollowerBody:
                ChangeModel(itemid);
                break;
            case Zallevex.Common.ItemType.FollowerHair:
                ChangeHair(itemid);
                break;
            case Zallevex.Common.ItemType.FollowerFace:
                ChangeFace(itemid);
                break;
            case Zallevex.Common.ItemType.FollowerBack:
                ChangeBack(itemid);
                break;
            case Zallevex.Common.ItemType.FollowerEye:
                ChangeEye(itemid);
                break;
            case Zallevex.Common.ItemType.FollowerBackground:
                ChangeBackground(itemid);
                break;
            case Zallevex.Common.ItemType.FollowerBodyColor:
                ChangeBodyColor(itemid);
                break;
            case Zallevex.Common.ItemType.FollowerHairColor:
                ChangeHairColor(itemid);
                break;
            case Zallevex.Common.ItemType.FollowerEyeColor:
                ChangeEyeColor(itemid);
                break;
        }
    }
 
    /// <summary>
    /// Asking for the default id is stored as 0. Example with default body 5: from current 7,
    /// ChangeModel(5) stores 0 and reloads body 5; from current 0 it returns at once. The other
    /// default-backed Change methods follow the same three checks.
    /// </summary>
    public void ChangeModel(int itemid)
    {
        if (itemid == mFollowerJson.body)
            itemid = 0;
        if (mCurrentAvatarInfo.body == itemid)
            return;
        // If the slot already shows the default, whether stored as 0 or as the explicit default
        // id, a request for the default changes nothing. So a stored 5 stays 5 rather than
        // becoming 0.
        if (mCurrentAvatarInfo.body == 0 || mCurrentAvatarInfo.body == mFollowerJson.body)
        {
            if (itemid == 0)
                return;
        }
        mCurrentAvatarInfo.body = itemid;

        // Hair, face, eyes and back attach to the body, so a body change rebuilds the whole model
        // through LoadModel.
        LoadModel();
    }

    /// <summary>
    /// Body color tints the dress and face parts, and also a face accessory whose detail is flagged
    /// usebodycolor. With no model yet, OnBodyLoaded applies the stored value later.
    /// </summary>
    public void ChangeBodyColor(int itemid)
    {
        if (itemid == mFollowerJson.bodycolor)
            itemid = 0;
        if (mCurrentAvatarInfo.bodycolor == itemid)
            return;
        if (mCurrentAvatarInfo.bodycolor == 0 || mCurrentAvatarInfo.bodycolor == mFollowerJson.bodycolor)
        {
            if (itemid == 0)
                return;
        }

        mCurrentAvatarInfo.bodycolor = itemid;
        if (mModel != null)
        {
            // 0 falls back to the default; e.g. stored 0 with default 3 tints with item 3.
            int colorId = mCurrentAvatarInfo.bodycolor > 0 ? mCurrentAvatarInfo.bodycolor : mFollowerJson.bodycolor;
            LoadColor("dress", colorId);
            LoadColor("face", colorId);
            int faceId = mCurrentAvatarInfo.face > 0 ? mCurrentAvatarInfo.face : mFollowerJson.face;
            FollowerItemDetailJson faceDetail = FollowerRepo.GetFollowerItemDetail(faceId);
            // Only accessory-type face items that opt into body color are tinted here.
            // Material-only faces are covered by the "face" LoadColor call above.
            if (faceDetail != null && faceDetail.usebodycolor && faceDetail.partname == "accessory") {
                LoadAttachColor(faceDetail.partname, colorId);
            }
        }
            
    }

    void LoadModel()
    {
        if (mModel != null)
        {
            // The old body goes away before the new one loads, so mModel is null for the whole
            // load and the part callbacks discard anything that arrives meanwhile.
            GameObject.Destroy(mModel);
            mModel = null;
            if (onModelDestroyCallback != null)
            {
                onModelDestroyCallback();
            }
        }
        // Each body load is numbered. A later load, even of the same slot value, makes
        // OnBodyLoaded discard this one.
        int load = ++mBodyLoadCount;
        // Stored 0 resolves to the default; e.g. body 0 with default 12 loads the prefab named by
        // item 12's detail.
        int bodyId = mCurrentAvatarInfo.body > 0 ? mCurrentAvatarInfo.body : mFollowerJson.body;
        var bodyDetail = FollowerRepo.GetFollowerItemDetail(bodyId);
		string path = string.Format("Models_follows_prefabs/{0}.prefab", bodyDetail.model);
        AssetLoader.Instance.LoadAsync<GameObject>(path, (prefab)=> { OnBodyLoaded(prefab, load); });
    }

    void OnBodyLoaded(GameObject prefab, int load)
    {
        // A newer body load started while this prefab was loading, so this result is stale.
        if (load != mBodyLoadCount)
            return;
        // Parented with worldPositionStays false, so the prefab keeps its local transform under
        // AvatarContent. Its layer is then matched to AvatarContent's.
        mModel = GameObject.Instantiate(prefab);
        mModel.transform.SetParent(AvatarContent, false);
        ClientUtils.SetLayerRecursively(mModel, AvatarContent.gameObject.layer);
        // Ghost avatars stay unanimated. Others cross-fade over 0.1 s into the "standby4s" clip,
        // but only if the prefab's Animation has it.
        if (!mIsPlayerGhost)
        {
            var animation = mModel.GetComponent<Animation>();
            string clipstate = "standby4s";
            if (animation.GetClip(clipstate) != null)
            {
                animation.CrossFade(clipstate, 0.1f);
            }
        }
        // The body color is applied to dress and face as soon as the body exists, before the part
        // loads below are requested.
        LoadColor("dress", mCurrentAvatarInfo.bodycolor > 0 ? mCurrentAvatarInfo.bodycolor : mFollowerJson.bodycolor);
        LoadColor("face", mCurrentAvatarInfo.bodycolor > 0 ? mCurrentAvatarInfo.bodycolor : mFollowerJson.bodycolor);
        // Each call only starts an async load; the callbacks attach parts to this mModel.
        LoadHair();
        LoadFace();
        LoadEye();
        LoadBack();

        // Runs once the part loads are requested, not when they finish.
        if (onModelLoadedCallback != null)
        {
            onModelLoadedCallback();
        }
    }

    /// <summary>
    /// Needs a live mModel. It resolves the color item's detail and hands its color to the
    /// controller for a part of the body mesh.
    /// </summary>
    void LoadColor(string partname, int itemid)
    {
        var modelController = mModel.GetComponent<ServantAvatarController>();
        var colorDetailJson = FollowerRepo.GetFollowerItemDetail(itemid);
        modelController.UpdateColor(partname, colorDetailJson.color);
    }

    /// <summary>
    /// Same lookup as LoadColor, but colors an attached object such as hair or an accessory.
    /// </summary>
    void LoadAttachColor(string partname, int itemid)
    {
        var modelController = mModel.GetComponent<ServantAvatarController>();
        var colorDetailJson = FollowerRepo.GetFollowerItemDetail(itemid);
        modelController.UpdateAttachedColor(partname, colorDetailJson.color);
    }

    /// <summary>
    /// Same default handling as ChangeModel. Without a model, only the slot is stored and
    /// OnBodyLoaded loads the hair.
    /// </summary>
    public void ChangeHair(int itemid)
    {
        if (itemid == mFollowerJson.hair)
            itemid = 0;
        if (mCurrentAvatarInfo.hair == itemid)
            return;
        if (mCurrentAvatarInfo.hair == 0 || mCurrentAvatarInfo.hair == mFollowerJson.hair)
        {
            if (itemid == 0)
                return;
        }
        mCurrentAvatarInfo.hair = itemid;
        if (mModel != null)
        {
            LoadHair();
        }
    }

    /// <summary>
    /// Hair color targets the attached hair object. Without a model, OnHairLoaded applies it later.
    /// </summary>
    public void ChangeHairColor(int itemid)
    {
        if (itemid == mFollowerJson.haircolor)
            itemid = 0;
        if (mCurrentAvatarInfo.haircolor == itemid)
            return;
        if (mCurrentAvatarInfo.haircolor == 0 || mCurrentAvatarInfo.haircolor == mFollowerJson.haircolor)
        {
            if (itemid == 0)
                return;
        }
        mCurrentAvatarInfo.haircolor = itemid;
        if (mModel != null)
        {
            LoadAttachColor("hair", mCurrentAvatarInfo.haircolor > 0 ? mCurrentAvatarInfo.haircolor : mFollowerJson.haircolor);
        }
    }

    void LoadHair()
    {
        // The raw slot value is captured, not the resolved id. Example: hair 0 captures 0 and
        // loads the default. If hair is set to 9 before the load ends, OnHairLoaded sees 9 != 0
        // and drops it.
        int original_itemid = mCurrentAvatarInfo.hair;
        int hairId = mCurrentAvatarInfo.hair > 0 ? mCurrentAvatarInfo.hair : mFollowerJson.hair;
        var hairModelDetail = FollowerRepo.GetFollowerItemDetail(hairId);
		string path = string.Format("Models_follows_prefabs/{0}.prefab", hairModelDetail.model);
        AssetLoader.Instance.LoadAsync<GameObject>(path, (prefab) => { OnHairLoaded(prefab, original_itemid); });
    }

    void OnHairLoaded(GameObject prefab, int itemid)
    {
        // Drops the load if the body was rebuilt or destroyed, or if the hair slot changed while
        // it loaded.
        if (mModel == null || mCurrentAvatarInfo.hair != itemid)
            return;
        var modelController = mModel.GetComponent<ServantAvatarController>();
        modelController.AttachByBodyPart("hair", prefab, true);
        // The newly attached hair gets the current hair color.
        LoadAttachColor("hair", mCurrentAvatarInfo.haircolor > 0 ? mCurrentAvatarInfo.haircolor : mFollowerJson.haircolor);
    }

    /// <summary>
    /// Same default handling as ChangeModel; LoadFace picks between a material swap and an
    /// accessory.
    /// </summary>
    public void ChangeFace(int itemid)
    {
        if (itemid == mFollowerJson.face)
            itemid = 0;
        if (mCurrentAvatarInfo.face == itemid)
            return;
        if (mCurrentAvatarInfo.face == 0 || mCurrentAvatarInfo.face == mFollowerJson.face)
        {
            if (itemid == 0)
                return;
        }
        mCurrentAvatarInfo.face = itemid;
        if (mModel != null)
        {
            LoadFace();
        }
    }

    /// <summary>
    /// A face item with no model name is a material swap on the face part. One with a model is an
    /// accessory prefab. A missing detail loads nothing and leaves the face as it is.
    /// </summary>
    void LoadFace()
    {
        int original_itemid = mCurrentAvatarInfo.face;
        int faceId = mCurrentAvatarInfo.face > 0 ? mCurrentAvatarInfo.face : mFollowerJson.face;
        var itemDetailJson = FollowerRepo.GetFollowerItemDetail(faceId);
        if (itemDetailJson == null)
            return;
        if (string.IsNullOrEmpty(itemDetailJson.model))
        {
			string path = string.Format("Models_follows_materialcontainer/{0}.mat", itemDetailJson.material);
            // true makes OnFaceLoaded detach any accessory before the swap.
            AssetLoader.Instance.LoadAsync<Material>(path, (material) => { OnFaceLoaded(material, original_itemid, true); });
        }
        else
        {
			string path = string.Format("Models_follows_prefabs/{0}.prefab", itemDetailJson.model);
            // The detail's usebodycolor flag travels with the request so the callback knows
            // whether to tint the accessory.
            AssetLoader.Instance.LoadAsync<GameObject>(path, (prefab) => { OnAccessoryLoaded(prefab, original_itemid, itemDetailJson.usebodycolor); });
        }
        
    }

    void OnFaceLoaded(Material material, int itemid, bool removeAccessory)
    {
        // Same staleness check as OnHairLoaded, against the face slot.
        if (mModel == null || mCurrentAvatarInfo.face != itemid)
            return;
        if (removeAccessory)
        {
            var modelController = mModel.GetComponent<ServantAvatarController>();
            modelController.DetachAccessory();
        }
        var controller = mModel.GetComponent<ServantAvatarController>();
        controller.SwapByBodyPart("face", material);
        // The face part is body colored, so the color is reapplied after the swap.
        LoadColor("face", mCurrentAvatarInfo.bodycolor > 0 ? mCurrentAvatarInfo.bodycolor : mFollowerJson.bodycolor);

    }

    void OnAccessoryLoaded(GameObject prefab, int itemid, bool followBodyColor)
    {
        if (mModel == null || mCurrentAvatarInfo.face != itemid)
            return;
        // An accessory still needs the default face material under it. If the face part shows
        // another material, the default one is loaded and swapped in with removeAccessory false,
        // so the accessory attached below stays.
        var faceMaterialJson = FollowerRepo.GetFollowerItemDetail(mFollowerJson.face);
        if (faceMaterialJson.material != mModel.GetComponent<ServantAvatarController>().GetMaterialFromPart("face").name)
        {
			string path = string.Format("Models_follows_materialcontainer/{0}.mat", faceMaterialJson.material);
            // The original itemid is passed on, so a face change during this second load still
            // makes it stale.
            AssetLoader.Instance.LoadAsync<Material>(path, (material) => { OnFaceLoaded(material, itemid, false); });
        }
        var controller = mModel.GetComponent<ServantAvatarController>();
        controller.AttachByBodyPart("accessory", prefab, false);
        if (followBodyColor)
        {
            LoadAttachColor("accessory", mCurrentAvatarInfo.bodycolor > 0 ? mCurrentAvatarInfo.bodycolor : mFollowerJson.bodycolor);
        }
    }

    /// <summary>
    /// Same default handling as ChangeModel; eyes are always a material swap.
    /// </summary>
    public void ChangeEye(int itemid)
    {
        if (itemid == mFollowerJson.eye)
            itemid = 0;
        if (mCurrentAvatarInfo.eye == itemid)
            return;
        if (mCurrentAvatarInfo.eye == 0 || mCurrentAvatarInfo.eye == mFollowerJson.eye)
        {
            if (itemid == 0)
                return;
        }
        mCurrentAvatarInfo.eye = itemid;
        if (mModel != null)
        {
            LoadEye();
        }
    }

    /// <summary>
    /// Eye color is applied to the eye part of the body mesh via LoadColor, not to an attached
    /// object.
    /// </summary>
    public void ChangeEyeColor(int itemid)
    {
        if (itemid == mFollowerJson.eyecolor)
            itemid = 0;
        if (mCurrentAvatarInfo.eyecolor == itemid)
            return;
        if (mCurrentAvatarInfo.eyecolor == 0 || mCurrentAvatarInfo.eyecolor == mFollowerJson.eyecolor)
        {
            if (itemid == 0)
                return;
        }

        mCurrentAvatarInfo.eyecolor = itemid;
        if (mModel != null)
        {
            LoadColor("eye", mCurrentAvatarInfo.eyecolor > 0 ? mCurrentAvatarInfo.eyecolor : mFollowerJson.eyecolor);
        }
    }

    /// <summary>
    /// Captures the raw slot value for the staleness check, as LoadHair does.
    /// </summary>
    void LoadEye()
    {
        int original_itemid = mCurrentAvatarInfo.eye;
        int eyeId = mCurrentAvatarInfo.eye > 0 ? mCurrentAvatarInfo.eye : mFollowerJson.eye;
        var eyeDetail = FollowerRepo.GetFollowerItemDetail(eyeId);
		string path = string.Format("Models_follows_materialcontainer/{0}.mat", eyeDetail.material);
        AssetLoader.Instance.LoadAsync<Material>(path, (material) => { OnEyeLoaded(material, original_itemid); });
    }

    void OnEyeLoaded(Material material, int itemid)
    {
        if (mModel == null || mCurrentAvatarInfo.eye != itemid)
            return;
        var controller = mModel.GetComponent<ServantAvatarController>();
        controller.SwapByBodyPart("eye", material);
        // The swapped material gets the current eye color.
        LoadColor("eye", mCurrentAvatarInfo.eyecolor > 0 ? mCurrentAvatarInfo.eyecolor : mFollowerJson.eyecolor);
    }

    /// <summary>
    /// Unlike the other slots, back has no default: 0 means no back item, and any id is stored as
    /// given.
    /// </summary>
    public void ChangeBack(int itemid)
    {
        if (mCurrentAvatarInfo.back == itemid)
            return;

        mCurrentAvatarInfo.back = itemid;
        if (mModel != null)
        {
            LoadBack();
        }
    }

    void LoadBack()
    {
        var itemid = mCurrentAvatarInfo.back;
        // A positive id loads its prefab, attached at the body part named by its detail. 0
        // detaches any back item right away if a model exists.
        if (itemid > 0)
        {
            var itemDetailJson = FollowerRepo.GetFollowerItemDetail(itemid);
			string path = string.Format("Models_follows_prefabs/{0}.prefab", itemDetailJson.model);
            AssetLoader.Instance.LoadAsync<GameObject>(path, (prefab) => OnBackLoaded(prefab, itemid, itemDetailJson.partname));
        }            
        else if (mModel != null)
        {
            var controller = mModel.GetComponent<ServantAvatarController>();
            controller.DetachBack();
            
        }
    }

    void OnBackLoaded(GameObject prefab, int itemid, string partname)
    {
        if (mModel == null || mCurrentAvatarInfo.back != itemid)
            return;
        var controller = mModel.GetComponent<ServantAvatarController>();
        // The previous back item is detached first, so at most one is attached.
        controller.DetachBack();
        controller.AttachByBodyPart(partname, prefab, false);
    }

    /// <summary>
    /// Same default handling as ChangeModel, against mFollowerJson.bg. The background does not
    /// depend on the model, so it reloads even while the body is loading.
    /// </summary>
    public void ChangeBackground(int itemid)
    {
        if (itemid == mFollowerJson.bg)
            itemid = 0;
        if (mCurrentAvatarInfo.background == itemid)
            return;
        if (mCurrentAvatarInfo.background == 0 || mCurrentAvatarInfo.background == mFollowerJson.bg)
        {
            if (itemid == 0)
                return;
        }
        mCurrentAvatarInfo.background = itemid;
        LoadBackground();
    }

    void LoadBackground()
    {
        int original_itemid = mCurrentAvatarInfo.background;
        int bgId = mCurrentAvatarInfo.background > 0 ? mCurrentAvatarInfo.background : mFollowerJson.bg;
        var bgDetail = FollowerRepo.GetFollowerItemDetail(bgId);
		// Backgrounds are sprite assets named by the detail's model field.
		string path = string.Format("UI_Icons_FollowerBG/{0}.tif", bgDetail.model);
        AssetLoader.Instance.LoadAsync<Sprite>(path, (sprite) => { OnBackgroundLoaded(sprite, original_itemid); });
    }

    void OnBackgroundLoaded(Sprite sprite, int itemid)
    {
        // Only the slot is checked here, not mModel, since the background is independent of the
        // body.
        if (mCurrentAvatarInfo.background != itemid)
            return;
        AvatarBg.sprite = sprite;
        int backgroundId = mCurrentAvatarInfo.background > 0 ? mCurrentAvatarInfo.background : mFollowerJson.bg;
        // Light data is keyed by the resolved background id, so a stored 0 uses the default
        // background's lighting.
        FollowerBGLightJson lightjson = FollowerRepo.GetFollowerBGLight(backgroundId);
        if (lightjson != null)
        {
            if (Light1 != null)
            {
                // Rotation is stored as "x;y;z" Euler angles, e.g. "30;-45;0" gives Euler(30, -45,
                // 0). Invariant culture makes "12.5" parse the same in every device locale.
                var angles = lightjson.rotation.Split(';');
                Light1.transform.localRotation = Quaternion.Euler(float.Parse(angles[0], CultureInfo.InvariantCulture), float.Parse(angles[1], CultureInfo.InvariantCulture), float.Parse(angles[2], CultureInfo.InvariantCulture));
                Color targetColor = new Color();
                // An HTML-style color such as "#FFCC88". If parsing fails, the light keeps its
                // previous color.
                if (ColorUtility.TryParseHtmlString(lightjson.color, out targetColor)) {
                    Light1.color = targetColor;
                }
                Light1.intensity = lightjson.intensity;
                Light1.bounceIntensity = lightjson.bounceintensity;
            }
            if (Light2 != null)
            {
                var angles = lightjson.rotation2.Split(';');
                Light2.transform.localRotation = Quaternion.Euler(float.Parse(angles[0], CultureInfo.InvariantCulture), float.Parse(angles[1], CultureInfo.InvariantCulture), float.Parse(angles[2], CultureInfo.InvariantCulture));
                Color targetColor = new Color();
                if (ColorUtility.TryParseHtmlString(lightjson.color2, out targetColor)) {
                    Light2.color = targetColor;
                }
                Light2.intensity = lightjson.intensity2;
                Light2.bounceIntensity = lightjson.bounceintensity2;
            }
            // The effect is replaced only when its name changes, so two backgrounds that share an
            // effect keep the running instance.
            if (lightjson.effect != mBackgroundEffectName)
            {
                mBackgroundEffectName = lightjson.effect;
                if (mBackgroundEffect != null)
                {
                    GameObject.Destroy(mBackgroundEffect);
                    mBackgroundEffect = null;
                }
                // An empty effect name leaves no background effect.
                if (!string.IsNullOrEmpty(lightjson.effect))
                {
					string path = string.Format("Effects_follower_prefab/{0}.prefab", lightjson.effect);
                    AssetLoader.Instance.LoadAsync<GameObject>(path, OnBackgroundEffectLoaded);
                }
            }
        }
        else
        {
            // With no light data, the effect is cleared but the lights keep their last settings.
            mBackgroundEffectName = string.Empty;
            if (mBackgroundEffect != null)
            {
                GameObject.Destroy(mBackgroundEffect);
                mBackgroundEffect = null;
            }
        }
    }

    void OnBackgroundEffectLoaded(GameObject prefab)
    {
        // Relies on the prefab asset's name matching the effect name used in its path; a load for
        // an effect no longer wanted is dropped.
        if (prefab.name != mBackgroundEffectName)
            return;
        
        // Two loads of the same name can both pass the check, e.g. when switching A → B → A before
        // the first finishes. The later one replaces the earlier instance, so only one remains.
        if (mBackgroundEffect != null)
        {
            GameObject.Destroy(mBackgroundEffect);
        }
        mBackgroundEffect = GameObject.Instantiate(prefab);
        mBackgroundEffect.transform.SetParent(BGEffectContent, false);
        ClientUtils.SetLayerRecursively(mBackgroundEffect, BGEffectContent.gameObject.layer);
    }

    /// <summary>
    /// Returns only the slots whose stored value differs from the saved avatar, keyed by slot name.
    /// Values are stored ids, so 0 means default (none for back). Example: saved hair 0 and current
    /// hair 9 give {"hair": 9}.
    /// </summary>
    public Dictionary<string, int> GetAvatarDiff()
    {
        Dictionary<string, int> avatarInfo = new Dictionary<string, int>();
        var oldAvatarInfo = mFollowerInfo.avatar;
        if (oldAvatarInfo.hair != mCurrentAvatarInfo.hair)
        {
            avatarInfo["hair"] = mCurrentAvatarInfo.hair;
        }
        if (oldAvatarInfo.face != mCurrentAvatarInfo.face)
        {
            avatarInfo["face"] = mCurrentAvatarInfo.face;
        }
        if (oldAvatarInfo.body != mCurrentAvatarInfo.body)
        {
            avatarInfo["body"] = mCurrentAvatarInfo.body;
        }
        if (oldAvatarInfo.back != mCurrentAvatarInfo.back)
        {
            avatarInfo["back"] = mCurrentAvatarInfo.back;
        }
        if (oldAvatarInfo.eye != mCurrentAvatarInfo.eye)
        {
            avatarInfo["eye"] = mCurrentAvatarInfo.eye;
        }
        if (oldAvatarInfo.haircolor != mCurrentAvatarInfo.haircolor)
        {
            avatarInfo["haircolor"] = mCurrentAvatarInfo.haircolor;
        }
        if (oldAvatarInfo.eyecolor != mCurrentAvatarInfo.eyecolor)
        {
            avatarInfo["eyecolor"] = mCurrentAvatarInfo.eyecolor;
        }
        if (oldAvatarInfo.bodycolor != mCurrentAvatarInfo.bodycolor)
        {
            avatarInfo["bodycolor"] = mCurrentAvatarInfo.bodycolor;
        }
        if (oldAvatarInfo.background != mCurrentAvatarInfo.background)
        {
            avatarInfo["background"] = mCurrentAvatarInfo.background;
        }
        return avatarInfo;
    }

    public void PlayFeedEffect(string effectName)
    {
        // Asking for the effect already shown restarts it from the start. If its load is still
        // pending, mFeedEffect is null and the pending load will show it.
        if (mFeedEffectName == effectName)
        {
            if (mFeedEffect != null)
            {
                var particleSystem = mFeedEffect.GetComponent<ParticleSystem>();
                if (particleSystem.isPlaying)
                {
                    particleSystem.Stop();
                }
                mFeedEffect.SetActive(false);
                mFeedEffect.SetActive(true);
                particleSystem.Play();
            }
        }
        else
        {
            // A different name discards the old instance at once. An empty name just clears it.
            mFeedEffectName = effectName;
            if (mFeedEffect != null)
            {
                GameObject.Destroy(mFeedEffect);
                mFeedEffect = null;
            }
            if (!String.IsNullOrEmpty(effectName))
            {
				string path = string.Format("Effects_follower_prefab/{0}.prefab", effectName);
                AssetLoader.Instance.LoadAsync<GameObject>(path, OnFeedEffectLoaded);
            }
        }
    }

    void OnFeedEffectLoaded(GameObject prefab)
    {
        if (prefab.name != mFeedEffectName)
            return;

        if (mFeedEffect != null)
        {
            GameObject.Destroy(mFeedEffect);
        }
        // Parented to AvatarContent rather than mModel, so it survives body reloads.
        mFeedEffect = GameObject.Instantiate(prefab);
        mFeedEffect.transform.SetParent(AvatarContent, false);
        ClientUtils.SetLayerRecursively(mFeedEffect, AvatarContent.gameObject.layer);
    }

    /// <summary>
    /// Names are cleared so that a later request for the same effect loads a new instance instead
    /// of replaying the destroyed one. Nothing here reloads the model, and onModelDestroyCallback
    /// is not fired.
    /// </summary>
    void OnDisable()
    {
        if (mModel != null)
        {
            GameObject.Destroy(mModel);
            mModel = null;
        }
        mFeedEffectName = string.Empty;
        if (mFeedEffect != null)
        {
            GameObject.Destroy(mFeedEffect);
            mFeedEffect = null;
        }
        mBackgroundEffectName = string.Empty;
        if (mBackgroundEffect != null)
        {
            GameObject.Destroy(mBackgroundEffect);
            mBackgroundEffect = null;
        }
    }
}
