using UnityEngine;

/// <summary>
/// One touch of TouchManager, its position in the touch area's pixels.
/// </summary>
public class ZDTouch
{
    public TouchPhase phase;
    public Vector2 position;
    // False when the touch lies outside the touch area.
    public bool isValid;
}
