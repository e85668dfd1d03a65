/*
 * Turns an XML DataFormat node into four format records (geographic and cartesian, each for input
 * and output) and turns them back into XML. The XML constructor walks the node's children by
 * upper-cased name and hands each matching branch to geoElement or ortElement; a branch it doesn't
 * find leaves its property null. GenerateIOFormats reads all four properties, and Copy also walks
 * both predefined lists, so both need a fully built instance. The predefined format lists are
 * built in code on each XML construction and are never read from or written to the XML.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

#endregion using 

namespace PCXLibrary
{
    /// <summary>
    /// Keeps the active input and output layouts together with the predefined layouts offered for
    /// selection, so callers can read, edit, copy and store them as one unit.
    /// </summary>
    public class DataFormat
    {
        // ( default value for) 
		// variables read from PCX DB.
		public GeoDataFormat    InGeo       { get; set; }
		public GeoDataFormat	OutGeo		{ get; set; }
		/// <summary>
		/// The cartesian records use CartDataFormat, which has x/y/z flags and an xyz separator
		/// where the geographic records have degree, minute, second and hemisphere settings.
		/// </summary>
		public CartDataFormat	InCart		{ get; set; }
		public CartDataFormat	OutCart	    { get; set; }

        // (computer generated) pre-definitions to support easy and comfortable use.
		public List<PreDefinedGeoFormat>  PreDefinedGeoFormats	{ get; set; }
                                                               
        /// <summary>
        /// Both predefined lists are filled only by the XML constructor; after the parameterless
        /// constructor they stay null until a caller sets them.
        /// </summary>
        public List<PreDefinedOrtFormat>  PreDefinedOrtFormats  { get; set; }


		/// <summary>
		/// Leaves every property null; Copy uses it and then assigns each property itself.
		/// </summary>
		public DataFormat(){

        }

		/// <summary>
		/// The accuracy container supplies the decimal counts that the XML does not carry, so every
		/// parsed record gets its precision from ac rather than from the node.
		/// </summary>
		public DataFormat(XElement dataFormat, AccuracyContainer ac)
		{

            // Child order does not matter; if a branch such as GeoIn occurs twice, the later one
            // overwrites the earlier record.
            foreach (XElement o in dataFormat.Elements())
            {
                // Matching is case-insensitive because the name is upper-cased first, so "GeoIn",
                // "geoin" and "GEOIN" all select the same branch; names that match no case are
                // skipped.
                switch (o.Name.ToString().ToUpper())
                {
                    case "GEOIN":
                        InGeo = geoElement(o, ac);
                        break;

                    case "GEOOUT":
                        OutGeo = geoElement(o, ac);
                        break;

                    case "CARTIN":
                        InCart = ortElement(o, ac);
                        break;

                    case "CARTOUT":
                        OutCart = ortElement(o, ac);
                        break;

                }
            }

            // Define a list for use with predefined 
            // PreDefinedFormats to support easy configuration.
            PreDefinedGeoFormats = GetPreDefinedGeo();
            // Both lists are rebuilt from the fixed definitions below, so any change to them is
            // lost the next time a DataFormat is built from XML.
            PreDefinedOrtFormats = GetPreDefinedOrt();

		}


		/// <summary>
		/// Starts from a new GeoDataFormat and sets only the fields whose elements are present, so
		/// a missing element leaves that field at the record's initial value.
		/// </summary>
		private GeoDataFormat geoElement(XElement geoin, AccuracyContainer ac)
		{
			GeoDataFormat gdf = new GeoDataFormat();

			// get internals;
			foreach (XElement o in geoin.Elements())
			{
				String sName = o.Name.ToString().ToUpper();
                // The value is upper-cased for the flag tests, so "true", "True" and "TRUE" all
                // count as set; any other text, such as "1" or "yes", gives false.
                String stripString = o.Value.ToString().ToUpper();

                switch (sName)
                {
                    case "NR":
                        // Each flag is a plain comparison with "TRUE"; for example <nr>false</nr>
                        // gives "FALSE", which does not compare equal, so nr becomes false.
                        gdf.nr = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "DD":
                        gdf.dd = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "M":
                        gdf.m = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "DM":
                        gdf.dm = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "S":
                        gdf.s = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "NS":
                        gdf.NS = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "NBE":
                        gdf.nbefe = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "HE":
                        gdf.he = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "HG":
                        gdf.HG = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "COMMENT":
                        gdf.comment = (stripString.CompareTo("TRUE") == 0);
                        break;
                    case "NMEA":
                        gdf.NMEA = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "COMMENT_CHAR":
                        // Text settings take o.Value unchanged instead of the upper-cased copy, so
                        // their case is kept exactly as stored.
                        gdf.comment_char = o.Value;                           // no upper needed here.
                        break;

					case "LLSEP":
						gdf.LL_separator = o.Value;
						break;

					case "NRSEP":
						gdf.nr_separator = o.Value;
						break;

					case "DMSSEP":
						gdf.dms_separator = o.Value;
						break;

					case "HHCSEP":
						gdf.hhc_separator = o.Value;
						break;

					case "HEMSEP":
						gdf.Hem_separator = o.Value;
						break;
                    
                    case "DECSEP":
						gdf.DecimalSeparator = o.Value;
						break;

                    case "PREZERO":
						gdf.pre_zeros = (stripString.CompareTo("TRUE") == 0);
						break;

                }

			}

			// Precision is not read from the element; both decimal counts come from the accuracy
			// container, so the geographic position precision and the shared height precision
			// apply to GeoIn and GeoOut alike.
			gdf.noDecPosition = ac.noDecimalsGeoPos;
			gdf.noDecHeight = ac.noDecimalsHeights;

			return gdf;

		}


		/// <summary>
		/// Works like geoElement for the cartesian branches: flags are true only for a
		/// case-insensitive "true", text settings are kept as they are, and absent elements keep
		/// the new record's values.
		/// </summary>
		private CartDataFormat ortElement(XElement ortIn, AccuracyContainer ac)
		{
			CartDataFormat cdf = new CartDataFormat();

			foreach (XElement o in ortIn.Elements())
			{
				String sName = o.Name.ToString().ToUpper();
                // Upper-cased only for the flag comparisons below; separator and comment-character
                // values use o.Value instead.
                String stripString = o.Value.ToString().ToUpper();

                switch (sName)
                {
                    case "NR":
                        cdf.nr = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "X":
                        cdf.x = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "Y":
                        cdf.y = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "Z":
                        cdf.z = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "XBY":
                        cdf.xbefy = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "HE":
                        cdf.he = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "HG":
                        cdf.HG = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "COMMENT":
                        cdf.comment = (stripString.CompareTo("TRUE") == 0);
                        break;

                    case "COMMENT_CHAR":
                        cdf.comment_char  = o.Value;
                        break;

					case "NRSEP":
						cdf.nr_separator = o.Value;
						break;

					case "XYZSEP":
						cdf.xyz_separator = o.Value;
						break;

					case "HHCSEP":
						cdf.hhc_separator = o.Value;
						break;

                    case "DECSEP":
						cdf.DecimalSeparator = o.Value;
						break;

                    case "PREZERO":
						cdf.pre_zeros = (stripString.CompareTo("TRUE") == 0);
						break;

                }

			}

			// Cartesian records take the cartesian position precision but the same height
			// precision as the geographic ones.
			cdf.noDecPosition = ac.noDecimalsCartPos;
			cdf.noDecHeight = ac.noDecimalsHeights;

			return cdf;
		}


		/// <summary>
		/// Produces the node that the XML constructor reads back; element names differ in case from
		/// the reader's labels (for example "nbe" and "xby"), which the reader accepts because it
		/// upper-cases them. Boolean values are written as "true"/"false", which parse back as
		/// flags.
		/// </summary>
		public XElement GenerateIOFormats()
		{
			// create xelement with the tag 'DataFormat'
            XElement dataFormat = new XElement("DataFormat");

            // inside this node, create 4 branches, per IO type

            // GeoIn
            XElement geoIn = new XElement("GeoIn",
                                            new XElement("nr", InGeo.nr),                   // no record nr
                                            new XElement("dd", InGeo.dd),                   // decimal deg
                                            new XElement("m", InGeo.m),                     // decimal min  
                                            new XElement("dm", InGeo.dm),                   // deg min
                                            new XElement("s", InGeo.s),                     // sec
                                            new XElement("NS", InGeo.NS),                   // hemisphere (North, South)
                                            new XElement("nbe", InGeo.nbefe),               // hemisphere (North, East)
                                            new XElement("he", InGeo.he),                   // height
                                            new XElement("Hg", InGeo.HG),                   // Geoid 
                                            new XElement("comment", InGeo.comment),         // comment
                                            new XElement("NMEA", InGeo.NMEA),               // NEMA
                                            new XElement("comment_char", InGeo.comment_char),
                                            new XElement("LLsep", InGeo.LL_separator),
                                            new XElement("nrsep", InGeo.nr_separator),
                                            new XElement("dmssep", InGeo.dms_separator),
                                            new XElement("hhcsep", InGeo.hhc_separator),
                                            new XElement("hemsep", InGeo.Hem_separator),
                                            new XElement("decsep", InGeo.DecimalSeparator),
                                            new XElement("prezero", InGeo.pre_zeros)
                                           );

            // GeoOut
            XElement geoOut = new XElement("GeoOut",
                                            new XElement("nr", OutGeo.nr),                  // no record nr
                                            new XElement("dd", OutGeo.dd),                  // decimal deg
                                            new XElement("m", OutGeo.m),                    // decimal min  
                                            new XElement("dm", OutGeo.dm),                  // deg min
                                            new XElement("s", OutGeo.s),                    // sec
                                            new XElement("NS", OutGeo.NS),                  // hemisphere (North, South)
                                            new XElement("nbe", OutGeo.nbefe),              // hemisphere (North, East)
                                            new XElement("he", OutGeo.he),                  // height
                                            new XElement("Hg", OutGeo.HG),                  // Geoid 
                                            new XElement("comment", OutGeo.comment),        // comment
                                            new XElement("NMEA", OutGeo.NMEA),              // NMEA
                                            new XElement("LLsep", OutGeo.LL_separator),     // separator for longitude / Latitude
                                            new XElement("nrsep", OutGeo.nr_separator),     // separator for no / tab
                                            new XElement("dmssep", OutGeo.dms_separator),   // separator for seconds
                                            new XElement("hhcsep", OutGeo.hhc_separator),   // separator for height / comment
                                            new XElement("hemsep", OutGeo.Hem_separator),   // seperator for East / North.
                                            new XElement("decsep", OutGeo.DecimalSeparator),
                                            new XElement("prezero", OutGeo.pre_zeros)

                                           );

            // CartIn
            XElement cartIn = new XElement("CartIn",
                                            new XElement("nr", InCart.nr),                      // no record nr
                                            new XElement("x", InCart.x),                        // X        (south-north)
                                            new XElement("y", InCart.y),                        // Y        (east-west)
                                            new XElement("z", InCart.z),                        // Z        (depth)
                                            new XElement("xby", InCart.xbefy),                  // XbeforeY (cartesian)
                                            new XElement("he", InCart.he),                      // height
                                            new XElement("Hg", InCart.HG),                      // Geoid 
                                            new XElement("comment", InCart.comment),            // comment
                                            new XElement("comment_char", InCart.comment_char),  // string to discriminate comments from data
                                            new XElement("nrsep", InCart.nr_separator),         // separator for recordnr
                                            new XElement("xyzsep", InCart.xyz_separator),       // separator for x/y/z
                                            new XElement("hhcsep", InCart.hhc_separator),       // separator for height / comment
                                            new XElement("decsep", InCart.DecimalSeparator),
                                            new XElement("prezero", InCart.pre_zeros)
                                          );

            // CartOut
            XElement cartOut = new XElement("CartOut",
                                            new XElement("nr", OutCart.nr),                     // no record nr
                                            new XElement("x", OutCart.x),                       // X        (south-north)
                                            new XElement("y", OutCart.y),                       // Y        (east-west)
                                            new XElement("z", OutCart.z),                       // Z        (depth)
                                            new XElement("xby", OutCart.xbefy),                 // XbeforeY (cartesian)
                                            new XElement("he", OutCart.he),                     // height
                                            new XElement("Hg", OutCart.HG),                     // Geoid 
                                            new XElement("comment", OutCart.comment),           // comment
                                            new XElement("nrsep", OutCart.nr_separator),        // separator
                                            new XElement("xyzsep", OutCart.xyz_separator),      // separator for x/y/z
                                            new XElement("hhcsep", OutCart.hhc_separator),      // separator for height / comment
                                            new XElement("decsep", OutCart.DecimalSeparator),
                                            new XElement("prezero", OutCart.pre_zeros)
                                          );

            // The four branches are appended in the order GeoIn, GeoOut, CartIn, CartOut; the
            // reader does not depend on this order.
            dataFormat.Add(geoIn);
            dataFormat.Add(geoOut);
            dataFormat.Add(cartIn);
            dataFormat.Add(cartOut);

            return dataFormat;
		}

        /// <summary>
        /// Produces an independent DataFormat whose four records come from each record's own Copy,
        /// so editing the clone's formats does not change this instance's records.
        /// </summary>
        public DataFormat Copy()
        {
            // The parameterless constructor is used so that no XML parsing and no rebuilding of
            // the predefined lists happens here.
            DataFormat clone = new DataFormat();

            clone.InGeo = InGeo.Copy();
            clone.OutGeo = OutGeo.Copy();
            clone.InCart = InCart.Copy();
            clone.OutCart = OutCart.Copy();

            // The lists are new, so adding or removing entries on the clone leaves this instance's
            // lists untouched; the entries themselves are added as they are.
            List<PreDefinedGeoFormat> newDefGeoList = new List<PreDefinedGeoFormat>();
            foreach (PreDefinedGeoFormat p in PreDefinedGeoFormats) { newDefGeoList.Add(p); }
            clone.PreDefinedGeoFormats = newDefGeoList;

            List<PreDefinedOrtFormat> newDefOrtList = new List<PreDefinedOrtFormat>();
            foreach (PreDefinedOrtFormat p in PreDefinedOrtFormats) { newDefOrtList.Add(p); }
            clone.PreDefinedOrtFormats = newDefOrtList;

            return clone;
        }


        #region specials for menu

        /// <summary>
        /// Returns the display names in list order; with the built-in definitions this gives "Geo
        /// standard", "Caris format", "TSP format" and "RDNAP2008", so an index into this list
        /// matches an index into PreDefinedGeoFormats.
        /// </summary>
        public List<String> GetGeoPredefinedNames()
        {
            List<String> names = new List<string>();

            foreach (PreDefinedGeoFormat p in PreDefinedGeoFormats) { names.Add(p.pdFormatname); }

            return names;
        }

        /// <summary>
        /// Same as the geographic version; with the built-in definitions it yields the single name
        /// "RDNAP2008".
        /// </summary>
        public List<String> GetOrtPredefinedNames()
        {
            List<String> names = new List<string>();

            foreach (PreDefinedOrtFormat p in PreDefinedOrtFormats) { names.Add(p.pdFormatname); }

            return names;
        }

        #endregion specials for menu



        /// <summary>
        /// Builds the four fixed geographic layouts in a set order; each entry gets a new
        /// GeoDataFormat with every flag, separator, precision and decimal separator set
        /// explicitly, so no entry relies on the record's initial values.
        /// </summary>
        private List<PreDefinedGeoFormat> GetPreDefinedGeo()
        {
            List<PreDefinedGeoFormat> preGeoList = new List<PreDefinedGeoFormat>();

            // A fresh PreDefinedGeoFormat is created before each entry is filled, so filling the
            // next entry never alters one already in the list.
            PreDefinedGeoFormat preGeo = new PreDefinedGeoFormat();

            // Geo standard
            preGeo.pdFormatname = "Geo standard";
            preGeo.pdFormat = new GeoDataFormat();
            preGeo.pdFormat.nr = false; preGeo.pdFormat.dd = true; preGeo.pdFormat.dm = false; 
            preGeo.pdFormat.m = false; preGeo.pdFormat.s = false; preGeo.pdFormat.NS = true;
            preGeo.pdFormat.nbefe = true; preGeo.pdFormat.he = false; preGeo.pdFormat.HG = false;
            preGeo.pdFormat.comment = true; preGeo.pdFormat.NMEA = false; preGeo.pdFormat.nr_separator = "s";
            preGeo.pdFormat.dms_separator = "s";
            preGeo.pdFormat.LL_separator = "s"; preGeo.pdFormat.Hem_separator = "s"; preGeo.pdFormat.hhc_separator = "s";
            // Precision is stored as text, matching the string form in which the accuracy
            // container's values are assigned during XML parsing.
            preGeo.pdFormat.noDecPosition = "4"; 
            preGeo.pdFormat.noDecHeight ="4";
            preGeo.pdFormat.pre_zeros = false;
            preGeo.pdFormat.comment_char = String.Empty;
            preGeo.pdFormat.DecimalSeparator = ".";

            preGeoList.Add(preGeo);


            // Caris format
            preGeo = new PreDefinedGeoFormat();
            // Differs from "Geo standard" in turning on m and s, turning off comment, and using
            // its own separator codes and a precision of 3 decimals.
            preGeo.pdFormatname = "Caris format";
            preGeo.pdFormat = new GeoDataFormat();
            preGeo.pdFormat.nr = false; preGeo.pdFormat.dd = true; preGeo.pdFormat.dm = false; 
            preGeo.pdFormat.m = true; preGeo.pdFormat.s = true; preGeo.pdFormat.NS = true;
            preGeo.pdFormat.nbefe = true; preGeo.pdFormat.he = false; preGeo.pdFormat.HG = false;
            preGeo.pdFormat.comment = false; preGeo.pdFormat.NMEA = false; preGeo.pdFormat.nr_separator = "s";
            preGeo.pdFormat.dms_separator = "-";
            preGeo.pdFormat.LL_separator = ","; preGeo.pdFormat.Hem_separator = "n"; preGeo.pdFormat.hhc_separator = "s";
            preGeo.pdFormat.noDecPosition = "3"; 
            preGeo.pdFormat.noDecHeight = "3";
            preGeo.pdFormat.pre_zeros = false;
            preGeo.pdFormat.comment_char = String.Empty;
            preGeo.pdFormat.DecimalSeparator = ".";
            preGeoList.Add(preGeo);


            // TSP
            preGeo = new PreDefinedGeoFormat();
            // Like the Caris entry but with m and s off, a different height/comment separator code
            // and pre_zeros turned on.
            preGeo.pdFormatname = "TSP format";
            preGeo.pdFormat = new GeoDataFormat();
            preGeo.pdFormat.nr = false; preGeo.pdFormat.dd = true; preGeo.pdFormat.dm = false; 
            preGeo.pdFormat.m = false; preGeo.pdFormat.s = false; preGeo.pdFormat.NS = true;
            preGeo.pdFormat.nbefe = true; preGeo.pdFormat.he = false; preGeo.pdFormat.HG = false;
            preGeo.pdFormat.comment = false; preGeo.pdFormat.NMEA = false; preGeo.pdFormat.nr_separator = "s";
            preGeo.pdFormat.dms_separator = "s";
            preGeo.pdFormat.LL_separator = ","; preGeo.pdFormat.Hem_separator = "n"; preGeo.pdFormat.hhc_separator = "n";
            preGeo.pdFormat.noDecPosition = "3"; 
            preGeo.pdFormat.noDecHeight = "3";
            preGeo.pdFormat.pre_zeros = true;
            preGeo.pdFormat.comment_char = String.Empty;
            preGeo.pdFormat.DecimalSeparator = ".";
            preGeoList.Add(preGeo);

            // RDNAP 2008
            preGeo = new PreDefinedGeoFormat();
            // The only geographic entry with NS off and he on, and the only one with different
            // position and height precision (5 and 4).
            preGeo.pdFormatname = "RDNAP2008";
            preGeo.pdFormat = new GeoDataFormat();
            preGeo.pdFormat.nr = false; preGeo.pdFormat.dd = true; preGeo.pdFormat.dm = false;
            preGeo.pdFormat.m = false; preGeo.pdFormat.s = false; preGeo.pdFormat.NS = false;
            preGeo.pdFormat.nbefe = true; preGeo.pdFormat.he = true; preGeo.pdFormat.HG = false;
            preGeo.pdFormat.comment = false; preGeo.pdFormat.NMEA = false; 
            preGeo.pdFormat.nr_separator = "s";
            preGeo.pdFormat.dms_separator = "s";
            preGeo.pdFormat.LL_separator = "s"; preGeo.pdFormat.Hem_separator = "s"; preGeo.pdFormat.hhc_separator = "s";
            preGeo.pdFormat.noDecPosition =  "5";
            preGeo.pdFormat.noDecHeight =    "4";
            preGeo.pdFormat.pre_zeros = false;
            preGeo.pdFormat.comment_char = String.Empty;
            preGeo.pdFormat.DecimalSeparator = ".";
            preGeoList.Add(preGeo);

            return preGeoList;
        }

        /// <summary>
        /// Builds the fixed cartesian layouts; currently one entry, which returns x before y with
        /// height and 4 decimals for both position and height.
        /// </summary>
        private List<PreDefinedOrtFormat> GetPreDefinedOrt()
        {
            List<PreDefinedOrtFormat> preOrtList = new List<PreDefinedOrtFormat>();

            PreDefinedOrtFormat preOrt = new PreDefinedOrtFormat();

            // RDNAP 2008
            preOrt.pdFormatname = "RDNAP2008";
            preOrt.pdFormat = new CartDataFormat();
            preOrt.pdFormat.nr = false; preOrt.pdFormat.x = true; preOrt.pdFormat.y = true; preOrt.pdFormat.z = false; 
            preOrt.pdFormat.xbefy = true; preOrt.pdFormat.he = true; preOrt.pdFormat.HG = false;
            preOrt.pdFormat.comment = false; preOrt.pdFormat.nr_separator = "s";
            preOrt.pdFormat.xyz_separator = "s"; preOrt.pdFormat.hhc_separator = "s";
            preOrt.pdFormat.noDecPosition = "4";
            preOrt.pdFormat.noDecHeight = "4";
            preOrt.pdFormat.pre_zeros = false;
            // Unlike every geographic entry, this layout sets a non-empty comment character.
            preOrt.pdFormat.comment_char ="*";
            preOrt.pdFormat.DecimalSeparator = ".";
            preOrtList.Add(preOrt);

            return preOrtList;
        }

    }



}
