/*
 * Holds one catch-rate row keyed by id and lvratetype. Newtonsoft.Json fills it from keys "0" to
 * "2", while Load copies it from a dictionary keyed by field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CatchRateJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string lvratetype { get; set; }
        [JsonProperty("2")]
        public float catchrate { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            lvratetype = (string)vals["lvratetype"];
            // Only a boxed double unboxes here; a boxed float or int throws InvalidCastException.
            catchrate = System.Convert.ToSingle((double)vals["catchrate"]);
        }
    }
}
