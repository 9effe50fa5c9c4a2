using UnityEngine;

namespace Zallevex.ARViewer
{
    /// <summary>
    /// AR view of a follower: a copy of the follower model stands in front of the device camera
    /// picture, and the AR camera tilts with the device while the gyro is on. Pause freezes both
    /// the picture and the tilt.
    /// </summary>
    public class ARViewer : MonoBehaviour
    {
        public Camera arCamera;
        public bool enableGyro = true;

        [SerializeField] private Transform AvatarAnchor;
        [SerializeField] private GameObject Gizma;
        [SerializeField] private Renderer CameraPlane;

        private GameObject mAvatar;
        private WebCamTexture mCameraTexture;
        private int mCameraIndex;
        private bool mPaused;

        void OnEnable()
        {
            mPaused = false;
            StartCamera();
        }

        void OnDisable()
        {
            if (mCameraTexture != null)
            {
                mCameraTexture.Stop();
                mCameraTexture = null;
            }
        }

        void Update()
        {
            if (!enableGyro || mPaused)
            {
                return;
            }
            // Gravity along the device's z axis gives its pitch: -1 flat facing up, 0 upright.
            arCamera.transform.localRotation = Quaternion.Euler(new Vector3(-Input.acceleration.z * 90f, 0f, 0f));
        }

        /// <summary>
        /// Shows a copy of the model, so the window that owns the model keeps it.
        /// </summary>
        public void SetAvatar(GameObject avatar)
        {
            if (mAvatar != null)
            {
                Destroy(mAvatar);
            }
            mAvatar = Instantiate(avatar);
            mAvatar.transform.SetParent(AvatarAnchor, false);
            mAvatar.transform.localPosition = Vector3.zero;
        }

        public bool CanSwitchCamera()
        {
            return WebCamTexture.devices.Length > 1;
        }

        public void SwitchCamera()
        {
            mCameraIndex = (mCameraIndex + 1) % WebCamTexture.devices.Length;
            StartCamera();
        }

        public void Pause(bool pause)
        {
            mPaused = pause;
            if (mCameraTexture == null)
            {
                return;
            }
            if (pause)
            {
                mCameraTexture.Pause();
            }
            else
            {
                mCameraTexture.Play();
            }
        }

        public void EnableGizma(bool enable)
        {
            Gizma.SetActive(enable);
        }

        public void PlayAvatarAnimation(string animName)
        {
            mAvatar.GetComponent<Animation>().CrossFade(animName, 0.1f);
        }

        public void PauseAvatarAnimation()
        {
            mAvatar.GetComponent<Animation>().enabled = false;
        }

        public void RestartAvatarAnimation()
        {
            mAvatar.GetComponent<Animation>().enabled = true;
        }

        void StartCamera()
        {
            if (mCameraTexture != null)
            {
                mCameraTexture.Stop();
                mCameraTexture = null;
            }
            WebCamDevice[] devices = WebCamTexture.devices;
            if (devices.Length == 0)
            {
                return;
            }
            mCameraTexture = new WebCamTexture(devices[mCameraIndex].name, Screen.width, Screen.height, 30);
            CameraPlane.material.mainTexture = mCameraTexture;
            mCameraTexture.Play();
        }
    }
}
