#region using statements

using System;
using System.Collections.Generic;

using PCXDataLayer;

#endregion using statements

namespace PCXLibrary
{
    /// <summary>
    /// Holds the data layer, the user manager, the system (PCX) preferences and the current user's
    /// preferences. A loading failure is recorded only through MenuStatus.
    /// </summary>
    public class Administration
    {
        #region Instantiations

        public readonly InfraProcessing pcxDL;
        public readonly Manager FunctionalManager;

        // Do not allow changes to PCX settings unless explicitly requested.
        public readonly PCXPreferences PCXSettings;

        // Has the user been forced to log in?
        public readonly Boolean ForceLogin;

        #endregion Instantiations

        #region Private Memebers

        private ProgFeature FeatureFlags;
        //
        private List<module> AllKnownModules;
        private int ModulesVersion;
        //
        private Int32 _menuStatus = 0;


        #endregion Private Memebers

        #region Public Members

        public UserPreferences UserSettings
        {
            get;
            set;
        }

        public bool ChangePcxPreferences
        {
            get;
            set;
        }

        public Service SelectedPolyService
        {
            get;
            set;
        }

        #endregion Public Members

        #region constructor

        // Constructors
        public Administration(InfraProcessing PortToStore, Manager funcMan, int ModuleVersion)
        {
            pcxDL = PortToStore;

            ModulesVersion = ModuleVersion;
            FunctionalManager = funcMan;

            // A caller may pass null. The manager is then built from the administration XML that
            // the data layer supplies.
            if (FunctionalManager == null)
            {
                FunctionalManager = new Manager(pcxDL.KOadministration());
            }

            // Has the user been forced to log into the current session?
            ForceLogin = FunctionalManager.loginStatus();

            // set PCX DB preferences.
            try
            {
                // If this throws, AllKnownModules and FeatureFlags stay null. ChangePcxPreferences
                // keeps its default of false, every feature reads as off, and user preferences get
                // a null module list.
                PCXSettings = new PCXPreferences(pcxDL, ModulesVersion);
                AllKnownModules = PCXSettings.ActiveModules.TheKnownModules;
                // Establish the public features flags
                FeatureFlags = new ProgFeature();
                ChangePcxPreferences = false;
            }
            catch (Exception)
            {
                // The exception is discarded. MenuStatus returning false is the only trace of the
                // failure.
                _menuStatus = 1;                  // menu status to false === problems ....
            }

        }
        #endregion constructor

        #region External Functions

        /// <summary>
        /// Returns true whenever UserSettings is set. If loading throws, UserSettings keeps its
        /// earlier value, so true can still refer to a user loaded before.
        /// </summary>
        public Boolean UserPreferences(string userName)
        {
            Boolean retVal = false;

            // use active user or select default, from PCXDB.
            try
            {
                UserSettings = new UserPreferences(pcxDL, userName, ModulesVersion, AllKnownModules);
            }
            catch (Exception)
            {
                _menuStatus = 1;     // menu status to false === problems ....
            }

            if (UserSettings != null) { retVal = true; }

            return retVal;
        }

        public void AddUser(string username, string Password)
        {
            // The manager replaces its RegisteredUsers only when the data layer returns a
            // non-empty list.
            FunctionalManager.AddUser(pcxDL, username, Password);
        }

        public List<string> UsersList()
        {
            return FunctionalManager.RegisteredUsers;
        }

        public Boolean UpdateStatus(Boolean status)
        {
            return FunctionalManager.SaveStatus(pcxDL, status);
        }

        // SavePreferencesData also for datum sections.
        // Savepreferencesdata also for loginscreen / default username
        public Boolean SavePreferencesData(prefs newPrefs, Boolean temporaryPreferences)
        {
            // ChangePcxPreferences picks the target, either the system set or the user set. A
            // temporary change only swaps the in-memory Defaults and always returns false. Only a
            // saved change reports the data layer's result.
            Boolean retVal = false;
            String normalPrefs = String.Empty, specialPrefs = String.Empty;

            // determine for which user we need to save the preferences ...
            // the pcx user has been chosen,
            if (ChangePcxPreferences)
            {
                normalPrefs = PCXSettings.PreferenceSet.PrefsInXml(ChangePcxPreferences, newPrefs);
            }
            else
            {
                // a regular User has been chosen.
                normalPrefs = UserSettings.PreferenceSet.PrefsInXml(ChangePcxPreferences, newPrefs);
                // The user name is passed on when saving. For the system preferences specialPrefs
                // stays empty.
                specialPrefs = UserSettings.PreferenceSet.User;

            }

            // Not to store or to store ... ?
            if (temporaryPreferences)
            {
                // Change the PREFERENCES Temporarily
                if (ChangePcxPreferences)
                {
                    // Keeps the existing User of the system set. Only the preference XML is
                    // replaced.
                    PCXSettings.PreferenceSet = new Defaults(normalPrefs, PCXSettings.PreferenceSet.User);
                }
                else
                {
                    UserSettings.PreferenceSet = new Defaults(normalPrefs, specialPrefs);
                }
            }
            else
            {
                retVal = pcxDL.SavePreferencesData(specialPrefs, normalPrefs);
            }

            return retVal;
        }

        public String CreatePOIDB(String fullFilePath, String originator, String PoiName)
        {
            return pcxDL.CreatePOIDB(fullFilePath, originator, PoiName);
        }

        /// <summary>
        /// "MO" writes the options file for the current module version and "DS" the section file.
        /// Any other code, in any case, does nothing.
        /// </summary>
        public void GenerateStandardFile(String file, String usersFilePath)
        {

            switch (file.ToUpper())
            {
                case "MO":

                    pcxDL.GenerateOptionFile(usersFilePath, ModulesVersion);

                    break;

                case "DS":

                    pcxDL.GenerateSectionFile(usersFilePath);

                    break;
            }

        }

        // this function validates a feature. It is still to be used at startup and
        // for controling the availability of features ...
        public Boolean ValidateFeature(String featurename)
        {
            bool retVal = false;

            // FeatureFlags is null when preference loading failed in the constructor, and then
            // every feature reads as off.
            if (FeatureFlags != null) { retVal = FeatureFlags.IsFeatureOn(featurename); }

            return retVal;
        }

        /// <summary>
        /// True only while no loading error has been recorded. The setter ignores any assigned
        /// value.
        /// </summary>
        public Boolean MenuStatus
        {
            get
            {
                if (_menuStatus != 0)
                {
                    return false;
                }

                return true;
            }
            set
            {
            }
        }

        #endregion External Functions

        #region friend class
        /// <summary>
        /// A fixed table of feature flags, built once per instance. Names are matched
        /// case-sensitively.
        /// </summary>
        protected class ProgFeature
        {
            Dictionary<String, Boolean> FlagedFeatures;

            // Current state of all feature falgs, set to:
            //  - false: Off  (do not show the given feature
            //  - true:  On   (functionability in progress or available
            Boolean Off = false;
            Boolean On = true;

            #region constructor

            public ProgFeature()
            {
                // Features may be turned On or Off ...
                if (FlagedFeatures == null)
                {
                    FlagedFeatures = new Dictionary<string, bool>();

                    // Both known features start Off. Setting one to On here makes it visible
                    // everywhere ValidateFeature is used.
                    FlagedFeatures.Add("Addition Tab", Off);
                    FlagedFeatures.Add("Polygon Services", Off);

                }
            }

            #endregion constructor

            #region function

            // Is the feature switched on ( = available)?
            public Boolean IsFeatureOn(String FeatureName)
            {
                Boolean retVal = false;

                // TryGetValue sets retVal to false for an unknown name, so unknown features are
                // off.
                FlagedFeatures.TryGetValue(FeatureName, out retVal);

                return retVal;
            }

            #endregion function



        }
        #endregion friend class

    }
}
