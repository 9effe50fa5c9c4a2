/*
 * Carries one avatar part entry, deserialized from numbered JSON keys or copied by Load from a
 * dictionary keyed by property name.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class AvatarJson
	{
		public AvatarJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public PartType parttype {get; set;}

		[JsonProperty("2")]
		public AvatarGender gendertype {get; set;}

		[JsonProperty("3")]
		public string colorname {get; set;}

		[JsonProperty("4")]
		public int colorid {get; set;}

		[JsonProperty("5")]
		public string path {get; set;}

		[JsonProperty("6")]
		public string iconcolor {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			// Both enums are unboxed as int and cast without a defined-value check, so an unknown
			// number reaches parttype or gendertype as is.
			parttype = (PartType)(int)vals["parttype"];
			gendertype = (AvatarGender)(int)vals["gendertype"];
			colorname = (string)vals["colorname"];
			colorid = (int)vals["colorid"];
			path = (string)vals["path"];
			iconcolor = (string)vals["iconcolor"];
		}
	}
}
