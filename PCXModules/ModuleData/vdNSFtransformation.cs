/*
 * Holds four coordinates side by side: a source geographic point, a geographic and a cartesian XYZ
 * point both labelled Sundsby, and a destination geographic point. It does no calculation itself.
 * Callers read and write each point as a three-element array, as the stored object, or through its
 * datum string. Geographic arrays put longitude first, while the XYZ array keeps X, Y, Z order.
 */
using System;
using System.Xml.Linq;
using System.Windows.Controls;
using PCXLibrary;
using PCXUserControls;

namespace PCXModules.ModuleData
{
    public class vdNSFtransformation
    {
        //....................................................
        // private variables
        GeoCoordinate _SrcGeoPoint;
        GeoCoordinate _GeoSundsbyPoint;
        XYZCoordinate _XYZSundsbyPoint;
        GeoCoordinate _DstGeoPoint;
        //..............................................
        public vdNSFtransformation(Boolean useSelfies)
        {
            this._SrcGeoPoint = new GeoCoordinate();
            this._GeoSundsbyPoint = new GeoCoordinate();
            this._XYZSundsbyPoint = new XYZCoordinate();
            this._DstGeoPoint = new GeoCoordinate();
            //------------------------------------------
            if (useSelfies)
                SetSelfies();
        }
        /// <summary>
        /// Leading zeros such as 051.0 are ordinary decimal literals in C#, so the sample source
        /// point is latitude 51, longitude 1, height 0. The Sundsby geographic point is zeroed, and
        /// the XYZ point gets only a datum, so its X, Y and Z keep their defaults. The destination
        /// is left untouched.
        /// </summary>
        public void SetSelfies()
        {
            this._SrcGeoPoint.GeoLat = 051.0;
            this._SrcGeoPoint.GeoLon = 01.0;
            this._SrcGeoPoint.GeoHeight = 000.0;
            // Datum strings have three parts separated by semicolons.
            this._SrcGeoPoint.GeoDatum = "EUR-M;ED50;Netherlands";

            this._GeoSundsbyPoint.GeoLat = 0.0;
            this._GeoSundsbyPoint.GeoLon = 0.0;
            this._GeoSundsbyPoint.GeoHeight = 0.0;
            this._GeoSundsbyPoint.GeoDatum = "SUNDS;ED87 SUNDSBY;Netherlands";

            this._XYZSundsbyPoint.XYZDatum = "SUNDS;ED87 SUNDSBY;Netherlands";
        }
        //.......................................................
        public double[] SourcePoint
        {
            get
            {
                // A new array is built on each read, so changing it does not change the stored
                // point.
                return new double[] { 
                    this._SrcGeoPoint.GeoLon, this._SrcGeoPoint.GeoLat, this._SrcGeoPoint.GeoHeight
                    };
            }
            set
            {
                // Needs at least three elements in longitude, latitude, height order. Extra
                // elements are ignored, and fewer throw IndexOutOfRangeException.
                this._SrcGeoPoint.GeoLon = value[0];
                this._SrcGeoPoint.GeoLat = value[1];
                this._SrcGeoPoint.GeoHeight = value[2];
            }
        }
        public Object SourcePointObject
        {
            get { return this._SrcGeoPoint; }
            // The cast throws InvalidCastException for a non-null object of any other type. The
            // same holds for every Object property here.
            set { this._SrcGeoPoint = (GeoCoordinate)value; }
        }
        public double[] DestinationPoint
        {
            get
            {
                return new double[] { 
                    this._DstGeoPoint.GeoLon, this._DstGeoPoint.GeoLat, this._DstGeoPoint.GeoHeight
                    };
            }
            set
            {
                this._DstGeoPoint.GeoLon = value[0];
                this._DstGeoPoint.GeoLat = value[1];
                this._DstGeoPoint.GeoHeight = value[2];
            }
        }
        public Object DestinationPointObject
        {
            get { return this._DstGeoPoint; }
            set { this._DstGeoPoint = (GeoCoordinate)value; }
        }
        public string SourceDatum
        {
            get { return this._SrcGeoPoint.GeoDatum; }
            set { this._SrcGeoPoint.GeoDatum = value; }
        }
        public string DestinationDatum
        {
            get { return this._DstGeoPoint.GeoDatum; }
            set { this._DstGeoPoint.GeoDatum = value; }
        }
        //...........................................................
        public double[] SundsbyPoint
        {
            get
            {
                return new double[] { 
                    this._GeoSundsbyPoint.GeoLon, this._GeoSundsbyPoint.GeoLat, this._GeoSundsbyPoint.GeoHeight
                    };
            }
            set
            {
                this._GeoSundsbyPoint.GeoLon = value[0];
                this._GeoSundsbyPoint.GeoLat = value[1];
                this._GeoSundsbyPoint.GeoHeight = value[2];
            }
        }
        public Object SundsbyPointObject
        {
            get { return this._GeoSundsbyPoint; }
            set { this._GeoSundsbyPoint = (GeoCoordinate)value; }
        }
        public string SundsbyDatum
        {
            get { return this._GeoSundsbyPoint.GeoDatum; }
            set { this._GeoSundsbyPoint.GeoDatum = value; }
        }
        //......................................................        
        public double[] XYZSundsbyPoint
        {
            get
            {
                // Unlike the geographic arrays, this one is plain X, Y, Z with no reordering.
                return new double[] { 
                    this._XYZSundsbyPoint.X, this._XYZSundsbyPoint.Y, this._XYZSundsbyPoint.Z
                    };
            }
            set
            {
                // Needs at least three elements, and only X, Y and Z are written, so the XYZ datum
                // stays as it was.
                this._XYZSundsbyPoint.X = value[0];
                this._XYZSundsbyPoint.Y = value[1];
                this._XYZSundsbyPoint.Z = value[2];
            }
        }
        public Object XYZSundsbyPointObject
        {
            get { return this._XYZSundsbyPoint; }
            set { this._XYZSundsbyPoint = (XYZCoordinate)value; }
        }
        //..................................................
    }
}
