using System;

using PCXUserControls;
using PCXLibrary;

namespace PCXModules.ModuleData
{
    public class vdGCIntersectLC
    {
        /// <summary>
        /// Stored flag, true by default. No member of this class reads it, so the point pair and
        /// the azimuth/distance record are both kept whatever its value.
        /// </summary>
        private bool LineDef2P;

        private GeoCoordinate SrcCoordinateL1P1;
        private GeoCoordinate SrcCoordinateL1P2;
        private DOAzDist SrcAZDistL1Info;
        /// <summary>
        /// Free-form line type text. The constructor sets "Geodetic", and the property passes any
        /// string through without checks.
        /// </summary>
        private string SrcLine1Type;

        private GeoCoordinate SrcCoordinateCC;
        /// <summary>
        /// Circle radius held in a DOAzDist. Only its distance and unit are exposed here, and
        /// InitCircleRadius can replace the whole object.
        /// </summary>
        private DOAzDist SrcCircleRadiusInfo;
        private string SrcRadiusType;

        /// <summary>
        /// The two output points. They start as fresh GeoCoordinate objects, and the Clean methods
        /// reset them to NaN.
        /// </summary>
        private GeoCoordinate DstCoordinateP1;
        private GeoCoordinate DstCoordinateP2;

        /// <summary>
        /// Set once in the constructor. It decides whether SetSelfies runs there and whether
        /// InitCircleRadius overwrites the radius with sample values.
        /// </summary>
        private bool _useSelfies;

        public vdGCIntersectLC(bool useSelfies)
        {
            _useSelfies = useSelfies;
            SrcCoordinateL1P1 = new GeoCoordinate();
            SrcCoordinateL1P2 = new GeoCoordinate();
            SrcAZDistL1Info = new DOAzDist();

            SrcCoordinateCC = new GeoCoordinate();
            SrcCircleRadiusInfo = new DOAzDist();

            DstCoordinateP1 = new GeoCoordinate();
            DstCoordinateP2 = new GeoCoordinate();

            // Units are set here, before SetSelfies runs. With these defaults, the sample line
            // distance is therefore taken in metres (263200) and the nautical-mile branch is not
            // used.
            LineDef2P = true;
            SrcLine1Type = "Geodetic";
            SrcAZDistL1Info.AzimuthUnit = azimuthUnit.deg;
            SrcAZDistL1Info.DistanceUnit = distanceUnit.m;

            SrcCircleRadiusInfo.DistanceUnit = distanceUnit.m;
            SrcRadiusType = "Geodetic";
            if (_useSelfies)
            {
                SetSelfies();
            }
        }

        /// <summary>
        /// Loads fixed sample inputs: line points, circle centre, radius, line azimuth/distance and
        /// the same datum string on every coordinate. It can also be called later. It overwrites
        /// only these values and leaves line types, units and the line flag as they are.
        /// </summary>
        public void SetSelfies()
        {
            SrcCoordinateL1P1.GeoLat = 52.95; SrcCoordinateL1P1.GeoLon = 4.28; SrcCoordinateL1P1.GeoHeight = 0.0;
            SrcCoordinateL1P1.GeoDatum = "WGS84;WGS84;World";
            SrcCoordinateL1P2.GeoLat = 53.95; SrcCoordinateL1P2.GeoLon = 3.28; SrcCoordinateL1P2.GeoHeight = 0.0;
            SrcCoordinateL1P2.GeoDatum = "WGS84;WGS84;World";

            SrcCoordinateCC.GeoLat = 52.95; SrcCoordinateCC.GeoLon = 3.78; SrcCoordinateCC.GeoHeight = 0.0;
            SrcCoordinateCC.GeoDatum = "WGS84;WGS84;World";
            // The radius is written as 50000 in whatever unit the radius record already has. Only
            // InitCircleRadius chooses a nautical-mile value.
            SrcCircleRadiusInfo.Distance = 50000.0;
            SrcCircleRadiusInfo.Difference = 0.0;

            DstCoordinateP1.GeoDatum = "WGS84;WGS84;World";
            DstCoordinateP2.GeoDatum = "WGS84;WGS84;World";

            SrcAZDistL1Info.Azimuth = 30.90; SrcAZDistL1Info.AzimuthB = 0.0; SrcAZDistL1Info.Distance = 263200;
            // 263200 m divided by 1852 m per nautical mile gives about 142.1166, so the sample
            // length stays the same when the unit is NM.
            if (SrcAZDistL1Info.DistanceUnit == distanceUnit.NM) { SrcAZDistL1Info.Distance = 142.1166; }
            SrcAZDistL1Info.Difference = 0.0;
        }

        public bool Line1DefinitionW2P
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
        /// Arrays use the order longitude, latitude, height. The getter builds a new array each
        /// call, so editing it leaves the stored point unchanged. The setter reads indexes 0 to 2,
        /// throws for null or for fewer than three elements, and ignores any extra ones.
        /// </summary>
        public double[] SourceLine1P1
        {
            get
            {
                return new double[] { SrcCoordinateL1P1.GeoLon, SrcCoordinateL1P1.GeoLat, SrcCoordinateL1P1.GeoHeight };
            }
            set
            {
                SrcCoordinateL1P1.GeoLon = value[0];
                SrcCoordinateL1P1.GeoLat = value[1];
                SrcCoordinateL1P1.GeoHeight = value[2];
            }
        }

        /// <summary>
        /// Swaps the whole coordinate object; a value that is not a GeoCoordinate throws
        /// InvalidCastException. Later array and datum writes go to the object set here.
        /// </summary>
        public Object SourceLine1P1Object
        {
            get
            {
                return SrcCoordinateL1P1;
            }
            set
            {
                SrcCoordinateL1P1 = (GeoCoordinate)value;
            }
        }

        public double[] SourceLine1P2
        {
            get
            {
                return new double[] { SrcCoordinateL1P2.GeoLon, SrcCoordinateL1P2.GeoLat, SrcCoordinateL1P2.GeoHeight };
            }
            set
            {
                SrcCoordinateL1P2.GeoLon = value[0];
                SrcCoordinateL1P2.GeoLat = value[1];
                SrcCoordinateL1P2.GeoHeight = value[2];
            }
        }

        public Object SourceLine1P2Object
        {
            get
            {
                return SrcCoordinateL1P2;
            }
            set
            {
                SrcCoordinateL1P2 = (GeoCoordinate)value;
            }
        }

        /// <summary>
        /// Returns six values: longitude, latitude and height of point 1, followed by the same
        /// three for point 2.
        /// </summary>
        public double[] GetSourceLine1PointsInOneArray()
        {
            return new double[] { SrcCoordinateL1P1.GeoLon, SrcCoordinateL1P1.GeoLat, SrcCoordinateL1P1.GeoHeight,
                SrcCoordinateL1P2.GeoLon, SrcCoordinateL1P2.GeoLat, SrcCoordinateL1P2.GeoHeight
            };
        }

        public string SourceLine1Type
        {
            get
            {
                return SrcLine1Type;
            }
            set
            {
                SrcLine1Type = value;
            }
        }

        /// <summary>
        /// The getter reads only point 1's datum. The setter writes the same string to all five
        /// coordinates, outputs included. DestinationDatum's setter does the same, so whichever is
        /// set last decides the datum of every point.
        /// </summary>
        public string SourceDatum
        {
            get
            {
                return SrcCoordinateL1P1.GeoDatum;
            }
            set
            {
                SrcCoordinateL1P1.GeoDatum = value;
                SrcCoordinateL1P2.GeoDatum = value;

                SrcCoordinateCC.GeoDatum = value;

                DstCoordinateP1.GeoDatum = value;
                DstCoordinateP2.GeoDatum = value;
            }
        }

        public double SourceL1Azimuth
        {
            get
            {
                return SrcAZDistL1Info.Azimuth;
            }
            set
            {
                SrcAZDistL1Info.Azimuth = value;
            }
        }

        public azimuthUnit SourceL1AzimuthUnit
        {
            get
            {
                return SrcAZDistL1Info.AzimuthUnit;
            }
            set
            {
                SrcAZDistL1Info.AzimuthUnit = value;
            }
        }

        public double SourceDistanceL1
        {
            get
            {
                return SrcAZDistL1Info.Distance;
            }
            set
            {
                SrcAZDistL1Info.Distance = value;
            }
        }

        public distanceUnit SourceDistanceL1Unit
        {
            get
            {
                return SrcAZDistL1Info.DistanceUnit;
            }
            set
            {
                SrcAZDistL1Info.DistanceUnit = value;
            }
        }

        public double[] CircleCentrePoint
        {
            get
            {
                return new double[] { SrcCoordinateCC.GeoLon, SrcCoordinateCC.GeoLat, SrcCoordinateCC.GeoHeight };
            }
            set
            {
                SrcCoordinateCC.GeoLon = value[0];
                SrcCoordinateCC.GeoLat = value[1];
                SrcCoordinateCC.GeoHeight = value[2];
            }
        }

        /// <summary>
        /// Takes the given record as the radius info in place of the current one, so its distance
        /// unit replaces the metre default. With sample values on, the radius is forced to 50000,
        /// or to 26.99784 (50000 / 1852) when the record's unit is NM.
        /// </summary>
        public void InitCircleRadius(DOAzDist dad)
        {
            SrcCircleRadiusInfo = dad;
            if (_useSelfies)
            {
                SrcCircleRadiusInfo.Distance = 50000.0;
                if (SrcCircleRadiusInfo.DistanceUnit == distanceUnit.NM) { SrcCircleRadiusInfo.Distance = 26.99784; }
                SrcCircleRadiusInfo.Difference = 0.0;
            }
        }

        public Object CircleCentrePointObject
        {
            get
            {
                return SrcCoordinateCC;
            }
            set
            {
                SrcCoordinateCC = (GeoCoordinate)value;
            }
        }

        /// <summary>
        /// Read and written as stored, in whatever unit CircleRadiusUnit holds. Changing the unit
        /// does not convert this value.
        /// </summary>
        public double CircleRadius
        {
            get
            {
                return SrcCircleRadiusInfo.Distance;
            }
            set
            {
                SrcCircleRadiusInfo.Distance = value;
            }
        }

        public distanceUnit CircleRadiusUnit
        {
            get
            {
                return SrcCircleRadiusInfo.DistanceUnit;
            }
            set
            {
                SrcCircleRadiusInfo.DistanceUnit = value;
            }
        }

        public string CircleRadiusLineType
        {
            get
            {
                return SrcRadiusType;
            }
            set
            {
                SrcRadiusType = value;
            }
        }

        /// <summary>
        /// The getter reads only output point 1's datum. The setter overwrites the datum of every
        /// source and output coordinate, exactly as SourceDatum does.
        /// </summary>
        public string DestinationDatum
        {
            get
            {
                return DstCoordinateP1.GeoDatum;
            }
            set
            {
                SrcCoordinateL1P1.GeoDatum = value;
                SrcCoordinateL1P2.GeoDatum = value;

                SrcCoordinateCC.GeoDatum = value;

                DstCoordinateP1.GeoDatum = value;
                DstCoordinateP2.GeoDatum = value;
            }
        }

        public double[] DestinationCoordinateP1
        {
            get
            {
                return new double[] { DstCoordinateP1.GeoLon, DstCoordinateP1.GeoLat, DstCoordinateP1.GeoHeight };
            }
            set
            {
                DstCoordinateP1.GeoLon = value[0];
                DstCoordinateP1.GeoLat = value[1];
                DstCoordinateP1.GeoHeight = value[2];
            }
        }

        /// <summary>
        /// NaN in all three fields marks the point as holding no result. DestinationCoordinateP1
        /// then returns three NaN values.
        /// </summary>
        public void DestinationCoordinateP1Clean()
        {
            DstCoordinateP1.GeoLon = double.NaN;
            DstCoordinateP1.GeoLat = double.NaN;
            DstCoordinateP1.GeoHeight = double.NaN;
        }

        public Object DestinationCoordinateP1Object
        {
            get
            {
                return DstCoordinateP1;
            }
            set
            {
                DstCoordinateP1 = (GeoCoordinate)value;
            }
        }

        public double[] DestinationCoordinateP2
        {
            get
            {
                return new double[] { DstCoordinateP2.GeoLon, DstCoordinateP2.GeoLat, DstCoordinateP2.GeoHeight };
            }
            set
            {
                DstCoordinateP2.GeoLon = value[0];
                DstCoordinateP2.GeoLat = value[1];
                DstCoordinateP2.GeoHeight = value[2];
            }
        }

        /// <summary>
        /// Same NaN reset as for P1, applied only to the second output point.
        /// </summary>
        public void DestinationCoordinateP2Clean()
        {
            DstCoordinateP2.GeoLon = double.NaN;
            DstCoordinateP2.GeoLat = double.NaN;
            DstCoordinateP2.GeoHeight = double.NaN;
        }

        /// <summary>
        /// Replaces output point 2; a non-GeoCoordinate value throws InvalidCastException.
        /// DestinationCoordinateP2Clean and the datum setters then act on the new object.
        /// </summary>
        public Object DestinationCoordinateP2Object
        {
            get
            {
                return DstCoordinateP2;
            }
            set
            {
                DstCoordinateP2 = (GeoCoordinate)value;
            }
        }
    }
}
