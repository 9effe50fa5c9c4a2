/*
 * Holds one row that ties a rank to two lucky-pick amounts, luckypickamt and loseluckypickamt, and
 * to mail header and description strings. Json.NET writes it under the keys "0" to "6", and Load
 * fills it from a name-keyed dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WorldBossRewardJson
    {
        public WorldBossRewardJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string name { get; set; }
        [JsonProperty("2")]
        public int rank { get; set; }
        [JsonProperty("3")]
        public int luckypickamt { get; set; }
        [JsonProperty("4")]
        public int loseluckypickamt { get; set; }
        [JsonProperty("5")]
        public string mailheader { get; set; }
        [JsonProperty("6")]
        public string maildescript { get; set; }

        /// <summary>
        /// Every key must exist; the three ints must be boxed as int, and the strings may be null,
        /// in which case they are stored as null.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            name = (string)vals["name"];
            rank = (int)vals["rank"];
            luckypickamt = (int)vals["luckypickamt"];
            loseluckypickamt = (int)vals["loseluckypickamt"];
            mailheader = (string)vals["mailheader"];
            maildescript = (string)vals["maildescript"];
        }
    }
}
