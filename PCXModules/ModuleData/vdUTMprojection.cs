/*
 * Holds the state of a conversion between geographic coordinates and UTM grid coordinates. It
 * keeps source and destination points in both forms, projection parameters, a zone and
 * central-meridian record, and Mc and Sf values. The parameters start at central meridian 3 with a
 * northern false northing. SetUTMparameters, ChangeHemisphere, SetDefaultUTMParameters and the
 * zoneCMInfo setter change them; the zoneCMInfo setter copies its central meridian in.
 * UTMProjectionParamsForCRS and its string-array version export the parameters as six Proj4-style
 * entries.
 */
using System;
using PCXUserControls;
using System.Xml.Linq;
using System.Globalization;

namespace PCXModules.ModuleData
{
    public class vdUTMprojection
    {
        private GeoCoordinate SrcGeoPoint = new GeoCoordinate();
        private GeoCoordinate DstGeoPoint = new GeoCoordinate();
        
        /// <summary>
        /// Central meridian 3 matches ZoneNumber 31 below, the UTM zone spanning 0° to 6° east.
        /// </summary>
        private UTMDO UTMProjInfo = DefaultUTMparametersDO(3,false);
        private ZoneCMDO ZoneCMInfo = new ZoneCMDO { ZoneNumber = 31 };
        private UTMCoordinate SrcUTMPoint = new UTMCoordinate();
        private UTMCoordinate DstUTMPoint = new UTMCoordinate();
        private MCSFPanelDO MCSFInfo = new MCSFPanelDO();
        /// <summary>
        /// Only SetUTMparameters sets this flag, and SouthHem returns it. ChangeHemisphere and
        /// SetDefaultUTMParameters move the false northing without touching it.
        /// </summary>
        private bool southHem = false;

        public vdUTMprojection(bool useSelfies)
        {
            McSfValuesClean();
            if (useSelfies)
            {
                SetSelfies();
            }
        }

        public void SetSelfies()
        {
            SrcGeoPoint.GeoLat = 52.950d;
            SrcGeoPoint.GeoLon = 4.280d;
            SrcGeoPoint.GeoHeight = 0d;

            // These grid values go with the geographic point above, and CM 3 matches the default
            // projection parameters.
            SrcUTMPoint.Eas = 500000d;
            SrcUTMPoint.Nor = 5600000d;
            SrcUTMPoint.CM = 3d;
            SrcUTMPoint.Hem = "N";
        }

        public void SetDefaultUTMParameters(bool south = false)
        {
            // Replaces the parameter object with a fresh one at central meridian 3. Any central
            // meridian set earlier through zoneCMInfo or SetUTMparameters is discarded, and
            // southHem is not changed.
            UTMProjInfo = DefaultUTMparametersDO(3.0, south);
        }

        public double[] SourceGeoPoint
        {
            get { return new double[3] { SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight }; }
            set { SrcGeoPoint.GeoLon = value[0]; SrcGeoPoint.GeoLat = value[1]; SrcGeoPoint.GeoHeight = value[2]; }
        }
        public object SourceGeoPointObject
        {
            get { return SrcGeoPoint; }
            set { SrcGeoPoint = (GeoCoordinate)value; }
        }
        public String SourceGeoDatum
        {
            get { return SrcGeoPoint.GeoDatum; }
            set { SrcGeoPoint.GeoDatum = value; }
        }

        public double[] DestinationGeoPoint
        {
            get { return new double[3] { DstGeoPoint.GeoLon, DstGeoPoint.GeoLat, DstGeoPoint.GeoHeight }; }
            set { DstGeoPoint.GeoLon = value[0]; DstGeoPoint.GeoLat = value[1]; DstGeoPoint.GeoHeight = value[2]; }
        }
        public void DestinationGeoPointClean()
        {
            DstGeoPoint.GeoLon = Double.NaN;
            DstGeoPoint.GeoLat = Double.NaN;
            DstGeoPoint.GeoHeight = Double.NaN;
        }
        public object DestinationGeoPointObject
        {
            get { return DstGeoPoint; }
            set { DstGeoPoint = (GeoCoordinate)value; }
        }
        public String DestinationGeoDatum
        {
            get { return DstGeoPoint.GeoDatum; }
            set { DstGeoPoint.GeoDatum = value; }
        }

        public double[] SourceUTMPoint
        {
            // Slot 2 is read from zoneCMInfo.CentralMeridian, not from the point's own CM, which
            // SourceUTMCM exposes. Slot 3 is 0 for "N" and 1 otherwise.
            get { return new double[4] { SrcUTMPoint.Eas, SrcUTMPoint.Nor, zoneCMInfo.CentralMeridian, (SrcUTMPoint.Hem.ToUpper().CompareTo("N") == 0 ? 0d : 1d) }; }
            // Length 4 sets CM and the hemisphere flag. Length 3 takes slot 2 as the flag and
            // keeps CM. Only a flag of exactly 1 means "S".
            set { SrcUTMPoint.Eas = value[0]; SrcUTMPoint.Nor = value[1]; if (value.Length == 4) { SrcUTMPoint.CM = value[2]; SrcUTMPoint.Hem = (value[3] == 1d ? "S" : "N"); } else { SrcUTMPoint.Hem = (value[2] == 1d ? "S" : "N"); } }
        }
        public object SourceUTMPointObject
        {
            get { return SrcUTMPoint; }
            set { SrcUTMPoint = (UTMCoordinate)value; }
        }
        public String SourceUTMDatum
        {
            get { return SrcUTMPoint.UtmDatum; }
            set { SrcUTMPoint.UtmDatum = value; }
        }
        public double SourceUTMCM
        {
            get { return SrcUTMPoint.CM; }
            set { SrcUTMPoint.CM = value; }
        }

        public double[] DestinationUTMPoint
        {
            // Slot 2 again comes from the zone record rather than from the CM of the destination
            // point.
            get { return new double[4] { DstUTMPoint.Eas, DstUTMPoint.Nor, zoneCMInfo.CentralMeridian, (DstUTMPoint.Hem.ToUpper().CompareTo("N") == 0 ? 0d : 1d) }; }
            set { DstUTMPoint.Eas = value[0]; DstUTMPoint.Nor = value[1];if (value.Length==4)  { DstUTMPoint.CM = value[2]; DstUTMPoint.Hem = (value[3] == 1d ? "S" : "N"); } else { DstUTMPoint.Hem = (value[2] == 1d ? "S" : "N"); } }
        }
        public void DestinationUTMPointClean()
        {
            // NaN marks the destination grid result as not yet computed.
            DstUTMPoint.Eas = Double.NaN;
            DstUTMPoint.Nor = Double.NaN;
            DstUTMPoint.CM = Double.NaN;
            DstUTMPoint.Hem = "";
        }
        public object DestinationUTMPointObject
        {
            get { return DstUTMPoint; }
            set { DstUTMPoint = (UTMCoordinate)value; }
        }
        public String DestinationUTMDatum
        {
            get { return DstUTMPoint.UtmDatum; }
            set { DstUTMPoint.UtmDatum = value; }
        }

        public UTMDO ProjectionParameters
        {
            get { return UTMProjInfo; }
            set { UTMProjInfo = value; }
        }

        public XElement UTMProjectionParamsForCRS()
        {
            XElement CRSparams = new XElement("Proj4params");
            NumberFormatInfo provider = new NumberFormatInfo();
            // A period separator keeps numbers such as 0.9996 culture-independent in the exported
            // XML.
            provider.NumberDecimalSeparator = ".";

            // lat_0 and lon_0 come from the central point CePaMe, so with the defaults they are 0
            // and 3.
            XElement latitude = new XElement("lat_0", new XAttribute("name", "Central Parallel"), ProjectionParameters.CePaMe.GeoLat.ToString(provider));
            CRSparams.Add(latitude);

            XElement longitude = new XElement("lon_0", new XAttribute("name", "Central Meridian"), ProjectionParameters.CePaMe.GeoLon.ToString(provider));
            CRSparams.Add(longitude);

            XElement xzero = new XElement("x_0", new XAttribute("name", "False Easting"), ProjectionParameters.FalseEasting.ToString(provider));
            CRSparams.Add(xzero);

            XElement yzero = new XElement("y_0", new XAttribute("name", "False Northing"), ProjectionParameters.FalseNorthing.ToString(provider));
            CRSparams.Add(yzero);

            XElement scalefactor = new XElement("k", new XAttribute("name", "Scale factor"), ProjectionParameters.ScaleFactor.ToString(provider));
            CRSparams.Add(scalefactor);

            XElement measureunit = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            CRSparams.Add(measureunit);

            return CRSparams;
        }

        public String[] UTMProjectionParamsForCRS_sa()
        {
            // The array holds six entries in the same order as the XML version, with no lat_ts
            // entry.
            String[] parameters = new String[6];
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            parameters[0] = String.Format("lat_0, {0}", ProjectionParameters.CePaMe.GeoLat.ToString(provider));
            parameters[1] = String.Format("lon_0, {0}", ProjectionParameters.CePaMe.GeoLon.ToString(provider));
            parameters[2] = String.Format("x_0, {0}", ProjectionParameters.FalseEasting.ToString(provider));
            parameters[3] = String.Format("y_0, {0}", ProjectionParameters.FalseNorthing.ToString(provider));
            parameters[4] = String.Format("k, {0}", ProjectionParameters.ScaleFactor.ToString(provider));
            parameters[5] = "units, m";

            return parameters;
        }

        public void ChangeHemisphere(bool south)
        {
            // Resetting to 0 first lets the call switch in either direction. For example, calling
            // with south and then with north restores a false northing of 0.
            UTMProjInfo.FalseNorthing = 0.0;
            if (south)
            {
                UTMProjInfo.FalseNorthing = 10000000.0;
            }
        }

        public void SetUTMparameters(int[] zonesettings)
        {
            // Index 0 is not read. Index 1 becomes the central meridian, and index 2 equal to 10
            // selects the south: slots 1 and 2 of 3 and 10 give CM 3 with false northing
            // 10,000,000. CePaMe changes in place, and zoneCMInfo is not updated.
            ProjectionParameters.CePaMe.GeoLon = zonesettings[1];
            southHem = zonesettings[2] == 10;
            // Easting, northing and scale factor are reset to fixed values on every call,
            // overwriting any custom ones.
            ProjectionParameters.FalseEasting = 500000;
            ProjectionParameters.FalseNorthing = 0.0;
            ProjectionParameters.ScaleFactor = 0.9996;
            if (southHem)
            {
                ProjectionParameters.FalseNorthing = 10000000.0;
            }
        }
        public void SetUTMparameters(double[] zonesettings)
        {
            ProjectionParameters.CePaMe.GeoLon = zonesettings[1];
            // The double overload casts slot 2 to int first, so 10.7 still counts as south while
            // 9.99 does not.
            southHem = (int)zonesettings[2] == 10;
            ProjectionParameters.FalseEasting = 500000;
            ProjectionParameters.FalseNorthing = 0.0;
            ProjectionParameters.ScaleFactor = 0.9996;
            if (southHem)
            {
                ProjectionParameters.FalseNorthing = 10000000.0;
            }
        }

        private static UTMDO DefaultUTMparametersDO(double cm, bool south)
        {
            // Sets latitude of origin 0, scale 0.9996 and false easting 500,000 m. A southern
            // hemisphere adds a false northing of 10,000,000 m.
            UTMDO UTMInfo = new UTMDO
            {
                CePaMe = new GeoCoordinate
                {
                    GeoLat = 0.0,
                    GeoLon = cm
                },
                ScaleFactor = 0.9996,
                FalseEasting = 500000.0,
                FalseNorthing = 0.0,
                Proj4ProjectionID = "tmerc"
            };
            if (south)
            {
                UTMInfo.FalseNorthing = 10000000.0;
            }
            return UTMInfo;
        }

        public Boolean SouthHem()
        {
            return southHem;
        }

        public ZoneCMDO zoneCMInfo
        {
            get { return ZoneCMInfo; }
            // The setter stores the record first and then reads it back through the property, so
            // the new central meridian is copied into the projection parameters. Later edits to
            // the record's fields are not carried over.
            set { ZoneCMInfo = value; UTMProjInfo.CePaMe.GeoLon = zoneCMInfo.CentralMeridian; }
        }

        public MCSFPanelDO McSfValues
        {
            get { return MCSFInfo; }
            set { MCSFInfo = value; }
        }

        public void McSfValuesClean()
        {
            // Only Mc and Sf are reset, to NaN, as the constructor does at start.
            MCSFInfo.Mc = Double.NaN;
            MCSFInfo.Sf = Double.NaN;
        }
    }
}
