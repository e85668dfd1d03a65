/*
 * Carries the outcome of checking an input file and converts it to and from a DataCheck XML
 * element with Problem, Status, DataMatch and DataTest children. The XElement constructor reads
 * whichever of these children are present, matched by upper-cased name. DCToXml always writes all
 * of them, replacing null strings with empty text and a missing input file with a fixed file URI.
 * DCToXml writes those defaults back into the properties, so calling it changes the object, and a
 * later read of its output sees the defaults rather than nulls.
 */
using System;
using System.Xml.Linq;

namespace FeatureXML
{
    /// <summary>
    /// Derives from EventArgs, so an instance can be passed as the data of an event.
    /// </summary>
    public class DataCheck : EventArgs
    {
        public enum DataFormat
        {
            Nofile,
            flatfile,
            xml,
        }

        public string matchline { get; set; }
        public Uri filenameIn { get; set; }
        public Uri filenameOut { get; set; }
        public string fileLines { get; set; }
        public string fileError { get; set; }
        public string statusMessage { get; set; }
        public string LinesCount { get; set; }
        public string LinesMatch { get; set; }
        public string CommentChar { get; set; }
        public DataFormat TypeOfData { get; set; }
        public string user { get; set; }
        public int NrMatchGroups { get; set; }

        public DataCheck()
        {
        }

        public DataCheck(XElement dataCheck)
        {
            foreach (var node in dataCheck.Elements())
                { 
                String Nm = node.Name.ToString().ToUpper();
                switch (Nm)
                {
                    case "PROBLEM": fileError = node.Value; break;
                    case "STATUS": statusMessage = node.Value; break;
                    case "DATAMATCH":
                        // Inside DataMatch every child read here must exist; a missing one makes
                        // Element return null and the .Value access throw. nrMatchGroups must also
                        // parse as an Int32.
                        NrMatchGroups = Convert.ToInt32(node.Element("nrMatchGroups").Value);
                        CommentChar = node.Element("CommentChar").Value;
                        LinesCount = node.Element("Count").Element("linesRead").Value;
                        LinesMatch = node.Element("Count").Element("linesMatch").Value;
                        fileLines = node.Element("FileLines").Value;
                        break;
                    case "DATATEST":
                        {
                            // An empty fileNameIn element leaves filenameIn null. DCToXml writes
                            // an empty fileNameOut when filenameOut is null, so that case
                            // round-trips back to null here.
                            if (!node.Element("fileNameIn").IsEmpty)
                            {
                                Uri filenameInXElement = new Uri(node.Element("fileNameIn").Value);
                                filenameIn = filenameInXElement;
                            }
                            if (!node.Element("fileNameOut").IsEmpty)
                            {
                                Uri filenameOutXElement = new Uri(node.Element("fileNameOut").Value);
                                filenameOut = filenameOutXElement;
                            }
                            matchline = node.Element("matchLine").Value;
                            TypeOfData = DataFormat.flatfile;
                            // DCToXml writes the enum name, so 'xml' maps back to xml, while both
                            // 'flatfile' and 'Nofile' come back as flatfile.
                            if (node.Element("DataType").Value.CompareTo("xml") == 0)
                            {
                                TypeOfData = DataFormat.xml;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Returns 0 for flatfile, 1 for xml, and -1 for Nofile or any other value.
        /// </summary>
        public int GetTypeNr()
        {
            if (TypeOfData == DataFormat.flatfile) return 0;
            if (TypeOfData == DataFormat.xml) return 1;
            return -1;
        }

        public bool HasOutputfile()
        {
            if (filenameOut != null) return true;
            return false;

        }

        public XElement DCToXml()
        {
            XElement DataCheckNode = new XElement("DataCheck");
            //<Problem> </Problem>
            DataCheckNode.Add(new XElement("Problem", fileError));

            // <Status> </Status>
            XElement Stat = new XElement("Status");
            if (string.IsNullOrEmpty(statusMessage))
            {
                Stat.Value = string.Empty;
            }
            else
            {
                Stat.Value = statusMessage;
            }
            DataCheckNode.Add(Stat);

            // <DataMatch> *** </DataMatch>
            XElement dm = new XElement("DataMatch");
            // // <nrMatchGroups> </nrMatchGroups>
            XElement rmg = new XElement("nrMatchGroups");
            // Always written, so a default instance produces <nrMatchGroups>0</nrMatchGroups>.
            rmg.Value = NrMatchGroups.ToString();
            dm.Add(rmg);
            // // <CommentChar> </CommentChar>
            XElement cc = new XElement("CommentChar");
            if (string.IsNullOrEmpty(CommentChar))
            {
                cc.Value = string.Empty;
            }
            else
            {
                cc.Value = CommentChar;
            }
            dm.Add(cc);

            // Like fileLines and matchline below, the property itself is set to empty, not just
            // the value that gets written.
            if (string.IsNullOrEmpty(LinesCount))
            {
                LinesCount = string.Empty;
                
            }
            if (string.IsNullOrEmpty(LinesMatch))
            {
                LinesMatch = string.Empty;
            }
            XElement c   = new XElement("Count");
            XElement lr  = new XElement("linesRead", LinesCount);
            XElement lm  = new XElement("linesMatch", LinesMatch);
            c.Add(lr);
            c.Add(lm);
            dm.Add(c);

            // // <FileLines> </FileLines>
            if (string.IsNullOrEmpty(fileLines))
            {
                fileLines = string.Empty;
            }
            dm.Add(new XElement("FileLines",fileLines));

            // <DataTest> ***
            XElement dt = new XElement("DataTest");
            // // fileNameIn
            if (filenameIn == null)
            { 
               // Assigns the property itself, so after the first call filenameIn is no longer null
               // and later checks on it see this URI.
               filenameIn = new Uri(@"file:\\C:\");
            }
            // // matchLine
            if (string.IsNullOrEmpty(matchline))
            {
                matchline = string.Empty;
            }
            dt.Add(new XElement("fileNameIn", filenameIn));
            // A null filenameOut gives an empty <fileNameOut /> element.
            dt.Add(new XElement("fileNameOut", filenameOut));
            dt.Add(new XElement("matchLine", matchline));
            // Serialised by enum name; for example, DataFormat.xml becomes the text 'xml'.
            dt.Add(new XElement("DataType", TypeOfData));

            DataCheckNode.Add(dm);
            DataCheckNode.Add(dt);


            // </Datacheck>
            return DataCheckNode;
        }

    }
}
