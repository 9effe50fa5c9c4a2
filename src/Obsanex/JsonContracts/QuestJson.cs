/*
 * Carries one quest row like FamilyQuestJson but with an extra subtype, so its numbered keys shift
 * by one from key 3 onward; filled by Newtonsoft.Json or by Load from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class QuestJson
	{
		public QuestJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public int questid {get; set;}

		[JsonProperty("2")]
		public MainQuestType maintype {get; set;}

		/// <summary>
		/// subtype is a plain int, not an enum, and is not checked against maintype.
		/// </summary>
		[JsonProperty("3")]
		public int subtype {get; set;}

		[JsonProperty("4")]
		public int count {get; set;}

		[JsonProperty("5")]
		public int rewardid1 {get; set;}

		[JsonProperty("6")]
		public int rewardamount {get; set;}

		[JsonProperty("7")]
		public int rewardid2 {get; set;}

		[JsonProperty("8")]
		public int rewardamount2 {get; set;}

		[JsonProperty("9")]
		public string name {get; set;}

		[JsonProperty("10")]
		public string localizedtitle {get; set;}

		[JsonProperty("11")]
		public string localizedmessage {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			// The first missing key or mistyped value throws, with earlier fields already
			// assigned.
			id = (int)vals["id"];
			questid = (int)vals["questid"];
			// Unboxed as int and cast to MainQuestType with no defined-value check.
			maintype = (MainQuestType)(int)vals["maintype"];
			subtype = (int)vals["subtype"];
			count = (int)vals["count"];
			rewardid1 = (int)vals["rewardid1"];
			rewardamount = (int)vals["rewardamount"];
			rewardid2 = (int)vals["rewardid2"];
			rewardamount2 = (int)vals["rewardamount2"];
			name = (string)vals["name"];
			localizedtitle = (string)vals["localizedtitle"];
			localizedmessage = (string)vals["localizedmessage"];
		}
	}
}
