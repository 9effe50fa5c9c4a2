/*
 * Carries one boss definition, filled by Newtonsoft.Json from numbered keys or by Load from a
 * dictionary keyed by property name. Load unboxes ints and strings directly and reads the three
 * float fields through double.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
	[JsonObject(MemberSerialization.OptIn)]
	public class FamilyBossJson
	{
		public FamilyBossJson()
		{

		}

		[JsonProperty("0")]
		public int id {get; set;}

		[JsonProperty("1")]
		public int bossid {get; set;}

		[JsonProperty("2")]
		public string name {get; set;}

		[JsonProperty("3")]
		public string localizedname {get; set;}

		[JsonProperty("4")]
		public int type {get; set;}

		[JsonProperty("5")]
		public int attackfreq {get; set;}

		[JsonProperty("6")]
		public int baseatt {get; set;}

		[JsonProperty("7")]
		public int basedef {get; set;}

		[JsonProperty("8")]
		public int basestm {get; set;}

		[JsonProperty("9")]
		public int basicattgrpid {get; set;}

		[JsonProperty("10")]
		public int specattgrpid {get; set;}

		[JsonProperty("11")]
		public string weakness {get; set;}

		/// <summary>
		/// On the JSON path Newtonsoft.Json converts numbers to float directly; the double step is
		/// Load's alone.
		/// </summary>
		[JsonProperty("12")]
		public float flagscale {get; set;}

		[JsonProperty("13")]
		public float uiscale {get; set;}

		[JsonProperty("14")]
		public string camerapos {get; set;}

		[JsonProperty("15")]
		public float fighty {get; set;}

		public void Load(Dictionary<string, object> vals)
		{
			id = (int)vals["id"];
			bossid = (int)vals["bossid"];
			name = (string)vals["name"];
			localizedname = (string)vals["localizedname"];
			type = (int)vals["type"];
			attackfreq = (int)vals["attackfreq"];
			baseatt = (int)vals["baseatt"];
			basedef = (int)vals["basedef"];
			basestm = (int)vals["basestm"];
			basicattgrpid = (int)vals["basicattgrpid"];
			specattgrpid = (int)vals["specattgrpid"];
			// weakness and camerapos are kept as strings; no parsing happens here.
			weakness = (string)vals["weakness"];
			// The float fields must arrive as boxed double: unboxing a boxed int or float here
			// throws InvalidCastException. Convert.ToSingle then narrows the double, so 0.1
			// becomes the nearest float, about 0.100000001.
			flagscale = System.Convert.ToSingle((double)vals["flagscale"]);
			uiscale = System.Convert.ToSingle((double)vals["uiscale"]);
			camerapos = (string)vals["camerapos"];
			fighty = System.Convert.ToSingle((double)vals["fighty"]);
		}
	}
}
