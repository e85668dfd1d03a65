using System.Windows;
using System.Text.RegularExpressions;

namespace PCXLibrary
{
    public class PreDefinedGeoFormat
    {
        /// <summary>
        /// Filled-in format, paired with its display name below.
        /// </summary>
        public GeoDataFormat pdFormat { get; set; }                 //ingevuld PCX dataformaat
        public string pdFormatname { get; set; }                    // naam van format
    }
    public class PreDefinedOrtFormat
    {
        /// <summary>
        /// Filled-in format, paired with its display name below.
        /// </summary>
        public CartDataFormat pdFormat { get; set; }                 //ingevuld PCX dataformaat
        public string pdFormatname { get; set; }                    // naam van format
    }

    // Class om resultaat van vertaling naar (bijvoorbeeld) Regex terug te geven
    public class Translation
    {
        public string TextLine { get; set; }
        public string RegexLine { get; set; }
        public int DataMeta { get; set; }
        public int MatchGroups { get; set; }
    }
} // End Namespace
