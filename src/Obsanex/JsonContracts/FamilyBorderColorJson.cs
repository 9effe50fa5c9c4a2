/*
 * Carries one color entry of id, color name and color string, filled from numbered JSON keys or by
 * Load from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class FamilyBorderColorJson
	{
		public FamilyBorderColorJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string colorname {get; set;}

		[JsonProperty("2")]
		public string color {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			colorname = (string)vals["colorname"];
			// The color string is copied unparsed.
			color = (string)vals["color"];
		}
	}
}
