#region using directives

using System;
using System.Collections.Generic;
using System.Linq;

 #endregion using directives

namespace PCXLibrary
{
    // this class extends common functionality (and thereby reduces code) from all forms which
    // deal with preferences. (PCX settings and User settings)
    public class PCXPreferences : Preferences
    {
        #region external functions

        /// <summary>
        /// Loads the shared settings stored under the fixed name "_PCX". ItemsSet reads
        /// ActiveModules.TheKnownModules, so ActiveModules must be assigned first. Unlike
        /// UserPreferences, null is passed for the known modules.
        /// </summary>
        public PCXPreferences(PCXDataLayer.InfraProcessing pcxDL, int ModulesVersion)
        {
            String _PCX = "_PCX";
            // Preference set
            PreferenceSet = new Defaults(pcxDL.CollectPreferencesData(_PCX, false, true), _PCX);

            // Set Module Section
            ActiveModules = new VersionsAndModules(ModulesVersion, pcxDL, MenuOptionsFile(), _PCX, null);

            // Requires ActiveModules to be set on the line above.
            ItemsSet = new MenuOptions(ActiveModules.TheKnownModules);

            // Define the Datum Section
            DatumSectionList = new Sections(pcxDL.CollectSectionsData(DatumSectionFile()));

            RegioDistrictList = new RegioOptions(pcxDL.CollectSectionsData(RegionDistrictFile()));


            // Called last, after the preference set, modules, menu items and both section lists
            // are assigned.
            FillNotDatumSections();
        }

        public override prefs getPrefs()
        {
            return base.getPrefs();
        }

        /// <summary>
        /// Hands over the same member values, not rebuilt ones. The returned object and this one
        /// refer to the same sets.
        /// </summary>
        public Preferences GetPreferences()
        {
            Preferences aPcxPrefs = new Preferences();

            // copy all the preferences from this preferences class to the new class.
            aPcxPrefs.ActiveModules = this.ActiveModules;
            aPcxPrefs.PreferenceSet = this.PreferenceSet;
            aPcxPrefs.ItemsSet = this.ItemsSet;
            aPcxPrefs.RegioDistrictList = this.RegioDistrictList;
            aPcxPrefs.DatumSectionList = this.DatumSectionList;

            return aPcxPrefs;
        }

        #endregion external functions
    }


    // this class extends common functionality (and thereby reduces code) from all forms which
    // deal with preferences. (PCX settings and User settings)
    public class UserPreferences : Preferences 
    {
        #region external functions

         /// <summary>
         /// Per-user settings loaded under userName. RegioDistrictList is never set here and
         /// FillNotDatumSections is not called, so only the PCX variant carries region data.
         /// </summary>
         public UserPreferences(PCXDataLayer.InfraProcessing pcxDL, String userName, int ModulesVersion, List<module> KnownModules)
        {
            // Preference set
            PreferenceSet = new Defaults(pcxDL.CollectPreferencesData(userName, false, false), userName);

            // Set Module Section
            ActiveModules = new VersionsAndModules(ModulesVersion, pcxDL, MenuOptionsFile(), userName, KnownModules);

            // Same ordering rule as in PCXPreferences: ActiveModules must exist first.
            ItemsSet = new MenuOptions(ActiveModules.TheKnownModules);

            // Define the Datum Section
            DatumSectionList = new Sections(pcxDL.CollectSectionsData(DatumSectionFile()));

        }

         public override prefs getPrefs()
         {
             return base.getPrefs();
         }

         /// <summary>
         /// RegioDistrictList is not transferred, matching the constructor, which never sets it.
         /// </summary>
         public Preferences GetPreferences()
         {
             Preferences aPcxPrefs = new Preferences();

             // copy all the preferences from this preferences class to the new class.
             aPcxPrefs.ActiveModules = this.ActiveModules;
             aPcxPrefs.PreferenceSet = this.PreferenceSet;
             aPcxPrefs.ItemsSet      = this.ItemsSet ;
             aPcxPrefs.DatumSectionList = this.DatumSectionList;

             return aPcxPrefs;
         }
        #endregion external functions
    }
}
