/*
 * Holds one row pairing a level with a float multiplier. Newtonsoft.Json fills it from keys "0" to
 * "2", and Load copies it from a dictionary keyed by field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CPMultiplierJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int level { get; set; }
        [JsonProperty("2")]
        public float multiplier { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            level = (int)vals["level"];
            // The value must be a boxed double; narrowing it to float may round it.
            multiplier = System.Convert.ToSingle((double)vals["multiplier"]);
        }
    }
}
