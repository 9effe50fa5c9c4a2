using System;

namespace Assets.Scripts.MapCache
{
    /// <summary>
    /// A map tile's x-y, as kept in MapTilesDirectory.LastUsed.
    /// </summary>
    [Serializable]
    public class XYPair
    {
        public int X;
        public int Y;

        public XYPair(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
