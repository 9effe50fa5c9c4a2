using UnityEngine;

/// <summary>
/// Turns the camera with the device while gyro_enabled is set.
/// </summary>
public class GyroRotate : MonoBehaviour
{
    public bool gyro_enabled;

    // The gyroscope is right-handed and the device lies flat at rest; Unity is left-handed and
    // the camera looks ahead.
    static readonly Quaternion baseRotation = Quaternion.Euler(90f, 0f, 0f);

    void Update()
    {
        if (!gyro_enabled)
            return;

        if (!Input.gyro.enabled)
            Input.gyro.enabled = true;

        Quaternion q = Input.gyro.attitude;
        transform.localRotation = baseRotation * new Quaternion(q.x, q.y, -q.z, -q.w);
    }
}
