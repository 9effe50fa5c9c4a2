/*
 * Checks that the map tile cache keeps tiles on disk across runs. One test writes a tile, saves
 * the directory, and reads the tile back through a second manager, as happens after a restart. The
 * other writes a truncated directory file and expects an empty cache, with that file deleted. Both
 * tests first point the engine's persistent data path at a new temp folder.
 */
using System.IO;
using System.Threading;
using Assets.Scripts.MapCache;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class MapTileCacheTests
    {
        [Fact]
        public void PersistedTilesAreFoundAfterARestart()
        {
            Engine.PersistentDataPath = Directory.CreateTempSubdirectory("tiles").FullName;
            var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 1, 0, 0, 0, 1, 0 };

            var manager = new MapTileCacheManager();
            manager.Init();
            manager.PersistTileCache(5, 7, png);
            string tileFile = Path.Combine(Application.persistentDataPath, "maps", "5", "7.png");
            // The tile file may appear after the call returns. This polls up to 100 times at 20
            // ms, about two seconds, before the directory is saved.
            for (int i = 0; i < 100 && !File.Exists(tileFile); i++) Thread.Sleep(20);
            manager.SaveDirToDisk();

            var restarted = new MapTileCacheManager();
            restarted.Init();
            Assert.True(restarted.HasDiskTileCache(5, 7));
            // The swapped coordinates must miss, so x and y are not interchangeable in the cache
            // key.
            Assert.False(restarted.HasDiskTileCache(7, 5));
            MapTileCache tile = restarted.GetTileCache(5, 7);
            Assert.Equal(256, tile.tex.width);
            Assert.True(tile.used);
        }

        [Fact]
        public void ATruncatedDirectoryFileStartsAnEmptyCache()
        {
            Engine.PersistentDataPath = Directory.CreateTempSubdirectory("tiles").FullName;
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "maps"));
            string dirFile = Path.Combine(Application.persistentDataPath, "maps", "maptiles50001.dat");
            File.WriteAllBytes(dirFile, new byte[] { 0, 1, 0, 0 });

            var manager = new MapTileCacheManager();
            manager.Init();
            Assert.False(manager.HasDiskTileCache(5, 7));
            Assert.False(File.Exists(dirFile));
        }
    }
}
