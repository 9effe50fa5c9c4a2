using UnityEngine;
using Zallevex.Common.Entities;

/// <summary>
/// The player's GPS position and the map world around it. The GPS fix is the device's
/// (Input.location); the map origin is where the player entered the map. Each frame the local
/// player takes the current position and walks to it.
/// </summary>
public class LocationManager : MonoBehaviour
{
    // Walking speed of the avatar in metres per second.
    public float walkSpeed = 20f;

    public bool enableGPSCollection = true;
    public float playerlat;
    public float playerlon;

    float mOriginLat;
    float mOriginLon;

    void Awake()
    {
        GameInfo.gLocationManager = this;
        Input.location.Start();
        playerlat = mOriginLat = Input.location.lastData.latitude;
        playerlon = mOriginLon = Input.location.lastData.longitude;
    }

    void Update()
    {
        // Off while PlayerInput's debug move sets the position.
        if (enableGPSCollection)
        {
            playerlat = Input.location.lastData.latitude;
            playerlon = Input.location.lastData.longitude;
        }

        PlayerGhost player = GameInfo.gLocalPlayer;
        if (player == null || player.AnimObj == null)
            return;

        if (player.Latitude != playerlat || player.Longitude != playerlon)
        {
            player.UpdateGPS(playerlat, playerlon);
            player.mDestinationPos = GetCurrentPos(playerlat, playerlon);
        }

        Vector3 toDestination = player.mDestinationPos - player.Position;
        if (toDestination.magnitude > 0f)
        {
            float step = (float)(walkSpeed * GeoDistance.RealtoGameWorldDistRatio) * Time.deltaTime;
            if (toDestination.magnitude <= step)
            {
                player.Reach();
            }
            else
            {
                player.AnimObj.transform.rotation = Quaternion.LookRotation(toDestination);
                player.Forward = player.AnimObj.transform.forward;
                player.Position += toDestination.normalized * step;
                player.Walk();
            }
        }
    }

    /// <summary>
    /// World position of a latitude/longitude: x east, z north of the map origin.
    /// </summary>
    public Vector3 GetCurrentPos(float lat, float lng)
    {
        double x = GeoDistance.DistanceBetweenPlaces(mOriginLon, mOriginLat, lng, mOriginLat);
        double z = GeoDistance.DistanceBetweenPlaces(mOriginLon, mOriginLat, mOriginLon, lat);
        if (lng < mOriginLon)
            x = -x;
        if (lat < mOriginLat)
            z = -z;
        return new Vector3((float)(x * GeoDistance.RealtoGameWorldDistRatio), 0f, (float)(z * GeoDistance.RealtoGameWorldDistRatio));
    }
}
