/*
 * Builds a line from an XML node whose children give a definition, a start point, and either an
 * end point or an azimuth-distance pair. Both points are parsed by Point with the same specialize
 * string, and pointAandBInOneArray joins their flattened arrays into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FeatureXML.Entiteiten {
    public class Line {

        public readonly AziDis AzimuthDistance = null;
        public readonly Point pointA = null;
        public readonly Point pointB = null;
        /// <summary>
        /// Set by whichever of POINTB or AZIMUTHDISTANCE comes last in the node, and stays false
        /// when neither is present.
        /// </summary>
        public readonly bool LineDefinedBy2P;
        public readonly bool pointsInRadians;
        public readonly bool loxodrome;

        public Line(XElement lineNode, string specialize) {

            foreach (XElement el1 in lineNode.Elements()) {

                switch (el1.Name.ToString().ToUpper()) {
                    case "DEFINITION":
                        // Any definition text other than GEODETIC, compared case-insensitively,
                        // marks the line loxodromic. With no definition element the flag stays
                        // false.
                        loxodrome = (el1.Value.ToString().ToUpper().CompareTo("GEODETIC") == 0) ? false : true;
                        break;
                    case "POINTA":
                        // read startpoint coordinates
                        pointA = new Point(el1, specialize);
                        pointsInRadians = pointA.radians;
                        break;
                    case "POINTB":
                        // read endpoint coordinates
                        pointB = new Point(el1, specialize);
                        LineDefinedBy2P = true;
                        break;
                    case "AZIMUTHDISTANCE":
                        // read start coordinates, azimuth and distance
                        AzimuthDistance = new AziDis(el1);
                        LineDefinedBy2P = false;
                        break;
                    default:
                        break;
                }
            }

        }

        public double[] pointAandBInOneArray() {
            List<double> lijnAB = new List<double>();
            // Returns an empty array unless the line has two points. Otherwise its length follows
            // the point type, so two RD points give 12 values.
            if (LineDefinedBy2P) {
                lijnAB.AddRange(pointA.PointInArray());
                lijnAB.AddRange(pointB.PointInArray());
            }
            return lijnAB.ToArray();
        }
    }
}
