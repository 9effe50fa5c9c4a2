/*
 * Holds a row of eleven fields: an id, an itemid, two sets of rotation, color, intensity and
 * bounce intensity, and an effect string. Json.NET writes it under the keys "0" to "10", and Load
 * fills it from a dictionary keyed by the lowercase property names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Obsanex.JsonContracts
{
    /// <summary>
    /// OptIn means only members tagged with JsonProperty are serialized, so the numeric names are
    /// the whole wire format, and renumbering them breaks reading of existing data.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FollowerBGLightJson
    {
        public FollowerBGLightJson()
        {

        }

        [JsonProperty("0")]
        public int id { get; set; }
        [JsonProperty("1")]
        public int itemid { get; set; }
        [JsonProperty("2")]
        public string rotation { get; set; }
        [JsonProperty("3")]
        public string color { get; set; }
        [JsonProperty("4")]
        public float intensity { get; set; }
        [JsonProperty("5")]
        public float bounceintensity { get; set; }
        [JsonProperty("6")]
        public string rotation2 { get; set; }
        [JsonProperty("7")]
        public string color2 { get; set; }
        [JsonProperty("8")]
        public float intensity2 { get; set; }
        [JsonProperty("9")]
        public float bounceintensity2 { get; set; }
        [JsonProperty("10")]
        public string effect { get; set; }

        public void Load(Dictionary<string, object> vals)
        {
            id = (int)vals["id"];
            itemid = (int)vals["itemid"];
            rotation = (string)vals["rotation"];
            color = (string)vals["color"];
            // Each float is unboxed as a double and then narrowed, so the dictionary must hold a
            // boxed double; a boxed float, an int or a null throws, and a value like 0.1 comes
            // back as the nearest float.
            intensity = Convert.ToSingle((double)vals["intensity"]);
            bounceintensity = Convert.ToSingle((double)vals["bounceintensity"]);
            rotation2 = (string)vals["rotation2"];
            color2 = (string)vals["color2"];
            intensity2 = Convert.ToSingle((double)vals["intensity2"]);
            bounceintensity2 = Convert.ToSingle((double)vals["bounceintensity2"]);
            effect = (string)vals["effect"];
        }
    }
}
