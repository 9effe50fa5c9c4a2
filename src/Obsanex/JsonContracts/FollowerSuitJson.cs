/*
 * Holds one row naming a suit for a follower, with its four item ids, a sideeffects string and a
 * wardrobe index. Json.NET writes it under the keys "0" to "10", and Load fills it from a
 * name-keyed dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FollowerSuitJson
    {
        public FollowerSuitJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int suitid { get; set; }
        [JsonProperty("2")]
        public int followerid { get; set; }
        [JsonProperty("3")]
        public string name { get; set; }
        [JsonProperty("4")]
        public string localizedname { get; set; }
        /// <summary>
        /// The four item ids are separate fixed properties, so every row carries exactly four
        /// slots, and Load requires all four keys to be present.
        /// </summary>
        [JsonProperty("5")]
        public int itemid1 { get; set; }
        [JsonProperty("6")]
        public int itemid2 { get; set; }
        [JsonProperty("7")]
        public int itemid3 { get; set; }
        [JsonProperty("8")]
        public int itemid4 { get; set; }
        [JsonProperty("9")]
        public string sideeffects { get; set; }
        [JsonProperty("10")]
        public int wardrobeindex { get; set; }

        /// <summary>
        /// Fields are set in order, so an exception on a late key such as wardrobeindex leaves the
        /// object half filled with the earlier values.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            suitid = (int)vals["suitid"];
            followerid = (int)vals["followerid"];
            name = (string)vals["name"];
            localizedname = (string)vals["localizedname"];
            itemid1 = (int)vals["itemid1"];
            itemid2 = (int)vals["itemid2"];
            itemid3 = (int)vals["itemid3"];
            itemid4 = (int)vals["itemid4"];
            sideeffects = (string)vals["sideeffects"];
            wardrobeindex = (int)vals["wardrobeindex"];
        }
    }
}
