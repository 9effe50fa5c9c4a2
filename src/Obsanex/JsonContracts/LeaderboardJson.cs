/*
 * Holds one row of eleven fields: a type, names and localized strings, an int lborder, and the
 * strings kind, image, field, action and comparefield. Json.NET writes it under the keys "0" to
 * "10", and Load copies it from a name-keyed dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    /// <summary>
    /// Keys are positional numbers, so the JSON name of a property is its index and not its C#
    /// name; reassigning the numbers changes the wire format.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LeaderboardJson
    {
        public LeaderboardJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int type { get; set; }
        [JsonProperty("2")]
        public string name { get; set; }
        [JsonProperty("3")]
        public string localizedname { get; set; }
        [JsonProperty("4")]
        public string localizeddescript { get; set; }
        [JsonProperty("5")]
        public int lborder { get; set; }
        [JsonProperty("6")]
        public string kind { get; set; }
        [JsonProperty("7")]
        public string image { get; set; }
        [JsonProperty("8")]
        public string field { get; set; }
        [JsonProperty("9")]
        public string action { get; set; }
        [JsonProperty("10")]
        public string comparefield { get; set; }

        /// <summary>
        /// type and lborder must be boxed ints, and every string key must exist, though its value
        /// may be null.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            type = (int)vals["type"];
            name = (string)vals["name"];
            localizedname = (string)vals["localizedname"];
            localizeddescript = (string)vals["localizeddescript"];
            lborder = (int)vals["lborder"];
            kind = (string)vals["kind"];
            image = (string)vals["image"];
            field = (string)vals["field"];
            action = (string)vals["action"];
            comparefield = (string)vals["comparefield"];
        }
    }
}
