/// <summary>
/// What happens to the camera feed when AR is switched off or the app pauses.
/// </summary>
public enum WebCamSwitchMode
{
    Stop,
    Pause,
}
