using System;
using System.Collections.Generic;
using System.Linq;
using GeneralUserControls;

namespace PCXLibrary
{
    /// <summary>
    /// Serves the menu options: the main options (categories) with their sub options,
    /// built from the active modules, to produce a menu layout for the GUI.
    /// </summary>
    public class MenuOptions
    {
        private readonly List<MainOption> _activeMenu;

        #region Constructors

        /// <summary>
        /// constructer of the menuOptions list, using the information classes and delivering the list with all active modules
        /// The order of prescription is by:
        /// -Catagory             the list contains the name of the categories, each category containing its involved modules
        /// -ModuleName/Visual    each module has a display Index on which the Menu options appears on the screen
        /// </summary>
        /// <param name="ActivatedModules">all modules active in the system</param>
        public MenuOptions(List<module> ActivatedModules)
        {
            _activeMenu = new List<MainOption>();

            // Grouping depends on input order: a category's modules must be consecutive. A
            // category name that reappears later becomes a second main option. Empty input gives
            // an empty menu.
            string trackCatagoryName = string.Empty;
            MainOption tobeActiveOption = null;
            // Keyed by VisIndex so the sub options can be ordered on screen. Two modules of one
            // category with the same VisIndex throw ArgumentException.
            Dictionary<int, SubOption> futureActModules = new Dictionary<int, SubOption>();
            foreach (module item in ActivatedModules)
            {
                string act = item.Cat.name;
                if (string.IsNullOrEmpty(trackCatagoryName))
                {
                    tobeActiveOption = new MainOption(act);
                    futureActModules.Add(item.VisIndex, new SubOption(item.Name, item.Id, true));
                    trackCatagoryName = act;
                }
                else if (act.Equals(trackCatagoryName))
                {
                    futureActModules.Add(item.VisIndex, new SubOption(item.Name, item.Id, true));
                }
                else
                {
                    // A new category closes the previous one, with its sub options sorted by
                    // VisIndex, before the next one starts.
                    tobeActiveOption.SubOptions = futureActModules.OrderBy(k => k.Key).Select(c => c.Value).ToList();
                    _activeMenu.Add(tobeActiveOption);
                    tobeActiveOption = new MainOption(act);
                    futureActModules = new Dictionary<int, SubOption>();
                    futureActModules.Add(item.VisIndex, new SubOption(item.Name, item.Id, true));
                    trackCatagoryName = act;
                }
            }
            // The loop only closes a category when the name changes, so the last one is added
            // here.
            if (tobeActiveOption != null)
            {
                tobeActiveOption.SubOptions = futureActModules.OrderBy(k => k.Key).Select(c => c.Value).ToList();
                _activeMenu.Add(tobeActiveOption);
            }
        }

        #endregion

        public List<MainOption> GetActiveMenu
        {
            get
            {
                return _activeMenu;
            }
        }

        public List<string> GetMain()
        {
            List<string> menuMenuItems = new List<string>();
            foreach (MainOption item in this.GetActiveMenu)
            {
                menuMenuItems.Add(item.OptionDescriptor);
            }
            return menuMenuItems;
        }

        /// <summary>
        /// Uses the first main option with that descriptor. Returns an empty list when none
        /// matches.
        /// </summary>
        public List<string> GetSub(string selectedMain)
        {
            List<string> selectedSubitem = new List<string>();
            var names = GetActiveMenu.Where(node => node.OptionDescriptor.CompareTo(selectedMain) == 0);
            if (names.Count() > 0)
            {
                foreach (SubOption rec in names.ElementAt(0).SubOptions)
                {
                    selectedSubitem.Add(rec.SODescription);
                }
            }
            return selectedSubitem;
        }
    }
}
