/*
 * Carries one schedule row with a hero id, day, start and stop times and three lucky pick ids,
 * filled by Newtonsoft.Json from numbered keys or by Load from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class WorldBossJson
	{
		public WorldBossJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string name {get; set;}

		[JsonProperty("2")]
		public int scheduleid {get; set;}

		[JsonProperty("3")]
		public int heroid {get; set;}

		[JsonProperty("4")]
		public int day {get; set;}

		[JsonProperty("5")]
		public int timestart {get; set;}

		[JsonProperty("6")]
		public int timestartmin {get; set;}

		[JsonProperty("7")]
		public int timestop {get; set;}

		[JsonProperty("8")]
		public int timestopmin {get; set;}

		[JsonProperty("9")]
		public int luckypickid {get; set;}

		[JsonProperty("10")]
		public int loseluckypickid {get; set;}

		[JsonProperty("11")]
		public int dmgluckypickid {get; set;}

		[JsonProperty("12")]
		public string pos {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			name = (string)vals["name"];
			scheduleid = (int)vals["scheduleid"];
			heroid = (int)vals["heroid"];
			day = (int)vals["day"];
			// Start and stop are split into separate int pairs; Load neither combines them nor
			// checks that stop follows start.
			timestart = (int)vals["timestart"];
			timestartmin = (int)vals["timestartmin"];
			timestop = (int)vals["timestop"];
			timestopmin = (int)vals["timestopmin"];
			// The three pick ids are independent ints with no cross-check.
			luckypickid = (int)vals["luckypickid"];
			loseluckypickid = (int)vals["loseluckypickid"];
			dmgluckypickid = (int)vals["dmgluckypickid"];
			// pos is kept as a raw string, unparsed.
			pos = (string)vals["pos"];
		}
	}
}
