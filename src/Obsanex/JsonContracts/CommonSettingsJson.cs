/*
 * Holds one id, name and value settings row, which Json.NET writes under the short keys "0" to "2"
 * and which Load fills from a dictionary keyed by the full property names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommonSettingsJson
    {
        public CommonSettingsJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string name { get; set; }
        [JsonProperty("2")]
        public string value { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            name = (string)vals["name"];
            value = (string)vals["value"];
        }
    }
}
