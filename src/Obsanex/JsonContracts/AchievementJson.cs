/*
 * Carries one achievement record, filled either by Newtonsoft.Json through the numbered keys or by
 * Load from a dictionary keyed by property name. Both paths set the same properties, and neither
 * checks ranges or links between fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	/// <summary>
	/// Opt-in mode serializes only JsonProperty members, matched by the quoted numbers, so
	/// {"0":5,"2":1} sets id to 5 and achievetype to enum value 1.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class AchievementJson
	{
		public AchievementJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public int achieveid {get; set;}

		[JsonProperty("2")]
		public AchievementType achievetype {get; set;}

		[JsonProperty("3")]
		public bool byelement {get; set;}

		[JsonProperty("4")]
		public int elementtype {get; set;}

		[JsonProperty("5")]
		public int monsterid {get; set;}

		[JsonProperty("6")]
		public int level1 {get; set;}

		[JsonProperty("7")]
		public int level2 {get; set;}

		[JsonProperty("8")]
		public int level3 {get; set;}

		[JsonProperty("9")]
		public string iconpath {get; set;}

		[JsonProperty("10")]
		public string name {get; set;}

		[JsonProperty("11")]
		public string localizedname {get; set;}

		[JsonProperty("12")]
		public string localizeddescription {get; set;}

		[JsonProperty("13")]
		public string rewardid1 {get; set;}

		[JsonProperty("14")]
		public string rewardcount1 {get; set;}

		[JsonProperty("15")]
		public string rewardid2 {get; set;}

		[JsonProperty("16")]
		public string rewardcount2 {get; set;}

		[JsonProperty("17")]
		public string rewardid3 {get; set;}

		[JsonProperty("18")]
		public string rewardcount3 {get; set;}

		[JsonProperty("19")]
		public bool showdefault {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			// Direct unboxing casts need the exact boxed type: a boxed long under an int field
			// throws InvalidCastException, a missing key throws KeyNotFoundException, and fields
			// set before the failure keep their values.
			id = (int)vals["id"];
			achieveid = (int)vals["achieveid"];
			// Unboxed to int, then cast; values not defined in AchievementType pass through
			// unchecked.
			achievetype = (AchievementType)(int)vals["achievetype"];
			byelement = (bool)vals["byelement"];
			elementtype = (int)vals["elementtype"];
			monsterid = (int)vals["monsterid"];
			level1 = (int)vals["level1"];
			level2 = (int)vals["level2"];
			level3 = (int)vals["level3"];
			iconpath = (string)vals["iconpath"];
			name = (string)vals["name"];
			localizedname = (string)vals["localizedname"];
			localizeddescription = (string)vals["localizeddescription"];
			rewardid1 = (string)vals["rewardid1"];
			rewardcount1 = (string)vals["rewardcount1"];
			rewardid2 = (string)vals["rewardid2"];
			rewardcount2 = (string)vals["rewardcount2"];
			rewardid3 = (string)vals["rewardid3"];
			rewardcount3 = (string)vals["rewardcount3"];
			showdefault = (bool)vals["showdefault"];
		}
	}
}
