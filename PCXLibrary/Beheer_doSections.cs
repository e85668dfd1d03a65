using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Xml.Linq;

namespace PCXLibrary
{
    /// <summary>
    /// Collecting al datum Sections into one list
    /// </summary>
    public class Sections
    {
        private List<Section> _SectionList;

        public List<Section> GetSections()
        {
            return _SectionList;
        }

        /// <summary>
        /// The loop does not break, so the last section with a matching ID wins. Returns null when
        /// none matches.
        /// </summary>
        public Section getSection(string ID)
        {
            Section sct = null;
            foreach (Section item in _SectionList)
            {
                if (item.sectionID.CompareTo(ID) == 0)
                {
                    sct = item;
                }
            }
            return sct;
        }

        /// <summary>
        /// An empty string returns early and leaves _SectionList null, not empty, so GetSections
        /// returns null and getSection throws. Parse errors are swallowed, and the sections read
        /// before the error are kept.
        /// </summary>
        public Sections(string xmlSectionsFile)
        {
            if (xmlSectionsFile.Length == 0)
            {
                return;
            }
            _SectionList = new List<Section>();
            try
            {
                XElement sectionsData = XElement.Parse(xmlSectionsFile);

                IEnumerable<XElement> allSetions = sectionsData.Elements("Section");
                foreach (XElement item in allSetions)
                {
                    Section zec = new Section();
                    zec.sectionID = item.Element("ID").Value;
                    zec.SectionDatums = new List<DatumField>();

                    XElement eldatums = item.Element("datums");
                    IEnumerable<XElement> allDatums = eldatums.Elements("datum");

                    foreach (XElement enD in allDatums)
                    {
                        DatumField df = null;
                        // A familyID of "N" (any case) marks a real datum. Any other value marks a
                        // reference. The regions file uses a "sectionID" attribute for the same
                        // purpose.
                        bool famS = enD.Attribute("familyID").Value.ToUpper().CompareTo("N") == 0 ? false : true;
                        IEnumerable<XElement> allVals = enD.Elements();
                        foreach (XElement item1 in allVals)
                        {
                            // Children are read in document order. DisplayName or DisplayType
                            // placed before DatumID is lost because df is still null, and a second
                            // DatumID starts a fresh field.
                            switch (item1.Name.ToString())
                            {
                                case "DatumID":
                                    df = new DatumField(item1.Value);
                                    df.IsNotDatumID = famS;
                                    break;
                                case "DisplayName":
                                    if (!item1.IsEmpty)
                                    {
                                        if (df != null)
                                            df.DisplayName = item1.Value;
                                    }
                                    break;
                                case "DisplayType":
                                    if (!item1.IsEmpty)
                                    {
                                        if (df != null)
                                            df.DisplayType = item1.Value;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        // A datum with no DatumID child adds a null entry here.
                        zec.SectionDatums.Add(df);
                    }
                    _SectionList.Add(zec);
                }
            }
            catch (Exception)
            {
            }
        }
    }
    public class Section
    {
        public string sectionID { get; set; }
        public List<DatumField> SectionDatums { get; set; }
    }

}
