/*
 * Keeps the client-side registry of map entities. Every spawned entity gets an ID from an IDPool
 * and is stored in mEntities, while typed dictionaries for stops, gyms, heroes, flags and world
 * bosses index the same objects by their server keys. Spawn methods create the entity through
 * SpawnEntity and fill it from server data, and the matching Remove…Directly methods free the ID
 * through RemoveEntityByID and drop the typed entry, so both maps stay in step. Guild main flags
 * are held separately as server data plus a Unity GameObject carrying CircleLine rings. Sightings
 * are gathered in mSightings, marked dirty, and sorted by distance for the HUD when
 * ReorderSightness runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Zallevex.JsonContractor;
using Zallevex.Repository;

namespace Zallevex.Common.Entities
{
    public class EntitySystem
    {
        /// <summary>
        /// Master map from pool-allocated ID to every live entity. The typed caches below hold the
        /// same objects, so removals go through RemoveEntityByID to keep both maps consistent.
        /// </summary>
        protected Dictionary<int, Entity> mEntities;
        /// <summary>
        /// Hands out entity IDs. IDs are allocated and freed with the current tick taken from
        /// mTimers.
        /// </summary>
        protected IDPool mIDPool;
        protected Timers mTimers;

        // cached stuff
        public Dictionary<string, StopGhost> mStops;
        /// <summary>
        /// Keyed by the server gym id; SpawnGym overwrites an existing entry rather than rejecting
        /// it.
        /// </summary>
        public Dictionary<int, GymGhost> mGyms;
        /// <summary>
        /// Keyed by the hero's unitId, the same key that mSightings uses.
        /// </summary>
        public Dictionary<string, HeroGhost> mHeros;
        /// <summary>
        /// Keyed by unitId; entries are created lazily by UpdateSightness.
        /// </summary>
        public Dictionary<string, Sightness> mSightings;
        /// <summary>
        /// Sorted copy of mSightings values, ascending by distance, rebuilt only by
        /// ReorderSightness.
        /// </summary>
        public List<Sightness> mSightOrderList;

        /// <summary>
        /// Set whenever mSightings changes and cleared once ReorderSightness has pushed the sorted
        /// list to the UI.
        /// </summary>
        public bool mSightingsDirty;

        public PlayerGhost mLocalPlayer;
        /// <summary>
        /// Keyed by the string "gid_id", so two guilds can reuse the same flag id without
        /// colliding.
        /// </summary>
        public Dictionary<string, FlagGhost> mFlags;
        /// <summary>
        /// Remembers the colour chosen for each guild id, so all flags of one guild share a colour.
        /// </summary>
        public Dictionary<int, string> mFlagColors;
        public Dictionary<int, GuildMainFlag> mGuildMainFlags;
        public Dictionary<int, GameObject> mGuildMainFlagGameObjects;
        //world bosses
        public Dictionary<string, WorldBossGhost> mWorldBosses;

        /// <summary>
        /// Squared threshold in game-world units, compared against sqrMagnitude in IsMyFlagNear so
        /// no square root is needed; the ratio is applied twice because the distance is squared.
        /// </summary>
        private float msqrMyFlagNear = (float)(1600 * GeoDistance.RealtoGameWorldDistRatio * GeoDistance.RealtoGameWorldDistRatio);       // 40m 
        /// <summary>
        /// Counts the colours handed out to other guilds; its parity picks the next colour.
        /// </summary>
        int mPickedColorCount;
        public EntitySystem(Timers timers)
        {
            // ID 0 is reserved to be invalid
            mIDPool = new IDPool();
            mIDPool.AllocID(0, true);

            mEntities = new Dictionary<int, Entity>();
            mTimers = timers;

            mStops = new Dictionary<string, StopGhost>();
            mGyms = new Dictionary<int, GymGhost>();
            mHeros = new Dictionary<string, HeroGhost>();
            mSightings = new Dictionary<string, Sightness>();
            mSightOrderList = new List<Sightness>();

            mFlags = new Dictionary<string, FlagGhost>();                 
            mFlagColors = new Dictionary<int, string>();

            mGuildMainFlags = new Dictionary<int, GuildMainFlag>(); 
            mGuildMainFlagGameObjects = new Dictionary<int, GameObject>();

            mWorldBosses = new Dictionary<string,WorldBossGhost>();
        }

        public Timers Timers
        {
            get { return mTimers; }
        }

        protected void OnAddEntity(int id, Entity entity)
        {
            mEntities.Add(id, entity);
        }

        /// <summary>
        /// Returns false and changes nothing for an unknown ID. The entity leaves the map and its
        /// ID is freed before OnRemove runs, and Destroyed is set first so holders of a stale
        /// reference can detect it.
        /// </summary>
        bool RemoveEntityByID(int id)
        {
            if (mEntities.ContainsKey(id))
            {
                uint tick = mTimers.GetTick();

                Entity entity = mEntities[id];

                mEntities.Remove(id);
                mIDPool.FreeID(id, tick);
                entity.Destroyed = true;

                entity.OnRemove();
                return true;
            }

            return false;
        }

        #region ILocalCallback
        /// <summary>
        /// The entity gets its back-reference and ID and is registered in mEntities, but not in any
        /// typed cache; each caller adds it to its own dictionary.
        /// </summary>
        public T SpawnEntity<T>() where T : Entity, new()
        {
            int id = mIDPool.AllocID(mTimers.GetTick(), true);
            T ghost = new T();
            ghost.EntitySystem = this;
            ghost.SetID(id);
            OnAddEntity(id, ghost);
            return ghost;
        }
        #endregion

		#region Stops
		/// <summary>
		/// Returns null when the stop id is already known, so callers must handle a null result.
		/// </summary>
		public StopGhost SpawnStop(Stop stop)
		{
            if (mStops.ContainsKey(stop.id))
                return null;

			StopGhost entGhost = SpawnEntity<StopGhost>();
			entGhost.mStopId = stop.id;
			entGhost.Latitude = stop.lat;
			entGhost.Longitude = stop.lng;
            entGhost.mStopPrefab = stop.prefab;

            // A null, empty or "0" prefab gives Normal; any other value, e.g. "12", gives
            // CustomizePrefab.
            entGhost.mStopType = string.IsNullOrEmpty(stop.prefab) || stop.prefab == "0" ?
                StopType.Normal : StopType.CustomizePrefab;

            entGhost.SetInteractiveDis(stop.dis);
            mStops[stop.id] = entGhost;
			return entGhost;
		}

		/// <summary>
		/// Removes the entity by its cached ID before dropping the cache entry, so both maps lose
		/// it.
		/// </summary>
		public void RemoveStopDirectly(string stopid)
		{
			if (mStops.ContainsKey(stopid))
			{
				RemoveEntityByID(mStops[stopid].ID);
				mStops.Remove(stopid);
			}
		}

		public StopGhost GetStop(string stopid)
		{
			if (mStops.ContainsKey(stopid))
			{
				return mStops[stopid];
			}
			return null;
		}

        /// <summary>
        /// Box test on raw coordinates: a stop matches when both differences lie within ±0.0002
        /// inclusive. For example, a latitude difference of 0.0001 with a longitude difference of
        /// 0.0003 does not match.
        /// </summary>
        public bool IsAnyStopNear(float lat, float lon)
        {
            foreach (var stop in mStops.Values)
            {
                float deltaY = lat - stop.Latitude;
                if (deltaY <= 0.0002 && deltaY >= -0.0002)
                {
                    float deltaX = lon - stop.Longitude;
                    if (deltaX <= 0.0002 && deltaX >= -0.0002)
                    {
                        return true;
                    }
                }                
            }
            return false;
        }

		/// <summary>
		/// Lures for stops that are not loaded are ignored.
		/// </summary>
		public void UpdateStopLure(Lure lure)
		{
			if (mStops.ContainsKey(lure.stopid))
			{
				mStops[lure.stopid].UpdateLure(lure.remove);
			}
		}

		/// <summary>
		/// Returns 0 when the stop is unknown.
		/// </summary>
		public double GetStopLureTimeLeft(string stopid)
		{
			if (mStops.ContainsKey(stopid))
			{
				return mStops[stopid].GetLureTimeLeft();
			}
			return 0;
		}

        public void UpdateStopCD(string stopid)
        {
            if (mStops.ContainsKey(stopid))
                mStops[stopid].UpdateInteractionCD();
        }

        /// <summary>
        /// Business stops are skipped, but every gym is checked. Longitude is passed before
        /// latitude, and each distance is compared against 50.
        /// </summary>
        public bool IsAnyStopOrGymNearby(float lat, float lon)
        {

            foreach (var kvp in mStops)
            {
                var stop = kvp.Value;
                if (!stop.mBusinessStop && GeoDistance.DistanceBetweenPlaces(lon, lat, stop.Longitude, stop.Latitude) <= 50)
                {
                    return true;
                }
            }

            foreach (var kvp in mGyms)
            {
                var gym = kvp.Value;
                if (GeoDistance.DistanceBetweenPlaces(lon, lat, gym.Longitude, gym.Latitude) <= 50)
                {
                    return true;
                }
            }
            return false;
        }
		#endregion

		#region "Flags"
		/// <summary>
		/// The key combines guild id and flag id. A duplicate key returns null without spawning
		/// anything.
		/// </summary>
		public FlagGhost SpawnGuildFlag(GuildFlag flag)
		{
            string key = string.Format("{0}_{1}",flag.gid,flag.id);
            if(mFlags.ContainsKey(key))
                return null;

			FlagGhost entGhost = SpawnEntity<FlagGhost>();
			entGhost.mFlagId = flag.id;
			entGhost.mGID = flag.gid;
            entGhost.mUniqueId = key;
			entGhost.mGuildName = flag.guildname;
			entGhost.mPlayerName = flag.nickname;
			entGhost.Latitude = flag.lat;
			entGhost.Longitude = flag.lng;
			entGhost.canBattle = flag.canbattle==1;
			entGhost.mFlagType = (FlagGhost.FlagType)flag.type;
			entGhost.mCurrentHeroId = flag.bossid;
            entGhost.SetInteractiveDis(flag.dis);
			//Color
			if (flag.gid == GameInfo.gPlayerInfo.guildId)
			{
				// Flags of the local player's guild are always blue because this branch is checked
				// first.
				entGhost.mColor = "blue";
				mFlagColors[flag.gid] = "red";
			}
			else if (mFlagColors.ContainsKey(flag.gid))
			{
				entGhost.mColor = mFlagColors[flag.gid];
			}
			else
			{
				//Pick a color first come first serve
				entGhost.mColor = (mPickedColorCount % 2 == 0 ? "red" : "yellow");
				// First come, first served: the first foreign guild gets red (count 0), the second
				// yellow, the third red again, and the choice is stored so later flags of that
				// guild reuse it.
				mFlagColors[flag.gid] = entGhost.mColor;
				mPickedColorCount++;
			}

            mFlags[key] = entGhost;
			return entGhost;
		}

		public void RemoveFlagDirectly(int gid, int id)
		{
            string key = string.Format("{0}_{1}", gid, id);
            if (mFlags.ContainsKey(key))
			{
                RemoveEntityByID(mFlags[key].ID);
                mFlags.Remove(key);
			}
		}

		/// <summary>
		/// Matches are collected first and removed afterwards, because removing from mFlags while
		/// enumerating its Values would throw.
		/// </summary>
		public void RemoveAllFlagsByGid(int gid)
		{
			List<FlagGhost> removeFlags = new List<FlagGhost>();
			foreach (var flag in mFlags.Values)
			{
				if (flag.mGID == gid)
				{
					removeFlags.Add(flag);
				}
			}           

			for (int i = 0; i < removeFlags.Count; i++ )
			{
				RemoveFlagDirectly(removeFlags[i].mGID, removeFlags[i].mFlagId);
			}
			
		}

        /// <summary>
        /// Only Sub flags are removed, and only those whose guild id and player name both match; it
        /// uses the same collect-then-remove pattern.
        /// </summary>
        public void RemoveAllSmallFlagsByGuildMember(int gid,string name)
        {
            List<FlagGhost> removeFlags = new List<FlagGhost>();
            foreach (var flag in mFlags.Values)
            {
                if (flag.mGID == gid && flag.mPlayerName == name && flag.mFlagType == FlagGhost.FlagType.Sub)
                {
                    removeFlags.Add(flag);
                }
            }

            for (int i = 0; i < removeFlags.Count; i++)
            {
                RemoveFlagDirectly(removeFlags[i].mGID, removeFlags[i].mFlagId);
            }
        }

        /// <summary>
        /// Builds the same "gid_id" key and removes from mFlags; the string overload further down
        /// works on mWorldBosses.
        /// </summary>
        public void RemoveWorldBossDirectly(int gid , int id)
        {
            string key = string.Format("{0}_{1}", gid, id);
            if (mFlags.ContainsKey(key))
            {
                RemoveEntityByID(mFlags[key].ID);
                mFlags.Remove(key);
            }
        }


        /// <summary>
        /// Updates the flags.
        /// </summary>
        public void UpdateFlags()
		{             
			// Advances every flag ghost once per call; it is called from Update.
			foreach (var ghost in mFlags.Values)
			{             
                ghost.Update();
			}
		}
        #endregion


		/// <summary>
		/// Returns the first Main flag found in dictionary enumeration order, or null when the
		/// guild has none.
		/// </summary>
		public FlagGhost GetMainFlag(int gid)
		{
			foreach (var ghost in mFlags.Values)
			{
				if (ghost.mGID == gid && ghost.mFlagType == FlagGhost.FlagType.Main)
				{
					return ghost;
				}
			}
			return null;
		}

		public List<FlagGhost> GetAllFlagsByGid(int gid)
		{
			List<FlagGhost> ls = new List<FlagGhost>();
			foreach (var ghost in mFlags.Values)
			{
				if (ghost.mGID == gid)
				{
					ls.Add(ghost);
				}
			}
			return ls;
		}

		#region Guild main flags
		public GuildMainFlag GetGuildMainFlagById(int gid)
		{
			if (mGuildMainFlags.ContainsKey(gid))
			{
				return mGuildMainFlags[gid];
			}
			return null;
		}

		/// <summary>
		/// Toggles both the ring components on main-flag objects and each flag ghost's own help
		/// line.
		/// </summary>
		public void EnableGuildHelpLines(bool enabled)
		{
			foreach (var kvp in mGuildMainFlagGameObjects)
			{
				List<CircleLine> lines = new List<CircleLine>();
				kvp.Value.GetComponents(lines);
				foreach (var line in lines)
				{
					line.enabled = enabled;
				}
			}

			foreach (var kvp in mFlags)
			{
				kvp.Value.EnableGuildHelpLine(enabled);
			}

		}

		public void EnableGuildSightEfx(bool enabled)
		{
			foreach (var kvp in mFlags)
			{
				kvp.Value.EnableGuildFlagSight(enabled);
			}
		}

		public GameObject GetGuildMainFlagGameObjectByGid(int gid)
		{
			if (mGuildMainFlagGameObjects.ContainsKey(gid))
			{
				return mGuildMainFlagGameObjects[gid];
			}
			return null;
		}

        /// <summary>
        /// For each entry, gid 0 is skipped. An unseen gid is stored and its object created. A
        /// known gid whose coordinates are (-1,-1) or (0,0) is removed. Any other known gid has its
        /// data replaced and its object updated. The removal markers only apply to gids that are
        /// already known.
        /// </summary>
        public void UpdateGuildMainFlags(List<GuildMainFlag> flags)
		{
            if (flags == null)
                return;

			for (int i = 0; i < flags.Count; i++)
			{
				GuildMainFlag flag = flags[i];

                if (flag.gid == 0)
                    continue;

                if (!mGuildMainFlags.ContainsKey(flag.gid))
				{
					mGuildMainFlags[flag.gid] = flag;
					OnCreateMainFlag(flag);
				}
                else if ((flag.lat == -1 && flag.lng == -1) || (flag.lat == 0 && flag.lng == 0))
                {
                    OnRemoveMainFlag(mGuildMainFlags[flag.gid]);
                    mGuildMainFlags.Remove(flag.gid);
                }
				else
				{
					mGuildMainFlags[flag.gid] = flag;
					OnUpdateMainFlag(flag);
				}
			}

			
		}

		//may move to flag ghost
		void InitCircleLine(GameObject main_flag, int gid,float radius)
		{
			// The radius is given in real-world units and scaled by the ratio. The ring is blue
			// for the player's guild and red otherwise, and it starts enabled per GameSettings.
			CircleLine line = main_flag.AddComponent<CircleLine>();
			line.enabled = GameSettings.GuildHelpLineEnabled;
			line.SetWidth(.2f);
			if (gid == GameInfo.gPlayerInfo.guildId)
			{
				line.SetColor(Color.blue);
			}
			else
			{
				line.SetColor(Color.red);
			}
			line.SetMaterial(Resources.Load<Material>("Material/eff_trail_039_bf"));
            line.SetStyle(radius * (float)GeoDistance.RealtoGameWorldDistRatio, 72);
		}

		//radius
		void OnCreateMainFlag(GuildMainFlag flag)
		{
			// Guards against creating a second object for the same guild.
			if (mGuildMainFlagGameObjects.ContainsKey(flag.gid))
			{
				return;
			}

			GameObject main_flag = new GameObject("GuildMainFlag_" + flag.gid);
			main_flag.layer = LayerMask.NameToLayer("SceneObject");
			mGuildMainFlagGameObjects[flag.gid] = main_flag;
			main_flag.transform.position = GameInfo.gLocationManager.GetCurrentPos(flag.lat, flag.lng);
			// With no radius set for the level, no rings are added. Otherwise a fixed 50 ring is
			// added first, followed by one ring per radius.
			var radius = FamilyRepo.GetRadiusSetByLevel(flag.lv);
			if (radius != null)
			{
				InitCircleLine(main_flag, flag.gid,50);
				foreach (var r in radius)
				{
					InitCircleLine(main_flag, flag.gid, r); 
				}
			}
		}

        //OnMainFlagLevelUp
        public void AddCircleLine(int gid,int level)
        {
            // Does nothing if the guild has no object or no rings. It scales the level's radius
            // the same way InitCircleLine does and adds a ring only when it differs from the
            // radius of the last ring returned, so repeated updates at one level do not stack
            // rings.
            var main_flag = GetGuildMainFlagGameObjectByGid(gid);
            if (main_flag != null)
            {
                var circleLines = main_flag.GetComponents<CircleLine>();
                if (circleLines.Length > 0)
                {
                    var f_lvJson = FamilyRepo.GetInfoByLevel(level);
                    float newRadius = f_lvJson.radius * (float)GeoDistance.RealtoGameWorldDistRatio;
                    if (circleLines[circleLines.Length - 1].GetRadius() != newRadius)
                    { 
                        InitCircleLine(main_flag, gid, f_lvJson.radius); 
                    }
                }
            }
        }

		/// <summary>
		/// Repositions the object from the new coordinates and may add a ring for a new level.
		/// </summary>
		void OnUpdateMainFlag(GuildMainFlag flag)
		{
			if (mGuildMainFlagGameObjects.ContainsKey(flag.gid))
			{
				mGuildMainFlagGameObjects[flag.gid].transform.position = GameInfo.gLocationManager.GetCurrentPos(flag.lat, flag.lng);

                AddCircleLine(flag.gid,flag.lv);
			}
		}

		/// <summary>
		/// DestroyImmediate removes the GameObject at once; the caller removes the data entry from
		/// mGuildMainFlags.
		/// </summary>
		void OnRemoveMainFlag(GuildMainFlag flag)
		{
			if (mGuildMainFlagGameObjects.ContainsKey(flag.gid))
			{
				GameObject.DestroyImmediate(mGuildMainFlagGameObjects[flag.gid]);
                mGuildMainFlagGameObjects.Remove(flag.gid);
			}
		}

        /// <summary>
        /// Destroys only the GameObject; any entry in mGuildMainFlags for this gid is left in
        /// place.
        /// </summary>
        public void OnRemoveMainFlag(int gid)
        {
            if (mGuildMainFlagGameObjects.ContainsKey(gid))
            {
                GameObject.DestroyImmediate(mGuildMainFlagGameObjects[gid]);
                mGuildMainFlagGameObjects.Remove(gid);
            }
        }

        /// <summary>
        /// Acts only on guilds that have both data and an object. Each object is moved to its
        /// coordinates' current map position and all its rings are redrawn.
        /// </summary>
        void UpdateGuildField()
        {
            foreach (var kvp in mGuildMainFlags)
            {
                int gid = kvp.Value.gid;
                if (mGuildMainFlagGameObjects.ContainsKey(gid))
                {
                    var guildfield = mGuildMainFlagGameObjects[gid];
                    guildfield.transform.position = GameInfo.gLocationManager.GetCurrentPos(kvp.Value.lat, kvp.Value.lng);
                    List<CircleLine> lines = new List<CircleLine>();
                    guildfield.GetComponents(lines);
                    foreach(var line in lines)
                    {
                        line.DrawLine();
                    }
                }
            }
        }

        /// <summary>
        /// Requires mLocalPlayer to be set. A flag is dropped when either its latitude or its
        /// longitude differs from the player's by 0.02 or more; keys are collected first because
        /// the dictionary is modified afterwards.
        /// </summary>
        public void RemoveGuildMainFlags()
        {
            var playerLat = mLocalPlayer.Latitude;
            var playerLng = mLocalPlayer.Longitude;

            List<int> removeList = new List<int>();
            foreach (var kvp in mGuildMainFlags)
            {
                var flagLat = kvp.Value.lat;
                var flagLng = kvp.Value.lng;
                if (Mathf.Abs(playerLat - flagLat) >= 0.02 ||
                    Mathf.Abs(playerLng - flagLng) >= 0.02)
                    removeList.Add(kvp.Key);
            }

            for (int i = 0; i < removeList.Count; i++)
            {
                var removeid = removeList[i];
                OnRemoveMainFlag(mGuildMainFlags[removeid]);
                mGuildMainFlags.Remove(removeid);
            }
        }

        /// <summary>
        /// Only flags of the player's own guild count, compared by squared distance in game-world
        /// positions.
        /// </summary>
        public bool IsMyFlagNear(Vector3 pos)
        {
            var gid = GameInfo.gPlayerInfo.guildId;
            foreach (var kvp in mFlags)
            {
                if (kvp.Value.mGID == gid)
                {
                    var flagPos = kvp.Value.Position;
                    var disSqr = (flagPos - pos).sqrMagnitude;
                    if (disSqr <= msqrMyFlagNear)
                        return true;
                }
            }
            return false;
        }
		#endregion

		#region Gym

		/// <summary>
		/// Unlike SpawnStop, there is no duplicate check.
		/// </summary>
		public GymGhost SpawnGym(Gym gym)
		{
			GymGhost ghost = SpawnEntity<GymGhost>();
			ghost.mGymId = gym.id;
			ghost.mLocalLevel = gym.locallevel;
			ghost.mIsActivity = gym.activity == 1;
			ghost.Latitude = gym.lat;
			ghost.Longitude = gym.lng;
            ghost.SetInteractiveDis(gym.dis);
			mGyms[gym.id] = ghost;
			return ghost;
		}

		public void RemoveGymDirectly(int gymid)
		{
			if (mGyms.ContainsKey(gymid))
			{
				RemoveEntityByID(mGyms[gymid].ID);
				mGyms.Remove(gymid);
			}
		}

		/// <summary>
		/// State updates for unknown gyms are ignored.
		/// </summary>
		public void UpdateGymState(GymState state)
		{
			if (mGyms.ContainsKey(state.id))
			{
				mGyms[state.id].UpdateGymState(state.heroid);
			}
		}
		#endregion

		public void UpdateGym()
		{
			foreach (var ghost in mGyms.Values)
			{             
				ghost.Update();
			}
		}

		#region Hero
		/// <summary>
		/// The same unitId later links this hero to its sighting entry.
		/// </summary>
		public HeroGhost SpawnHero(string areaId, SpawnHero hero)
		{
			HeroGhost ghost = SpawnEntity<HeroGhost>();
			ghost.mAreaId = areaId;
			ghost.mUnitId = hero.unitId;
			ghost.mHeroId = hero.id;
			ghost.Latitude = hero.lat;
			ghost.Longitude = hero.lng;
			mHeros[hero.unitId] = ghost;
			return ghost;
		}
        
		public int GetCurrentHeros()
		{
			return mHeros.Count;
		}

		public bool IsHeroAlive(string unitId)
		{
			return mHeros.ContainsKey(unitId);
		}

		public void RemoveHeroDirectly(string unitId)
		{
			if (mHeros.ContainsKey(unitId))
			{
				RemoveEntityByID(mHeros[unitId].ID);
				mHeros.Remove(unitId);
			}
		}
		#endregion

		#region Sightness
		/// <summary>
		/// Removes the sighting, the hero entity with the same unitId and the local player's sight
		/// effect, and marks the list dirty. It requires mLocalPlayer to be set.
		/// </summary>
		public void RemoveSightness(string unitId)
		{
			if (mSightings.ContainsKey(unitId))
			{
				mSightings.Remove(unitId);
				RemoveHeroDirectly(unitId);
				mLocalPlayer.ClearSightEfx(unitId);

				mSightingsDirty = true;
			}
		}

        /// <summary>
        /// The entry is created on first sight and then updated; every call marks the list dirty,
        /// even when nothing changed.
        /// </summary>
        public void UpdateSightness(string unitId, int heroid, float lng, float lat,double distance)
		{
			if (!mSightings.ContainsKey(unitId))
				mSightings[unitId] = new Sightness();

			mSightings[unitId].Update(unitId, heroid, lng, lat,distance);
			mSightingsDirty = true;
		}
        /// <summary>
        /// Sorts The Sighted Monster Data
        /// </summary>
		public void ReorderSightness()
		{
			// Skipped when nothing has changed. OrderBy is stable and ascending, so distances 120,
			// 40, 80 become 40, 80, 120, and ties keep dictionary order. Both the HUD and the
			// sightings dialog are refreshed before the flag is cleared.
			if (mSightingsDirty)
			{                
                //Rebuild The Sightness List Every Time sightings Changed
                mSightOrderList = mSightings.Values.ToList();
                //Reorder It...
                mSightOrderList = mSightOrderList.OrderBy(x => x.distance).ToList();

                UIManager.UIHud.SightingHUD.UpdateSightings(mSightOrderList);

                UIManager.GetWindowGameObject(WindowTypes.Dialog_Sightings).GetComponent<UI_SightingDialog>().Refresh();

                mSightingsDirty = false;
			}
		}

		/// <summary>
		/// Pushes the current list to the UI without re-sorting it or checking the dirty flag.
		/// </summary>
		public void RefreshSightness()
		{
            UIManager.UIHud.SightingHUD.UpdateSightings(mSightOrderList);
            UIManager.GetWindowGameObject(WindowTypes.Dialog_Sightings).GetComponent<UI_SightingDialog>().Refresh();
		}
		#endregion

		/// <summary>
		/// True only when the unitId is present and its stored id also matches.
		/// </summary>
		public bool IsSightnessExist(string unitId, int id)
		{
			if (mSightings.ContainsKey(unitId))
			{
				return mSightings[unitId].id == id;
			}
			return false;
		}


		/// <summary>
		/// Shifts every entity by the map-centre offset, then re-places the guild rings, which are
		/// not entities.
		/// </summary>
		public void OnPlayerResetPos(Vector3 mapCenterDiffWithPrev)
		{
			foreach (var ent in mEntities.Values)
			{
				ent.ResetPosition(mapCenterDiffWithPrev);
			}
			UpdateGuildField();
		}

		/// <summary>
		/// Same as the overload above, but each entity resets its position without an offset.
		/// </summary>
		public void OnPlayerResetPos()
		{
			foreach( var ent in mEntities.Values )
			{
				ent.ResetPosition();
			}
            UpdateGuildField();
		}

        
        public GymGhost GetGym(int id)
        {
            if (mGyms.ContainsKey(id))
                return mGyms[id];

            return null;
        }

       /// <summary>
       /// Order per call: gyms, then heroes with dt, then flags. Stops and world bosses are not
       /// advanced here.
       /// </summary>
       public void Update(long dt)
        {
            UpdateGym();

            foreach (var hero in mHeros.Values)
            {
                hero.Update(dt);
            }

            UpdateFlags();
        }

       /// <summary>
       /// Has no duplicate check; an existing unitid entry is replaced in mWorldBosses.
       /// </summary>
       public WorldBossGhost SpawnWorldBoss(SpawnWorldBoss boss)
       {
           WorldBossGhost ghost = SpawnEntity<WorldBossGhost>();

           ghost.mUnitId = boss.unitid;
           ghost.mBossId = boss.bossid;

            ghost.Latitude = boss.lat;
            ghost.Longitude = boss.lng;
            mWorldBosses[boss.unitid] = ghost;
            return ghost;
       }

        /// <summary>
        /// The null check lets this run even after CleanUp has cleared the dictionary.
        /// </summary>
        public void RemoveWorldBossDirectly(string unitid)
        {
            if (mWorldBosses != null)
            {
                if (mWorldBosses.ContainsKey(unitid))
                {
                    RemoveEntityByID(mWorldBosses[unitid].ID);
                    mWorldBosses.Remove(unitid);
                }
            }
        }

        /// <summary>
        /// Drops every reference. After this, any method other than the string
        /// RemoveWorldBossDirectly that touches these collections hits a null reference.
        /// </summary>
        public void CleanUp()
        {
            mEntities = null;
            mIDPool = null;
            mTimers = null;

            mStops = null;
            mGyms = null;
            mHeros = null;
            mSightings = null;
            mSightOrderList = null;

            mLocalPlayer = null;
            mFlags = null;
            mFlagColors = null;
            mGuildMainFlags = null;
            mGuildMainFlagGameObjects = null;
            mWorldBosses = null;
        }

    }
}
