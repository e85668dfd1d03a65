/*
 * Stores a parameter set's date, acronym, description, source and ten numeric values. Proj4Xml
 * serializes them as a "realization" XML element, with the text fields as direct children and the
 * numbers inside a nested "parameters" element. Datum builds its full ID from Acronym and reads
 * Date when it needs the set's date.
 */
using System.Globalization;
using System.Xml.Linq;

namespace PCXLibrary
{
    /// <summary>
    /// the PSET parameters set, with which a transformation between 2 or 3 dimensional spaces can be calculated 
    /// </summary>
    /// 
    public class ParameterSet
    {
        public ParameterSet()
        {
            ;
        }

        /// <summary>
        /// Date is kept as text. RepositorySpecial treats an empty value as undated and otherwise
        /// converts it with the current culture, so a non-empty value must parse as a date.
        /// </summary>
        public string Date {get;set;}
        public string Acronym { get; set; }
        public string Description { get; set; }
        public string Source { get; set; }
        public double Dx { get; set; }
        public double Dy { get; set; }
        public double Dz { get; set; }
        public double Rx { get; set; }
        public double Ry { get; set; }
        public double Rz { get; set; }
        public double ScaleFactor { get; set; }
        public double Sdx { get; set; }
        public double Sdy { get; set; }
        public double Sdz { get; set; }
        /// <summary>
        /// The format of presentation suitable for output as XML file with Proj4 standards
        /// </summary>

        public XElement Proj4Xml()
        {
            // As in Ellipsoide, a "." decimal separator is used, so 0.35 is never written as
            // "0,35" on a comma locale.
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";
            XElement realisationXml = new XElement("realization");
            realisationXml.Add(new XElement("date", this.Date));
            realisationXml.Add(new XElement("acronym", this.Acronym));
            realisationXml.Add(new XElement("description", this.Description));
            realisationXml.Add(new XElement("source", this.Source));
            // The numbers appear in the fixed order DX, DY, DZ, RX, RY, RZ, ScaleFactor, SDX, SDY,
            // SDZ, and this block is appended after the four text elements.
            XElement paramsXml = new XElement("parameters");
            paramsXml.Add(new XElement("DX", this.Dx.ToString(provider)));
            paramsXml.Add(new XElement("DY", this.Dy.ToString(provider)));
            paramsXml.Add(new XElement("DZ", this.Dz.ToString(provider)));
            paramsXml.Add(new XElement("RX", this.Rx.ToString(provider)));
            paramsXml.Add(new XElement("RY", this.Ry.ToString(provider)));
            paramsXml.Add(new XElement("RZ", this.Rz.ToString(provider)));
            paramsXml.Add(new XElement("ScaleFactor", this.ScaleFactor.ToString(provider)));
            paramsXml.Add(new XElement("SDX", this.Sdx.ToString(provider)));
            paramsXml.Add(new XElement("SDY", this.Sdy.ToString(provider)));
            paramsXml.Add(new XElement("SDZ", this.Sdz.ToString(provider)));
            realisationXml.Add(paramsXml);

            return realisationXml;

        }
    }
}
