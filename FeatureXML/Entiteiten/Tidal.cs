/*
 * Reads two tidal reference levels from a node's children, LAT into Lat and MLLWS into Mlws,
 * matched case-insensitively. An absent element leaves its field at 0.0, and other children are
 * ignored.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace FeatureXML.Entiteiten {
    public class Tidal {

        public readonly double Lat;
        public readonly double Mlws;

        public Tidal(XElement GetyNode) {

            foreach (XElement el in GetyNode.Elements()) {
                switch (el.Name.ToString().ToUpper()) {
                    case "LAT":
                        Lat = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    case "MLLWS":
                        Mlws = Convert.ToDouble(el.Value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        break;
                }
            }

        }
    }
}
