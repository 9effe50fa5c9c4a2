/*
 * Carries one id, name and localized value triple, set from numbered JSON keys or by Load from a
 * name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class GUILocalizedStringJson
	{
		public GUILocalizedStringJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string name {get; set;}

		[JsonProperty("2")]
		public string localizedval {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			// A missing key or a non-int id throws.
			id = (int)vals["id"];
			name = (string)vals["name"];
			localizedval = (string)vals["localizedval"];
		}
	}
}
