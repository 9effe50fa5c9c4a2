/*
 * Carries one collection row, filled from numbered JSON keys by Newtonsoft.Json or by Load from a
 * name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CollectionJson
	{
		public CollectionJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public int collectid {get; set;}

		[JsonProperty("2")]
		public string name {get; set;}

		[JsonProperty("3")]
		public string localizedname {get; set;}

		[JsonProperty("4")]
		public int displayorder {get; set;}

		[JsonProperty("5")]
		public string itemidcount {get; set;}

		[JsonProperty("6")]
		public string rewardidcount {get; set;}

		[JsonProperty("7")]
		public string startdate {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			// The int casts throw unless each value is a boxed int.
			id = (int)vals["id"];
			collectid = (int)vals["collectid"];
			name = (string)vals["name"];
			localizedname = (string)vals["localizedname"];
			displayorder = (int)vals["displayorder"];
			// itemidcount, rewardidcount and startdate stay raw strings; Load does no splitting or
			// date parsing, and a null value is copied as null.
			itemidcount = (string)vals["itemidcount"];
			rewardidcount = (string)vals["rewardidcount"];
			startdate = (string)vals["startdate"];
		}
	}
}
