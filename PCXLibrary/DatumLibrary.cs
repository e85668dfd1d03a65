/*
 * Resolves a datum identifier against a user repository first and a system repository second. It
 * then stamps the datum it finds with the system repository's originator before returning it or
 * rendering it as Proj4 XML text. The user repository may be null, and then only the system one is
 * searched. The two lookups try keys in opposite order: the user side tries display name before
 * full ID, and the system side tries full ID before display name.
 */
namespace PCXLibrary
{
    /// <summary>
    /// combines the system repository and the user repository; the user repository is searched first
    /// </summary>
    public class DatumLibrary
    {
        private Repository systemDictionary;
        private Repository userDictionary;

        public readonly string DatumOriginator;

        public DatumLibrary(Repository system, Repository user)
        {
            systemDictionary = system;
            userDictionary = user;
            DatumOriginator = system.DatumOriginator;
        }

        /// <summary>
        /// Returns null when neither repository knows the identifier. The originator is written
        /// onto the Datum instance the repository returned, so that stored object itself changes.
        /// </summary>
        public Datum GetDatum(string datumID)
        {
            Datum datum = GetDatumFromUser(datumID);
            if (datum == null)
            {
                datum = GetDatumFromSystem(datumID);
            }
            if (datum != null)
            {
                datum.DatumOriginator = DatumOriginator;
            }
            return datum;
        }

        public string GetDatumString(string datumID)
        {
            string result = string.Empty;
            Datum datum = GetDatumFromUser(datumID);
            if (datum == null)
            {
                datum = GetDatumFromSystem(datumID);
            }
            if (datum != null)
            {
                datum.DatumOriginator = DatumOriginator;
                result = datum.Proj4Xml().ToString();
            }
            return result;
        }

        /// <summary>
        /// Normalizes an accepted identifier, full ID or display name, to the datum's full ID in
        /// the form "acronym;ID;region". Null, empty or unknown input gives an empty string.
        /// </summary>
        public string CheckDatumID(string datumID)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(datumID))
            {
                Datum datum = GetDatum(datumID);
                if (datum != null)
                {
                    result = datum.fullID;
                }
            }
            return result;
        }

        private Datum GetDatumFromSystem(string datumID)
        {
            Datum datum = null;
            if (datumID.Length > 0)
            {
                datum = systemDictionary.getDatum(datumID);
                if (datum == null)
                {
                    datum = systemDictionary.DatumWithDisplayName(datumID);
                }
            }
            return datum;
        }

        private Datum GetDatumFromUser(string datumID)
        {
            Datum datum = null;
            if (userDictionary != null && datumID.Length > 0)
            {
                datum = userDictionary.DatumWithDisplayName(datumID);
                if (datum == null)
                {
                    datum = userDictionary.getDatum(datumID);
                }
            }
            return datum;
        }

        public Repository getSystemRepos()
        {
            return systemDictionary;
        }

        public Repository getUserRepos()
        {
            return userDictionary;
        }
    }
}
