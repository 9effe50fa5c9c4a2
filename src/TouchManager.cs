/*
 * Turns Input touches into ZDTouch values, rescaling positions from the device's native pixels
 * into the area given to SetTouchArea and marking touches outside it invalid. Until both area
 * sides and both native sizes are positive, positions pass through unchanged and every touch is
 * valid. touchCount and HasAnyTouchMoved read Input directly, unscaled.
 */
using UnityEngine;

/// <summary>
/// Touches scaled from the device's native pixels to the touch area, which follows the render
/// resolution (UI_Settings sets it when HD changes). Without a touch area positions are kept.
/// </summary>
public static class TouchManager
{
    static int mAreaWidth;
    static int mAreaHeight;

    public static void SetTouchArea(int width, int height)
    {
        mAreaWidth = width;
        mAreaHeight = height;
    }

    public static int touchCount
    {
        get { return Input.touchCount; }
    }

    public static ZDTouch[] touches
    {
        get
        {
            ZDTouch[] list = new ZDTouch[Input.touchCount];
            for (int i = 0; i < list.Length; i++)
            {
                Touch touch = Input.GetTouch(i);
                ZDTouch zdTouch = new ZDTouch();
                zdTouch.phase = touch.phase;
                zdTouch.position = touch.position;
                zdTouch.isValid = true;
                if (mAreaWidth > 0 && mAreaHeight > 0 && GameSettings.DeviceNativeScreenWidth > 0 && GameSettings.DeviceNativeScreenHeight > 0)
                {
                    // Each axis scales by area over native size: with a native width of 1080 and
                    // an area width of 720, x = 540 becomes 540 * 720 / 1080 = 360.
                    zdTouch.position = new Vector2(touch.position.x * mAreaWidth / GameSettings.DeviceNativeScreenWidth, touch.position.y * mAreaHeight / GameSettings.DeviceNativeScreenHeight);
                    // Bounds are inclusive, so a touch exactly on the area's edge stays valid.
                    zdTouch.isValid = zdTouch.position.x >= 0 && zdTouch.position.x <= mAreaWidth && zdTouch.position.y >= 0 && zdTouch.position.y <= mAreaHeight;
                }
                list[i] = zdTouch;
            }
            return list;
        }
    }

    public static bool HasAnyTouchMoved()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Moved)
                return true;
        }
        return false;
    }
}
