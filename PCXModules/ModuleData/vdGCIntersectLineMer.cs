/*
 * Holds the inputs and output for relating a line to a meridian: the line as two points plus an
 * azimuth/distance record, the meridian as a full coordinate, and one destination point. Nothing
 * is computed here. Properties expose each coordinate as a [longitude, latitude, height] array or
 * as its GeoCoordinate object. The constructor builds all objects, sets degree and metre units and
 * the "Geodetic" line type, then may load sample values through SetSelfies. Both datum setters
 * write one string into all four coordinates, and DestinationCoordinateClean resets the output to
 * NaN.
 */
using System;

using PCXUserControls;
using PCXLibrary;

namespace PCXModules.ModuleData
{
    public class vdGCIntersectLineMer
    {
        /// <summary>
        /// Stored flag, true by default. Nothing in this class reads it, so both the point pair and
        /// the azimuth/distance values are kept regardless of its value.
        /// </summary>
        private bool LineDef2P;
        private GeoCoordinate SrcCoordinateLP1;
        private GeoCoordinate SrcCoordinateLP2;
        private DOAzDist SrcAZDistInfo;
        private string SrcLineType;

        /// <summary>
        /// The meridian is stored as a whole coordinate. The sample sets longitude 3.0 and latitude
        /// 0.0, and the Meridian array carries all three fields.
        /// </summary>
        private GeoCoordinate SrcCoordinateMer;

        private GeoCoordinate DstCoordinate;

        /// <summary>
        /// Has no access modifier, so it is private. It is fixed at construction and read only
        /// there.
        /// </summary>
        bool _useSelfies;

        public vdGCIntersectLineMer(bool useSelfies)
        {
            _useSelfies = useSelfies;
            SrcCoordinateLP1 = new GeoCoordinate();
            SrcCoordinateLP2 = new GeoCoordinate();
            SrcAZDistInfo = new DOAzDist();
            SrcCoordinateMer = new GeoCoordinate();
            DstCoordinate = new GeoCoordinate();
            LineDef2P = true;
            SrcAZDistInfo.AzimuthUnit = azimuthUnit.deg;
            // Metres is set before SetSelfies, so the sample distance stays 18560. The NM branch
            // is taken only if SetSelfies is called again after the unit has been changed.
            SrcAZDistInfo.DistanceUnit = distanceUnit.m;
            SrcLineType = "Geodetic";
            if (_useSelfies)
            {
                SetSelfies();
            }
        }

        /// <summary>
        /// Loads fixed sample line points, meridian point, datum strings and line azimuth/distance.
        /// Line type, units and the line flag are left unchanged.
        /// </summary>
        public void SetSelfies()
        {
            SrcCoordinateLP1.GeoLat = 52.95; SrcCoordinateLP1.GeoLon = 4.28; SrcCoordinateLP1.GeoHeight = 0.0;
            SrcCoordinateLP1.GeoDatum = "WGS84;WGS84;World";
            SrcCoordinateLP2.GeoLat = 53.95; SrcCoordinateLP2.GeoLon = 5.28; SrcCoordinateLP2.GeoHeight = 0.0;
            SrcCoordinateLP2.GeoDatum = "WGS84;WGS84;World";

            SrcCoordinateMer.GeoLat = 0.0; SrcCoordinateMer.GeoLon = 3.0; SrcCoordinateMer.GeoHeight = 0.0;
            SrcCoordinateMer.GeoDatum = "WGS84;WGS84;World";

            DstCoordinate.GeoDatum = "WGS84;WGS84;World";

            SrcAZDistInfo.Azimuth = 45.0; SrcAZDistInfo.AzimuthB = 0.0; SrcAZDistInfo.Distance = 18560;
            // 18560 / 1852 is about 10.0216, the same sample length expressed in nautical miles.
            if (SrcAZDistInfo.DistanceUnit == distanceUnit.NM) { SrcAZDistInfo.Distance = 10.02159830; }
            SrcAZDistInfo.Difference = 0.0;
        }

        public bool LineDefinitionW2P
        {
            get
            {
                return LineDef2P;
            }
            set
            {
                LineDef2P = value;
            }
        }

        /// <summary>
        /// Arrays use the order longitude, latitude, height, and each get builds a new array. The
        /// setter needs at least three elements, throws on null or shorter input, and ignores extra
        /// elements.
        /// </summary>
        public double[] SourceLineP1
        {
            get
            {
                return new double[] { SrcCoordinateLP1.GeoLon, SrcCoordinateLP1.GeoLat, SrcCoordinateLP1.GeoHeight };
            }
            set
            {
                SrcCoordinateLP1.GeoLon = value[0];
                SrcCoordinateLP1.GeoLat = value[1];
                SrcCoordinateLP1.GeoHeight = value[2];
            }
        }

        /// <summary>
        /// Replaces the stored object; a value that is not a GeoCoordinate throws
        /// InvalidCastException. Later array and datum writes target the new object.
        /// </summary>
        public Object SourceLineP1Object
        {
            get
            {
                return SrcCoordinateLP1;
            }
            set
            {
                SrcCoordinateLP1 = (GeoCoordinate)value;
            }
        }

        public double[] SourceLineP2
        {
            get
            {
                return new double[] { SrcCoordinateLP2.GeoLon, SrcCoordinateLP2.GeoLat, SrcCoordinateLP2.GeoHeight };
            }
            set
            {
                SrcCoordinateLP2.GeoLon = value[0];
                SrcCoordinateLP2.GeoLat = value[1];
                SrcCoordinateLP2.GeoHeight = value[2];
            }
        }

        public Object SourceLineP2Object
        {
            get
            {
                return SrcCoordinateLP2;
            }
            set
            {
                SrcCoordinateLP2 = (GeoCoordinate)value;
            }
        }

        /// <summary>
        /// Six values: longitude, latitude and height of point 1, then the same for point 2.
        /// </summary>
        public double[] GetSourceLinePointsInOneArray()
        {
            return new double[] { SrcCoordinateLP1.GeoLon, SrcCoordinateLP1.GeoLat, SrcCoordinateLP1.GeoHeight,
                SrcCoordinateLP2.GeoLon, SrcCoordinateLP2.GeoLat, SrcCoordinateLP2.GeoHeight
            };
        }

        public string SourceLineType
        {
            get
            {
                return SrcLineType;
            }
            set
            {
                SrcLineType = value;
            }
        }

        /// <summary>
        /// The getter reads only point 1's datum. The setter writes the same string to both line
        /// points, the meridian point and the output, so DestinationDatum and this setter overwrite
        /// each other.
        /// </summary>
        public string SourceDatum
        {
            get
            {
                return SrcCoordinateLP1.GeoDatum;
            }
            set
            {
                SrcCoordinateLP1.GeoDatum = value;
                SrcCoordinateLP2.GeoDatum = value;

                SrcCoordinateMer.GeoDatum = value;

                DstCoordinate.GeoDatum = value;
            }
        }

        public double SourceAzimuth
        {
            get
            {
                return SrcAZDistInfo.Azimuth;
            }
            set
            {
                SrcAZDistInfo.Azimuth = value;
            }
        }

        public azimuthUnit SourceAzimuthUnit
        {
            get
            {
                return SrcAZDistInfo.AzimuthUnit;
            }
            set
            {
                SrcAZDistInfo.AzimuthUnit = value;
            }
        }

        public double SourceDistance
        {
            get
            {
                return SrcAZDistInfo.Distance;
            }
            set
            {
                SrcAZDistInfo.Distance = value;
            }
        }

        public distanceUnit SourceDistanceUnit
        {
            get
            {
                return SrcAZDistInfo.DistanceUnit;
            }
            set
            {
                SrcAZDistInfo.DistanceUnit = value;
            }
        }

        /// <summary>
        /// The setter reads indexes 0 to 2 in longitude, latitude, height order. The getter returns
        /// a fresh copy of those three values.
        /// </summary>
        public double[] Meridian
        {
            get
            {
                return new double[] { SrcCoordinateMer.GeoLon, SrcCoordinateMer.GeoLat, SrcCoordinateMer.GeoHeight };
            }
            set
            {
                SrcCoordinateMer.GeoLon = value[0];
                SrcCoordinateMer.GeoLat = value[1];
                SrcCoordinateMer.GeoHeight = value[2];
            }
        }

        public Object MeridianObject
        {
            get
            {
                return SrcCoordinateMer;
            }
            set
            {
                SrcCoordinateMer = (GeoCoordinate)value;
            }
        }

        public double[] DestinationCoordinate
        {
            get
            {
                return new double[] { DstCoordinate.GeoLon, DstCoordinate.GeoLat, DstCoordinate.GeoHeight };
            }
            set
            {
                DstCoordinate.GeoLon = value[0];
                DstCoordinate.GeoLat = value[1];
                DstCoordinate.GeoHeight = value[2];
            }
        }

        /// <summary>
        /// NaN in every field marks the output as holding no result. DestinationCoordinate then
        /// returns three NaN values.
        /// </summary>
        public void DestinationCoordinateClean()
        {
            DstCoordinate.GeoLon = double.NaN;
            DstCoordinate.GeoLat = double.NaN;
            DstCoordinate.GeoHeight = double.NaN;
        }

        /// <summary>
        /// Swaps the output object; a non-GeoCoordinate value throws InvalidCastException.
        /// </summary>
        public Object DestinationCoordinateObject
        {
            get
            {
                return DstCoordinate;
            }
            set
            {
                DstCoordinate = (GeoCoordinate)value;
            }
        }

        /// <summary>
        /// The getter reads the output's datum. The setter writes all four coordinates, the same
        /// set SourceDatum writes.
        /// </summary>
        public string DestinationDatum
        {
            get
            {
                return DstCoordinate.GeoDatum;
            }
            set
            {
                SrcCoordinateLP1.GeoDatum = value;
                SrcCoordinateLP2.GeoDatum = value;

                SrcCoordinateMer.GeoDatum = value;

                DstCoordinate.GeoDatum = value;
            }
        }
    }
}
