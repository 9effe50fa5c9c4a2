/*
 * Carries one quest row with a main type, a count and two reward id and amount pairs, filled from
 * numbered JSON keys or by Load from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class FamilyQuestJson
	{
		public FamilyQuestJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public int questid {get; set;}

		[JsonProperty("2")]
		public FamilyMainQuestType maintype {get; set;}

		[JsonProperty("3")]
		public int count {get; set;}

		[JsonProperty("4")]
		public int rewardid1 {get; set;}

		[JsonProperty("5")]
		public int rewardamount {get; set;}

		[JsonProperty("6")]
		public int rewardid2 {get; set;}

		[JsonProperty("7")]
		public int rewardamount2 {get; set;}

		[JsonProperty("8")]
		public string name {get; set;}

		[JsonProperty("9")]
		public string localizedtitle {get; set;}

		[JsonProperty("10")]
		public string localizedmessage {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			questid = (int)vals["questid"];
			// maintype is unboxed as int and cast to FamilyMainQuestType without checking that the
			// value is defined.
			maintype = (FamilyMainQuestType)(int)vals["maintype"];
			count = (int)vals["count"];
			// Reward pairs are plain ints here, unlike the string-typed reward fields in
			// AchievementJson; the dictionary must hold boxed ints for them.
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
