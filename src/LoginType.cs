/// <summary>
/// How the player signs in; saved as an int in LoginData.Logintype (3 is Guest).
/// </summary>
public enum LoginType
{
    Official,
    Facebook,
    Google,
    Guest,
}
