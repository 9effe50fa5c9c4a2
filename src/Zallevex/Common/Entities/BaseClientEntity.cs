using UnityEngine;

namespace Zallevex.Common.Entities
{
    /// <summary>
    /// An entity with an object on the map, placed by latitude/longitude. Map ghosts are placed as
    /// soon as their coordinates change (mPlaceByGPS); the local player walks to its destination
    /// instead (LocationManager).
    /// </summary>
    public abstract class BaseClientEntity : Entity
    {
        public GameObject AnimObj;
        public Animation Anim;
        public Vector3 Forward;

        // Near/leave state, driven each frame by PlayerGhost.Update in world units.
        public bool mNearToPlayer;
        public float mInteractiveDistanceUnity;
        public float mDistanceToPlayer;

        protected bool mPlaceByGPS;
        protected GameObject mModel;

        float mLatitude;
        float mLongitude;
        Vector3 mPosition;
        GameObject mShadow;

        public float Latitude
        {
            get { return mLatitude; }
            set
            {
                mLatitude = value;
                if (mPlaceByGPS)
                    ResetPosition();
            }
        }

        public float Longitude
        {
            get { return mLongitude; }
            set
            {
                mLongitude = value;
                if (mPlaceByGPS)
                    ResetPosition();
            }
        }

        public Vector3 Position
        {
            get { return mPosition; }
            set
            {
                mPosition = value;
                if (AnimObj != null)
                    AnimObj.transform.position = value;
            }
        }

        /// <summary>
        /// Links AnimObj to this entity, so a tap on it (PlayerInput) reaches Interact.
        /// </summary>
        public void Init()
        {
            AnimObj.AddComponent<GameObjectToEntityRef>().mParentEntity = this;
        }

        /// <summary>
        /// A map ghost: its own object on the given layer, placed by its coordinates.
        /// </summary>
        protected void CreateMapObject(string name, string layer)
        {
            AnimObj = new GameObject(name);
            AnimObj.layer = LayerMask.NameToLayer(layer);
            Init();
            mPlaceByGPS = true;
        }

        /// <summary>
        /// Replaces the model under AnimObj with a copy of the asset; its Animation becomes Anim.
        /// </summary>
        protected void LoadModel(string assetName)
        {
            if (mModel != null)
                UnityEngine.Object.Destroy(mModel);
            GameObject original = MonoSingleton<AssetLoader>.Instance.Load<GameObject>(assetName);
            mModel = UnityEngine.Object.Instantiate<GameObject>(original);
            mModel.transform.SetParent(AnimObj.transform, false);
            ClientUtils.SetLayerRecursively(mModel, AnimObj.layer);
            Anim = mModel.GetComponent<Animation>();
        }

        public void SetShadowRadius(float radius)
        {
            if (mShadow == null)
            {
                mShadow = new GameObject("Shadow");
                mShadow.transform.SetParent(AnimObj.transform, false);
            }
            mShadow.transform.localScale = new Vector3(radius * 2f, 1f, radius * 2f);
        }

        public void UpdateGPS(float lat, float lon)
        {
            Latitude = lat;
            Longitude = lon;
        }

        /// <summary>
        /// The server gives the distance in metres; it is kept in world units.
        /// </summary>
        public void SetInteractiveDis(float metres)
        {
            mInteractiveDistanceUnity = (float)(metres * GeoDistance.RealtoGameWorldDistRatio);
        }

        public virtual void OnNearPlayer()
        {
            mNearToPlayer = true;
        }

        public virtual void OnLeavePlayer()
        {
            mNearToPlayer = false;
        }

        public virtual void UpdateDistance(float distance)
        {
            mDistanceToPlayer = distance;
        }

        /// <summary>
        /// False when there is no Animation or no such clip.
        /// </summary>
        public virtual bool PlayAnimation(string clip, float fadeLength = 0.3f)
        {
            if (Anim == null || Anim.GetClip(clip) == null)
                return false;
            Anim.CrossFade(clip, fadeLength);
            return true;
        }

        /// <summary>
        /// Called when the map object is tapped; entities that react override it.
        /// </summary>
        public virtual void Interact()
        {
        }

        public override void ResetPosition()
        {
            Position = GameInfo.gLocationManager.GetCurrentPos(mLatitude, mLongitude);
        }

        public override void ResetPosition(Vector3 mapCenterDelta)
        {
            ResetPosition();
        }

        public override void OnRemove()
        {
            if (AnimObj != null)
            {
                UnityEngine.Object.Destroy(AnimObj);
                AnimObj = null;
            }
        }
    }
}
