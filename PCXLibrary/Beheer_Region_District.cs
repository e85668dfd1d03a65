/*
 * Loads regions and their districts from XML into an in-memory list and answers lookups on it. The
 * constructor parses the text and builds each region with CreateRegio; each district datum entry
 * is either a real datum or a reference to a datum section. FillNotDatumSections, given the
 * section list, replaces every reference with copies of that section's datums. After that,
 * District.CheckDatumID can map a display name to a datum id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Xml.Linq;

namespace PCXLibrary
{
    public class RegioOptions
    {
        #region List WITH Regions FROM Variable

        /// <summary>
        /// Created in the constructor and never replaced, so it is never null. It can be empty, or
        /// only partly filled after a parse failure.
        /// </summary>
        private List<Region> _RDlist;

        public List<Region> getRegioDistrictList()
        {
            return _RDlist;
        }

        /// <summary>
        /// Expects a root element with a regions child that holds region elements. Any exception,
        /// such as bad XML or a missing element, is caught and dropped. Regions built before the
        /// failure stay in the list and the rest are lost.
        /// </summary>
        public RegioOptions(string xmlRegioData)
        {
            this._RDlist = new List<Region>();
            try
            {
                XElement data = XElement.Parse(xmlRegioData);

                XElement Regions = data.Element("regions");
                IEnumerable<XElement> allRegions = Regions.Elements("region");
                foreach (XElement em in allRegions)
                {
                    Region RDlist = CreateRegio(em);
                    _RDlist.Add(RDlist);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds each district's datum list in order. Plain datums are kept as they are, and
        /// each reference is expanded into copies of all datums of the first section whose
        /// sectionID equals its DatumID. A reference with no matching section disappears. Example:
        /// [A, ref S1, B] with S1 holding [X, Y] becomes [A, copy of X, copy of Y, B].
        /// </summary>
        public void FillNotDatumSections(List<Section> Sections)
        {
            foreach (Region regio in _RDlist)
            {
                foreach (Region.District district in regio.districts)
                {
                    List<DatumField> str = new List<DatumField>();
                    foreach (DatumField nodat in district.DistrictDatums)
                    {
                        if (nodat.IsNotDatumID)
                        {
                            var filtsec = Sections.Where(section => section.sectionID.CompareTo(nodat.DatumID) == 0);
                            if (filtsec.Count() > 0)
                            {
                                foreach (DatumField item in filtsec.ElementAt(0).SectionDatums)
                                {
                                    str.Add(new DatumField(item));
                                }
                            }
                        }
                        else
                        {
                            str.Add(nodat);
                        }
                    }
                    district.DistrictDatums = str;
                }
            }
        }

        /// <summary>
        /// Matches on intName ignoring case, by upper-casing both sides. Returns the first hit, or
        /// null when the list is empty or nothing matches.
        /// </summary>
        public Region FilterRegionList(string RegioName)
        {
            Region theRegio = null;
            int counter = _RDlist.Count();
            if (counter > 0)
            {
                IEnumerable<Region> fil = from node in _RDlist where node.RegionName.intName.ToUpper().CompareTo(RegioName.ToUpper()) == 0 select node;
                if (fil.Count() > 0)
                {
                    theRegio = fil.ElementAt(0);
                }
            }
            return theRegio;
        }

        #endregion List WITH Regions FROM Variable

        #region Auxiliaries

        /// <summary>
        /// Reads name/int and name/nl for the region and for each district. The sectionID attribute
        /// decides the datum kind: "N" in any case marks a real datum, which must also carry
        /// DisplayName and DisplayType. Any other value marks a section reference whose DatumID
        /// names the section. A missing element throws NullReferenceException, which the
        /// constructor swallows.
        /// </summary>
        private Region CreateRegio(XElement regioNode)
        {
            Region ne = new Region();
            ne.RegionName = new Region.RDname();
            ne.RegionName.intName = regioNode.Element("name").Element("int").Value;
            ne.RegionName.nlName = regioNode.Element("name").Element("nl").Value;
            ne.districts = new List<Region.District>();
            IEnumerable<XElement> allDistricts = regioNode.Element("districts").Elements("district");
            foreach (XElement item in allDistricts)
            {
                Region.District enDistr = new Region.District();
                enDistr.DistrictName = new Region.RDname();
                enDistr.DistrictName.intName = item.Element("name").Element("int").Value;
                enDistr.DistrictName.nlName = item.Element("name").Element("nl").Value;

                XElement datalist = item.Element("datums");
                enDistr.DistrictDatums = new List<DatumField>();
                IEnumerable<XElement> datums = datalist.Elements("datum");
                foreach (XElement item1 in datums)
                {
                    DatumField newatum = new DatumField(item1.Element("DatumID").Value);
                    newatum.IsNotDatumID = item1.Attribute("sectionID").Value.ToUpper().CompareTo("N") == 0 ? false : true;
                    if (!newatum.IsNotDatumID)
                    {
                        newatum.DisplayName = item1.Element("DisplayName").Value;
                        newatum.DisplayType = item1.Element("DisplayType").Value;
                    }
                    enDistr.DistrictDatums.Add(newatum);
                }

                ne.districts.Add(enDistr);
            }
            return ne;
        }

        private List<DatumField> testOnSectionName(Region.District district)
        {
            return district.DistrictDatums.Where(node => node.IsNotDatumID == true).ToList<DatumField>();
        }

        #endregion Auxiliaries
    }

    public class Region
    {
        public string RegionID { get; set; }
        public RDname RegionName { get; set; }
        public List<District> districts { get; set; }

        /// <summary>
        /// Compares intName case-sensitively, unlike FilterRegionList, and returns the first match
        /// or null.
        /// </summary>
        public District SelectDistrict(string intname)
        {
            District theDist = null;
            int counter = districts.Count();
            if (counter > 0)
            {
                IEnumerable<District> iter = districts.Where(node => node.DistrictName.intName.CompareTo(intname) == 0);
                if (iter.Count() > 0)
                {
                    theDist = iter.ElementAt(0);
                }
            }
            return theDist;
        }

        public class RDname
        {
            public string intName { get; set; }
            public string nlName { get; set; }
        }

        /// <summary>
        /// Returns the intName of each district in stored order.
        /// </summary>
        public List<string> DistrictNames()
        {
            List<string> list = new List<string>();
            foreach (District item in districts)
            {
                list.Add(item.DistrictName.intName);
            }
            return list;
        }

        public class District
        {
            public RDname DistrictName { get; set; }
            public List<DatumField> DistrictDatums { get; set; }

            /// <summary>
            /// Returns the DatumID only when exactly one datum has this DisplayName. No match and a
            /// duplicated name both give an empty string.
            /// </summary>
            public string CheckDatumID(string datumName)
            {
                string res = string.Empty;
                IEnumerable<string> datumenum = (from node in DistrictDatums where node.DisplayName.CompareTo(datumName) == 0 select node.DatumID).ToList<string>();
                if (datumenum.Count() == 1)
                {
                    res = datumenum.ElementAt(0);
                }
                return res;
            }
        }
    }
}
