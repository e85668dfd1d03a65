/*
 * Reads an XML preferences string into the read-only fields of Defaults and writes a prefs object
 * back out as XML. The constructor walks the top-level elements by upper-cased name and fills file
 * locations and general settings. While reading general settings it collects decimal counts in an
 * AccuracyContainer, which it hands to DataFormat when that element is reached, so element order
 * matters. Failures are not thrown but stored in ErrorMessage. PrefsInXml builds the reverse
 * document from a prefs instance, the EventArgs class that carries the same settings in mutable
 * form.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace PCXLibrary
{
    public class Defaults
    {
        // Filelocations
        public readonly string ErrorMessage;
        public readonly string User;
        public readonly string MenuOptionsFile;
        public readonly string RegionDistrictFile;
        public readonly string DatumSectionFile;
        public readonly string CalculationLogDirectory;
        public readonly string PoiDBFileName;
        public readonly string PolygonServiceName;
        public readonly string FileDataDirectory;
        // General Settings
        public readonly bool LogCalculations;
        public readonly bool UseSelfies;
        public readonly string Language;
        public readonly string LatDefault;
        public readonly string LonDefault;
        public readonly string SrcDatum;
        public readonly string DstDatum;
        public readonly string StartModule;
        public readonly string DatumPageCat;
        public readonly string ReposToView;
        public readonly string CartCoord;
        public readonly string GeoCoord;
        public readonly string Azimuth;
        public readonly string Distance_Unity;
        public readonly string Distance_Accuracy;
        public readonly string Height;
        public readonly string MapXY;

        // I/O Format - Input and Output datastructures
        public DataFormat IO_format { get; set; }

        // Translate Xml To Defaults structure
        public Defaults(string definitions, string user)
        {
            // Klaarzetten decimalscheider.
             System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
             nfi.NumberDecimalSeparator = ".";

            User = user;
            ErrorMessage = string.Empty;
            // The outer try catches XML parse errors. The inner try catches failures while reading
            // elements; after such a failure later elements are skipped, but fields already
            // assigned keep their values.
            try
            {
                XElement root = XElement.Parse(definitions);
                // A root with no child elements and named exactly "error" is treated as an error
                // reply: the raw string becomes ErrorMessage and nothing else is set.
                if (!root.HasElements && root.Name.ToString().CompareTo("error") == 0)
                {
                    ErrorMessage = definitions;
                }
                else
                {
                    try
                    {
                        // Filled while reading GeneralSettings and passed to DataFormat. When it
                        // is passed, it holds only values from elements that came before the
                        // DataFormat element.
                        AccuracyContainer accC = new AccuracyContainer();
                        foreach (XElement outEl in root.Elements())
                        {
                           // Names are matched case-insensitively by upper-casing. Unknown
                           // elements are ignored, and a repeated element overwrites the earlier
                           // value.
                           string oN = outEl.Name.ToString().ToUpper();
                            switch (oN)
                            {
                                case "FILESETTINGS":
                                    foreach (XElement el in outEl.Elements())
                                    {
                                        switch (el.Name.ToString().ToUpper())
                                        {
                                            case "MENUOPTIONSFILE":
                                                MenuOptionsFile = el.Value;
                                                break;
                                            case "REGIONANDDISTRICTSFILE":
                                                RegionDistrictFile = el.Value;
                                                break;
                                            case "DATUMSECTIONSFILE":
                                                DatumSectionFile = el.Value;
                                                break;
                                            case "CALCULATIONDATADIRECTORY":
                                                CalculationLogDirectory = el.Value;
                                                break;
                                            case "PLCDATABASEFILE":
                                                PoiDBFileName = el.Value;
                                                break;
                                            case "FILEDATADIRECTORY":
                                                FileDataDirectory = el.Value;
                                                break;
                                        }
                                    }
                                    break;
                                case "GENERALSETTINGS":
                                    foreach (XElement el in outEl.Elements())
                                    {
                                        string elName =  el.Name.ToString().ToUpper();
                                        switch (elName)
                                        {
                                            case "LOGCALCULATIONS":
                                                // Only the exact value "Yes" counts as true; "yes"
                                                // or any other text gives false.
                                                LogCalculations = (el.Value.CompareTo("Yes") == 0) ? true : false;
                                                break;
                                            case "USESELFIES":
                                                UseSelfies = (el.Value.CompareTo("Yes") == 0) ? true : false;
                                                break;
                                            case "LANGUAGE":
                                                Language = el.Value;
                                                break;
                                            case "LATDEFAULT":
                                                LatDefault = el.Value;
                                                break;
                                            case "LONDEFAULT":
                                                LonDefault = el.Value;
                                                break;
                                            case "SRCDATUM":
                                                SrcDatum = el.Value;
                                                break;
                                            case "DSTDATUM":
                                                DstDatum = el.Value;
                                                break;
                                            case "DATUMPAGECAT":
                                                DatumPageCat = el.Value;
                                                break;
                                            case "REPOSVIEW":
                                                ReposToView = el.Value;
                                                break;
                                            case "STARTMODULE":
                                                StartModule = el.Value;
                                                break;
                                            case "CARTCOORD":
                                                CartCoord = el.Value;
                                                // The first character of the CartCoord value is
                                                // taken as the Cartesian decimal count. An empty
                                                // value throws here and ends parsing through the
                                                // inner catch.
                                                accC.noDecimalsCartPos = (CartCoord.Substring(0, 1));
                                                break;
                                            case "GEOCOORD":
                                                GeoCoord = el.Value;
                                                // The geographic decimal count is derived by
                                                // detectNoDecimalInGeo from the three-character form
                                                // of the value.
                                                accC.noDecimalsGeoPos = detectNoDecimalInGeo(GeoCoord);
                                                break;
                                            case "AZIMUTH":
                                                Azimuth = el.Value;
                                                break;
                                            case "DISTANCE":
                                                // Splits on '.': "m.xxx" gives unit "m" and accuracy
                                                // "xxx", and parts after the second are dropped. A
                                                // value without a dot falls back to "m" and "xxx".
                                                string[] oma = el.Value.Split('.');
                                                if (oma.Count() > 1)
                                                {
                                                    Distance_Unity = oma[0];
                                                    Distance_Accuracy = oma[1];
                                                }
                                                else
                                                {
                                                    Distance_Unity = "m";
                                                    Distance_Accuracy = "xxx";
                                                }
                                                break;
                                            case "HEIGHTS":
                                                Height = el.Value;
                                                // The decimal count is the number of 'x' characters
                                                // anywhere in the value, e.g. "0.xx" gives "2"; the
                                                // same rule is applied to MapXY below.
                                                accC.noDecimalsHeights = Height.Count(x => x == 'x').ToString();
                                                break;
                                            case "MAPXY":
                                                MapXY = el.Value;
                                                accC.noDecimalsMapxy = MapXY.Count(x => x == 'x').ToString();
                                                break;
                                        }
                                    }
                                    break;
                                case "DATAFORMAT":                  // Inspecteer inputformaat
                                    // Receives the accuracy container as filled so far, so
                                    // GeneralSettings must come earlier in the XML for its counts
                                    // to be present.
                                    IO_format = new DataFormat(outEl, accC);
                                    break;
                                case "ADDITIONS":
                                    // Each child of Additions overwrites PolygonServiceName, so
                                    // the last child wins.
                                    foreach (XElement el in outEl.Elements())
                                    {
                                        this.PolygonServiceName = el.Value;
                                    }
                                    break;
                            } //End Switch
                        } // End foreach
                    }
                    catch (Exception exc) {
                        ErrorMessage = exc.Message;
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorMessage = exc.Message;
            }
        }
        /// <summary>
        /// Handles only three-character values. The upper-cased first character picks the kind, and
        /// a digit in the third position is added to a base of 4 for D, 2 for M and 0 for S.
        /// Example: "m.3" gives "5", and "D.x" gives "4" because a non-digit leaves ind at 0. Any
        /// other length or first letter gives "0".
        /// </summary>
        private string detectNoDecimalInGeo(string accuracy)
        {
            string noDec = "0";          // Time only (+ '.5') => no position decimals
            int ind = 0;
            if (accuracy.Length == 3)    // check for special case waarbij decimals aanwezig zijn
            {
                string accSoort = accuracy.Substring(0, 1).ToUpper();
                char num = accuracy.ToArray()[2];
                if (char.IsNumber(num)) ind = (int)char.GetNumericValue(num);
                //Decimalen aanwezig, er kan ook een eenheid worden gegeven bij de noDec (4, 5 of 6)
                if (accSoort.CompareTo("D") == 0) noDec = string.Format("{0}", ind + 4);
                if (accSoort.CompareTo("M") == 0) noDec = string.Format("{0}", ind + 2);
                if (accSoort.CompareTo("S") == 0) noDec = string.Format("{0}", ind);
            }
            return noDec;
        }
        /// <summary>
        /// Builds the document from the preferences argument, not from this instance's fields. Some
        /// element names differ in case from the constructor's labels, such as Dstdatum, and still
        /// read back because the constructor upper-cases names.
        /// </summary>
        public string PrefsInXml(bool pcxprefs, prefs preferences)
        {
            XElement eg = new XElement("GeneralSettings",
                new XElement("LogCalculations", (preferences.LogCalculations) ? "Yes" : "No"),
                new XElement("UseSelfies", (preferences.UseSelfies) ? "Yes" : "No"),
                new XElement("Language", preferences.Language),
                new XElement("LatDefault", preferences.LatDefault),
                new XElement("LonDefault", preferences.LonDefault),
                new XElement("SrcDatum", preferences.SrcDatum),
                new XElement("Dstdatum", preferences.DstDatum),
                new XElement("DatumPageCat", preferences.DatumPageCat),
                new XElement("ReposView", preferences.ReposToView),
                new XElement("StartModule", preferences.StartModule),
                new XElement("CartCoord", preferences.CartCoord),
                new XElement("GeoCoord", preferences.GeoCoord),
                new XElement("Azimuth", preferences.Azimuth),
                new XElement("Distance", preferences.GetDistance()),
                new XElement("Heights", preferences.Height),
                new XElement("MapXY", preferences.MapXY)
            );
            XElement ef = new XElement("FileSettings");
            // pcxprefs only decides whether RegionAndDistrictsFile is written; all other file
            // settings are written in both cases.
            if (pcxprefs)
            {
                ef.Add(new XElement("MenuOptionsFile", preferences.MenuOptionsFile));
                ef.Add(new XElement("RegionAndDistrictsFile", preferences.RegionDistrictFile));
                ef.Add(new XElement("DatumSectionsFile", preferences.DatumSectionFile));
                ef.Add(new XElement("CalculationDataDirectory", preferences.CalculationLogDirectory));
                ef.Add(new XElement("PLCDataBaseFile", preferences.PoiDBFileName));
                ef.Add(new XElement("FileDataDirectory", preferences.FileDataDirectory));
            }
            else
            {
                ef.Add(new XElement("MenuOptionsFile", preferences.MenuOptionsFile));
                ef.Add(new XElement("DatumSectionsFile", preferences.DatumSectionFile));
                ef.Add(new XElement("CalculationDataDirectory", preferences.CalculationLogDirectory));
                ef.Add(new XElement("PLCDataBaseFile", preferences.PoiDBFileName));
                ef.Add(new XElement("FileDataDirectory", preferences.FileDataDirectory));
            }
            // preferences.IO_format must be set, because GenerateIOFormats is called on it
            // unconditionally.
            XElement eio_io = preferences.IO_format.GenerateIOFormats();
            XElement ea = null;
            // Additions is written only when a polygon service name is set; the constructor leaves
            // the field null when the element is absent.
            if (!string.IsNullOrEmpty(preferences.PolygonServiceName))
            {
                ea = new XElement("Additions");
                ea.Add(new XElement("PolygonServiceName", preferences.PolygonServiceName));
            }

            // Child order is FileSettings, GeneralSettings, the IO format element, then Additions.
            // When the document is read back, this lets the constructor collect accuracy values
            // from GeneralSettings before it reaches the IO format element.
            XElement ep = new XElement("Preferences");
            ep.Add(ef);
            ep.Add(eg);
            ep.Add(eio_io);
            if (ea != null) ep.Add(ea);
            return ep.ToString();
        }
        /// <summary>
        /// Returns the hemisphere pair with the default first: "SN" only when LatDefault is exactly
        /// "S", otherwise "NS". LatDefault must not be null.
        /// </summary>
        public string GetLatHemisphere()
        {
            string lath = "NS";
            if (LatDefault.CompareTo("S") == 0) lath = "SN";
            return lath;
        }
        /// <summary>
        /// Returns "WE" only when LonDefault is exactly "W", otherwise "EW"; LonDefault must not be
        /// null.
        /// </summary>
        public string GetLonHemisphere()
        {
            string lonh = "EW";
            if (LonDefault.CompareTo("W") == 0) lonh = "WE";
            return lonh;
        }
        /// <summary>
        /// Reverses the DISTANCE parsing by joining unit and accuracy with a dot, e.g. "m" and
        /// "xxx" give "m.xxx".
        /// </summary>
        public string GetDistance()
        {
            string dist = string.Format("{0}.{1}", Distance_Unity, Distance_Accuracy);
            return dist;
        }
    }
    /// <summary>
    /// Holds decimal counts as strings, filled by the Defaults constructor from CartCoord,
    /// GeoCoord, Heights and MapXY.
    /// </summary>
    public class AccuracyContainer
    {
        public string noDecimalsGeoPos { get; set; }
        public string noDecimalsCartPos { get; set; }
        public string noDecimalsHeights { get; set; }
        public string noDecimalsMapxy { get; set; }
    }

            /// <summary>
            /// Mutable counterpart of Defaults, passed as event data and written out by PrefsInXml.
            /// SrcDatChanged, DstDatChanged and DatumSectionID are extra members that PrefsInXml
            /// does not write.
            /// </summary>
            public class prefs : EventArgs
            {
                // Filelocations
                public string MenuOptionsFile { get; set; }
                public string RegionDistrictFile { get; set; }
                public string DatumSectionFile { get; set; }
                public string CalculationLogDirectory { get; set; }
                public string PoiDBFileName { get; set; }
                public string FileDataDirectory { get; set; }
                // General Settings
                public bool LogCalculations { get; set; }
                public bool UseSelfies { get; set; }
                public string Language { get; set; }
                public string LatDefault { get; set; }
                public string LonDefault { get; set; }
                public string SrcDatum { get; set; }
                public string DstDatum { get; set; }
                public bool SrcDatChanged { get; set; }
                public bool DstDatChanged { get; set; }
                public string StartModule { get; set; }
                public string DatumPageCat { get; set; }
                public string ReposToView { get; set; }
                public string CartCoord { get; set; }
                public string GeoCoord { get; set; }
                public string Azimuth { get; set; }
                public string Distance_Unity { get; set; }
                public string Distance_Accuracy { get; set; }
                public string Height { get; set; }
                public string MapXY { get; set; }
                public string DatumSectionID { get; set; }

                /// <summary>
                /// Produces the same "unit.accuracy" text that SetDistance splits apart again.
                /// </summary>
                public string GetDistance()
                {
                    string dist = string.Format("{0}.{1}", Distance_Unity, Distance_Accuracy);
                    return dist;
                }
                /// <summary>
                /// Uses the same split rule as the constructor's DISTANCE case, but a value without
                /// a dot falls back to "m" and "xx".
                /// </summary>
                public void SetDistance(string accuracy) 
                {
                    string[] oma = accuracy.Split('.');
                    if (oma.Count() > 1)
                    {
                        Distance_Unity = oma[0];
                        Distance_Accuracy = oma[1];
                    }
                    else
                    {
                        Distance_Unity = "m";
                        Distance_Accuracy = "xx";
                    }
                    
                }

                // I/O Format - Input and Output datastructures
                public DataFormat IO_format { get; set; }
                public string PolygonServiceName { get; set; }
            }
}
