/*
 * Holds the player's settings with their defaults and reads or writes them as JSON through
 * Newtonsoft's JsonSerializer. Because of opt-in serialization, only members marked JsonProperty
 * are written, each under the key in its attribute. Renaming a C# property therefore keeps old
 * files readable, while changing a key makes the old value load as the default. GameSettings calls
 * the instance helpers with a path in Unity's persistent data folder.
 */
using System.IO;

using Newtonsoft.Json;

using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class SettingsData
{
    public static string settingsDataFile = "SettingsData.json";

    /// <summary>
    /// These defaults also fill any key missing from a saved file, because the serializer builds
    /// the object with this constructor before reading values. For example, a file without
    /// worldbosshealpercentval loads with 70.
    /// </summary>
    public SettingsData()
    {
        MusicEnabled = true;
        SoundFXEnabled = true;
        VibrationEnabled = true;
        BatterySaverEnabled = false;
		HeroSortSetting = HeroSortSetting.Recent;
        CatchAREnabled = false;
    	StopConfirmationEnabled = true;
    	HDEnabled = false;
		GuildHelpLineEnabled = true;
		GuildSightEnabled = true;
		WorldBossNotficationEnabled = true;
		FlagHeroConfirmationEnabled = true;
		WorldBossAutoHealHeroEnabled = false;
		WorldBossHealPercentHeroVal = 70;
    }


    #region DATA

    [JsonProperty(PropertyName = "music")]
    public bool MusicEnabled { get; set; }

    [JsonProperty(PropertyName = "soundfx")]
    public bool SoundFXEnabled { get; set; }

    [JsonProperty(PropertyName = "vibration")]
    public bool VibrationEnabled { get; set; }

	[JsonProperty(PropertyName = "batterysaver")]
	public bool BatterySaverEnabled { get; set; }

	/// <summary>
	/// With no enum converter configured, the sort setting is stored as its numeric value.
	/// </summary>
	[JsonProperty(PropertyName = "herosort")]
	public HeroSortSetting HeroSortSetting { get; set; }

	[JsonProperty(PropertyName = "catchar")]
	public bool CatchAREnabled { get; set; }

    [JsonProperty(PropertyName = "stopconfirm")]
    public bool StopConfirmationEnabled { get; set; }

    [JsonProperty(PropertyName = "hd")]
    public bool HDEnabled { get; set; }

    [JsonProperty(PropertyName = "guildhelpline")]
    public bool GuildHelpLineEnabled { get; set; }

    [JsonProperty(PropertyName = "guildsight")]
    public bool GuildSightEnabled { get; set; }

    [JsonProperty(PropertyName = "worldbossnotification")]
    public bool WorldBossNotficationEnabled { get; set; }

    [JsonProperty(PropertyName = "flagheroconfirm")]
    public bool FlagHeroConfirmationEnabled { get; set; }

    [JsonProperty(PropertyName = "worldbossautohealenabled")]
    public bool WorldBossAutoHealHeroEnabled { get; set; }

		[JsonProperty(PropertyName = "worldbosshealpercentval")]
		public int WorldBossHealPercentHeroVal { get; set; }

		#endregion DATA

		#region HELPER_FUNCS

		public void SerializeToFile(string path)
        {
            SerializeToFile<SettingsData>(path, this);
        }

        /// <summary>
        /// The type parameter is not used, and obj is serialized as its runtime type. The
        /// StreamWriter replaces any existing file at the path.
        /// </summary>
        public static void SerializeToFile<T>(string path, object obj)
        {
            using (StreamWriter sw = new StreamWriter(path))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(sw, obj);
                sw.Close();
            }
        }

        /// <summary>
        /// Ignores the current instance and returns a new object, so callers must use the return
        /// value, as GameSettings.Deserialize does.
        /// </summary>
        public SettingsData DeserializeFromFile(string path)
        {
            return DeserializeFromFile<SettingsData>(path);
        }

        public static T DeserializeFromFile<T>(string path)
        {
            using (StreamReader sr = new StreamReader(path))
            {
                JsonSerializer serializer = new JsonSerializer();
                return (T)serializer.Deserialize(sr, typeof(T));
            }
        }
        #endregion HELPER_FUNCS
}
