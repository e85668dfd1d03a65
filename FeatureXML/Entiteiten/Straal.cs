/*
 * Reads a circle radius, its unit text and whether it is loxodromic from the required r, size and
 * definition children. Only the exact lower-case text geodetic makes it non-loxodromic.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace FeatureXML.Entiteiten {
    public class Radius {

        public readonly double radius;
        public readonly string radiusUnit;
        public readonly bool loxodrome;

        public Radius(XElement radiusNode) {
            this.radiusUnit = radiusNode.Element("size").Value;
            this.radius = Convert.ToDouble(radiusNode.Element("r").Value, CultureInfo.InvariantCulture);
            this.loxodrome = (radiusNode.Element("definition").Value.CompareTo("geodetic") == 0) ? false : true;
        }
    }

}
