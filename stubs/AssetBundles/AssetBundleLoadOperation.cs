// Stand-in for AssetBundleLoadOperation of Unity Technologies' "AssetBundle Manager" asset (namespace
// AssetBundles), as customised by the game: an operation a coroutine yields on until it is done, with
// the download error added.
using System.Collections;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        protected string m_DownloadingError;

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        abstract public bool Update();

        abstract public bool IsDone();

        public bool HasDownloadError()
        {
            return !string.IsNullOrEmpty(m_DownloadingError);
        }

        public string GetError()
        {
            return m_DownloadingError;
        }
    }
}
