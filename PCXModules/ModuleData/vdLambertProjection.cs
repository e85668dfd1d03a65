/*
 * Holds the inputs and outputs of a Lambert coordinate conversion: geographic source and
 * destination points, two planar source points, a planar destination point, the active Lambert
 * parameter set and two Mc/Sf value holders. UseOfLambert72 picks which of the two planar source
 * points the SourceXYZ properties read and write. Callers exchange points either as three-element
 * double arrays or as the stored objects themselves, and the Clean methods reset values to NaN.
 * The ...ParamsForCRS methods turn a LambertDO into Proj4-style parameters, as an XElement or as
 * "key, value" strings, from the stored set or from one of the two built-in sets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;
using PCXUserControls;

namespace PCXModules.ModuleData
{
    public class vdLambertProjection
    {
        private GeoCoordinate SrcGeoPoint;
        private GeoCoordinate DstGeoPoint;
        private LambertDO LambertInfo;
        /// <summary>
        /// Src72XYZPoint and Src08XYZPoint are alternatives. Only the one chosen by UseOfLambert72
        /// is reached through the SourceXYZ properties, and the other keeps its values untouched.
        /// </summary>
        private XYZCoordinate Src72XYZPoint;
        private XYZCoordinate Src08XYZPoint;
        private XYZCoordinate DstXYZPoint;
        /// <summary>
        /// The constructor sets Mc and Sf to NaN, which is the same "no value" state that
        /// McSfValuesClean restores.
        /// </summary>
        private MCSFPanelDO MCSFInfo1;
        /// <summary>
        /// The constructor never creates MCSFInfo2, so it stays null until McSfValues08 is
        /// assigned.
        /// </summary>
        private MCSFPanelDO MCSFInfo2;
        /// <summary>
        /// Starts with the single entry "ETRS89", which is the datum both geographic points start
        /// with.
        /// </summary>
        public List<string> GEODatums { get; set; }
        /// <summary>
        /// Defaults to false, so the SourceXYZ properties use Src08XYZPoint until a caller sets
        /// this.
        /// </summary>
        public bool UseOfLambert72 { get; set; }

        /// <summary>
        /// LambertInfo starts as a bare LambertDO rather than either built-in set. Assign
        /// LambertParameters (for example from Lambert08Parameters()) before relying on
        /// LambertProjectionParamsForCRS.
        /// </summary>
        public vdLambertProjection(bool useSelfies)
        {
            SrcGeoPoint = new GeoCoordinate();
            SrcGeoPoint.GeoDatum = "ETRS89";
            DstGeoPoint = new GeoCoordinate();
            DstGeoPoint.GeoDatum = "ETRS89";
            LambertInfo = new LambertDO();
            Src72XYZPoint = new XYZCoordinate();
            Src72XYZPoint.XYZDatum = "Belgian Lambert 1972";
            Src08XYZPoint = new XYZCoordinate();
            Src08XYZPoint.XYZDatum = "ETRS89";
            DstXYZPoint = new XYZCoordinate();
            DstXYZPoint.XYZDatum = "";
            MCSFInfo1 = new MCSFPanelDO();
            MCSFInfo1.Mc = Double.NaN;
            MCSFInfo1.Sf = Double.NaN;
            GEODatums = new List<string>();
            GEODatums.Add("ETRS89");
            if (useSelfies)
            {
                SetSelfies();
            }
        }

        /// <summary>
        /// Fills both planar source points whatever UseOfLambert72 is, so toggling the flag later
        /// still exposes a filled point. The latitude equals Lambert08Parameters' CePaMe latitude,
        /// and Src08XYZPoint equals that set's false easting and northing.
        /// </summary>
        public void SetSelfies()
        {
            SrcGeoPoint.GeoLat = 50.797815;
            SrcGeoPoint.GeoLon = 4.359215833330;
            SrcGeoPoint.GeoHeight = 100.0;

            Src72XYZPoint.X = 149327.707;
            Src72XYZPoint.Y = 165261.499;
            Src72XYZPoint.Z = 57.099;

            Src08XYZPoint.X = 649328.0;
            Src08XYZPoint.Y = 665262.0;
            Src08XYZPoint.Z = 100.0;
        }

        /// <summary>
        /// The order is longitude, latitude, height, with longitude first. The getter builds a new
        /// array each time, so editing it does not change the point. The setter reads indices 0 to
        /// 2: extra elements are ignored and fewer than three throw IndexOutOfRangeException.
        /// </summary>
        public double[] SourceGeoPoint
        {
            get { double[] geoPoint = new double[] { SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight }; return geoPoint; }
            set { SrcGeoPoint.GeoLon = value[0]; SrcGeoPoint.GeoLat = value[1]; SrcGeoPoint.GeoHeight = value[2]; }
        }

        /// <summary>
        /// Exposes the stored instance itself, so callers that mutate it change this object's
        /// state. The setter's cast throws InvalidCastException for anything but a GeoCoordinate.
        /// </summary>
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

        public double[] DestinationGeoPoint
        {
            get { double[] geoPoint = new double[] { DstGeoPoint.GeoLon, DstGeoPoint.GeoLat, DstGeoPoint.GeoHeight }; return geoPoint; }
            set { DstGeoPoint.GeoLon = value[0]; DstGeoPoint.GeoLat = value[1]; DstGeoPoint.GeoHeight = value[2]; }
        }

        /// <summary>
        /// Sets the coordinates to NaN but leaves GeoDatum as it is.
        /// </summary>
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

        public string DestinationGeoDatum
        {
            get { return DstGeoPoint.GeoDatum; }
            set { DstGeoPoint.GeoDatum = value; }
        }

        /// <summary>
        /// The branch is evaluated on every access. For example, with UseOfLambert72 false, setting
        /// {1, 2, 3} writes Src08XYZPoint, and after the flag is switched to true the getter
        /// returns Src72XYZPoint's values instead.
        /// </summary>
        public double[] SourceXYZPoint
        {
            get { double[] xyzPoint = new double[] {};
            if (UseOfLambert72)
            {
                 xyzPoint = new double[] { Src72XYZPoint.X, Src72XYZPoint.Y, Src72XYZPoint.Z };
            }
            else
            {
                xyzPoint = new double[] { Src08XYZPoint.X, Src08XYZPoint.Y, Src08XYZPoint.Z };
            }
            return xyzPoint; }
            set
            {
                if (UseOfLambert72)
                {
                    Src72XYZPoint.X = value[0]; Src72XYZPoint.Y = value[1]; Src72XYZPoint.Z = value[2];
                }
                else
                {
                    Src08XYZPoint.X = value[0]; Src08XYZPoint.Y = value[1]; Src08XYZPoint.Z = value[2];
                }
            }
        }

        /// <summary>
        /// Follows the same flag as SourceXYZPoint. The setter replaces only the chosen field's
        /// reference.
        /// </summary>
        public object SourceXYZPointObject
        {
            get {
                if (UseOfLambert72)
                {
                    return Src72XYZPoint;
                }
                else
                {
                    return Src08XYZPoint;
                }
            }
            set {
                if (UseOfLambert72)
                {
                    Src72XYZPoint = (XYZCoordinate)value;
                }
                else
                {
                    Src08XYZPoint = (XYZCoordinate)value;
                }
            }
        }

        /// <summary>
        /// Reads or writes the datum of whichever source point UseOfLambert72 currently selects.
        /// </summary>
        public string SourceXYZDatum
        {
            get {
                if (UseOfLambert72)
                {
                   return Src72XYZPoint.XYZDatum; 
                }else
                    {
                        return Src08XYZPoint.XYZDatum; 
                    }
            }
            set
            {
                if (UseOfLambert72)
                {
                     Src72XYZPoint.XYZDatum = value;
                }
                else
                {
                    Src08XYZPoint.XYZDatum = value;
                }
            }
        }

        public double[] DestinationXYZPoint
        {
            get { double[] xyzPoint = new double[] { DstXYZPoint.X, DstXYZPoint.Y, DstXYZPoint.Z }; return xyzPoint; }
            set { DstXYZPoint.X = value[0]; DstXYZPoint.Y = value[1]; DstXYZPoint.Z = value[2]; }
        }

        /// <summary>
        /// Like DestinationGeoPointClean, this keeps XYZDatum and only resets X, Y and Z to NaN.
        /// </summary>
        public void DestinationXYZPointClean()
        {
            DstXYZPoint.X = Double.NaN;
            DstXYZPoint.Y = Double.NaN;
            DstXYZPoint.Z = Double.NaN;
        }

        public object DestinationXYZPointObject
        {
            get { return DstXYZPoint; }
            set { DstXYZPoint = (XYZCoordinate)value; }
        }

        public string DestinationXYZDatum
        {
            get { return DstXYZPoint.XYZDatum; }
            set { DstXYZPoint.XYZDatum = value; }
        }

        /// <summary>
        /// Builds the export from the stored LambertInfo, in the order lat_2, lat_1, lat_0, lon_0,
        /// x_0, y_0, units. Origin carries the two parallels: its GeoLon is written as lat_2 and
        /// its GeoLat as lat_1, matching how the built-in sets fill Origin.
        /// </summary>
        public XElement LambertProjectionParamsForCRS()
        {
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";
            XElement projParams = new XElement("Proj4params");
            // The latitude and longitude doubles are passed directly as element content and
            // formatted by LINQ to XML. Only the false easting and northing go through provider.
            XElement lat22 = new XElement("lat_2", new XAttribute("name", "Parallel 2"), LambertInfo.Origin.GeoLon );
            projParams.Add(lat22);
            XElement lat21 = new XElement("lat_1", new XAttribute("name", "Parallel 1"), LambertInfo.Origin.GeoLat);
            projParams.Add(lat21);
            XElement lat2 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), LambertInfo.CePaMe.GeoLat);
            projParams.Add(lat2);
            XElement long2 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), LambertInfo.CePaMe.GeoLon);
            projParams.Add(long2);
            XElement xf2 = new XElement("x_0", new XAttribute("name", "False Easting"), LambertInfo.FalseEasting.ToString(provider));
            projParams.Add(xf2);
            XElement yf2 = new XElement("y_0", new XAttribute("name", "False Northing"), LambertInfo.FalseNorthing.ToString(provider));
            projParams.Add(yf2);
            XElement mu12 = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            projParams.Add(mu12);
            return projParams;
        }

        /// <summary>
        /// Gives the same seven parameters as LambertProjectionParamsForCRS as "key, value"
        /// strings, all numbers formatted with provider so the decimal separator is ".". For
        /// example, with Lambert08Parameters stored, index 4 is "x_0, 649328".
        /// </summary>
        public string[] LambertProjectionParamsForCRS_sa()
        {
            string[] lambert2003 = new string[7];

            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            lambert2003[0] = string.Format("lat_2, {0}", LambertInfo.Origin.GeoLon.ToString(provider));
            lambert2003[1] = string.Format("lat_1, {0}", LambertInfo.Origin.GeoLat.ToString(provider));
            lambert2003[2] = string.Format("lat_0, {0}", LambertInfo.CePaMe.GeoLat.ToString(provider));
            lambert2003[3] = string.Format("lon_0, {0}", LambertInfo.CePaMe.GeoLon.ToString(provider));
            lambert2003[4] = string.Format("x_0, {0}", LambertInfo.FalseEasting.ToString(provider));
            lambert2003[5] = string.Format("y_0, {0}", LambertInfo.FalseNorthing.ToString(provider));
            lambert2003[6] = "units, m";
            return lambert2003;
        }

        /// <summary>
        /// Reads a fresh Lambert08Parameters() set, so the result does not depend on
        /// LambertParameters or UseOfLambert72.
        /// </summary>
        public XElement Lambert08ProjectionParamsForCRS()
        {
            LambertDO Lambert08Info = Lambert08Parameters();
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";
            XElement projParams = new XElement("Proj4params");
            XElement lat22 = new XElement("lat_2", new XAttribute("name", "Parallel 2"), Lambert08Info.Origin.GeoLon);
            projParams.Add(lat22);
            XElement lat21 = new XElement("lat_1", new XAttribute("name", "Parallel 1"), Lambert08Info.Origin.GeoLat);
            projParams.Add(lat21);
            XElement lat2 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), Lambert08Info.CePaMe.GeoLat);
            projParams.Add(lat2);
            XElement long2 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), Lambert08Info.CePaMe.GeoLon);
            projParams.Add(long2);
            XElement xf2 = new XElement("x_0", new XAttribute("name", "False Easting"), Lambert08Info.FalseEasting.ToString(provider));
            projParams.Add(xf2);
            XElement yf2 = new XElement("y_0", new XAttribute("name", "False Northing"), Lambert08Info.FalseNorthing.ToString(provider));
            projParams.Add(yf2);
            XElement mu12 = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            projParams.Add(mu12);
            return projParams;
        }

        /// <summary>
        /// Reads a fresh Lambert72Parameters() set, independent of the stored LambertInfo.
        /// </summary>
        public XElement Lambert72ProjectionParamsForCRS()
        {
            LambertDO Lambert72Info = Lambert72Parameters();
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";
            XElement projParams = new XElement("Proj4params");
            XElement lat22 = new XElement("lat_2", new XAttribute("name", "Parallel 2"), Lambert72Info.Origin.GeoLon);
            projParams.Add(lat22);
            XElement lat21 = new XElement("lat_1", new XAttribute("name", "Parallel 1"), Lambert72Info.Origin.GeoLat);
            projParams.Add(lat21);
            XElement lat2 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), Lambert72Info.CePaMe.GeoLat);
            projParams.Add(lat2);
            XElement long2 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), Lambert72Info.CePaMe.GeoLon);
            projParams.Add(long2);
            XElement xf2 = new XElement("x_0", new XAttribute("name", "False Easting"), Lambert72Info.FalseEasting.ToString(provider));
            projParams.Add(xf2);
            XElement yf2 = new XElement("y_0", new XAttribute("name", "False Northing"), Lambert72Info.FalseNorthing.ToString(provider));
            projParams.Add(yf2);
            XElement mu12 = new XElement("units", new XAttribute("name", "Measure unit"), "m");
            projParams.Add(mu12);
            return projParams;
        }

        /// <summary>
        /// Returns the stored reference, so edits made through it show up in later
        /// LambertProjectionParamsForCRS output.
        /// </summary>
        public LambertDO LambertParameters
        {
            get
              { return LambertInfo;}
            set
              { LambertInfo = value;}
        }

        /// <summary>
        /// Returns a new object on each call. Origin holds the parallels 49.8333339 (written as
        /// lat_1) and 51.166667233 (written as lat_2), and CePaMe gives lat_0 90.0. Scale is set
        /// here but none of the export methods read it.
        /// </summary>
        public LambertDO Lambert72Parameters()
        {
            LambertDO Lambert72Info = new LambertDO();
            GeoCoordinate Parallel72 = new GeoCoordinate();
            Parallel72.GeoLat = 49.8333339;
            Parallel72.GeoLon = 51.166667233;
            Parallel72.GeoHeight = 0.0;
            GeoCoordinate CePaMe = new GeoCoordinate();
            CePaMe.GeoLat = 90.0;
            CePaMe.GeoLon = 4.36748666667;
            CePaMe.GeoHeight = 0.0;
            Lambert72Info.CePaMe = CePaMe;
            Lambert72Info.Origin = Parallel72;
            Lambert72Info.FalseEasting = 150000.013;
            Lambert72Info.FalseNorthing = 5.400088438e6;
            Lambert72Info.Scale = 500000.0;
            return Lambert72Info;
        }

        /// <summary>
        /// Has the same layout as Lambert72Parameters. CePaMe here is the point SetSelfies uses,
        /// and the false easting and northing equal SetSelfies' Src08XYZPoint values.
        /// </summary>
        public LambertDO Lambert08Parameters()
        {
            LambertDO Lambert08Info = new LambertDO();
            GeoCoordinate Parallel08 = new GeoCoordinate();
            Parallel08.GeoLat = 49.833333333;
            Parallel08.GeoLon = 51.166666666;
            Parallel08.GeoHeight = 0.0;
            GeoCoordinate CePaMe = new GeoCoordinate();
            CePaMe.GeoLat = 50.797815;
            CePaMe.GeoLon = 4.35921583330;
            CePaMe.GeoHeight = 0.0;
            Lambert08Info.CePaMe = CePaMe;
            Lambert08Info.Origin = Parallel08;
            Lambert08Info.FalseEasting = 649328.0;
            Lambert08Info.FalseNorthing = 665262.0;
            Lambert08Info.Scale = 500000.0;
            return Lambert08Info;
        }

        public MCSFPanelDO McSfValues
        {
            get
            { return MCSFInfo1; }
            set
            { MCSFInfo1 = value; }
        }

        /// <summary>
        /// Resets only MCSFInfo1. The MCSFInfo2 exposed by McSfValues08 is left unchanged.
        /// </summary>
        public void McSfValuesClean()
        {
            MCSFInfo1.Mc = Double.NaN;
            MCSFInfo1.Sf = Double.NaN;
        }

        /// <summary>
        /// Returns null unless a value has been assigned, because the constructor leaves MCSFInfo2
        /// unset.
        /// </summary>
        public MCSFPanelDO McSfValues08
        {
            get
            { return MCSFInfo2; }
            set
            { MCSFInfo2 = value; }
        }
    }
}
