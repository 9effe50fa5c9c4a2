/*
 * Holds one limit skill row of integer and string fields. Newtonsoft.Json writes them under keys
 * "0" to "7", and Load copies them from a name-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LimitSkillJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int skillid { get; set; }
        [JsonProperty("2")]
        public string name { get; set; }
        [JsonProperty("3")]
        public int classid { get; set; }
        [JsonProperty("4")]
        public int level { get; set; }
        [JsonProperty("5")]
        public int value { get; set; }
        [JsonProperty("6")]
        public int duration { get; set; }
        [JsonProperty("7")]
        public int interval { get; set; }

        /// <summary>
        /// Every int value must be boxed as int; a boxed long such as 5L fails to unbox and throws
        /// InvalidCastException.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            skillid = (int)vals["skillid"];
            // A null name value is stored as null rather than rejected.
            name = (string)vals["name"];
            classid = (int)vals["classid"];
            level = (int)vals["level"];
            value = (int)vals["value"];
            duration = (int)vals["duration"];
            interval = (int)vals["interval"];
        }
    }
}
