/*
 * Holds the input and output coordinates for three coordinate-processing panels as plain data
 * objects. The first class pairs geographic and RD points with Mc/Sf values, the second pairs
 * geographic, XYZ and UTM points with separate MSL heights, and the third holds one geographic
 * point with tide-correction parameters and height fields. Each class creates its own coordinate
 * instances in its constructor and, when asked, fills the source side with fixed preset values
 * through SetSelfies. Callers exchange points either as double arrays, copied element by element
 * into or out of the held objects, or as whole objects, which expose or replace the held instance
 * itself. The Clean methods set destination values to NaN, so a destination holds NaN rather than
 * stale numbers until the next result is written.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using PCXUserControls;

namespace PCXModules
{
    namespace ModuleData
    {

        /// <summary>
        /// Keeps a source and a destination point in both geographic and RD form, plus one
        /// MCSFPanelDO. The double-array properties read and write fields of these held objects,
        /// while the Object properties hand out or swap the instances themselves, so a caller
        /// holding a returned object sees every later write made through this class.
        /// </summary>
        public class vdRDNAPprojection
        {

            /// <summary>
            /// Each of these four points is created once in the constructor and is only replaced
            /// through the matching Object setter; every other member writes into whatever instance
            /// is current.
            /// </summary>
            private GeoCoordinate SrcGeoPoint;
            private GeoCoordinate DstGeoPoint;
            private RDCoordinate SrcRDPoint;
            private RDCoordinate DstRDPoint;
            private MCSFPanelDO MCSFInfo;

            /// <summary>
            /// Order matters here: MCSFInfo must exist before McSfValuesClean runs, and the RD
            /// datums are set before SetSelfies, which does not change them. Without the preset,
            /// the geographic fields keep whatever GeoCoordinate's constructor gives them.
            /// </summary>
            public vdRDNAPprojection(bool useSelfies)
            {
                SrcGeoPoint = new GeoCoordinate();
                DstGeoPoint = new GeoCoordinate();
                SrcRDPoint = new RDCoordinate();
                DstRDPoint = new RDCoordinate();
                MCSFInfo = new MCSFPanelDO();

                McSfValuesClean();

                // Source and destination RD datums start as the same fixed string; after this only
                // the SourceRDDatum and DestinationRDDatum setters, or a replaced RD object,
                // change them.
                SrcRDPoint.RDDatum = "RDNAP;RDNAP 2008;Netherlands";
                DstRDPoint.RDDatum = "RDNAP;RDNAP 2008;Netherlands";
                if (useSelfies)
                {
                    SetSelfies();
                }
            }

            /// <summary>
            /// Overwrites the source geographic point and the source RD point with fixed literal
            /// values; the destination points and the RD datums are left as they are. NAPHeight
            /// gets 0 while MSLHeight gets NaN. Being public, it can also be called later, and then
            /// it overwrites whatever the caller had set on the source side.
            /// </summary>
            public void SetSelfies()
            {
                SrcGeoPoint.GeoLat = 52.155172897;
                SrcGeoPoint.GeoLon = 5.387203657;
                SrcGeoPoint.GeoHeight = 43.2551;
                SrcGeoPoint.GeoDatum = "ETRS89;ETRS89;Europe";

                SrcRDPoint.X = 155000;
                SrcRDPoint.Y = 463000;
                SrcRDPoint.Z = 0;
                SrcRDPoint.NAPHeight = 0;
                SrcRDPoint.MSLHeight = double.NaN;
            }

            public string SourceGeoDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcGeoPoint.GeoDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint.GeoDatum = value;
                }
            }

            /// <summary>
            /// Array order is longitude, latitude, height, not latitude first; after SetSelfies
            /// this returns {5.387203657, 52.155172897, 43.2551}. The getter builds a new array on
            /// each call, so editing the returned array does not change the point. The setter needs
            /// at least three elements, ignores any beyond the third, and throws
            /// IndexOutOfRangeException on fewer.
            /// </summary>
            public double[] SourceGeoPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] SourceGeoPoint = { SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight };
                    return SourceGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint.GeoLon = value[0];
                    SrcGeoPoint.GeoLat = value[1];
                    SrcGeoPoint.GeoHeight = value[2];
                }
            }

            /// <summary>
            /// Returns the held GeoCoordinate itself rather than a copy, so changes the caller
            /// makes to it show up here. The setter casts, so an object that is not a GeoCoordinate
            /// throws InvalidCastException; a null passes the cast but makes the array properties
            /// throw NullReferenceException afterwards.
            /// </summary>
            public object SourceGeoPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint = (GeoCoordinate)value;
                }
            }

            /// <summary>
            /// Reads and writes the datum on the destination point only; the source datum is
            /// separate.
            /// </summary>
            public string DestinationGeoDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstGeoPoint.GeoDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstGeoPoint.GeoDatum = value;
                }
            }

            /// <summary>
            /// Same longitude, latitude, height order and length rules as SourceGeoPoint.
            /// </summary>
            public double[] DestinationGeoPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] DestinationGeoPoint = { DstGeoPoint.GeoLon, DstGeoPoint.GeoLat, DstGeoPoint.GeoHeight };
                    return DestinationGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstGeoPoint.GeoLon = value[0];
                    DstGeoPoint.GeoLat = value[1];
                    DstGeoPoint.GeoHeight = value[2];
                }
            }

            /// <summary>
            /// Sets all three destination geographic values to NaN; GeoDatum is kept, so a
            /// destination datum chosen earlier survives the clear.
            /// </summary>
            public void DestinationGeoPointClean()
            {
                DstGeoPoint.GeoLon = double.NaN;
                DstGeoPoint.GeoLat = double.NaN;
                DstGeoPoint.GeoHeight = double.NaN;
            }

            /// <summary>
            /// Shares the held destination instance in the same way as SourceGeoPointObject, with
            /// the same cast and null behaviour.
            /// </summary>
            public object DestinationGeoPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstGeoPoint = (GeoCoordinate)value;
                }
            }

            public string SourceRDDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcRDPoint.RDDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcRDPoint.RDDatum = value;
                }
            }

            /// <summary>
            /// Returns five values in the order X, Y, Z, NAPHeight, MSLHeight. The setter accepts
            /// either form: with five or more elements, entries 3 and 4 become the heights; with
            /// three or four, both heights become NaN, so a four-element array loses its fourth
            /// value. For example {155000, 463000, 0} leaves NAPHeight and MSLHeight at NaN.
            /// </summary>
            public double[] SourceRDPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] SourceRDPoint = { SrcRDPoint.X, SrcRDPoint.Y, SrcRDPoint.Z, SrcRDPoint.NAPHeight, SrcRDPoint.MSLHeight };
                    return SourceRDPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcRDPoint.X = value[0];
                    SrcRDPoint.Y = value[1];
                    SrcRDPoint.Z = value[2];
                    if (value.Length >= 5)
                    {
                        SrcRDPoint.NAPHeight = value[3];
                        SrcRDPoint.MSLHeight = value[4];
                    }
                    else
                    {
                        SrcRDPoint.NAPHeight = double.NaN;
                        SrcRDPoint.MSLHeight = double.NaN;
                    }
                }
            }

            /// <summary>
            /// Reads or writes only X, Y and Z. Unlike SourceRDPoint, this setter leaves NAPHeight
            /// and MSLHeight as they were, so it is the way to move the point without clearing its
            /// heights.
            /// </summary>
            public double[] SourceRDPointOnly
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] SourceRDPoint = { SrcRDPoint.X, SrcRDPoint.Y, SrcRDPoint.Z };
                    return SourceRDPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcRDPoint.X = value[0];
                    SrcRDPoint.Y = value[1];
                    SrcRDPoint.Z = value[2];
                }
            }

            /// <summary>
            /// Exposes or replaces the source RDCoordinate instance; a non-RDCoordinate value
            /// throws InvalidCastException in the cast.
            /// </summary>
            public object SourceRDPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcRDPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcRDPoint = (RDCoordinate)value;
                }
            }

            /// <summary>
            /// Starts as the fixed string set in the constructor.
            /// </summary>
            public string DestinationRDDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstRDPoint.RDDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstRDPoint.RDDatum = value;
                }
            }

            /// <summary>
            /// Same five-value layout and three-or-five-element setter rules as SourceRDPoint,
            /// applied to the destination point.
            /// </summary>
            public double[] DestinationRDPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] DestinationRDPoint = { DstRDPoint.X, DstRDPoint.Y, DstRDPoint.Z, DstRDPoint.NAPHeight, DstRDPoint.MSLHeight };
                    return DestinationRDPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstRDPoint.X = value[0];
                    DstRDPoint.Y = value[1];
                    DstRDPoint.Z = value[2];
                    if (value.Length >= 5)
                    {
                        DstRDPoint.NAPHeight = value[3];
                        DstRDPoint.MSLHeight = value[4];
                    }
                    else
                    {
                        DstRDPoint.NAPHeight = double.NaN;
                        DstRDPoint.MSLHeight = double.NaN;
                    }
                }
            }

            /// <summary>
            /// Sets every destination RD value, including Status, to NaN; Status is not part of any
            /// array property. RDDatum is kept.
            /// </summary>
            public void DestinationRDPointClean()
            {
                DstRDPoint.X = double.NaN;
                DstRDPoint.Y = double.NaN;
                DstRDPoint.Z = double.NaN;
                DstRDPoint.NAPHeight = double.NaN;
                DstRDPoint.MSLHeight = double.NaN;
                DstRDPoint.Status = double.NaN;
            }

            /// <summary>
            /// Same three-value behaviour as SourceRDPointOnly: the destination heights are neither
            /// returned nor changed.
            /// </summary>
            public double[] DestinationRDPointOnly
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] DestinationRDPoint = { DstRDPoint.X, DstRDPoint.Y, DstRDPoint.Z };
                    return DestinationRDPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstRDPoint.X = value[0];
                    DstRDPoint.Y = value[1];
                    DstRDPoint.Z = value[2];
                }
            }

            public object DestinationRDPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstRDPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstRDPoint = (RDCoordinate)value;
                }
            }

            /// <summary>
            /// Builds a Proj4params element with one child per parameter, appended in the order
            /// lat_0, lon_0, x_0, y_0, k, units. Each child has a name attribute and its value as
            /// fixed text, e.g. &lt;lat_0 name="Central Parallel"&gt;52.15616055555&lt;/lat_0&gt;.
            /// The values are string literals, not formatted from numbers, so their decimal point
            /// does not depend on the current culture.
            /// </summary>
            public XElement RDProjectionParamsForCRS()
            {
                XElement Proj4params = new XElement("Proj4params");
                NumberFormatInfo numberFormat = new NumberFormatInfo();
                numberFormat.NumberDecimalSeparator = ".";
                XElement lat_0 = new XElement("lat_0", new XAttribute("name", "Central Parallel"), "52.15616055555");
                Proj4params.Add(lat_0);
                XElement lon_0 = new XElement("lon_0", new XAttribute("name", "Central Meridian"), "5.38763888888");
                Proj4params.Add(lon_0);
                XElement x_0 = new XElement("x_0", new XAttribute("name", "False Easting"), "155000");
                Proj4params.Add(x_0);
                XElement y_0 = new XElement("y_0", new XAttribute("name", "False Northing"), "463000");
                Proj4params.Add(y_0);
                XElement k = new XElement("k", new XAttribute("name", "Scale factor"), "0.9999079");
                Proj4params.Add(k);
                XElement units = new XElement("units", new XAttribute("name", "Measure unit"), "m");
                Proj4params.Add(units);
                return Proj4params;
            }

            /// <summary>
            /// Returns the same six parameters as RDProjectionParamsForCRS, each as "key, value"
            /// text with a comma and a space between. The two lists are separate literals, so a
            /// change to one must be copied to the other.
            /// </summary>
            public string[] RDProjectionParamsForCRS_sa()
            {
                string[] Proj4params = { "lat_0, 52.15616055555", "lon_0, 5.38763888888", "x_0, 155000", "y_0, 463000", "k, 0.9999079", "units, m" };
                return Proj4params;
            }

            /// <summary>
            /// Exposes the held MCSFPanelDO itself. Assigning a new one replaces it, and
            /// McSfValuesClean then clears that new instance, so it must not be null when
            /// McSfValuesClean runs.
            /// </summary>
            public MCSFPanelDO McSfValues
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return MCSFInfo;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    MCSFInfo = value;
                }
            }

            /// <summary>
            /// Sets Mc and Sf to NaN on the current MCSFInfo; the constructor calls it, so both
            /// start as NaN rather than 0.
            /// </summary>
            public void McSfValuesClean()
            {
                MCSFInfo.Mc = double.NaN;
                MCSFInfo.Sf = double.NaN;
            }
        }

        /// <summary>
        /// Keeps source and destination points in geographic, XYZ and UTM form, plus a separate MSL
        /// height for each UTM point. As in vdRDNAPprojection, array properties copy values into or
        /// out of the held objects and Object properties share the instances. The UTM arrays carry
        /// the hemisphere letter as a number in their third slot.
        /// </summary>
        public class vdSurinamCaribbean
        {

            public List<string> HORDatums { get; set; }
            public List<string> Areas { get; set; }

            private GeoCoordinate SrcGeoPoint;
            private GeoCoordinate DstGeoPoint;
            private XYZCoordinate SrcXYZPoint;
            private XYZCoordinate DstXYZPoint;
            private UTMCoordinate SrcUTMPoint;
            private UTMCoordinate DstUTMPoint;
            /// <summary>
            /// MSL heights are kept as plain doubles beside the UTM objects, not inside them. The
            /// source starts at 0 and the destination at NaN, which DestinationUTMPointClean
            /// restores.
            /// </summary>
            private double SrcUTMmsl;
            private double DstUTMmsl;

            /// <summary>
            /// Creates all six point objects before SetSelfies, which writes into them; unlike
            /// vdRDNAPprojection, no datum is set unless the preset runs.
            /// </summary>
            public vdSurinamCaribbean(bool useSelfies)
            {
                SrcUTMPoint = new UTMCoordinate();
                DstUTMPoint = new UTMCoordinate();
                SrcXYZPoint = new XYZCoordinate();
                DstXYZPoint = new XYZCoordinate();
                SrcGeoPoint = new GeoCoordinate();
                DstGeoPoint = new GeoCoordinate();
                SrcUTMmsl = 0;
                DstUTMmsl = double.NaN;

                // Each construction gets a fresh list holding "Surinam" then "Caribbean", so index
                // 0 and 1 follow that order. The property is public and settable, so callers can
                // change or replace it.
                Areas = new List<string>();
                Areas.Add("Surinam");
                Areas.Add("Caribbean");

                if (useSelfies)
                {
                    SetSelfies();
                }
            }

            /// <summary>
            /// Writes fixed values into all three source points and gives each source datum the
            /// same semicolon-separated string. Hem is set to "N" here; the SourceUTMPoint getter
            /// calls ToUpper on Hem, so Hem must not be null when it is read.
            /// </summary>
            public void SetSelfies()
            {
                SrcXYZPoint.X = 0;
                SrcXYZPoint.Y = 0;
                SrcXYZPoint.Z = 0;
                SrcXYZPoint.XYZDatum = "WGS84;WGS84;World";
                SrcUTMPoint.Eas = 0;
                SrcUTMPoint.Nor = 0;
                SrcUTMPoint.Hem = "N";
                SrcUTMPoint.UtmDatum = "WGS84;WGS84;World";
                SrcGeoPoint.GeoLat = 12.5;
                SrcGeoPoint.GeoLon = -70;
                SrcGeoPoint.GeoHeight = 0;
                SrcGeoPoint.GeoDatum = "WGS84;WGS84;World";
            }

            /// <summary>
            /// Order is X, Y, Z. Each get builds a new array, and the setter needs at least three
            /// elements and ignores any extras.
            /// </summary>
            public double[] SourceXYZPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] XYZptr = { SrcXYZPoint.X, SrcXYZPoint.Y, SrcXYZPoint.Z };
                    return XYZptr;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcXYZPoint.X = value[0];
                    SrcXYZPoint.Y = value[1];
                    SrcXYZPoint.Z = value[2];
                }
            }

            /// <summary>
            /// Shares the held source XYZCoordinate; a value of another type throws
            /// InvalidCastException.
            /// </summary>
            public object SourceXYZPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcXYZPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcXYZPoint = (XYZCoordinate)value;
                }
            }

            public string SourceXYZDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcXYZPoint.XYZDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcXYZPoint.XYZDatum = value;
                }
            }

            /// <summary>
            /// Same three-element rules as SourceXYZPoint, applied to the destination point.
            /// </summary>
            public double[] DestinationXYZPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] XYZptr = { DstXYZPoint.X, DstXYZPoint.Y, DstXYZPoint.Z };
                    return XYZptr;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstXYZPoint.X = value[0];
                    DstXYZPoint.Y = value[1];
                    DstXYZPoint.Z = value[2];
                }
            }

            /// <summary>
            /// Sets X, Y and Z to NaN; XYZDatum is kept.
            /// </summary>
            public void DestinationXYZPointClean()
            {
                DstXYZPoint.X = double.NaN;
                DstXYZPoint.Y = double.NaN;
                DstXYZPoint.Z = double.NaN;
            }

            public object DestinationXYZPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstXYZPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstXYZPoint = (XYZCoordinate)value;
                }
            }

            public string DestinationXYZDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstXYZPoint.XYZDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstXYZPoint.XYZDatum = value;
                }
            }

            /// <summary>
            /// The third element is a hemisphere flag. The getter gives 0 when Hem is "N" in either
            /// case and 1 for anything else, including an empty string. The setter writes "S" only
            /// for exactly 1 and "N" for every other value, so {500000, 1400000, 2} stores "N" and
            /// reads back with flag 0. UtmDatum is never touched here.
            /// </summary>
            public double[] SourceUTMPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] SourceUTMPoint = { SrcUTMPoint.Eas, SrcUTMPoint.Nor, 0 };
                    if (SrcUTMPoint.Hem.ToUpper().CompareTo("N") != 0)
                        SourceUTMPoint[2] = 1;
                    return SourceUTMPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcUTMPoint.Eas = value[0];
                    SrcUTMPoint.Nor = value[1];
                    SrcUTMPoint.Hem = "N";
                    if (value[2] == 1)
                        SrcUTMPoint.Hem = "S";
                }
            }

            public object SourceUTMPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcUTMPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcUTMPoint = (UTMCoordinate)value;
                }
            }

            /// <summary>
            /// Independent of SrcUTMPoint: replacing the point through SourceUTMPointObject does
            /// not change this value.
            /// </summary>
            public double SourceUTMmsl
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcUTMmsl;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcUTMmsl = value;
                }
            }

            public string SourceUTMDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcUTMPoint.UtmDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcUTMPoint.UtmDatum = value;
                }
            }

            /// <summary>
            /// Same hemisphere flag rules as SourceUTMPoint. After DestinationUTMPointClean, Hem is
            /// empty, so this getter reports flag 1 alongside NaN easting and northing.
            /// </summary>
            public double[] DestinationUTMPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] DestinationUTMPoint = { DstUTMPoint.Eas, DstUTMPoint.Nor, 0 };
                    if (DstUTMPoint.Hem.ToUpper().CompareTo("N") != 0)
                        DestinationUTMPoint[2] = 1;
                    return DestinationUTMPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstUTMPoint.Eas = value[0];
                    DstUTMPoint.Nor = value[1];
                    DstUTMPoint.Hem = "N";
                    if (value[2] == 1)
                        DstUTMPoint.Hem = "S";
                }
            }

            /// <summary>
            /// Clears easting and northing to NaN, sets Hem to an empty string and sets the
            /// destination MSL height to NaN through its property; UtmDatum is kept.
            /// </summary>
            public void DestinationUTMPointClean()
            {
                DstUTMPoint.Eas = double.NaN;
                DstUTMPoint.Nor = double.NaN;
                DstUTMPoint.Hem = "";
                DestinationUTMmsl = double.NaN;
            }

            public object DestinationUTMPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstUTMPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstUTMPoint = (UTMCoordinate)value;
                }
            }

            /// <summary>
            /// Kept beside DstUTMPoint rather than in it, so replacing the destination UTM object
            /// leaves this height unchanged.
            /// </summary>
            public double DestinationUTMmsl
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstUTMmsl;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstUTMmsl = value;
                }
            }

            public string DestinationUTMDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstUTMPoint.UtmDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstUTMPoint.UtmDatum = value;
                }
            }

            /// <summary>
            /// As in vdRDNAPprojection, the order is longitude, latitude, height; after SetSelfies
            /// this gives {-70, 12.5, 0}. The setter needs at least three elements.
            /// </summary>
            public double[] SourceGeoPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] SourceGeoPoint = { SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight };
                    return SourceGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint.GeoLon = value[0];
                    SrcGeoPoint.GeoLat = value[1];
                    SrcGeoPoint.GeoHeight = value[2];
                }
            }

            public object SourceGeoPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint = (GeoCoordinate)value;
                }
            }

            public string SourceGeoDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcGeoPoint.GeoDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint.GeoDatum = value;
                }
            }

            public string DestinationGeoDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstGeoPoint.GeoDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstGeoPoint.GeoDatum = value;
                }
            }

            /// <summary>
            /// Same order and length rules as SourceGeoPoint, applied to the destination point.
            /// </summary>
            public double[] DestinationGeoPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] DestinationGeoPoint = { DstGeoPoint.GeoLon, DstGeoPoint.GeoLat, DstGeoPoint.GeoHeight };
                    return DestinationGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstGeoPoint.GeoLon = value[0];
                    DstGeoPoint.GeoLat = value[1];
                    DstGeoPoint.GeoHeight = value[2];
                }
            }

            /// <summary>
            /// Sets the three destination geographic values to NaN; GeoDatum is kept.
            /// </summary>
            public void DestinationGeoPointClean()
            {
                DstGeoPoint.GeoLon = double.NaN;
                DstGeoPoint.GeoLat = double.NaN;
                DstGeoPoint.GeoHeight = double.NaN;
            }

            public object DestinationGeoPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return DstGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    DstGeoPoint = (GeoCoordinate)value;
                }
            }
        }

        /// <summary>
        /// Holds one source geographic point, a TideCorrectionParameters object and plain height
        /// fields. Nothing in this class computes ResultHeight1 to ResultHeight3; they are
        /// auto-properties that only store values.
        /// </summary>
        public class vdTidalReduction
        {

            /// <summary>
            /// These auto-properties start at 0 for the heights and null for InputHeightType, and
            /// no method here resets them.
            /// </summary>
            public double InputHeight { get; set; }
            public string InputHeightType { get; set; }
            public double ResultHeight1 { get; set; }
            public double ResultHeight2 { get; set; }
            public double ResultHeight3 { get; set; }

            private GeoCoordinate SrcGeoPoint;
            private TideCorrectionParameters TideCorrectionPanelInfo;

            /// <summary>
            /// Creates the point and parameter objects before SetSelfies, so the preset has an
            /// instance to write into.
            /// </summary>
            public vdTidalReduction(bool useSelfies)
            {
                SrcGeoPoint = new GeoCoordinate();
                TideCorrectionPanelInfo = new TideCorrectionParameters();

                if (useSelfies)
                {
                    SetSelfies();
                }
            }

            /// <summary>
            /// Sets only the source geographic point and its datum; TideCorrectionPanelInfo and the
            /// height properties are untouched.
            /// </summary>
            public void SetSelfies()
            {
                SrcGeoPoint.GeoLat = 52.95;
                SrcGeoPoint.GeoLon = 4.28;
                SrcGeoPoint.GeoHeight = 0;
                SrcGeoPoint.GeoDatum = "WGS84;WGS84;World";
            }

            /// <summary>
            /// Longitude first, then latitude and height; after SetSelfies this returns {4.28,
            /// 52.95, 0}. The setter needs at least three elements.
            /// </summary>
            public double[] SourceGeoPoint
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    double[] SourceGeoPoint = { SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight };
                    return SourceGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint.GeoLon = value[0];
                    SrcGeoPoint.GeoLat = value[1];
                    SrcGeoPoint.GeoHeight = value[2];
                }
            }

            /// <summary>
            /// Shares the held GeoCoordinate; a value of another type throws InvalidCastException.
            /// </summary>
            public object SourceGeoPointObject
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcGeoPoint;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint = (GeoCoordinate)value;
                }
            }

            public string SourceGeoDatum
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return SrcGeoPoint.GeoDatum;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    SrcGeoPoint.GeoDatum = value;
                }
            }

            /// <summary>
            /// Hands out the held TideCorrectionParameters itself, so a caller's edits land here.
            /// The setter replaces the instance with no check, so null is stored as given.
            /// </summary>
            public TideCorrectionParameters TideCorrectionInfo
            {
                [System.Diagnostics.DebuggerStepThrough()]
                get
                {
                    return TideCorrectionPanelInfo;
                }
                [System.Diagnostics.DebuggerStepThrough()]
                set
                {
                    TideCorrectionPanelInfo = value;
                }
            }
        }
    }
}
