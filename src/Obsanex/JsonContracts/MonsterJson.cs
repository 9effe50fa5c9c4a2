/*
 * Holds one monster row of forty-one fields covering identity, evolution cost, rarity, catch and
 * flee rates, base stats, types, skill group ids, camera and gym display values, and stick data.
 * OptIn mode writes only the JsonProperty members, so JSON carries keys "0" to "40" in declaration
 * order. Load copies the same fields from a dictionary keyed by field names. The two input paths
 * therefore use different key sets, and both must be updated together when a field is added.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Zallevex.Common;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MonsterJson
    {
        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int heroid { get; set; }
        [JsonProperty("2")]
        public int indexnum { get; set; }
        [JsonProperty("3")]
        public string name { get; set; }
        [JsonProperty("4")]
        public string localizedname { get; set; }
        [JsonProperty("5")]
        public int evolveitemid { get; set; }
        [JsonProperty("6")]
        public int evolveitemcount { get; set; }
        [JsonProperty("7")]
        public int evolvedustcount { get; set; }
        /// <summary>
        /// Unlike heroid, this is a string, so Load needs a boxed string here and an int value
        /// throws InvalidCastException.
        /// </summary>
        [JsonProperty("8")]
        public string evolvedheroid { get; set; }
        [JsonProperty("9")]
        public MonsterRarity rarity { get; set; }
        [JsonProperty("10")]
        public float catchrate { get; set; }
        [JsonProperty("11")]
        public float fleerate { get; set; }
        [JsonProperty("12")]
        public int attackfreq { get; set; }
        [JsonProperty("13")]
        public int baseatt { get; set; }
        [JsonProperty("14")]
        public int basedef { get; set; }
        [JsonProperty("15")]
        public int basestm { get; set; }
        [JsonProperty("16")]
        public int type1 { get; set; }
        [JsonProperty("17")]
        public int type2 { get; set; }
        [JsonProperty("18")]
        public bool flying { get; set; }
        /// <summary>
        /// The three group ids at keys "19" to "21" are strings cast with (string), so a null value
        /// is kept as null.
        /// </summary>
        [JsonProperty("19")]
        public string basicattgrpid { get; set; }
        [JsonProperty("20")]
        public string specattgrpid { get; set; }
        [JsonProperty("21")]
        public string limitskillgrpid { get; set; }
        [JsonProperty("22")]
        public int limitskillexp { get; set; }
        [JsonProperty("23")]
        public MonsterSize monstersize { get; set; }
        [JsonProperty("24")]
        public string dexentry { get; set; }
        [JsonProperty("25")]
        public string dexanim1 { get; set; }
        [JsonProperty("26")]
        public string dexanim2 { get; set; }
        [JsonProperty("27")]
        public string camerapos { get; set; }
        [JsonProperty("28")]
        public float cameraangle { get; set; }
        [JsonProperty("29")]
        public float camerascale { get; set; }
        [JsonProperty("30")]
        public int heroclass { get; set; }
        [JsonProperty("31")]
        public float gymscale { get; set; }
        [JsonProperty("32")]
        public float gymy { get; set; }
        [JsonProperty("33")]
        public int talktextid { get; set; }
        [JsonProperty("34")]
        public string sticktype { get; set; }
        [JsonProperty("35")]
        public int stickchance { get; set; }
        [JsonProperty("36")]
        public float targetscale { get; set; }
        [JsonProperty("37")]
        public float targetzpos { get; set; }
        [JsonProperty("38")]
        public string catchplacement { get; set; }
        [JsonProperty("39")]
        public string catchscene { get; set; }
        [JsonProperty("40")]
        public bool worldboss { get; set; }

        /// <summary>
        /// Runs forty-one lookups in declaration order. A missing key or a value boxed as another
        /// type throws, and every field before it on this instance is already overwritten.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            heroid = (int)vals["heroid"];
            indexnum = (int)vals["indexnum"];
            name = (string)vals["name"];
            localizedname = (string)vals["localizedname"];
            evolveitemid = (int)vals["evolveitemid"];
            evolveitemcount = (int)vals["evolveitemcount"];
            evolvedustcount = (int)vals["evolvedustcount"];
            evolvedheroid = (string)vals["evolvedheroid"];
            // The enum casts unbox an int first, so a boxed long throws. Any int, such as 12, is
            // accepted even if no MonsterRarity member has that value.
            rarity = (MonsterRarity)(int)vals["rarity"];
            // Every float field is read as a boxed double and narrowed, so a double 0.1 is stored
            // as the nearest float, about 0.100000001.
            catchrate = System.Convert.ToSingle((double)vals["catchrate"]);
            fleerate = System.Convert.ToSingle((double)vals["fleerate"]);
            attackfreq = (int)vals["attackfreq"];
            baseatt = (int)vals["baseatt"];
            basedef = (int)vals["basedef"];
            basestm = (int)vals["basestm"];
            type1 = (int)vals["type1"];
            type2 = (int)vals["type2"];
            // flying must be a boxed bool; an int 1 or a string "true" throws
            // InvalidCastException.
            flying = (bool)vals["flying"];
            basicattgrpid = (string)vals["basicattgrpid"];
            specattgrpid = (string)vals["specattgrpid"];
            limitskillgrpid = (string)vals["limitskillgrpid"];
            limitskillexp = (int)vals["limitskillexp"];
            // Uses the same unchecked int-to-enum conversion as rarity.
            monstersize = (MonsterSize)(int)vals["monstersize"];
            dexentry = (string)vals["dexentry"];
            dexanim1 = (string)vals["dexanim1"];
            dexanim2 = (string)vals["dexanim2"];
            // camerapos is a single string, while cameraangle and camerascale are floats read
            // through the double path.
            camerapos = (string)vals["camerapos"];
            cameraangle = System.Convert.ToSingle((double)vals["cameraangle"]);
            camerascale = System.Convert.ToSingle((double)vals["camerascale"]);
            heroclass = (int)vals["heroclass"];
            gymscale = System.Convert.ToSingle((double)vals["gymscale"]);
            gymy = System.Convert.ToSingle((double)vals["gymy"]);
            talktextid = (int)vals["talktextid"];
            sticktype = (string)vals["sticktype"];
            stickchance = (int)vals["stickchance"];
            targetscale = System.Convert.ToSingle((double)vals["targetscale"]);
            targetzpos = System.Convert.ToSingle((double)vals["targetzpos"]);
            catchplacement = (string)vals["catchplacement"];
            catchscene = (string)vals["catchscene"];
            // worldboss is assigned last, so it stays unchanged if any earlier lookup throws.
            worldboss = (bool)vals["worldboss"];
        }
    }
}
