/*
 * Drives an AR viewer screen for a model: Init hands the model to the viewer and builds one play
 * button per localized animation, while enabling or disabling this component shows or hides the
 * viewer. A photo starts in ScreenShot, which stops the gyro and the animation, and
 * CaptureSnapshot then hides the UI, reads the rendered frame into the shared texture and shows it
 * as a sprite. SavePhoto or CancelScreenShot then ends the photo, and both finish in
 * CancelScreenShot, which restores the UI. The lock toggle pauses the viewer and the gyro, and a
 * locked view stays paused after the photo closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallevex.ARViewer;
using Zallevex.Repository;

public class UI_FollowerAR : MonoBehaviour
{
    private GameObject followerModel;
    [SerializeField] private ARViewer arViewer;

    [SerializeField] private GameObject Panel_Action;
    [SerializeField] private GameObject Button_PlayAction;
    [SerializeField] private GameObject ImageON;
    [SerializeField] private GameObject TopContent;
    [SerializeField] private GameObject Save_RemovePhoto;
    [SerializeField] private Image Image_ClickBlocker;
    [SerializeField] private Toggle ToggleButton_SwitchCamera;
    [SerializeField] private Toggle ToggleButton_Lock;

    private Texture2D texture;

    public void Init(GameObject model)
    {
        followerModel = model;
        arViewer.SetAvatar(model);

        CreateActionMenu(model);

        // The camera switch toggle is shown only when the viewer reports that it can switch.
        ToggleButton_SwitchCamera.gameObject.SetActive(arViewer.CanSwitchCamera());
    }

    private void OnEnable()
    {
        arViewer.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        arViewer.gameObject.SetActive(false);
        ToggleButton_Lock.isOn = false;
        ImageON.SetActive(false);
    }

    public void ScreenShot()
    {
        arViewer.enableGyro = false;
        arViewer.PauseAvatarAnimation();
        StartCoroutine(CaptureSnapshot());
    }

    public void CancelScreenShot()
    {
        // While locked, the viewer stays paused with the gyro off. Only the animation restarts.
        if (!ToggleButton_Lock.isOn)
        {
            arViewer.Pause(false);
            arViewer.enableGyro = true;
        }
        arViewer.EnableGizma(true);
        arViewer.RestartAvatarAnimation();
        // The snapshot's texture and sprite are not freed by garbage collection either, so a
        // discarded one is destroyed here (a saved one's texture is gone already).
        Destroy(texture);
        texture = null;
        Destroy(Image_ClickBlocker.sprite);
        Image_ClickBlocker.gameObject.SetActive(false);
        TopContent.gameObject.SetActive(true);
        Save_RemovePhoto.gameObject.SetActive(false);
    }

    public void SavePhoto()
    {
        ClientUtils.SaveImage(texture, string.Empty, string.Empty);
        Destroy(texture);
        texture = null;
        CancelScreenShot();
        UIManager.ShowSystemMessage(GUILocalizationRepo.GetLocalizedSysMsgByName("Pic_Saved", null), true);
    }

    public void Lock(bool locked)
    {
        arViewer.Pause(locked);
        arViewer.enableGyro = !locked;
    }

    public void SwitchCamera()
    {
        ToggleButton_Lock.isOn = false;
        arViewer.SwitchCamera();
    }

    private System.Collections.IEnumerator CaptureSnapshot()
    {
        TopContent.SetActive(false);
        arViewer.EnableGizma(false);
        // Waiting for the end of the frame lets ReadPixels read a finished frame rendered without
        // the hidden UI and gizmo.
        yield return new WaitForEndOfFrame();
        arViewer.Pause(true);
        var camera = arViewer.arCamera;
        // The texture matches the camera's pixel size, and the read starts at the screen origin.
        Texture2D temp = new Texture2D(camera.pixelWidth, camera.pixelHeight);
        temp.ReadPixels(new Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0, false);
        temp.Apply();
        texture = temp;
        Image_ClickBlocker.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        Save_RemovePhoto.SetActive(true);
    }

    private void CreateActionMenu(GameObject avatar)
    {
        // Buttons from an earlier Init are removed before rebuilding. Destroy is deferred, so
        // iterating the children stays valid.
        foreach (Transform actionButton in Panel_Action.transform)
            Destroy(actionButton.gameObject);

        Animation anim = avatar.GetComponent<Animation>();
        foreach (AnimationState animState in anim)
        {
            string animName = animState.name;
            string localizedActionName = GUILocalizationRepo.GetLocalizedString(string.Format("follower_Action_{0}", animName));
            // Names whose localized text starts with "#" get no button.
            if (localizedActionName.IndexOf("#") != 0)
            {
                GameObject tempButton = Instantiate(Button_PlayAction);
                // Passing false keeps the template's local layout under the panel.
                tempButton.transform.SetParent(Panel_Action.transform, false);
                tempButton.GetComponentInChildren<Text>().text = localizedActionName;
                // Each listener captures this iteration's animName, so every button plays its own
                // clip.
                tempButton.GetComponent<Button>().onClick.AddListener(() => {
                    PlayAnimation(animName);
                });
                // The copy is activated explicitly, so it shows even when the template object is
                // inactive.
                tempButton.SetActive(true);
            }
        }
    }

    private void PlayAnimation(string name)
    {
        arViewer.PlayAvatarAnimation(name);
    }
}
