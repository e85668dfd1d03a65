using System;
using System.Collections.Generic;
using System.Linq;

namespace PCTransGeodeticLibrary.PLC
{
    /// <summary>
    /// Polygon of GeoPoints on an ellipsoid, used to check whether
    /// a point lies inside an area.
    /// </summary>
    public class GeoPolygon
    {
        private List<GeoPoint> PolygonPoints;
        private bool status;
        private ellipsoid PolygonEllipsoid;
        private GeoPoint Ll;
        private GeoPoint Ru;
        private bool CrossCalculationNotPossible = true;

        /// <summary>
        /// GeoPolygon
        /// points: latitude, longitude, height
        /// </summary>
        /// <param name="axis">Equatorial axis of the ellipsoid</param>
        /// <param name="flat">Flattening of the ellipsoid</param>
        /// <param name="points">The coordinates of the polygon points</param>
        /// <param name="rad">True when the coordinates are in radians</param>
        /// <param name="TwoElement">True when each point has two elements
        /// (no height)</param>
        public GeoPolygon(double axis,double flat,
                     double[] points,bool rad = false,bool TwoElement = false)
        {
            if ((!TwoElement) && (points.Length % 3 != 0))
            {
                status = false;
                return;
            }
            if ((TwoElement) && (points.Length % 2 != 0))
            {
                status = false;
                return;
            }
            int NrOfElements = TwoElement ? 2  : 3  ;
            PolygonPoints = new List<GeoPoint>();
            PolygonEllipsoid = new ellipsoid(axis, flat);
            for (int t = 0; t < points.Length; t += NrOfElements)
            {
                double height = NrOfElements == 3 ? points[t + 2] : double.NaN ;
                if (rad)
                {
                   GeoPoint tmpPoint = new GeoPoint(points[t], points[t + 1], height, rad);
                    tmpPoint.datumconstants = PolygonEllipsoid;
                    PolygonPoints.Add(tmpPoint);
                }
                else
                {
                    GeoPoint tmpPoint = new GeoPoint(points[t], points[t + 1],height,rad);
                    tmpPoint.datumconstants = PolygonEllipsoid;
                    PolygonPoints.Add(tmpPoint);
                }
            }
            status = true;
        }

        /// <summary>
        /// Get Bounding Box 
        /// </summary>
        /// <param name="xmarge">Margin added in longitude</param>
        /// <param name="ymarge">Margin added in latitude</param>
        public void BoundingBox(double xmarge = 0.0 ,double ymarge = 0.0 )
        {
            if (status == false)
            {
                Ll = new GeoPoint();
                Ru = new GeoPoint();
                return;
            }

            double MaxX = double.MinValue;
            double MinX = double.MaxValue;
            double MaxY = double.MinValue;
            double MinY = double.MaxValue;

            foreach (GeoPoint ptc in PolygonPoints)
            {
                if (ptc.X > MaxX) { MaxX = ptc.X; }
                if (ptc.X < MinX) { MinX = ptc.X; }
                if (ptc.Y > MaxY) { MaxY = ptc.Y; }
                if (ptc.Y < MinY) { MinY = ptc.Y; }
            }

            Ll = new GeoPoint(MinY - ymarge, MinX - xmarge, double.NaN, true);
            Ll.datumconstants = this.PolygonEllipsoid;
            Ru = new GeoPoint(MaxY + ymarge, MaxX + xmarge, double.NaN, true);
            Ru.datumconstants = this.PolygonEllipsoid;

        }

        /// <summary>
        /// Point inside bounding box yes/no
        /// </summary>
        /// <param name="pointToCheck">The point to check</param>
        /// <returns>True when the point lies inside the bounding box</returns>
        public bool PointInBoundingBox(GeoPoint pointToCheck)
        {
            bool inBox = true;

            if (pointToCheck.X < Ll.X || pointToCheck.X > Ru.X ||
                pointToCheck.Y < Ll.Y || 
                pointToCheck.Y > Ru.Y)
            {
                inBox = false;
            }
            return inBox;
        }

        /// <summary>
        /// Point in or of the polygon inside or outside yes/no
        /// </summary>
        /// <param name="pointToCheck">The point to check</param>
        /// <returns>The result as an xml fragment</returns>
        public string IsPointInterior(GeoPoint pointToCheck)
        {
            string result = "<result>inside</result>";
            int inside = 1;
            int crosspoint = 0;
            double marge2 = 1.2;
            double HMarge = 4e-07; // within this margin check
            double VMarge = 2e-07; // within this marge check
            double lon;
            lon = pointToCheck.X + 0.001;
            double lat = pointToCheck.Y;
            double attempt = 0.0;
            double tmpAzimuth = 0.0;
            GeoPoint TestPoint = new GeoPoint(lat, lon, 0.0, true);
            TestPoint.datumconstants = PolygonEllipsoid;
            CrossCalculationNotPossible = false; // prevent locking

            while (CrossCalculation(pointToCheck.Copy(), marge2, TestPoint) && !CrossCalculationNotPossible)
            {
                attempt += 1.0;
                double sign = Math.Pow(-1.0, attempt);
                tmpAzimuth += 0.01;
                if (tmpAzimuth > Math.PI / 4.0)
                {
                    CrossCalculationNotPossible = true;
                }
                else
                {
                    lon = pointToCheck.X + 0.001 * Math.Cos(sign * tmpAzimuth);
                    TestPoint =
                       new GeoPoint(pointToCheck.Y + 0.001 * Math.Sin(sign *
                                                           tmpAzimuth), lon,
                                    0.0, true);
                    TestPoint.datumconstants = this.PolygonEllipsoid;
                }
            }

            
            if (CrossCalculationNotPossible)
            {
                return "<result>Error CrossCaluculation</result>";
            }

            int Numpoints = PolygonPoints.Count - 1;
            TestPoint = TestPoint.Copy();
            TestPoint.datumconstants = PolygonEllipsoid;
            for (int i = 0; i < Numpoints; i++)
            {
                GeoPoint PolyPoint1 = PolygonPoints[i];
                GeoPoint PolyPoint2 = PolygonPoints[i + 1];
                if (InKnikPunt(pointToCheck, PolyPoint1, PolyPoint2,
                               HMarge, VMarge))
                {
                    return "<result>Point is in knikpunt</result>";

                }
                if (OnRand(pointToCheck, PolyPoint1, PolyPoint2,
                           HMarge, VMarge, marge2))
                {
                    return "<result>Point is on Rand</result>";
                }
                if (CheckCrossPoint(pointToCheck, PolyPoint1, PolyPoint2, TestPoint,
                                           HMarge, VMarge))
                {
                    inside = -inside;
                    crosspoint += 1;
                }

            }
            if (inside > 0)
            {
                result = "<result>outside</result>";
            }
            return result;
        }

        /// <summary>
        /// To avoid errors the test point will be rotated till the distance 
        /// of the polygon points to the test line is larger than
        /// the marge.
        /// </summary>
        /// <param name="PTC">Point To Check, start app line</param>
        /// <param name="marge">distance marge point and context app line</param>
        /// <param name="TestPoint">The point through which the test line 
        /// goes</param>
        /// <returns>bool true when a polygon point lies within the marge of
        /// the test line</returns>
        private bool CrossCalculation(GeoPoint PTC, double marge,
                                      GeoPoint TestPoint)
        {
            bool CrosscalculationNotPossible = false;
            int Numpoints = PolygonPoints.Count - 1;
            for (int i = 0; i < Numpoints; i++)
            {
                GeoLine running = new GeoLine(PTC.Copy(), TestPoint.Copy());
                running.TypeOfLine = GeoLine.LineType.loxodrome;
                GeoLine contextline = new GeoLine(PTC.Copy(),
                                                    PolygonPoints[i].Copy());
                contextline.TypeOfLine = GeoLine.LineType.loxodrome;

                GeodeticFunctions.PerpendicularLine(running,contextline);

                if (contextline.Distance <= marge)
                {
                    CrosscalculationNotPossible = true;
                    break;
                }
                if (i == Numpoints - 1)
                {
                    CrosscalculationNotPossible = false;
                }
            }
            return CrosscalculationNotPossible;
        }

        /// <summary>
        /// Checks if point is on knikpunt
        /// </summary>
        /// <param name="PTC">Point to check</param>
        /// <param name="PolyPoint1">First point of the polygon side</param>
        /// <param name="PolyPoint2">Second point of the polygon side</param>
        /// <param name="xmarge">Margin in longitude</param>
        /// <param name="ymarge">Margin in latitude</param>
        /// <returns>True when the point lies on one of the polygon points</returns>
        private bool InKnikPunt(GeoPoint PTC, GeoPoint PolyPoint1,
                               GeoPoint PolyPoint2,
                               double xmarge, double ymarge)
        {
            bool result = false;

            if ((Math.Abs(PTC.X - PolyPoint1.X) < xmarge && 
                Math.Abs(PTC.Y - PolyPoint1.Y) < ymarge) ||
                (Math.Abs(PTC.X - PolyPoint2.X) < xmarge && 
                Math.Abs(PTC.Y - PolyPoint2.Y) < ymarge))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Checks if point is on rand
        /// </summary>
        /// <param name="PTC">Point to check</param>
        /// <param name="PolyPoint1">First point of the polygon side</param>
        /// <param name="PolyPoint2">Second point of the polygon side</param>
        /// <param name="xmarge">Margin in longitude</param>
        /// <param name="ymarge">Margin in latitude</param>
        /// <param name="marge">Distance margin to the polygon side</param>
        /// <returns>True when the point lies on the polygon side</returns>
        private bool OnRand(GeoPoint PTC, GeoPoint PolyPoint1,
                               GeoPoint PolyPoint2,
                               double xmarge, double ymarge,
                               double marge)
        {
            bool result = false;
            if (PTC.X == PolyPoint1.X || PTC.X == PolyPoint2.X)
            {
                PTC.X = PTC.X + xmarge / 2;
            }
            double xmin = Math.Min(PolyPoint1.X, PolyPoint2.X) - xmarge;
            double xmax = Math.Max(PolyPoint1.X, PolyPoint2.X) + xmarge;
            double ymin = Math.Min(PolyPoint1.Y, PolyPoint2.Y) - ymarge;
            double ymax = Math.Max(PolyPoint1.Y, PolyPoint2.Y) + ymarge;

            if ((PTC.X > xmin && PTC.X < xmax) &&
                (PTC.Y > ymin && PTC.Y < ymax))
            {
                GeoLine contextline = new GeoLine(PolyPoint1.Copy(),
                                                      PolyPoint2.Copy());
                contextline.TypeOfLine = GeoLine.LineType.loxodrome;
                GeoLine runningline = new GeoLine(PolyPoint2.Copy(),
                                                      PTC.Copy());
                runningline.TypeOfLine = GeoLine.LineType.loxodrome;
                GeodeticFunctions.PerpendicularLine(contextline, runningline);

                if (runningline.Distance <= marge)
                {
                    result = true;
                }
            }


            return result;
        }

        /// <summary>
        /// Check if point cross point
        /// </summary>
        /// <param name="PTC">Point to check</param>
        /// <param name="PolyPoint1">First point of the polygon side</param>
        /// <param name="PolyPoint2">Second point of the polygon side</param>
        /// <param name="TestPoint">Point through which the test line goes</param>
        /// <param name="xmarge">Margin in longitude</param>
        /// <param name="ymarge">Margin in latitude</param>
        /// <returns>True when the test line crosses the polygon side</returns>
        private bool CheckCrossPoint(GeoPoint PTC, GeoPoint PolyPoint1, 
            GeoPoint PolyPoint2,
                            GeoPoint TestPoint, 
                            double xmarge, double ymarge)
        {
            bool result = false;

            GeoLine runningline = new GeoLine(PTC.Copy(), TestPoint.Copy());
            runningline.TypeOfLine = GeoLine.LineType.loxodrome;
            GeoLine contextline = new GeoLine(PolyPoint1.Copy(),
                                                  PolyPoint2.Copy());
            contextline.TypeOfLine = GeoLine.LineType.loxodrome;

            GeoPoint pssln = new GeoPoint(GeodeticFunctions.CrossLine(runningline,contextline), true);

            if (pssln.Y != 40.0 && pssln.X > PTC.X)
            {
                if (((pssln.Y < PolyPoint2.Y + ymarge && 
                    pssln.Y > PolyPoint1.Y - ymarge) ||
                     (pssln.Y > PolyPoint2.Y - ymarge && 
                     pssln.Y < PolyPoint1.Y + ymarge)) &&
                    ((pssln.X < PolyPoint2.X + xmarge && 
                    pssln.X > PolyPoint1.X - xmarge) ||
                     (pssln.X > PolyPoint2.X - xmarge && 
                     pssln.X < PolyPoint1.X + xmarge)))
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
