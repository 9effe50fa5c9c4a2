using System;
using UnityEngine;

namespace Zallevex.Common.Entities
{
    /// <summary>
    /// A stop on the map: its model shows whether it can be spun, a lure adds an effect, and a tap
    /// flies the camera to it and opens the stop window.
    /// </summary>
    public class StopGhost : BaseClientEntity
    {
        public string mStopId;
        public string mStopPrefab;
        public StopType mStopType;
        public bool mBusinessStop;

        GameTimer mInteractionCDTimer;
        GameTimer mLureTimer;
        long mLureRemove;
        GameObject mLureEfx;

        public StopGhost()
        {
            EntityType = EntityType.Stop;
            CreateMapObject("Stop", "InteractiveEntity");
        }

        public override void UpdateDistance(float distance)
        {
            base.UpdateDistance(distance);
            // The model is made on the first frame, once the spawn has set the stop's type.
            if (mModel == null)
            {
                AnimObj.name = "Stop " + mStopId;
                UpdateInteractionCD();
            }
        }

        /// <summary>
        /// A stop can be spun again 300000 ms (5 minutes) after its last spin.
        /// </summary>
        public void UpdateInteractionCD()
        {
            if (mInteractionCDTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(mInteractionCDTimer);
                mInteractionCDTimer = null;
            }
            long now = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
            long cd = 300000L - (now - GameInfo.gPlayerInfo.GetStopTimestamp(mStopId));
            if (cd > 0L)
            {
                mInteractionCDTimer = GameInfo.gCombat.mTimers.SetTimer(cd, new TimerDelegate(OnInteractionCDCompleted), null);
            }
            UpdateModel();
        }

        void OnInteractionCDCompleted(object arg)
        {
            mInteractionCDTimer = null;
            UpdateModel();
        }

        void UpdateModel()
        {
            string assetName;
            if (mInteractionCDTimer != null)
                assetName = "Models_Scenes_level_prefabs/prefab_zdgostop_pcd.prefab";
            else if (mStopType == StopType.CustomizePrefab)
                assetName = string.Format("Models_Scenes_level_prefabs/{0}.prefab", mStopPrefab);
            else
                assetName = "Models_Scenes_level_prefabs/prefab_zdgostop.prefab";
            LoadModel(assetName);
        }

        /// <summary>
        /// removeTs is the server time (ms) the lure ends; the effect shows until then.
        /// </summary>
        public void UpdateLure(long removeTs)
        {
            if (mLureTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(mLureTimer);
                mLureTimer = null;
            }
            mLureRemove = removeTs;
            long left = ClientUtils.GetTimeLeft(removeTs);
            if (left > 0L)
            {
                mLureTimer = GameInfo.gCombat.mTimers.SetTimer(left, new TimerDelegate(OnLureTimeUp), null);
                if (mLureEfx == null)
                {
                    mLureEfx = UnityEngine.Object.Instantiate<GameObject>(ClientUtils.LoadPCEffectPrefab("lure"));
                    mLureEfx.transform.SetParent(AnimObj.transform, false);
                }
            }
            else
            {
                OnLureTimeUp(null);
            }
        }

        void OnLureTimeUp(object arg)
        {
            mLureTimer = null;
            if (mLureEfx != null)
            {
                UnityEngine.Object.Destroy(mLureEfx);
                mLureEfx = null;
            }
        }

        /// <summary>
        /// Seconds until the lure ends, 0 without a lure.
        /// </summary>
        public double GetLureTimeLeft()
        {
            return Math.Max(0L, ClientUtils.GetTimeLeft(mLureRemove)) / 1000.0;
        }

        public override void Interact()
        {
            UIManager.StartHourglass(0f, false, null, true);
            MapCamera component = Camera.main.GetComponent<MapCamera>();
            // The camera stops 0.8 units before the stop at height 1, looking at it from where it is.
            Vector3 forward = AnimObj.transform.position - Camera.main.transform.position;
            forward.y = 0f;
            forward.Normalize();
            Vector3 position = new Vector3(AnimObj.transform.position.x, 1f, AnimObj.transform.position.z) - (forward * 0.8f);
            component.FlyTo(position, forward, new Action(OnCameraStop));
        }

        void OnCameraStop()
        {
            UIManager.StopHourglass();
            UIManager.OpenWindow(WindowTypes.HeroStop, delegate (GameObject window) {
                window.GetComponent<UI_Stop>().Init(mStopId, mInteractionCDTimer == null, mNearToPlayer, mBusinessStop);
            });
        }

        public override void OnRemove()
        {
            base.OnRemove();
            if (mInteractionCDTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(mInteractionCDTimer);
                mInteractionCDTimer = null;
            }
            if (mLureTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(mLureTimer);
                mLureTimer = null;
            }
        }
    }
}
