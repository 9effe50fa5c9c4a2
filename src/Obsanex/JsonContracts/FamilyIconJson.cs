/*
 * Carries one icon entry of id, icon name and icon path, set from numbered JSON keys or by Load
 * from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class FamilyIconJson
	{
		public FamilyIconJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string iconname {get; set;}

		[JsonProperty("2")]
		public string iconpath {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			iconname = (string)vals["iconname"];
			// The path is copied as given, with no lookup.
			iconpath = (string)vals["iconpath"];
		}
	}
}
