// Stand-in for AssetBundleManager of Unity Technologies' "AssetBundle Manager & Example Scenes" asset
// (namespace AssetBundles), as customised by the game: the source URL with a bundle version folder and
// the manifest download GameLoader drives. The manifest is fetched from the patch server by real HTTP;
// no bundle is opened (the engine stand-in cannot read one), so the manifest object stays unset.
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        // The platform folder and manifest bundle name; the game is built for Android.
        const string platformName = "Android";

        static string m_BaseDownloadingURL = "";
        static AssetBundleManifest m_AssetBundleManifest = null;
        static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

        /// <summary>The folder bundles are downloaded from: server url, version folder, platform folder.</summary>
        public static string BaseDownloadingURL
        {
            get { return m_BaseDownloadingURL; }
            set { m_BaseDownloadingURL = value; }
        }

        public static AssetBundleManifest AssetBundleManifestObject
        {
            set { m_AssetBundleManifest = value; }
        }

        /// <summary>
        /// Creates the manager's object, which runs the operations in progress every frame.
        /// </summary>
        public static void Initialize()
        {
            var go = new GameObject("AssetBundleManager");
            go.AddComponent<AssetBundleManager>();
            DontDestroyOnLoad(go);
        }

        /// <summary>
        /// Bundles are read from url/version/platform/, for example
        /// http://127.0.0.1:8080/ + "Test1" gives http://127.0.0.1:8080/Test1/Android/.
        /// </summary>
        public static void SetSourceAssetBundleURL(string url, string version)
        {
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            BaseDownloadingURL = url + version + "/" + platformName + "/";
        }

        /// <summary>
        /// Starts downloading the manifest bundle (named after the platform) from BaseDownloadingURL.
        /// </summary>
        public static AssetBundleLoadOperation LoadManifest()
        {
            var operation = new AssetBundleLoadManifestOperation(BaseDownloadingURL + platformName);
            m_InProgressOperations.Add(operation);
            return operation;
        }

        public static void UnloadAssetBundleManifest()
        {
            m_AssetBundleManifest = null;
        }

        void Update()
        {
            // Update returns false once an operation is done.
            for (int i = 0; i < m_InProgressOperations.Count;)
            {
                if (!m_InProgressOperations[i].Update())
                {
                    m_InProgressOperations.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }
}
