/*
 * Holds one row of ten fields that links an itemid, a followerid, a suitid and a wardrobe index to
 * model, material, color and part-name strings and a usebodycolor flag. Json.NET writes it under
 * the keys "0" to "9", and Load fills it from a name-keyed dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FollowerItemDetailJson
    {
        public FollowerItemDetailJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int itemid { get; set; }
        [JsonProperty("2")]
        public int followerid { get; set; }
        [JsonProperty("3")]
        public int suitid { get; set; }
        [JsonProperty("4")]
        public int wardrobeindex { get; set; }
        [JsonProperty("5")]
        public string model { get; set; }
        [JsonProperty("6")]
        public string material { get; set; }
        [JsonProperty("7")]
        public string color { get; set; }
        [JsonProperty("8")]
        public string partname { get; set; }
        [JsonProperty("9")]
        public bool usebodycolor { get; set; }

        /// <summary>
        /// Keys are read in declaration order, and a missing key throws KeyNotFoundException,
        /// leaving the fields read before it already set; every int and the bool must be boxed as
        /// exactly that type.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            itemid = (int)vals["itemid"];
            followerid = (int)vals["followerid"];
            suitid = (int)vals["suitid"];
            wardrobeindex = (int)vals["wardrobeindex"];
            model = (string)vals["model"];
            material = (string)vals["material"];
            color = (string)vals["color"];
            partname = (string)vals["partname"];
            usebodycolor = (bool)vals["usebodycolor"];
        }
    }
}
