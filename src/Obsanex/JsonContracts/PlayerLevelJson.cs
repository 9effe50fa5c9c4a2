/*
 * Holds one player level row: level, exp, name and eight rewardid/rewardcount pairs numbered 1 to
 * 8. Newtonsoft.Json writes the twenty fields under keys "0" to "19", and Load reads them from a
 * dictionary keyed by field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayerLevelJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int level { get; set; }
        [JsonProperty("2")]
        public int exp { get; set; }
        [JsonProperty("3")]
        public string name { get; set; }
        /// <summary>
        /// Each pair sits at consecutive keys, with the id at an even key from 4 to 18 and the
        /// count at the odd key after it, so pair 3 uses "8" and "9".
        /// </summary>
        [JsonProperty("4")]
        public int rewardid1 { get; set; }
        [JsonProperty("5")]
        public int rewardcount1 { get; set; }
        [JsonProperty("6")]
        public int rewardid2 { get; set; }
        [JsonProperty("7")]
        public int rewardcount2 { get; set; }
        [JsonProperty("8")]
        public int rewardid3 { get; set; }
        [JsonProperty("9")]
        public int rewardcount3 { get; set; }
        [JsonProperty("10")]
        public int rewardid4 { get; set; }
        [JsonProperty("11")]
        public int rewardcount4 { get; set; }
        [JsonProperty("12")]
        public int rewardid5 { get; set; }
        [JsonProperty("13")]
        public int rewardcount5 { get; set; }
        [JsonProperty("14")]
        public int rewardid6 { get; set; }
        [JsonProperty("15")]
        public int rewardcount6 { get; set; }
        [JsonProperty("16")]
        public int rewardid7 { get; set; }
        [JsonProperty("17")]
        public int rewardcount7 { get; set; }
        [JsonProperty("18")]
        public int rewardid8 { get; set; }
        [JsonProperty("19")]
        public int rewardcount8 { get; set; }

        /// <summary>
        /// All nineteen int fields must arrive boxed as int, and name as a string. Every key is
        /// required, so a row with fewer rewards still needs every rewardidN and rewardcountN key
        /// present.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            level = (int)vals["level"];
            exp = (int)vals["exp"];
            name = (string)vals["name"];
            // Pairs are copied one after another, so if rewardcount5 is missing, pairs 1 to 4 and
            // rewardid5 are already set when KeyNotFoundException is thrown.
            rewardid1 = (int)vals["rewardid1"];
            rewardcount1 = (int)vals["rewardcount1"];
            rewardid2 = (int)vals["rewardid2"];
            rewardcount2 = (int)vals["rewardcount2"];
            rewardid3 = (int)vals["rewardid3"];
            rewardcount3 = (int)vals["rewardcount3"];
            rewardid4 = (int)vals["rewardid4"];
            rewardcount4 = (int)vals["rewardcount4"];
            rewardid5 = (int)vals["rewardid5"];
            rewardcount5 = (int)vals["rewardcount5"];
            rewardid6 = (int)vals["rewardid6"];
            rewardcount6 = (int)vals["rewardcount6"];
            rewardid7 = (int)vals["rewardid7"];
            rewardcount7 = (int)vals["rewardcount7"];
            rewardid8 = (int)vals["rewardid8"];
            rewardcount8 = (int)vals["rewardcount8"];
        }
    }
}
