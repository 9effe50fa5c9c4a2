/*
 * Keeps map tile textures in two tiers: an in-memory table of loaded textures keyed by tile x and
 * y, and one PNG file per tile under the app's persistent data folder, listed in a serialized
 * MapTilesDirectory. Init must run first, since it loads or creates that directory and every disk
 * lookup goes through it. GetTileCache checks memory, then disk. PersistTileCache registers a
 * downloaded tile, writes its file on a background thread and evicts the least recently used tile
 * beyond MAX_TILES. Callers pair ResetUsage, lookups and RemoveUnused to drop textures nobody
 * asked for, and SaveDirToDisk writes the directory back.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using System.Linq;
using System.Threading;
using System.Security.Cryptography;

namespace Assets.Scripts.MapCache
{
    /* @brief
	 * Represents a single MapTile 
	 */
    public class MapTileCache
    {
        public UnityEngine.Texture tex;
        public int tileX;
        public int tileY;
        public bool used; // used this frame?

        public MapTileCache(int x, int y, UnityEngine.Texture t)
        {
            tileX = x;
            tileY = y;
            tex = t;
            used = true;
        }
    }

    /* @brief
	 * Keeps loaded map tiles in memory and manages their on-disk cache
	 */
    public class MapTileCacheManager
    {
        /// <summary>
        /// Created lazily by Instance(); the constructor is public, so other instances can exist
        /// beside this one.
        /// </summary>
        private static MapTileCacheManager mInstance = null;

        /// <summary>
        /// Textures held in memory, keyed by GetKey; entries leave only through RemoveUnused.
        /// </summary>
        private Dictionary<string, MapTileCache> cacheTable;
        /// <summary>
        /// Scratch list reused by RemoveUnused to collect keys, because a Dictionary cannot be
        /// changed while it is being enumerated.
        /// </summary>
        private List<string> removedList;

        /// <summary>
        /// Null until Init runs LoadDirFromDisk; every disk-backed method dereferences it.
        /// </summary>
        private MapTilesDirectory mapTilesDir;

        public MapTileCacheManager()
        {
            cacheTable = new Dictionary<string, MapTileCache>();
            removedList = new List<string>(14);
        }

        // cache version
        private static readonly int Version = 50001; // increment on update - will autowipe
        public void Init()
        {
            LoadDirFromDisk();
        }

        public static MapTileCacheManager Instance()
        {
            if (mInstance == null)
            {
                mInstance = new MapTileCacheManager();
            }
            return mInstance;
        }

        public MapTileCache AddTileCache(int x, int y, UnityEngine.Texture t)
        {
            MapTileCache cache = new MapTileCache(x, y, t);
            var key = GetKey(x, y);
            // Dictionary.Add throws on a key already present, so this is only for tiles not yet in
            // memory; GetTileCache reaches it only after a miss.
            cacheTable.Add(key, cache);
            return cache;
        }

        private string GetKey(int x, int y)
        {
            // Example: tile (12, -3) gives "12_-3"; the separator keeps (1, 23) and (12, 3) apart.
            return string.Format("{0}_{1}", x, y);
        }

        public MapTileCache GetTileCache(int x, int y)
        {
            var key = GetKey(x, y);

            MapTileCache tileCache;
            cacheTable.TryGetValue(key, out tileCache);

            if (tileCache != null)
            {
                // mark it used so we won't remove it later
                tileCache.used = true;
            }
            else if (mapTilesDir.HasMapTile(x, y))
            {
                // we have it on disk - load
                var disktex = mapTilesDir.LoadTileFromDisk(x, y);
                tileCache = AddTileCache(x, y, disktex);
            }

            // Null when the tile is neither in memory nor listed in the directory.
            return tileCache;
        }

        public bool HasDiskTileCache(int x, int y)
        {
            return mapTilesDir.HasMapTile(x, y);
        }

        public string GetDiskTileCachePathForWWW(int x, int y)
        {
            string folder;
            string filename;

            mapTilesDir.GetTilePathnames(out folder, out filename, x, y);
            return string.Format("file:///{0}/{1}", folder, filename);
        }

        public void ResetUsage()
        {
            // First half of the sweep: after this, only tiles fetched through GetTileCache or
            // newly added (the constructor sets used) are marked again before RemoveUnused runs.
            foreach (var entry in cacheTable)
            {
                entry.Value.used = false;
            }
        }

        public void RemoveUnused()
        {
            // 使われていないテクスチャを削除する
            foreach (var entry in cacheTable)
            {
                if (!entry.Value.used)
                {
                    removedList.Add(entry.Key);
                }
            }
            // Only the in-memory reference is dropped; the PNG and its directory entry remain, so
            // a later GetTileCache reloads the tile from disk.
            for (int i = 0; i < removedList.Count; ++i)
            {
                cacheTable.Remove(removedList[i]);
            }
            removedList.Clear();
        }

        private void LoadDirFromDisk()
        {
            var directory = string.Format("{0}/maps/", Application.persistentDataPath);
            if (!Directory.Exists(directory))
            {
                Debug.Log("Creating directory: " + directory);
                Directory.CreateDirectory(directory);
            }

            // The file name carries Version, so a directory saved under another version is not
            // found and the else branch wipes the folder.
            if (File.Exists(Application.persistentDataPath + "/maps/maptiles" + Version + ".dat"))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(Application.persistentDataPath + "/maps/maptiles" + Version + ".dat", FileMode.Open);
                try
                {
                    mapTilesDir = (MapTilesDirectory)bf.Deserialize(file);
                }
                catch (Exception)
                {
                    // A corrupt or truncated file reads as a directory of no version, so it is
                    // recreated below as an outdated one is.
                    mapTilesDir = new MapTilesDirectory();
                }
                file.Close();

                Debug.LogFormat("Cache Version: {0}", mapTilesDir.Version);

                // Reached for a corrupt file, or for one whose stored Version differs from the one
                // in its name.
                if (mapTilesDir.Version != Version)
                {
                    // cache no longer valid if version don't match - delete everything because the cache files are probably incompatible as well.
                    Debug.LogFormat("Invalid Cache version, recreating to {0}", Version);
                    // Order does not matter here: CreateNewMapTilesDir only replaces the in-memory
                    // object and DeleteMapFiles only touches disk.
                    CreateNewMapTilesDir();
                    DeleteMapFiles();
                }
            }
            else
            {
                // no directory file, which means no cache; delete all files on disk in /maps
                DeleteMapFiles();
                CreateNewMapTilesDir();
            }

        }

        void DeleteMapFiles()
        {

            // Deletes every file and subfolder under maps, including the directory file itself and
            // the maps.dat and images that MapCacheStore keeps in the same folder.
            DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/maps");

            foreach (FileInfo file in dir.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in dir.GetDirectories())
            {
                subDirectory.Delete(true);
            }          
        }

        void CreateNewMapTilesDir()
        {
            Debug.Log("CreateNewMapTilesDirectory");
            mapTilesDir = new MapTilesDirectory();
            mapTilesDir.Version = Version;
        }

        // call this to save the in memory maps list once app is exiting (or in ios application is paused)
        public void SaveDirToDisk()
        {
            BinaryFormatter bf = new BinaryFormatter();
            var path = string.Format("{0}/maps/", Application.persistentDataPath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            FileStream file = File.Create(path + "/maptiles" + Version + ".dat");
            bf.Serialize(file, mapTilesDir);
            file.Close();
        }

        // 画像をファイルに保存し、ディレクトリに登録する
        public void PersistTileCache(int x, int y, byte[] texBytes)
        {
            // Index of the list ref. is in the most-recently used order
            mapTilesDir.AddMapTile(x, y);

            // also persist the map image to file
            string tileFolder;
            string filename;
            mapTilesDir.GetTilePathnames(out tileFolder, out filename, x, y);

            // The write runs off the main thread; TotalBytesDownloaded is added to atomically, as
            // several writers may finish at once.
            Thread txThread = new Thread(() =>
            {
                if (!Directory.Exists(tileFolder))
                {
                    Directory.CreateDirectory(tileFolder);
                }
                File.WriteAllBytes(string.Format("{0}/{1}", tileFolder, filename), texBytes);
                Interlocked.Add(ref mapTilesDir.TotalBytesDownloaded, texBytes.Count());
            });
            txThread.Start();

            // Erase least recently used tile in the MapTilesDirectory so the file and reference entry would be remove (LRU caching)
            if (mapTilesDir.LastUsed.Count > MapTilesDirectory.MAX_TILES)
            {
                // Runs after AddMapTile appended the new tile at the end, so index 0 is the least
                // recently used; for example, 491 entries drop to 490. RemoveMapTile deletes the
                // Table entry and the PNG but not the list entry, hence the RemoveAt that follows.
                var removedKey = mapTilesDir.LastUsed[0];
                mapTilesDir.RemoveMapTile(removedKey.X, removedKey.Y);
                mapTilesDir.LastUsed.RemoveAt(0);
            }

        }

        public string GetCacheInfo()
        {
            int dictCnt = 0;
            // Sums the y entries of every x column; the result is shown next to LastUsed.Count so
            // the two bookkeeping structures can be compared.
            foreach (var column in mapTilesDir.Table)
            {
                var inner_map = column.Value;
                dictCnt += inner_map.Count;
            }
            // The average is in seconds from Time.realtimeSinceStartup, hence the factor 1000 for
            // msec. The call and time counters restart each session, while TotalBytesDownloaded is
            // saved with the directory.
            return string.Format("Ver: {0} Total Tiles (list, dictionary): {1}, {2}, Avg Access UseTile time: {3}msec, Total calls to UseTile: {4}, Lifetime bytes downloaded: {5}",
                Version, mapTilesDir.LastUsed.Count(), dictCnt, mapTilesDir.GetAvgTimeToUseMapTile()*1000, mapTilesDir.GetTotalCallsToUseMapTile(), mapTilesDir.TotalBytesDownloaded);
        }
    }


    /// <summary>
    /// Saved whole by BinaryFormatter in SaveDirToDisk; a file that fails to deserialize is treated
    /// by LoadDirFromDisk as no cache.
    /// </summary>
    [Serializable]
    // to be serialized
    public class MapTilesDirectory
    {
        // version number
        public int Version;

        // quick lookup - outer dictionary maintained by x value, the inner maintained by y value
        public Dictionary<int, Dictionary<int, bool>> Table;

        // list of x-y. 初回アクセス時からずっと呼び出しがおこなわれていないtile順に並んでいる
        public List<XYPair> LastUsed;

        /// <summary>
        /// Byte total of every tile file written by PersistTileCache, updated from the writer
        /// threads and kept across saves.
        /// </summary>
        public long TotalBytesDownloaded;
        /// <summary>
        /// Upper bound on LastUsed entries, enforced by PersistTileCache.
        /// </summary>
        public static readonly int MAX_TILES = 490;

        /// <summary>
        /// These timing counters are not saved; BinaryFormatter does not run the constructor, so
        /// after a load they start at their default of zero.
        /// </summary>
        [NonSerialized]
        private int mTotalCallsToUseMapTile;

        [NonSerialized]
        private float mTotalTimeToUseMapTile;

        [NonSerialized]
        private float mAvgTimeToUseMapTile;

        public MapTilesDirectory()
        {
            Table = new Dictionary<int, Dictionary<int, bool>>();
            LastUsed = new List<XYPair>();
            TotalBytesDownloaded = 0;
            mTotalCallsToUseMapTile = 0;
            mTotalTimeToUseMapTile = 0.0f;
            mAvgTimeToUseMapTile = 0.0f;
        }
        /// <summary>
        /// Linear search over LastUsed, timed for GetCacheInfo; a found entry moves to the end and
        /// a new one is appended. Example: [(1,1),(2,2),(3,3)] used with (1,1) becomes
        /// [(2,2),(3,3),(1,1)].
        /// </summary>
        void UseMapTile(int tileX, int tileY)
        {
            int lastIndex = -1;
            float timerStart = Time.realtimeSinceStartup;
            for (int i=0; i<LastUsed.Count; i++)
            {
                var item = LastUsed[i];
                if (item.X == tileX && item.Y == tileY)
                {
                    lastIndex = i;
                    break;
                }
            }
            float totalTime = Time.realtimeSinceStartup - timerStart;
            mTotalTimeToUseMapTile += totalTime;
            mTotalCallsToUseMapTile++;
            mAvgTimeToUseMapTile = mTotalTimeToUseMapTile / mTotalCallsToUseMapTile;

            // Remove and re-add the tile to the end of the array, equivalent of "used recently"
            if (lastIndex >= 0)
            {
                LastUsed.RemoveAt(lastIndex);
            }
            LastUsed.Add(new XYPair(tileX, tileY));
        }

        public float GetAvgTimeToUseMapTile()
        {
            return mAvgTimeToUseMapTile;
        }

        public int GetTotalCallsToUseMapTile()
        {
            return mTotalCallsToUseMapTile;
        }

        public bool HasMapTile(int tileX, int tileY)
        {
            if (Table.ContainsKey(tileX))
            { 
                // Two-level lookup: x selects the column and y the tile; the bool value is only a
                // placeholder.
                return Table[tileX].ContainsKey(tileY);
            }
            return false;
        }

        public void AddMapTile(int tileX, int tileY)
        {
            Dictionary<int, bool> innermap;
            if (!Table.ContainsKey(tileX))
            {
                innermap = new Dictionary<int, bool>();
                Table.Add(tileX, innermap);
            }
            else
            {
                innermap = Table[tileX];
            }
            // A tile that is already listed is left as is, but UseMapTile still runs and moves it
            // to the most recent end.
            if (!innermap.ContainsKey(tileY))
            {
                innermap.Add(tileY, true);
            }

            // re-insert mTileDirectory.LastUsed to the latest access order
            UseMapTile(tileX, tileY);

        }

        /// <summary>
        /// Leaves LastUsed untouched, so the caller must remove the matching list entry; returns
        /// false when the tile is not listed.
        /// </summary>
        public bool RemoveMapTile(int tileX, int tileY)
        {
            if (Table.ContainsKey(tileX))
            {
                var innermap = Table[tileX];
                if (innermap.ContainsKey(tileY))
                {
                    innermap.Remove(tileY);
                    // Empty columns are dropped, so Table keeps only x values that still have
                    // tiles.
                    if (innermap.Count == 0)
                    {
                        Table.Remove(tileX);
                    }

                    // also remove the png
                    string folder;
                    string filename;
                    GetTilePathnames(out folder, out filename, tileX, tileY);
                    string fp = string.Format("{0}/{1}", folder, filename);
                    if (File.Exists(fp))
                    {
                        FileInfo file = new FileInfo(fp);
                        file.Delete();
                    }

                    // removed successfully!
                    return true;
                }
            }
            // we don't have it.
            return false;
        }

        public void GetTilePathnames(out string folder, out string filename, int x, int y)
        {
            folder = string.Format(Application.persistentDataPath + "/maps/{0}", x);
            // Example: tile (12, 34) maps to persistentDataPath + "/maps/12" and "34.png", one
            // folder per x.
            filename = string.Format("{0}.png", y);
        }

        public Texture2D LoadTileFromDisk(int tileX, int tileY)
        {
            string folder;
            string filename;
            GetTilePathnames(out folder, out filename, tileX, tileY);
            string filepath = string.Format("{0}/{1}", folder, filename);
            if (File.Exists(filepath))
            {
                byte[] pngBytes = File.ReadAllBytes(filepath);
                // The 2x2 size is a placeholder; LoadImage replaces the texture's size and
                // contents with the decoded PNG.
                var tex = new Texture2D(2, 2);
                tex.LoadImage(pngBytes);
                // Only a tile that was actually read from disk counts as recently used.
                UseMapTile(tileX, tileY);
                return tex;
            }
            else
            {
                // at this point, the filepath might be out of sync due to cleaning sd card, etc.
                return null;
            }
        }
    }
}
