/*
 * Reads a batch description from an XElement into read-only fields. TRXID and ACTION are taken
 * directly, while the children of BATCHFLAGS and INPUTINFORMATION are scanned and mapped by their
 * upper-cased element name, so matching ignores case. Unknown elements are skipped, and a repeated
 * element overwrites the earlier value. Any field whose element is absent keeps its default: null,
 * 0, false, or DataFormat.Nofile for dataType. Numeric text goes through Convert, so non-numeric
 * text throws, and the Int16 conversions also throw for values outside the short range.
 */
using System;
using System.Xml.Linq;

namespace FeatureXML
{
    public class BatchInfo
    {
        public readonly string TransactionID;
        public readonly string ActionName;
        public readonly int FilesToCreate;
        public readonly int ActionCode;
        public readonly string CaribIsland;
        public readonly string TargetType;
        public readonly string TargetUnit;
        /// <summary>
        /// Integer and boolean views of the same USEXYGRID flag; the constructor always sets both
        /// together.
        /// </summary>
        public readonly int useLam72GridInt;
        public readonly bool useLam72GridBool;
        public readonly int zoneInRechtswert;
        public readonly Uri InputFileData;
        public readonly Uri OutputFileData;
        public readonly string XSDString;
        public readonly DataCheck.DataFormat dataType;
        public readonly string RegexIn;
        public readonly int dataFormIn;
        public readonly string RegexOut;
        public readonly int dataFormOut;
        public readonly string CommentChar;
        public readonly int NrMatchGroups;

        public BatchInfo(XElement batchNode)
        {
            // Set explicitly so that a batch without a USEXYGRID element reads as grid off; a
            // present element overrides both fields.
            useLam72GridInt = 0; // default node defined is default value, missing node is false
            useLam72GridBool = false; // default node defined is default value, missing node is false

            foreach (var node in batchNode.Elements())
            {
                switch (node.Name.ToString().ToUpper())
                {
                    case "TRXID":   TransactionID = node.Value; break;
                    case "ACTION":  ActionName    = node.Value; break;
                    case "BATCHFLAGS":
                        foreach (var silo in node.Elements())
                        {
                            switch (silo.Name.ToString().ToUpper())
                            {
                                case "CREATEFILES":   FilesToCreate    = Convert.ToInt16(silo.Value); break;
                                case "TRXCODE":    ActionCode     = Convert.ToInt16(silo.Value); break;
                                case "TRXISLAND":   CaribIsland    = silo.Value; break;
                                case "TARGETTYPE":  TargetType     = silo.Value; break;
                                case "TARGETUNIT":  TargetUnit     = silo.Value; break;
                                case "USEXYGRID":
                                    useLam72GridInt  = Convert.ToInt16(silo.Value);           // default node defined is default value, missing node is false
                                    // Any nonzero integer maps to true, so a value of 2 gives
                                    // useLam72GridInt 2 and useLam72GridBool true.
                                    useLam72GridBool = Convert.ToBoolean(useLam72GridInt);    // default node defined is default value, missing node is false
                                    break;
                                case "ZONEINRECHTS":   zoneInRechtswert       = Convert.ToInt16(silo.Value); break;
                            }
                        }
                        break;
                    case "INPUTINFORMATION":
                        foreach (var silo in node.Elements())
                        {

                            switch (silo.Name.ToString().ToUpper())
                            {
                                case "BATCHTYPE":
                                    {
                                        // Only the exact lowercase text 'xml' selects xml; 'XML',
                                        // 'Xml' or any other text falls back to flatfile, and
                                        // without a BATCHTYPE element dataType stays Nofile.
                                        dataType = DataCheck.DataFormat.flatfile;

                                        if (silo.Value.CompareTo("xml") == 0)
                                        {
                                            dataType = DataCheck.DataFormat.xml;
                                        }
                                    }
                                    break;
                                // Parsed as Int32, unlike the other numeric fields, which go
                                // through Int16 and so reject values above 32767.
                                case "NRMATCHGROUPS":   NrMatchGroups = Convert.ToInt32(silo.Value); break;
                                case "XSDSTRING":       XSDString     = silo.Value; break;
                                case "COMMENTCHAR":     CommentChar   = silo.Value; break;
                                // new Uri needs an absolute URI such as a file URI; a relative
                                // path throws UriFormatException and aborts the whole constructor.
                                case "INPUTFILE":       InputFileData = new Uri(silo.Value); break;
                                case "OUTPUTFILE":      OutputFileData = new Uri(silo.Value); break;
                                case "REGEXIN":         RegexIn  = silo.Value; break;
                                case "REGEXOUT":        RegexOut = silo.Value; break;
                                case "DATAFORMATIN":    dataFormIn  = Convert.ToInt16(silo.Value); break;
                                case "DATAFORMATOUT":   dataFormOut = Convert.ToInt16(silo.Value); break;
                            }
                        }
                        break;
                }
            }
        }
    }
}
