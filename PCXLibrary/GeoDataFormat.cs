/*
 * Describes a geographic latitude/longitude line layout using flags and separators. It turns that
 * layout into a sample text line, an anchored regex with its capture-group count, and an integer
 * of bit flags. GetRegex, GetMetaFlags and Translate each rebuild tl through interpret and read
 * one part of it, and MatchGroups reports the count from the latest GetRegex. interpret either
 * emits a fixed NMEA sentence layout or assembles, in order, number, angle parts, hemisphere
 * letters, heights and comment. Copy and CompareTo work on the public settings only.
 */
using System;
using System.Text.RegularExpressions;

namespace PCXLibrary
{
    public class GeoDataFormat
    {
           public bool nr { get; set; }
           public bool dd { get; set; }
           public bool m { get; set; }
           public bool dm { get; set; }
           public bool s { get; set; }
           public bool NS { get; set; }
           public bool nbefe { get; set; }
           public bool he { get; set; }
           public bool HG { get; set; }
           public bool comment { get; set; }
           public bool NMEA { get; set; }
           /// <summary>
           /// Separators hold literal text or the codes "t", "s" and "n". dms_separator splits
           /// degree, minute and second parts, and Hem_separator comes before each hemisphere
           /// letter. LL_separator separates latitude from longitude and also comes before each
           /// height.
           /// </summary>
           public string nr_separator { get; set; }
           public string dms_separator { get; set; }
           public string Hem_separator { get; set; }
           public string LL_separator { get; set; }
           public string hhc_separator { get; set; }
           public string noDecPosition { get; set; }
           public string noDecHeight { get; set; }
           public bool pre_zeros { get; set; }
           public string comment_char { get; set; }
           public string DecimalSeparator { get; set; }
        // Voegt alle opties van deze structuur toe aan een nieuwe ~
        public GeoDataFormat Copy()
        {
            // Copies public settings only; on the copy tl and the match-group count start empty.
            return new GeoDataFormat()
            {
                nr = this.nr,
                dd = dd,
                m = m,
                dm = dm,
                s = s,
                NS = NS,
                nbefe = nbefe,
                he = he,
                HG = HG,
                comment = comment,
                NMEA = NMEA,
                comment_char = comment_char,
                nr_separator = nr_separator,
                dms_separator = dms_separator,
                Hem_separator = Hem_separator,
                LL_separator = LL_separator,
                hhc_separator = hhc_separator,
                noDecPosition = noDecPosition,
                noDecHeight = noDecHeight,
                pre_zeros = pre_zeros,
                DecimalSeparator = DecimalSeparator
            };
        }
        // Geeft aantal match Groups opgeslagen tijdens de samenstelling van de Regex
        private int _matchGroups;
        private Translation tl;
        /// <summary>
        /// Valid only after GetRegex; Translate and GetMetaFlags rebuild tl but leave this count
        /// unchanged.
        /// </summary>
        public int MatchGroups()
        {
            return _matchGroups;
        }
        // Geeft Regex van dit formaat
        public string GetRegex(bool input = false)
        {
            interpret(input);
            if (tl != null)
            {
                _matchGroups = tl.MatchGroups;
                return tl.RegexLine;
            }
            return string.Empty;
        }
        // Geef de meta-informatie van het formaat
        public int GetMetaFlags()
        {
            // Flags are always built in output mode, since the input flag does not affect them.
            interpret();
            if (tl != null) return tl.DataMeta;
            return -69;
        }
        // Vertaling naar textlijn van het format
        public string Translate()
        {
            interpret();
            if (tl != null) return tl.TextLine;
            return string.Empty;
        }
        // Vergelijk huidig formaat met ander formaat
        // Aantal 'verschilpunten' wordt teruggegeven 
        public int CompareTo(GeoDataFormat Geo)
        {
            // Adds one point per differing setting. noDecPosition, noDecHeight and
            // DecimalSeparator use string.Compare, which accepts null on either side. The
            // separator comparisons call CompareTo on this instance's strings, which therefore
            // must be non-null.
            int difCnt = 0;
            if (nr != Geo.nr) difCnt++;
            if (dd != Geo.dd) difCnt++;
            if (m != Geo.m) difCnt++;
            if (s != Geo.s) difCnt++;
            if (NS != Geo.NS) difCnt++;
            if (nbefe != Geo.nbefe) difCnt++;
            if (he != Geo.he) difCnt++;
            if (HG != Geo.HG) difCnt++;
            if (comment != Geo.comment) difCnt++;
            if (NMEA != Geo.NMEA) difCnt++;
            if (string.Compare(noDecPosition, Geo.noDecPosition) != 0) difCnt++;
            if (string.Compare(noDecHeight, Geo.noDecHeight) != 0) difCnt++;
            if (string.Compare(DecimalSeparator, Geo.DecimalSeparator) != 0) difCnt++;
            if (nr_separator.CompareTo(Geo.nr_separator) != 0) difCnt++;
            if (dms_separator.CompareTo(Geo.dms_separator) != 0) difCnt++;
            if (Hem_separator.CompareTo(Geo.Hem_separator) != 0) difCnt++;
            if (LL_separator.CompareTo(Geo.LL_separator) != 0) difCnt++;
            if (hhc_separator.CompareTo(Geo.hhc_separator) != 0) difCnt++;
            return difCnt;
        }
        // Interpreteren van het formaat -> regexlijn en dataflags
        private void interpret(bool input = false)
        {
            tl = new Translation();    //reset van bestaande Translatie structuur
            string sline = string.Empty;
            string rline = "^";     //begin van regexlijn
            int meta = 1024;        // bit-vlaggetje ~ geeft 'geldig' formaat aan
            int mg = 0;             // aantal matchGroups

            string sep = DecimalSeparator;
            // NMEA mode ignores every other setting. It uses a fixed sample sentence and a regex
            // of six groups (a word, an integer, a decimal, a letter, a decimal, a letter) with a
            // literal '.' rather than DecimalSeparator, and sets flags 1024+2048 = 3072.
            if (NMEA)
            {
                sline = "$GPGGA,073526,5257.50953,N,00446.93574,E";
                rline = rline + @"\$(\w+),(\d+),(\d+\.\d+),(\w),(\d+\.\d+),(\w)";
                meta += 2048;
                mg = 6;
            }
            else
            {   
                // Coordinaat nr
                if (nr)
                {
                    sline = sline + "123" + checkOnspecialS(nr_separator);
                    rline = rline + @"(\d+)" + checkOnspecialR(nr_separator);
                    meta += 256;
                    mg++;
                }
                //Coordinaat breedte en lengte
                string slatv = "52";
                string slonv = "3";
                // pre_zeros only pads the sample longitude degrees; the latitude sample stays
                // "52".
                if (pre_zeros) { slatv = "52"; slonv = "003"; }
                string slatR = string.Empty;
                string diagdms_s = checkOnspecialS(dms_separator);
                string diagdms_r = checkOnspecialR(dms_separator);
                // The number of groups one coordinate contributes: 3 for degrees/minutes/seconds,
                // 2 for degrees/minutes, 1 for decimal degrees.
                int mgDDif = 0;
                string noDec = @"\d{" + string.Format("{0}", noDecPosition) + "}";
                // Input mode accepts any number of decimals; output requires exactly
                // noDecPosition.
                if (input) noDec = @"\d+";
                // Degree groups allow an optional minus and 1 to 3 digits, and minute and second
                // groups 1 to 2 digits; only the last part carries the fraction. With s set but m
                // clear, none of the branches applies, so slatR stays empty, mgDDif is 0 and no
                // format flag is added.
                if (m && s)         // graden, minuten en seconden
                {
                    slatv = slatv + diagdms_s + "12" + diagdms_s + doDecimals("30", noDecPosition);
                    slonv = slonv + diagdms_s + "34" + diagdms_s + doDecimals("30", noDecPosition);
                    slatR = slatR + @"(-?\d{1,3})" + diagdms_r + @"(\d{1,2})" + diagdms_r + @"(\d{1,2}[" + sep + "]" + noDec + ")";
                    mgDDif = 3;
                    meta += 32;
                }
                else
                if (m && !s)                  // graden en minuten
                {
                    slatv = slatv + diagdms_s + doDecimals("12", noDecPosition);
                    slonv = slonv + diagdms_s + doDecimals("34", noDecPosition);
                    slatR = slatR + @"(-?\d{1,3})" + diagdms_r + @"(\d{1,2}[" + sep + "]" + noDec + ")";
                    mgDDif = 2;
                    meta += 64;
                }
                else
                if (!m && !s)           // graden met decimalen
                {
                    slatv = slatv + doDecimals("", noDecPosition);
                    slonv = slonv + doDecimals("", noDecPosition);
                    slatR = slatR + @"(-?\d{1,3}[" + sep + "]" + noDec + ")";
                    mgDDif = 1;
                    meta += 128;
                }

                //Controleren op NS en EW of EW en NS
                if (NS)
                {
                    // Latitude and longitude share one regex part, so nbefe only changes the
                    // sample text and flag 8. With NS, each coordinate adds a (\w) group for its
                    // hemisphere letter.
                    rline = rline + slatR + checkOnspecialR(Hem_separator) + "(\\w)" + checkOnspecialR(LL_separator) + slatR + checkOnspecialR(Hem_separator) + "(\\w)";
                    // Example: m on, s off, NS and nbefe on, dms_separator "s", Hem_separator "n",
                    // LL_separator ",", noDecPosition "3", DecimalSeparator ".". This gives text
                    // "52 12.666N,3 34.666E", regex
                    // ^(-?\d{1,3})\s+(\d{1,2}[.]\d{3})(\w),(-?\d{1,3})\s+(\d{1,2}[.]\d{3})(\w)$, 6
                    // groups and flags 1024+64+16+8 = 1112.
                    mg = mg + (mgDDif * 2) + 2;
                    meta += 16;
                    if (nbefe)          // noord eerste
                    {
                        sline = sline + slatv + checkOnspecialS(Hem_separator) + "N" + checkOnspecialS(LL_separator);
                        sline = sline + slonv + checkOnspecialS(Hem_separator) + "E";
                        meta += 8;
                    }
                    else                // oost eerste
                    {
                        sline = sline + slonv + checkOnspecialS(Hem_separator) + "E" + checkOnspecialS(LL_separator);
                        sline = sline + slatv + checkOnspecialS(Hem_separator) + "N";
                    }
                }
                else
                {
                    // Without NS no hemisphere letters are expected, so any sign has to come from
                    // the optional minus in the degree group.
                    rline = rline + slatR + checkOnspecialR(LL_separator) + slatR;
                    mg = mg + (mgDDif * 2);
                    if (nbefe)          // lat eerst
                    {
                        sline = sline + slatv + checkOnspecialS(LL_separator);
                        sline = sline + slonv;
                        meta += 8;
                    }
                    else                // Lon eerst
                    {
                        sline = sline + slonv + checkOnspecialS(LL_separator);
                        sline = sline + slatv;
                    }
                }
                // Ellipsoidally height
                if (!input) noDec = @"-?\d{" + string.Format("{0}", noDecHeight) + "}";
                if (he)
                {
                    // Heights are joined with LL_separator. hhc_separator only comes before the
                    // comment.
                    sline = sline + checkOnspecialS(LL_separator) + doDecimals("0", noDecHeight);
                    rline = rline + checkOnspecialR(LL_separator) + @"(-?\d+[" + sep + "]" + noDec + ")";
                    mg++;
                    meta += 4;
                }
                // H&G height
                if (HG)
                {
                    sline = sline + checkOnspecialS(LL_separator) + doDecimals("2", noDecHeight);
                    rline = rline + checkOnspecialR(LL_separator) + @"(-?\d+[" + sep + "]" + noDec + ")";
                    mg++;
                    meta += 2;
                }

                // Comment
                if (comment)
                {
                    sline = sline + checkOnspecialS(hhc_separator) + "diepte 456";
                    // The lazy group still spans to the line end because $ is appended below.
                    rline = rline + checkOnspecialR(hhc_separator) + @"(.+?)";
                    mg++;
                    meta += 1;
                }
            }

            // The ^ and $ anchors make the regex accept whole lines only.
            tl.RegexLine = rline + "$";
            tl.MatchGroups = mg;
            tl.DataMeta = meta;
            tl.TextLine = sline;
        }
        // Controle op overschakelen van een van de separators naar standaardwaarde: tab, spatie of niets
        private string checkOnspecialS(string separator)
        {
            string aSep = string.Empty;
            // An exact "t" gives a tab and an exact "s" a space. Any other value containing t, s
            // or n, including "n", gives nothing, and everything else is copied as is.
            if (separator.IndexOfAny(new char[] { 't', 's', 'n' }) > -1)
            {
                if (separator.CompareTo("t") == 0) aSep = aSep + "\t";
                if (separator.CompareTo("s") == 0) aSep = aSep + " ";
                if (separator.CompareTo("n") == 0) aSep = aSep ?? "";
            }
            else aSep = aSep + separator;
            return aSep;
        }
        private string checkOnspecialR(string separator)
        {
            string aSep = string.Empty;
            // Regex counterpart: "s" becomes \s+ to match a run of whitespace, and literal
            // separators go into the pattern unescaped.
            if (separator.IndexOfAny(new char[] { 't', 's', 'n' }) > -1)
            {
                if (separator.CompareTo("t") == 0) aSep = aSep + "\t";
                if (separator.CompareTo("s") == 0) aSep = aSep + @"\s+";
                if (separator.CompareTo("n") == 0) aSep = aSep ?? "";
            }
            else aSep = aSep + separator;
            return aSep;
        }
        private string doDecimals(string voorloper, string nrDec)
        {
            string Decs = string.Empty;
            try
            {
                // A non-numeric count throws and is caught; counts of 10 or more also yield no
                // decimals. The decimal separator is appended either way, e.g. ("30", "2") with
                // "," gives "30,66".
                int noDec = Convert.ToInt32(nrDec);
                if (noDec < 10)
                    for (int i = 0; i < noDec; i++)
                        Decs = Decs + "6";
            }
            catch (Exception)
            {

            }
            return voorloper + DecimalSeparator + Decs;
        }
    }
}
