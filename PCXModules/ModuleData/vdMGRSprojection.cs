/*
 * Holds the inputs, outputs and parameters of one UTM or UPS projection step: a source and a
 * destination geographic point, a source and a destination UTM point, a UTMDO with centre, false
 * easting, false northing and scale factor, a zone record and two scale panels. SetUpsOrUtMparams,
 * SetUtMOrUpsparams, SetUtMOrUpsparamsP2 and ChangeHemisphere write the shared useUPS and southHem
 * flags and the numbers in UTMProjInfo. ProjectionParamsForCRS and ProjectionParamsForCRS_sa read
 * those same fields to emit proj4-style parameters, so their output reflects whichever setter ran
 * last. Geographic points travel as arrays with longitude before latitude, or as the stored
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;
using PCXLibrary;
using PCXUserControls;

namespace PCXModules.ModuleData
{
    public class vdMGRSprojection
    {
        //...................................................
        #region Properties
        //...................................................
        public int MGRSAccuracy { get; set; }
        public string MGRSCodeString { get; set; }
        public string MGRSDatum { get; set; }
        public string UsedProjection { get; set; }
        //...................................................
        #endregion
        //...................................................
        // private variables
        GeoCoordinate SrcGeoPoint;
        GeoCoordinate DstGeoPoint;
        UTMDO UTMProjInfo;
        ZoneCMDO ZoneCMInfo;
        UTMCoordinate SrcUTMPoint;
        UTMCoordinate DstUTMPoint;
        MCSFPanelDO MCSFInfo1;
        MCSFPanelDO MCSFInfo2;
        /// <summary>
        /// Written by SetUpsOrUtMparams, SetUtMOrUpsparams and SetUtMOrUpsparamsP2. Either
        /// ProjectionParamsForCRS overload clears it when called with UseUPSoverride set to true.
        /// </summary>
        Boolean useUPS;
        /// <summary>
        /// Written by ChangeHemisphere, SetUpsOrUtMparams and SetUtMOrUpsparams, but not by
        /// SetUtMOrUpsparamsP2. It picks the sign of the UPS pole latitude and the hemisphere
        /// letter that DestinationUTMPointClean keeps.
        /// </summary>
        Boolean southHem;
        //.............................................
        public vdMGRSprojection(Boolean useSelfies)
        {
            this.SrcGeoPoint = new GeoCoordinate();
            this.DstGeoPoint = new GeoCoordinate();
            // The defaults centre on longitude 3 at the equator, with scale 0.9996, false easting
            // 500000 and false northing 0. This fits the ZoneNumber 31 set just below and a
            // northern hemisphere.
            this.UTMProjInfo = DefaultUTMparametersDO(3);
            this.ZoneCMInfo = new ZoneCMDO();
            ZoneCMInfo.ZoneNumber = 31;
            this.SrcUTMPoint = new UTMCoordinate();
            this.DstUTMPoint = new UTMCoordinate();
            this.MCSFInfo1 = new MCSFPanelDO();
            // Each panel is created before its Clean method runs, because the Clean methods write
            // into the existing object and would fail on a null one.
            MCSFInfo1ValuesClean();
            this.MCSFInfo2 = new MCSFPanelDO();
            MCSFInfo2ValuesClean();

            this.MGRSCodeString = string.Empty;
            this.UsedProjection = string.Empty;
            // Datum strings have three parts separated by semicolons, the same form used for
            // GeoDatum and UtmDatum.
            this.MGRSDatum = "WGS84;WGS84;World";
            this.MGRSAccuracy = 5;
            if (useSelfies)
                SetSelfies();
        }
        /// <summary>
        /// Loads a fixed sample: a geographic point at latitude 52.95 and longitude 4.28, and a
        /// northern UTM point on central meridian 3. Its easting of 500000 equals the default false
        /// easting, so that point lies on the central meridian.
        /// </summary>
        public void SetSelfies()
        {
            SrcGeoPoint.GeoLat = 52.95;
            SrcGeoPoint.GeoLon = 4.28;
            SrcGeoPoint.GeoHeight = 0.0;
            SrcGeoPoint.GeoDatum = "WGS84;WGS84;World";

            SrcUTMPoint.Eas = 500000.0;
            SrcUTMPoint.Nor = 5600000.0;
            SrcUTMPoint.CM = 3.0;
            SrcUTMPoint.Hem = "N";
            SrcUTMPoint.UtmDatum = "WGS84;WGS84;World";

            MGRSCodeString = "";
        }
        //................................................................
        public double[] SourceGeoPoint
        {
            get
            {
                // A new array is built on each read in the order longitude, latitude, height, so
                // editing the returned array leaves the stored point unchanged.
                return new double[] { 
                    SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight
                    };
            }
            set
            {
                // Needs at least three elements in longitude, latitude, height order. Extra
                // elements are ignored, and fewer throw IndexOutOfRangeException.
                SrcGeoPoint.GeoLon = value[0];
                SrcGeoPoint.GeoLat = value[1];
                SrcGeoPoint.GeoHeight = value[2];
            }
        }
        public Object SourceGeoPointObject
        {
            get { return this.SrcGeoPoint; }
            // The cast throws InvalidCastException for a non-null object of any other type.
            set { this.SrcGeoPoint = (GeoCoordinate)value; }
        }
        public string SourceGeoDatum
        {
            get { return this.SrcGeoPoint.GeoDatum; }
            set { this.SrcGeoPoint.GeoDatum = value; }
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
            // NaN marks the destination as not yet computed. The datum string is left as it was.
            this.DstGeoPoint.GeoLon = double.NaN;
            this.DstGeoPoint.GeoLat = double.NaN;
            this.DstGeoPoint.GeoHeight = double.NaN;
        }
        public Object DestinationGeoPointObject
        {
            get { return this.DstGeoPoint; }
            set { this.DstGeoPoint = (GeoCoordinate)value; }
        }
        public string DestinationGeoDatum
        {
            get { return this.DstGeoPoint.GeoDatum; }
            set { this.DstGeoPoint.GeoDatum = value; }
        }
        public double[] SourceUTMPoint
        {
            get
            {
                // The third element comes from zoneCMInfo.CentralMeridian, not from
                // SrcUTMPoint.CM. The fourth is 0.0 when Hem is "N" in either case and 1.0
                // otherwise, so "s" gives 1.0. Hem must be non-null, since ToUpper is called on
                // it.
                return new double[] { 
                    this.SrcUTMPoint.Eas, this.SrcUTMPoint.Nor, this.zoneCMInfo.CentralMeridian, ((this.SrcUTMPoint.Hem.ToUpper().CompareTo("N")) == 0 ? 0.0 : 1.0)
                     };
            }
            set
            {
                this.SrcUTMPoint.Eas = value[0];
                this.SrcUTMPoint.Nor = value[1];
                // Four elements are read as easting, northing, central meridian and hemisphere.
                // Three are read as easting, northing and hemisphere, and the stored central
                // meridian stays. A hemisphere value of 0.0 gives "N" and any other value gives
                // "S", so {500000, 5600000, 1} stores Hem "S".
                if (value.Length == 4)
                {
                    this.SrcUTMPoint.CM = value[2];
                    this.SrcUTMPoint.Hem = ((value[3] == 0.0) ? "N" : "S");
                }
                else
                {
                    this.SrcUTMPoint.Hem = ((value[2] == 0.0) ? "N" : "S");
                }
            }
        }
        public Object SourceUTMPointObject
        {
            get { return this.SrcUTMPoint; }
            set { this.SrcUTMPoint = (UTMCoordinate)value; }
        }
        public string SourceUTMDatum
        {
            get { return this.SrcUTMPoint.UtmDatum; }
            set { this.SrcUTMPoint.UtmDatum = value; }
        }
        public double SourceUTMCM
        {
            get { return this.SrcUTMPoint.CM; }
            set { this.SrcUTMPoint.CM = value; }
        }
        public double[] DestinationUTMPoint
        {
            get
            {
                // Read the same way as SourceUTMPoint: the central meridian comes from the zone
                // record, and the hemisphere flag comes from Hem, which must be non-null.
                return new double[] { 
                    this.DstUTMPoint.Eas, this.DstUTMPoint.Nor, this.zoneCMInfo.CentralMeridian, ((this.DstUTMPoint.Hem.ToUpper().CompareTo("N")) == 0 ? 0.0 : 1.0)
                     };
            }
            set
            {
                this.DstUTMPoint.Eas = value[0];
                this.DstUTMPoint.Nor = value[1];
                // Uses the same four- or three-element layout as the SourceUTMPoint setter.
                if (value.Length == 4)
                {
                    this.DstUTMPoint.CM = value[2];
                    this.DstUTMPoint.Hem = ((value[3] == 0.0) ? "N" : "S");
                }
                else
                {
                    this.DstUTMPoint.Hem = ((value[2] == 0.0) ? "N" : "S");
                }
            }
        }
        public void DestinationUTMPointClean()
        {
            this.DstUTMPoint.Eas = double.NaN;
            this.DstUTMPoint.Nor = double.NaN;
            this.DstUTMPoint.CM = double.NaN;
            // The hemisphere is set from southHem instead of being cleared, so the letter stays
            // usable by the DestinationUTMPoint getter, which calls ToUpper on it.
            this.DstUTMPoint.Hem = this.southHem ? "S" : "N";
        }
        public Object DestinationUTMPointObject
        {
            get { return this.DstUTMPoint; }
            set { this.DstUTMPoint = (UTMCoordinate)value; }
        }
        public string DestinationUTMDatum
        {
            get { return this.DstUTMPoint.UtmDatum; }
            set { this.DstUTMPoint.UtmDatum = value; }
        }
        public UTMDO ProjectionParameters
        {
            // Returns the live UTMDO. The Set methods, ChangeHemisphere and the zoneCMInfo setter
            // all write into whatever object is stored here.
            get { return this.UTMProjInfo; }
            set { this.UTMProjInfo = value; }
        }
        /// <summary>
        /// Builds a Proj4params element with one child per parameter, each carrying a descriptive
        /// name attribute and its value as text. UPS output has seven children: lat_0, lat_ts,
        /// lon_0, x_0, y_0, k and units. UTM output has six, with no lat_ts.
        /// </summary>
        public XElement ProjectionParamsForCRS(Boolean UseUPSoverride = false)
        {
            NumberFormatInfo prov = new NumberFormatInfo();
            prov.NumberDecimalSeparator = ".";

            // The override clears useUPS on the instance, not just for this call. UseUPS() and
            // later calls then report UTM until a Set method runs again.
            if(UseUPSoverride)
            {
                this.useUPS = false;
            }

            XElement XpPa = new XElement("Proj4params");

            // For UPS the centre is the pole. After SetUpsOrUtMparams with zonesettings[2] = 10
            // and [3] = 1, the result is lat_0 -90, lat_ts -90, lon_0 0, x_0 2000000, y_0 2000000
            // and k 0.994.
            if (this.useUPS)
            {
                Double lat0 = 90.0;
                Double lon0 = 0.0;

                if (this.southHem)
                {
                    lat0 = -lat0;
                }

                XElement lat_0 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), lat0.ToString());
                XpPa.Add(lat_0);

                XElement lat_ts = new XElement("lat_ts", new XAttribute("name", "Pole: negative=south"), lat0.ToString());
                XpPa.Add(lat_ts);

                XElement lon_0 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), lon0.ToString());
                XpPa.Add(lon_0);
            }
            else
            {
                // For UTM the centre comes from CePaMe: latitude 0 from the defaults, and
                // longitude as the central meridian.
                XElement lat_0 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), this.ProjectionParameters.CePaMe.GeoLat.ToString(prov));
                XpPa.Add(lat_0);

                XElement lon_0 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), this.ProjectionParameters.CePaMe.GeoLon.ToString(prov));
                XpPa.Add(lon_0);
            }

            // prov forces "." as the decimal separator, so a value such as 0.9996 keeps its point
            // whatever the current culture is.
            XElement x_0 = new XElement("x_0", new XAttribute("name", "False Easting"), this.ProjectionParameters.FalseEasting.ToString(prov));
            XpPa.Add(x_0);

            XElement y_0 = new XElement("y_0", new XAttribute("name", "False Northing"), this.ProjectionParameters.FalseNorthing.ToString(prov));
            XpPa.Add(y_0);

            XElement k = new XElement("k", new XAttribute("name", "Scale factor"), this.ProjectionParameters.ScaleFactor.ToString(prov));
            XpPa.Add(k);

            XElement units = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            XpPa.Add(units);

            return XpPa;
        }
        /// <summary>
        /// Returns the same parameters as ProjectionParamsForCRS, as "name, value" strings, and
        /// clears useUPS under the same override. For a northern UTM setup on meridian 3 it returns
        /// "lat_0, 0", "lon_0, 3", "x_0, 500000", "y_0, 0", "k, 0.9996" and "units, m".
        /// </summary>
        public string[] ProjectionParamsForCRS_sa(Boolean UseUPSoverride = false)
        {
            NumberFormatInfo prov = new NumberFormatInfo();
            prov.NumberDecimalSeparator = ".";

            if (UseUPSoverride)
            {
                this.useUPS = false;
            }

            List<string> proj4List = new List<string>();

            if (this.useUPS)
            {
                Double lat0 = 90;
                Double lon0 = 0.0;

                if (this.southHem)
                {
                    lat0 = -lat0;
                }

                proj4List.Add(String.Format("lat_0, {0}",lat0.ToString(prov)));
                proj4List.Add(String.Format("lat_ts, {0}",lat0.ToString(prov)));
                proj4List.Add(String.Format("lon_0, {0}",lon0.ToString(prov)));
            }
            else
            {
                proj4List.Add(String.Format("lat_0, {0}", this.ProjectionParameters.CePaMe.GeoLat.ToString(prov)));
                proj4List.Add(String.Format("lon_0, {0}", this.ProjectionParameters.CePaMe.GeoLon.ToString(prov)));
            }

            proj4List.Add(String.Format("x_0, {0}",this.ProjectionParameters.FalseEasting.ToString(prov)));
            proj4List.Add(String.Format("y_0, {0}",this.ProjectionParameters.FalseNorthing.ToString(prov)));
            proj4List.Add(String.Format("k, {0}",this.ProjectionParameters.ScaleFactor.ToString(prov)));
            proj4List.Add(String.Format("units, m"));

            return proj4List.ToArray();
        }
        /// <summary>
        /// Changes only the false northing and southHem: 0 for north, 10000000 for south. The false
        /// easting, scale factor and useUPS keep their values.
        /// </summary>
        public void ChangeHemisphere(Boolean south)
        {
            this.UTMProjInfo.FalseNorthing = 0;
            if (south)
                this.UTMProjInfo.FalseNorthing = 10000000.0;
            this.southHem = south;
        }
        /// <summary>
        /// Builds a fresh parameter set centred on latitude 0 and the given longitude, with the
        /// standard UTM scale and false easting.
        /// </summary>
        private UTMDO DefaultUTMparametersDO(Double cm)
        {
            UTMDO pares = new UTMDO();
            GeoCoordinate gc = new GeoCoordinate();
            gc.GeoLat = 0.0;
            gc.GeoLon = cm;
            pares.CePaMe = gc;
            pares.ScaleFactor = 0.9996;
            pares.FalseEasting = 500000.0;
            pares.FalseNorthing = 0.0;
            return pares;
        }
        public MCSFPanelDO McSf1Values
        {
            get { return this.MCSFInfo1; }
            set { this.MCSFInfo1 = value; }
        }
        public MCSFPanelDO McSf2Values
        {
            get { return this.MCSFInfo2; }
            set { this.MCSFInfo2 = value; }
        }
        public void MCSFInfo1ValuesClean()
        {
            // NaN marks both values as empty. The panel must be non-null, because the McSf1Values
            // setter can replace it with null.
            MCSFInfo1.Mc = double.NaN;
            MCSFInfo1.Sf = double.NaN;
        }
        public void MCSFInfo2ValuesClean()
        {
            MCSFInfo2.Mc = double.NaN;
            MCSFInfo2.Sf = double.NaN;
        }
        /// <summary>
        /// Reads indices 1 to 3, so it needs at least four entries. Index 1 is the central
        /// meridian, index 2 equal to 10 means south, and any nonzero index 3 means UPS. For [1] =
        /// 9, [2] = 10, [3] = 0, the result is centre longitude 9, false easting 500000, false
        /// northing 10000000 and k 0.9996.
        /// </summary>
        public void SetUpsOrUtMparams(int[] zonesettings)
        {
            this.ProjectionParameters.CePaMe.GeoLon = zonesettings[1];
            this.southHem = zonesettings[2] == 10;
            this.useUPS = zonesettings[3] != 0;

            // Resetting to northern UTM values first means no value from an earlier call survives.
            this.ProjectionParameters.FalseEasting = 500000.0;
            this.ProjectionParameters.FalseNorthing = 0;
            this.ProjectionParameters.ScaleFactor = 0.9996;
            if (this.southHem)
            {
                this.ProjectionParameters.FalseNorthing = 10000000.0;
            }
            // The UPS check runs last, so its values win over the southern false northing: south
            // UPS ends with a false northing of 2000000, not 10000000.
            if (this.useUPS)
            {
                this.ProjectionParameters.FalseEasting = 2000000.0;
                this.ProjectionParameters.FalseNorthing = 2000000.0;
                this.ProjectionParameters.ScaleFactor = 0.994;
            }
        }
        /// <summary>
        /// Needs at least six entries. A nonzero index 0 selects UPS, a negative index 5 selects
        /// south, and index 4 is the centre longitude. For example, index 5 = -1 with index 0 = 0
        /// gives false northing 10000000.
        /// </summary>
        public void SetUtMOrUpsparams(double[] MGRSdata)
        {
            this.useUPS = MGRSdata[0] != 0;
            this.southHem = MGRSdata[5] < 0;
            this.ProjectionParameters.CePaMe.GeoLon = MGRSdata[4];

            this.ProjectionParameters.FalseEasting = 500000.0;
            this.ProjectionParameters.FalseNorthing = 0;
            this.ProjectionParameters.ScaleFactor = 0.9996;
            if (this.southHem)
            {
                this.ProjectionParameters.FalseNorthing = 10000000.0;
            }
            if (this.useUPS)
            {
                this.ProjectionParameters.FalseEasting = 2000000.0;
                this.ProjectionParameters.FalseNorthing = 2000000.0;
                this.ProjectionParameters.ScaleFactor = 0.994;
            }

        }
        /// <summary>
        /// Works like SetUtMOrUpsparams but keeps southHem from an earlier call, so the false
        /// northing depends on which hemisphere setter ran before. It needs at least five entries.
        /// </summary>
        public void SetUtMOrUpsparamsP2(double[] MGRSdata2)
        {
            this.useUPS = MGRSdata2[0] != 0;
            this.ProjectionParameters.CePaMe.GeoLon = MGRSdata2[4];

            this.ProjectionParameters.FalseEasting = 500000.0;
            this.ProjectionParameters.FalseNorthing = 0;
            this.ProjectionParameters.ScaleFactor = 0.9996;
            if (this.southHem)
            {
                this.ProjectionParameters.FalseNorthing = 10000000.0;
            }
            if (this.useUPS)
            {
                this.ProjectionParameters.FalseEasting = 2000000.0;
                this.ProjectionParameters.FalseNorthing = 2000000.0;
                this.ProjectionParameters.ScaleFactor = 0.994;
            }

        }
        public Boolean UseUPS()
        {
            return this.useUPS;
        }
        public Boolean SouthHem()
        {
            return this.southHem;
        }
        public ZoneCMDO zoneCMInfo
        {
            get { return this.ZoneCMInfo; }
            // The setter also copies CentralMeridian into the projection centre longitude, so
            // lon_0 follows the zone. Changing CentralMeridian on the returned object later does
            // not update UTMProjInfo.
            set
            {
                this.ZoneCMInfo = value;
                this.UTMProjInfo.CePaMe.GeoLon = this.zoneCMInfo.CentralMeridian;
            }
        }
	}
}
