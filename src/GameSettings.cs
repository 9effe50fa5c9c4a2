/*
 * Keeps the player's settings as static fields for quick reads, backed by a SettingsData object
 * that is written to and read from a JSON file in Unity's persistent data folder. Deserialize
 * loads the file, or keeps the given defaults when no file exists, then copies the stored values
 * into the statics. ResetAll does the same with fresh defaults and writes them out at once. Each
 * setter updates both the static field and GameSettingsData, but nothing reaches disk until
 * Serialize is called. GameSettingsData starts null, so Deserialize or ResetAll must run before
 * any setter or Serialize.
 */
using UnityEngine;

using System.IO;

public static class GameSettings
{
	public static bool MusicEnabled;
	public static bool SoundFXEnabled;
	public static bool VibrationEnabled;
	public static bool BatterySaverEnabled;
	public static HeroSortSetting HeroSortSetting;
	public static bool CatchAREnabled;
  	public static bool StopConfirmationEnabled;
  	public static bool HDEnabled;
	public static bool GuildHelpLineEnabled;
	public static bool GuildSightEnabled;
	public static bool WorldBossNotficationEnabled;
	public static bool FlagHeroConfirmationEnabled;
	public static bool WorldBossAutoHealHeroEnabled;

	/// <summary>
	/// The native screen size fields are not part of SettingsData, so loading or resetting settings
	/// leaves them unchanged.
	/// </summary>
	public static int DeviceNativeScreenWidth;
	public static int DeviceNativeScreenHeight;
	public static int WorldBossHealPercentHeroVal;



    public static SettingsData GameSettingsData;

    /// <summary>
    /// Writes GameSettingsData to persistentDataPath/SettingsData.json, replacing any earlier file.
    /// </summary>
    public static void Serialize()
    {
        string settingsDataFile = SettingsData.settingsDataFile;
        var fullpath = string.Format("{0}/{1}", Application.persistentDataPath, settingsDataFile);
        GameSettingsData.SerializeToFile(fullpath);
    }

    /// <summary>
    /// The argument is the fallback: it is used as is when no file exists, and it is replaced by
    /// the file's contents otherwise.
    /// </summary>
    public static void Deserialize(SettingsData settingsData)
    {
        string settingsDataFile = SettingsData.settingsDataFile;
        var fullpath = string.Format("{0}/{1}", Application.persistentDataPath, settingsDataFile);

        if(File.Exists(fullpath))
        {
            settingsData = settingsData.DeserializeFromFile(fullpath);
        }

        GameSettingsData = settingsData;

        InitializeGameSettings(settingsData);
    }

    /// <summary>
    /// Copies fourteen values into the statics but does not set GameSettingsData. A caller passing
    /// a different object must assign that itself, as Deserialize and ResetAll do.
    /// </summary>
    public static void InitializeGameSettings(SettingsData settingsData)
    {
        MusicEnabled = settingsData.MusicEnabled;
        SoundFXEnabled = settingsData.SoundFXEnabled;
        VibrationEnabled = settingsData.VibrationEnabled;
        BatterySaverEnabled = settingsData.BatterySaverEnabled;
        HeroSortSetting = settingsData.HeroSortSetting;
        CatchAREnabled = settingsData.CatchAREnabled;
        StopConfirmationEnabled = settingsData.StopConfirmationEnabled;
        HDEnabled = settingsData.HDEnabled;
        GuildHelpLineEnabled = settingsData.GuildHelpLineEnabled;
        GuildSightEnabled = settingsData.GuildSightEnabled;
        WorldBossNotficationEnabled = settingsData.WorldBossNotficationEnabled;
        FlagHeroConfirmationEnabled = settingsData.FlagHeroConfirmationEnabled;
        WorldBossAutoHealHeroEnabled = settingsData.WorldBossAutoHealHeroEnabled;
		WorldBossHealPercentHeroVal = settingsData.WorldBossHealPercentHeroVal;
	}

    /// <summary>
    /// Restores the constructor defaults, such as music on and a heal percent of 70, and saves them
    /// at once, so earlier unsaved changes are lost.
    /// </summary>
    public static void ResetAll()
    {
        SettingsData defaultSettings = new SettingsData();
        GameSettingsData = defaultSettings;
        InitializeGameSettings(defaultSettings);

        Serialize();
    }

    //Setter
    public static void SetMusicEnabled (bool val)
	{
		MusicEnabled = val;
        GameSettingsData.MusicEnabled = val;
	}

	public static void SetSoundFXEnabled (bool val)
	{
		SoundFXEnabled = val;
        GameSettingsData.SoundFXEnabled = val;
	}

    public static void SetVibrationEnabled (bool val)
    {
        VibrationEnabled = val;
        GameSettingsData.VibrationEnabled = val;
    }

	public static void SetBatterySaverEnabled (bool val)
	{
		BatterySaverEnabled = val;
		GameSettingsData.BatterySaverEnabled = val;
	}


	public static void SetHeroSortSetting (HeroSortSetting val)
	{
		HeroSortSetting = val;
		GameSettingsData.HeroSortSetting = val;
	}

	public static void SetCatchAREnabled (bool val)
	{
		CatchAREnabled = val;
		GameSettingsData.CatchAREnabled = val;
	}

	public static void SetGuildHelpLineEnabled(bool val)
	{
		GuildHelpLineEnabled = val;
		GameSettingsData.GuildHelpLineEnabled = val;
	}

	public static void SetGuildSightEnabled(bool val)
	{
		GuildSightEnabled = val;
		GameSettingsData.GuildSightEnabled = val;
	}

	/// <summary>
	/// Copies the two guild values back from GameSettingsData into the statics. This undoes any
	/// direct assignment to those static fields made since the last setter call.
	/// </summary>
	public static void ResetGuildSetting()
	{
		GuildHelpLineEnabled = GameSettingsData.GuildHelpLineEnabled;
		GuildSightEnabled = GameSettingsData.GuildSightEnabled;
    }

    public static void SetStopConfirmationEnabled(bool val)
    {
		StopConfirmationEnabled = val;
        GameSettingsData.StopConfirmationEnabled = val;
    }

  public static void SetHDEnabled(bool val)
  {
    HDEnabled = val;
    GameSettingsData.HDEnabled = val;
  }

  public static void SetWorldBossNotficationEnabled(bool val)
    {
        WorldBossNotficationEnabled = val;
        GameSettingsData.WorldBossNotficationEnabled = val;
    }

    public static void SetFlagHeroConfirmationEnabled(bool val)
    {
        FlagHeroConfirmationEnabled = val;
        GameSettingsData.FlagHeroConfirmationEnabled = val;
    }

    public static void SetWorldBossAutoHealHeroEnabled(bool val)
    {
        WorldBossAutoHealHeroEnabled = val;
        GameSettingsData.WorldBossAutoHealHeroEnabled = val;
    }

		public static void SetWorldBossHealPercentHeroVal(int val)
		{
				WorldBossHealPercentHeroVal = val;
        GameSettingsData.WorldBossHealPercentHeroVal = val;
		}
}
