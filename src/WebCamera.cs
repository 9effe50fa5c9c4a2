/*
 * Streams the rear-facing camera feed onto a child plane named "ARPlane" and steers the attached
 * Camera for monster reveals. Start sizes and places that plane from the camera's view rectangle
 * at distance 50. It then picks the first non-front-facing device, binds a WebCamTexture to the
 * plane's material and wires the AR toggle to EnableAR. EnableAR, PauseARScreen, StartAR, StopAR
 * and OnApplicationPause start or halt the feed and the GyroRotate component on the same camera.
 * Update pushes changes to fps and requestSize into the texture. Awake must run before Start
 * because it caches the Camera every other method uses.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class WebCamera : MonoBehaviour
{
    /// <summary>
    /// Four world-space corners of a rectangle perpendicular to the camera's forward axis, as
    /// filled by CameraClipPlanePoints.
    /// </summary>
    public struct ClipPlanePoints
    {
        public Vector3 upperLeft;
        public Vector3 upperRight;
        public Vector3 lowerLeft;
        public Vector3 lowerRight;
    }

    /// <summary>
    /// Used only when Start creates the texture; later frame-rate changes go through fps.
    /// </summary>
    public int defaultRequestFPS = 60;
    public int defaultRequestSize = 1000;

    /// <summary>
    /// Update copies this to requestedFPS whenever it differs from lastFps; lastFps starts at 0, so
    /// the first delivered frame pushes any nonzero value.
    /// </summary>
    public int fps = 60;

    private int lastFps = 0;

    /// <summary>
    /// Applied as both requested width and height, so the request is square; lastRequestSize starts
    /// at 0, so the first delivered frame pushes it.
    /// </summary>
    public int requestSize = 1000;

    private int lastRequestSize = 0;

    /// <summary>
    /// Stop releases the device whenever AR is disabled, the app pauses or StopAR runs; any other
    /// value makes those paths call Pause instead.
    /// </summary>
    public WebCamSwitchMode stopMode = WebCamSwitchMode.Stop;

    private WebCamTexture camTexture;
    private Camera mainCamera;
    /// <summary>
    /// Captured in Awake, overwritten when AR is turned off and reapplied when AR is turned on.
    /// </summary>
    private Quaternion rotation;
    private Transform arPlane;
    /// <summary>
    /// Lets PauseARScreen act only on a change of state; StartAR also clears it.
    /// </summary>
    private bool isPause = false;

    /// <summary>
    /// False before Start creates the texture and whenever no rear device was found.
    /// </summary>
    public bool isPlaying {
        get {
            if (camTexture != null) {
                return camTexture.isPlaying;
            }
            return false;
        }
    }

    /// <summary>
    /// Half-height is tan(fov/2) times distance and half-width is that times aspect; each corner is
    /// the point straight ahead plus or minus those along the camera's right and up axes. With fov
    /// 60, aspect 1.5 and distance 50: height is about 28.9 and width about 43.3, so the rectangle
    /// is about 86.6 by 57.7 units.
    /// </summary>
    public ClipPlanePoints CameraClipPlanePoints(float distance) {
        Transform _camTransform = mainCamera.transform;
        Vector3 cameraCenter = _camTransform.position;
        // Unity's fieldOfView is vertical, so half of it is the angle from the view centre to the
        // top edge.
        float verticalFOV = mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad;
        float aspect = mainCamera.aspect;
        float height = Mathf.Tan(verticalFOV) * distance;
        float width = height * aspect;
        ClipPlanePoints clipPlanePoints = new ClipPlanePoints();
        clipPlanePoints.lowerRight = cameraCenter + _camTransform.forward * distance;
        clipPlanePoints.lowerRight += _camTransform.right * width;
        clipPlanePoints.lowerRight -= _camTransform.up * height;

        clipPlanePoints.lowerLeft = cameraCenter + _camTransform.forward * distance;
        clipPlanePoints.lowerLeft -= _camTransform.right * width;
        clipPlanePoints.lowerLeft -= _camTransform.up * height;

        clipPlanePoints.upperRight = cameraCenter + _camTransform.forward * distance;
        clipPlanePoints.upperRight += _camTransform.right * width;
        clipPlanePoints.upperRight += _camTransform.up * height;

        clipPlanePoints.upperLeft = cameraCenter + _camTransform.forward * distance;
        clipPlanePoints.upperLeft -= _camTransform.right * width;
        clipPlanePoints.upperLeft += _camTransform.up * height;
        return clipPlanePoints;
    }

    /// <summary>
    /// Vertices run upperLeft, upperRight, lowerRight, lowerLeft, and the two triangles share the
    /// upperLeft–lowerRight diagonal. Only a MeshFilter is added and no renderer, so the object is
    /// never drawn; SetARPlane reads its bounds and then destroys it.
    /// </summary>
    public GameObject Create3DPlane(string name, ClipPlanePoints points) {
        Vector3[] vertices = new Vector3[4];
        vertices[0] = points.upperLeft;
        vertices[1] = points.upperRight;
        vertices[2] = points.lowerRight;
        vertices[3] = points.lowerLeft;

        int[] triangles = new int[6] { 0, 1, 2, 0, 2, 3 };
        Mesh msh = new Mesh();
        msh.vertices = vertices;
        msh.triangles = triangles;
        GameObject _3dPlane = new GameObject(name);
        _3dPlane.transform.parent = mainCamera.transform;
        _3dPlane.AddComponent<MeshFilter>();
        _3dPlane.GetComponent<MeshFilter>().mesh = msh;

        return _3dPlane;
    }

    /// <summary>
    /// The larger side of the temporary quad's bounds, divided by 10, becomes a uniform scale for
    /// arPlane. For the 86.6 by 57.7 example the scale is about 8.66. The plane is then placed
    /// distance units along world Z from this object.
    /// </summary>
    public void SetARPlane (float distance)
    {
        GameObject plane = Create3DPlane("clipPlane", CameraClipPlanePoints(distance));

        Mesh mesh = plane.GetComponent<MeshFilter>().mesh;
        float origin_x = mesh.bounds.size.x;
        float origin_y = mesh.bounds.size.y;
        float origin_max = Mathf.Max(origin_x, origin_y);
        float new_scale = origin_max / 10.0f;

        arPlane.transform.localScale = new Vector3(new_scale, new_scale, new_scale);

        arPlane.transform.position = this.transform.position + new Vector3(0, 0, distance);

        // A Mesh created with new Mesh is not freed with its GameObject, so both are destroyed
        // explicitly.
        UnityEngine.Object.Destroy(mesh);
        UnityEngine.Object.Destroy(plane);
    }

    /// <summary>
    /// Requires a Camera on this same GameObject; the saved rotation is what the first
    /// EnableAR(true) restores.
    /// </summary>
    private void Awake ()
    {
        mainCamera = this.gameObject.GetComponent<Camera>();
        rotation = mainCamera.transform.rotation;
    }

    void Start ()
    {
        // Finds a direct child by name; it must exist, since SetARPlane and every AR method use
        // it.
        arPlane = this.gameObject.transform.Find("ARPlane");
        SetARPlane(50f);

        WebCamDevice[] devices = WebCamTexture.devices;

        string backDeviceName = String.Empty;

        // Takes the first non-front-facing device. If there is none, the name stays empty and
        // camTexture stays null, which the other methods check before touching the feed.
        for (int i = 0; i < devices.Length; i++) {
            if (!devices[i].isFrontFacing) {
                backDeviceName = devices[i].name;
                break;
            }
        }

        var toggle = CatchCore.instance.Toggle_AR.GetComponent<Toggle>();
        toggle.onValueChanged.AddListener((bool enabled) =>
          {
              EnableAR(enabled);
          });

        if (backDeviceName.Length > 0) {
            // Asks for screen resolution at defaultRequestFPS; the device may deliver something
            // else. The texture does not play until EnableAR or StartAR calls Play.
            camTexture = new WebCamTexture(backDeviceName, Screen.width, Screen.height, defaultRequestFPS);

            arPlane.GetComponent<MeshRenderer>().material.mainTexture = camTexture;
            // Only on iPhone players does the plane get this fixed local rotation; other platforms
            // keep the plane's existing rotation.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                arPlane.transform.localRotation = Quaternion.Euler(0, 90, 90);
            }
        }

        // Applies the stored AR setting once; with AR on this is what first plays the feed, with
        // AR off it stops the feed and aims at the monster.
        EnableAR(CatchCore.instance.ar_enabled);
    }

    /// <summary>
    /// Offsets the target along world Y only.
    /// </summary>
    public void LookAtMonster (float look_height = 0)
    {
        mainCamera.transform.LookAt(CatchCore.instance.monsterController.transform.position + new Vector3(0, look_height, 0));
    }

    public void DirectFindMonster (float start_fov, float look_height, float look_end_height = 0)
    {
        Debug.Log("DirectFindMonster");
        StartCoroutine(OnDirectFindMonster(start_fov, look_height, look_end_height));
    }

    /// <summary>
    /// Aims at the monster and sets start_fov, then waits as long as the monster object still
    /// carries a FadeEffect. Afterwards it eases the field of view toward 60 (smooth time 0.3 s, at
    /// most 80 degrees/s) and the look height toward look_end_height (at most 2 units/s). It
    /// reports to CatchCore after the optional boss reminder.
    /// </summary>
    IEnumerator OnDirectFindMonster (float start_fov, float lookHegiht, float look_end_height = 0)
    {
        this.LookAtMonster(lookHegiht);
        var currentFov = start_fov;
        this.mainCamera.fieldOfView = currentFov;
        //wait monster fadein complete
        var monster = CatchCore.instance.monsterController.monster;
        // The monster reference is read once; if it is null the wait is skipped.
        while (monster != null && monster.GetComponent<FadeEffect>() != null)
        {
            yield return null;
        }


        var maxFov =  60f;
        var zoomOutSpeed = 80f;
        var fallSpeed = 2f;

        var currentHeight = lookHegiht;

        var currentZoomSpeed = 0f;
        var currentFallSpeed = 0f;

        var smoothTime = 0.25f;

        // Only the field of view ends the loop, so the height may not have arrived; both are
        // snapped afterwards. A start_fov already within 0.01 of 60 skips the loop.
        while (Mathf.Abs(currentFov - maxFov) > 0.01f)
        {
            currentFov = Mathf.SmoothDamp(currentFov, maxFov, ref currentZoomSpeed, 0.3f, zoomOutSpeed, Time.deltaTime);
            currentHeight = Mathf.SmoothDamp(currentHeight, look_end_height, ref currentFallSpeed, smoothTime, fallSpeed, Time.deltaTime);
            this.mainCamera.fieldOfView = currentFov;
            LookAtMonster(currentHeight);
            yield return null;
        }

        this.mainCamera.fieldOfView = maxFov;
        LookAtMonster(look_end_height);

        if (CatchCore.instance.fightboss)
        {
            // Yielding the returned routine holds the reveal until the reminder finishes, before
            // OnDirectFindMonster is called.
            yield return CatchCore.instance.FirstRemind();
        }
        CatchCore.instance.OnDirectFindMonster();
    }

    public void RotateX(float angle)
    {
        // Rotate defaults to local space, so this tilts around the camera's own X axis.
        mainCamera.transform.Rotate(Vector3.right, angle);
    }

    public void EnableGyro(bool enabled)
    {
        mainCamera.GetComponent<GyroRotate>().gyro_enabled = enabled;
    }

    /// <summary>
    /// Does nothing while AR is disabled, and acts only when the request differs from isPause.
    /// Pausing keeps the device open and also stops gyro rotation, so the view freezes.
    /// </summary>
    public void PauseARScreen(bool pause)
    {

        if (!CatchCore.instance.ar_enabled)
            return;

        if (pause && !isPause)
        {
            if (camTexture != null)
            {
                camTexture.Pause();
            }
            mainCamera.GetComponent<GyroRotate>().gyro_enabled = false;
            isPause = true;
        }
        else if (!pause && isPause)
        {
            if (camTexture != null)
            {
                camTexture.Play();
            }

            mainCamera.GetComponent<GyroRotate>().gyro_enabled = true;
            isPause = false;
        }
    }

    public void EnableAR(bool enabled)
    {
        if (enabled)
        {
            arPlane.gameObject.SetActive(true);
            mainCamera.GetComponent<GyroRotate>().gyro_enabled = true;
            if (camTexture != null && !camTexture.isPlaying)
                camTexture.Play();

            // Turning AR back on restores the rotation saved when it was last turned off (the
            // camera's own until then).
            mainCamera.transform.rotation = rotation;
        }
        else
        {
            arPlane.gameObject.SetActive(false);
            mainCamera.GetComponent<GyroRotate>().gyro_enabled = false;
            if (camTexture != null)
            {
                if (stopMode == WebCamSwitchMode.Stop)
                {
                    camTexture.Stop();
                }
                else
                {
                    camTexture.Pause();
                }

            }

            rotation = mainCamera.transform.rotation;
            LookAtMonster();
        }
    }

    /// <summary>
    /// Unity passes true when the app goes to the background. On return the feed resumes only if AR
    /// is enabled; gyro and isPause are left as they were.
    /// </summary>
    private void OnApplicationPause (bool pause)
    {
        if (camTexture == null)
            return;
        if (pause)
        {
            if (stopMode == WebCamSwitchMode.Stop)
            {
                camTexture.Stop();
            }
            else
            {
                camTexture.Pause();
            }
        }
        else if (CatchCore.instance.ar_enabled)
        {
            camTexture.Play();
        }
    }

    /// <summary>
    /// Clears isPause so a later PauseARScreen(true) takes effect again.
    /// </summary>
    public void StartAR ()
    {
        if (CatchCore.instance.ar_enabled && camTexture != null && !camTexture.isPlaying)
        {
            camTexture.Play();
            mainCamera.GetComponent<GyroRotate>().gyro_enabled = true;
            isPause = false;
        }
    }

    /// <summary>
    /// Halts the feed per stopMode but leaves gyro, isPause and the plane untouched.
    /// </summary>
    public void StopAR ()
    {
        if (camTexture == null)
            return;

        if (stopMode == WebCamSwitchMode.Stop)
        {
            camTexture.Stop();
        }
        else
        {
            camTexture.Pause();
        }
    }

    void OnDestroy()
    {
        // A scene change destroys the camera with its feed still playing; the device is let go.
        if (camTexture != null)
        {
            camTexture.Stop();
        }
    }

    /// <summary>
    /// Changes apply only on frames where the feed delivered an image. Setting requestSize to 720
    /// while the feed is stopped waits until it plays; the next delivered frame sets width and
    /// height to 720, and later frames skip because lastRequestSize matches.
    /// </summary>
    void Update()
    {
        if (camTexture == null || !camTexture.isPlaying)
        {
            return;
        }
        if (camTexture.didUpdateThisFrame)
        {
            if (fps != lastFps) {
                lastFps = fps;
                camTexture.requestedFPS = fps;
            }
            if (requestSize != lastRequestSize) {
                lastRequestSize = requestSize;
                camTexture.requestedWidth = requestSize;
                camTexture.requestedHeight = requestSize;
            }
        }
    }
}
