/*
 * Parses one coordinate node into a shared set of double fields whose meaning depends on the
 * coordinate system named by specialize, then flattens them into an array whose length and layout
 * also depend on that system. The constructor reads the node's size and coordinate children, fills
 * only the fields that system uses and leaves the rest NaN. PointInArray reads the stored type to
 * pick the matching layout. Line builds both end points through this class and joins their arrays,
 * so these layouts also set the shape of a line's array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

namespace FeatureXML.Entiteiten {
    public class Point {

        /// <summary>
        /// PX and PY hold the horizontal pair in every system (lon/lat, easting/northing or X/Y).
        /// PZ is a height or Z, except in UTM and GKTM, where it may hold a hemisphere flag.
        /// </summary>
        public readonly double PX;
        public readonly double PY;
        public readonly double PZ;
        public readonly double Vx;
        public readonly double Vy;
        public readonly double Vz;

        public readonly double Pcm;
        public readonly double Hnap;
        public readonly double Hmsl;
        public readonly double stat;
        public readonly string size;
        public readonly string type;
        public readonly bool radians;


        public Point(XElement PointNode, string specialize) {

            // Every numeric field starts as NaN, so a value the node does not supply can be
            // recognised later, for instance by PointInArray's IsNaN checks.
            PX = double.NaN;
            PY = double.NaN;
            PZ = double.NaN;
            Vx = double.NaN;
            Vy = double.NaN;
            Vz = double.NaN;
            Pcm = double.NaN;
            Hnap = double.NaN;
            Hmsl = double.NaN;
            stat = double.NaN;

            // The system name is matched case-insensitively, but type stores the original
            // spelling.
            switch (specialize.ToUpper()) {
                case "GEO":
                    this.type = specialize;
                    // The size and coordinate element names are looked up case-sensitively, while
                    // the coordinate's children are matched case-insensitively.
                    this.size = PointNode.Element("size").Value;
                    // Only the exact lower-case text deg counts as degrees. Any other size text,
                    // including DEG, sets radians to true.
                    this.radians = (size.CompareTo("deg") == 0) ? false : true;
                    foreach (XElement el in PointNode.Element("coordinate").Elements()) {
                        switch (el.Name.ToString().ToUpper()) {
                            case "LON":
                                PX = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "LAT":
                                PY = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            // HGT and EHGT both write PZ, so if both are present the later one
                            // wins.
                            case "HGT":
                                PZ = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "EHGT":
                                PZ = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "GHGT":
                                // Hnap is filled here, but PointInArray emits only three values
                                // for GEO, so Hnap never reaches the flattened array.
                                Hnap = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "GKTM":
                case "UTM":
                    this.type = specialize;
                    this.size = PointNode.Element("size").Value;
                    // Unlike the GEO branch, eas and nor are fetched directly by name, so both
                    // must be present.
                    this.radians = false;
                    XElement CoordinateNode = PointNode.Element("coordinate");
                    PX = Convert.ToDouble(CoordinateNode.Element("eas").Value, CultureInfo.InvariantCulture);
                    PY = Convert.ToDouble(CoordinateNode.Element("nor").Value, CultureInfo.InvariantCulture);
                    Pcm = double.NaN;
                    // cm is optional. Without it Pcm stays NaN and is left out of the array.
                    if (CoordinateNode.Elements("cm").Count() > 0) {
                        Pcm = Convert.ToDouble(CoordinateNode.Element("cm").Value, CultureInfo.InvariantCulture);
                    }
                    PZ = double.NaN;
                    // PZ has two roles here. When hem is present it becomes a hemisphere flag:
                    // -1.0 for S (compared case-insensitively) and 0.0 for any other text. Only
                    // when hem is absent is msl read as a height. For example, hem N gives PZ 0.0
                    // even if msl is also present.
                    if (CoordinateNode.Elements("hem").Count() > 0) {
                        PZ = 0.0;
                        if (CoordinateNode.Element("hem").Value.ToUpper().CompareTo("S") == 0) {
                            PZ = -1.0;
                        }
                    } else if (CoordinateNode.Elements("msl").Count() > 0) {
                        PZ = Convert.ToDouble(CoordinateNode.Element("msl").Value, CultureInfo.InvariantCulture);
                    }
                    break;
                case "XYZ":
                    this.type = specialize;
                    this.size = PointNode.Element("size").Value;
                    this.radians = false;

                    foreach (XElement el in PointNode.Element("coordinate").Elements()) {
                        switch (el.Name.ToString().ToUpper()) {
                            case "X":
                                PX = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "Y":
                                PY = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "Z":
                                // The literal text NaN is skipped so the field keeps its NaN
                                // default. Other text that is not a number throws a
                                // FormatException.
                                if (el.Value.CompareTo("NaN") != 0) {
                                    PZ = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            case "EHGT":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    PZ = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            // GHGT and NAPHEIGHT both write Hnap, and the later element in the
                            // node wins.
                            case "GHGT":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    Hnap = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            case "NAPHEIGHT":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    Hnap = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            case "MSLHEIGHT":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    Hmsl = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "ECEF":
                    this.type = specialize;
                    this.size = PointNode.Element("size").Value;
                    this.radians = false;

                    foreach (XElement el in PointNode.Element("coordinate").Elements()) {
                        switch (el.Name.ToString().ToUpper()) {
                            // Position components are parsed without a guard, so the NaN check
                            // applies only to the velocities.
                            case "X":
                                PX = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "Y":
                                PY = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "Z":
                                PZ = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "VX":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    Vx = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            case "VY":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    Vy = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            case "VZ":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    Vz = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "RD":
                case "RDNAP":
                    this.type = specialize;
                    this.size = PointNode.Element("size").Value;
                    this.radians = false;
                    foreach (XElement el in PointNode.Element("coordinate").Elements()) {
                        switch (el.Name.ToString().ToUpper()) {
                            case "X":
                                PX = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "Y":
                                PY = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                break;
                            case "Z":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    PZ = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            case "NAPHEIGHT":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    Hnap = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            case "MSLHEIGHT":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    Hmsl = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            // Only the RD systems read a status value. In every other system stat
                            // stays NaN.
                            case "STATUS":
                                if (el.Value.CompareTo("NaN") != 0) {
                                    stat = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public double[] PointInArray() {
            double[] point = null;
            // The local type hides the field and is upper-cased, so the comparisons here are
            // case-insensitive whatever spelling the constructor stored.
            string type = this.type.ToUpper();
            if ((type.CompareTo("RD") == 0) || (type.CompareTo("RDNAP") == 0)) {
                // The RD layout is fixed at six values: X, Y, Z, Hnap, Hmsl and status, with NaN
                // for any that were absent.
                point = new double[6];
                point[0] = this.PX;
                point[1] = this.PY;
                point[2] = this.PZ;
                point[3] = this.Hnap;
                point[4] = this.Hmsl;
                point[5] = this.stat;
            } else
                if ((type.CompareTo("UTM") == 0) || (type.CompareTo("GKTM") == 0)) {
                    // UTM and GKTM produce three or four values: easting, northing, then cm only
                    // if it was given, then PZ. For example, eas 500000, nor 5700000, cm 9 and hem
                    // S give [500000, 5700000, 9, -1]. Without cm they give [500000, 5700000, -1],
                    // so a reader must check the length.
                    List<double> tempPoint = new List<double>();
                    tempPoint.Add(PX);
                    tempPoint.Add(PY);
                    if (!double.IsNaN(Pcm)) tempPoint.Add(Pcm);
                    tempPoint.Add(PZ);
                    point = tempPoint.ToArray();
                } else if ((type.CompareTo("XYZ") == 0) && (!double.IsNaN(Hnap) || !double.IsNaN(Hmsl))) {
                    point = new double[6];
                    point[0] = PX;
                    point[1] = PY;
                    point[2] = PZ;
                    point[3] = Hnap;
                    point[4] = Hmsl;
                    point[5] = stat;
                } else if (type.CompareTo("ECEF") == 0) {
                    point = new double[6];
                    point[0] = PX;
                    point[1] = PY;
                    point[2] = PZ;
                    // ECEF uses the last three slots for velocities instead of heights.
                    point[3] = Vx;
                    point[4] = Vy;
                    point[5] = Vz;
                } else {
                    // GEO points, and XYZ points without heights, fall through to three values, so
                    // GEO's Hnap is dropped here.
                    point = new double[3];
                    point[0] = PX;
                    point[1] = PY;
                    point[2] = PZ;
                }
            return point;
        }
    }
}
