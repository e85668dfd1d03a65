/*
 * Builds, for one of two fixed catalogue versions, the list of program modules and turns it into
 * an XML menu description. The constructor picks a version-specific builder, which walks the id
 * ranges 100 to 700 in blocks of one hundred and asks GetModule for each id. GetModule fills in
 * the category, name, active flag, acronym table, visual index and documentation page from one
 * large switch, and a few ids change or disappear depending on the version passed in.
 * TheModulesInXML then reads the list in stored order, opens a new mainoption whenever the
 * category name changes, and writes each category's options sorted by visual index. The list must
 * be built by the constructor before TheModulesInXML runs, and the grouping relies on the builders
 * keeping each category's modules next to each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace PCTransInfrastructure
{
    /// <summary>
    /// Holds one version's module catalogue; both fields are set only by the constructor and
    /// nothing in this class changes them afterwards, so an instance describes a single version for
    /// its whole life.
    /// </summary>
    public class ModulesAtVersionX
    {
        /// <summary>
        /// Version id written as the ver attribute of the XML root; it keeps its default 0 when the
        /// constructor receives an id it does not recognise.
        /// </summary>
        private int ThisVersionID;
        /// <summary>
        /// Modules in the order the version builder added them. TheModulesInXML depends on that
        /// order: it opens a new mainoption each time a module's category name differs from the
        /// previous module's, so a category split into two separate runs would appear as two
        /// mainoptions. Remains null for an unrecognised version id.
        /// </summary>
        public List<ModulAtVx> TheModulesAtVx { get; }

        /// <summary>
        /// Serialises TheModulesAtVx to an XML string in one pass. Modules are collected per
        /// consecutive category run, each paired with its VisIndex; when the run ends, its options
        /// are sorted by that index, wrapped in suboptions and attached to the run's mainoption,
        /// which is then appended under mainoptions. The list must contain at least one module,
        /// because the closing step after the loop uses the mainoption opened by the first module.
        /// </summary>
        public string TheModulesInXML()
        {
            // Holds the final text; the empty starting value is always replaced by the serialised
            // tree before the method returns.
            string rslt = string.Empty;
            // Element names used at both levels of the output; n3 (active) is written both for a
            // mainoption and for each option, so changing it changes both places, and n0 is the
            // only name used on the mainoption alone.
            string n0 = "DisplayName";  //  Present in main node
            string n1 = "modName";      //  Present in sub node
            string n2 = "modID";        //  Present in sub node
            string n3 = "active";       //  Present in main node and sub node
            string n4 = "option";       //  Sub node
            string n5 = "visualIndex";  //  Present in sub node
            string n6 = "docpage";      //  Present in sub node

            // Root element: PCXmodules carries the version as its ver attribute and one empty
            // mainoptions child, which is looked up by name each time a finished category is
            // appended. For version 20200615 the root opens with ver set to the text 20200615.
            XElement xxMM = new XElement("PCXmodules",
                                        new XAttribute("ver", ThisVersionID.ToString()),
                                        new XElement("mainoptions"));
            // Grouping state carried across iterations: currentCat is the name of the category
            // being collected, xxMT its mainoption element (null until the first module), xxST a
            // holder rebuilt for each closed category, and ListItm the option elements of that
            // category paired with their VisIndex, kept unsorted until the category is closed.
            string currentCat = string.Empty;
            XElement xxMT = null;
            XElement xxST = null;
            List<Tuple<XElement, int>> ListItm = new List<Tuple<XElement, int>>();
            // Visits modules in stored list order; exactly one of three branches runs per module:
            // first module, category change, or same category as the previous module.
            foreach (ModulAtVx mav in this.TheModulesAtVx)
            {
                // A null xxMT is the only test used to detect the first module, so this branch
                // opens the first group without flushing anything.
                if (xxMT is null)
                {
                    // currentCat records the name that every following module is compared against
                    // until the category changes.
                    currentCat = mav.Cat.name;
                    // The mainoption's active flag is copied from the first module met in that
                    // category in list order, not from the first after sorting. In Geodetic
                    // computations, module 601 (active) comes first in the list, so the group
                    // shows Y even though inactive 612 is written first among its suboptions.
                    xxMT = new XElement("mainoption",
                                        new XElement(n0, currentCat),
                                        new XElement(n3, mav.Active ? "Y" : "N"));
                    // Each option element is built from the module's fields, with booleans written
                    // as Y or N and the acronym table expanded by ModuleAcronyms. The tuple's
                    // second item, VisIndex, is kept beside the element purely as the sort key;
                    // the same value also appears inside as visualIndex.
                    Tuple<XElement, int> tpl = new Tuple<XElement, int>(
                                        new XElement(n4,
                                        new XElement(n1, mav.Name),
                                        new XElement(n2, mav.Id),
                                        new XElement(n3, mav.Active ? "Y" : "N"),
                                        ModuleAcronyms(mav.Acronyms),
                                        new XElement(n5, mav.VisIndex),
                                        new XElement(n6, mav.DocPageNr)), mav.VisIndex);
                    ListItm.Add(tpl);
                }
                else if (currentCat.CompareTo(mav.Cat.name) != 0)
                {
                    // The category name differs from the one being collected, so the previous
                    // group is closed before this module starts a new one. The comparison is on
                    // the name text, so two category objects with the same name count as one
                    // group.
                    xxST = new XElement("suboptions");
                    // OrderBy sorts the collected options ascending by VisIndex and keeps list
                    // order among equal indexes. For Projection, list order
                    // 201,202,207,208,215,216,217,218,230,231 carries indexes 2,3,8,9,4,5,6,7,0,1,
                    // so the written order becomes 230,231,201,202,215,216,217,218,207,208.
                    foreach (Tuple<XElement, int> t in ListItm.OrderBy(i => i.Item2).ToList())
                    {
                        // XElement.Add appends, so the child order inside suboptions is exactly
                        // the sort order produced above.
                        xxST.Add(t.Item1);
                    }
                    // suboptions is added to the mainoption before the mainoption goes under
                    // mainoptions; the mainoption already holds DisplayName and active, so
                    // suboptions always ends up as its third child.
                    xxMT.Add(xxST);
                    // Element looks up the mainoptions child by name; the name here, at the final
                    // flush and in the root constructor must stay identical or the lookup returns
                    // null.
                    xxMM.Element("mainoptions").Add(xxMT);

                    // Start the new group from the current module, with the same steps as the
                    // first-module branch.
                    currentCat = mav.Cat.name;
                    xxMT = new XElement("mainoption",
                                        new XElement(n0, currentCat),
                                        new XElement(n3, mav.Active ? "Y" : "N"));
                    // A fresh list is needed here; keeping the old one would carry the previous
                    // category's options into this category's suboptions, since they were copied
                    // into xxST but never removed from ListItm.
                    ListItm = new List<Tuple<XElement, int>>();
                    Tuple<XElement, int> tpl = new Tuple<XElement, int>(
                                        new XElement(n4,
                                        new XElement(n1, mav.Name),
                                        new XElement(n2, mav.Id),
                                        new XElement(n3, mav.Active ? "Y" : "N"),
                                        ModuleAcronyms(mav.Acronyms),
                                        new XElement(n5, mav.VisIndex),
                                        new XElement(n6, mav.DocPageNr)), mav.VisIndex);
                    ListItm.Add(tpl);
                }
                else  // Do this every time, except at the very beginning and when changing catagory.
                {
                    // Same category as the previous module: the option is only queued; nothing is
                    // written to the tree until the category changes or the loop ends.
                    Tuple<XElement, int> tpl = new Tuple<XElement, int>(
                                        new XElement(n4,
                                        new XElement(n1, mav.Name),
                                        new XElement(n2, mav.Id),
                                        new XElement(n3, mav.Active ? "Y" : "N"),
                                        ModuleAcronyms(mav.Acronyms),
                                        new XElement(n5, mav.VisIndex),
                                        new XElement(n6, mav.DocPageNr)), mav.VisIndex);
                    ListItm.Add(tpl);
                }
            }
            // The last category is never closed inside the loop because no later module triggers a
            // change, so it is flushed here with the same sort-and-attach steps.
            xxST = new XElement("suboptions");
            foreach (Tuple<XElement, int> t in ListItm.OrderBy(i => i.Item2).ToList())
            {
                xxST.Add(t.Item1);
            }
            xxMT.Add(xxST);
            // After this append mainoptions holds one mainoption per consecutive category run;
            // with either built version that is seven, in the order Geographic transformation,
            // Projection, UTM projection, Chart projection, Co-ordinate transformation, Geodetic
            // computations, Various computations.
            xxMM.Element("mainoptions").Add(xxMT);


            // XElement.ToString produces indented XML text of the root element without an XML
            // declaration.
            rslt = xxMM.ToString();

            return rslt;
        }

        /// <summary>
        /// Recognises only the two version ids 20200615 and 20210630; each stores the id and builds
        /// the matching module list. Any other id leaves ThisVersionID at 0 and TheModulesAtVx
        /// null, so TheModulesInXML needs an instance constructed with one of these two ids.
        /// </summary>
        public ModulesAtVersionX(int versionID)
        {
            if (versionID.Equals(20200615))
            {
                // Neither builder reads this field; each passes its own version constant to
                // GetModule, so the stored id and the builder choice must be kept in step by hand.
                ThisVersionID = versionID;
                TheModulesAtVx = TheModules20200615();
                return;
            }
            if (versionID.Equals(20210630))
            {
                ThisVersionID = versionID;
                TheModulesAtVx = TheModules20210630();
                return;
            }
        }

        /// <summary>
        /// Turns a module's acronym table into an acronyms element with one acronym child per
        /// entry, holding the text as name and the integer key as ID, in the dictionary's
        /// enumeration order. An empty table yields an empty acronyms element. For module 704 the
        /// four entries give IDs 704, 7040, 7041 and 7042.
        /// </summary>
        private XElement ModuleAcronyms(Dictionary<int, string> acronymsnode)
        {
            XElement xeAN = new XElement("acronyms");
            foreach (KeyValuePair<int, string> kvp in acronymsnode)
            {
                XElement aNode = new XElement("acronym",
                    new XElement("name", kvp.Value),
                    new XElement("ID", kvp.Key));
                xeAN.Add(aNode);
            }
            return xeAN;
        }

        /// <summary>
        /// Builds the 20200615 catalogue: 63 modules, added one block of ids per hundred so every
        /// category's modules are adjacent, as TheModulesInXML requires. The order inside a block
        /// only decides which module sets the mainoption's active flag; the visible order of
        /// options comes from each module's VisIndex.
        /// </summary>
        private List<ModulAtVx> TheModules20200615()
        {
            List<ModulAtVx> listMav = new List<ModulAtVx>();
            // This constant must equal the id the constructor matched, because GetModule's cases
            // 105 to 110 branch on the version they receive.
            int ver = 20200615;
            // The loop runs for i = 100, 200, up to 700, and each pass matches exactly one of the
            // seven if blocks; i only supplies the hundreds base for the ids, so i + 20 in the
            // first pass gives module 120.
            for (int i = 100; i < 800; i += 100)
            {
                if (i == 100)
                {
                    // Block 100 (Geographic transformation) requests twelve modules: 101 to 110,
                    // then 120 and 121. Ids 111 to 119 are not requested; GetModule has no case
                    // for them and returns null for such ids.
                    listMav.Add(GetModule(ver, i + 1));   //	Geographic to geographic - datum transformation PROJ4Lib
                    listMav.Add(GetModule(ver, i + 2));   //	Geographic to ECEF
                    listMav.Add(GetModule(ver, i + 3));   //	ECEF to Geographic
                    listMav.Add(GetModule(ver, i + 4));   //	ECEF to ECEF
                    // Ids 105 to 110 resolve to the WGS84, ETRS89 and ITRS modules only when
                    // GetModule receives version 20200615; under the other version 107 to 110
                    // return null.
                    listMav.Add(GetModule(ver, i + 5));   //	WGS84 (aka ETRS89) to ETRS89 (aka WGS84)
                    listMav.Add(GetModule(ver, i + 6));   //	ETRS89 (aka WGS84) to WGS84 (aka ETRS89)
                    listMav.Add(GetModule(ver, i + 7));   //	WGS84 to ITRS
                    listMav.Add(GetModule(ver, i + 8));   //	ITRS to WGS84
                    listMav.Add(GetModule(ver, i + 9));   //	ETRS89 (~ WGS84) to ITRS
                    listMav.Add(GetModule(ver, i + 10));  //	ITRS to ETRS89 (~ WGS84)
                    listMav.Add(GetModule(ver, i + 20));  //	ED50Full to WGS84/SEA
                    listMav.Add(GetModule(ver, i + 21));  //	WGS84/SEA to ED50Full
                }
                if (i == 200)
                {
                    // Block 200 (Projection): the offsets 1, 2, 7, 8, 15 to 18, 30 and 31 are
                    // exactly the 2xx ids that GetModule handles, ten modules in all.
                    listMav.Add(GetModule(ver, i + 1));   //	ETRS89 to RDNAP2008 (~ NAPTRANS2018)
                    listMav.Add(GetModule(ver, i + 2));   //	RDNAP2008 (~ NAPTRANS2018) to ETRS89
                    listMav.Add(GetModule(ver, i + 7));   //	Antilles
                    listMav.Add(GetModule(ver, i + 8));   //	Surinam
                    listMav.Add(GetModule(ver, i + 15));   //	Geographic - Lambert Belgium
                    listMav.Add(GetModule(ver, i + 16));   //	Lambert Belgium - geographic
                    listMav.Add(GetModule(ver, i + 17));   //	Lambert Belgium 1972 to 2008
                    listMav.Add(GetModule(ver, i + 18));   //	Lambert Belgium 2008 to 1972
                    // 230 and 231 are added last but carry VisIndex 0 and 1, so they are written
                    // first inside the Projection suboptions.
                    listMav.Add(GetModule(ver, i + 30));      //	ETRS89 to RDNAP2018
                    listMav.Add(GetModule(ver, i + 31));      //	RDNAP2018 to ETRS89
                }
                if (i == 300)
                {
                    // Blocks 300, 400 and 500 request consecutive ids from offset 1 upward: nine,
                    // eight and seven modules respectively.
                    listMav.Add(GetModule(ver, i + 1));  // 301	Geographic to universal transverse Mercator
                    listMav.Add(GetModule(ver, i + 2));  // 302	Universal transverse Mercator to geographic
                    listMav.Add(GetModule(ver, i + 3));  // 303	Geographic to universal polar stereographic
                    listMav.Add(GetModule(ver, i + 4));  // 304	Universal polar stereographic to geographic
                    listMav.Add(GetModule(ver, i + 5));  // 305	Geographic to Gauss-Kruger Soldner
                    listMav.Add(GetModule(ver, i + 6));  // 306	Gauss-Kruger Soldner to geographic
                    listMav.Add(GetModule(ver, i + 7));  // 307	Geographic to MGRS
                    listMav.Add(GetModule(ver, i + 8));  // 308	MGRS to UTM and geographic
                    listMav.Add(GetModule(ver, i + 9));  // 309	UTM to MGRS
                }
                if (i == 400)
                {
                    listMav.Add(GetModule(ver, i + 1));      // 401	geographic to mercator
                    listMav.Add(GetModule(ver, i + 2));      // 402	mercator to geographic
                    listMav.Add(GetModule(ver, i + 3));      // 403	geographic to stereographic
                    listMav.Add(GetModule(ver, i + 4));      // 404	stereographic to geographic
                    listMav.Add(GetModule(ver, i + 5));      // 405	geographic to Lambert conformal conic
                    listMav.Add(GetModule(ver, i + 6));      // 406	Lambert conformal conic to geographic
                    listMav.Add(GetModule(ver, i + 7));      // 407	geographic to gnomonic
                    listMav.Add(GetModule(ver, i + 8));      // 408	gnomonic to geographic
                }
                if (i == 500)
                {
                    listMav.Add(GetModule(ver, i + 1));      // 501	Convert UTM co-ordinates to TM
                    listMav.Add(GetModule(ver, i + 2));      // 502	Rijksdriehoeksstelsel 	to (UTM)
                    listMav.Add(GetModule(ver, i + 3));      // 503	(UTM) 	to Rijksdriehoeksstelsel 
                    listMav.Add(GetModule(ver, i + 4));      // 504	Rijksdriehoeksstelsel 	to Mercator
                    listMav.Add(GetModule(ver, i + 5));      // 505	Mercator to Rijksdriehoeksstelsel 9488
                    listMav.Add(GetModule(ver, i + 6));      // 506	Lambert1972 to (UTM)
                    listMav.Add(GetModule(ver, i + 7));      // 507	(UTM) to Lambert1972
                }

                if (i == 600)
                {
                    // Block 600 adds 601 to 612; 612 is inactive with VisIndex 0, so it is written
                    // first in the Geodetic computations suboptions although it is added last.
                    listMav.Add(GetModule(ver, i + 1));   //	Geodetic Computations : 601	Area
                    listMav.Add(GetModule(ver, i + 2));   //	Geodetic Computations : 602	Direct geodetic
                    listMav.Add(GetModule(ver, i + 3));   //	Geodetic Computations : 603	Inverse Geodetic
                    listMav.Add(GetModule(ver, i + 4));   //	Geodetic Computations : 604	Nearest approach of geodetic lines
                    listMav.Add(GetModule(ver, i + 5));   //	Geodetic Computations : 605	Intersection of two lines
                    listMav.Add(GetModule(ver, i + 6));   //	Geodetic Computations : 606	Intersection of a line and a circle
                    listMav.Add(GetModule(ver, i + 7));   //	Geodetic Computations : 607	Intersection of two circles
                    listMav.Add(GetModule(ver, i + 8));   //	Geodetic Computations : 608	Tangent to a circle drawn from a point
                    listMav.Add(GetModule(ver, i + 9));   //	Geodetic Computations : 609	Tangent from a circle to a second circle
                    listMav.Add(GetModule(ver, i + 10));   //	Geodetic Computations : 610	Intersection of a line and a parallel
                    listMav.Add(GetModule(ver, i + 11));   //	Geodetic Computations : 611	Intersection of a line and a meridian
                    listMav.Add(GetModule(ver, i + 12));   //	Geodetic Computations : 612	Point in polygon
                }
                if (i == 700)
                {
                    // Block 700: list order 701 to 705 carries VisIndex 1, 2, 0, 3, 4, so the
                    // written order is 703, 701, 702, 704, 705, while 701 still decides the
                    // mainoption's active flag.
                    listMav.Add(GetModule(ver, i + 1));      // 701	GEOID - ASTRONOMICAL_POINT
                    listMav.Add(GetModule(ver, i + 2));      // 702	ASTRONOMICAL_POINT - GEOID
                    listMav.Add(GetModule(ver, i + 3));      // 703	TIDAL_REDUCTION_LEVELS
                    listMav.Add(GetModule(ver, i + 4));      // 704	MAGNETIC_VARIATION
                    listMav.Add(GetModule(ver, i + 5));      // 705	FILE_HASHING
                }
            }
            return listMav;
        }

        /// <summary>
        /// Builds the 20210630 catalogue: the same blocks as TheModules20200615 except block 100,
        /// which requests eight modules (101 to 106, 120, 121) instead of twelve, giving 59
        /// modules. Ids 105 and 106 yield different modules here because GetModule branches on the
        /// version passed in.
        /// </summary>
        private List<ModulAtVx> TheModules20210630()
        {
            List<ModulAtVx> listMav = new List<ModulAtVx>();
            // Must equal the id the constructor matched; GetModule uses it to pick the newer
            // content for 105 and 106.
            int ver = 20210630;
            // Same hundreds loop as the other builder; only the 100 block is shorter.
            for (int i = 100; i < 800; i += 100)
            {
                if (i == 100)
                {
                    listMav.Add(GetModule(ver, i + 1));   //	Geographic to geographic - datum transformation PROJLib
                    listMav.Add(GetModule(ver, i + 2));   //	Geographic to ECEF
                    listMav.Add(GetModule(ver, i + 3));   //	ECEF to Geographic
                    listMav.Add(GetModule(ver, i + 4));   //	ECEF to ECEF
                    // With ver 20210630, GetModule answers 105 with the ETRS-to-ITRS module and
                    // 106 with ITRS-to-ETRS, reusing the acronyms and documentation pages that 109
                    // and 110 carry in the 20200615 list, while keeping VisIndex 4 and 5. Ids 107
                    // to 110 are not requested here; GetModule returns null for them with this
                    // version.
                    listMav.Add(GetModule(ver, i + 5));   //	WGS84 (aka ETRS89) to ITRS
                    listMav.Add(GetModule(ver, i + 6));   //	ITRS to WGS84 (aka ETRS89)
                    // 120 and 121 keep VisIndex 10 and 11, so the indexes in this group run 0 to 5
                    // and then 10, 11; sorting only needs their order, not consecutive values.
                    listMav.Add(GetModule(ver, i + 20));      //	ED50Full to WGS84/SEA
                    listMav.Add(GetModule(ver, i + 21));      //	WGS84/SEA to ED50Full
                }
                if (i == 200)
                {
                    // Blocks 200 to 700 request exactly the same ids as in TheModules20200615, and
                    // none of their cases in GetModule depend on the version.
                    listMav.Add(GetModule(ver, i + 1));   //	ETRS89 to RDNAP2008 (~ NAPTRANS2018)
                    listMav.Add(GetModule(ver, i + 2));   //	RDNAP2008 (~ NAPTRANS2018) to ETRS89
                    listMav.Add(GetModule(ver, i + 7));   //	Antilles
                    listMav.Add(GetModule(ver, i + 8));   //	Surinam
                    listMav.Add(GetModule(ver, i + 15));   //	Geographic - Lambert Belgium
                    listMav.Add(GetModule(ver, i + 16));   //	Lambert Belgium - geographic
                    listMav.Add(GetModule(ver, i + 17));   //	Lambert Belgium 1972 to 2008
                    listMav.Add(GetModule(ver, i + 18));   //	Lambert Belgium 2008 to 1972
                    listMav.Add(GetModule(ver, i + 30));      //	ETRS89 to RDNAP2018
                    listMav.Add(GetModule(ver, i + 31));      //	RDNAP2018 to ETRS89
                }
                if (i == 300)
                {
                    listMav.Add(GetModule(ver, i + 1));  // 301	Geographic to universal transverse Mercator
                    listMav.Add(GetModule(ver, i + 2));  // 302	Universal transverse Mercator to geographic
                    listMav.Add(GetModule(ver, i + 3));  // 303	Geographic to universal polar stereographic
                    listMav.Add(GetModule(ver, i + 4));  // 304	Universal polar stereographic to geographic
                    listMav.Add(GetModule(ver, i + 5));  // 305	Geographic to Gauss-Kruger Soldner
                    listMav.Add(GetModule(ver, i + 6));  // 306	Gauss-Kruger Soldner to geographic
                    listMav.Add(GetModule(ver, i + 7));  // 307	Geographic to MGRS
                    listMav.Add(GetModule(ver, i + 8));  // 308	MGRS to UTM and geographic
                    listMav.Add(GetModule(ver, i + 9));  // 309	UTM to MGRS
                }
                if (i == 400)
                {
                    listMav.Add(GetModule(ver, i + 1));      // 401	geographic to mercator
                    listMav.Add(GetModule(ver, i + 2));      // 402	mercator to geographic
                    listMav.Add(GetModule(ver, i + 3));      // 403	geographic to stereographic
                    listMav.Add(GetModule(ver, i + 4));      // 404	stereographic to geographic
                    listMav.Add(GetModule(ver, i + 5));      // 405	geographic to Lambert conformal conic
                    listMav.Add(GetModule(ver, i + 6));      // 406	Lambert conformal conic to geographic
                    listMav.Add(GetModule(ver, i + 7));      // 407	geographic to gnomonic
                    listMav.Add(GetModule(ver, i + 8));      // 408	gnomonic to geographic
                }
                if (i == 500)
                {
                    listMav.Add(GetModule(ver, i + 1));      // 501	Convert UTM co-ordinates to TM
                    listMav.Add(GetModule(ver, i + 2));      // 502	Rijksdriehoeksstelsel 	to (UTM)
                    listMav.Add(GetModule(ver, i + 3));      // 503	(UTM) 	to Rijksdriehoeksstelsel 
                    listMav.Add(GetModule(ver, i + 4));      // 504	Rijksdriehoeksstelsel 	to Mercator
                    listMav.Add(GetModule(ver, i + 5));      // 505	Mercator to Rijksdriehoeksstelsel 9488
                    listMav.Add(GetModule(ver, i + 6));      // 506	Lambert1972 to (UTM)
                    listMav.Add(GetModule(ver, i + 7));      // 507	(UTM) to Lambert1972
                }

                if (i == 600)
                {
                    listMav.Add(GetModule(ver, i + 1));   //	Geodetic Computations : 601	Area
                    listMav.Add(GetModule(ver, i + 2));   //	Geodetic Computations : 602	Direct geodetic
                    listMav.Add(GetModule(ver, i + 3));   //	Geodetic Computations : 603	Inverse Geodetic
                    listMav.Add(GetModule(ver, i + 4));   //	Geodetic Computations : 604	Nearest approach of geodetic lines
                    listMav.Add(GetModule(ver, i + 5));   //	Geodetic Computations : 605	Intersection of two lines
                    listMav.Add(GetModule(ver, i + 6));   //	Geodetic Computations : 606	Intersection of a line and a circle
                    listMav.Add(GetModule(ver, i + 7));   //	Geodetic Computations : 607	Intersection of two circles
                    listMav.Add(GetModule(ver, i + 8));   //	Geodetic Computations : 608	Tangent to a circle drawn from a point
                    listMav.Add(GetModule(ver, i + 9));   //	Geodetic Computations : 609	Tangent from a circle to a second circle
                    listMav.Add(GetModule(ver, i + 10));   //	Geodetic Computations : 610	Intersection of a line and a parallel
                    listMav.Add(GetModule(ver, i + 11));   //	Geodetic Computations : 611	Intersection of a line and a meridian
                    listMav.Add(GetModule(ver, i + 12));   //	Geodetic Computations : 612	Point in polygon
                }
                if (i == 700)
                {
                    listMav.Add(GetModule(ver, i + 1));      // 701	GEOID - ASTRONOMICAL_POINT
                    listMav.Add(GetModule(ver, i + 2));      // 702	ASTRONOMICAL_POINT - GEOID
                    listMav.Add(GetModule(ver, i + 3));      // 703	TIDAL_REDUCTION_LEVELS
                    listMav.Add(GetModule(ver, i + 4));      // 704	MAGNETIC_VARIATION
                    listMav.Add(GetModule(ver, i + 5));      // 705	FILE_HASHING
                }
            }
            return listMav;
        }

        /// <summary>
        /// Maps one module id, for a given version, to a fully populated ModulAtVx through a single
        /// switch. Every built module has Id equal to ModId and an acronym table keyed by ModId,
        /// with extra keys for 704 only. Ids with no case, and version-dependent ids asked for with
        /// a version they don't cover, return null; both builders in this class request only ids
        /// that yield a module for their own version.
        /// </summary>
        private ModulAtVx GetModule (int version, int ModId)
        {
            // Defaults stay in place when no case assigns them; only MAx is returned, so a miss
            // yields null.
            ModulAtVx MAx = null;
            string Nm = string.Empty;
            Dictionary<int, string> Ams = null;
            // The seven categories are created anew on each call, so modules don't share a
            // category instance and TheModulesInXML groups them by name text. Each category's Id
            // matches the hundreds of its module ids, for example Projection is 200 for ids 201 to
            // 231.
            moduleAtVxCat catGT = new moduleAtVxCat
            {
                name = "Geographic transformation",
                Id = 100
            };
            moduleAtVxCat catProj = new moduleAtVxCat
            {
                name = "Projection",
                Id = 200
            };
            moduleAtVxCat catUTM = new moduleAtVxCat
            {
                name = "UTM projection",
                Id = 300
            };
            moduleAtVxCat catChP = new moduleAtVxCat
            {
                name = "Chart projection",
                Id = 400
            };
            moduleAtVxCat catCoT = new moduleAtVxCat
            {
                name = "Co-ordinate transformation",
                Id = 500
            };
            moduleAtVxCat catGCPt = new moduleAtVxCat
            {
                name = "Geodetic computations",
                Id = 600
            };
            moduleAtVxCat catVrC = new moduleAtVxCat
            {
                name = "Various computations",
                Id = 700
            };
            // Each case assigns Nm, Ams and MAx and breaks; the category, active flag, VisIndex
            // (position inside the category's suboptions after sorting) and DocPageNr are fixed
            // per id.
            switch (ModId)
            {
                //  Geographic Transformations
                case 101:  // 101:Datum transformation
                    // 101 has VisIndex 0 and is the first module of the first block, so in both
                    // versions it also decides the Geographic transformation mainoption's active
                    // flag.
                    Nm = "Datum transformation";
                    // The collection initializer calls Add, so a repeated key in any of these
                    // tables would throw ArgumentException when the module is built; each table
                    // keys its main entry by ModId.
                    Ams = new Dictionary<int, string> { 
                        {ModId, "GeoToGeo"}
                    };
                    // Active true is written as Y on the option; Acronyms becomes the acronyms
                    // element through ModuleAcronyms when the XML is produced.
                    MAx = new ModulAtVx
                    {
                        Cat = catGT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 0,
                        DocPageNr = 1000
                    };
                    break;
                // 102 to 104 continue the index sequence 1 to 3 in this group, matching id order,
                // with documentation pages rising by 100 from 1100.
                case 102:  // 102:Geographic to ECEF
                    Nm = "Geographic to ECEF";
                    Ams = new Dictionary<int, string> {
                               {ModId, "GeoToEcef"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 1,
                        DocPageNr = 1100
                    };
                    break;
                case 103:  // 103:Cartesian (ECEF) to geographic
                    Nm = "ECEF to geographic";
                    Ams = new Dictionary<int, string> {
                        {ModId, "EcefToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 2,
                        DocPageNr = 1200
                    };
                    break;
                case 104:  // 104:ECEF to ECEF
                    Nm = "ECEF to ECEF";
                    Ams = new Dictionary<int, string> {
                        {ModId, "EcefToEcef"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 3,
                        DocPageNr = 1300
                    };
                    break;
                case 105:  // 105:WGS84 to ETRS89
                    // 105 is the first id whose content depends on the version: the
                    // WGS84-to-ETRS89 module for 20200615, the ETRS-to-ITRS module for 20210630;
                    // for any other version both branches are skipped and MAx stays null.
                    if (version == 20200615)
                    {
                        Nm = "WGS84 to ETRS89";
                        Ams = new Dictionary<int, string> {
                            {ModId, "WGSToETRS"}
                        };
                        MAx = new ModulAtVx{
                            Cat = catGT,
                            Active = true,
                            Id = ModId,
                            Name = Nm,
                            Acronyms = Ams,
                            VisIndex = 4,
                            DocPageNr = 1400
                        };
                    }
                    else if (version == 20210630)
                    {
                        // The newer module takes the acronym ETRSToITRS and page 1800 that 109 has
                        // under 20200615, but sits at VisIndex 4 instead of 8.
                        Nm = "ETRS to ITRS";
                        Ams = new Dictionary<int, string> {
                            {ModId, "ETRSToITRS"}
                        };
                        MAx = new ModulAtVx
                        {
                            Cat = catGT,
                            Active = true,
                            Id = ModId,
                            Name = Nm,
                            Acronyms = Ams,
                            VisIndex = 4,
                            DocPageNr = 1800
                        };
                    }
                    break;
                case 106:  // 106:ETRS89 to WGS84
                    // 106 mirrors 105: ETRS89-to-WGS84 under 20200615; under 20210630 it becomes
                    // ITRS-to-ETRS with acronym ITRSToETRS and page 1900, the values 110 uses in
                    // the older version.
                    if (version == 20200615)
                    {
                        Nm = "ETRS89 to WGS84";
                        Ams = new Dictionary<int, string> {
                            {ModId, "ETRSToWGS"}
                        };
                        MAx = new ModulAtVx
                        {
                            Cat = catGT,
                            Active = true,
                            Id = ModId,
                            Name = Nm,
                            Acronyms = Ams,
                            VisIndex = 5,
                            DocPageNr = 1500
                        };
                    }
                    else if (version == 20210630)
                    {
                        Nm = "ITRS to ETRS";
                        Ams = new Dictionary<int, string> {
                            {ModId, "ITRSToETRS"}
                        };
                        MAx = new ModulAtVx
                        {
                            Cat = catGT,
                            Active = true,
                            Id = ModId,
                            Name = Nm,
                            Acronyms = Ams,
                            VisIndex = 5,
                            DocPageNr = 1900
                        };
                    }
                    break;
                case 107:  // 107:WGS84 to ITRS
                    // 107 to 110 exist only for 20200615; there is no else branch, so any other
                    // version gets null. Their VisIndex values 6 to 9 fill the indexes between 106
                    // and 120.
                    if (version == 20200615)
                    {
                        Nm = "WGS84 to ITRS";
                        Ams = new Dictionary<int, string> {
                            {ModId, "WGSToITRS"}
                        };
                        MAx = new ModulAtVx
                        {
                            Cat = catGT,
                            Active = true,
                            Id = ModId,
                            Name = Nm,
                            Acronyms = Ams,
                            VisIndex = 6,
                            DocPageNr = 1600
                        };
                    }
                    break;
                case 108:  // 108:ITRS to WGS84
                    if (version == 20200615)
                    {
                        Nm = "ITRS to WGS84";
                        Ams = new Dictionary<int, string> {
                            {ModId, "ITRSToWGS"}
                        };
                        MAx = new ModulAtVx
                        {
                            Cat = catGT,
                            Active = true,
                            Id = ModId,
                            Name = Nm,
                            Acronyms = Ams,
                            VisIndex = 7,
                            DocPageNr = 1700
                        };
                    }
                    break;
                case 109:  // 109: ETRS89 to ITRS (~ WGS)
                    if (version == 20200615)
                    {
                        Nm = "ETRS89 to ITRS";
                        Ams = new Dictionary<int, string> {
                            {ModId, "ETRSToITRS"}
                        };
                        MAx = new ModulAtVx
                        {
                            Cat = catGT,
                            Active = true,
                            Id = ModId,
                            Name = Nm,
                            Acronyms = Ams,
                            VisIndex = 8,
                            DocPageNr = 1800
                        };
                    }
                    break;
                case 110:  // 110: ITRS to ETRS89 (~ WGS)
                    if (version == 20200615)
                    {
                        Nm = "ITRS to ETRS89";
                        Ams = new Dictionary<int, string> {
                            {ModId, "ITRSToETRS"}
                        };
                        MAx = new ModulAtVx
                        {
                            Cat = catGT,
                            Active = true,
                            Id = ModId,
                            Name = Nm,
                            Acronyms = Ams,
                            VisIndex = 9,
                            DocPageNr = 1900
                        };
                    }
                    break;
                // 120 and 121 are built with Active false, written as N, for both versions; their
                // VisIndex 10 and 11 put them last in the Geographic transformation suboptions.
                case 120:  // 120:ED50Full through ED87 to WGS84*SEA
                    Nm = "ED50 through ED87 to WGS84*SEA";
                    Ams = new Dictionary<int, string> {
                            {ModId, "ED50ToSEA"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGT,
                        Active = false,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 10,
                        DocPageNr = 2000
                    };
                    break;
                case 121:  // 121:WGS84*SEA through ED87 to ED50Full
                    Nm = "WGS84*SEA through ED87 to ED50";
                    Ams = new Dictionary<int, string> {
                        {ModId, "SEAToED50"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGT,
                        Active = false,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 11,
                        DocPageNr = 2100
                    };
                    break;
                // Projection indexes: 230 and 231 take 0 and 1, 201 and 202 take 2 and 3, the
                // Belgian 215 to 218 take 4 to 7, and 207 and 208 take 8 and 9, so the written
                // order differs from id order.
                case 201:  // 201:ETRS89 to RDNAP2008 with new geoid 2020
                    Nm = "ETRS89 to RDNAP2008";
                    Ams = new Dictionary<int, string> {
                    {ModId, "ETRS89ToRD2008"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 2,
                        DocPageNr = 2200
                    };
                    break;
                case 202:  // 202:RDNAP2008 to ETRS89 with new geoid 2020
                    Nm = "RDNAP2008 to ETRS89";
                    Ams = new Dictionary<int, string> {
                        {ModId, "RD2008ToETRS89"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 3,
                        DocPageNr = 2300
                    };
                    break;
                // DocPageNr values are not tied to VisIndex order: 207 and 208 have pages 3700 and
                // 3800 at indexes 8 and 9, while 215 to 218 at lower indexes use 3100 to 3400.
                case 207:  // 207 : antilles
                    Nm = "Antilles";
                    Ams = new Dictionary<int, string> {
                            {ModId, "Caribean"}
                        };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 8,
                        DocPageNr = 3700
                    };
                    break;
                case 208:  // 208 : Surinam
                    Nm = "Surinam";
                    Ams = new Dictionary<int, string> {
                        {ModId, "Surinam"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 9,
                        DocPageNr = 3800
                    };
                    break;
                case 215:  // 215	Geographic - Lambert (Belgium)
                    Nm = "Geographic - Lambert Belgium";
                    Ams = new Dictionary<int, string> {
                        {ModId, "GeoToLamB"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 4,
                        DocPageNr = 3100
                    };
                    break;
                case 216:  // 216    Lambert (Belgium) - geographic
                    Nm = "Lambert Belgium - geographic";
                    Ams = new Dictionary<int, string> {
                        {ModId, "LamBToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 5,
                        DocPageNr = 3200
                    };
                    break;
                case 217:  // 217	Lambert (Belgium) 1972 to 2008
                    Nm = "Lambert Belgium 1972 to 2008";
                    Ams = new Dictionary<int, string> {
                        {ModId, "Lam72ToLam08"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 6,
                        DocPageNr = 3300
                    };
                    break;
                case 218:  // 218	Lambert (Belgium) 2008 to 1972
                    Nm = "Lambert Belgium 2008 to 1972";
                    Ams = new Dictionary<int, string> {
                        {ModId, "Lam08ToLam72"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 7,
                        DocPageNr = 3400
                    };
                    break;
                // 230 and 231 carry the highest pages in this category, 7000 and 7100, yet the
                // lowest indexes, 0 and 1.
                case 230:  // 230:ETRS89 to RDNAP2018 with new geoid 2020
                    Nm = "ETRS89 to RDNAP2018";
                    Ams = new Dictionary<int, string> (){
                    {ModId, "ETRS89ToRD2018"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 0,
                        DocPageNr = 7000
                    };
                    break;
                case 231:  // 231:RDNAP2018 to ETRS89 with new geoid 2020
                    Nm = "RDNAP2018 to ETRS89";
                    Ams = new Dictionary<int, string>{
                    {ModId, "RD2018ToETRS89"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catProj,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 1,
                        DocPageNr = 7100
                    };
                    break;
                // UTM projection modules 301 to 309 take VisIndex 0 to 8 in id order, so their
                // suboptions keep id order after sorting.
                case 301:  // 301:Geographic to UTM
                    Nm = "Geographic to (U)TM";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GeoToUTM"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 0,
                        DocPageNr = 2400
                    };
                    break;
                case 302:  // 302:UTM to geographic
                    Nm = "(U)TM to geographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "UTMToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 1,
                        DocPageNr = 2500
                    };
                    break;
                case 303:  // 303	Geographic to universal polar stereographic
                    Nm = "Geographic to UPS";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GeoToUPS"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 2,
                        DocPageNr = 2600
                    };
                    break;
                case 304:  // 304	Universal polar stereographic to geographic
                    Nm = "UPS to geographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "UPSToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 3,
                        DocPageNr = 2700
                    };
                    break;
                // Pages here do not follow the ids: 305 and 306 use 3500 and 3600, while 307, 308
                // and 309 use 3000, 2900 and 2800.
                case 305:  // 305	Geographic to Gauss-Kruger Soldner
                    Nm = "Geographic to Gauss-Kruger";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GeoToGK"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 4,
                        DocPageNr = 3500
                    };
                    break;
                case 306:  // 306	Gauss-Kruger Soldner to geographic
                    Nm = "Gauss-Kruger to geographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GKToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 5,
                        DocPageNr = 3600
                    };
                    break;
                case 307:  // 307	Geographic to MGRS
                    Nm = "Geographic to MGRS";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GeoToMGRS"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 6,
                        DocPageNr = 3000
                    };
                    break;
                case 308:  // 308	MGRS to UTM and geographic
                    Nm = "MGRS to UTM and geographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "MGRSToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 7,
                        DocPageNr = 2900
                    };
                    break;
                case 309:  // 309	UTM to MGRS
                    Nm = "UTM to MGRS";
                    Ams = new Dictionary<int, string>{
                    {ModId, "UTMToMGRS"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catUTM,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 8,
                        DocPageNr = 2800
                    };
                    break;
                // Chart projection modules 401 to 408 use VisIndex 0 to 7 and pages 3900 to 4600
                // in steps of 100, both in id order.
                case 401:  // 401	geographic to mercator
                    Nm = "Geographic to Mercator";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GeoToMer"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catChP,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 0,
                        DocPageNr = 3900
                    };
                    break;
                case 402:  // 402	mercator to geographic
                    Nm = "Mercator to geographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "MerToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catChP,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 1,
                        DocPageNr = 4000
                    };
                    break;
                case 403:  // 403	geographic to stereographic
                    Nm = "Geographic to stereographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GeoToStereo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catChP,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 2,
                        DocPageNr = 4100
                    };
                    break;
                case 404:  // 404	stereographic to geographic
                    Nm = "Stereographic to geographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "StereoToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catChP,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 3,
                        DocPageNr = 4200
                    };
                    break;
                case 405:  // 405	geographic to Lambert conformal conic
                    Nm = "Geographic to Lambert";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GeoToLam"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catChP,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 4,
                        DocPageNr = 4300
                    };
                    break;
                case 406:  // 406	Lambert conformal conic to geographic
                    Nm = "Lambert to geographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "LamToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catChP,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 5,
                        DocPageNr = 4400
                    };
                    break;
                case 407:  // 407	geographic to gnomonic
                    Nm = "Geographic to gnomonic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GeoToGno"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catChP,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 6,
                        DocPageNr = 4500
                    };
                    break;
                case 408:  // 408	gnomonic to geographic
                    Nm = "Gnomonic to geographic";
                    Ams = new Dictionary<int, string>{
                    {ModId, "GnoToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catChP,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 7,
                        DocPageNr = 4600
                    };
                    break;
                // Co-ordinate transformation modules 501 to 507 use VisIndex 0 to 6 and pages 4700
                // to 5300 in steps of 100, again in id order.
                case 501:  // 501 Convert UTM co-ordinates to TM
                    Nm = "UTM to TM";
                    Ams = new Dictionary<int, string>{
                    { ModId, "UTMToTM"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catCoT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 0,
                        DocPageNr = 4700
                    };
                    break;
                case 502:  // 502	Rijksdriehoeksstelsel 	to (UTM)
                    Nm = "RD to (U)TM";
                    Ams = new Dictionary<int, string>{
                    { ModId, "RDToUTM"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catCoT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 1,
                        DocPageNr = 4800
                    };
                    break;
                case 503:  // 503	(UTM) 	to Rijksdriehoeksstelsel 
                    Nm = "(U)TM to RD";
                    Ams = new Dictionary<int, string>{
                    { ModId, "UTMToRD"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catCoT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 2,
                        DocPageNr = 4900
                    };
                    break;
                case 504:  // 504	Rijksdriehoeksstelsel 	to Mercator
                    Nm = "RD to Mercator";
                    Ams = new Dictionary<int, string>{
                    { ModId, "RDToMerca"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catCoT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 3,
                        DocPageNr = 5000
                    };
                    break;
                case 505:  // 505	Mercator to Rijksdriehoeksstelsel 9488
                    Nm = "Mercator to RD";
                    Ams = new Dictionary<int, string>{
                    { ModId, "MercaToRD"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catCoT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 4,
                        DocPageNr = 5100
                    };
                    break;
                case 506:  // 506: Lambert1972 to (UTM)
                    Nm = "Lambert 1972 to (U)TM";
                    Ams = new Dictionary<int, string>{
                    { ModId, "LamToUTM"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catCoT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 5,
                        DocPageNr = 5200
                    };
                    break;
                case 507:  // 507: UTM to Lambert1972
                    Nm = "(U)TM to Lambert 1972";
                    Ams = new Dictionary<int, string>{
                    { ModId, "UTMToLam"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catCoT,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 6,
                        DocPageNr = 5300
                    };
                    break;
                // 601 to 611 take VisIndex 1 to 11 and pages 5400 to 6400, leaving index 0 to 612.
                case 601:  // 601 Area
                    Nm = "Area";
                    Ams = new Dictionary<int, string>{
                    { ModId, "GCArea"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 1,
                        DocPageNr = 5400
                    };
                    break;
                case 602:  // 602 Direct geodetic
                    Nm = "Direct geodetic";
                    Ams = new Dictionary<int, string>{
                    { ModId, "GCDirect"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 2,
                        DocPageNr = 5500
                    };
                    break;
                case 603:  // 603 Inverse geodetic
                    Nm = "Inverse geodetic";
                    Ams = new Dictionary<int, string>{
                    { ModId, "GCInverse"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 3,
                        DocPageNr = 5600
                    };
                    break;
                case 604:  // 604 Nearest approach of geodetic lines
                    Nm = "Nearest approach";
                    Ams = new Dictionary<int, string>{
                        { ModId, "GCPerLi"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 4,
                        DocPageNr = 5700
                    };
                    break;
                case 605:  // 605 Intersection of two lines
                    Nm = "Intersection two lines";
                    Ams = new Dictionary<int, string>{
                        { ModId, "GCInTLi"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 5,
                        DocPageNr = 5800
                    };
                    break;
                case 606:  // 606 Intersection of a line and a circle
                    Nm = "Intersection line circle";
                    Ams = new Dictionary<int, string>{
                        { ModId, "GCInLiCi"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 6,
                        DocPageNr = 5900
                    };
                    break;
                case 607:  // 607 Intersection of two circles
                    Nm = "Intersection two circles";
                    Ams = new Dictionary<int, string>{
                        { ModId, "GCInTCi"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 7,
                        DocPageNr = 6000
                    };
                    break;
                case 608:  // 608 Tangent to a circle drawn from a point
                    Nm = "Tangent to circle";
                    Ams = new Dictionary<int, string>{
                    { ModId, "GCTaCi"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 8,
                        DocPageNr = 6100
                    };
                    break;
                case 609:  // 609 Tangent from a circle to a second circle
                    Nm = "Tangent two circles";
                    Ams = new Dictionary<int, string>{
                        { ModId, "GCTaTCi"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 9,
                        DocPageNr = 6200
                    };
                    break;
                case 610:  // 610 Intersection of a line and a parallel
                    Nm = "Intersection line and parallel";
                    Ams = new Dictionary<int, string>{
                        { ModId, "GCInLiPa"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 10,
                        DocPageNr = 6300
                    };
                    break;
                case 611:  // 611 Intersection of a line and a meridian
                    Nm = "Intersection line and meridian";
                    Ams = new Dictionary<int, string>{
                        { ModId, "GCInLiMe"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 11,
                        DocPageNr = 6400
                    };
                    break;
                // 612 is inactive with VisIndex 0 and page 10000, so it is written first in its
                // suboptions with active N, while the group's mainoption takes its flag from 601.
                case 612:  // 612 Point in polygon
                    Nm = "Point in polygon";
                    Ams = new Dictionary<int, string>{
                        { ModId, "GCCell"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catGCPt,
                        Active = false,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 0,
                        DocPageNr = 10000
                    };
                    break;
                // Various computations: 703 takes VisIndex 0 and page 6500, ahead of 701 (6600)
                // and 702 (6700), so both the index order and the page order start with 703; 704
                // and 705 follow at 6800 and 6900.
                case 701:  // 701    GEOID - ASTRONOMICAL_POINT
                    Nm = "Geoid to astronomy";
                    Ams = new Dictionary<int, string>{
                    { ModId, "GeoToEGM96"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catVrC,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 1,
                        DocPageNr = 6600
                    };
                    break;
                case 702:  // 702    ASTRONOMICAL_POINT - GEOID
                    Nm = "Astronomy to geoid";
                    Ams = new Dictionary<int, string>{
                    { ModId, "EGM96ToGeo"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catVrC,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 2,
                        DocPageNr = 6700
                    };
                    break;
                case 703:  // 703    TIDAL_REDUCTION_LEVELS
                    Nm = "Tidal reduction levels";
                    Ams = new Dictionary<int, string>{
                    { ModId, "TideLvl"}
                    };
                    MAx = new ModulAtVx
                    {
                        Cat = catVrC,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 0,
                        DocPageNr = 6500
                    };
                    break;
                case 704:  // 704    MAGNETIC_VARIATION
                    Nm = "Magnetic variation";
                    // 704 is the only module with more than one acronym. Keys come from ModId
                    // arithmetic: 704 * 10 = 7040 (MagVarGeo, the same text as the plain 704 key),
                    // 7041 (MagVarUTM) and 7042 (MagVarRD); all four keys differ, so the
                    // initializer succeeds, and each becomes its own acronym element.
                    Ams = new Dictionary<int, string>{
                    { ModId, "MagVarGeo"},
                    { ModId*10, "MagVarGeo"},
                    { ModId*10+1, "MagVarUTM"},
                    { ModId*10+2, "MagVarRD"}
                };
                    MAx = new ModulAtVx
                    {
                        Cat = catVrC,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 3,
                        DocPageNr = 6800
                    };
                    break;
                case 705:  // 705    FILE_HASHING
                    Nm = "File hashing";
                    Ams = new Dictionary<int, string>{
                        { ModId, "Hashing"}
                    };
                    // 705 takes the last index in its group, 4, and page 6900.
                    MAx = new ModulAtVx
                    {
                        Cat = catVrC,
                        Active = true,
                        Id = ModId,
                        Name = Nm,
                        Acronyms = Ams,
                        VisIndex = 4,
                        DocPageNr = 6900
                    };
                    break;
                // Any id without a case, including 111 to 119 and ids outside the seven hundreds,
                // falls through here and leaves MAx null.
                default:
                    break;
            }
            // Returns the module built by the matched case, or null when no case or version branch
            // matched.
            return MAx;
        }

    }
}
