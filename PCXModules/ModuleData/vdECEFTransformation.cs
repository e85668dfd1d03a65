/*
 * Holds the inputs and results of a conversion between geodetic and ECEF coordinates. There is a
 * source point and a destination point, and each is kept both as a GeoCoordinate (latitude,
 * longitude, height, datum) and as an XYZCoordinate (X, Y, Z, datum). Callers reach each point
 * through a datum string, a three-element array or the whole coordinate object. The array
 * properties always use the order longitude, latitude, height (or X, Y, Z), and their getters
 * build a new array on each read. The Clean methods set the destination values to NaN and leave
 * the datum unchanged.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using PCXLibrary;

using PCXUserControls;

namespace PCXModules.ModuleData
{
    public class vdECEFTransformation
    {
        //---------------------------------------
        //for module 'Geodetic Converter'
        //---------------------------------------
        private GeoCoordinate SrcGeoPoint;
        private GeoCoordinate DstGeoPoint;

        private XYZCoordinate SrcECEFPoint;
        private XYZCoordinate DstECEFPoint;

        //------------------------------------
        //Constructor
        //------------------------------------
        public vdECEFTransformation(bool useSelfies)
        {
            // All four objects are created before the optional SetSelfies call below writes into
            // them, and the array and datum properties rely on these fields being set.
            SrcGeoPoint  = new GeoCoordinate();
            DstGeoPoint  = new GeoCoordinate();
            SrcECEFPoint = new XYZCoordinate();
            DstECEFPoint = new XYZCoordinate();

            if (useSelfies)
                 SetSelfies();
        }

        //--------------------------------
        //VMD for Source & Destination 
        //Set some values, etc. 
        //--------------------------------
        public void SetSelfies()
        {
            // This sample source point is written latitude first, but the array properties put
            // longitude first. Only the source side is filled, and both destinations keep their
            // constructed defaults.
            SrcGeoPoint.GeoLat           = 52.95;
            SrcGeoPoint.GeoLon           = 4.28;
            SrcGeoPoint.GeoHeight        = 0.0000;
            SrcGeoPoint.GeoDatum         = "WGS84;WGS84;World";

            // These values are set independently of the geodetic sample above, since nothing in
            // this class converts one into the other.
            SrcECEFPoint.X               = 3840382.272;
            SrcECEFPoint.Y               = 287411.704;
            SrcECEFPoint.Z               = 5067192.892;
            SrcECEFPoint.XYZDatum        = "WGS84;WGS84;World";
        }


        public string SourceGeoDatum
        {
            set { SrcGeoPoint.GeoDatum = value; }
            get { return SrcGeoPoint.GeoDatum; }
        }

        public double[] SourceGeoPoint
        {
            set
            {
                // Index 0 is longitude and index 1 is latitude, matching the getter, so {4.28,
                // 52.95, 0} stores latitude 52.95 and longitude 4.28. An array shorter than three
                // elements throws IndexOutOfRangeException, and extra elements are ignored.
                SrcGeoPoint.GeoLon    = value[0];
                SrcGeoPoint.GeoLat    = value[1];
                SrcGeoPoint.GeoHeight = value[2];
            } 
            get
            {
                // A fresh array is built on each read, so changing its elements leaves the stored
                // point as it was; assign the array back through the setter to change it.
                return new double[3] { SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight };                 
            }
        }

        public object SourceGeoPointObject
        {
            // Replaces the whole source point, datum included, and any value of another type
            // throws InvalidCastException. The getter returns the stored field itself rather than
            // a CopyCoord() result.
            set { SrcGeoPoint = (GeoCoordinate)value; }
            get { return SrcGeoPoint; }
        }


        //----------------
        //GeoCoordinate 
        //Destination Point
        //----------------
        public string DestinationGeoDatum
        {
            // Writes to whatever object DstGeoPoint holds now; a later DestinationGeoPointObject
            // assignment brings that object's own datum instead.
            set { DstGeoPoint.GeoDatum = value; }
            get { return DstGeoPoint.GeoDatum; }
        }
        
        public double[] DestinationGeoPoint
        {
            set
            {
                DstGeoPoint.GeoLon    = value[0];
                DstGeoPoint.GeoLat    = value[1];
                DstGeoPoint.GeoHeight = value[2];
            }
            get
            {
                return new double[3] { DstGeoPoint.GeoLon, DstGeoPoint.GeoLat, DstGeoPoint.GeoHeight };
            }
        }

        public void DestinationGeoPointClean()
        {
            // NaN marks a missing result, and because NaN compares unequal even to itself, callers
            // must test with double.IsNaN. GeoDatum is not touched.
            DstGeoPoint.GeoLon    = double.NaN;
            DstGeoPoint.GeoLat    = double.NaN;
            DstGeoPoint.GeoHeight = double.NaN;
        }

        public object DestinationGeoPointObject
        {
            set
            {
                DstGeoPoint = (GeoCoordinate)value;
            }
            get { return DstGeoPoint; }
        }


        //----------------
        //ECEF Coordinate 
        //Source Point
        //----------------
        public string SourceECEFDatum
        {
            set { SrcECEFPoint.XYZDatum = value; }
            get { return SrcECEFPoint.XYZDatum; }
        }

        public double[] SourceECEFPoint
        {
            set
            {
                // Uses the same index order as the getter (X, Y, Z), and an array with fewer than
                // three elements throws IndexOutOfRangeException.
                SrcECEFPoint.X = value[0];
                SrcECEFPoint.Y = value[1];
                SrcECEFPoint.Z = value[2];
            }
            get
            {
                return new double[3] { SrcECEFPoint.X, SrcECEFPoint.Y, SrcECEFPoint.Z };
            }
        }

        public object SourceECEFPointObject
        {
            set
            {
                // As with the geodetic object setters, the cast throws InvalidCastException for
                // anything that is not an XYZCoordinate.
                SrcECEFPoint = (XYZCoordinate)value;
            }
            get { return SrcECEFPoint; }
        }


        //-----------------
        //ECEF Coordinate 
        //Destination Point
        //-----------------
        public string DestinationECEFDatum
        {
            set { DstECEFPoint.XYZDatum = value; }
            get { return DstECEFPoint.XYZDatum; }
        }

        public double[] DestinationECEFPoint
        {
            set
            {
                DstECEFPoint.X = value[0];
                DstECEFPoint.Y = value[1];
                DstECEFPoint.Z = value[2];
            }
            get
            {
                return new double[3] { DstECEFPoint.X, DstECEFPoint.Y, DstECEFPoint.Z };
            }
        }

        public void DestinationECEFPointClean()
        {
            // Marks X, Y and Z as missing in the same way as DestinationGeoPointClean, and keeps
            // XYZDatum.
            DstECEFPoint.X = double.NaN;
            DstECEFPoint.Y = double.NaN;
            DstECEFPoint.Z = double.NaN;
        }


        public object DestinationECEFPointObject
        {
            set
            {
                DstECEFPoint = (XYZCoordinate)value;
            }
            get { return DstECEFPoint; }
        }
    }

}
