/*
 * Holds one row that pairs a damage value with a luckypickamt and with mail header and description
 * strings. Json.NET writes it under the keys "0" to "4", and Load fills it from a name-keyed
 * dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WorldBossRewardDamageJson
    {
        public WorldBossRewardDamageJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int damage { get; set; }
        [JsonProperty("2")]
        public int luckypickamt { get; set; }
        [JsonProperty("3")]
        public string mailheader { get; set; }
        [JsonProperty("4")]
        public string maildescript { get; set; }

        /// <summary>
        /// Load needs all five keys, and damage and luckypickamt must be boxed ints; a damage value
        /// held as a boxed long, even a small one, fails the cast.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            damage = (int)vals["damage"];
            luckypickamt = (int)vals["luckypickamt"];
            mailheader = (string)vals["mailheader"];
            maildescript = (string)vals["maildescript"];
        }
    }
}
