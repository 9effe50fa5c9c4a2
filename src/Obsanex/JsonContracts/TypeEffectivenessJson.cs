/*
 * Holds one type row: name, localizedname, a gethiteffect string and eighteen float values, one
 * per att field from attnormal to attfairy. OptIn mode writes the twenty-two fields under keys "0"
 * to "21", and Load copies them from a dictionary keyed by field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TypeEffectivenessJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public string name { get; set; }
        [JsonProperty("2")]
        public string localizedname { get; set; }
        [JsonProperty("3")]
        public string gethiteffect { get; set; }
        /// <summary>
        /// The att values occupy keys "4" to "21" in the same order as the Load assignments, so
        /// attfire is key "9".
        /// </summary>
        [JsonProperty("4")]
        public float attnormal { get; set; }
        [JsonProperty("5")]
        public float attarmor { get; set; }
        [JsonProperty("6")]
        public float attholy { get; set; }
        [JsonProperty("7")]
        public float attwater { get; set; }
        [JsonProperty("8")]
        public float attice { get; set; }
        [JsonProperty("9")]
        public float attfire { get; set; }
        [JsonProperty("10")]
        public float attelectric { get; set; }
        [JsonProperty("11")]
        public float attground { get; set; }
        [JsonProperty("12")]
        public float attwind { get; set; }
        [JsonProperty("13")]
        public float attgold { get; set; }
        [JsonProperty("14")]
        public float attfight { get; set; }
        [JsonProperty("15")]
        public float attpoison { get; set; }
        [JsonProperty("16")]
        public float attsky { get; set; }
        [JsonProperty("17")]
        public float attghost { get; set; }
        [JsonProperty("18")]
        public float attdevil { get; set; }
        [JsonProperty("19")]
        public float attmagic { get; set; }
        [JsonProperty("20")]
        public float attdragon { get; set; }
        [JsonProperty("21")]
        public float attfairy { get; set; }

        /// <summary>
        /// Each att value must be a boxed double; a whole number boxed as an int, such as 2, throws
        /// InvalidCastException instead of becoming 2.0f.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            name = (string)vals["name"];
            localizedname = (string)vals["localizedname"];
            // gethiteffect is cast with (string), so a null value is stored as null rather than
            // rejected.
            gethiteffect = (string)vals["gethiteffect"];
            // Convert.ToSingle narrows double to float, so 0.1 becomes about 0.100000001, while
            // 0.5 and 2.0 stay exact.
            attnormal = System.Convert.ToSingle((double)vals["attnormal"]);
            attarmor = System.Convert.ToSingle((double)vals["attarmor"]);
            attholy = System.Convert.ToSingle((double)vals["attholy"]);
            attwater = System.Convert.ToSingle((double)vals["attwater"]);
            attice = System.Convert.ToSingle((double)vals["attice"]);
            attfire = System.Convert.ToSingle((double)vals["attfire"]);
            attelectric = System.Convert.ToSingle((double)vals["attelectric"]);
            attground = System.Convert.ToSingle((double)vals["attground"]);
            attwind = System.Convert.ToSingle((double)vals["attwind"]);
            attgold = System.Convert.ToSingle((double)vals["attgold"]);
            attfight = System.Convert.ToSingle((double)vals["attfight"]);
            attpoison = System.Convert.ToSingle((double)vals["attpoison"]);
            attsky = System.Convert.ToSingle((double)vals["attsky"]);
            attghost = System.Convert.ToSingle((double)vals["attghost"]);
            attdevil = System.Convert.ToSingle((double)vals["attdevil"]);
            attmagic = System.Convert.ToSingle((double)vals["attmagic"]);
            attdragon = System.Convert.ToSingle((double)vals["attdragon"]);
            // attfairy is set last, so an exception earlier in Load leaves it, and every field
            // after the failure, at its previous value.
            attfairy = System.Convert.ToSingle((double)vals["attfairy"]);
        }
    }
}
