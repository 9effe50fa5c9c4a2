/*
 * Holds one lucky-pick group row. Json.NET serializes only the marked properties, under keys "0"
 * to "6", and Load fills them from a dictionary keyed by property name.
 */
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
	[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
	public class LuckyPickGroupJson
	{
		[Newtonsoft.Json.JsonProperty("0")]
		public int id { get; set; }

		[Newtonsoft.Json.JsonProperty("1")]
		public string groupid { get; set; }

		[Newtonsoft.Json.JsonProperty("2")]
		public string name { get; set; }

		[Newtonsoft.Json.JsonProperty("3")]
		public int heroivgrp { get; set; }

		[Newtonsoft.Json.JsonProperty("4")]
		public int itemid { get; set; }

		[Newtonsoft.Json.JsonProperty("5")]
		public int num { get; set; }

		[Newtonsoft.Json.JsonProperty("6")]
		public int weight { get; set; }

		/// <summary>
		/// A missing key, or a value boxed as a different type, throws and leaves the earlier
		/// properties already set.
		/// </summary>
		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			groupid = (string)vals["groupid"];
			name = (string)vals["name"];
			heroivgrp = (int)vals["heroivgrp"];
			itemid = (int)vals["itemid"];
			num = (int)vals["num"];
			weight = (int)vals["weight"];
		}
	}
}
