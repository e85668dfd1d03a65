/*
 * Turns one regex-matched input text line into a PCXFeature XML element holding a single point.
 * The constructor stores the pattern and a bit-flag data format. MatchTheLine wraps a raw byte
 * line in a LineMatchedOrNot, and ToFeature passes its Match to getFeature. getFeature picks the
 * point type from the format flags, fills the ID, reads two coordinates through DoDegMinSec, and
 * then reads the optional height and remark. A running group index walks the capture groups from
 * left to right, so each optional field uses up a group only when its flag is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PCTransGeodeticLibrary;
using PCXFeature;

namespace FeatureXML
{
    public class InterpretInputData
    {
        /// <summary>
        /// Bit-flag format, tested with DataMeta.DataMetaCheck against DataMeta.semafoor values; it
        /// decides which capture groups exist and in which order.
        /// </summary>
        private int _dataFormat;
        private string _regexPattern;

        public InterpretInputData(string regexPattern, int dataFormat)
        {
            _regexPattern = regexPattern;
            _dataFormat = dataFormat;
        }

        /// <summary>
        /// NumberGenerator is the caller's counter for generated IDs; it is advanced only when the
        /// format has no number group and the counter is positive.
        /// </summary>
        public XElement ToFeature(Match MatchedLine, ref Int64 NumberGenerator)
        {
            // Returns null only when the match has no groups; a format with the nmea flag also
            // gets null back from getFeature.
            if (MatchedLine.Groups.Count > 0)
            {
                var feature = getFeature(MatchedLine, _dataFormat, ref NumberGenerator);

                return feature;
            }

            return (null);
        }

        /// <summary>
        /// nrMatchGroups is the exact number of capture groups the line must produce to count as
        /// matched.
        /// </summary>
        public LineMatchedOrNot MatchTheLine(byte[] inputline, int nrBytes, int nrMatchGroups)
        {
            return new LineMatchedOrNot(inputline, nrBytes, _regexPattern, nrMatchGroups);
        }

        private XElement getFeature(Match matchGroup, int dataFormat, ref Int64 NumberGenerator)
        {
            // Capture group index; it starts at 1 because group 0 is the whole match.
            var nr = 1;
            var dm = new DataMeta();
            // Zero placeholder point; the real values are later written as strings into the
            // coordinate element.
            var coord = new double[3];
            for (var i = 0; i < 3; i++)
            {
                coord[i] = 0;
            }

            PcxFeature feat = null;
            XElement Feat = null;
            var type2D = false;
            var RDhoog = false;
            // nmea formats are not turned into features here.
            if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.nmea))
            {
                return null;
            }
            else if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.geocart))
            {
                // Geographic point in degrees; type2D stays false, so its height is later stored
                // as eHgt or GHgt.
                feat = new PcxFeature(PcxFeature.SpecialType.geo);
                feat.CreatePointFeature(coord, PcxFeature.metricUnit.deg, false);
            }
            else
            {
                if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.rdnap))
                {
                    feat = new PcxFeature(PcxFeature.SpecialType.rdnap);
                    RDhoog = true;
                }
                else
                {
                    feat = new PcxFeature(PcxFeature.SpecialType.xyz);
                }

                feat.CreatePointFeature(coord, PcxFeature.metricUnit.m, false);
                // type2D marks the metric rdnap or xyz case, whose heights are written as Z or
                // NAPHeight/MSLHeight.
                type2D = true;
            }

            // The template starts with featureID "T", which stays when neither branch below sets
            // an ID.
            Feat = GenPCXFeatureTemplate(feat.Feature());

            if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.number))
            {
                // The ID is taken from group 1, so the number must be the first field of the line.
                Feat.Element("featureID").Value = string.Format("{0}", matchGroup.Groups[nr].Value);
                nr++;
            }
            else if (NumberGenerator > 0)
            {
                // Example: a counter of 7 gives the ID FTX_7 and leaves 8 for the next line.
                Feat.Element("featureID").Value = string.Format("FTX_{0}", NumberGenerator);
                NumberGenerator++;
            }

            var FeaturePoint = Feat.Element("featureset").Element("feature").Element("pointa");

            var strCrdA = string.Empty;
            // Both coordinate reads share nr. Without a number group and with decmin plus hemi,
            // the first read uses groups 1 to 3 and returns 4, where the second read starts.
            nr = DoDegMinSec(nr, dataFormat, matchGroup, out strCrdA);

            var strCrdB = string.Empty;
            nr = DoDegMinSec(nr, dataFormat, matchGroup, out strCrdB);

            // abefb decides whether the first parsed value goes into the first or the second
            // coordinate child.
            var Coordinate = TempCoordinate(FeaturePoint, dm.DataMetaCheck(dataFormat, DataMeta.semafoor.abefb), strCrdA,
                                          strCrdB);

            // Read before it is known whether a height group exists; commas become dots so
            // decimal-comma input parses. An index past the last group gives an empty value
            // instead of an exception.
            var heightString = matchGroup.Groups[nr].Value.Replace(",", ".");

            if (type2D)
            {
                if (!RDhoog)
                {
                    // For xyz points the decmin flag means a height field follows; without it Z is
                    // written as 0.0.
                    if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.decmin))
                    {
                        Coordinate.Add(new XElement("Z", heightString));
                        nr++;
                    }
                    else
                    {
                        Coordinate.Add(new XElement("Z", "0.0"));
                    }
                }
                else
                {
                    // For rdnap only one of the three heights is known and the others are NaN;
                    // with neither flag set, no height element is added.
                    if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.decmin) ||
                        dm.DataMetaCheck(dataFormat, DataMeta.semafoor.eH))
                    {
                        Coordinate.Add(new XElement("Z", "NaN"));
                        Coordinate.Add(new XElement("NAPHeight", heightString));
                        Coordinate.Add(new XElement("MSLHeight", "NaN"));
                        nr++;
                    }
                    else if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.Gh))
                    {
                        Coordinate.Add(new XElement("Z", "NaN"));
                        Coordinate.Add(new XElement("NAPHeight", "NaN"));
                        Coordinate.Add(new XElement("MSLHeight", heightString));
                        nr++;
                    }
                }
            }
            else
            {
                // Geographic points store the height as eHgt or GHgt according to the flag; nr
                // advances so that the remark reads the next group.
                if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.eH))
                {
                    Coordinate.Add(new XElement("eHgt", heightString));
                    nr++;
                }
                else if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.Gh))
                {
                    Coordinate.Add(new XElement("GHgt", heightString));
                    nr++;
                }
            }

            // Swaps the template's coordinate element for the filled one, which carries the same
            // child names.
            FeaturePoint.Element("coordinate").ReplaceWith(Coordinate);

            // The remark comes from whatever group nr points at now, after all coordinate and
            // height groups.
            if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.rem))
            {
                Feat.Element("featureset")
                    .Element("feature")
                    .Add(new XElement("remark", matchGroup.Groups[nr].Value));
            }

            return Feat;
        }

        /// <summary>
        /// Builds a fresh coordinate element from the names of the template's first two children,
        /// so these must exist or ElementAt throws. Any further children are dropped, and
        /// getFeature adds the heights afterwards.
        /// </summary>
        private XElement TempCoordinate(XElement coordinate, bool abefb, string A, string B)
        {
            var newElements = new List<XElement>();

            foreach (var child in coordinate.Element("coordinate").Elements())
            {
                newElements.Add(new XElement(child.Name));
            }

            var finalCoord = new XElement("coordinate");
            // True keeps reading order, with A in the first child; false puts B first and A
            // second.
            if (abefb)
            {
                newElements.ElementAt(0).Value = A;
                newElements.ElementAt(1).Value = B;
            }
            else
            {
                newElements.ElementAt(0).Value = B;
                newElements.ElementAt(1).Value = A;
            }

            finalCoord.Add(newElements.ElementAt(0));
            finalCoord.Add(newElements.ElementAt(1));

            return finalCoord;
        }

        /// <summary>
        /// Reads one angle from consecutive groups starting at Groupcnt, writes it as a dot-decimal
        /// string and returns the index of the next unread group. With none of the three angle
        /// flags set, result stays empty and the index comes back unchanged.
        /// </summary>
        private int DoDegMinSec(int Groupcnt, int dataFormat, Match matches, out string result)
        {
            var DMS = new DegMinSec();
            var dm = new DataMeta();
            result = string.Empty;
            // A fresh NumberFormatInfo with a dot separator keeps the output independent of the
            // current culture.
            var nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.decdeg))
            {
                string hem = null;
                // Decimal degrees use one group, plus an optional hemisphere group.
                var deg = matches.Groups[Groupcnt].Value; //waardeDMS
                Groupcnt++;
                if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.hemi))
                {
                    hem = matches.Groups[Groupcnt].Value; //hemisferDMS
                    Groupcnt++;
                }

                result = DMS.DegToDouble(deg, hem).ToString(nfi);
            }
            else if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.decmin))
            {
                string hem = null;
                var deg = matches.Groups[Groupcnt].Value; //waardeDegDMM
                var min = matches.Groups[Groupcnt + 1].Value; //waardeMinDMM
                // Degrees and minutes take two groups and hemi adds a third, so a start of 1
                // returns 4.
                Groupcnt = Groupcnt + 2;
                if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.hemi))
                {
                    hem = matches.Groups[Groupcnt].Value; //hemisferDMM
                    Groupcnt++;
                }

                result = DMS.DegMinToDouble(deg, min, hem).ToString(nfi);
            }
            else if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.decsec))
            {
                string hem = null;
                var deg = matches.Groups[Groupcnt].Value; //Degrees of DMS
                var min = matches.Groups[Groupcnt + 1].Value; //Minutes of DMS
                var sec = matches.Groups[Groupcnt + 2].Value; //Seconds of DMS
                // Degrees, minutes and seconds take three groups, plus an optional hemisphere
                // group.
                Groupcnt = Groupcnt + 3;
                if (dm.DataMetaCheck(dataFormat, DataMeta.semafoor.hemi))
                {
                    hem = matches.Groups[Groupcnt].Value; //Hemisphere of DMS
                    Groupcnt++;
                }

                result = DMS.DegMinSecToDouble(deg, min, sec, hem).ToString(nfi);
            }

            return (Groupcnt);
        }

        /// <summary>
        /// Wraps the point in PCXFeature with featureID and featureset children; getFeature
        /// navigates exactly this structure.
        /// </summary>
        private XElement GenPCXFeatureTemplate(XElement feature)
        {
            return new XElement("PCXFeature",
                                new XElement("featureID", "T"),
                                new XElement("featureset", feature)
                );
        }
    }
}
