/*
 * Holds one row of thirteen fields: a heroid, names, the ints attackfreq, attack and hp, attack
 * group ids, a catchbosscount, another string field, a float uiscale and a camerapos string.
 * Json.NET writes it under the keys "0" to "12", and Load fills it from a name-keyed dictionary in
 * declaration order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WorldBossStatsJson
    {
        public WorldBossStatsJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int heroid { get; set; }
        [JsonProperty("2")]
        public string name { get; set; }
        [JsonProperty("3")]
        public string localizedname { get; set; }
        [JsonProperty("4")]
        public int attackfreq { get; set; }
        [JsonProperty("5")]
        public int attack { get; set; }
        [JsonProperty("6")]
        public int hp { get; set; }
        [JsonProperty("7")]
        public int basicattgrpid { get; set; }
        /// <summary>
        /// specattgrpids is kept as one string while basicattgrpid is a single int, and nothing
        /// here splits the string into ids.
        /// </summary>
        [JsonProperty("8")]
        public string specattgrpids { get; set; }
        [JsonProperty("9")]
        public int catchbosscount { get; set; }
        [JsonProperty("10")]
        public string weakness { get; set; }
        [JsonProperty("11")]
        public float uiscale { get; set; }
        [JsonProperty("12")]
        public string camerapos { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            heroid = (int)vals["heroid"];
            name = (string)vals["name"];
            localizedname = (string)vals["localizedname"];
            attackfreq = (int)vals["attackfreq"];
            attack = (int)vals["attack"];
            hp = (int)vals["hp"];
            basicattgrpid = (int)vals["basicattgrpid"];
            specattgrpids = (string)vals["specattgrpids"];
            catchbosscount = (int)vals["catchbosscount"];
            weakness = (string)vals["weakness"];
            // uiscale needs a boxed double in the dictionary; a whole number stored as a boxed
            // int, such as 1, throws InvalidCastException instead of becoming 1.0f.
            uiscale = Convert.ToSingle((double)vals["uiscale"]);
            camerapos = (string)vals["camerapos"];
        }
    }
}
