/*
 * Builds the list of active modules for one version from menu-option XML and answers lookups on it
 * by id, name and category. The constructor sets the version number, data layer and user first,
 * because the XML source depends on the user and FromXMLtoModuleList checks the version. The
 * manager user gets the standard menu data for the version; any other user gets the menu-option
 * file at filepath. Modules whose XML lacks acronyms, visual index and doc page take these values
 * from the AllModules registry, matched by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PCXDataLayer;

namespace PCXLibrary
{
    public class VersionsAndModules
    {
        private readonly InfraProcessing pcxDL;

        /// <summary>
        /// Assignment order matters here. _user must be set before IsManager reads it, and
        /// VersionNumber must be set before FromXMLtoModuleList compares it with the XML ver
        /// attribute.
        /// </summary>
        public VersionsAndModules(int VersionId, InfraProcessing DataLayer, string filepath, string User, List<module> AllModules)
        {
            VersionNumber = VersionId;
            pcxDL = DataLayer;
            _user = User;
            if (IsManager)
            {
                TheKnownModules = FromXMLtoModuleList(pcxDL.CollectStandardMenuOptionData(VersionNumber), AllModules);
            }
            else
            {
                TheKnownModules = FromXMLtoModuleList(pcxDL.CollectMenuOptionData(filepath), AllModules);
            }
        }

        private int _versionId;
        public int VersionNumber
        {
            get { return _versionId; }
            set
            {
                if (value != _versionId)
                {
                    _versionId = value;
                }
            }
        }

        public module ModuleInAction(int moduleID)
        {
            return GetModule(moduleID);
        }

        /// <summary>
        /// Both branches run the same search: the first known module with this Id, or null when
        /// there is none. The initial new module() is always overwritten.
        /// </summary>
        private module GetModule(int moduleID)
        {
            module mod = new module();
            if (IsManager)
            {
                List<module> knownModules = TheKnownModules;
                var moduleIds = knownModules.Where(c => c.Id == moduleID);

                mod = moduleIds.Count() > 0 ? moduleIds.ElementAt(0) : null;
            }
            else
            {
                var im = TheKnownModules.Where(c => c.Id == moduleID);
                mod = im.Count() > 0 ? im.ElementAt(0) : null;
            }
            return mod;
        }

        public List<module> TheKnownModules { get; set; }

        /// <summary>
        /// True only for one fixed user name, compared case-sensitively. This is what selects the
        /// standard version menu instead of the user file.
        /// </summary>
        private bool IsManager
        {
            get
            {
                return _user.Equals("_PCX") ? true : false;
            }
        }
        private string _user;

        /// <summary>
        /// Returns an empty list when the root ver attribute differs from VersionNumber's decimal
        /// text; for example, ver "03" does not match 3. An option with more than three child
        /// elements must carry acronyms, visualIndex and docpage. Otherwise those values come from
        /// the registered module with the same Id, if one exists. Only modules whose active value
        /// is Y are kept; the category flag is stored but does not filter.
        /// </summary>
        private List<module> FromXMLtoModuleList(string MenuOptionsInXML, List<module> allModules)
        {
            List<module> moduleList = new List<module>();
            XElement el = XElement.Parse(MenuOptionsInXML);
            string ver = el.Attribute("ver").Value;
            if (ver.Equals(VersionNumber.ToString()))
            {
                IEnumerable<XElement> main = el.Element("mainoptions").Elements("mainoption");
                IEnumerable<XElement> sub;
                XElement subA;
                IEnumerable<XElement> subA1;
                foreach (XElement item in main)
                {
                    // The category active value is compared with "Y" case-sensitively, while the
                    // module active value below ignores case.
                    moduleCat modCat = new moduleCat()
                    {
                        name = item.Element("DisplayName").Value,
                        Active = (item.Element("active").Value.Equals("Y") ? true : false),
                    };

                    sub = item.Element("suboptions").Elements("option");
                    foreach (XElement item1 in sub)
                    {
                        module modu = new module
                            {
                                Cat = modCat,
                                Name = item1.Element("modName").Value,
                                Id = Convert.ToInt32(item1.Element("modID").Value),
                                Active = (item1.Element("active").Value.ToUpper().CompareTo("Y") == 0) ? true : false
                            };
                        if (item1.Elements().Count() > 3)
                        {
                            subA = item1.Element("acronyms");
                            subA1 = subA.Elements();
                            modu.Acronyms = new Dictionary<int, string>();
                            foreach (XElement item2 in subA1)
                            {
                                // Dictionary.Add throws ArgumentException on a repeated acronym
                                // ID, which aborts the whole parse.
                                modu.Acronyms.Add(Convert.ToInt32(item2.Element("ID").Value), item2.Element("name").Value.ToString());
                            }
                            modu.VisIndex = Convert.ToInt32(item1.Element("visualIndex").Value);
                            modu.DocPageNr = Convert.ToInt32(item1.Element("docpage").Value);
                        }
                        else
                        {
                            //Add acronym from registered Module List
                            if (allModules != null)
                            {
                                var enumMod = allModules.Where(c => c.Id.Equals(modu.Id));
                                if (enumMod.Count() > 0)
                                {
                                    module keeper = enumMod.ElementAt(0);
                                    // Assigns the registry module's dictionary reference, so both
                                    // modules share one Acronyms object.
                                    modu.Acronyms = keeper.Acronyms;
                                    modu.VisIndex = keeper.VisIndex;
                                    modu.DocPageNr = keeper.DocPageNr;
                                }
                            }
                        }
                        if (modu.Active)
                        {
                            moduleList.Add(modu);
                        }
                    }
                }
            }
            return moduleList;
        }

        /// <summary>
        /// Rebuilt on every read. Two modules with the same Name make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public Dictionary<string, int> ModulesIdByName
        {
            get
            {
                Dictionary<string, int> dictio = new Dictionary<string, int>();
                foreach (module item in TheKnownModules)
                {
                    dictio.Add(item.Name, item.Id);
                }
                return dictio;
            }
        }

        /// <summary>
        /// Uses an exact, case-sensitive category match; the names keep the order of
        /// TheKnownModules.
        /// </summary>
        public List<string> ModulesInCategory(string CatName)
        {
            List<string> lister = new List<string>();
            foreach (module item in TheKnownModules)
            {
                if (item.Cat.name.Equals(CatName))
                {
                    lister.Add(item.Name);
                }
            }
            return lister;
        }
    }

    public class module
    {
        public moduleCat Cat { get; set; }
        public string Name { get; set; }
        public int Id { get; set; }
        public bool Active { get; set; }
        public int VisIndex { get; set; }
        public Dictionary<int, string> Acronyms { get; set; }
        public int DocPageNr { get; set; }

        /// <summary>
        /// idnr 0 means use this module's own Id, so another module's acronym is looked up by
        /// passing that module's id. Returns the matching value, or an empty string when the key is
        /// absent.
        /// </summary>
        public string Acronym(int idnr = 0)
        {
            string res = string.Empty;
            int id = (idnr == 0) ? this.Id : idnr;

            IEnumerable<KeyValuePair<int, string>> filter_Acronym = Acronyms.Where(c => c.Key == id);
            if (filter_Acronym.Count() > 0)
            {
                res = filter_Acronym.ElementAt(0).Value;
            }
            return res;
        }
    }

    public class moduleCat
    {
        public string name { get; set; }
        public bool Active { get; set; }
    }
}
