using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BatterySaver : MonoBehaviour
{
    // main saver feature - blackout the screen with image to reduce screen battery drain
    CanvasGroup blackOut;
    Canvas blackOutCanvas;
    bool saverActive;

    // thresholds on when to activate or deactivate the saver
    float fadeTime = 0.1f; // seconds it takes to fade in and out
    /// <summary>
    /// Input.acceleration is in g; y at or above 0.4 counts as face down.
    /// </summary>
    float turnScreenOffThreshold = 0.4f; // remember accelerometer only range (-1,1)
    /// <summary>
    /// The gap between 0.0 and 0.4 keeps the saver from flickering near one tilt.
    /// </summary>
    float turnScreenOnThreshold = 0.0f; // we don't want negative accelration beyond this point
    float timer;
    
    bool isHUDVisible;
    public List<UIWindow> disabledWindows;
    MapCamera mapCam;

    private bool isFading;
    void Awake()
    {
        blackOut = GetComponent<CanvasGroup>();
        blackOutCanvas = GetComponent<Canvas>();
        mapCam = Camera.main.GetComponent<MapCamera>();
    }

    // Use this for initialization
    void Start()
    {
        // Start with no saver
        blackOut.alpha = 0.0f;
        blackOutCanvas.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Only runs when the setting is on and the camera is under manual control; nothing here
        // turns the saver off when these change.
        if (GameSettings.BatterySaverEnabled && mapCam.IsManualControl())
        {
            // While the core game object is active the saver neither turns on nor off.
            if (CatchCore.instance != null)
            {
                if (CatchCore.instance.coreGameObject.activeSelf)
                {
                    return;
                }
            }
            // Activate the battery saver, otherwise save battery and recover brightness level
            if (!saverActive && DevicePointingDown() && !isFading)
            {             
                blackOutCanvas.enabled = true;
                saverActive = true;
                timer = 0;
                if (UIManager.UIHud.IsVisible())
                {
                    isHUDVisible = true;
                }
                else
                {
                    isHUDVisible = false;
                }
                // isFading blocks the opposite transition until the running fade ends.
                isFading = true;
                StartCoroutine(Fade(0.0f, 1.0f));
            }
            else if (saverActive && DevicePointingUp() && !isFading)
            {
                saverActive = false;
                timer = 0;
                if (isHUDVisible)
                {
                    UIManager.UIHud.gameObject.GetComponent<Canvas>().enabled = true;
                    // The HUD state saved at blackout decides which scene rendering is restored.
                    GameInfo.gCombat.RestoreSceneRendering();
                }
                else
                {
                    GameInfo.gCombat.DisableSceneRendering();
                }
                // Uses the windows recorded at the end of the fade-in, so a fade-out before any
                // fade-in finished would find disabledWindows unset.
                ShowWindowsCanvas(true);
                isFading = true;
                StartCoroutine(Fade(1.0f, 0.0f));
            }
        }
    }

    bool DevicePointingDown()
    {
        if (Input.acceleration.y >= turnScreenOffThreshold)
            return true;
        else
            return false;
    }

    bool DevicePointingUp()
    {
        if (Input.acceleration.y <= turnScreenOnThreshold)
            return true;
        else
            return false;
    }

    IEnumerator Fade(float startAlpha,float endAlpha)
    {
        // timer is reset to 0 before each fade; with fadeTime 0.1 s the fade spans about 6 frames
        // at 60 fps.
        while (timer < fadeTime)
        {
            blackOut.alpha = Mathf.Lerp(startAlpha,endAlpha,timer/fadeTime);
            timer += Time.deltaTime;
            yield return null;
        }
        blackOut.alpha = endAlpha;
        //When we are done, hide/disable the blackOutCanvas
        if(endAlpha == 0.0f)
        {
            blackOutCanvas.enabled = false;
        }
        else if(endAlpha == 1.0f)
        {
            if (isHUDVisible)
                UIManager.UIHud.gameObject.GetComponent<Canvas>().enabled = false;

            disabledWindows = UIManager.GetOpenedWindows();
           
            ShowWindowsCanvas(false);
            // A culling mask of 0 stops the main camera rendering any layer while black.
            Camera.main.cullingMask = 0;
        }
        isFading = false;
        yield break;
    }

    void ShowWindowsCanvas(bool val)
    {
        for (int i = 0; i < disabledWindows.Count; i++)
        {
            disabledWindows[i].ShowCanvas(val);
        }
    }
}
