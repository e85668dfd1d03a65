/*
 * Parses an azimuth, distance and height-difference node into read-only values by walking each
 * known child group and its named sub-elements. A group resets its own fields to NaN, empty or
 * false only when that group is present. When a group is absent, its fields keep their type
 * defaults, so azimuthAB is 0.0 rather than NaN if the node has no azimuth child.
 */
using System;

using System.Xml.Linq;
using System.Globalization;

namespace FeatureXML.Entiteiten
{
    public class AziDis
    {
        public readonly Double azimuthAB;
        public readonly Double azimuthBA;
        public readonly Boolean azimuthInRad;
        public readonly Double distance;
        public readonly String distUnit;
        public readonly Double heightDif;

        public AziDis(XElement azidisNode)
        {
            foreach (XElement xe in azidisNode.Elements())
            {
                // Group names are matched without regard to case, but the sub-element names inside
                // each group ("size", "azimuthAB", "distance", "height") are compared exactly.
                String eName = xe.Name.ToString().ToUpper();

                switch (eName)
                {
                    case "AZIMUTH":
                        {
                            azimuthAB = Double.NaN;
                            azimuthBA = Double.NaN;
                            azimuthInRad = false;
                            foreach (XElement azi in xe.Elements())
                            {
                                if (azi.Name.ToString().CompareTo("size") == 0)
                                {
                                    // Any size value other than exactly "deg", such as "DEG",
                                    // "rad" or an empty string, sets azimuthInRad to true.
                                    azimuthInRad = azi.Value.CompareTo("deg") == 0 ? false : true;
                                }
                                else if (azi.Name.ToString().CompareTo("azimuthAB") == 0)
                                {
                                    azimuthAB = Convert.ToDouble(azi.Value, CultureInfo.InvariantCulture);
                                }
                                else if (azi.Name.ToString().CompareTo("azimuthBA") == 0)
                                {
                                    // Reads the first azimuthBA child of the group rather than the
                                    // current element. With a single azimuthBA child, both are the
                                    // same element.
                                    azimuthBA = Convert.ToDouble(xe.Element("azimuthBA").Value, CultureInfo.InvariantCulture);
                                }
                            }
                            break;
                        }
                    case "DISTANCE":
                        {
                            distUnit = String.Empty;
                            distance = Double.NaN;
                            foreach (XElement azi in xe.Elements())
                            {
                                if (azi.Name.ToString().CompareTo("size") == 0)
                                {
                                    distUnit = azi.Value;
                                }
                                else if (azi.Name.ToString().CompareTo("distance") == 0)
                                {
                                    // Parsed with the invariant culture, so text that is not a
                                    // number throws FormatException.
                                    distance = Convert.ToDouble(azi.Value, CultureInfo.InvariantCulture);
                                }
                            }
                            break;
                        }
                    case "HEIGHTDIFFERENCE":
                        {
                            heightDif = Double.NaN;
                            foreach (XElement azi in xe.Elements())
                            {
                                if (azi.Name.ToString().CompareTo("size") == 0)
                                {
                                    // The height-difference group's size also writes distUnit.
                                    // When both the distance group and the height-difference group
                                    // carry a size, the group that comes later in the XML decides
                                    // the unit.
                                    distUnit = azi.Value;
                                }
                                else if (azi.Name.ToString().CompareTo("height") == 0)
                                {
                                    heightDif = Convert.ToDouble(azi.Value, CultureInfo.InvariantCulture);
                                }
                            }
                            break;
                        }
                }
            }
        }
    }
}
