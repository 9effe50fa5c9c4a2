/*
 * Carries one reward row with a credit requirement, three item id and amount pairs and event start
 * and end strings, filled from numbered JSON keys or by Load from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ShopRewardJson
	{
		public ShopRewardJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public int rewardid {get; set;}

		[JsonProperty("2")]
		public string name {get; set;}

		[JsonProperty("3")]
		public int creditreq {get; set;}

		[JsonProperty("4")]
		public int itemid1 {get; set;}

		[JsonProperty("5")]
		public int rewardamount1 {get; set;}

		[JsonProperty("6")]
		public int itemid2 {get; set;}

		[JsonProperty("7")]
		public int rewardamount2 {get; set;}

		[JsonProperty("8")]
		public int itemid3 {get; set;}

		[JsonProperty("9")]
		public int rewardamount3 {get; set;}

		[JsonProperty("10")]
		public string eventstart {get; set;}

		[JsonProperty("11")]
		public string eventend {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			rewardid = (int)vals["rewardid"];
			name = (string)vals["name"];
			creditreq = (int)vals["creditreq"];
			// Each item id is paired with the amount that follows it, all unboxed as int.
			itemid1 = (int)vals["itemid1"];
			rewardamount1 = (int)vals["rewardamount1"];
			itemid2 = (int)vals["itemid2"];
			rewardamount2 = (int)vals["rewardamount2"];
			itemid3 = (int)vals["itemid3"];
			rewardamount3 = (int)vals["rewardamount3"];
			// eventstart and eventend are copied as strings; no date parsing or ordering check
			// happens here.
			eventstart = (string)vals["eventstart"];
			eventend = (string)vals["eventend"];
		}
	}
}
