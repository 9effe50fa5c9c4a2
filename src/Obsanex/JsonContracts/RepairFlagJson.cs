/*
 * Holds one row with a name, a type and the ints hp, contribution and cost, which Json.NET writes
 * under the keys "0" to "5" and which Load fills from a name-keyed dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RepairFlagJson
    {
        public RepairFlagJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string name { get; set; }
        [JsonProperty("2")]
        public int type { get; set; }
        [JsonProperty("3")]
        public int hp { get; set; }
        [JsonProperty("4")]
        public int contribution { get; set; }
        [JsonProperty("5")]
        public int cost { get; set; }

        /// <summary>
        /// All five int keys are unboxed directly, so a value stored as a long, a short or a string
        /// throws InvalidCastException instead of being converted.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            name = (string)vals["name"];
            type = (int)vals["type"];
            hp = (int)vals["hp"];
            contribution = (int)vals["contribution"];
            cost = (int)vals["cost"];
        }
    }
}
