/*
 * Carries one country row, read from numbered JSON keys or copied by Load from a name-keyed
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CountryJson
	{
		public CountryJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string pubcode {get; set;}

		[JsonProperty("2")]
		public string name {get; set;}

		[JsonProperty("3")]
		public int sequence {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			// A missing key or a value not boxed as the exact property type throws.
			id = (int)vals["id"];
			pubcode = (string)vals["pubcode"];
			name = (string)vals["name"];
			sequence = (int)vals["sequence"];
		}
	}
}
