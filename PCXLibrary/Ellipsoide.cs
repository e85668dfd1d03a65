/*
 * Describes a datum's ellipsoid and writes it as an "ellipsoide" XML element with its name, axis
 * and flattening.
 */
using System.Globalization;
using System.Xml.Linq;

namespace PCXLibrary
{
    /// <summary>
    /// definition of the ellipsoide used by a Datum, for Proj4 only name, axis and flattening
    /// </summary>
    /// 
    public class Ellipsoide
    {
        public Ellipsoide()
        {
            ;
        }
        public string Name { get; set; }
        public double Axis { get; set; }
        public double Flattening { get; set; }
        public XElement Proj4Xml()
        {
            // A "." decimal separator keeps numbers culture-independent, so a comma locale never
            // writes 6378137.5 as "6378137,5".
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";
     
            XElement ellipsoidXml = new XElement("ellipsoide");
            
            // Name fills both acronym and name, and axis_b is always the literal "0.0".
            ellipsoidXml.Add(new XElement("acronym", this.Name));
            ellipsoidXml.Add(new XElement("name", this.Name));
            ellipsoidXml.Add(new XElement("axis_a", this.Axis.ToString(provider)));
            ellipsoidXml.Add(new XElement("axis_b", "0.0"));
            ellipsoidXml.Add(new XElement("flattening", this.Flattening.ToString(provider)));

            return  ellipsoidXml ;
            
        }

    }
}
