/*
 * Maps an id and groupid to one effectname string, so several rows sharing a groupid can list
 * several effects. JSON keys are "0" to "2".
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MonsterSkillEffectsJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int groupid { get; set; }
        [JsonProperty("2")]
        public string effectname { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            groupid = (int)vals["groupid"];
            effectname = (string)vals["effectname"];
        }
    }
}
