/*
 * Describes a Cartesian coordinate line layout using flags and separator strings. It turns that
 * layout into three results: a sample text line, an anchored regular expression with its
 * capture-group count, and an integer of bit flags. GetRegex, GetMetaFlags and Translate each
 * rebuild the private Translation in tl through interpret, then read one part of it. The two
 * separator helpers resolve the codes "t", "s" and "n", and doDecimals pads the sample numbers
 * with decimals. MatchGroups only reports the count saved by the latest GetRegex call, and Copy
 * and CompareTo work on the public settings alone.
 */
using System;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace PCXLibrary
{
    public class CartDataFormat
    {
           public bool nr { get; set; }
           public bool x { get; set; }
           public bool y { get; set; }
           public bool z { get; set; }
           public bool xbefy { get; set; }
           public bool he { get; set; }
           public bool HG { get; set; }
           public bool comment { get; set; }
           /// <summary>
           /// Separator strings hold either literal text or one of the single-letter codes "t", "s"
           /// or "n". The codes are resolved by checkOnspecialS for the text line and
           /// checkOnspecialR for the regex.
           /// </summary>
           public string nr_separator { get; set; }
           public string xyz_separator { get; set; }
           public string hhc_separator { get; set; }
           /// <summary>
           /// Decimal counts are kept as text. doDecimals parses them with Convert.ToInt32, and
           /// interpret inserts them verbatim into a {n} quantifier of the regex.
           /// </summary>
           public string noDecPosition { get; set; }
           public string noDecHeight { get; set; }
           public bool pre_zeros { get; set; }
           public string comment_char { get; set; }
           /// <summary>
           /// Used both inside a regex character class and between the integer and decimal part of
           /// every sample number.
           /// </summary>
           public string DecimalSeparator { get; set; }
        // Copy of structure
        public CartDataFormat Copy()
        {
            // Copies only the public settings. On the new object tl is null and MatchGroups
            // returns 0 until GetRegex is called on it.
            return new CartDataFormat()
            {
                nr = this.nr,
                x = x,
                y = y,
                z = z,
                xbefy = xbefy,
                he = he,
                HG = HG,
                comment = comment,
                comment_char = comment_char,
                nr_separator = nr_separator,
                xyz_separator = xyz_separator,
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
        /// Returns the count stored by the most recent GetRegex call. GetMetaFlags and Translate
        /// rebuild tl without updating it, so call GetRegex first.
        /// </summary>
        public int MatchGroups()
        {
            return _matchGroups;
        }
        // Geeft Regex van dit formaat
        public string GetRegex(bool input = false)
        {
            // interpret rebuilds tl from the current properties on every call, so changed settings
            // take effect at once.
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
            // Always interprets in output mode; the input flag only changes the regex, never the
            // flags.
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
        public int CompareTo(CartDataFormat Ort)
        {
            // Adds one point per differing setting, so 0 means every compared setting is equal.
            // The string comparisons call CompareTo on this instance's values, so those must not
            // be null.
            int difCnt = 0;
            if (nr != Ort.nr) difCnt++;
            if (x != Ort.x) difCnt++;
            if (y != Ort.y) difCnt++;
            if (z != Ort.z) difCnt++;
            if (xbefy != Ort.xbefy) difCnt++;
            if (he != Ort.he) difCnt++;
            if (HG != Ort.HG) difCnt++;
            if (comment != Ort.comment) difCnt++;
            if (nr_separator.CompareTo(Ort.nr_separator) != 0) difCnt++;
            if (xyz_separator.CompareTo(Ort.xyz_separator) != 0) difCnt++;
            if (hhc_separator.CompareTo(Ort.hhc_separator) != 0) difCnt++;
            if (noDecPosition.CompareTo(Ort.noDecPosition) != 0) difCnt++;
            if (noDecHeight.CompareTo(Ort.noDecHeight) != 0) difCnt++;
            if (pre_zeros != Ort.pre_zeros) difCnt++;
            if (DecimalSeparator.CompareTo(Ort.DecimalSeparator) != 0) difCnt++;
            return difCnt;
        }
        // Interpreteren van het formaat -> regexlijn en dataflags
        private void interpret(bool input = false)
        {
            tl = new Translation();    //reset van bestaande Translatie structuur
            string sline = string.Empty;
            string rline = "^";     //begin van regexlijn
            int meta = 0;           // bit-vlaggetjes van het formaat
            int mg = 0;             // aantal matchgroups
            bool he_hg = false;

            // Example trace: nr on with nr_separator "s", xbefy on, xyz_separator ",", z and
            // heights off, noDecPosition "2", DecimalSeparator ".". This gives text "123
            // 534175.66,5817277.66", regex ^(\d+)\s+(-?\d+[.]\d{2}),(-?\d+[.]\d{2})$, 3 groups and
            // flags 256+8+128 = 392.
            string sep = DecimalSeparator;
                // Coordinaat nr
                if (nr)
                {
                    sline = sline + "123" + checkOnspecialS(nr_separator);
                    rline = rline + @"(\d+)" + checkOnspecialR(nr_separator);
                    mg++;
                    meta += 256;
                }
                // The sample digits are fixed; only their decimal part follows noDecPosition.
                string snx = doDecimals("534175", noDecPosition);
                string sny = doDecimals("5817277", noDecPosition);
                string xyR = string.Empty;
                string noDec = @"\d{" + string.Format("{0}", noDecPosition) + "}";
                // When parsing input, any number of decimals is accepted; for output the count
                // must match noDecPosition exactly.
                if (input) noDec = @"\d+";

            // Controle of X-component eerst komt
                if (xbefy)
                {
                    sline = sline + snx + checkOnspecialS(xyz_separator) + sny;
                    meta += 8;
                }
                else
                {
                    sline = sline + sny + checkOnspecialS(xyz_separator) + snx;
                }
                // Both planar components use the same pattern, so xbefy only reorders the sample
                // text and sets flag 8; the regex cannot tell the two orders apart. Flag 128 is
                // always set because both components are always emitted.
                xyR = xyR + @"(-?\d+[" + sep + "]" + noDec + ")";
                meta += 128;
                rline = rline + xyR + checkOnspecialR(xyz_separator) + xyR;
                mg += 2;

                // Z-component
                if (z)
                {
                    // Z uses the same separator, decimal count and pattern as the planar
                    // components.
                    sline = sline + checkOnspecialS(xyz_separator) + doDecimals("37298", noDecPosition);
                    rline = rline + checkOnspecialR(xyz_separator) + @"(-?\d+[" + sep + "]" + noDec + ")";
                    mg++;
                    meta += 64;
                }

                // From here on, output heights use noDecHeight; in input mode the earlier \d+ is
                // kept.
                if (!input) noDec = @"-?\d{" + string.Format("{0}", noDecHeight) + "}";

                // Ellipsoidally height
                if (he)
                {
                    // Both heights are joined with xyz_separator. Each adds one group, and flag
                    // 512 is added once below if either height is present.
                    sline = sline + checkOnspecialS(xyz_separator) + doDecimals("43", noDecHeight);
                    rline = rline + checkOnspecialR(xyz_separator) + @"(-?\d+[" + sep + "]" + noDec + ")";
                    mg++;
                    meta += 4;
                    he_hg = true;
                }
                // H&G height
                if (HG)
                {
                    sline = sline + checkOnspecialS(xyz_separator) + doDecimals("2", noDecHeight);
                    rline = rline + checkOnspecialR(xyz_separator) + @"(-?\d+[" + sep + "]" + noDec + ")";
                    mg++;
                    meta += 2;
                    he_hg = true;
                }

                // Comment
                if (comment)
                {
                    sline = sline + checkOnspecialS(hhc_separator) + "diepte 12.0";
                    // The lazy group still takes the rest of the line because the pattern is
                    // closed with $ below.
                    rline = rline + checkOnspecialR(hhc_separator) + @"(.+?)";
                    mg++;
                    meta += 1;
                }

                if (he_hg) meta += 512;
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
            // Any separator containing t, s or n is treated as a code. Only an exact "t" or "s"
            // produces text, so "n" and other strings with these letters, such as "st", give an
            // empty separator.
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
            // Regex counterpart: "s" becomes \s+ so a run of whitespace matches, while literal
            // separators are copied unescaped into the pattern.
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
                // A non-numeric count throws and is caught, leaving no decimals; counts of 11 or
                // more also give none. The decimal separator is appended either way, e.g.
                // ("534175", "3") with "." gives "534175.666".
                int noDec = Convert.ToInt32(nrDec);
                if (noDec < 11)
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
