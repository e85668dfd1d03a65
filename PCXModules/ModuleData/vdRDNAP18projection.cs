/*
 * Holds the inputs and outputs of a conversion between geographic coordinates and RD coordinates
 * that carry NAP and MSL heights. It keeps a source and a destination geographic point, a source
 * and a destination RD point, and one scale panel. Points go in and out as arrays, as the stored
 * objects, or through datum strings. The Clean methods fill outputs with NaN to mark them empty.
 * Two methods return the same fixed set of projection parameters, as XML and as strings, and
 * neither depends on any stored point.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Windows.Controls;
using PCXLibrary;
using PCXUserControls;

namespace PCXModules.ModuleData
{
    public class vdRDNAP18projection
    {
        //..................................................
        // private variables
        GeoCoordinate SrcGeoPoint;
        GeoCoordinate DstGeoPoint;
        RDCoordinate SrcRDPoint;
        RDCoordinate DstRDPoint;
        MCSFPanelDO MCSFInfo;
        //.............................................

        public vdRDNAP18projection(Boolean useSelfies)
        {
            // The RD datum is set on both RD points whatever useSelfies is, while the geographic
            // datums stay unset unless SetSelfies runs.
            this.SrcGeoPoint = new GeoCoordinate();
            this.DstGeoPoint = new GeoCoordinate();
            this.SrcRDPoint = new RDCoordinate();
            this.DstRDPoint = new RDCoordinate();
            this.MCSFInfo = new MCSFPanelDO();
            // MCSFInfo is created first, so the Clean call finds a panel to write NaN into.
            this.McSfValuesClean();

            this.SrcRDPoint.RDDatum = "RDNAP18;RDNAP 2018;Netherlands";
            this.DstRDPoint.RDDatum = "RDNAP18;RDNAP 2018;Netherlands";

            if (useSelfies)
                SetSelfies();
        }
        /// <summary>
        /// Loads a fixed sample. The RD point 155000, 463000 equals the x_0 and y_0 in
        /// RDProjectionParamsForCRS, so it sits at the projection origin. MSLHeight uses NaN, the
        /// same empty marker the Clean methods write.
        /// </summary>
        public void SetSelfies()
        {
            SrcGeoPoint.GeoLat = 53.160753043;
            SrcGeoPoint.GeoLon = 4.824761864;
            SrcGeoPoint.GeoHeight = 42.8819;
            SrcGeoPoint.GeoDatum = "ETRS89;ETRS89;Europe";

            SrcRDPoint.X = 155000.0;
            SrcRDPoint.Y = 463000.0;
            SrcRDPoint.Z = 0.0;
            SrcRDPoint.NAPHeight = 0.0;
            SrcRDPoint.MSLHeight = double.NaN;
        }
        //.................................................................
        public string SourceGeoDatum
        {
            get { return this.SrcGeoPoint.GeoDatum; }
            set { this.SrcGeoPoint.GeoDatum = value; }
        }
        public double[] SourceGeoPoint
        {
            get
            {
                // A new array is built on each read, in longitude, latitude, height order.
                return new double[] { 
                    this.SrcGeoPoint.GeoLon, this.SrcGeoPoint.GeoLat, this.SrcGeoPoint.GeoHeight
                    };
            }
            set
            {
                // Needs at least three elements. Extra elements are ignored, and fewer throw
                // IndexOutOfRangeException.
                this.SrcGeoPoint.GeoLon = value[0];
                this.SrcGeoPoint.GeoLat = value[1];
                this.SrcGeoPoint.GeoHeight = value[2];
            }
        }
        public Object SourceGeoPointObject
        {
            get { return this.SrcGeoPoint; }
            set { this.SrcGeoPoint = (GeoCoordinate)value; }
        }
        //................................................................................
        public string DestinationGeoDatum
        {
            get { return this.DstGeoPoint.GeoDatum; }
            set { this.DstGeoPoint.GeoDatum = value; }
        }
        public double[] DestinationGeoPoint
        {
            get
            {
                return new double[] { 
                    this.DstGeoPoint.GeoLon, this.DstGeoPoint.GeoLat, this.DstGeoPoint.GeoHeight
                    };
            }
            set
            {
                this.DstGeoPoint.GeoLon = value[0];
                this.DstGeoPoint.GeoLat = value[1];
                this.DstGeoPoint.GeoHeight = value[2];
            }
        }
        public void DestinationGeoPointClean()
        {
            // NaN marks the destination as not yet computed. The datum is left as it was.
            this.DstGeoPoint.GeoLon = double.NaN;
            this.DstGeoPoint.GeoLat = double.NaN;
            this.DstGeoPoint.GeoHeight = double.NaN;
        }
        public Object DestinationGeoPointObject
        {
            get { return this.DstGeoPoint; }
            set { this.DstGeoPoint = (GeoCoordinate)value; }
        }
        //................................................................................
        public string SourceRDDatum
        {
            get { return this.SrcRDPoint.RDDatum; }
            set { this.SrcRDPoint.RDDatum = value; }
        }
        public double[] SourceRDPoint
        {
            get
            {
                // Returns five values: X, Y, Z, NAP height and MSL height.
                return new double[] { 
                            this.SrcRDPoint.X, this.SrcRDPoint.Y, this.SrcRDPoint.Z,
                            this.SrcRDPoint.NAPHeight, this.SrcRDPoint.MSLHeight
                    };
            }
            set
            {
                this.SrcRDPoint.X = value[0];
                this.SrcRDPoint.Y = value[1];
                this.SrcRDPoint.Z = value[2];
                // Five or more elements set both heights, and anything shorter resets both to NaN.
                // A four-element array such as {155000, 463000, 0, 1.5} therefore drops the 1.5.
                if (value.Length >= 5)
                {
                    this.SrcRDPoint.NAPHeight = value[3];
                    this.SrcRDPoint.MSLHeight = value[4];
                }
                else
                {
                    this.SrcRDPoint.NAPHeight = double.NaN;
                    this.SrcRDPoint.MSLHeight = double.NaN;
                }
            }
        }
        public double[] SourceRDPointOnly
        {
            // Carries only X, Y and Z. Unlike SourceRDPoint, its setter leaves both heights
            // untouched, which suits changing the position alone.
            get
            {
                return new double[] { 
                            this.SrcRDPoint.X, this.SrcRDPoint.Y, this.SrcRDPoint.Z
                    };
            }
            set
            {
                this.SrcRDPoint.X = value[0];
                this.SrcRDPoint.Y = value[1];
                this.SrcRDPoint.Z = value[2];
            }
        }
        public Object SourceRDPointObject
        {
            get { return this.SrcRDPoint; }
            set { this.SrcRDPoint = (RDCoordinate)value; }
        }
        //............................................................
        public string DestinationRDDatum
        {
            get { return this.DstRDPoint.RDDatum; }
            set { this.DstRDPoint.RDDatum = value; }
        }
        public double[] DestinationRDPoint
        {
            get
            {
                return new double[] { 
                            this.DstRDPoint.X, this.DstRDPoint.Y, this.DstRDPoint.Z,
                            this.DstRDPoint.NAPHeight, this.DstRDPoint.MSLHeight
                    };
            }
            set
            {
                this.DstRDPoint.X = value[0];
                this.DstRDPoint.Y = value[1];
                this.DstRDPoint.Z = value[2];
                // Follows the same rule as the SourceRDPoint setter: fewer than five elements
                // reset both heights to NaN.
                if (value.Length >= 5)
                {
                    this.DstRDPoint.NAPHeight = value[3];
                    this.DstRDPoint.MSLHeight = value[4];
                }
                else
                {
                    this.DstRDPoint.NAPHeight = double.NaN;
                    this.DstRDPoint.MSLHeight = double.NaN;
                }
            }
        }
        public void DestinationRDPointClean()
        {
            this.DstRDPoint.X = double.NaN;
            this.DstRDPoint.Y = double.NaN;
            this.DstRDPoint.Z = double.NaN;
            this.DstRDPoint.NAPHeight = double.NaN;
            this.DstRDPoint.MSLHeight = double.NaN;
            // Status is also reset, although no array property here exposes it.
            this.DstRDPoint.Status = double.NaN;
        }
        public double[] DestinationRDPointOnly
        {
            get
            {
                return new double[] { 
                            this.DstRDPoint.X, this.DstRDPoint.Y, this.DstRDPoint.Z
                    };
            }
            set
            {
                // Writes only X, Y and Z, and keeps the destination heights and Status.
                this.DstRDPoint.X = value[0];
                this.DstRDPoint.Y = value[1];
                this.DstRDPoint.Z = value[2];
            }
        }
        public Object DestinationRDPointObject
        {
            get { return this.DstRDPoint; }
            set { this.DstRDPoint = (RDCoordinate)value; }
        }
        /// <summary>
        /// Returns a Proj4params element with six children: lat_0, lon_0, x_0, y_0, k and units.
        /// The values are fixed strings, identical to those in RDProjectionParamsForCRS_sa, so a
        /// change to one must be made to both.
        /// </summary>
        public XElement RDProjectionParamsForCRS()
        {
            XElement XpPa = new XElement("Proj4params");

            NumberFormatInfo prov = new NumberFormatInfo();
            prov.NumberDecimalSeparator = ".";

            XElement lat_0 = new XElement("lat_0", new XAttribute("name", "Central Parallel"),                 
                "52.15616055555"
                );
            XpPa.Add(lat_0);

            XElement lon_0 = new XElement("lon_0", new XAttribute("name", "Central Meridian"),
                "5.38763888888"
                );
            XpPa.Add(lon_0);                          
            
            XElement x_0 = new XElement("x_0", new XAttribute("name", "False Easting"),
                "155000"
                );
            XpPa.Add(x_0);

            XElement y_0 = new XElement("y_0", new XAttribute("name", "False Northing"),
                "463000"
                );
            XpPa.Add(y_0);

            XElement k = new XElement("k", new XAttribute("name", "Scale factor"),
                "0.9999079"
                );
            XpPa.Add(k);

            XElement units = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            XpPa.Add(units);

            return XpPa;
        }
        /// <summary>
        /// Each entry is "name, value", in the same order and with the same values as the XML
        /// children of RDProjectionParamsForCRS.
        /// </summary>
        public string[] RDProjectionParamsForCRS_sa()
        {
            return new string[] {
                "lat_0, 52.15616055555", 
                "lon_0, 5.38763888888", 
                "x_0, 155000",
                "y_0, 463000", 
                "k, 0.9999079",
                "units, m"
            };            
        }
        public MCSFPanelDO McSfValues
        {
            get { return this.MCSFInfo; }
            set { this.MCSFInfo = value; }
        }
        public void McSfValuesClean()
        {
            // The check is needed because the McSfValues setter can store null. In that case
            // nothing is cleared.
            if (this.MCSFInfo != null)
            {
                this.MCSFInfo.Mc = double.NaN;
                this.MCSFInfo.Sf = double.NaN;
            }
        }
	}
}
