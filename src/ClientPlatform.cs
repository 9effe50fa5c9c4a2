/// <summary>
/// The store a build sells through (GameVersion).
/// </summary>
public enum ClientPlatform
{
    GooglePlay,
    MadGame,
    MyCard,
}
