/*
 * Turns a tap on the map into an interaction with a picked entity or, in debug-move mode, into a
 * shift of the simulated player latitude and longitude. Each frame Update reads TouchManager
 * touches and treats only an ended, valid touch from a gesture that never moved as a tap. That tap
 * is raycast from the main camera only while MapCamera reports manual control. UpdateDebugMove
 * keeps locationManager's GPS flag the inverse of EnableDebugMove, as Awake first sets it.
 */
using UnityEngine;
using Zallevex.Common.Entities;
using Zallevex.Common;

public class PlayerInput : MonoBehaviour
{
    public float DesiredMaxSpeed = 80.0f;

    private int PickableLayerMask;
    private int PickableLayerFlagMask;

    private int SmallMapLayerMask;

    public LocationManager locationManager;

    public bool EnableDebugMove;
    private Vector3 mouseDownPosition;

    /// <summary>
    /// Stays true from the first movement until no fingers remain, so a drag that ends is not read
    /// as a tap.
    /// </summary>
    private bool touchMoved;

    private MapCamera mapCam;

    private void Awake()
    {
        PickableLayerMask = LayerMask.GetMask("InteractiveEntity");
        PickableLayerFlagMask = LayerMask.GetMask("InteractiveFlag");
        SmallMapLayerMask = LayerMask.GetMask("SmallMap");

        locationManager.enableGPSCollection = !EnableDebugMove;
        mouseDownPosition = Vector3.zero;
        touchMoved = false;
        mapCam = Camera.main.GetComponent<MapCamera>();
    }

    public void UpdateDebugMove(bool enable)
    {
        EnableDebugMove = enable;
        locationManager.enableGPSCollection = !EnableDebugMove;
    }

    private void Update()
    {
        // Vector3.zero doubles as "no tap this frame", so a tap exactly at screen origin is
        // ignored.
        Vector3 touchPos = Vector3.zero;
        if (Input.touchCount > 0)
        {
            if (TouchManager.HasAnyTouchMoved())
            {
                touchMoved = true;
            }
            for (int i = 0; i < TouchManager.touchCount; i++)
            {
                ZDTouch touch = TouchManager.touches[i];
                // If several touches end in one frame, the last one in the loop wins.
                if (touch.phase == TouchPhase.Ended && touch.isValid == true && !touchMoved)
                {
                    Vector2 s = touch.position;
                    touchPos = new Vector3(s.x, s.y, 0);
                }
            }

            
        }
        else
        {
            touchMoved = false;
        }

        if (touchPos != Vector3.zero && mapCam.IsManualControl())
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(touchPos);
            int layerMask = PickableLayerMask;
            if (GameSettings.GuildHelpLineEnabled)
            {
                layerMask |= PickableLayerFlagMask;
            }
            if (Physics.Raycast(ray, out hit, 500, layerMask))
            {
                GameObjectToEntityRef entityRef = hit.collider.GetComponent<GameObjectToEntityRef>();
                if (entityRef)
                {
                    entityRef.mParentEntity.Interact();
                }
                else
                {
                    // When the hit collider itself lacks a GameObjectToEntityRef, the parent's
                    // component is tried instead.
                    entityRef = hit.collider.transform.parent.GetComponent<GameObjectToEntityRef>();
                    if (entityRef)
                        entityRef.mParentEntity.Interact();
                }
            }
            else if (EnableDebugMove && Physics.Raycast(ray, out hit, Mathf.Infinity, SmallMapLayerMask))
            {
                // Returning here ends the whole Update for this frame.
                if (!GameInfo.IsValidClickMove(hit.point))
                    return;
                PlayerGhost localHero = GameInfo.gLocalPlayer;
                Vector3 delta = (hit.point - localHero.mDestinationPos);
                float worldRatio = 210.0f;
                if (DesiredMaxSpeed > 0.0f)
                {
                    float distance = delta.magnitude;
                    // The move from the current Position is capped at this length in x and z. E.g.
                    // Position at origin, hit at (300,0,400), cap 100: direction (0.6,0,0.8)
                    // becomes (60,0,80), then delta is rebased on mDestinationPos.
                    float maxMoveDist = (float)(GeoDistance.RealtoGameWorldDistRatio * this.DesiredMaxSpeed);
                    Vector3 actMove = hit.point - localHero.Position;
                    if (actMove.magnitude > maxMoveDist)
                    {
                        actMove.Normalize();
                        actMove = new Vector3(actMove.x * maxMoveDist, actMove.y, actMove.z * maxMoveDist);
                        delta = localHero.Position + actMove - localHero.mDestinationPos;
                    }
                }
                // delta.z drives latitude and delta.x longitude, each scaled by
                // RealtoGameWorldDistRatio and divided by worldRatio.
                locationManager.playerlat += (float)(GeoDistance.RealtoGameWorldDistRatio * delta.z / worldRatio);
                locationManager.playerlon += (float)(GeoDistance.RealtoGameWorldDistRatio * delta.x / worldRatio);
            }
        }
    }
}
