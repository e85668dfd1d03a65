using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PCXDataLayer;

namespace PCXLibrary.POI
{
    /// <summary>
    /// The known POI databases (stores): the store of the system (PCX preferences) and the stores added
    /// for the user. Every store is a folder with the POI data, read and written through the data layer;
    /// its content is held as a KnownPLC. A store name of "" means the active store.
    /// </summary>
    public class KnownDBHandler
    {
        /// <summary>
        /// A store has been changed by an action (store, update, delete)
        /// </summary>
        public event EventHandler<dbReload> PoiDBUpdated;

        /// <summary>
        /// The store used when no store is named
        /// </summary>
        public string activeStore { get; set; }

        private readonly InfraProcessing pcxDL;
        private readonly List<DBInfo> Stores = new List<DBInfo>();
        private readonly Dictionary<string, KnownPLC> StoreContent = new Dictionary<string, KnownPLC>();

        /// <param name="PcxPoiDB">folder of the system store (may be empty)</param>
        /// <param name="UserPoiDB">folder of the store of the user (may be empty)</param>
        /// <param name="UserName">the user</param>
        /// <param name="ForceLogin">login is forced</param>
        /// <param name="pdl">the data layer</param>
        public KnownDBHandler(string PcxPoiDB, string UserPoiDB, string UserName, bool ForceLogin, InfraProcessing pdl)
        {
            pcxDL = pdl;
            if (!string.IsNullOrEmpty(PcxPoiDB))
            {
                // The system store becomes active, but a non-empty user store loaded next takes
                // its place.
                activeStore = LoadStore(new DBInfo(PcxPoiDB, "protected"));
            }
            AddPOIStore(UserPoiDB, UserName);
        }

        /// <summary>
        /// Adds (or reloads) a store of the user; it becomes the active store
        /// </summary>
        public void AddPOIStore(string PoiDB, string UserName)
        {
            if (!string.IsNullOrEmpty(PoiDB))
            {
                // Any user store for "_PCX" is protected. Every other user store is open.
                activeStore = LoadStore(new DBInfo(PoiDB, UserName == "_PCX" ? "protected" : "open"));   // _PCX: the system preferences' store
            }
        }

        public List<DBInfo> DBStores()
        {
            // A copy of the list, so callers cannot add or remove stores. The DBInfo objects
            // themselves are shared.
            return new List<DBInfo>(Stores);
        }

        /// <summary>
        /// The names of the stores that can be used
        /// </summary>
        public List<string> DBNames()
        {
            // Stores whose status holds an error are left out.
            return (from DBInfo info in Stores where info.IsValid() select info.Name).ToList();
        }

        /// <summary>
        /// Open: everybody may write; protected: everybody except Anonymous
        /// </summary>
        public bool AllowStore(string store, string user)
        {
            DBInfo info = GetInfo(store);
            if (info == null || !info.IsValid())
                return false;
            if (info.Status.CompareTo("open") == 0)
                return true;
            // A null user is refused. "Anonymous" is matched in any case.
            return info.Status.CompareTo("protected") == 0 && user != null && user.ToUpper().CompareTo("ANONYMOUS") != 0;
        }

        /// <summary>
        /// Selects all entries of the store
        /// </summary>
        /// <returns>the descriptions of all entries</returns>
        public List<string> getAllIds(string store)
        {
            KnownPLC plc = GetContent(store);
            if (plc == null)
                return new List<string>();
            // Resets the selection to all entries before reading the keys.
            plc.GeometryFilter("ALLIDS");
            return plc.GetAllKeys();
        }

        /// <summary>
        /// The entries of the given geometry type out of the current selection of the store
        /// (all its entries, or those of the last filter)
        /// </summary>
        public List<string> SetGeometryQuery(string pcxType, string store)
        {
            KnownPLC plc = GetContent(store);
            if (plc == null)
                return new List<string>();
            plc.GeometryFilterOnSelection(pcxType);
            return plc.GetSelectedKeys();
        }

        /// <summary>
        /// The entries of the given geometry type that meet every query
        /// </summary>
        public List<string> SetFilterQuery(List<QueryModel> queries, string pcxType, string store)
        {
            KnownPLC plc = GetContent(store);
            if (plc == null)
                return new List<string>();
            // The query filter runs first. The geometry filter then works on its result.
            plc.PoiMultiFilter(queries);
            plc.GeometryFilterOnSelection(pcxType);
            return plc.GetSelectedKeys();
        }

        public List<string> AllProjects(string store)
        {
            KnownPLC plc = GetContent(store);
            return (plc == null) ? new List<string>() : plc.GetProjects();
        }

        public List<string> AllOriginators(string store)
        {
            KnownPLC plc = GetContent(store);
            return (plc == null) ? new List<string>() : plc.GetOriginators();
        }

        /// <summary>
        /// The entry with this description in the current selection of the store
        /// </summary>
        public PoiFeature GetFeature(string description, string store)
        {
            KnownPLC plc = GetContent(store);
            return (plc == null) ? null : plc.ItemToFeature(description);
        }

        /// <returns>true when no entry of the store has this description</returns>
        public bool CheckFeatureID(string description, string store)
        {
            KnownPLC plc = GetContent(store);
            // A store that cannot be found counts as having no entry with this description.
            return (plc == null) ? true : plc.CheckUnique(description);
        }

        /// <summary>
        /// Stores, updates or deletes the feature in the store and reloads the store
        /// </summary>
        public void DoAction(PoiAction action, PoiFeature feature, string store)
        {
            DBInfo info = GetInfo(store);
            // A null action, or an unknown or failed store, writes nothing and raises no event. A
            // null feature throws at Merge.
            if (action == null || info == null || !info.IsValid())
                return;

            string cud;
            switch (action.Action)
            {
                case PoiAction.ActionType.create:
                    cud = "CREATE";
                    break;
                case PoiAction.ActionType.update:
                    cud = "UPDATE";
                    break;
                case PoiAction.ActionType.delete:
                    cud = "DELETE";
                    break;
                default:
                    return;
            }

            dbReload reload = new dbReload();
            reload.dbName = info.Name;
            // new Uri throws UriFormatException for a relative path. Unlike LoadStore, this call
            // is not guarded.
            reload.changed = pcxDL.CUDpoiFeature(new Uri(info.StorePath), cud, feature.Merge());
            if (reload.changed)
            {
                // Reloading rebuilds the content and resets its selection to all entries.
                LoadStore(info);
                if (PoiDBUpdated != null)
                    PoiDBUpdated(this, reload);
            }
        }

        /// <summary>
        /// Reads the content of the store; a store that can't be read gets an error status
        /// </summary>
        /// <returns>the store name</returns>
        private string LoadStore(DBInfo info)
        {
            // Stores are keyed by folder name only. A store with the same name from another
            // directory replaces the earlier one.
            Stores.RemoveAll(node => node.Name.CompareTo(info.Name) == 0);
            StoreContent.Remove(info.Name);
            // Added even when reading fails. It then shows in DBStores with an error status but
            // not in DBNames.
            Stores.Add(info);
            try
            {
                XElement plcs = XElement.Parse(pcxDL.CollectPoiData(new Uri(info.StorePath)));
                // The data layer can answer with an error element. Its XML is kept as the status
                // so IsValid can reject the store.
                if (plcs.Name.LocalName.CompareTo("error") == 0)
                {
                    info.Status = plcs.ToString();
                }
                else
                {
                    KnownPLC plc = new KnownPLC(plcs.ToString());
                    plc.GeometryFilter("ALLIDS");
                    StoreContent.Add(info.Name, plc);
                }
            }
            catch (Exception ex)
            {
                // Uses the same error form so IsValid rejects the store.
                info.Status = string.Format("<error>{0}: {1}</error>", info.Name, ex.Message);
            }
            // The name is returned even on failure, so the active store can have no content.
            // Queries on it then return empty lists.
            return info.Name;
        }

        private DBInfo GetInfo(string store)
        {
            // An empty or null name means the active store, which is null until some store has
            // been loaded.
            string name = string.IsNullOrEmpty(store) ? activeStore : store;
            return Stores.FirstOrDefault(node => node.Name.CompareTo(name) == 0);
        }

        private KnownPLC GetContent(string store)
        {
            string name = string.IsNullOrEmpty(store) ? activeStore : store;
            KnownPLC plc = null;
            if (name != null)
                StoreContent.TryGetValue(name, out plc);
            return plc;
        }
    }

    /// <summary>
    /// A POI store: its name (the folder), the directory holding it and its status
    /// ("open", "protected" or an error text)
    /// </summary>
    public class DBInfo
    {
        public string Name { get; private set; }
        public string Directory { get; private set; }
        public string Status { get; internal set; }

        internal readonly string StorePath;

        public DBInfo(string storePath, string status)
        {
            StorePath = storePath;
            Status = status;
            // Trailing separators are trimmed first. Example: "/data/poi/" gives Name "poi" and
            // Directory "/data".
            string path = storePath.TrimEnd('\\', '/');
            int separator = path.LastIndexOfAny(new char[] { '\\', '/' });
            Name = path.Substring(separator + 1);
            // A path with no separator, or with its only separator at index 0, gets an empty
            // Directory.
            Directory = (separator > 0) ? path.Substring(0, separator) : string.Empty;
        }

        public bool IsValid()
        {
            return !Status.Contains("<error>");
        }
    }

    /// <summary>
    /// A store has to be shown again
    /// </summary>
    public class dbReload : EventArgs
    {
        public bool changed { get; set; }
        public string dbName { get; set; }
    }
}
