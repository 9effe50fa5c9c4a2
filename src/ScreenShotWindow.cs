/*
 * Lets the player capture the AR camera view, preview it and, on Android, save it to the gallery.
 * ScreenShot hides the lock frame and starts a coroutine that reads the finished frame into a
 * texture, shows it as a sprite and reveals the save and remove buttons; ReturnPrepare undoes
 * that. Closing the window tells CatchCore to stop screenshot mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShotWindow : BaseWindowBehaviour
{
    /// <summary>
    /// Holds the latest capture; CaptureScreen replaces and destroys it on each new capture, and
    /// Save reads it.
    /// </summary>
    Texture2D texture;

    public GameObject LockFream;
    public GameObject Button_SavePhoto;
    public GameObject Button_Remove;
    public GameObject Image_ScreenShotPlane;
    public Image Image_ScreenShotImage;

    public override void OnCloseWindow()
    {
        CatchCore.instance.StopScreenShot();
    }

    public void ScreenShot()
    {
        // Hidden before capture, so the frame read at end of frame no longer contains it.
        LockFream.SetActive(false);
        StartCoroutine(CaptureScreen());
    }

    public void Save()
    {
        // On Android the latest texture goes to the gallery with empty title and description.
        if (Application.platform == RuntimePlatform.Android)
        {
            SaveImageToGallery(texture, "", "");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else
        {
            Debug.Log("Platform not support");
        }
    }

    IEnumerator CaptureScreen()
    {
        // Reading pixels is valid only after rendering finishes, so the coroutine waits for the
        // end of frame.
        yield return new WaitForEndOfFrame();

        Camera webCamera = CatchCore.instance.webCamera;
        // Each capture creates a new texture and sprite, so the previous ones are released first.
        if (texture != null)
        {
            Destroy(Image_ScreenShotImage.sprite);
            Destroy(texture);
        }
        texture = new Texture2D(CatchCore.instance.webCamera.pixelWidth, CatchCore.instance.webCamera.pixelHeight);
        // Copies from the screen's bottom-left corner a region the size of the camera's pixel
        // dimensions; Apply then uploads the pixels to the GPU.
        texture.ReadPixels(new Rect(0, 0, webCamera.pixelWidth, webCamera.pixelHeight), 0, 0, false);

        texture.Apply();

        // The sprite covers the whole texture with a centered pivot.
        Image_ScreenShotImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        Image_ScreenShotImage.enabled = true;

        Image_ScreenShotPlane.SetActive(true);
        Button_SavePhoto.SetActive(true);
        Button_Remove.SetActive(true);
    }

    /// <summary>
    /// Returns to the capture-ready state: preview and buttons hidden, lock frame shown again.
    /// </summary>
    public void ReturnPrepare()
    {
        Image_ScreenShotPlane.SetActive(false);
        Button_SavePhoto.SetActive(false);
        Button_Remove.SetActive(false);
        LockFream.SetActive(true);
    }

    /// <summary>
    /// Android 截圖
    /// </summary>
    string SaveImageToGallery(Texture2D texture2D, string title, string description)
    {
        using (AndroidJavaClass mediaClass = new AndroidJavaClass("android.provider.MediaStore$Images$Media"))
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
                AndroidJavaObject image = Texture2DToAndroidBitmap(texture2D);
                // insertImage returns the new image's content URI, or null when the insert fails;
                // the saved message is shown only for a stored image.
                string url = mediaClass.CallStatic<string>("insertImage", new object[] { contentResolver, image, title, description });
                // The Java references are released here; url is a plain string and is returned
                // after them.
                image.Dispose();
                contentResolver.Dispose();
                currentActivity.Dispose();
                if (url != null)
                {
                    UIManager.ShowSystemMessage(Zallevex.Repository.GUILocalizationRepo.GetLocalizedSysMsgByName("Pic_Saved"), true);
                }
                return url;
            }
        }
    }

    AndroidJavaObject Texture2DToAndroidBitmap(Texture2D texture2D)
    {
        // The texture reaches Java as PNG bytes decoded by BitmapFactory; the caller disposes the
        // returned object.
        byte[] encoded = texture2D.EncodeToPNG();
        using (AndroidJavaClass bf = new AndroidJavaClass("android.graphics.BitmapFactory"))
        {
            return bf.CallStatic<AndroidJavaObject>("decodeByteArray", encoded, 0, encoded.Length);
        }
    }
}
