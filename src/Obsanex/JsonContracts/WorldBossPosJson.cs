/*
 * Holds one row with a name, an enterid and a latlong string, which Json.NET writes under the keys
 * "0" to "3" and which Load fills from a name-keyed dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WorldBossPosJson
    {
        public WorldBossPosJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string name { get; set; }
        [JsonProperty("2")]
        public int enterid { get; set; }
        /// <summary>
        /// latlong stays a single string, and nothing here splits or parses it.
        /// </summary>
        [JsonProperty("3")]
        public string latlong { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            name = (string)vals["name"];
            enterid = (int)vals["enterid"];
            latlong = (string)vals["latlong"];
        }
    }
}
