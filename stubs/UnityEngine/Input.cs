// Part of the Unity stand-in: Input (read from Engine.InputState), Physics (Engine.RaycastHook) and Camera.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Compass
    {
        public bool enabled { get; set; }
        /// <summary>
        /// Both headings read the same value here, whereas on a device Unity corrects trueHeading
        /// to geographic north, so it differs from magneticHeading.
        /// </summary>
        public float trueHeading { get { return Engine.InputState.compassHeading; } }
        public float magneticHeading { get { return Engine.InputState.compassHeading; } }
    }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    // The device's GPS: the fix is Engine.InputState's latitude and longitude.
    public class LocationService
    {
        public LocationServiceStatus status { get; private set; }
        /// <summary>
        /// The service reports Running at once here, while Unity passes through Initializing and
        /// can end in Failed, for example when the user denies location access.
        /// </summary>
        public void Start() { status = LocationServiceStatus.Running; }
        public LocationInfo lastData { get { return new LocationInfo { latitude = Engine.InputState.latitude, longitude = Engine.InputState.longitude }; } }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get { return Engine.InputState.gyroAttitude; } }
    }

    /// <summary>Host-set device state read by UnityEngine.Input (not Unity's).</summary>
    public class InputState
    {
        public List<Touch> touches = new List<Touch>();
        public Vector3 mousePosition;
        public Vector3 acceleration = new Vector3(0f, 0f, -1f);
        public float compassHeading;
        public Quaternion gyroAttitude = Quaternion.identity;
        /// <summary>The GPS fix: GAME_LATITUDE / GAME_LONGITUDE, else 25.0330 / 121.5654.</summary>
        public float latitude = Setting("GAME_LATITUDE", 25.0330f);
        public float longitude = Setting("GAME_LONGITUDE", 121.5654f);

        static float Setting(string name, float fallback)
        {
            float value;
            return float.TryParse(System.Environment.GetEnvironmentVariable(name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : fallback;
        }
    }

    public static class Input
    {
        static readonly Compass m_Compass = new Compass();
        static readonly Gyroscope m_Gyro = new Gyroscope();
        public static Gyroscope gyro { get { return m_Gyro; } }
        public static int touchCount { get { return Engine.InputState.touches.Count; } }
        public static Touch[] touches { get { return Engine.InputState.touches.ToArray(); } }
        public static Touch GetTouch(int index) { return Engine.InputState.touches[index]; }
        public static Vector3 mousePosition { get { return Engine.InputState.mousePosition; } }
        public static Vector3 acceleration { get { return Engine.InputState.acceleration; } }
        public static Compass compass { get { return m_Compass; } }
        static readonly LocationService m_Location = new LocationService();
        public static LocationService location { get { return m_Location; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Always a 1×1×1 box centred on the object's position, whatever the collider's size,
        /// center or mesh, whereas Unity's bounds follow the collider's actual shape in world
        /// space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit? hit = Engine.RaycastHook?.Invoke(ray, maxDistance, layerMask);
            hitInfo = hit ?? default(RaycastHit);
            return hit != null;
        }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return Raycast(ray, out RaycastHit _, maxDistance, layerMask); }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                        foreach (Component c in go.components)
                            if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public Color backgroundColor { get; set; }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // Plain pinhole camera math: screen (0,0) is bottom left, z of a screen point is the distance.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = (position.x / pixelWidth * 2f - 1f) * tanHalf * aspect;
            float ny = (position.y / pixelHeight * 2f - 1f) * tanHalf;
            // The ray always starts at the camera's position and is perspective even when
            // orthographic is set, whereas Unity starts it on the near clip plane and casts
            // parallel rays for an orthographic camera.
            return new Ray(transform.position, transform.rotation * new Vector3(nx, ny, 1f));
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (p.z == 0f) return new Vector3(0f, 0f, 0f);
            float nx = p.x / (p.z * tanHalf * aspect), ny = p.y / (p.z * tanHalf);
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, p.z);
        }
    }
}
