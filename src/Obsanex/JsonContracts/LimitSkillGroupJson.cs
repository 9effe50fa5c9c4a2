/*
 * Holds one limit skill group row whose skills are kept as a single string. Newtonsoft.Json uses
 * keys "0" to "2", and Load uses the field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LimitSkillGroupJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string name { get; set; }
        [JsonProperty("2")]
        public string skills { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            name = (string)vals["name"];
            skills = (string)vals["skills"];
        }
    }
}
