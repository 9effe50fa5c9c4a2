using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class Compass : MonoBehaviour
{
    RectTransform compassImage;
    MapCamera mainCam;

    void Awake()
    {
        compassImage = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start ()
    {
        if (Camera.main != null)
            mainCam = Camera.main.GetComponent<MapCamera>();
	}
	
	// Update is called once per frame
	void Update ()
    {      
        // Spins the image around z by the camera heading in degrees each frame.
        compassImage.transform.rotation = Quaternion.Euler(0, 0, CameraParams.heading);
    }

    // This will be called by button to toggle between Auto-Heading and Heading Reset
    public void ToggleCompass()
    {
        // mainCam stays null if there was no main camera at Start.
        mainCam.ToggleAutoHeading();
    }
}
