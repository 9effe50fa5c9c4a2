/*
 * Carries one tutorial step row, set from numbered JSON keys or by Load from a dictionary keyed by
 * property name.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class TutorialJson
	{
		public TutorialJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public string name {get; set;}

		[JsonProperty("2")]
		public int tutorialid {get; set;}

		[JsonProperty("3")]
		public int step {get; set;}

		[JsonProperty("4")]
		public string animation {get; set;}

		[JsonProperty("5")]
		public string image {get; set;}

		[JsonProperty("6")]
		public string localizeddescript {get; set;}

		[JsonProperty("7")]
		public bool musttap {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			name = (string)vals["name"];
			tutorialid = (int)vals["tutorialid"];
			// tutorialid and step are separate ints; ordering by step is not done here.
			step = (int)vals["step"];
			animation = (string)vals["animation"];
			image = (string)vals["image"];
			localizeddescript = (string)vals["localizeddescript"];
			// musttap must be a boxed bool; a 0 or 1 boxed as int throws InvalidCastException.
			musttap = (bool)vals["musttap"];
		}
	}
}
