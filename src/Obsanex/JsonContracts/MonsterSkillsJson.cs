/*
 * Holds one monster skill row with names, damage, criticalrate, energy, displaytime, fxgrpid and
 * an aoe flag. It is written under keys "0" to "11" and copied by Load from field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MonsterSkillsJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string type { get; set; }
        [JsonProperty("2")]
        public int propertyid { get; set; }
        [JsonProperty("3")]
        public string originalname { get; set; }
        [JsonProperty("4")]
        public string name { get; set; }
        [JsonProperty("5")]
        public string localizedname { get; set; }
        [JsonProperty("6")]
        public int damage { get; set; }
        [JsonProperty("7")]
        public float criticalrate { get; set; }
        [JsonProperty("8")]
        public int energy { get; set; }
        [JsonProperty("9")]
        public int displaytime { get; set; }
        [JsonProperty("10")]
        public int fxgrpid { get; set; }
        [JsonProperty("11")]
        public bool aoe { get; set; }

        /// <summary>
        /// Fields are set in declaration order, so the first missing key or mismatched boxed type
        /// throws with the earlier fields already changed.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            type = (string)vals["type"];
            propertyid = (int)vals["propertyid"];
            originalname = (string)vals["originalname"];
            name = (string)vals["name"];
            localizedname = (string)vals["localizedname"];
            damage = (int)vals["damage"];
            // criticalrate is the only float, so it is the only field read as a boxed double;
            // 0.25, for example, is stored exactly as 0.25f.
            criticalrate = System.Convert.ToSingle((double)vals["criticalrate"]);
            energy = (int)vals["energy"];
            displaytime = (int)vals["displaytime"];
            fxgrpid = (int)vals["fxgrpid"];
            // aoe needs a boxed bool; a boxed int such as 1 throws.
            aoe = (bool)vals["aoe"];
        }
    }
}
