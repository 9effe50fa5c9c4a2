/// <summary>
/// Map camera values shared with the HUD; written by MapCamera.
/// </summary>
public static class CameraParams
{
    // Camera yaw in degrees (0 = north).
    public static float heading;
}
