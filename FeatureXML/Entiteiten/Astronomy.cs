/*
 * Reads an astronomy XML node into read-only numbers and an optional reference point. The outer
 * loop walks the node's children. An astronomy child supplies the height pair N and H, three
 * deflection values and the deltaAstroGeo value stored in azi. A pointa child becomes pointA.
 */
using System;

using System.Xml.Linq;
using System.Globalization;

namespace FeatureXML.Entiteiten
{
    public class Astronomy
    {
        public readonly Point pointA;

        public readonly Double N;
        public readonly Double H;
   
        public readonly Double DefT;
        public readonly Double DefLat;
        public readonly Double DefLon;

        public readonly Double azi;

        public Astronomy(XElement astronomyNode, String specialize)
        {
            // Every field starts as null or NaN, and a field keeps that value when the XML has no
            // matching child.
            pointA = null;

            N = Double.NaN;
            H = Double.NaN;

            DefT = Double.NaN;
            DefLat = Double.NaN;
            DefLon = Double.NaN;

            azi = Double.NaN;

            foreach (XElement xe in astronomyNode.Elements())
            {
                // Element names are upper-cased before matching, so the group names are
                // case-insensitive. The inner lookups such as N, H, total, latitude and longitude
                // use exact names, and a missing one makes .Value throw NullReferenceException.
                String eName = xe.Name.ToString().ToUpper();

                switch (eName)
                {
                    case "ASTRONOMY":
                        {
                            foreach (XElement geo in xe.Elements())
                            {
                                eName = geo.Name.ToString().ToUpper();

                                switch (eName)
                                {
                                    case "HEIGHT":
                                        // Values are parsed with the invariant culture, so "12.5"
                                        // reads as 12.5 while "12,5" throws FormatException.
                                        N = Convert.ToDouble(geo.Element("N").Value, CultureInfo.InvariantCulture);
                                        H = Convert.ToDouble(geo.Element("H").Value, CultureInfo.InvariantCulture);
                                        break;

                                    case "DEFLECTION":
                                        DefT = Convert.ToDouble(geo.Element("total").Value, CultureInfo.InvariantCulture);
                                        DefLat = Convert.ToDouble(geo.Element("latitude").Value, CultureInfo.InvariantCulture);
                                        DefLon = Convert.ToDouble(geo.Element("longitude").Value, CultureInfo.InvariantCulture);
                                        break;

                                    case "DELTAASTROGEO":
                                        azi = Convert.ToDouble(geo.Value, CultureInfo.InvariantCulture);
                                        break;
                                }
                            }
                            break;
                        }
                    case "POINTA":
                        {
                            // If the node holds several pointa children, the last one read becomes
                            // pointA.
                            pointA = new Point(xe, specialize);
                            break;
                        }
                }
            }
        }
    }
}
