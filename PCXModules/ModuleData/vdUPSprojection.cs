/*
 * Holds the state of a conversion between geographic coordinates and UPS grid coordinates. It
 * keeps source and destination geographic points, source and destination grid points, projection
 * parameters, and Mc and Sf values. Grid points travel as arrays of easting, northing, central
 * meridian and a hemisphere flag. UPSProjectionParamsForCRS and UPSProjectionParamsForCRS_sa turn
 * the current parameters and a hemisphere choice into the same seven Proj4-style entries, as XML
 * and as "name, value" strings.
 */
using System;
using PCXUserControls;
using System.Xml.Linq;
using System.Globalization;

namespace PCXModules.ModuleData
{
    public class vdUPSprojection
    {
        private GeoCoordinate SrcGeoPoint = new GeoCoordinate();
        private GeoCoordinate DstGeoPoint = new GeoCoordinate();
        /// <summary>
        /// The defaults come from DefaultUPSparametersDO, so the export methods work without any
        /// further setup.
        /// </summary>
        private UPSDO UPSProjInfo = DefaultUPSparametersDO();
        private UTMCoordinate SrcUPSPoint = new UTMCoordinate();
        private UTMCoordinate DstUPSPoint = new UTMCoordinate();
        private MCSFPanelDO MCSFInfo = new MCSFPanelDO();

        public vdUPSprojection(bool useSelfies)
        {
            // Mc and Sf start as NaN so they read as unset until a computation stores values.
            McSfValuesClean();
            if (useSelfies)
            {
                SetSelfies();
            }
        }

        public void SetSelfies()
        {
            SrcGeoPoint.GeoLat = 84d;
            SrcGeoPoint.GeoLon = 3.5d;
            SrcGeoPoint.GeoHeight = 0d;

            // These grid values go with the geographic point above. CM 0 matches the lon_0 of 0
            // written by the export methods.
            SrcUPSPoint.Eas = 2.040702753E+06;
            SrcUPSPoint.Nor = 1.334515878E+06;
            SrcUPSPoint.CM = 0d;
            SrcUPSPoint.Hem = "N";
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
            set { SrcGeoPoint.GeoDatum= value; }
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
            set { DstGeoPoint.GeoDatum= value; }
        }

        public double[] SourceUTMPoint
        {
            // Slot 2 is the central meridian, with NaN reported as 0. Slot 3 is 0 for hemisphere
            // "N" in either case and 1 for anything else, e.g. "S" gives 1.
            get { return new double[4] { SrcUPSPoint.Eas, SrcUPSPoint.Nor, Double.IsNaN(SrcUPSPoint.CM) ? 0d : SrcUPSPoint.CM, (SrcUPSPoint.Hem.ToUpper().CompareTo("N") == 0 ? 0d : 1d) }; }
            // A 4-element array sets both CM and hemisphere. A 3-element array treats slot 2 as
            // the hemisphere flag and leaves CM unchanged. Only a flag of exactly 1 selects "S";
            // every other value, including 2, selects "N".
            set { SrcUPSPoint.Eas = value[0]; SrcUPSPoint.Nor = value[1]; if (value.Length == 4) { SrcUPSPoint.CM = value[2]; SrcUPSPoint.Hem = (value[3] == 1d ? "S" : "N"); } else { SrcUPSPoint.Hem = (value[2] == 1d ? "S" : "N"); } }
        }
        public object SourceUTMPointObject
        {
            get { return SrcUPSPoint; }
            set { SrcUPSPoint = (UTMCoordinate)value; }
        }
        public String SourceUTMDatum
        {
            get { return SrcUPSPoint.UtmDatum; }
            set { SrcUPSPoint.UtmDatum = value; }
        }
        public double SourceUTMCM
        {
            get { return SrcUPSPoint.CM; }
            set { SrcUPSPoint.CM = value; }
        }

        public double[] DestinationUTMPoint
        {
            // Unlike the source getter, a NaN CM is returned as NaN here, e.g. right after
            // DestinationUTMPointClean.
            get { return new double[4] { DstUPSPoint.Eas, DstUPSPoint.Nor, DstUPSPoint.CM, (DstUPSPoint.Hem.ToUpper().CompareTo("N") == 0 ? 0d : 1d) }; }
            set { DstUPSPoint.Eas = value[0]; DstUPSPoint.Nor = value[1];if (value.Length==4)  { DstUPSPoint.CM = value[2]; DstUPSPoint.Hem = (value[3] == 1d ? "S" : "N"); } else { DstUPSPoint.Hem = (value[2] == 1d ? "S" : "N"); } }
        }
        public void DestinationUTMPointClean()
        {
            // NaN marks the destination grid result as not yet computed.
            DstUPSPoint.Eas = Double.NaN;
            DstUPSPoint.Nor = Double.NaN;
            DstUPSPoint.CM = Double.NaN;
            DstUPSPoint.Hem = "";
        }
        public object DestinationUTMPointObject
        {
            get { return DstUPSPoint; }
            set { DstUPSPoint = (UTMCoordinate)value; }
        }
        public String DestinationUTMDatum
        {
            get { return DstUPSPoint.UtmDatum; }
            set { DstUPSPoint.UtmDatum = value; }
        }


        public UPSDO ProjectionParameters
        {
            get { return UPSProjInfo; }
            set { UPSProjInfo = value; }
        }

        public void ChangeHemisphere(bool south)
        {
        }

        public XElement UPSProjectionParamsForCRS(bool south)
        {
            XElement CRSparams = new XElement("Proj4params");
            // A period separator keeps the exported numbers independent of the current culture,
            // e.g. 0.994 never becomes "0,994".
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            // Convert.ToInt16 of a bool gives 1 or 0. The sign is therefore 1*2-1 = 1 for north
            // and 0*2-1 = -1 for south, so lat_0 becomes 90 or -90.
            double sgn = Convert.ToInt16(!south)*2 - 1;

            double val_lat = sgn * (90.0d);
            double val_lon = 0.0d;

            XElement latitude = new XElement("lat_0", new XAttribute("name", "Central Parallel"), val_lat.ToString(provider));
            CRSparams.Add(latitude);

            // lat_ts receives the same ±90 as lat_0.
            XElement latitude_ts = new XElement("lat_ts", new XAttribute("name", "Pole: negative=south"), val_lat.ToString(provider));
            CRSparams.Add(latitude_ts);

            XElement longitude = new XElement("lon_0", new XAttribute("name", "Central Meridian"), val_lon.ToString(provider));
            CRSparams.Add(longitude);

            // False easting, false northing and scale factor are read from ProjectionParameters at
            // call time. Values replaced through that property therefore appear in the next
            // export.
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

        public String[] UPSProjectionParamsForCRS_sa(bool south)
        {
            // The array holds the same seven entries, in the same order, as the XML version. The
            // unit entry is fixed to meters.
            String[] parameters = new String[7];

            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            // The same sign rule as the XML version: south gives -1, so both latitude entries read
            // -90.
            double sgn = Convert.ToInt16(!south) * 2 - 1;

            double val_lat = sgn * (90.0d);
            double val_lon = 0.0d;

            parameters[0] = String.Format("lat_0, {0}", val_lat.ToString(provider));
            parameters[1] = String.Format("lat_ts, {0}", val_lat.ToString(provider));
            parameters[2] = String.Format("lon_0, {0}", val_lon.ToString(provider));
            parameters[3] = String.Format("x_0, {0}", ProjectionParameters.FalseEasting.ToString(provider));
            parameters[4] = String.Format("y_0, {0}", ProjectionParameters.FalseNorthing.ToString(provider));
            parameters[5] = String.Format("k, {0}", ProjectionParameters.ScaleFactor.ToString(provider));
            parameters[6] = "units, m";

            return parameters;
        }

        private static UPSDO DefaultUPSparametersDO()
        {
            // The four zone bounds are stored here but not read by this class. The scale factor of
            // 0.994 and the false offsets of 2,000,000 m are the values the export methods write
            // out.
            UPSDO UPSInfo = new UPSDO
            {
                ZoneNorthL = 83.5,
                ZoneNorthU = 90.0,
                ZoneSouthL = 79.5,
                ZoneSouthU = 90.0,
                ScaleFactor = 0.994,
                FalseEasting = 2000000,
                FalseNorthing = 2000000,
            };
            return UPSInfo;
        }

        public MCSFPanelDO McSfValues
        {
            get { return MCSFInfo; }
            set { MCSFInfo = value; }
        }

        public void McSfValuesClean()
        {
            // Resets only the two values; the constructor calls this so both start as NaN.
            MCSFInfo.Mc = Double.NaN;
            MCSFInfo.Sf = Double.NaN;
        }
    }
}
