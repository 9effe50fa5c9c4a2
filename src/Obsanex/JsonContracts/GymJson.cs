/*
 * Holds one gym record; with opt-in serialization only the attributed properties appear in JSON,
 * under numeric keys "0" to "7". Load fills the same properties from a dictionary keyed by
 * property names instead.
 */
using Obsanex.JsonContracts;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class GymJson
    {
        [JsonProperty("0")]
        public int id { get; set; }

        [JsonProperty("1")]
        public string name { get; set; }

        [JsonProperty("2")]
        public string gymid { get; set; }

        [JsonProperty("3")]
        public string gymname { get; set; }

        [JsonProperty("4")]
        public string gymiconpath { get; set; }

        [JsonProperty("5")]
        public string gymlat { get; set; }

        [JsonProperty("6")]
        public string gymlong { get; set; }

        [JsonProperty("7")]
        public float gymradius { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            // Unboxing casts need exact types, so a boxed long id or a missing key throws.
            id = (int)vals["id"];
            name = (string)vals["name"];
            gymid = (string)vals["gymid"];
            gymname = (string)vals["gymname"];
            gymiconpath = (string)vals["gymiconpath"];
            gymlat = (string)vals["gymlat"];
            gymlong = (string)vals["gymlong"];
            // The radius must arrive boxed as a double; it is unboxed first, then narrowed to
            // float.
            gymradius = System.Convert.ToSingle((double)vals["gymradius"]);
        }
    }
}
