/*
 * Holds one lucky-pick row with ten group text fields and a display-items text. Json.NET
 * serializes only the marked properties, under keys "0" to "13", and Load fills the same
 * properties from a dictionary keyed by property name.
 */
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
	[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
	public class LuckyPickJson
	{
		[Newtonsoft.Json.JsonProperty("0")]
		public int id { get; set; }

		[Newtonsoft.Json.JsonProperty("1")]
		public int luckypickid { get; set; }

		[Newtonsoft.Json.JsonProperty("2")]
		public string name { get; set; }

		[Newtonsoft.Json.JsonProperty("3")]
		public string group1 { get; set; }

		[Newtonsoft.Json.JsonProperty("4")]
		public string group2 { get; set; }

		[Newtonsoft.Json.JsonProperty("5")]
		public string group3 { get; set; }

		[Newtonsoft.Json.JsonProperty("6")]
		public string group4 { get; set; }

		[Newtonsoft.Json.JsonProperty("7")]
		public string group5 { get; set; }

		[Newtonsoft.Json.JsonProperty("8")]
		public string group6 { get; set; }

		[Newtonsoft.Json.JsonProperty("9")]
		public string group7 { get; set; }

		[Newtonsoft.Json.JsonProperty("10")]
		public string group8 { get; set; }

		[Newtonsoft.Json.JsonProperty("11")]
		public string group9 { get; set; }

		[Newtonsoft.Json.JsonProperty("12")]
		public string group10 { get; set; }

		[Newtonsoft.Json.JsonProperty("13")]
		public string displayitems { get; set; }

		/// <summary>
		/// Every key from id to displayitems must be present. A missing one throws
		/// KeyNotFoundException, and an int value boxed as another numeric type throws
		/// InvalidCastException.
		/// </summary>
		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			luckypickid = (int)vals["luckypickid"];
			name = (string)vals["name"];
			// A string cast accepts null, so empty group slots can be passed in as null.
			group1 = (string)vals["group1"];
			group2 = (string)vals["group2"];
			group3 = (string)vals["group3"];
			group4 = (string)vals["group4"];
			group5 = (string)vals["group5"];
			group6 = (string)vals["group6"];
			group7 = (string)vals["group7"];
			group8 = (string)vals["group8"];
			group9 = (string)vals["group9"];
			group10 = (string)vals["group10"];
			displayitems = (string)vals["displayitems"];
		}
	}
}
