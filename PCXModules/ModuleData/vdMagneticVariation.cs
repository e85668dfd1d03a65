/*
 * Holds the inputs for a magnetic variation calculation together with its MagneticVariationValues:
 * one source point in geographic, UTM and RD form, a point in time and a model name. UTM
 * projection parameters are built in the constructor with central meridian 3.0 and northern false
 * northing. After that, the zoneCMInfo setter changes the central meridian and ChangeHemisphere
 * changes the false northing. UTM and RD parameters are exported as Proj4-style values, either as
 * an XElement or as "key, value" strings, with the RD values fixed as literals.
 */
using System;
using System.Xml.Linq;
using System.Globalization;
using PCXUserControls;

namespace PCXModules.ModuleData
{
    public class vdMagneticVariation
    {
        private UTMDO UTMProjInfo;
        private ZoneCMDO ZoneCMInfo;
        private GeoCoordinate SrcGeoPoint;
        private UTMCoordinate SrcUTMPoint;
        private RDCoordinate SrcRDPoint;
        private DateTime TimePoint;
        private MagneticVariationValues MagVarPanelInfo;

        /// <summary>
        /// UTMParametersDO has to run before anything touches zoneCMInfo's setter, because that
        /// setter writes into UTMProjInfo. ZoneCMInfo is assigned straight to the field here, so
        /// zone 31 does not change the 3.0 central meridian already in UTMProjInfo.
        /// </summary>
        public vdMagneticVariation(bool useSelfies)
        {
            SrcGeoPoint = new GeoCoordinate();
            SrcUTMPoint = new UTMCoordinate();
            SrcRDPoint = new RDCoordinate();
            MagVarPanelInfo = new MagneticVariationValues();

            // Defaults to the construction time; callers set PointOfTime for another moment.
            PointOfTime = DateTime.Now;
            WMMModelName = "NN";
            // Each datum string has three semicolon-separated parts.
            SrcRDPoint.RDDatum = "RDNAP;RDNAP 2008;Netherlands";
            SrcUTMPoint.UtmDatum = "ETRS89;ETRS89;Europe";
            SrcGeoPoint.GeoDatum = "WGS84;WGS84;World";
            UTMParametersDO(3.0, false);
            ZoneCMInfo = new ZoneCMDO();
            ZoneCMInfo.ZoneNumber = 31;

            if (useSelfies)
            {
                SetSelfies();
            }
        }

        /// <summary>
        /// Resets GeoDatum along with the coordinates. MSLHeight is set to NaN while NAPHeight gets
        /// 0.0.
        /// </summary>
        public void SetSelfies()
        {
            SrcGeoPoint.GeoLat = 52.95;
            SrcGeoPoint.GeoLon = 4.28;
            SrcGeoPoint.GeoHeight = 0.0;
            SrcGeoPoint.GeoDatum = "WGS84;WGS84;World";

            SrcUTMPoint.Eas = 500000;
            SrcUTMPoint.Nor = 5600000;
            SrcUTMPoint.CM = 3.0;
            SrcUTMPoint.Hem = "N";

            SrcRDPoint.X = 155000;
            SrcRDPoint.Y = 463000;
            SrcRDPoint.Z = 0.0;
            SrcRDPoint.NAPHeight = 0.0;
            SrcRDPoint.MSLHeight = Double.NaN;
        }

        public string WMMModelName { get; set; }

        /// <summary>
        /// The order is longitude, latitude, height. The setter needs at least three elements.
        /// </summary>
        public double[] SourceGeoPoint
        {
            get { 
                double[] geoPoint = new double[] {
                    SrcGeoPoint.GeoLon, 
                    SrcGeoPoint.GeoLat, 
                    SrcGeoPoint.GeoHeight };
                return geoPoint; }
            set
            {
                SrcGeoPoint.GeoLon = value[0]; 
                SrcGeoPoint.GeoLat = value[1]; 
                SrcGeoPoint.GeoHeight = value[2]; 
            }
        }
        public object SourceGeoPointObject
        {
            get { return SrcGeoPoint; }
            set { SrcGeoPoint = (GeoCoordinate)value; }
        }
        public string SourceGeoDatum
        {
            get { return SrcGeoPoint.GeoDatum; }
            set { SrcGeoPoint.GeoDatum = value; }
        }

        /// <summary>
        /// The third element maps to NAPHeight, not Z, both when reading and when writing.
        /// </summary>
        public double[] SourceRDPoint
        {
            get {
                double[] rdPoint = new double[] { 
                    SrcRDPoint.X , 
                    SrcRDPoint.Y , 
                    SrcRDPoint.NAPHeight }; 
                return rdPoint; 
            }
            set {
                SrcRDPoint.X = value[0];
                SrcRDPoint.Y = value[1];
                SrcRDPoint.NAPHeight = value[2];
            }
        }
        public object SourceRDPointObject
        {
            get { return SrcRDPoint; }
            set { SrcRDPoint = (RDCoordinate)value; }
        }
        public string SourceRDDatum
        {
            get { return SrcRDPoint.RDDatum; }
            set { SrcRDPoint.RDDatum = value; }
        }

        /// <summary>
        /// Every value is a literal string, so the output does not depend on culture or on
        /// SrcRDPoint.
        /// </summary>
        public XElement RDProjectionParamsForCRS()
        {
            XElement projParams = new XElement("Proj4params");
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            XElement lat2 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), "52.15616055555");
            projParams.Add(lat2);
            XElement long2 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), "5.38763888888");
            projParams.Add(long2);
            XElement xf2 = new XElement("x_0", new XAttribute("name", "False Easting"), "155000");
            projParams.Add(xf2);
            XElement yf2 = new XElement("y_0", new XAttribute("name", "False Northing"), "463000");
            projParams.Add(yf2);
            XElement k2 = new XElement("k", new XAttribute("name", "Scale factor"), "0.9999079");
            projParams.Add(k2);
            XElement mu12 = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            projParams.Add(mu12);
            return projParams;
        }

        /// <summary>
        /// Holds the same six parameters as RDProjectionParamsForCRS, in the same order.
        /// </summary>
        public string[] RDProjectionParamsForCRS_sa()
        {
            return new string[] { 
                "lat_0, 52.15616055555", 
                "lon_0, 5.38763888888", 
                "x_0, 155000",
                "y_0, 463000",
                "k, 0.9999079",
                "units, m" };
        }


        /// <summary>
        /// The getter takes the central meridian from zoneCMInfo rather than SrcUTMPoint.CM, and
        /// encodes the hemisphere as 0.0 for "N" in any case and 1.0 otherwise. The setter accepts
        /// two layouts: {E, N, CM, hem} sets CM and the hemisphere, while a three-element {E, N,
        /// hem} leaves CM unchanged. Only exactly 1.0 means "S". For example, {500000, 5600000,
        /// 3.0, 0.0} gives CM 3 and "N".
        /// </summary>
        public double[] SourceUTMPoint
        {
            get { double[] utmPoint = new double[] { SrcUTMPoint.Eas, SrcUTMPoint.Nor, zoneCMInfo.CentralMeridian,
                (SrcUTMPoint.Hem.ToUpper().CompareTo("N") == 0) ? 0.0 : 1.0 }; return utmPoint; }
            set
            {
                SrcUTMPoint.Eas = value[0];
                SrcUTMPoint.Nor = value[1];
                if (value.Length == 4)
                {
                    SrcUTMPoint.CM = value[2];
                    SrcUTMPoint.Hem = (value[3] == 1.0) ? "S" : "N";
                }
                else
                {
                    SrcUTMPoint.Hem = (value[2] == 1.0) ? "S" : "N";
                }
            }
        }
        public object SourceUTMPointObject
        {
            get { return SrcUTMPoint; }
            set { SrcUTMPoint = (UTMCoordinate)value; }
        }
        public string SourceUTMDatum
        {
            get { return SrcUTMPoint.UtmDatum; }
            set { SrcUTMPoint.UtmDatum = value; }
        }
        public double SourceUTMCM
        {
            get { return SrcUTMPoint.CM; }
            set { SrcUTMPoint.CM = value; }
        }

        /// <summary>
        /// Always starts from a new UTMDO with latitude of origin 0, scale 0.9996 and false easting
        /// 500000. South adds a false northing of 1E7, giving y_0 "10000000" in the export.
        /// </summary>
        private void UTMParametersDO(double cm, bool south)
        {
            UTMProjInfo = new UTMDO();

            GeoCoordinate CePaMe = new GeoCoordinate();
            CePaMe.GeoLat = 0.0;
            CePaMe.GeoLon = cm;
            UTMProjInfo.CePaMe = CePaMe;
            UTMProjInfo.ScaleFactor = 0.9996;
            UTMProjInfo.FalseEasting = 500000.0;
            UTMProjInfo.FalseNorthing = 0.0;
            if (south)
            {
                UTMProjInfo.FalseNorthing = (double)1E7;
            }
            UTMProjInfo.Proj4ProjectionID = "tmerc";
        }

        /// <summary>
        /// The setter stores the new object first and then reads it back through this property.
        /// That keeps UTMProjInfo's central meridian equal to the new zone's CentralMeridian, and a
        /// null value throws after the field is already replaced.
        /// </summary>
        public ZoneCMDO zoneCMInfo
        {
            get { return ZoneCMInfo; }
            set { ZoneCMInfo = value; UTMProjInfo.CePaMe.GeoLon = zoneCMInfo.CentralMeridian; }
        }
        /// <summary>
        /// If a caller replaces this object, a later zoneCMInfo assignment or ChangeHemisphere call
        /// edits the replacement.
        /// </summary>
        public UTMDO ProjectionParameters
        {
            get { return UTMProjInfo; }
            set { UTMProjInfo = value; }
        }

        /// <summary>
        /// Every value is formatted with provider, so the decimals use ".". For example, after
        /// construction lon_0 is "3" and y_0 is "0".
        /// </summary>
        public XElement UTMProjectionParamsForCRS()
        {
            XElement projParams = new XElement("Proj4params");
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            XElement lat2 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), ProjectionParameters.CePaMe.GeoLat.ToString(provider));
            projParams.Add(lat2);
            XElement long2 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), ProjectionParameters.CePaMe.GeoLon.ToString(provider));
            projParams.Add(long2);
            XElement xf2 = new XElement("x_0", new XAttribute("name", "False Easting"), ProjectionParameters.FalseEasting.ToString(provider));
            projParams.Add(xf2);
            XElement yf2 = new XElement("y_0", new XAttribute("name", "False Northing"), ProjectionParameters.FalseNorthing.ToString(provider));
            projParams.Add(yf2);
            XElement k2 = new XElement("k", new XAttribute("name", "Scale factor"), ProjectionParameters.ScaleFactor.ToString(provider));
            projParams.Add(k2);
            XElement mu12 = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            projParams.Add(mu12);
            return projParams;
        }

        /// <summary>
        /// Holds the same six UTM parameters as UTMProjectionParamsForCRS, in the same order, as
        /// "key, value" strings.
        /// </summary>
        public string[] UTMProjectionParamsForCRS_sa()
        {
            string[] UTMProjectionParams = new string[6];
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            UTMProjectionParams[0] = string.Format("lat_0, {0}", ProjectionParameters.CePaMe.GeoLat.ToString(provider));
            UTMProjectionParams[1] = string.Format("lon_0, {0}", ProjectionParameters.CePaMe.GeoLon.ToString(provider));
            UTMProjectionParams[2] = string.Format("x_0, {0}", ProjectionParameters.FalseEasting.ToString(provider));
            UTMProjectionParams[3] = string.Format("y_0, {0}", ProjectionParameters.FalseNorthing.ToString(provider));
            UTMProjectionParams[4] = string.Format("k, {0}", ProjectionParameters.ScaleFactor.ToString(provider));
            UTMProjectionParams[5] = "units, m";
            return UTMProjectionParams;
        }

        /// <summary>
        /// Changes only FalseNorthing, using the same rule as UTMParametersDO. The central meridian
        /// and SrcUTMPoint.Hem are left as they are.
        /// </summary>
        public void ChangeHemisphere(bool south)
        {
            UTMProjInfo.FalseNorthing = 0.0;
            if (south)
            {
                UTMProjInfo.FalseNorthing = (double)1E7;
            }
        }

        public DateTime PointOfTime
        {
            get { return TimePoint; }
            set { TimePoint = value; }
        }

        public MagneticVariationValues MagVarParameters
        {
            get { return MagVarPanelInfo; }
            set { MagVarPanelInfo = value; }
        }
    }
}
