/*
 * Carries one set of azimuth, back azimuth, distance and height-difference values with their
 * units; the constructor starts every number at NaN.
 */
using PCXLibrary;

namespace PCXUserControls
{
    public class DOAzDist
    {
        public DOAzDist() { this.Azimuth = double.NaN; this.AzimuthB = double.NaN; this.Distance = double.NaN; this.Difference = double.NaN; }

        public double Azimuth { get; set; }
        public double AzimuthB { get; set; }
        public azimuthUnit AzimuthUnit { get; set; }
        public double Distance { get; set; }
        public distanceUnit DistanceUnit { get; set; }
        public double Difference { get; set; }
    }
}
