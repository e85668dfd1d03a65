/*
 * Writes PCXFeature points back out as text lines shaped by the same regex pattern and bit-flag
 * format used for input. The constructor parses the pattern once with ReadRegex into a map of
 * group texts (key n) and of the literal separators after each group (key n+100). writeData walks
 * every PCXFeature under PCXModule and reads its values through PcxFeatureToPoint. It builds each
 * line field by field, while a running group number picks separators and decimal counts from that
 * map. DoTheDegMinSec formats angles and advances the same counter, and all lines are encoded and
 * written to the stream in one call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PCTransGeodeticLibrary;

namespace FeatureXML
{
    public class InterpretOutputData
    {
        private int _dataFormat;
        private string _regexPattern;
        /// <summary>
        /// Stream supplied by the caller; writeData appends to it and does not close it.
        /// </summary>
        private FileStream outputFile;

        /// <summary>
        /// Keys 1..n hold each capture group's text; key n+100 holds the literal text between group
        /// n and group n+1.
        /// </summary>
        Dictionary<int, string> formatGroups;

        public InterpretOutputData(FileStream OutputFileName, string regexPattern, int dataFormat)
        {
            _regexPattern = regexPattern;
            _dataFormat = dataFormat;
            outputFile = OutputFileName;

            formatGroups = ReadRegex();

        }

        /// <summary>
        /// Tells the caller whether output lines start with a feature ID.
        /// </summary>
        public bool OutputDataWithNumbers()
        {
            var dm = new DataMeta();
            return dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.number);
        }

        public int writeData(XElement pcxFeatures)
        {
            var retval = 0;
            var line = new List<byte>();
            var dm = new DataMeta();

            var nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            // nmea output is not supported: -1 is returned and nothing is written.
            if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.nmea))
            {
                return (-1);
            }

            var geocart = dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.geocart);
            var rdnap = dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.rdnap);
            var abefb = dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.abefb);
            var eHreq = dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.eH);
            var GHreq = dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.Gh);

            // Expects pcxFeatures to contain a PCXModule child; PCXFeature elements placed
            // directly under pcxFeatures are not visited.
            foreach (var item in pcxFeatures.Element("PCXModule").Elements("PCXFeature"))
            {
                var fet = new PcxFeatureToPoint(item);

                var wrStr = string.Empty;
                // groupnr follows the capture group whose text is being produced, and it starts at
                // 1 as on the input side.
                var groupnr = 1;

                if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.number))
                {
                    var sep = separator(groupnr);
                    wrStr += string.Format("{0}{1}", fet.FeatureID(), sep);
                    groupnr++;
                }

                var RDHout = false;
                var height = 0.0;

                if (geocart)
                {
                    // LatLon returns latitude, longitude and height; abefb decides whether
                    // latitude is written first.
                    var latlon = fet.LatLon();
                    if (latlon.Count() >= 2)
                    {
                        // Each call may use up several groups (degrees, minutes, seconds,
                        // hemisphere) and moves groupnr to the last one. sep1 is therefore the
                        // separator after the latitude's final group.
                        var result1 = DoTheDegMinSec(dm, latlon[0], true, ref groupnr);
                        var sep1 = separator(groupnr);
                        groupnr++;
                        var result2 = DoTheDegMinSec(dm, latlon[1], false, ref groupnr);
                        var sep2 = separator(groupnr);
                        groupnr++;
                        wrStr += abefb
                                     ? String.Format("{0}{1}{2}{3}", result1, sep1, result2, sep2)
                                     : String.Format("{0}{1}{2}{3}", result2, sep1, result1, sep2);

                        if (latlon.Count() >= 3)
                        {
                            height = latlon[2];
                        }
                    }
                }
                else
                {
                    // XYZ may swap the height for the NAP or MSL height, and it reports through
                    // RDHout whether the NAP height lies outside its grid.
                    var xyz = fet.XYZ(eHreq, GHreq, out RDHout);
                    if (xyz.Count() >= 2)
                    {
                        var separator1 = separator(groupnr);

                        // Both planar values use the decimal count of the group at groupnr and the
                        // same separator, and groupnr moves on only once. For example, a group
                        // "d+.d{3}" makes 155000 print as 155000.000.
                        nfi.NumberDecimalDigits = NrOfDecimals(formatGroups[groupnr]);
                        var result1 = xyz[0].ToString("F", nfi);
                        var result2 = xyz[1].ToString("F", nfi);

                        groupnr++;

                        wrStr += abefb
                                     ? String.Format("{0}{1}{2}{3}", result1, separator1, result2, separator1)
                                     : String.Format("{0}{1}{2}{3}", result2, separator1, result1, separator1);

                        if (xyz.Count() >= 3)
                        {
                            // The loop ends on the last element, so height becomes xyz[2].
                            for (int cnt = 2; cnt < xyz.Count(); cnt++)
                                height = xyz[cnt];
                        }
                    }
                }

                // sep3 is looked up once and reused for both the remark and the grid note.
                var sep3 = separator(groupnr);

                if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.eH) ||
                    dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.Gh))
                {
                    // The pattern map must hold a group at this index, otherwise the lookup throws
                    // KeyNotFoundException.
                    nfi.NumberDecimalDigits = NrOfDecimals(formatGroups[groupnr]);
                    wrStr += string.Format("{0}", height.ToString("F", nfi));
                }

                if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.rem))
                {
                    wrStr += string.Format("{0}{1}", sep3, fet.Remark());
                }

                if (RDHout)
                {
                    wrStr += string.Format("{0}{1}", sep3, "*Height outside NAPgrid*");
                }

                // Every line ends with CRLF on any platform.
                wrStr = wrStr.Replace("s+", " ") + String.Format("\r\n");

                line.AddRange(Encoding.UTF8.GetBytes(wrStr));
            }

            // Returns the number of UTF-8 bytes written, which can be larger than the character
            // count for non-ASCII remarks.
            retval = line.Count;
            outputFile.Write(line.ToArray(), 0, retval);

            return (retval);
        }

        /// <summary>
        /// Splits the pattern into group texts and separators. For example, ^(\d+),(\d+\.\d{3})$
        /// gives 1 = "d+", 101 = "," and 2 = "d+.d{3}".
        /// </summary>
        private Dictionary<int, string> ReadRegex()
        {
            var d = new Dictionary<int, string>();
            var nrGroups = 0;

            var inputString = string.Empty;
            var lastCharacterClosedbrace = false;

            foreach (var character in _regexPattern)
            {
                // Anchors and backslashes are dropped, so \d+ is stored as d+, which the
                // decimal-separator lookups rely on.
                if (!(character == '^' || character == '\\' || character == '$'))
                {
                    if (character == ')')
                    {
                        d.Add(nrGroups, inputString);
                        inputString = string.Empty;
                        lastCharacterClosedbrace = true;
                        continue;
                    }

                    if (character == '(')
                    {
                        // Text between a closing and the next opening parenthesis is the separator
                        // after group n, stored as n+100. Text before the first group is not saved
                        // separately and stays at the start of group 1's text.
                        if (lastCharacterClosedbrace)
                        {
                            if (inputString.Length > 0)
                            {
                                d.Add(nrGroups + 100, inputString);
                                inputString = string.Empty;
                            }

                            lastCharacterClosedbrace = false;
                        }

                        // Only opening parentheses are counted, so the parser assumes flat groups;
                        // nesting would add the same key twice, and Dictionary.Add throws.
                        nrGroups++;
                        continue;
                    }

                    inputString += character;
                }
            }

            return (d);
        }

        /// <summary>
        /// Returns the literal after group groupnr, or an empty string after the last group.
        /// </summary>
        private string separator(int groupnr)
        {
            if (!(formatGroups.ContainsKey(groupnr + 100)))
                return (string.Empty);

            return (formatGroups[groupnr + 100]);
        }

        /// <summary>
        /// Reads the number between the last braces, so "d+.d{3}" gives 3 and text without braces
        /// gives 0. Non-numeric content such as "2,4" makes Convert.ToInt32 throw.
        /// </summary>
        private int NrOfDecimals(string regxoutdatagroup)
        {
            var decNumber = regxoutdatagroup.LastIndexOf('{');
            var lstDecnumber = regxoutdatagroup.LastIndexOf('}');

            var cnvrtedDecnumber = 0;
            if ((decNumber != -1) && (lstDecnumber != -1) && (lstDecnumber > decNumber))
            {
                cnvrtedDecnumber =
                    Convert.ToInt32(regxoutdatagroup.Substring(decNumber + 1, lstDecnumber - decNumber - 1));
            }

            return (cnvrtedDecnumber);
        }

        /// <summary>
        /// Builds a custom format string with one '#' per decimal, so {3} gives "#.###" and no
        /// braces give "#.".
        /// </summary>
        private string cnvrt(string regxoutdatagroup)
        {
            var rtrnString = "#.";

            var decNumber = regxoutdatagroup.LastIndexOf('{');
            var lstDecnumber = regxoutdatagroup.LastIndexOf('}');

            var cnvrtedDecnumber = 0;
            if ((decNumber != -1) && (lstDecnumber != -1) && (lstDecnumber > decNumber))
            {
                cnvrtedDecnumber =
                    Convert.ToInt32(regxoutdatagroup.Substring(decNumber + 1, lstDecnumber - decNumber - 1));
            }

            var cntDecimals = 0;

            while (cntDecimals < cnvrtedDecnumber)
            {
                rtrnString += "#";
                cntDecimals++;
            }

            return (rtrnString);
        }

        /// <summary>
        /// Formats one angle according to the format's angle flag. groupnr ends on the last group
        /// used, so the caller's separator lookup and increment land after it.
        /// </summary>
        private string DoTheDegMinSec(DataMeta dm, double dec, bool lat, ref int groupnr)
        {
            var strval = string.Empty;

            if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.decdeg))
            {
                // The decimal separator is the character two places before the last 'd', which is
                // "." in "d+.d{5}". Fewer than two characters before that 'd' make Substring
                // throw.
                var separat = formatGroups[groupnr];
                var fnd = separat.LastIndexOf('d');
                var decSep = separat.Substring(fnd - 2, 1);

                // Only the first digit after '{' is read; 5 becomes 9 decimals, and any parse
                // failure keeps the default of 9.
                var nrDecimals = 9;
                var decIndx = separat.LastIndexOf('{');
                if (decIndx > -1)
                {
                    try
                    {
                        nrDecimals = Convert.ToInt16(separat.Substring(decIndx + 1, 1));
                        if (nrDecimals == 5)
                            nrDecimals += 4;
                    }
                    catch (Exception)
                    {
                    }
                }

                var ddd = new DegMinSec(DegMinSec.hemLanguage.international);
                ddd.DecimalSeparator = decSep;
                ddd.NrOfDecimals = nrDecimals;

                var deg = string.Empty;
                var hem = string.Empty;
                ddd.DegStrings(dec, lat, ref deg, ref hem);

                if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.hemi))
                {
                    var sep1 = separator(groupnr);

                    strval = string.Format("{0}{1}{2}", deg, sep1, hem);
                    groupnr = groupnr + 1;
                }
                else
                {
                    // Without a hemisphere field the sign is a leading minus for values not above
                    // zero, so zero gets it too.
                    strval = dec > 0 ? string.Format("{0}", deg) : string.Format("-{0}", deg);
                }
            }
            else if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.decmin))
            {
                // Decimal settings come from the minutes group, one after the degrees group; a 5
                // there becomes 7 decimals.
                var separat = formatGroups[groupnr + 1];
                var fnd = separat.LastIndexOf('d');
                var decSep = separat.Substring(fnd - 2, 1);

                var nrDecimals = 7;
                var decIndx = separat.LastIndexOf('{');
                if (decIndx > -1)
                {
                    try
                    {
                        nrDecimals = Convert.ToInt16(separat.Substring(decIndx + 1, 1));
                        if (nrDecimals == 5)
                            nrDecimals += 2;
                    }
                    catch (Exception)
                    {
                    }
                }

                var ddd = new DegMinSec(DegMinSec.hemLanguage.international);
                ddd.DecimalSeparator = decSep;
                ddd.NrOfDecimals = nrDecimals;

                var deg = string.Empty;
                var min = string.Empty;
                var hem = string.Empty;
                ddd.DegMinStrings(dec, lat, out deg, out min, out hem);

                var sep1 = separator(groupnr);
                groupnr = groupnr + 1;
                var sep2 = string.Empty;

                if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.hemi))
                {
                    sep2 = separator(groupnr);

                    strval = string.Format("{0}{1}{2}{3}{4}", deg, sep1, min, sep2, hem);
                    groupnr = groupnr + 1;
                }
                else
                {
                    // Without a hemisphere field, both degrees and minutes get the minus for a
                    // value not above zero.
                    strval = dec > 0 ? string.Format("{0}{1}{2}", deg, sep1, min) : string.Format("-{0}{1}-{2}", deg, sep1, min);
                }
            }
            else if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.decsec))
            {
                // The seconds group is two after the degrees group, and its decimal count is
                // capped at 5.
                var separat = formatGroups[groupnr + 2];
                var fnd = separat.LastIndexOf('d');
                var decSep = separat.Substring(fnd - 2, 1);

                var nrDecimals = 5;
                var decIndx = separat.LastIndexOf('{');
                if (decIndx > -1)
                {
                    try
                    {
                        nrDecimals = Convert.ToInt16(separat.Substring(decIndx + 1, 1));
                        if (nrDecimals > 5)
                            nrDecimals = 5;
                    }
                    catch (Exception)
                    {
                    }
                }

                var ddd = new DegMinSec(DegMinSec.hemLanguage.international);
                ddd.DecimalSeparator = decSep;
                ddd.NrOfDecimals = nrDecimals;

                var deg = string.Empty;
                var min = string.Empty;
                var sec = string.Empty;
                var hem = string.Empty;
                ddd.DegMinSecStrings(dec, lat, ref deg, ref min, ref sec, ref hem);

                // Separators after the degrees and minutes groups; groupnr ends on the seconds
                // group, or on the hemisphere group when there is one.
                var sep1 = separator(groupnr);
                groupnr = groupnr + 1;
                var sep2 = separator(groupnr);
                groupnr = groupnr + 1;
                var sep3 = string.Empty;


                if (dm.DataMetaCheck(_dataFormat, DataMeta.semafoor.hemi))
                {
                    sep3 = separator(groupnr);

                    strval = string.Format("{0}{1}{2}{3}{4}{5}{6}", deg, sep1, min, sep2, sec, sep3, hem);
                    groupnr = groupnr + 1;
                }
                else
                {
                    strval = dec > 0 ? string.Format("{0}{1}{2}{3}{4}", deg, sep1, min, sep2, sec) :
                                       string.Format("-{0}{1}-{2}{3}-{4}", deg, sep1, min, sep2, sec);
                }
            }

            return (strval);
        }
    }
}
