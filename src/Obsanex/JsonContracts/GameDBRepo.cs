/*
 * Holds the game's data tables as integer-keyed dictionaries that Newtonsoft.Json fills from JSON,
 * plus a stored hash that can be checked against one computed by reflection over the table types.
 * GetSchemaHash walks the dictionary fields, hashes each value type's public property names and
 * type names through GetHash and the character hash GetHashCode, and XORs the parts together;
 * IsValidSchemaHash compares that result with GameDBHash read from the data.
 */
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using System;

namespace Obsanex.JsonContracts {

	/// <summary>
	/// With opt-in serialization only members marked JsonProperty are read or written; every table
	/// here and GameDBHash carry the attribute, so a new field added without it is skipped by the
	/// JSON reader.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class GameDBRepo {

		/// <summary>
		/// JSON object keys arrive as strings and are converted to the int keys. Because each table
		/// starts as an empty dictionary, a table absent from the JSON stays empty rather than
		/// null, and with the default reuse setting the entries present in the JSON are added into
		/// this same instance.
		/// </summary>
		[JsonProperty]
		public Dictionary<int, ItemJson> Item = new Dictionary<int, ItemJson>();

		[JsonProperty]
		public Dictionary<int, LuckyPickJson> LuckyPick = new Dictionary<int, LuckyPickJson>();

		[JsonProperty]
		public Dictionary<int, LuckyPickGroupJson> LuckyPickGroup = new Dictionary<int, LuckyPickGroupJson>();

		[JsonProperty]
		public Dictionary<int, MonsterJson> Monster = new Dictionary<int, MonsterJson>();

		[JsonProperty]
		public Dictionary<int, MonsterSkillsJson> MonsterSkills = new Dictionary<int, MonsterSkillsJson>();

		[JsonProperty]
		public Dictionary<int, MonsterSkillEffectsJson> MonsterSkillEffects = new Dictionary<int, MonsterSkillEffectsJson>();

		[JsonProperty]
		public Dictionary<int, TypeEffectivenessJson> TypeEffectiveness = new Dictionary<int, TypeEffectivenessJson>();

		[JsonProperty]
		public Dictionary<int, MonsterHatchListJson> MonsterHatchList = new Dictionary<int, MonsterHatchListJson>();

		[JsonProperty]
		public Dictionary<int, MonsterStickJson> MonsterStick = new Dictionary<int, MonsterStickJson>();

		[JsonProperty]
		public Dictionary<int, CPMultiplierJson> CPMultiplier = new Dictionary<int, CPMultiplierJson>();

		[JsonProperty]
		public Dictionary<int, CatchRateJson> CatchRate = new Dictionary<int, CatchRateJson>();

		[JsonProperty]
		public Dictionary<int, LimitSkillGroupJson> LimitSkillGroup = new Dictionary<int, LimitSkillGroupJson>();

		[JsonProperty]
		public Dictionary<int, LimitSkillClassJson> LimitSkillClass = new Dictionary<int, LimitSkillClassJson>();

		[JsonProperty]
		public Dictionary<int, LimitSkillJson> LimitSkill = new Dictionary<int, LimitSkillJson>();

		[JsonProperty]
		public Dictionary<int, MasterGymAreaJson> MasterGymArea = new Dictionary<int, MasterGymAreaJson>();

		[JsonProperty]
		public Dictionary<int, PlayerLevelJson> PlayerLevel = new Dictionary<int, PlayerLevelJson>();

		[JsonProperty]
		public Dictionary<int, MonsterLevelJson> MonsterLevel = new Dictionary<int, MonsterLevelJson>();

		[JsonProperty]
		public Dictionary<int, AchievementJson> Achievement = new Dictionary<int, AchievementJson>();

		[JsonProperty]
		public Dictionary<int, CollectionJson> Collection = new Dictionary<int, CollectionJson>();

		[JsonProperty]
		public Dictionary<int, QuestJson> Quest = new Dictionary<int, QuestJson>();

		[JsonProperty]
		public Dictionary<int, FamilyQuestJson> FamilyQuest = new Dictionary<int, FamilyQuestJson>();

		[JsonProperty]
		public Dictionary<int, GUILocalizedStringJson> GUILocalizedString = new Dictionary<int, GUILocalizedStringJson>();

		[JsonProperty]
		public Dictionary<int, SystemMessageJson> SystemMessage = new Dictionary<int, SystemMessageJson>();

		[JsonProperty]
		public Dictionary<int, TutorialJson> Tutorial = new Dictionary<int, TutorialJson>();

		[JsonProperty]
		public Dictionary<int, TipsJson> Tips = new Dictionary<int, TipsJson>();

		[JsonProperty]
		public Dictionary<int, AvatarJson> Avatar = new Dictionary<int, AvatarJson>();

		[JsonProperty]
		public Dictionary<int, VulgaritiesJson> Vulgarities = new Dictionary<int, VulgaritiesJson>();

		[JsonProperty]
		public Dictionary<int, FBShareJson> FBShare = new Dictionary<int, FBShareJson>();

		[JsonProperty]
		public Dictionary<int, FamilyIconJson> FamilyIcon = new Dictionary<int, FamilyIconJson>();

		[JsonProperty]
		public Dictionary<int, FamilyIconColorJson> FamilyIconColor = new Dictionary<int, FamilyIconColorJson>();

		[JsonProperty]
		public Dictionary<int, FamilyBorderColorJson> FamilyBorderColor = new Dictionary<int, FamilyBorderColorJson>();

		[JsonProperty]
		public Dictionary<int, CountryJson> Country = new Dictionary<int, CountryJson>();

		[JsonProperty]
		public Dictionary<int, AreaJson> Area = new Dictionary<int, AreaJson>();

		[JsonProperty]
		public Dictionary<int, FamilyBossJson> FamilyBoss = new Dictionary<int, FamilyBossJson>();

		[JsonProperty]
		public Dictionary<int, FamilyLevelJson> FamilyLevel = new Dictionary<int, FamilyLevelJson>();

		[JsonProperty]
		public Dictionary<int, ShopRewardJson> ShopReward = new Dictionary<int, ShopRewardJson>();

		[JsonProperty]
		public Dictionary<int, WorldBossJson> WorldBoss = new Dictionary<int, WorldBossJson>();

		[JsonProperty]
		public Dictionary<int, WorldBossStatsJson> WorldBossStats = new Dictionary<int, WorldBossStatsJson>();

		[JsonProperty]
		public Dictionary<int, WorldBossPosJson> WorldBossPos = new Dictionary<int, WorldBossPosJson>();

		[JsonProperty]
		public Dictionary<int, WorldBossRewardJson> WorldBossReward = new Dictionary<int, WorldBossRewardJson>();

		[JsonProperty]
		public Dictionary<int, WorldBossRewardDamageJson> WorldBossRewardDamage = new Dictionary<int, WorldBossRewardDamageJson>();

		[JsonProperty]
		public Dictionary<int, RepairFlagJson> RepairFlag = new Dictionary<int, RepairFlagJson>();

		[JsonProperty]
		public Dictionary<int, LeaderboardJson> Leaderboard = new Dictionary<int, LeaderboardJson>();

		[JsonProperty]
		public Dictionary<int, CommonSettingsJson> CommonSettings = new Dictionary<int, CommonSettingsJson>();

		[JsonProperty]
		public Dictionary<int, FollowerJson> Follower = new Dictionary<int, FollowerJson>();

		[JsonProperty]
		public Dictionary<int, FollowerSuitJson> FollowerSuit = new Dictionary<int, FollowerSuitJson>();

		[JsonProperty]
		public Dictionary<int, FollowerSideEffectJson> FollowerSideEffect = new Dictionary<int, FollowerSideEffectJson>();

		[JsonProperty]
		public Dictionary<int, FollowerItemDetailJson> FollowerItemDetail = new Dictionary<int, FollowerItemDetailJson>();

		[JsonProperty]
		public Dictionary<int, FollowerBGLightJson> FollowerBGLight = new Dictionary<int, FollowerBGLightJson>();

		[JsonProperty]
		public Dictionary<int, FollowerExpJson> FollowerExp = new Dictionary<int, FollowerExpJson>();

		/// <summary>
		/// Stored hash read from the data; if the JSON omits it, it keeps its default of zero.
		/// </summary>
		[JsonProperty]
		public uint GameDBHash { get; set; }

		/// <summary>
		/// True only when the stored hash equals the one computed from the current table types;
		/// changing the public properties of a table's value type generally changes the computed
		/// hash, so data hashed against the old types then fails this check.
		/// </summary>
		public bool IsValidSchemaHash() {
			return GameDBHash == GetSchemaHash();
		}

		public static uint GetSchemaHash() {
			uint hash = 0u;
			// GetFields returns public fields only, so GameDBHash, being a property, is never part
			// of the hash; the order of the fields is unspecified, but XOR makes the result
			// independent of it.
			foreach (FieldInfo fieldInfo in typeof(GameDBRepo).GetFields()) {
				Type fieldType = fieldInfo.FieldType;
				// Only fields whose type is a constructed Dictionary<,> contribute; any other
				// public field is ignored.
				if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
					// Index 1 is the dictionary's value type, such as ItemJson for the Item table;
					// the int key type is not hashed.
					Type valueType = fieldType.GetGenericArguments()[1];
					// Type.Name omits the namespace and generic arguments. XOR is order-free and
					// self-inverse, so two equal contributions cancel each other.
					hash ^= GetHashCode(fieldType.Name) ^ GetHash(valueType);
				}
			}
			return hash;
		}

		static uint GetHash(Type valueType) {
			uint hash = 0u;
			// Only public properties count, and public fields of the value type do not affect the
			// hash. For a property int Id the contribution is the hash of "Int32" XOR the hash of
			// "Id".
			foreach (PropertyInfo member in valueType.GetProperties()) {
				hash ^= GetHashCode(member.PropertyType.Name) ^ GetHashCode(member.Name);
			}
			return hash;
		}

		/// <summary>
		/// Works out to hash * 31 + value per character, wrapping at 2^32. For "ab": 0*31+97 = 97,
		/// then 97*31+98 = 3105, using each character's code.
		/// </summary>
		static uint GetHashCode(string name) {
			// Starts at zero, so an empty name hashes to zero and drops out of any XOR.
			uint hash = 0u;
			foreach (char character in name) {
				hash = ((hash << 5) - hash) + character;
				hash |= 0u;
			}
			return hash;
		}
	}
}
