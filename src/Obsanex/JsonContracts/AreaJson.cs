/*
 * Carries one area row, read from numbered JSON keys by Newtonsoft.Json or copied by Load from a
 * name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class AreaJson
	{
		public AreaJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string pubcode {get; set;}

		[JsonProperty("2")]
		public int country {get; set;}

		[JsonProperty("3")]
		public string name {get; set;}

		[JsonProperty("4")]
		public string subareaname {get; set;}

		[JsonProperty("5")]
		public int sequence {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			// Each int must be boxed as int exactly and each key present, or the cast or lookup
			// throws partway through.
			id = (int)vals["id"];
			pubcode = (string)vals["pubcode"];
			country = (int)vals["country"];
			name = (string)vals["name"];
			subareaname = (string)vals["subareaname"];
			sequence = (int)vals["sequence"];
		}
	}
}
