using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Threading;
using Assets.Scripts.Map;
using Assets.Scripts.MapCache;
using CatmullRomLine;
using UnityEngine;
using UnityEngine.UI;
 
/// <summary>
/// Offline map tile management and persistence
/// </summary>
public static class MapCacheStore
{
    /// <summary>
    /// Null until LoadMapsCache runs; every other member dereferences it, so LoadMapsCache must be
    /// called first.
    /// </summary>
    private static MapsCacheDirectory CacheDirectory;

    /// <summary>
    /// Counted only by GetInCircle and never read.
    /// </summary>
    private static long DiskCacheHit;
    private static long DiskCacheMiss;
    // cache version
    private static readonly int Version = 10001;
    /// <summary>
    /// Upper bound on entries in MapDatas; AddMap evicts the oldest entry once the count passes it.
    /// </summary>
    private static readonly int MAX_MAPS = 400;

    // call this if quit
    public static void SaveMapsCache()
    {
        // Codes that save the CacheDirectory object
        BinaryFormatter bf = new BinaryFormatter();
        string path = string.Format("{0}/maps/", Application.persistentDataPath);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        // File.Create truncates any existing maps.dat, so each save replaces the whole directory
        // snapshot.
        FileStream file = File.Create(path + "maps.dat");
        bf.Serialize(file, CacheDirectory);
        file.Close();
               
    }

    // call this to load the last CacheDirectory file if found at the filepath given,
    // otherwise create a new CacheDirectory object instance
    public static void LoadMapsCache()
    {
        var directory = string.Format("{0}/maps/", Application.persistentDataPath);
        if (!Directory.Exists(directory))
        {
            Debug.Log("Creating directory: " + directory);
            Directory.CreateDirectory(directory);
        }


        // Both a version mismatch and a missing maps.dat wipe the folder, so a tile directory or
        // tile images kept under /maps go too.
        if (File.Exists(Application.persistentDataPath + "/maps/maps.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/maps/maps.dat", FileMode.Open);          
            try
            {
                CacheDirectory = (MapsCacheDirectory)bf.Deserialize(file);
            }
            catch (Exception)
            {
                // A corrupt file, or one of an incompatible build, reads as a directory of no
                // version, so it is recreated below as an outdated one is.
                CacheDirectory = new MapsCacheDirectory();
            }
            file.Close();

            Debug.LogFormat("Cache Version: {0} Total Entries: {1}", CacheDirectory.Version, CacheDirectory.MapDatas.Count);

            // cache no longer valid if version don't match - delete everything because the cache files are probably incompatible as well.
            if (CacheDirectory.Version != Version)
            {
                Debug.LogFormat("Invalid Cache version, recreating to {0}", Version);
                // The new directory is made before the wipe, so the stale entries and their files
                // are dropped together.
                CreateNewMapsCache();
                DeleteMapFiles();
            }
        }
        else
        {
            // no directory file, which means no cache; delete all files on disk in /maps
            DeleteMapFiles();
            CreateNewMapsCache();
        }      
    }

    /// <summary>
    /// Deletes every file and subfolder under /maps, not just map images.
    /// </summary>
    static void DeleteMapFiles()
    {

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

    static void CreateNewMapsCache()
    {
        Debug.Log("CreateNewMapsCache");
        CacheDirectory = new MapsCacheDirectory();
        CacheDirectory.Version = Version;
    }

    /// <summary>
    /// Appends the new map as most recently used; the images are written on a background thread,
    /// which a lookup of the map waits for (MapData.WriteThread).
    /// </summary>
    public static void AddMap(double lat, double lon, byte[] detailedBytes, byte[] farBytes)
    {
        MapData mapData = new MapData(lat,lon);

        List<MapData> mapDatas = CacheDirectory.MapDatas;
        mapDatas.Add(mapData);

        // persist the map image to file and cleanup
        var dataPath = Application.persistentDataPath;
        Thread txThread = new Thread(() =>
        {
            // Captures dataPath, since Application.persistentDataPath is read on the main thread
            // before the thread starts.
            File.WriteAllBytes(String.Format("{0}/maps/{1}", dataPath, mapData.GetDetailedMapFilename()), detailedBytes);
            File.WriteAllBytes(String.Format("{0}/maps/{1}", dataPath, mapData.GetFarMapFilename()), farBytes);
        });
        txThread.Start();
        mapData.WriteThread = txThread;

        // Only one entry is evicted per call, so the count settles at MAX_MAPS + 1 at most after
        // any call, e.g. the 401st add drops index 0.
        if (mapDatas.Count > MAX_MAPS)
        {
            Debug.LogFormat("Deleting cached map file: {0}", mapData.GetDetailedMapFilename());
            // Index 0 is the least recently used because GetInCircle moves hits to the end and
            // AddMap appends.
            mapDatas[0].DeleteImageFiles();
            mapDatas.RemoveAt(0);
        }

        // The whole directory is rewritten on every add.
        SaveMapsCache();
        Debug.Log("Total mapdatas= " + mapDatas.Count);
    }

    // Get map at given pos within the given radius
    // will return both detailed and far map images
    public static MapCache GetInCircle(double lat, double lon, double radius, bool skipCache)
    {      
        // Walks from the end so the most recently used map within radius wins; RemoveAt(i) is safe
        // because the method returns right after.
        List<MapData> maps = CacheDirectory.MapDatas;
        List<MapData> mapsToRemove = new List<MapData>();
        // start from most recent map store
        for (int i = maps.Count - 1; i >= 0; i--)
        {
            var map = maps[i];

            // sanity pass - make sure it's close first, get shouldn't be called on all maps
            if (Math.Abs(lat - map.Lat) > 0.1 || Math.Abs(lon - map.Lon) > 0.1)
                continue;

            // find if this mapdata is inside circle
            double dist = GeoDistance.DistanceBetweenPlaces(lon, lat, map.Lon, map.Lat);
            // The radius is in whatever unit GeoDistance.DistanceBetweenPlaces returns.
            if (dist <= radius)
            {
                MapCache mapCache = new MapCache();
                mapCache.latitude = map.Lat;
                mapCache.longitude = map.Lon;

                // The images of a map added just now may still be being written.
                if (map.WriteThread != null)
                    map.WriteThread.Join();

                // crappy if-then chain to get both maps
                string filepath = String.Format("{0}/maps/{1}", Application.persistentDataPath, map.GetDetailedMapFilename());
                if (File.Exists(filepath))
                {
                    byte[] pngBytes = File.ReadAllBytes(filepath);
                    // The 2x2 size is a placeholder; LoadImage resizes the texture to the PNG's
                    // dimensions.
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(pngBytes);
                    mapCache.textureSmall = tex;
                }
                else
                {
                    // An entry whose image file is gone is queued for removal; the loop keeps
                    // looking at older entries.
                    mapsToRemove.Add(map);
                    continue;
                }

                filepath = String.Format("{0}/maps/{1}", Application.persistentDataPath, map.GetFarMapFilename());
                if (File.Exists(filepath))
                {
                    byte[] pngBytes = File.ReadAllBytes(filepath);
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(pngBytes);
                    mapCache.textureLarge = tex;
                }
                else
                {
                    mapsToRemove.Add(map);
                    continue;
                }

                // Moving the hit to the end keeps the list in LRU order for AddMap's eviction.
                maps.RemoveAt(i);
                maps.Add(map); // to maintain LRU

                // Queued entries always sit at higher indices than i, so removing them after the
                // move does not shift the hit.
                for (int j = 0; j < mapsToRemove.Count; j++)
                {
                    var mapToRemove = mapsToRemove[j];
                    mapToRemove.DeleteImageFiles();
                    maps.Remove(mapToRemove); // deleteed
                }
                mapsToRemove.Clear();

                SaveMapsCache();
                DiskCacheHit++;
                return mapCache;
            }
        }

        // Reached on a miss; broken entries found during the scan are still purged and saved.
        if (mapsToRemove.Count > 0)
        {
            for (int j = 0; j < mapsToRemove.Count; j++)
            {
                var mapToRemove = mapsToRemove[j];
                mapToRemove.DeleteImageFiles();
                maps.Remove(mapToRemove); // deleteed
            }
            mapsToRemove.Clear();
            SaveMapsCache();
        }

        DiskCacheMiss++;
        return null;
    }

    
}

[Serializable]
public class MapsCacheDirectory
{
    public int Version;
    public List<MapData> MapDatas;

    public MapsCacheDirectory()
    {
        MapDatas = new List<MapData>();
    }
}

[Serializable]
public class MapData
{
    public double Lat;
    public double Lon;

    /// <summary>
    /// The thread AddMap writes the images on; not saved, so a loaded entry has none.
    /// </summary>
    [NonSerialized]
    public Thread WriteThread;

    public MapData(double lat, double lon)
    {
        // Truncates toward zero to six decimals so the name made from Lat/Lon matches across runs,
        // e.g. 35.12345678 becomes 35.123456.
        Lat = (long)(lat * 1000000) / 1000000.0;
        Lon = (long)(lon * 1000000) / 1000000.0;
    }

    public string GetFilename(string suffix)
    {
        // Fixed width with three integer digits; a negative value keeps its minus sign, so names
        // differ in length by sign.
        string path = string.Format("{0,10:000.000000}@{1,10:000.000000}", Lat, Lon);
        // Dots become underscores so the only dot left is the .png extension.
        path = path.Replace('.', '_');
        path = string.Format("{0}{1}.png", path, suffix);

        return path;
    }

    public string GetDetailedMapFilename()
    {
        return GetFilename("@d");
    }

    public string GetFarMapFilename()
    {
        return GetFilename("@f");
    }

    /// <summary>
    /// Missing files are only logged, so the call is harmless for an entry whose images are already
    /// gone.
    /// </summary>
    public void DeleteImageFiles()
    {
        string dataPath = Application.persistentDataPath;
        string filepath = String.Format("{0}/maps/{1}", dataPath, GetDetailedMapFilename());
        if (File.Exists(filepath))
        {
            FileInfo file = new FileInfo(filepath);
            file.Delete();
        }
        else
        {
            Debug.Log("Delete imagefile failed");
        }
        filepath = String.Format("{0}/maps/{1}", dataPath, GetFarMapFilename());
        if (File.Exists(filepath))
        {
            FileInfo file = new FileInfo(filepath);
            file.Delete();
        }
        else
        {
            Debug.Log("Delete imagefile failed");
        }
    }

}
