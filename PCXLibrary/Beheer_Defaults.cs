/*
 * Groups the loaded settings objects (defaults, menu options, regions, datum sections and active
 * modules) in one holder, and exposes file names from the defaults plus a flat prefs copy. The
 * file-name accessors return an empty string while PreferenceSet is unset. FillNotDatumSections
 * links the region list to the datum sections once both have been assigned.
 */
using System.Runtime.ConstrainedExecution;

namespace PCXLibrary
{
    public class Preferences
    {
        /// <summary>
        /// These public fields are set by the caller after construction; the constructor leaves all
        /// five null.
        /// </summary>
        public Defaults PreferenceSet;
        public MenuOptions ItemsSet;
        public RegioOptions RegioDistrictList;
        public Sections DatumSectionList;
        public VersionsAndModules ActiveModules;

        public Preferences() { }
        
        public string MenuOptionsFile()
        {
            string ces = string.Empty;
            if (PreferenceSet != null)
            {
                ces = PreferenceSet.MenuOptionsFile;
            }
            return ces;
        }

        public string DatumSectionFile()
        {
            string ces = string.Empty;
            if (PreferenceSet != null)
            {
                ces = PreferenceSet.DatumSectionFile;
            }
            return ces;
        }

        public string RegionDistrictFile()
        {
            string ces = string.Empty;
            if (PreferenceSet != null)
            {
                ces = PreferenceSet.RegionDistrictFile;
            }
            return ces;
        }

        /// <summary>
        /// Call this only after both DatumSectionList and RegioDistrictList are assigned. If either
        /// is null it does nothing, so the section references in districts stay unresolved.
        /// </summary>
        public void FillNotDatumSections()
        {
            if (DatumSectionList != null && RegioDistrictList != null)
            {
                RegioDistrictList.FillNotDatumSections(DatumSectionList.GetSections());
            }
        }

        /// <summary>
        /// Copies each setting field by field into a new prefs object. It reads PreferenceSet
        /// directly, so PreferenceSet must be assigned first or the call throws
        /// NullReferenceException. Because the method is virtual, a subclass can supply the values
        /// differently.
        /// </summary>
        public virtual prefs getPrefs()
        {
            return new prefs()
            {
                MenuOptionsFile = PreferenceSet.MenuOptionsFile,
                DatumSectionFile = PreferenceSet.DatumSectionFile,
                CalculationLogDirectory = PreferenceSet.CalculationLogDirectory,
                PoiDBFileName = PreferenceSet.PoiDBFileName,
                FileDataDirectory = PreferenceSet.FileDataDirectory,
                LogCalculations = PreferenceSet.LogCalculations,
                UseSelfies = PreferenceSet.UseSelfies,
                Language = PreferenceSet.Language,
                LatDefault = PreferenceSet.LatDefault,
                LonDefault = PreferenceSet.LonDefault,
                SrcDatum = PreferenceSet.SrcDatum,
                DstDatum = PreferenceSet.DstDatum,
                DatumPageCat = PreferenceSet.DatumPageCat,
                ReposToView = PreferenceSet.ReposToView,
                StartModule = PreferenceSet.StartModule,
                CartCoord = PreferenceSet.CartCoord,
                GeoCoord = PreferenceSet.GeoCoord,
                Azimuth = PreferenceSet.Azimuth,
                Distance_Unity = PreferenceSet.Distance_Unity,
                Distance_Accuracy = PreferenceSet.Distance_Accuracy,
                Height = PreferenceSet.Height,
                MapXY = PreferenceSet.MapXY,
                IO_format = PreferenceSet.IO_format,
                RegionDistrictFile = PreferenceSet.RegionDistrictFile
            };
        }
    }
}
