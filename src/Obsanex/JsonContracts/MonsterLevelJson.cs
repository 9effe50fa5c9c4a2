/*
 * Holds one level row with dustreq and candyreq integer counts. JSON uses keys "0" to "3", and
 * Load uses field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MonsterLevelJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int level { get; set; }
        [JsonProperty("2")]
        public int dustreq { get; set; }
        [JsonProperty("3")]
        public int candyreq { get; set; }

        /// <summary>
        /// Each value must be a boxed int; a missing key throws KeyNotFoundException.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            level = (int)vals["level"];
            dustreq = (int)vals["dustreq"];
            candyreq = (int)vals["candyreq"];
        }
    }
}
