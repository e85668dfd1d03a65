/*
 * Reads a set of geomagnetic field values and their rates of change from the children of one XML
 * node into read-only fields. Each child's name is matched case-insensitively against the fourteen
 * field names, its text is parsed as a double, and unknown children are ignored.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace FeatureXML.Entiteiten {
    public class Magnetic {

        /// <summary>
        /// A value whose element is absent keeps the default 0.0, so an absent value cannot be told
        /// apart from a real zero.
        /// </summary>
        public readonly double Declination;
        public readonly double DeclinationRate;
        public readonly double Inclination;
        public readonly double InclinationRate;
        public readonly double Total;
        public readonly double TotalRate;
        public readonly double Horizontal;
        public readonly double HorizontalRate;
        public readonly double X;
        public readonly double XRate;
        public readonly double Y;
        public readonly double YRate;
        public readonly double Z;
        public readonly double ZRate;

        public Magnetic(XElement MagNode) {

            foreach (XElement el in MagNode.Elements()) {
                // If the same element appears twice, the later one overwrites the earlier value.
                switch (el.Name.ToString().ToUpper()) {
                    case "DECLINATION":
                        Declination = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "DECLINATIONRATE":
                        DeclinationRate = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "INCLINATION":
                        Inclination = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "INCLINATIONRATE":
                        InclinationRate = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "TOTAL":
                        Total = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "TOTALRATE":
                        TotalRate = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "HORIZONTAL":
                        Horizontal = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "HORIZONTALRATE":
                        HorizontalRate = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "X":
                        X = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "XRATE":
                        XRate = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "Y":
                        Y = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "YRATE":
                        YRate = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "Z":
                        Z = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ZRATE":
                        ZRate = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    // Unrecognised elements are skipped rather than rejected, so extra children in
                    // the node are harmless.
                    default:
                        break;
                }


            }
        }
    }
}
