using System;
using KdTree.Math;

namespace GridService.Grids
{
  /// <summary>
  /// Metric of the EUREF station tree: great-circle distance in km between two points {lat, lon} in degrees.
  /// </summary>
  public class GeoMathD : DoubleMath
  {
    private const double EarthRadius = 6371.0; // mean radius in km

    /// <summary>
    /// Points are {lat, lon} in degrees, using the haversine formula.
    /// </summary>
    public override double DistanceBetweenPoints(double[] a, double[] b)
    {
      double lat1 = a[0] * Math.PI / 180.0;
      double lat2 = b[0] * Math.PI / 180.0;
      double dLat = lat2 - lat1;
      double dLon = (b[1] - a[1]) * Math.PI / 180.0;
      double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
      // Clamping to 1 stops rounding from pushing Asin to NaN.
      return 2 * EarthRadius * Math.Asin(Math.Min(1.0, Math.Sqrt(h)));
    }
  }
}
