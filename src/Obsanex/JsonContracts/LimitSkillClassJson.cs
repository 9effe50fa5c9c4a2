/*
 * Describes one limit skill class row with eleven fields. OptIn mode writes only the JsonProperty
 * members, so JSON uses keys "0" to "10". Load fills the same fields, in declaration order, from a
 * dictionary keyed by field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LimitSkillClassJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int classid { get; set; }
        [JsonProperty("2")]
        public string name { get; set; }
        [JsonProperty("3")]
        public string localizedname { get; set; }
        [JsonProperty("4")]
        public LimitSkillType skilltype { get; set; }
        [JsonProperty("5")]
        public bool absolute { get; set; }
        [JsonProperty("6")]
        public int cost { get; set; }
        [JsonProperty("7")]
        public string animeffect { get; set; }
        [JsonProperty("8")]
        public bool targetself { get; set; }
        [JsonProperty("9")]
        public string hiteffect { get; set; }
        [JsonProperty("10")]
        public string description { get; set; }

        /// <summary>
        /// Each key must exist and each value must be boxed as the exact cast type. Otherwise
        /// KeyNotFoundException or InvalidCastException stops the copy, and the fields before it
        /// are already overwritten.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            classid = (int)vals["classid"];
            name = (string)vals["name"];
            localizedname = (string)vals["localizedname"];
            // Unboxes an int and converts it with no range check, so 99 yields (LimitSkillType)99
            // even if no member has that value.
            skilltype = (LimitSkillType)(int)vals["skilltype"];
            absolute = (bool)vals["absolute"];
            cost = (int)vals["cost"];
            animeffect = (string)vals["animeffect"];
            targetself = (bool)vals["targetself"];
            hiteffect = (string)vals["hiteffect"];
            description = (string)vals["description"];
        }
    }
}
