/*
 * Holds the input and output state of a frame transformation between ITRF and ETRF realisations.
 * This covers source and destination geographic points, their ECEF coordinates, a station point
 * and azimuth and distance results. SrcFrames and DstFrames return the frame names to choose from
 * and also preset the matching datum. The FE strings then wrap the current frame and epoch in a
 * CRSecef XML fragment. The Clean methods set values to NaN so they read as unset until a
 * computation fills them.
 */
using System;
using PCXUserControls;
using PCXLibrary;

namespace PCXModules.ModuleData
{
    public class vdITRS_ETRS
    {
        private GeoCoordinate _SrcGeoPoint = new GeoCoordinate();
        private GeoCoordinate _DstGeoPoint = new GeoCoordinate();
        private GeoCoordinate _EurefStation = new GeoCoordinate();
        /// <summary>
        /// Azimuth and distance start in degrees and meters. The Azimuth, Distance, Difference and
        /// unit properties at the end of the class read and write this object directly.
        /// </summary>
        private DOAzDist _AzDistInfo = new DOAzDist()
        {
            AzimuthUnit=azimuthUnit.deg,
            DistanceUnit=distanceUnit.m
        };

        public vdITRS_ETRS(bool useSelfies)
        {
            // Both ECEF points start at the origin with a fixed datum string, so srcECEF and
            // dstECEF are non-null right after construction.
            srcECEF = new XYZCoordinate() { X = 0, Y = 0, Z = 0, XYZDatum = "WGS84;WGS84;World" };
            dstECEF = new XYZCoordinate() { X = 0, Y = 0, Z = 0, XYZDatum = "WGS84;WGS84;World" };
            if (useSelfies)
            {
                SetSelfies();
            }
        }

        public void SetSelfies()
        {
            // Selfies: 52°57′N 4°17′E / 52.95°N 4.28°E
            _SrcGeoPoint.GeoLat = 52.950d;
            _SrcGeoPoint.GeoLon = 4.280d;
            _SrcGeoPoint.GeoHeight = 0d;
            _SrcGeoPoint.GeoDatum = "";
        }

        public String SourceDatum
        {
            get { return _SrcGeoPoint.GeoDatum; }
            set { _SrcGeoPoint.GeoDatum = value; }
        }
        public double[] SourceGeoPoint
        {
            // The array order is longitude, latitude, height. Each get builds a new array, so
            // edits to the returned array do not reach the stored point.
            get { return new double[3] { _SrcGeoPoint.GeoLon, _SrcGeoPoint.GeoLat, _SrcGeoPoint.GeoHeight }; }
            // The setter reads indexes 0 to 2, so a shorter array throws IndexOutOfRangeException.
            set { _SrcGeoPoint.GeoLon = value[0]; _SrcGeoPoint.GeoLat = value[1]; _SrcGeoPoint.GeoHeight = value[2]; }
        }
        public object SourceGeoObject
        {
            get { return _SrcGeoPoint; }
            // Replaces the whole source point, and a value of another type fails the cast with
            // InvalidCastException.
            set { _SrcGeoPoint = (GeoCoordinate)value; }
        }
        public String[] SrcFrames(bool itrs)
        {
            String[] frames = null;

            // With itrs true the sources are ITRF frames, and DstFrames with the same flag lists
            // ETRF frames. Passing one flag to both therefore gives an ITRF-to-ETRF pair, and
            // false gives the reverse. Each call also resets SourceDatum to the first listed
            // frame.
            if (itrs)
            {
                frames = new String[4] {"ITRF2000",
                                        "ITRF2005",
                                        "ITRF2008",
                                        "ITRF2014"};
                SourceDatum = "ITRF2000";
            }
            else
            {
                frames = new String[3] {"ETRF2000",
                                        "ETRF2005",
                                        "ETRF2014"};
                SourceDatum = "ETRF2000";
            }

            return frames;
        }
        public String[] DstFrames(bool itrs)
        {
            String[] frames = null;

            if (itrs)
            {
                frames = new String[3] {"ETRF2000",
                                        "ETRF2005",
                                        "ETRF2014"};
                DestinationDatum = "ETRF2000";
            }
            else
            {
                frames = new String[4] {"ITRF2000",
                                        "ITRF2005",
                                        "ITRF2008",
                                        "ITRF2014"};
                DestinationDatum = "ITRF2000";
            }

            return frames;
        }
        public double SourceEpoch
        {
            get;
            set;
        }
        public String SourceFE
        {
            // The epoch comes from DestinationEpoch truncated by Math.Floor, e.g. 2015.62 becomes
            // 2015, and is formatted with the current culture.
            get { return String.Format("<CRSecef><frame>{0}</frame><epoch>{1}</epoch></CRSecef>", SourceDatum, Math.Floor(DestinationEpoch)); }
        }
        public String SourceFEinverse
        {
            // Writes the full DestinationEpoch with invariant culture, so 2015.62 appears as
            // "2015.62" in any locale.
            get { return String.Format(System.Globalization.CultureInfo.InvariantCulture, "<CRSecef><frame>{0}</frame><epoch>{1}</epoch></CRSecef>", SourceDatum, DestinationEpoch); }
        }
        public XYZCoordinate srcECEF
        {
            get;
            set;
        }

        public String DestinationDatum
        {
            get { return _DstGeoPoint.GeoDatum; }
            set { _DstGeoPoint.GeoDatum = value; }
        }
        public double[] DestinationGeoPoint
        {
            get { return new double[3] { _DstGeoPoint.GeoLon, _DstGeoPoint.GeoLat, _DstGeoPoint.GeoHeight }; }
            set { _DstGeoPoint.GeoLon = value[0]; _DstGeoPoint.GeoLat = value[1]; _DstGeoPoint.GeoHeight = value[2]; }
        }
        public void DestinationGeoPointClean()
        {
            _DstGeoPoint.GeoLon = Double.NaN;
            _DstGeoPoint.GeoLat = Double.NaN;
            _DstGeoPoint.GeoHeight = Double.NaN;
        }
        public object DestinationGeoObject
        {
            get { return _DstGeoPoint; }
            set { _DstGeoPoint = (GeoCoordinate)value; }
        }
        public double DestinationEpoch
        {
            get;
            set;
        }
        public String DestinationFE
        {
            // Invariant culture keeps a period as the decimal separator, e.g. epoch 2015.62 yields
            // <epoch>2015.62</epoch>.
            get { return String.Format(System.Globalization.CultureInfo.InvariantCulture, "<CRSecef><frame>{0}</frame><epoch>{1}</epoch></CRSecef>", DestinationDatum, DestinationEpoch); }
        }
        public String DestinationFEinverse
        {
            // Math.Floor keeps only the whole year of the epoch, e.g. 2015.62 gives 2015.
            get { return String.Format("<CRSecef><frame>{0}</frame><epoch>{1}</epoch></CRSecef>", DestinationDatum, Math.Floor(DestinationEpoch)); }
        }

        public double[] StationPoint
        {
            get { return new double[3] { _EurefStation.GeoLon, _EurefStation.GeoLat, _EurefStation.GeoHeight }; }
            set { _EurefStation.GeoLon = value[0]; _EurefStation.GeoLat = value[1]; _EurefStation.GeoHeight = value[2]; }
        }

        public XYZCoordinate dstECEF
        {
            get;
            set;
        }
        public void CleandstECEF()
        {
            // Only the three ordinates become NaN; the datum string is left as it is.
            dstECEF.X = Double.NaN;
            dstECEF.Y = Double.NaN;
            dstECEF.Z = Double.NaN;
        }
        public void CleansrcECEF()
        {
            srcECEF.X = Double.NaN;
            srcECEF.Y = Double.NaN;
            srcECEF.Z = Double.NaN;
        }
        public void CleanStation()
        {
            // StationPoint returns these same values in longitude, latitude, height order.
            _EurefStation.GeoLat = Double.NaN;
            _EurefStation.GeoLon = Double.NaN;
            _EurefStation.GeoHeight = Double.NaN;
        }

        public Double Azimuth
        {
            get { return _AzDistInfo.Azimuth; }
            set { _AzDistInfo.Azimuth = value; }
        }
        public azimuthUnit AzimuthUnit
        {
            get { return _AzDistInfo.AzimuthUnit; }
            set { _AzDistInfo.AzimuthUnit = value; }
        }
        public Double Distance
        {
            get { return _AzDistInfo.Distance; }
            set { _AzDistInfo.Distance = value; }
        }
        public distanceUnit DistanceUnit
        {
            get { return _AzDistInfo.DistanceUnit; }
            set { _AzDistInfo.DistanceUnit = value; }
        }
        public Double Difference
        {
            get { return _AzDistInfo.Difference; }
            set { _AzDistInfo.Difference = value; }
        }
    }
}
