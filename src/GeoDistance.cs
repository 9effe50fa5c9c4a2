using System;

/// <summary>
/// Distances on the earth and the scale of the map world.
/// </summary>
public static class GeoDistance
{
    const double EarthRadius = 6371000.0; // metres

    /// <summary>
    /// World units per metre: 40 m is about 1.7 units.
    /// </summary>
    public static readonly double RealtoGameWorldDistRatio = 0.0434;

    /// <summary>
    /// Great-circle distance in metres (haversine); longitude first.
    /// </summary>
    public static double DistanceBetweenPlaces(double lon1, double lat1, double lon2, double lat2)
    {
        double dLat = ToRadians(lat2 - lat1);
        double dLon = ToRadians(lon2 - lon1);
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                   Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return EarthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    static double ToRadians(double degrees)
    {
        return degrees * Math.PI / 180.0;
    }
}
