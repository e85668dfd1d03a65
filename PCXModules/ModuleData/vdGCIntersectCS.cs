/*
 * Holds two circles and the two points where they intersect. Each circle is a centre
 * GeoCoordinate, a DOAzDist whose Distance is the radius, and a radius line-type string.
 * SourceDatum and DestinationDatum set both points of their pair at once but read back only the
 * first. Centres and results pass in and out as longitude, latitude, height arrays or as whole
 * GeoCoordinate objects, and GetCirclesPointsInOneArray packs both centres into one array. The
 * line-type strings start as "Geodetic" and are only stored here.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

using PCXUserControls;

using PCXLibrary;


namespace PCXModules.ModuleData
{
    public class vdGCIntersectCS
    {
        //--------
        //Source
        //--------
        private bool   _useSelfies;
        private GeoCoordinate SrcCoordinateCC1;         //Circle Source 1: CenterPoint
        private DOAzDist      SrcCircle1RadiusInfo;     //Circle Source 1: Radius Info
        private string        Src1RadiusType;

        private GeoCoordinate SrcCoordinateCC2;         //Circle Source 2: Center Point
        private DOAzDist      SrcCircle2RadiusInfo;     //Circle Source 2: Radius Info
        private string        Src2RadiusType;

        //-------------
        //Destination
        //-------------
        private GeoCoordinate DstCoordinateP1;          //It has intersections,but this is P1
        private GeoCoordinate DstCoordinateP2;          //...and P2


        //------------------------------------
        //Constructor
        //------------------------------------
        public vdGCIntersectCS(bool useSelfies)
        {
            _useSelfies        = useSelfies;

            SrcCoordinateCC1    = new GeoCoordinate();
            SrcCircle1RadiusInfo= new DOAzDist();
            SrcCoordinateCC2    = new GeoCoordinate();
            SrcCircle2RadiusInfo= new DOAzDist();

            Src1RadiusType      = "Geodetic";
            Src2RadiusType      = "Geodetic";

            DstCoordinateP1     = new GeoCoordinate();
            DstCoordinateP2     = new GeoCoordinate();

            if (_useSelfies)
                SetSelfies();
        }

        //--------------------------------
        //VMD for Source & Destination 
        //Set some values, etc. 
        //--------------------------------
        public void SetSelfies()
        {
            // The sample centres lie on the same latitude, one degree of longitude apart. The
            // result points also receive a datum here, so they carry one before any values are
            // written to them.
            SrcCoordinateCC1.GeoLat      = 52.95;
            SrcCoordinateCC1.GeoLon      = 4.28;
            SrcCoordinateCC1.GeoHeight   = 0.0000;
            SrcCoordinateCC1.GeoDatum    = "WGS84;WGS84;World";

            SrcCoordinateCC2.GeoLat      = 52.95;
            SrcCoordinateCC2.GeoLon      = 3.28;
            SrcCoordinateCC2.GeoHeight   = 0.0000;
            SrcCoordinateCC2.GeoDatum    = "WGS84;WGS84;World";

            DstCoordinateP1.GeoDatum     = "WGS84;WGS84;World";
            DstCoordinateP2.GeoDatum     = "WGS84;WGS84;World";

            // The sample radius is 50000 in the radius unit. When that unit is already NM it is
            // scaled by 0.0005399568 (1/1852), giving 26.99784. The constructor leaves
            // DistanceUnit at the DOAzDist default, so which branch runs depends on that default.
            SrcCircle1RadiusInfo.Distance = 50000.0000;
            if (SrcCircle1RadiusInfo.DistanceUnit == distanceUnit.NM)
                SrcCircle1RadiusInfo.Distance = SrcCircle1RadiusInfo.Distance * 0.0005399568;
            SrcCircle1RadiusInfo.Difference = 0.0000;

            // Circle 2 is handled the same way: 60000 becomes 32.397408 when its unit is NM.
            SrcCircle2RadiusInfo.Distance = 60000.0000;
            if (SrcCircle2RadiusInfo.DistanceUnit == distanceUnit.NM)
                SrcCircle2RadiusInfo.Distance = SrcCircle2RadiusInfo.Distance * 0.0005399568;
            SrcCircle2RadiusInfo.Difference = 0.0000;
        }

        public string SourceDatum
        {
            set
            {
                SrcCoordinateCC1.GeoDatum = value;
                SrcCoordinateCC2.GeoDatum = value;
            }
            // Returns only circle 1's datum, so after Circle2CentrePointObject is assigned the two
            // datums may differ.
            get { return SrcCoordinateCC1.GeoDatum; }
        }

        public double[] Circle1CentrePoint
        {
            set
            {
                SrcCoordinateCC1.GeoLon    = value[0];
                SrcCoordinateCC1.GeoLat    = value[1];
                SrcCoordinateCC1.GeoHeight = value[2];
            }
            get
            {
                return new double[3] { SrcCoordinateCC1.GeoLon, SrcCoordinateCC1.GeoLat, SrcCoordinateCC1.GeoHeight };
            }
        }

        public object Circle1CentrePointObject
        {
            set { SrcCoordinateCC1 = (GeoCoordinate)value; }
            get { return SrcCoordinateCC1; }
        }

        /// <summary>
        /// Stores the number only; changing Circle1RadiusUnit afterwards does not convert it.
        /// </summary>
        public double Circle1Radius
        {
            set { SrcCircle1RadiusInfo.Distance = value; }
            get { return SrcCircle1RadiusInfo.Distance; }
        }

        public distanceUnit Circle1RadiusUnit
        {
            set { SrcCircle1RadiusInfo.DistanceUnit = value; }
            get { return SrcCircle1RadiusInfo.DistanceUnit; }
        }

        public string Circle1RadiusLineType
        {
            get
            {
                return Src1RadiusType;
            }
            set
            {
                Src1RadiusType = value;
            }
        }

        public double[] Circle2CentrePoint
        {
            set
            {
                // Longitude comes first, as for circle 1, and a short array throws
                // IndexOutOfRangeException.
                SrcCoordinateCC2.GeoLon    = value[0];
                SrcCoordinateCC2.GeoLat    = value[1];
                SrcCoordinateCC2.GeoHeight = value[2];
            }
            get
            {
                return new double[3] { SrcCoordinateCC2.GeoLon, SrcCoordinateCC2.GeoLat, SrcCoordinateCC2.GeoHeight };
            }
        }

        public object Circle2CentrePointObject
        {
            set { SrcCoordinateCC2 = (GeoCoordinate)value; }
            get { return SrcCoordinateCC2; }
        }

        public double Circle2Radius
        {
            // Like Circle1Radius, this sets the number without any unit conversion.
            set { SrcCircle2RadiusInfo.Distance = value; }
            get { return SrcCircle2RadiusInfo.Distance; }
        }

        public distanceUnit Circle2RadiusUnit
        {
            set { SrcCircle2RadiusInfo.DistanceUnit = value; }
            get { return SrcCircle2RadiusInfo.DistanceUnit; }
        }

        public string Circle2RadiusLineType
        {
            get
            {
                return Src2RadiusType;
            }
            set
            {
                Src2RadiusType = value;
            }
        }

        /// <summary>
        /// Lists circle 1 and then circle 2, each as longitude, latitude, height. With the sample
        /// values the result is {4.28, 52.95, 0, 3.28, 52.95, 0}.
        /// </summary>
        public double[] GetCirclesPointsInOneArray()
        {
            return new double[6] { SrcCoordinateCC1.GeoLon, SrcCoordinateCC1.GeoLat, SrcCoordinateCC1.GeoHeight,
                                   SrcCoordinateCC2.GeoLon, SrcCoordinateCC2.GeoLat, SrcCoordinateCC2.GeoHeight  };
        }

        //---------------------
        //Int. Point 1:intersections of the 2 circles
        //---------------------
        public string DestinationDatum
        {
            // Writes the datum to both result points, while the getter reads P1 only.
            set { DstCoordinateP1.GeoDatum = value; DstCoordinateP2.GeoDatum = value; }
            get { return DstCoordinateP1.GeoDatum; }
        }

        public double[] DestinationCoordinateP1
        {
            set
            {
                // Longitude comes first, and an array shorter than three elements throws
                // IndexOutOfRangeException.
                DstCoordinateP1.GeoLon    = value[0];
                DstCoordinateP1.GeoLat    = value[1];
                DstCoordinateP1.GeoHeight = value[2];
            }
            get
            {
                return new double[3] { DstCoordinateP1.GeoLon, DstCoordinateP1.GeoLat, DstCoordinateP1.GeoHeight };
            }
        }

        public void DestinationCoordinateP1Clean()
        {
            // NaN marks a missing first intersection and must be tested with double.IsNaN, since
            // NaN never equals itself; the datum is kept.
            DstCoordinateP1.GeoLon    = double.NaN;
            DstCoordinateP1.GeoLat    = double.NaN;
            DstCoordinateP1.GeoHeight = double.NaN;
        }

        public object DestinationCoordinateP1Object
        {
            set
            {
                // Replaces the whole P1 object, including its datum, so that datum may then differ
                // from P2's and from the value DestinationDatum last set. Anything that is not a
                // GeoCoordinate throws InvalidCastException.
                DstCoordinateP1 = (GeoCoordinate)value;
            }
            get { return DstCoordinateP1; }
        }

        //---------------------
        //Int. Point 2:intersections of the 2 circles
        //---------------------
        public double[] DestinationCoordinateP2
        {
            set
            {
                DstCoordinateP2.GeoLon    = value[0];
                DstCoordinateP2.GeoLat    = value[1];
                DstCoordinateP2.GeoHeight = value[2];
            }
            get
            {
                return new double[3] { DstCoordinateP2.GeoLon, DstCoordinateP2.GeoLat, DstCoordinateP2.GeoHeight };
            }
        }

        public void DestinationCoordinateP2Clean()
        {
            // Clears the second point independently of the first, in the same way, and keeps its
            // datum.
            DstCoordinateP2.GeoLon    = double.NaN;
            DstCoordinateP2.GeoLat    = double.NaN;
            DstCoordinateP2.GeoHeight = double.NaN;
        }

        public object DestinationCoordinateP2Object
        {
            set
            {
                // Replaces the whole P2 object, with the same datum and cast behaviour as
                // DestinationCoordinateP1Object.
                DstCoordinateP2 = (GeoCoordinate)value;
            }
            get { return DstCoordinateP2; }
        }

    }
    
}
