/*
 * Holds two serializable integer counters, seen and caught, for one entry.
 */
using System;

namespace Zallevex.JsonContractor
{
    [Serializable]
    public class HeroDexEntry
    {
        public Int32 seen;
        public Int32 caught;
    }
}
