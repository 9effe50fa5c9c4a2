/*
 * Carries one tip row of ids, animation and image names and a localized description, set from
 * numbered JSON keys or by Load from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class TipsJson
	{
		public TipsJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string name {get; set;}

		[JsonProperty("2")]
		public int tipsid {get; set;}

		[JsonProperty("3")]
		public string systemid {get; set;}

		[JsonProperty("4")]
		public string animation {get; set;}

		[JsonProperty("5")]
		public string image {get; set;}

		[JsonProperty("6")]
		public string localizeddescript {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			name = (string)vals["name"];
			tipsid = (int)vals["tipsid"];
			// systemid is a string while tipsid is an int, so the dictionary must box them as
			// those types.
			systemid = (string)vals["systemid"];
			animation = (string)vals["animation"];
			image = (string)vals["image"];
			localizeddescript = (string)vals["localizeddescript"];
		}
	}
}
