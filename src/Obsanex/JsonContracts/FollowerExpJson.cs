/*
 * Holds an id, lv and exp triple, which Json.NET writes under the keys "0" to "2" and which Load
 * fills; its int unboxing needs each value to be boxed as exactly an int.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FollowerExpJson
    {
        public FollowerExpJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int lv { get; set; }
        [JsonProperty("2")]
        public int exp { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            lv = (int)vals["lv"];
            exp = (int)vals["exp"];
        }
    }
}
