/*
 * Holds one item row. With opt-in serialization, Json.NET writes and reads only the properties
 * marked JsonProperty, under the short keys "0" to "14". Load fills the same properties from a
 * dictionary keyed by the property names instead.
 */
using System.Collections.Generic;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
	public class ItemJson
	{
		[Newtonsoft.Json.JsonProperty("0")]
		public int id { get; set; }

		[Newtonsoft.Json.JsonProperty("1")]
		public int itemid { get; set; }

		[Newtonsoft.Json.JsonProperty("2")]
		public int status1 { get; set; }

		[Newtonsoft.Json.JsonProperty("3")]
		public ItemType itemtype { get; set; }

		[Newtonsoft.Json.JsonProperty("4")]
		public string name { get; set; }

		[Newtonsoft.Json.JsonProperty("5")]
		public string localizedname { get; set; }

		[Newtonsoft.Json.JsonProperty("6")]
		public string localizeddescription { get; set; }

		[Newtonsoft.Json.JsonProperty("7")]
		public string longdescript { get; set; }

		[Newtonsoft.Json.JsonProperty("8")]
		public int reqlevel { get; set; }

		[Newtonsoft.Json.JsonProperty("9")]
		public string iconpath { get; set; }

		[Newtonsoft.Json.JsonProperty("10")]
		public bool bagusable { get; set; }

		[Newtonsoft.Json.JsonProperty("11")]
		public bool catchusable { get; set; }

		[Newtonsoft.Json.JsonProperty("12")]
		public bool worldbossusable { get; set; }

		[Newtonsoft.Json.JsonProperty("13")]
		public bool discardable { get; set; }

		[Newtonsoft.Json.JsonProperty("14")]
		public bool bagcountable { get; set; }

		/// <summary>
		/// Each cast unboxes, so a missing key throws KeyNotFoundException and a value boxed as
		/// another type (a long for an int field, say) throws InvalidCastException. Properties set
		/// before the failure keep their new values.
		/// </summary>
		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			itemid = (int)vals["itemid"];
			status1 = (int)vals["status1"];
			// The value is unboxed as int and then converted to ItemType, so a number with no
			// named member is kept as it is.
			itemtype = (ItemType)(int)vals["itemtype"];
			name = (string)vals["name"];
			localizedname = (string)vals["localizedname"];
			localizeddescription = (string)vals["localizeddescription"];
			longdescript = (string)vals["longdescript"];
			reqlevel = (int)vals["reqlevel"];
			iconpath = (string)vals["iconpath"];
			bagusable = (bool)vals["bagusable"];
			catchusable = (bool)vals["catchusable"];
			worldbossusable = (bool)vals["worldbossusable"];
			discardable = (bool)vals["discardable"];
			bagcountable = (bool)vals["bagcountable"];
		}
	}
}
