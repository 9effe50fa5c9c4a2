/*
 * Holds one hatch row pairing itemid with monsterid and an integer probability. It uses keys "0"
 * to "3" for JSON and field names for Load.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MonsterHatchListJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int itemid { get; set; }
        [JsonProperty("2")]
        public int monsterid { get; set; }
        [JsonProperty("3")]
        public int probability { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            itemid = (int)vals["itemid"];
            monsterid = (int)vals["monsterid"];
            // A boxed double such as 0.5 throws here, because only a boxed int unboxes.
            probability = (int)vals["probability"];
        }
    }
}
