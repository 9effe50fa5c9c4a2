/*
 * Holds one stick row with an int stickid and six strings, with number stored as text rather than
 * an integer. JSON keys run "0" to "7".
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MonsterStickJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string sticktype { get; set; }
        [JsonProperty("2")]
        public int stickid { get; set; }
        [JsonProperty("3")]
        public string number { get; set; }
        [JsonProperty("4")]
        public string title { get; set; }
        [JsonProperty("5")]
        public string squence { get; set; }
        [JsonProperty("6")]
        public string comment { get; set; }
        [JsonProperty("7")]
        public string poetry { get; set; }

        /// <summary>
        /// Only id and stickid are unboxed as int. The six string casts keep null, while a
        /// non-string value throws InvalidCastException.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            sticktype = (string)vals["sticktype"];
            stickid = (int)vals["stickid"];
            number = (string)vals["number"];
            title = (string)vals["title"];
            // The key "squence" is read exactly as spelled, so source dictionaries must use it.
            squence = (string)vals["squence"];
            comment = (string)vals["comment"];
            poetry = (string)vals["poetry"];
        }
    }
}
