/*
 * Carries one row of id, name, localized title and content, image name and url, read from numbered
 * JSON keys or copied by Load from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class FBShareJson
	{
		public FBShareJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string name {get; set;}

		[JsonProperty("2")]
		public string localizedtitle {get; set;}

		[JsonProperty("3")]
		public string localizedcontent {get; set;}

		[JsonProperty("4")]
		public string imagename {get; set;}

		[JsonProperty("5")]
		public string url {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			// Only id needs a boxed int; the string casts accept null but throw on any non-string
			// value.
			id = (int)vals["id"];
			name = (string)vals["name"];
			localizedtitle = (string)vals["localizedtitle"];
			localizedcontent = (string)vals["localizedcontent"];
			imagename = (string)vals["imagename"];
			url = (string)vals["url"];
		}
	}
}
