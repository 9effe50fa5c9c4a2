/*
 * Runs the local player's avatar on the map. It builds the avatar's scene object and model, either
 * a gender-based avatar or a replacement follower model, and plays its idle, walk and run
 * animations. Each frame it checks the distance to every stop, gym and flag and fires their near
 * or leave callbacks. It holds countdowns on the shared combat timer service for incense, lucky
 * egg, a personal stop and its cooldown, a daily-quest reset, and server polls for hero sync,
 * trading sales, announcements, mail and ranking uploads. Entering a gym runs a status machine
 * across chained network callbacks, and LeaveGym returns it to Idle. OnRemove stops every timer
 * field.
 */
namespace Zallevex.Common.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using Newtonsoft.Json.Linq;
    using UnityEngine;
    using Zallevex.JsonContractor;
    using Zallevex.Repository;

    /// <summary>
    /// Extends BaseClientEntity, whose Position, AnimObj, Anim, Forward and PlayAnimation members
    /// this class sets and uses.
    /// </summary>
    public class PlayerGhost : BaseClientEntity
    {
        public readonly int HeroSpawnRadius = 60;
        public readonly int HeroRemoveRadius = 80;
        /// <summary>
        /// Distance from the map origin, in Unity units, at or beyond which ResetOnMapChanged snaps
        /// the avatar straight to its destination.
        /// </summary>
        public readonly int PlayerSightness = 200;
        /// <summary>
        /// Target position. Reach copies it into Position, and ResetOnMapChanged shifts Position by
        /// the same amount it moves this.
        /// </summary>
        public Vector3 mDestinationPos;
        /// <summary>
        /// Set by Idle, Walk and Run. Update calls Idle whenever this is still None.
        /// </summary>
        private ActionType mCurrentActionType;
        /// <summary>
        /// Name of the last clip passed to PlayAnimation, used to skip repeats and to detect a
        /// standby-to-walk change.
        /// </summary>
        private string mCurrentAnimation = string.Empty;
        /// <summary>
        /// Time.time when walk or run last started from standby. Idle reads it for its 0.5 s guard.
        /// </summary>
        private float mLastWalkStart;
        /// <summary>
        /// Progress of the gym entry sequence: Idle, Request, Login, Lockon, Failed.
        /// </summary>
        private GymInteractStatus mGymStatus;
        private int mInteractGymLocalLevel;
        /// <summary>
        /// -1 means no gym is being entered. LeaveGym restores it.
        /// </summary>
        private int mInteractGymId = -1;
        /// <summary>
        /// Set when gym info is asked for before login has finished, so OnGymLoginCB fetches it as
        /// soon as status reaches Lockon.
        /// </summary>
        private bool mGymReady;
        private bool mIsGymNear;
        /// <summary>
        /// Personal stop model parented under the avatar. Its prefab and layer depend on whether
        /// the cooldown timer is running.
        /// </summary>
        private GameObject mSelfStop;
        private GameTimer _selfStopRemoveTimer;
        private GameTimer _selfStopCooldownTimer;
        private GameObject mEfxObjectIncense;
        private GameTimer _incenseRemoveTimer;
        private GameTimer _luckyEggRemoveTimer;
        private GameTimer mHeroUpdateTimer;
        private GameTimer mTradingUpdateTimer;
        private GameTimer _dailyQuestResetTimer;
        /// <summary>
        /// Marker effect for a sighted hero. It is created once and then hidden or shown.
        /// </summary>
        private GameObject mSightEfx;
        /// <summary>
        /// Hero the marker points at. An empty unitId means no hero is marked.
        /// </summary>
        private SpawnHero mSightSpawnHero;
        private GameTimer _AnnouncementTimer;
        public Announcement mCurrentAnnouncement;
        private string mCurrentAnnouncementText = string.Empty;
        /// <summary>
        /// 30 * 60 * 1000 = 1800000 ms, the announcement polling period.
        /// </summary>
        private readonly long AnnouncementRefreshRate = 30 * 60 * 1000L;
        private GameTimer _mailTimer;
        /// <summary>
        /// Set when a mail check comes due while the game server can't be reached. SendPendingMail
        /// replays it.
        /// </summary>
        private bool mMailCheckPending;
        private GameTimer _rankingUpdateTimer;
        /// <summary>
        /// Set when a ranking upload comes due while the game server can't be reached.
        /// SendPendingRankingData replays it.
        /// </summary>
        private bool mRankingUpdatePending;
        /// <summary>
        /// Visible model currently under AnimObj: the avatar instance or the follower's model. It
        /// is destroyed whenever a new one replaces it.
        /// </summary>
        private GameObject mRealObject;
        /// <summary>
        /// True when mRealObject came from FollowerAsyncModel rather than the avatar prefab.
        /// </summary>
        private bool mIsRealObjectFollower;

        /// <summary>
        /// Starts with an empty marked hero, so the first UpdateSightEfx call always differs and
        /// SightResetPosition skips until a hero is set.
        /// </summary>
        public PlayerGhost()
        {
            this.EntityType = Entities.EntityType.Player;
            this.mSightSpawnHero = new SpawnHero();
            this.mSightSpawnHero.unitId = string.Empty;
        }

        /// <summary>
        /// Builds the avatar root at the given GPS position. The model is attached, the camera is
        /// hooked to the root, hero polling and a ranking upload start at once, trading polling
        /// starts only if a hero is listed, and buffs, announcements and mail start only when the
        /// HUD already exists.
        /// </summary>
        public void Init(float lat, float lon)
        {
            this.AnimObj = new GameObject();
            this.AnimObj.name = "LocalPlayer";
            this.AnimObj.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            // The follower component reports through the two callbacks below, so the follower
            // model replaces or clears mRealObject when it loads or is destroyed.
            FollowerAsyncModel component = this.AnimObj.AddComponent<FollowerAsyncModel>();
            component.SetParent(this.AnimObj.transform);
            component.SetModelLoadCB(new Action(this.OnFollowerAnimObjLoaded));
            component.SetModelDestroyCB(new Action(this.OnFollowerAnimObjDestroy));
            ClientUtils.SetLayerRecursively(this.AnimObj, LayerMask.NameToLayer("LocalPlayer"));
            // A plain avatar loads synchronously here. A follower model arrives later through
            // OnFollowerAnimObjLoaded.
            this.LoadAvatar();
            GameObject original = ClientUtils.LoadPCEffectPrefab("detection_effect");
            GameObject detectionEfx = UnityEngine.Object.Instantiate<GameObject>(original);
            detectionEfx.transform.SetParent(this.AnimObj.transform, false);
            // The detection effect is a child of the root, so it moves with the avatar whatever
            // model is shown.
            detectionEfx.GetComponent<ParticleSystem>().Play();
            base.Init();
            base.SetShadowRadius(0.125f);
            // Needs AnimObj, which was created above.
            this.ResetForward();
            MapCamera mapCamera = Camera.main.GetComponent<MapCamera>();
            // The map camera is tied to this root object, not to the swappable model inside it.
            mapCamera.Init(this.AnimObj);
            this.mDestinationPos = Vector3.zero;
            // The local player starts at the map origin. ResetOnMapChanged moves it later.
            base.Position = this.mDestinationPos;

            base.UpdateGPS(lat, lon);
            // Polls right away rather than waiting 60 s for the first hero sync.
            this.ForceStartHeroUpdate();
            this.SendRankingData();
            if (GameInfo.gTradingHeroInfo.isTradingHero())
            {
                this.ForceStartTradingUpdate(null);
            }
            if (UIManager.UIHud != null)
            {
                this.InitOnEnterGame();
            }
            // Runs again because children added since the first call need the LocalPlayer layer
            // too: the detection effect, and the synchronously loaded avatar.
            ClientUtils.SetLayerRecursively(this.AnimObj, LayerMask.NameToLayer("LocalPlayer"));
        }

        /// <summary>
        /// Shows the gender avatar when the follower inventory has no replacement follower.
        /// Otherwise it asks FollowerAsyncModel to load that follower. It can be called again to
        /// switch between the two.
        /// </summary>
        public void LoadAvatar()
        {
            PlayerInfo gPlayerInfo = GameInfo.gPlayerInfo;
            FollowerInfo replaceFollowerInfo = gPlayerInfo.followerInventory.GetReplaceFollowerInfo();
            if (replaceFollowerInfo == null)
            {
                // Going from follower back to avatar: the component's reference is dropped because
                // OnAnimObjLoaded destroys that same object as mRealObject.
                if (this.mIsRealObjectFollower)
                {
                    this.AnimObj.GetComponent<FollowerAsyncModel>().mModel = null;
                }
                // Gender 0 selects the male prefab. Any other value selects the female prefab.
                string assetName = (gPlayerInfo.gender != 0) ? GameInfo.gFemalePrefabPath : GameInfo.gMalePrefabPath;
                GameObject original = MonoSingleton<AssetLoader>.Instance.Load<GameObject>(assetName);
                this.OnAnimObjLoaded(UnityEngine.Object.Instantiate<GameObject>(original));
            }
            else
            {
                this.AnimObj.GetComponent<FollowerAsyncModel>().Init(replaceFollowerInfo, true);
            }
        }

        /// <summary>
        /// Installs a newly instantiated avatar. The previous model is destroyed, then animation,
        /// idle pose and body colours are set. For non-zero gender, every DynamicBone whose object
        /// name contains "hair" is turned off.
        /// </summary>
        private void OnAnimObjLoaded(GameObject animobj)
        {
            if (this.mRealObject != null)
            {
                UnityEngine.Object.Destroy(this.mRealObject);
            }
            animobj.transform.SetParent(this.AnimObj.transform, false);
            this.mRealObject = animobj;
            this.mIsRealObjectFollower = false;
            this.Anim = animobj.GetComponent<Animation>();
            // Anim must be assigned first, because Idle does nothing while Anim is null.
            this.Idle();
            this.UpdateBodiesColor();
            if (GameInfo.gPlayerInfo.gender != 0)
            {
                DynamicBone[] componentsInChildren = animobj.GetComponentsInChildren<DynamicBone>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    // The match is case-sensitive, so a bone object named "Hair" stays enabled.
                    if (componentsInChildren[i].gameObject.name.Contains("hair"))
                    {
                        componentsInChildren[i].enabled = false;
                    }
                }
            }
            ClientUtils.SetLayerRecursively(this.AnimObj, LayerMask.NameToLayer("LocalPlayer"));
        }

        /// <summary>
        /// Takes over the follower model the component has loaded. It is scaled to 0.55, which
        /// inside the 1.2 root gives 0.66 overall. Any earlier model is destroyed and idle starts.
        /// Body colours are not applied here.
        /// </summary>
        private void OnFollowerAnimObjLoaded()
        {
            GameObject mModel = this.AnimObj.GetComponent<FollowerAsyncModel>().mModel;
            mModel.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);
            if (this.mRealObject != null)
            {
                UnityEngine.Object.Destroy(this.mRealObject);
            }
            this.mRealObject = mModel;
            this.mIsRealObjectFollower = true;
            this.Anim = mModel.GetComponent<Animation>();
            this.Idle();
        }

        /// <summary>
        /// Clears the references so Idle, Walk and Run become no-ops until another model loads.
        /// </summary>
        private void OnFollowerAnimObjDestroy()
        {
            this.mRealObject = null;
            this.Anim = null;
        }

        /// <summary>
        /// Re-applies each buff whose stored end value is positive. Zero or negative values leave
        /// that buff's current state alone, and a null player info does nothing.
        /// </summary>
        public void UpdateBuffs()
        {
            PlayerInfo gPlayerInfo = GameInfo.gPlayerInfo;
            if (gPlayerInfo != null)
            {
                long selfstop = gPlayerInfo.selfstop;
                if (selfstop > 0L)
                {
                    this.SpawnSelfStop(selfstop);
                }
                long incense = gPlayerInfo.incense;
                if (incense > 0L)
                {
                    this.UpdateIncense(incense);
                }
                long luckyegg = gPlayerInfo.luckyegg;
                if (luckyegg > 0L)
                {
                    this.UpdateLuckyEgg(luckyegg);
                }
            }
        }

        /// <summary>
        /// Restarts the incense countdown from the end value. With time left, it arms an expiry
        /// timer, updates the HUD and creates the incense effect once. With none left, it removes
        /// any existing effect.
        /// </summary>
        public void UpdateIncense(long remove)
        {
            if (this._incenseRemoveTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._incenseRemoveTimer);
                this._incenseRemoveTimer = null;
            }
            // GetTimeLeft gives the remaining milliseconds. Zero or less means the buff has
            // already ended.
            long num = ClientUtils.GetTimeLeft(remove);
            if (num > 0L)
            {
                this._incenseRemoveTimer = GameInfo.gCombat.mTimers.SetTimer(num, new TimerDelegate(this.OnIncenseTimeUp), null);
                UIHud mUIHud = UIManager.UIHud;
                if (mUIHud != null)
                {
                    // The HUD takes seconds, so milliseconds are divided by 1000, with
                    // 1800 passed as its second value; e.g. 90500 ms shows 90.
                    mUIHud.IncenseHUD.Show((int) (num / 1000L), 1800);
                }
                // Re-arming keeps the existing effect instead of creating a second one.
                if (this.mEfxObjectIncense == null)
                {
                    GameObject original = ClientUtils.LoadPCEffectPrefab("incense");
                    this.mEfxObjectIncense = UnityEngine.Object.Instantiate<GameObject>(original);
                    this.mEfxObjectIncense.transform.SetParent(this.AnimObj.transform, false);
                    this.mEfxObjectIncense.GetComponent<ParticleSystem>().Play();
                    ClientUtils.SetLayerRecursively(this.mEfxObjectIncense, LayerMask.NameToLayer("LocalPlayer"));
                }
            }
            else if (this.mEfxObjectIncense != null)
            {
                // The timer was already cleared above, so only the effect removal in the handler
                // matters here.
                this.OnIncenseTimeUp(null);
            }
        }

        /// <summary>
        /// Nulling the field is what makes HasIncenseBuff return false.
        /// </summary>
        private void OnIncenseTimeUp(object arg)
        {
            this._incenseRemoveTimer = null;
            if (this.mEfxObjectIncense != null)
            {
                UnityEngine.Object.Destroy(this.mEfxObjectIncense);
                this.mEfxObjectIncense = null;
            }
        }

        /// <summary>
        /// Same pattern as UpdateIncense, with no visual effect. If no time is left, the timer
        /// simply stays cleared.
        /// </summary>
        public void UpdateLuckyEgg(long remove)
        {
            if (this._luckyEggRemoveTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._luckyEggRemoveTimer);
                this._luckyEggRemoveTimer = null;
            }
            long num = ClientUtils.GetTimeLeft(remove);
            if (num > 0L)
            {
                this._luckyEggRemoveTimer = GameInfo.gCombat.mTimers.SetTimer(num, new TimerDelegate(this.OnLuckyEggTimeUp), null);
                UIHud mUIHud = UIManager.UIHud;
                if (mUIHud != null)
                {
                    mUIHud.LuckyEggHUD.Show((int) (num / 1000L), 1800);
                }
            }
        }

        private void OnLuckyEggTimeUp(object arg)
        {
            this._luckyEggRemoveTimer = null;
        }

        /// <summary>
        /// Double XP is reported for exactly as long as the lucky egg timer is alive.
        /// </summary>
        public bool HasDoubleXpBuff()
        {
            return (this._luckyEggRemoveTimer != null);
        }

        public bool HasIncenseBuff()
        {
            return (this._incenseRemoveTimer != null);
        }
        /// <summary>
        /// Arms the personal stop's expiry. The cooldown and the model are set up only if time is
        /// left.
        /// </summary>
        private void SpawnSelfStop(long selfstopremove)
        {
            if (UpdateSelfStopRemoveTimer(selfstopremove))
            {
                UpdateSelfStopCD();
            }
        }

        /// <summary>
        /// True between SpawnSelfStop and expiry or removal.
        /// </summary>
        public bool IsSelfStopInUse()
        {
            return (this._selfStopRemoveTimer != null);
        }

        /// <summary>
        /// Expiry clears the stored use timestamp of stop "-1", the personal stop's id, then
        /// removes the model and any cooldown timer.
        /// </summary>
        private void OnRemoveSelfStopTimeUp(object arg)
        {
            this._selfStopRemoveTimer = null;
            GameInfo.gPlayerInfo.RemoveStopTimestamp("-1");
            this.RemoveSelfStop();
        }

        /// <summary>
        /// Server update for the personal stop. 0 removes it. With no model yet it is spawned. With
        /// a model already there the expiry is re-armed, and the stop is removed if the end time
        /// has already passed. That last case leaves the cooldown and model as they were.
        /// </summary>
        public void UpdateSelfStop(long remove)
        {
            if (remove == 0L)
            {
                this.RemoveSelfStop();
            }
            else if (this.mSelfStop == null)
            {
                this.SpawnSelfStop(remove);
            }
            else if (!this.UpdateSelfStopRemoveTimer(remove))
            {
                this.RemoveSelfStop();
            }
        }

        /// <summary>
        /// Works only while the stop is active. The cooldown is 300000 ms (5 minutes) from the last
        /// use of stop "-1". Used 120000 ms ago, a 180000 ms timer is set. Used 300000 ms or more
        /// ago, no timer is set and the stop shows as ready. Either way the model is rebuilt to
        /// match.
        /// </summary>
        public void UpdateSelfStopCD()
        {
            if (this._selfStopRemoveTimer != null)
            {
                if (this._selfStopCooldownTimer != null)
                {
                    GameInfo.gCombat.mTimers.StopTimer(this._selfStopCooldownTimer);
                    this._selfStopCooldownTimer = null;
                }
                long stopTimestamp = GameInfo.gPlayerInfo.GetStopTimestamp("-1");
                // Current UTC time in milliseconds since 1970-01-01, the same scale as the stored
                // use timestamp.
                long num2 = (long) DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
                long mSec = 300000L - (num2 - stopTimestamp);
                if (mSec > 0L)
                {
                    this._selfStopCooldownTimer = GameInfo.gCombat.mTimers.SetTimer(mSec, new TimerDelegate(this.OnInteractCDCompleted), null);
                }
                this.UpdateSelfStopAnimObj();
            }
        }

        /// <summary>
        /// Restarts the expiry timer and refreshes the HUD countdown. Returns whether any time was
        /// left.
        /// </summary>
        private bool UpdateSelfStopRemoveTimer(long selfstopremove)
        {
            if (this._selfStopRemoveTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._selfStopRemoveTimer);
                this._selfStopRemoveTimer = null;
            }
            long num = ClientUtils.GetTimeLeft(selfstopremove);
            if (num > 0L)
            {
                this._selfStopRemoveTimer = GameInfo.gCombat.mTimers.SetTimer(num, new TimerDelegate(this.OnRemoveSelfStopTimeUp), null);
                UIHud mUIHud = UIManager.UIHud;
                if (mUIHud != null)
                {
                    mUIHud.SelfStopHUD.Show((int) (num / 1000L), 1800);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the stop model. With no cooldown timer it uses the red prefab on the
        /// InteractiveEntity layer, so it can be picked. While cooling down it uses the pcd prefab
        /// on the LocalPlayer layer.
        /// </summary>
        private void UpdateSelfStopAnimObj()
        {
            this.RemoveSelfStopAnimObj();
            bool flag = this._selfStopCooldownTimer == null;
            string assetName = !flag ? "Models_Scenes_level_prefabs/prefab_zdgostop_pcd.prefab" : "Models_Scenes_level_prefabs/prefab_zdgostop_red.prefab";
            GameObject original = MonoSingleton<AssetLoader>.Instance.Load<GameObject>(assetName);
            this.mSelfStop = UnityEngine.Object.Instantiate<GameObject>(original);
            this.mSelfStop.transform.SetParent(this.AnimObj.transform, false);
            ClientUtils.SetLayerRecursively(this.mSelfStop, LayerMask.NameToLayer(!flag ? "LocalPlayer" : "InteractiveEntity"));
        }

        /// <summary>
        /// When the cooldown ends, the stop switches to its ready model.
        /// </summary>
        private void OnInteractCDCompleted(object arg)
        {
            this._selfStopCooldownTimer = null;
            this.UpdateSelfStopAnimObj();
        }

        private void RemoveSelfStopAnimObj()
        {
            if (this.mSelfStop != null)
            {
                UnityEngine.Object.Destroy(this.mSelfStop);
                this.mSelfStop = null;
            }
        }

        /// <summary>
        /// Clears the model and both stop timers. Calling it again does nothing harmful.
        /// </summary>
        private void RemoveSelfStop()
        {
            this.RemoveSelfStopAnimObj();
            if (this._selfStopCooldownTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._selfStopCooldownTimer);
                this._selfStopCooldownTimer = null;
            }
            if (this._selfStopRemoveTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._selfStopRemoveTimer);
                this._selfStopRemoveTimer = null;
            }
        }

        /// <summary>
        /// Arms the first daily-quest reset for the given end time. A time already past leaves no
        /// timer.
        /// </summary>
        public void UpdateDailyQuest(long removets)
        {
            if (this._dailyQuestResetTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._dailyQuestResetTimer);
                this._dailyQuestResetTimer = null;
            }
            long num = ClientUtils.GetTimeLeft(removets);
            if (num > 0L)
            {
                this._dailyQuestResetTimer = GameInfo.gCombat.mTimers.SetTimer(num, new TimerDelegate(this.OnDailyQuestTimeUp), null);
            }
        }

        /// <summary>
        /// The HUD's daily quest panel refreshes before the next reset is armed.
        /// </summary>
        private void OnDailyQuestTimeUp(object arg)
        {
            this._dailyQuestResetTimer = null;
            UIHud mUIHud = UIManager.UIHud;
            if (mUIHud != null)
            {
                mUIHud.dailyQuestHUD.UpdateDailyQuest();
            }
            // After the first reset the timer repeats every 86400000 ms (24 hours)
            // with no further server time.
            this._dailyQuestResetTimer = GameInfo.gCombat.mTimers.SetTimer(86400000L, new TimerDelegate(this.OnDailyQuestTimeUp), null);
        }

        /// <summary>
        /// Builds one material path per colour index, treating the index as a PartType. The colours
        /// list must therefore be ordered by part. The paths go to the current model's
        /// AvatarCustomizeController, if it has one.
        /// </summary>
        private void UpdateBodiesColor()
        {
            List<string> list = new List<string>();
            for (int i = 0; i < GameInfo.gPlayerInfo.colors.Count; i++)
            {
                list.Add(AvatarRepo.GetMaterialPath((AvatarGender) GameInfo.gPlayerInfo.gender, (PartType) i, GameInfo.gPlayerInfo.colors[i]));
            }
            if (this.AnimObj != null)
            {
                AvatarCustomizeController component = this.mRealObject.GetComponent<AvatarCustomizeController>();
                if (component != null)
                {
                    component.UpdateBodiesColor(list);
                }
            }
        }

        /// <summary>
        /// Left empty. The player is moved by ResetOnMapChanged instead.
        /// </summary>
        public override void ResetPosition(Vector3 mapCenterDiffWithPrev)
        {
        }

        /// <summary>
        /// Turns the root about Y by the negated compass true heading and caches the resulting
        /// forward vector.
        /// </summary>
        public void ResetForward()
        {
            this.AnimObj.transform.rotation = Quaternion.Euler(0f, -Input.compass.trueHeading, 0f);
            this.Forward = this.AnimObj.transform.forward;
        }

        /// <summary>
        /// Ends a move by placing the avatar on its destination and returning to idle.
        /// </summary>
        public void Reach()
        {
            base.Position = this.mDestinationPos;
            this.Idle();
        }

        /// <summary>
        /// On a map change, destination and current position shift by the same delta, so a move in
        /// progress keeps its remaining offset. With destination (10,0,0) moving to (15,0,0), a
        /// position of (8,0,0) becomes (13,0,0). If the result lies 200 or more from the origin,
        /// the avatar snaps to the destination. Entities are then told, and the sight marker is
        /// re-projected.
        /// </summary>
        public void ResetOnMapChanged(Vector3 newPos, Vector3 mapCenterDiffWithPrev)
        {
            Vector3 vector = newPos - this.mDestinationPos;
            this.mDestinationPos = newPos;
            base.Position += vector;
            if (base.Position.magnitude >= this.PlayerSightness)
            {
                this.Reach();
            }
            this.EntitySystem.OnPlayerResetPos(mapCenterDiffWithPrev);
            this.SightResetPosition();
        }

        /// <summary>
        /// Snaps straight to the new position with no delta and does not move the sight marker.
        /// </summary>
        public void ResetOnMapChanged(Vector3 newPos)
        {
            this.mDestinationPos = newPos;
            base.Position = newPos;
            this.EntitySystem.OnPlayerResetPos();
        }

        /// <summary>
        /// Per-frame proximity pass. For each stop, gym and flag, the entity's mNearToPlayer flag
        /// decides which callback may fire. Distance at or below its interactive distance counts as
        /// near, above it as leaving. Every entity also gets the current distance each frame.
        /// </summary>
        public void Update()
        {
            foreach (StopGhost ghost in this.EntitySystem.mStops.Values)
            {
                float magnitude = (base.Position - ghost.Position).magnitude;
                if (ghost.mNearToPlayer)
                {
                    if (magnitude > ghost.mInteractiveDistanceUnity)
                    {
                        ghost.OnLeavePlayer();
                    }
                }
                else if (magnitude <= ghost.mInteractiveDistanceUnity)
                {
                    ghost.OnNearPlayer();
                }
                ghost.UpdateDistance(magnitude);
            }
            // Same near and leave test as for stops, applied to gyms.
            foreach (GymGhost ghost2 in this.EntitySystem.mGyms.Values)
            {
                float magnitude = (base.Position - ghost2.Position).magnitude;
                if (ghost2.mNearToPlayer)
                {
                    if (magnitude > ghost2.mInteractiveDistanceUnity)
                    {
                        ghost2.OnLeavePlayer();
                    }
                }
                else if (magnitude <= ghost2.mInteractiveDistanceUnity)
                {
                    ghost2.OnNearPlayer();
                }
                ghost2.UpdateDistance(magnitude);
            }
            // Same near and leave test, applied to flags.
            foreach (FlagGhost ghost3 in this.EntitySystem.mFlags.Values)
            {
                float magnitude = (base.Position - ghost3.Position).magnitude;
                if (ghost3.mNearToPlayer)
                {
                    if (magnitude > ghost3.mInteractiveDistanceUnity)
                    {
                        ghost3.OnLeavePlayer();
                    }
                }
                else if (magnitude <= ghost3.mInteractiveDistanceUnity)
                {
                    ghost3.OnNearPlayer();
                }
                ghost3.UpdateDistance(magnitude);
            }
            // Covers a model that loaded after the action was chosen, or an action that was never
            // set. Idle is a no-op until Anim exists.
            if (this.mCurrentActionType == ActionType.None)
            {
                this.Idle();
            }
        }

        /// <summary>
        /// Marks the action as Idle. Standby plays unless walk or run started under 0.5 s ago. With
        /// walk started at 10.0 s, Idle at 10.3 s keeps walking and Idle at 10.6 s switches to
        /// standby. The action stays Idle either way.
        /// </summary>
        public void Idle()
        {
            if (this.Anim != null)
            {
                this.mCurrentActionType = ActionType.Idle;
                if ((!(this.mCurrentAnimation == "walk") && !(this.mCurrentAnimation == "run")) || !((Time.time - this.mLastWalkStart) < 0.5f))
                {
                    this.PlayAnimation("standby", 0.3f);
                }
            }
        }

        public void Walk()
        {
            if (this.Anim != null)
            {
                this.mCurrentActionType = ActionType.Walk;
                this.PlayAnimation("walk", 0.3f);
            }
        }

        public void Run()
        {
            if (this.Anim != null)
            {
                this.mCurrentActionType = ActionType.Run;
                this.PlayAnimation("run", 0.3f);
            }
        }

        /// <summary>
        /// Returns false, and does nothing, when the clip is already playing. The walk start time
        /// is recorded only on a change from standby, so a walk-to-run change keeps the earlier
        /// time.
        /// </summary>
        public override bool PlayAnimation(string animation, float fadeLength = 0.3f)
        {
            if (this.mCurrentAnimation != animation)
            {
                if (this.mCurrentAnimation == "standby")
                {
                    if ((animation == "walk") || (animation == "run"))
                    {
                        this.mLastWalkStart = Time.time;
                    }
                }
                this.mCurrentAnimation = animation;
                base.PlayAnimation(animation, fadeLength);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Begins gym entry. Players below level 5 get a message and false. Any status other than
        /// Idle returns false without a request. Otherwise the gym is recorded, a 10 s hourglass
        /// starts that resets locally on timeout, and the interactive-gym login request is sent.
        /// </summary>
        public bool OnGymInteract(int gymid, int gymlocallevel, bool isNear)
        {
            if (GameInfo.gPlayerInfo.level < 5)
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedString("sys_PlayerLevelGymNotMet"), true);
                return false;
            }
            if (this.mGymStatus == GymInteractStatus.Idle)
            {
                this.mGymStatus = GymInteractStatus.Request;
                this.mInteractGymId = gymid;
                this.mInteractGymLocalLevel = gymlocallevel;
                this.mIsGymNear = isNear;
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("id", gymid.ToString());
                UIManager.StartHourglass(10f, false, new Action(this.GymInteractTimeout), true);
                MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendGymLoginRequest("gym/interactive-gym", gymid, parameters, new NetworkHandler.NetworkRequestDelegate(this.OnGymInteractCB)));
                return true;
            }
            return false;
        }

        /// <summary>
        /// First reply. Result 1 with status still Request moves to Login and sends gym/login under
        /// a fresh hourglass. Anything else, including a reply arriving after a timeout reset, ends
        /// in LeaveGym, which puts status back to Idle.
        /// </summary>
        private void OnGymInteractCB(object res)
        {
            JObject json = (JObject) res;
            if ((((int) json.SelectToken("result")) == 1) && (this.mGymStatus == GymInteractStatus.Request))
            {
                this.mGymStatus = GymInteractStatus.Login;
                UIManager.StartHourglass(10f, false, new Action(this.GymInteractTimeout), true);
                MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendGymRequest("gym/login", this.mInteractGymId, new NetworkHandler.NetworkRequestDelegate(this.OnGymLoginCB)));
            }
            else
            {
                this.mGymStatus = GymInteractStatus.Failed;
                this.LeaveGym("sys_GymFetchDataError");
            }
        }

        /// <summary>
        /// Login reply. Success while in Login moves to Lockon under an hourglass whose timeout
        /// also leaves the gym on the server. It fetches gym info at once if that was asked for
        /// earlier. If login succeeded but status moved on, the server-side leave runs. A failed
        /// login only resets locally.
        /// </summary>
        private void OnGymLoginCB(object res)
        {
            JObject json = (JObject) res;
            bool flag = ((int) json.SelectToken("result")) == 1;
            if (flag && (this.mGymStatus == GymInteractStatus.Login))
            {
                this.mGymStatus = GymInteractStatus.Lockon;
                UIManager.StartHourglass(10f, false, new Action(this.GymInteractTimeoutLeaveGym), true);
                if (this.mGymReady)
                {
                    this.OnGetGymInfo();
                }
            }
            else
            {
                this.mGymStatus = GymInteractStatus.Failed;
                if (flag)
                {
                    this.GymInteractTimeoutLeaveGym();
                }
                else
                {
                    this.LeaveGym("sys_GymFetchDataError");
                }
            }
        }

        /// <summary>
        /// Asks for gym details. In Lockon the request is sent. In Idle, Request or Login it only
        /// sets mGymReady, so OnGymLoginCB sends it after login. In Failed it leaves the gym.
        /// </summary>
        public void OnGetGymInfo()
        {
            if (this.mGymStatus == GymInteractStatus.Lockon)
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Invariant culture keeps a '.' decimal separator whatever the device locale.
                parameters.Add("lat", this.Latitude.ToString(CultureInfo.InvariantCulture));
                parameters.Add("lng", this.Longitude.ToString(CultureInfo.InvariantCulture));
                parameters.Add("id", this.mInteractGymId.ToString());
                UIManager.StartHourglass(10f, false, new Action(this.GymInteractTimeoutLeaveGym), true);
                MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendGymRequest("gym/interactive-gym", this.mInteractGymId, parameters, new NetworkHandler.NetworkRequestDelegate(this.GetGymInfoCB)));
            }
            else if ((this.mGymStatus == GymInteractStatus.Idle) || (this.mGymStatus == GymInteractStatus.Request) || (this.mGymStatus == GymInteractStatus.Login))
            {
                this.mGymReady = true;
            }
            else if (this.mGymStatus == GymInteractStatus.Failed)
            {
                this.LeaveGym("sys_GymFetchDataError");
            }
        }

        /// <summary>
        /// Result 1 opens the gym window. Local level 0 opens the normal gym window, plus a too-far
        /// message when not near. Any other level opens the master gym window, with its flag true
        /// only for level 2. Status stays Lockon. On failure the player is reset locally and a
        /// gym/leave-gym request is sent.
        /// </summary>
        private void GetGymInfoCB(object res)
        {
            GymInfo gyminforesult = ((JObject) res).ToObject<GymInfo>();
            if (gyminforesult.result == 1)
            {
                UIManager.StopHourglass();
                if (this.mInteractGymLocalLevel == 0)
                {
                    // The window callback runs later, so it reads mInteractGymId at that time. A
                    // LeaveGym in between would give it -1.
                    UIManager.OpenWindow(WindowTypes.Gym, delegate (GameObject window) {
                        window.GetComponent<UI_Gym>().InitGym(this.mInteractGymId, gyminforesult, this.mIsGymNear);
                    });
                    if (!this.mIsGymNear)
                    {
                        UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("sys_TooFarAway", null), true);
                    }
                }
                else
                {
                    UIManager.OpenWindow(WindowTypes.MasterGym, delegate (GameObject window) {
                        window.GetComponent<UI_MasterGym>().Init(this.mInteractGymId, this.mInteractGymLocalLevel == 2, gyminforesult, true);
                    });
                }
            }
            else
            {
                this.LeaveGym("sys_GymFetchDataError");
                UIManager.StartHourglass(10f, true, null, true);
                MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("gym/leave-gym", new NetworkHandler.NetworkRequestDelegate(this.OnLeaveGymCB)));
            }
        }

        /// <summary>
        /// Reply to gym/leave-gym. Result 1 clears the in-gym-server flag and the hourglass. Any
        /// other result logs out if the player is still flagged as in the gym server.
        /// </summary>
        private void OnLeaveGymCB(object res)
        {
            JObject json = (JObject) res;
            if (((int) json["result"]) == 1)
            {
                Debug.Log("Fail gym/interactive-gym, leave gym success");
                GameInfo.gIsInGymServer = false;
                UIManager.StopHourglass();
            }
            else if (GameInfo.gIsInGymServer)
            {
                GameInfo.Logout();
            }
        }

        /// <summary>
        /// Timeout once login may have succeeded. Resets locally, then asks the server to leave
        /// behind an hourglass with no timeout action.
        /// </summary>
        private void GymInteractTimeoutLeaveGym()
        {
            this.LeaveGym("sys_GymFetchDataError");
            UIManager.StartHourglass(10f, true, null, true);
            MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("gym/leave-gym", new NetworkHandler.NetworkRequestDelegate(this.OnLeaveGymCB)));
        }

        /// <summary>
        /// Timeout before login. The empty reason resets state without showing a message.
        /// </summary>
        private void GymInteractTimeout()
        {
            this.LeaveGym(string.Empty);
        }

        /// <summary>
        /// Resets all gym entry state and returns the camera. A message shows only for a non-empty
        /// reason key.
        /// </summary>
        public void LeaveGym(string reason)
        {
            UIManager.StopHourglass();
            this.mGymReady = false;
            this.mGymStatus = GymInteractStatus.Idle;
            this.mInteractGymId = -1;
            this.ResetMapCam();
            if (!string.IsNullOrEmpty(reason))
            {
                UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName(reason, null), true);
            }
        }

        /// <summary>
        /// Does nothing when there is no main camera.
        /// </summary>
        public void ResetMapCam()
        {
            if (Camera.main != null)
            {
                MapCamera component = Camera.main.GetComponent<MapCamera>();
                component.ReturnCamera();
            }
        }

        /// <summary>
        /// Called when the personal stop is picked. An hourglass covers the camera flight, and
        /// OnCameraStop opens the stop window.
        /// </summary>
        public override void Interact()
        {
            Debug.Log("self Stop is picked.");
            UIManager.StartHourglass(0f, false, null, true);
            this.AnimateCamera();
        }

        /// <summary>
        /// Flies the camera to a point at the avatar's x and z, height 1, moved 0.8 units forward
        /// or backward along the avatar's facing, as FacingCamera decides. The camera then looks
        /// along that same direction. Avatar at (3,0,5) facing (0,0,1) with FacingCamera true gives
        /// (3,1,5.8).
        /// </summary>
        private void AnimateCamera()
        {
            MapCamera component = Camera.main.GetComponent<MapCamera>();
            Vector3 vector = new Vector3(this.AnimObj.transform.position.x, 1f, this.AnimObj.transform.position.z);
            float num = 0.8f;
            Vector3 position = (!component.FacingCamera(this.AnimObj.transform.position, this.AnimObj.transform.forward)) ? (vector + ((-this.AnimObj.transform.forward * num))) : (vector + ((this.AnimObj.transform.forward * num)));
            Vector3 forward = (!component.FacingCamera(this.AnimObj.transform.position, this.AnimObj.transform.forward)) ? -this.AnimObj.transform.forward : this.AnimObj.transform.forward;
            component.FlyTo(position, forward, new Action(this.OnCameraStop));
        }

        /// <summary>
        /// Opens the stop window for stop "-1". It shows as ready only when no cooldown timer is
        /// running.
        /// </summary>
        private void OnCameraStop()
        {
            UIManager.StopHourglass();
            UIManager.OpenWindow(WindowTypes.HeroStop, delegate (GameObject window) {
                window.GetComponent<UI_Stop>().Init("-1", this._selfStopCooldownTimer == null, true, false);
            });
        }

        /// <summary>
        /// Cancels any scheduled hero sync and runs one now.
        /// </summary>
        public void ForceStartHeroUpdate()
        {
            if (this.mHeroUpdateTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this.mHeroUpdateTimer);
            }
            this.mHeroUpdateTimer = null;
            this.OnHeroUpdate(null);
        }

        /// <summary>
        /// Schedules the next hero sync 60000 ms (1 minute) ahead and replaces any pending one.
        /// </summary>
        private void StartHeroUpdate()
        {
            if (this.mHeroUpdateTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this.mHeroUpdateTimer);
            }
            this.mHeroUpdateTimer = GameInfo.gCombat.mTimers.SetTimer(60000L, new TimerDelegate(this.OnHeroUpdate), null);
        }

        /// <summary>
        /// When the game server can't take requests, no request is sent and the sync is tried again
        /// in 60 s.
        /// </summary>
        private void OnHeroUpdate(object arg)
        {
            this.mHeroUpdateTimer = null;
            if (GameInfo.CanSendToGameServer())
            {
                MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("users/update", new NetworkHandler.NetworkRequestDelegate(this.OnHeroUpdateCB)));
            }
            else
            {
                this.StartHeroUpdate();
            }
        }

        /// <summary>
        /// Applies a hero sync. Each hero must pass CheckHero before it is updated. The first
        /// failure logs out and stops. Guild id, alchemy results and the invoke count are then
        /// applied.
        /// </summary>
        public void OnHeroUpdateCB(object res)
        {
            HeroUpdate update = ((JObject) res).ToObject<HeroUpdate>();
            if (update.result == 1)
            {
                PlayerInfo gPlayerInfo = GameInfo.gPlayerInfo;
                List<SyncHeroList> heroinfo = update.heroinfo;
                if (heroinfo != null)
                {
                    using (List<SyncHeroList>.Enumerator enumerator = heroinfo.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            if (gPlayerInfo.CheckHero(enumerator.Current.idx, enumerator.Current.hero))
                            {
                                gPlayerInfo.UpdateHero(enumerator.Current.idx, enumerator.Current.hero);
                            }
                            else
                            {
                                GameInfo.Logout();
                                // Returning here skips StartHeroUpdate, so polling ends with the
                                // logout.
                                return;
                            }
                        }
                    }
                }
                if (update.guildInfo != null)
                {
                    gPlayerInfo.SetGuild(update.guildInfo.guildid);
                }
                if (update.alchemyinfo != null)
                {
                    using (List<HeroStats>.Enumerator enumerator2 = update.alchemyinfo.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            // Each alchemy result joins the hero list and leaves the invoke list.
                            gPlayerInfo.AddHero(enumerator2.Current, false, false);
                            gPlayerInfo.RemoveInvokeHero(enumerator2.Current);
                        }
                    }
                    gPlayerInfo.invokecount = update.invokecount;
                }
            }
            // The next poll is scheduled after every reply, failed results included, every
            // 60000 ms.
            this.StartHeroUpdate();
        }

        /// <summary>
        /// Cancels any scheduled trading check and runs one now. The optional callback runs after
        /// this check's reply.
        /// </summary>
        public void ForceStartTradingUpdate(Action onUpdateCB = null)
        {
            if (this.mTradingUpdateTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this.mTradingUpdateTimer);
            }
            this.mTradingUpdateTimer = null;
            this.OnTradingUpdate(onUpdateCB);
        }

        /// <summary>
        /// Trading check. Once the listed hero has been up more than a day, the not-sold dialog
        /// opens and no timer is set, which ends polling. Otherwise the check runs in 60000 ms,
        /// with the callback carried as the timer argument.
        /// </summary>
        private void StartTradingUpdate(Action onUpdateCB = null)
        {
            if (this.mTradingUpdateTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this.mTradingUpdateTimer);
            }
            // Example: listed 25 hours ago, 90000000 ms past, which is over one day, so the dialog
            // shows.
            if (TimeSpan.FromMilliseconds((double) ClientUtils.GetTimePast(GameInfo.gTradingHeroInfo.timestamp)) > TimeSpan.FromDays(1.0))
            {
                UIManager.OpenDialog(WindowTypes.Dialog_TradingMessage, delegate (GameObject gameobj) {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("hero", HeroRepo.GetHeroById(GameInfo.gTradingHeroInfo.hero.id).localizedname);
                    gameobj.GetComponent<UI_TradingMessage>().Init(GUILocalizationRepo.GetLocalizedString("TradingMessage_HeroNotSold", param));
                });
            }
            else
            {
                this.mTradingUpdateTimer = GameInfo.gCombat.mTimers.SetTimer(60000L, new TimerDelegate(this.OnTradingUpdate), onUpdateCB);
            }
        }

        /// <summary>
        /// Stops the timer but leaves the field set. OnRemove nulls it afterwards.
        /// </summary>
        private void StopTradingUpdate()
        {
            if (this.mTradingUpdateTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this.mTradingUpdateTimer);
            }
        }

        /// <summary>
        /// The timer argument comes back as the callback. It is null when none was given.
        /// </summary>
        private void OnTradingUpdate(object arg)
        {
            this.mTradingUpdateTimer = null;
            Action onUpdateCB = arg as Action;
            if (GameInfo.CanSendToGameServer())
            {
                // The callback runs after OnTradingUpdateCB on every reply, sold or not.
                MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("users/checksell", delegate (object result) {
                    this.OnTradingUpdateCB(result);
                    if (onUpdateCB != null)
                    {
                        onUpdateCB();
                    }
                }));
            }
            else
            {
                this.StartTradingUpdate(onUpdateCB);
            }
        }

        /// <summary>
        /// Result 1 means the hero sold. The listing is removed, diamonds are set, coins are added,
        /// invoke count is set, a sold dialog opens and polling stops. Otherwise polling continues
        /// without the callback, so it fires only once.
        /// </summary>
        private void OnTradingUpdateCB(object res)
        {
            CheckSellUpdate update = ((JObject) res).ToObject<CheckSellUpdate>();
            if (update.result == 1)
            {
                // The id is read before RemoveTradingHero because the dialog callback runs later.
                int tId = GameInfo.gTradingHeroInfo.hero.id;
                GameInfo.gTradingHeroInfo.RemoveTradingHero();
                GameInfo.gPlayerInfo.SetDiamond(update.diamond);
                // The reply's coin value is added to the current balance, while diamonds replace
                // theirs.
                GameInfo.gPlayerInfo.SetCoin(update.coin + GameInfo.gPlayerInfo.GetCoin());
                GameInfo.gPlayerInfo.invokecount = update.invokecount;
                UIManager.OpenDialog(WindowTypes.Dialog_TradingMessage, delegate (GameObject gameobj) {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("Hero", HeroRepo.GetHeroById(tId).localizedname);
                    gameobj.GetComponent<UI_TradingMessage>().Init(GUILocalizationRepo.GetLocalizedString("TradingMessage_HeroSold", param));
                });
                this.StopTradingUpdate();
            }
            else
            {
                this.StartTradingUpdate(null);
            }
        }

        /// <summary>
        /// Marks a sighted hero only when unitId or id differs from the current mark. It stores the
        /// coordinates, creates the marker on first use, places it at the map point and turns the
        /// camera toward it. Longitude comes before latitude in the parameters.
        /// </summary>
        public void UpdateSightEfx(float lng, float lat, string unitId, int id)
        {
            if ((this.mSightSpawnHero.unitId != unitId) || (this.mSightSpawnHero.id != id))
            {
                this.mSightSpawnHero.unitId = unitId;
                this.mSightSpawnHero.id = id;
                this.mSightSpawnHero.lng = lng;
                this.mSightSpawnHero.lat = lat;
                if (this.mSightEfx == null)
                {
                    string assetName = "Effects_Environment_prefab/hero_point.prefab";
                    GameObject original = MonoSingleton<AssetLoader>.Instance.Load<GameObject>(assetName);
                    this.mSightEfx = UnityEngine.Object.Instantiate<GameObject>(original);
                    ClientUtils.SetLayerRecursively(this.mSightEfx, LayerMask.NameToLayer("SceneObject"));
                }
                this.mSightEfx.transform.position = GameInfo.gLocationManager.GetCurrentPos(lat, lng);
                this.mSightEfx.SetActive(true);
                this.mSightEfx.GetComponent<ParticleSystem>().Play();
                MapCamera component = Camera.main.GetComponent<MapCamera>();

                // Yaw from the player to the marker. A marker straight along +z gives 0 degrees,
                // one along +x gives 90.
                Vector3 vector = mSightEfx.transform.position - this.Position;
                vector.Normalize();
                Quaternion quaternion = Quaternion.LookRotation(vector);
                component.SetHeading(quaternion.eulerAngles.y);
            }
        }

        /// <summary>
        /// Re-projects the marker from its stored coordinates after the map moves. Skipped when no
        /// hero is marked.
        /// </summary>
        private void SightResetPosition()
        {
            if (!string.IsNullOrEmpty(this.mSightSpawnHero.unitId))
            {
                this.mSightEfx.transform.position = GameInfo.gLocationManager.GetCurrentPos(this.mSightSpawnHero.lat, this.mSightSpawnHero.lng);
            }
        }

        /// <summary>
        /// Clears the marker only if it still belongs to this unit, so a stale clear can't hide a
        /// newer mark.
        /// </summary>
        public void ClearSightEfx(string unitId)
        {
            if (this.mSightSpawnHero.unitId == unitId)
            {
                this.ClearSightEfx();
            }
        }

        /// <summary>
        /// Hides and pauses the marker but keeps it for reuse. The empty unitId lets the next
        /// UpdateSightEfx mark any hero.
        /// </summary>
        private void ClearSightEfx()
        {
            this.mSightEfx.GetComponent<ParticleSystem>().Pause();
            this.mSightEfx.SetActive(false);
            this.mSightSpawnHero.unitId = string.Empty;
        }

        private void ClearAnnouncmentTimer()
        {
            if (this._AnnouncementTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._AnnouncementTimer);
                this._AnnouncementTimer = null;
            }
        }

        /// <summary>
        /// Fetches announcements now and re-arms the 30-minute timer, whose handler calls this
        /// again, so polling repeats until the timer is cleared.
        /// </summary>
        public void PullAnnouncement()
        {
            this.ClearAnnouncmentTimer();
            MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.GetServerAnnouncement(new NetworkHandler.AnnouncementDelegate(this.OnNotificationCB)));
            this._AnnouncementTimer = GameInfo.gCombat.mTimers.SetTimer(this.AnnouncementRefreshRate, new TimerDelegate(this.OnAnnouncementTimeUp), null);
        }

        private void OnAnnouncementTimeUp(object arg)
        {
            this._AnnouncementTimer = null;
            this.PullAnnouncement();
        }

        /// <summary>
        /// Ignores errors and replies arriving after the entity is destroyed. New text is parsed
        /// and flags the HUD only when it has announcements and the daily quest dialog is closed.
        /// While that dialog is open, each reply refreshes its notifications.
        /// </summary>
        private void OnNotificationCB(bool error, string text)
        {
            if ((!error && (this != null)) && !base.Destroyed)
            {
                GameObject gameObject = UIManager.GetWindowGameObject(WindowTypes.Dialog_DailyQuest);
                bool flag = (gameObject != null) && gameObject.activeInHierarchy;
                if (this.mCurrentAnnouncementText != text)
                {
                    this.mCurrentAnnouncementText = text;
                    this.mCurrentAnnouncement = ClientUtils.ParseAnnouncement(text);
                    if (((this.mCurrentAnnouncement.announcements.Count > 0) && (UIManager.UIHud != null)) && !flag)
                    {
                        UIManager.UIHud.dailyQuestHUD.OnNewAnnouncement();
                    }
                }
                if ((this.mCurrentAnnouncement != null) && flag)
                {
                    gameObject.GetComponent<UI_DailyQuest>().UpdateNotification();
                }
            }
        }

        private void ClearCheckMailTimer()
        {
            if (this._mailTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._mailTimer);
                this._mailTimer = null;
            }
        }

        /// <summary>
        /// Replaces any pending mail check with one 30 minutes ahead.
        /// </summary>
        public void StartCheckMailTimer()
        {
            this.ClearCheckMailTimer();
            // Mail is polled every 1800000 ms (30 minutes).
            this._mailTimer = GameInfo.gCombat.mTimers.SetTimer(1800000L, new TimerDelegate(this.OnCheckMailTimeUp), null);
        }

        /// <summary>
        /// Only when a mail check is waiting does it cancel it and check at once. With no timer
        /// pending, nothing happens.
        /// </summary>
        public void ForceCheckMail()
        {
            if (this._mailTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._mailTimer);
                this.OnCheckMailTimeUp(null);
            }
        }

        /// <summary>
        /// Skips the check when mail is already known. When the server can't be reached, the check
        /// is deferred to OnShowHUD. No timer is re-armed here: OnCheckMailCB re-arms it after a
        /// no-mail reply.
        /// </summary>
        private void OnCheckMailTimeUp(object arg)
        {
            this._mailTimer = null;
            if (!GameInfo.gPlayerInfo.hasMail)
            {
                if (GameInfo.CanSendToGameServer())
                {
                    this.CheckMail();
                }
                else
                {
                    this.mMailCheckPending = true;
                }
            }
        }

        /// <summary>
        /// Replays a deferred check. If mail has arrived meanwhile, the flag is dropped. While the
        /// server is still unreachable, the flag stays.
        /// </summary>
        private void SendPendingMail()
        {
            if (this.mMailCheckPending)
            {
                if (GameInfo.gPlayerInfo.hasMail)
                {
                    this.mMailCheckPending = false;
                }
                else if (GameInfo.CanSendToGameServer())
                {
                    this.CheckMail();
                }
            }
        }

        private void CheckMail()
        {
            this.mMailCheckPending = false;
            MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("mail/getismail", new NetworkHandler.NetworkRequestDelegate(this.OnCheckMailCB)));
        }

        /// <summary>
        /// Result 1 means mail is waiting, which shows the HUD mail icon and stops polling.
        /// Otherwise the icon is hidden and the 30-minute poll re-arms.
        /// </summary>
        private void OnCheckMailCB(object res)
        {
            JObject json = (JObject) res;
            PlayerInfo gPlayerInfo = GameInfo.gPlayerInfo;
            if (gPlayerInfo != null)
            {
                gPlayerInfo.hasMail = ((int) json["result"]) == 1;
                UIHud mUIHud = UIManager.UIHud;
                mUIHud.Mail.SetActive(gPlayerInfo.hasMail);
                if (!gPlayerInfo.hasMail)
                {
                    this.StartCheckMailTimer();
                }
            }
        }

        private void ClearRankingUpdateTimer()
        {
            if (this._rankingUpdateTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._rankingUpdateTimer);
                this._rankingUpdateTimer = null;
            }
        }

        /// <summary>
        /// The timer field is not nulled here. SendRankingData clears and re-arms it, and a
        /// deferred upload is sent by OnShowHUD.
        /// </summary>
        private void OnRankingUpdateTimer(object arg)
        {
            if (GameInfo.CanSendToGameServer())
            {
                this.SendRankingData();
            }
            else
            {
                this.mRankingUpdatePending = true;
            }
        }

        private void SendPendingRankingData()
        {
            if (this.mRankingUpdatePending && GameInfo.CanSendToGameServer())
            {
                this.SendRankingData();
            }
        }

        /// <summary>
        /// Uploads fight-power ranking data: the first hero's cp, the summed cp of up to 20 heroes,
        /// and the first hero as JSON. For cp values 500, 300 and 200 it sends topone 500 and
        /// toptwenty 1000. With no heroes it sends "0", "0" and an empty string. No reply is
        /// handled.
        /// </summary>
        private void SendRankingData()
        {
            this.mRankingUpdatePending = false;
            this.ClearRankingUpdateTimer();
            // The next upload is scheduled before sending, every 600000 ms (10
            // minutes), so a failed send does not stop the cycle.
            this._rankingUpdateTimer = GameInfo.gCombat.mTimers.SetTimer(600000L, new TimerDelegate(this.OnRankingUpdateTimer), null);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("topone", "0");
            parameters.Add("toptwenty", "0");
            parameters.Add("tophero", string.Empty);
            List<HeroStats> topHeroByCP = GameInfo.gPlayerInfo.GetTopHeroByCP(20);
            if (topHeroByCP.Count > 0)
            {
                parameters["topone"] = topHeroByCP[0].cp.ToString();
                parameters["tophero"] = Newtonsoft.Json.JsonConvert.SerializeObject(topHeroByCP[0]);
                int num = 0;
                for (int i = 0; i < topHeroByCP.Count; i++)
                {
                    num += topHeroByCP[i].cp;
                }
                parameters["toptwenty"] = num.ToString();
            }
            MonoSingleton<Coroutiner>.Instance.StartCoroutine(NetworkHandler.SendWebRequest("ranking/rankfightpower", parameters, null, null));
        }

        /// <summary>
        /// Started from Init when the HUD already exists. The HUD methods inside it skip themselves
        /// when the HUD is null.
        /// </summary>
        public void InitOnEnterGame()
        {
            this.UpdateBuffs();
            this.PullAnnouncement();
            this.CheckMail();
        }

        /// <summary>
        /// Sends the mail check and ranking upload deferred while the server was unreachable.
        /// </summary>
        public void OnShowHUD()
        {
            this.SendPendingMail();
            this.SendPendingRankingData();
        }

        /// <summary>
        /// Runs the base removal first, then stops and clears every timer this entity holds.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();
            if (this._selfStopCooldownTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._selfStopCooldownTimer);
                this._selfStopCooldownTimer = null;
            }
            if (this._selfStopRemoveTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._selfStopRemoveTimer);
                this._selfStopRemoveTimer = null;
            }
            if (this._incenseRemoveTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._incenseRemoveTimer);
                this._incenseRemoveTimer = null;
            }
            if (this._luckyEggRemoveTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._luckyEggRemoveTimer);
                this._luckyEggRemoveTimer = null;
            }
            if (this.mHeroUpdateTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this.mHeroUpdateTimer);
                this.mHeroUpdateTimer = null;
            }
            this.StopTradingUpdate();
            // StopTradingUpdate leaves the field set, so it is nulled here.
            this.mTradingUpdateTimer = null;
            if (this._dailyQuestResetTimer != null)
            {
                GameInfo.gCombat.mTimers.StopTimer(this._dailyQuestResetTimer);
                this._dailyQuestResetTimer = null;
            }
            this.ClearAnnouncmentTimer();
            this.ClearCheckMailTimer();
            this.ClearRankingUpdateTimer();
        }
    }
}
