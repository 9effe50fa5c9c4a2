using Newtonsoft.Json;

/// <summary>
/// Saved sign-in: login type, account, encrypted password with its IV, the device's unique id,
/// whether the player signed out, and the privacy agreement. Saved to LoginData.json in the
/// data folder as SettingsData is saved.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class LoginData
{
    static LoginData mInstance;

    public static LoginData Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new LoginData();
            }
            return mInstance;
        }
    }

    #region DATA

    [JsonProperty(PropertyName = "logintype")]
    public int Logintype { get; set; }

    [JsonProperty(PropertyName = "uniqueid")]
    public string UniqueId { get; set; }

    [JsonProperty(PropertyName = "username")]
    public string Username { get; set; }

    [JsonProperty(PropertyName = "password")]
    public string Password { get; set; }

    [JsonProperty(PropertyName = "iv")]
    public string IV { get; set; }

    [JsonProperty(PropertyName = "islogout")]
    public bool Islogout { get; set; }

    [JsonProperty(PropertyName = "agreedprivacy")]
    public bool IsAgreedPrivacy { get; set; }

    #endregion DATA

    /// <summary>
    /// Forgets the account; the privacy agreement stays.
    /// </summary>
    public void ResetData()
    {
        Logintype = 0;
        UniqueId = string.Empty;
        Username = string.Empty;
        Password = string.Empty;
        IV = string.Empty;
        Islogout = false;
    }

    public void SetLogout(bool logout)
    {
        Islogout = logout;
    }

    public void SetAgreedPrivacy(bool agreed)
    {
        IsAgreedPrivacy = agreed;
    }

    public void SerializeToFile(string path)
    {
        SettingsData.SerializeToFile<LoginData>(path, this);
    }

    public LoginData DeserializeFromFile(string path)
    {
        return SettingsData.DeserializeFromFile<LoginData>(path);
    }
}
