using System;
using UnityEngine;

/// <summary>
/// The map camera: orbits the local player (heading from the compass while auto heading is on),
/// and flies to a point for a close look (stops) until ReturnCamera.
/// </summary>
public class MapCamera : MonoBehaviour
{
    enum State
    {
        Follow,
        Flying,
        Fixed,
    }

    public float distance = 12f;
    public float pitch = 50f;
    public float flyTime = 0.5f;

    Transform mTarget;
    State mState;
    bool mAutoHeading = true;
    float mHeading;

    Vector3 mFlyFromPos;
    Quaternion mFlyFromRot;
    Vector3 mFlyToPos;
    Quaternion mFlyToRot;
    float mFlyTimer;
    Action mOnArrived;

    public void Init(GameObject target)
    {
        mTarget = target.transform;
        mState = State.Follow;
    }

    void LateUpdate()
    {
        if (mState == State.Follow)
        {
            if (mTarget == null)
                return;
            if (mAutoHeading)
                mHeading = Input.compass.trueHeading;
            Quaternion rotation = Quaternion.Euler(pitch, mHeading, 0f);
            transform.position = mTarget.position - (rotation * new Vector3(0f, 0f, distance));
            transform.rotation = rotation;
            CameraParams.heading = mHeading;
        }
        else if (mState == State.Flying)
        {
            mFlyTimer += Time.deltaTime;
            float t = Mathf.Clamp01(mFlyTimer / flyTime);
            transform.position = Vector3.Lerp(mFlyFromPos, mFlyToPos, t);
            transform.rotation = Quaternion.Slerp(mFlyFromRot, mFlyToRot, t);
            if (t >= 1f)
            {
                mState = State.Fixed;
                Action onArrived = mOnArrived;
                mOnArrived = null;
                if (onArrived != null)
                    onArrived();
            }
        }
    }

    /// <summary>
    /// Moves the camera to pos looking along forward; onArrived runs when it gets there. The camera
    /// stays there until ReturnCamera.
    /// </summary>
    public void FlyTo(Vector3 pos, Vector3 forward, Action onArrived)
    {
        mFlyFromPos = transform.position;
        mFlyFromRot = transform.rotation;
        mFlyToPos = pos;
        mFlyToRot = Quaternion.LookRotation(forward);
        mFlyTimer = 0f;
        mOnArrived = onArrived;
        mState = State.Flying;
    }

    public void ReturnCamera()
    {
        mState = State.Follow;
    }

    /// <summary>
    /// True when something at pos looking along forward faces the camera.
    /// </summary>
    public bool FacingCamera(Vector3 pos, Vector3 forward)
    {
        return Vector3.Dot(forward, transform.position - pos) > 0f;
    }

    /// <summary>
    /// Turns the camera to a yaw in degrees; auto heading stops.
    /// </summary>
    public void SetHeading(float yawDeg)
    {
        mAutoHeading = false;
        mHeading = yawDeg;
    }

    /// <summary>
    /// True while the camera follows the player (not flying to or held at a stop).
    /// </summary>
    public bool IsManualControl()
    {
        return mState == State.Follow;
    }

    /// <summary>
    /// Compass button: auto heading on, or off with the heading reset to north.
    /// </summary>
    public void ToggleAutoHeading()
    {
        mAutoHeading = !mAutoHeading;
        if (!mAutoHeading)
            mHeading = 0f;
    }
}
