/*
 * Holds one row of twenty-one fields: ids, names, a sideeffects string, int appearance fields
 * (hair, face, eye, body, bg and three colors), camera strings and animation and effect strings.
 * Json.NET writes it under the keys "0" to "20", and Load copies it from a dictionary keyed by the
 * lowercase property names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    /// <summary>
    /// With OptIn, a property added without JsonProperty is skipped by Json.NET, so a new one needs
    /// the next unused number, "21"; reusing a number makes two members share a JSON name, which
    /// Json.NET rejects.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FollowerJson
    {
        public FollowerJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int followerid { get; set; }
        [JsonProperty("2")]
        public string name { get; set; }
        [JsonProperty("3")]
        public string localizedname { get; set; }
        [JsonProperty("4")]
        public string sideeffects { get; set; }
        [JsonProperty("5")]
        public int hair { get; set; }
        [JsonProperty("6")]
        public int face { get; set; }
        [JsonProperty("7")]
        public int eye { get; set; }
        [JsonProperty("8")]
        public int body { get; set; }
        [JsonProperty("9")]
        public int bg { get; set; }
        [JsonProperty("10")]
        public int haircolor { get; set; }
        [JsonProperty("11")]
        public int bodycolor { get; set; }
        [JsonProperty("12")]
        public int eyecolor { get; set; }
        [JsonProperty("13")]
        public string camerahair { get; set; }
        [JsonProperty("14")]
        public string cameraface { get; set; }
        [JsonProperty("15")]
        public string cameraeye { get; set; }
        [JsonProperty("16")]
        public string cameraback { get; set; }
        [JsonProperty("17")]
        public string cameradefault { get; set; }
        [JsonProperty("18")]
        public string clickanimation { get; set; }
        [JsonProperty("19")]
        public string effectlvlup { get; set; }
        [JsonProperty("20")]
        public string effectexpup { get; set; }

        /// <summary>
        /// Load does no checks: each lookup throws KeyNotFoundException on a missing key, each
        /// (int) throws InvalidCastException unless the value is a boxed int (so a boxed long from
        /// a parser fails), and a null there throws NullReferenceException.
        /// </summary>
        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            followerid = (int)vals["followerid"];
            name = (string)vals["name"];
            localizedname = (string)vals["localizedname"];
            sideeffects = (string)vals["sideeffects"];
            hair = (int)vals["hair"];
            face = (int)vals["face"];
            eye = (int)vals["eye"];
            body = (int)vals["body"];
            bg = (int)vals["bg"];
            haircolor = (int)vals["haircolor"];
            bodycolor = (int)vals["bodycolor"];
            eyecolor = (int)vals["eyecolor"];
            // String casts pass null through, so a null camera or effect entry leaves the property
            // null instead of failing.
            camerahair = (string)vals["camerahair"];
            cameraface = (string)vals["cameraface"];
            cameraeye = (string)vals["cameraeye"];
            cameraback = (string)vals["cameraback"];
            cameradefault = (string)vals["cameradefault"];
            clickanimation = (string)vals["clickanimation"];
            effectlvlup = (string)vals["effectlvlup"];
            effectexpup = (string)vals["effectexpup"];
        }
    }
}
