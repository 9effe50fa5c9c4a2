// Stand-in for AssetBundleLoadManifestOperation of Unity Technologies' "AssetBundle Manager" asset
// (namespace AssetBundles): downloads the manifest bundle by real HTTP and fails with the download
// error when it cannot be had.
using UnityEngine.Networking;

namespace AssetBundles
{
    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        UnityWebRequest m_Request;
        bool m_IsDone;

        public AssetBundleLoadManifestOperation(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.Send();
        }

        public override bool Update()
        {
            if (!m_Request.isDone)
            {
                return true;
            }

            // Set for a refused connection and for an HTTP error status such as 404.
            m_DownloadingError = m_Request.error;
            m_IsDone = true;
            return false;
        }

        public override bool IsDone()
        {
            return m_IsDone;
        }
    }
}
