/*
 * Carries one entry of id, pubcode, name and priority flag, set from numbered JSON keys or by Load
 * from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class VulgaritiesJson
	{
		public VulgaritiesJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string pubcode {get; set;}

		[JsonProperty("2")]
		public string name {get; set;}

		[JsonProperty("3")]
		public bool ispriority {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			pubcode = (string)vals["pubcode"];
			name = (string)vals["name"];
			// ispriority must arrive as a boxed bool, not a number.
			ispriority = (bool)vals["ispriority"];
		}
	}
}
