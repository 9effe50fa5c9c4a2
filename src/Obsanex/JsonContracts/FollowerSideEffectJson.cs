/*
 * Holds one row with a typeid, a name, an lvinterval, an lvvalue, a unit and a description, which
 * Json.NET writes under the keys "0" to "6" and which Load fills from a name-keyed dictionary.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FollowerSideEffectJson
    {
        public FollowerSideEffectJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int typeid { get; set; }
        [JsonProperty("2")]
        public string name { get; set; }
        [JsonProperty("3")]
        public int lvinterval { get; set; }
        [JsonProperty("4")]
        public float lvvalue { get; set; }
        [JsonProperty("5")]
        public int unit { get; set; }
        [JsonProperty("6")]
        public string description { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            typeid = (int)vals["typeid"];
            name = (string)vals["name"];
            lvinterval = (int)vals["lvinterval"];
            // lvvalue must arrive as a boxed double; it is narrowed to float, so 1.1 is stored as
            // about 1.10000002.
            lvvalue = Convert.ToSingle((double)vals["lvvalue"]);
            unit = (int)vals["unit"];
            description = (string)vals["description"];
        }
    }
}
