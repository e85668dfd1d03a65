/*
 * Scales planar map coordinates between meters and display units, using a unit string given at
 * construction. The two point conversions and the distance helper all get their factor from
 * DisplayResolution. An unrecognised unit string therefore gives NaN results throughout.
 */
using System;

namespace PCXModules.Converter
{
    public class MapXYConverter
    {
        private String _mapUnit;

        public MapXYConverter(String MapUnit)
        {
            _mapUnit = MapUnit;
        }

        public double[] MeterToDisplay(double[] point)
        {
            return ConvertMapPoint(point, true);
        }

        public double[] DisplayToMeter(double[] point)
        {
            return ConvertMapPoint(point, false);
        }

        public double DistanceToDisplay(double[] P1, double[] P2)
        {
            double d_east = Math.Pow(P2[0] - P1[0], 2);
            double d_north = Math.Pow(P2[1] - P1[1], 2);
            double dist = Math.Sqrt(d_east + d_north);
            // The Euclidean distance over the first two ordinates is in meters, so the
            // meter-to-display factor is applied. For P1 (0,0), P2 (3,4) and unit "mm.x" this
            // gives 5 × 1000 = 5000.
            dist *= DisplayResolution(true);
            return dist;
        }

        private double[] ConvertMapPoint(double[] point, bool InputIsMeter)
        {
            double[] newPoint = new double[3];
            double ScaleFactor = DisplayResolution(InputIsMeter);
            newPoint[0] = point[0] * ScaleFactor;
            newPoint[1] = point[1] * ScaleFactor;
            // Only X and Y are scaled and the third ordinate passes through unchanged. The input
            // needs at least three elements, e.g. 1.5 m under "cm.xx" becomes 150.
            newPoint[2] = point[2];
            return newPoint;
        }

        private double DisplayResolution(bool InputIsMeter)
        {
            // NaN remains the result for any unit string not matched below, e.g. "km".
            double ScaleFactor = Double.NaN;
            switch (_mapUnit)
            {
                case "m.xxxx":
                    ScaleFactor = InputIsMeter ? 1.0 : 1.0;
                    break;
                case "dm.xxx":
                    ScaleFactor = InputIsMeter ? 10.0 : 0.1;
                    break;
                case "cm.xx":
                    ScaleFactor = InputIsMeter ? 100 : 0.01;
                    break;
                case "mm.xx":
                case "mm.x":
                    ScaleFactor = InputIsMeter ? 1000 : 0.001;
                    break;
                default:
                    break;
            }
            return ScaleFactor;
        }
    }
}
