/*
 * Carries one level row of integer limits and requirements, set by Newtonsoft.Json from numbered
 * keys or by Load from a dictionary keyed by property name.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class FamilyLevelJson
	{
		public FamilyLevelJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string name {get; set;}

		[JsonProperty("2")]
		public int level {get; set;}

		[JsonProperty("3")]
		public int reqfamenergy {get; set;}

		[JsonProperty("4")]
		public int crystallimit {get; set;}

		[JsonProperty("5")]
		public int memberlimit {get; set;}

		[JsonProperty("6")]
		public int flagplantlimit {get; set;}

		[JsonProperty("7")]
		public int radius {get; set;}

		[JsonProperty("8")]
		public int destructlimit {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			// All fields but name are unboxed as int; a value boxed as long, as some JSON readers
			// produce for integers, throws InvalidCastException and leaves the earlier fields
			// already set.
			id = (int)vals["id"];
			name = (string)vals["name"];
			level = (int)vals["level"];
			reqfamenergy = (int)vals["reqfamenergy"];
			crystallimit = (int)vals["crystallimit"];
			memberlimit = (int)vals["memberlimit"];
			flagplantlimit = (int)vals["flagplantlimit"];
			radius = (int)vals["radius"];
			destructlimit = (int)vals["destructlimit"];
		}
	}
}
