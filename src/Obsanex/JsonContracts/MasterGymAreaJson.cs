/*
 * Holds one gym area row linking name and subareaname to the country, areagym and subareagym
 * numbers. It is serialized under keys "0" to "6" and loaded by Load from field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MasterGymAreaJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string pubcode { get; set; }
        [JsonProperty("2")]
        public int country { get; set; }
        [JsonProperty("3")]
        public string name { get; set; }
        [JsonProperty("4")]
        public string subareaname { get; set; }
        [JsonProperty("5")]
        public int areagym { get; set; }
        [JsonProperty("6")]
        public int subareagym { get; set; }

        /// <summary>
        /// Keys are looked up by field name, not by the numeric JSON keys, so a dictionary holding
        /// "0" instead of "id" throws KeyNotFoundException.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            pubcode = (string)vals["pubcode"];
            country = (int)vals["country"];
            name = (string)vals["name"];
            subareaname = (string)vals["subareaname"];
            areagym = (int)vals["areagym"];
            subareagym = (int)vals["subareagym"];
        }
    }
}
