/*
 * Holds a set of points of interest parsed from XML and lets callers filter them and look them up
 * by description. Each point is split into a metadata part and a PCX geometry part. KnownPLC
 * builds PoiFeature objects from plc elements; each filter call then rebuilds a description-to-id
 * map that ItemToFeature, SelectedKeys and the geometric sub-filter read, so a filter must run
 * before those lookups. PoiMeta parses, stores and writes back the metadata and answers
 * single-field queries, PoiGeometry wraps the feature element, and PoiFeature.Merge joins the two
 * into one plc element. PoiAction, DBEvent, DBfilter and CUDpoiMeta carry action flags, event data
 * and editable metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PCXLibrary.POI
{
    /// <summary>
    /// Selection state lives in two maps keyed by description: _selectedItems from the last single
    /// or multi filter, and _GeometricSelectedItems, which narrows that selection further by
    /// geometry type.
    /// </summary>
    public class KnownPLC
    {
        public readonly List<PoiFeature> PoiFeatures;

        public readonly bool DBpresent;

        /// <summary>
        /// Maps description to id; when features share a description, only the id of the last one
        /// filtered is kept.
        /// </summary>
        Dictionary<string, string> _selectedItems;
        Dictionary<string, string> _GeometricSelectedItems;

        /// <summary>
        /// Holds the value of the last single filter or geometry sub-filter, whatever attribute
        /// that filter was on.
        /// </summary>
        private string LastUsedGeometricFilter = string.Empty;
        public KnownPLC(string POIdataInXml)
        {
          PoiFeatures = new List<PoiFeature>();

          // Each direct plc child of the root must hold an id and a PCXFeature element; if either
          // is absent, the constructor throws.
          XElement Asuite = XElement.Parse(POIdataInXml);

          IEnumerable<XElement> FeaturesWithInfo = Asuite.Elements("plc");

          foreach (var descr in FeaturesWithInfo)
          {
            //Injecting the featureId into the feature. Otherwise there is a separate and detached ID.
            XElement iOldFeature = new XElement(descr);

            XElement feature = iOldFeature.Element("PCXFeature");

            // The id is added as the first child pcxID of the feature, where PoiGeometry later
            // reads it back as GeoFeatureID and as the featureID of ToInputFeature.
            feature.AddFirst(new XElement("pcxID",descr.Element("id").Value));
            
            // Removing the element leaves the copy holding only metadata for PoiMeta to parse,
            // while the now detached element still held in feature goes to PoiGeometry.
            iOldFeature.Element("PCXFeature").Remove();

            PoiFeatures.Add(new PoiFeature(feature, iOldFeature));
          }
        }
        /// <summary>
        /// Turns a description in the current selection into its id, then into the first feature
        /// with that id. A description not in the selection, or a call made before any filter has
        /// run, ends in the catch and yields null.
        /// </summary>
        public PoiFeature ItemToFeature(string item)
        {
            PoiFeature rtn = null;
            string rtnID = null;

            try
            {
                rtnID = _selectedItems[item]; 
            }
            catch
            {
                rtnID = string.Empty;
            }
           
            if (!string.IsNullOrEmpty(rtnID))
            {
                // The id comparison is exact and case-sensitive; if several features share the id,
                // the first in load order is returned.
                var aa = from PoiFeature node in PoiFeatures
                         where node.FeatureMeta.id.CompareTo(rtnID) == 0
                         select node;
         
                if (aa.Count() > 0)
                {
                    rtn = aa.ElementAt(0);
          
                }
                return rtn;
            }

            return rtn;
        }

        public List<string> GetProjects()
        { 
          List<string> proj = new List<string>();

          // Features whose metadata has no project element add a null entry to the result.
          proj = (from PoiFeature node in PoiFeatures
                select node.FeatureMeta.project).Distinct().ToList();

          return proj;
        }

        public List<string> GetOriginators()
        {
          List<string> proj = new List<string>();

          // Features whose metadata has no originator element add a null entry to the result.
          proj = (from PoiFeature node in PoiFeatures
                  select node.FeatureMeta.originator).Distinct().ToList();


          return proj;
        }
        /// <summary>
        /// Check if the label contains a description already known in the current POI list
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public bool CheckUnique(string description)
        {
          // Returns true only when no loaded description equals the given one ignoring case, so
          // "Buoy" is not unique if "BUOY" is already loaded.
          if ((from PoiFeature node in PoiFeatures
                where node.FeatureMeta.description.ToUpper().CompareTo(description.ToUpper())==0
                select true).Count() <= 0)
          {
            return true;
          }

          return false;
        }

        public string LastUsedGeometry()
        {
            return LastUsedGeometricFilter;
        }

        public void GeometryFilter(string query)
        {
            // Replaces the whole selection with the features of the given geometry type, or with
            // all described features for ALLIDS.
            QueryModel aa = new QueryModel(QueryModel.field.geom, query);
            PoiSingleFilter (aa);
        }

        /// <summary>
        /// Narrows the current selection rather than the full list, so PoiSingleFilter or
        /// PoiMultiFilter must have run first. A null query leaves both the geometric selection and
        /// LastUsedGeometricFilter as they were.
        /// </summary>
        public void GeometryFilterOnSelection(string query)
        {
            if (query != null)
            {

                // Rebuilt on every call, so the result depends only on this query and the current
                // selection.
                _GeometricSelectedItems = new Dictionary<string, string>();

                this.LastUsedGeometricFilter = query;
                foreach (string key in SelectedKeys())
                {
                    PoiFeature node = ItemToFeature(key);
                    // Each key comes from _selectedItems, so it resolves through ItemToFeature
                    // back to the id it was stored with.
                    if (node.FeatureGeo.GeoFeatureType.ToUpper().CompareTo(query.ToUpper()) == 0)
                        _GeometricSelectedItems.Add(node.FeatureMeta.description, node.FeatureMeta.id);
                }
            }
        }


        public void PoiSingleFilter(QueryModel qm)
        {
            // Always starts from the full feature list, and records qm.Waarde as the last filter
            // even when the attribute is not geom.
            IEnumerable<PoiFeature> filterdItems = FilterPoi(PoiFeatures, qm);

            LastUsedGeometricFilter = qm.Waarde;

            _selectedItems = new Dictionary<string, string>();
            foreach (PoiFeature node in filterdItems)
                _selectedItems[node.FeatureMeta.description] = node.FeatureMeta.id;
        }

        public void PoiMultiFilter(List<QueryModel> qms)
        {
            _selectedItems = new Dictionary<string, string>();

            var selection = from PoiFeature node in PoiFeatures
                            select node;

            // Each query is applied to the result of the one before, so a feature must satisfy
            // every query, and an empty list selects all features. This path changes neither
            // LastUsedGeometricFilter nor the geometric selection.
            foreach (QueryModel qm in qms)
            {
                selection = FilterPoi(selection, qm);
            }
            foreach (PoiFeature node in selection)
                _selectedItems[node.FeatureMeta.description] = node.FeatureMeta.id;



        }
        /// <summary>
        /// Returns every description in load order, duplicates and nulls included, whatever filter
        /// is active.
        /// </summary>
        public List<string> GetAllKeys()
        {
          var items = new List<string>();

          foreach (PoiFeature node in PoiFeatures)
          {
            items.Add(node.FeatureMeta.description);
          }
          return items;
        }

        public List<string> GetSelectedKeys()
        {
            List<string> items = new List<string>();

            // Only the geometric sub-selection is returned. After a plain filter with no
            // GeometryFilterOnSelection, or when that call matched nothing, the list is empty.
            if (_GeometricSelectedItems != null && _GeometricSelectedItems.Count > 0)
            {
                items = _GeometricSelectedItems.Keys.ToList();
            }
          return items;
        }
        private List<string> SelectedKeys()
        {
            List<string> items = new List<string>();

            // Throws if no filter has run yet, since _selectedItems is then null.
            if (_selectedItems.Count > 0)
                items = _selectedItems.Keys.ToList();
          return items;
        }


        private IEnumerable<PoiFeature> FilterPoi(IEnumerable<PoiFeature> ListWithPois, QueryModel qm)
        {
            // A new list is built on each call, so the chained calls in PoiMultiFilter are
            // evaluated at once, one step at a time.
            List<PoiFeature> selection = new List<PoiFeature>();

            QueryModel.field atr = qm.Attribute;
            // switch on whatever is to filter on.

            if (atr == QueryModel.field.geom)
            {
                string key = qm.Waarde;

                // ALLIDS, in any letter case, means every feature with a non-empty description,
                // whatever its geometry type.
                if (key.ToUpper().CompareTo("ALLIDS") == 0)
                {
                    foreach (PoiFeature node in ListWithPois)
                    {
                        if (!string.IsNullOrEmpty(node.FeatureMeta.description))
                            selection.Add(node);
                    }
                }
                else
                foreach (PoiFeature node in ListWithPois)
                {
                    // Features with no pcxType compare as "not defined", so a query for that text
                    // selects them.
                    if (node.FeatureGeo.GeoFeatureType.ToUpper().CompareTo(key.ToUpper()) == 0)
                        selection.Add(node);
                }

            }
            else
            foreach (PoiFeature node in ListWithPois)
            {
                // Every other attribute is handed to PoiMeta.Query as a single equality test that
                // ignores case.
                if(node.FeatureMeta.Query(qm))
                {
                    selection.Add(node);
                }
            }

            return selection;

        }



    }

    /// <summary>
    /// Defines the action for this poi.
    /// </summary>
    public class PoiAction
    {
        public readonly ActionType Action;

        List<PoiAction> _actions;
        /// <summary>
        /// The setter ignores its value; the list is filled only by the int constructor and is null
        /// after the ActionType constructor.
        /// </summary>
        public List<PoiAction> Actions
        {
            get { return _actions; }
            set { }
        }

        public string label { get; set; }
        public string ID { get; set; }

        /// <summary>
        /// CREATE - not defined yet
        /// FILTER - defined by DBFilter already
        /// UPDATE - defined by DBFilter already
        /// DELETE - defined by DBFilter already
        /// </summary>
        public DBfilter DBquery { get; set; }

        public enum ActionType
        {
            filter, //this one is the combination of filter and read
            create,
            read,//not used
            update,
            delete
        }

        public PoiAction(ActionType action)
        {
            Action = action;
        }

        /// <summary>
        /// Reads the low four bits of a flag word: 1 create, 2 filter, 4 update, 8 delete, added in
        /// that order. For example, 0x0B (binary 1011) yields create, filter and delete. A word
        /// outside 0 to 255 gives an empty list, and higher bits inside that range are ignored.
        /// </summary>
        public PoiAction(int actionWord)
        {
            _actions = new List<PoiAction>();

            if ((actionWord >= 0) && (actionWord <= 0x00FF))
            {
                if ((0x0001 & actionWord) != 0)
                {
                    PoiAction crea = new PoiAction(ActionType.create);
                    crea.label = "Store point";
                    // The ID is the label's hash code as text, so within one running process each
                    // action kind gets an ID tied to its label.
                    crea.ID = crea.label.GetHashCode().ToString();
                    _actions.Add(crea);
                }
                if ((0x0002 & actionWord) != 0)
                {
                    PoiAction filt = new PoiAction(ActionType.filter);
                    filt.label = "view entries DB";
                    filt.ID = filt.label.GetHashCode().ToString();
                    _actions.Add(filt);
                }
                if ((0x0004 & actionWord) != 0)
                {
                    PoiAction upd = new PoiAction(ActionType.update);
                    upd.label = "update selected entry";
                    upd.ID = upd.label.GetHashCode().ToString();
                    _actions.Add(upd);
                }
                if ((0x0008 & actionWord) != 0)
                {
                    PoiAction del = new PoiAction(ActionType.delete);
                    del.label = "delete selected entry";
                    del.ID = del.label.GetHashCode().ToString();
                    _actions.Add(del);
                }
            }

        }
    }
  

    /// <summary>
    /// This is intended for the DBconsumer. Now in the form of a string design
    /// </summary>
    public class DBfilter
    {
        public string fid { get; set; }

        /// <summary>
        /// - DB storagename
        /// - featuretype
        /// </summary>
        public string query { get; set; }

        /// <summary>
        /// Like "GeoText"
        /// </summary>
        public string description { get; set; }

     
    }

    /// <summary>
    /// Carries an action request for a storage consumer: the raw flag word, the feature concerned,
    /// the store name and the geometry-type filter, all fixed at construction.
    /// </summary>
    public class DBEvent : EventArgs
    {

        public readonly PoiFeature FeatureToDo;

        public readonly int Action;
        public readonly string FeatureTypeFilter;

        public readonly string StoreName;

        public DBEvent(int actionWord, PoiFeature pf, string DBName, string GeometryFilter)
        {
            this.FeatureToDo = pf;

            this.Action = actionWord;

            this.FeatureTypeFilter = GeometryFilter;

            this.StoreName = DBName;
        }
    }

    /// <summary>
    /// Defined by the PCX implementation this Feature has a Meta part and a Geo part
    /// </summary>
    public class PoiFeature
    {
        public readonly PoiGeometry FeatureGeo;
        public readonly PoiMeta FeatureMeta;

        /// <summary>
        /// Expects the PCXFeature element and the plc metadata element in the form KnownPLC
        /// separates them.
        /// </summary>
        public PoiFeature(XElement Feature, XElement FeatureInfo)
        {

            FeatureGeo = new PoiGeometry(Feature);
            FeatureMeta = new PoiMeta(FeatureInfo);
        }
        public PoiFeature(XElement Feature, PoiMeta FeatureInfo)
        {
            FeatureGeo = new PoiGeometry(Feature);
            FeatureMeta = FeatureInfo;
        }

        public PoiFeature(PoiGeometry Feature, PoiMeta FeatureInfo)
        {
            FeatureGeo = Feature;
            FeatureMeta = FeatureInfo;
        }
        /// <summary>
        /// Shares the source feature's metadata and geometry objects instead of copying them.
        /// </summary>
        public PoiFeature(PoiFeature feature)
        {
            FeatureMeta = feature.FeatureMeta;
            FeatureGeo = feature.FeatureGeo;
        }

        /// <summary>
        /// All present items will be compiled to one structure
        /// </summary>
        /// <returns></returns>
        public XElement Merge()
        {

            XElement doc = new XElement(FeatureMeta.ToXElement());

            // The geometry element is copied, so stripping the pcxID that KnownPLC injected leaves
            // FeatureGeo's own element intact.
            XElement pcxfeature = new XElement(FeatureGeo.pcxFeature);
            if(pcxfeature.Elements("pcxID").Count()>0)
            pcxfeature.Element("pcxID").Remove();

            // The empty feature placeholder from PoiMeta.ToXElement is replaced by the geometry,
            // giving one plc element with the meta fields followed by the PCX feature.
            doc.Element("feature").ReplaceWith(pcxfeature);

            return doc;
        }
    }



    /// <summary>
    /// Contains the contents of the feature element specified as described in pcxPublicationTemplate.xsd schema
    /// </summary>
    public class PoiGeometry
    {
        public readonly XElement pcxFeature;

        public PoiGeometry(XElement PcxFeature)
        {
            pcxFeature = PcxFeature;
        }

        public XElement ToInputFeature()
        {

            // Repackages the geometry as a PCXFeature holding a featureID taken from pcxID,
            // followed by its featureset. Without a pcxID the exception is swallowed and null is
            // returned.
            XElement rtn = null;
            try
            {
                string cp = pcxFeature.Element("pcxID").Value;

                XElement fs = pcxFeature.Element("featureset");

                rtn = new XElement("PCXFeature"
                                   , new XElement("featureID", cp)
                                   , fs);
            }
            catch (Exception) { }

            return rtn;
        }

        public string GeoFeatureType
        {
            get 
            {
                // Falls back to "not defined" when there is no pcxType child; the setter discards
                // its value.
                string rtname= string.Empty; 
                try
                {
                    rtname = pcxFeature.Element("pcxType").Value;
                }
                catch
                {
                    rtname = "not defined";
                }
                return rtname;
            }
             set { }
        }

        public string GeoFeatureID
        {
            get
            {
                // Falls back to "not defined" when there is no pcxID child; the setter discards
                // its value.
                string id = string.Empty;
                try
                {
                    id = pcxFeature.Element("pcxID").Value;
                }
                catch
                {
                    id = "not defined";
                }
                return id;
            }
            set { }
        }

        

    }
    /// <summary>
    /// The contents of the meta element specified as described in schemadefinition
    /// extended by:
    /// Id, label and description
    /// </summary>
    public class PoiMeta
    {
        public readonly string id;
        public readonly string datetime;
        public readonly string module;
        public readonly string source;
        public readonly string originator;
        public readonly string description;
        public readonly string label;
        public readonly string project;
        public readonly string status;

        public PoiMeta(XElement metaInfo)
        {
            // Fills fields from child elements by full name, so namespaced children do not match,
            // absent ones leave their field null, and a repeated element keeps its last value.
            foreach (XElement a in metaInfo.Elements())
            {

                switch (a.Name.ToString())
                {
                    case "id":
                        id = a.Value;
                        break;
                    case "createdate":
                        datetime = a.Value;
                        break;
                    case "module":
                        module = a.Value;
                        break;
                    case "source":
                        source = a.Value;
                        break;
                    case "originator":
                        originator = a.Value;
                        break;
                    case "description":
                        description = a.Value;
                        break;
                    case "label":
                        label = a.Value;
                        break;
                    case "project":
                        project = a.Value;
                        break;
                    case "status":
                        status = a.Value;
                        break;

                    default:
                        break;
                }
            }

        }
        /// <summary>
        /// Normalises its inputs. An empty ID becomes POIM_ plus the current UTC tick count, and
        /// null values become empty strings, except module, which stays null, and project, which
        /// becomes _blank_.
        /// </summary>
        public PoiMeta(string ID, string CreateDate, string Module, string Source, string Originator, string Description, string Label, string Project, string Status)
        {
            this.id = ID;


            if (ID == null || ID.Length == 0)
            {
                this.id = string.Format("POIM_{0}", DateTime.UtcNow.Ticks);
            }


            if (!string.IsNullOrEmpty(CreateDate))
            {
                // CreateDate is parsed with the current culture, and if it carries no time zone it
                // is read as local time before conversion to UTC; text that cannot be parsed
                // throws.
                DateTime dt = Convert.ToDateTime(CreateDate);
                dt = dt.ToUniversalTime();
                // T and Z are written as literal text, so the stored value is in UTC, cut to whole
                // seconds.
                this.datetime = dt.ToString("yyyy-MM-ddTHH:mm:ssZ");
            }
            else
            {
                this.datetime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            }
            this.module = Module;

            this.source = Source;
            if (Source == null)
                this.source = string.Empty;


            this.originator = Originator;
            if (Originator == null)
                this.originator = string.Empty;


            this.description = Description;
            if (Description == null)
                this.description = string.Empty;


            this.label = Label;
            if (Label == null)
                this.label = string.Empty;


            this.project = Project;
            // Only null becomes _blank_; an empty project string is kept as given.
            if (Project == null)
                this.project = "_blank_";


            this.status = Status;
            if (Status == null)
                this.status = string.Empty;

        }

        /// <summary>
        /// Formatting All meta data into standard PLC element. and the feature element hook
        /// </summary>
        /// <returns></returns>
        public XElement ToXElement()
        {
            // The empty feature child is a placeholder that PoiFeature.Merge replaces with the
            // geometry.
            return new XElement("plc"
                                , new XElement("id", id)
                                , new XElement("createdate", datetime)
                                , new XElement("module", module)
                                , new XElement("source", source)
                                , new XElement("originator", originator)
                                , new XElement("description", description)
                                , new XElement("label", label)
                                , new XElement("project", project)
                                , new XElement("status", status)
                                , new XElement("feature"));
        }



        public bool Query(QueryModel qm)
        {
            bool ovp = false;
            // Tests equality on the one field the query names, ignoring case. geom has no case
            // here and always gives false, and a field left null by the XML constructor throws.
            switch (qm.Attribute)
            {
                case QueryModel.field.stat:
                    if (status.ToUpper().CompareTo(qm.Waarde.ToUpper()) == 0) ovp = true;
                    break;

                case QueryModel.field.lbl:
                     if (label.ToUpper().CompareTo(qm.Waarde.ToUpper()) == 0) ovp = true;
                    break;

                case QueryModel.field.src:
                    if (source.ToUpper().CompareTo(qm.Waarde.ToUpper()) == 0) ovp = true;
                    break;

                case QueryModel.field.orig:
                    if (originator.ToUpper().CompareTo(qm.Waarde.ToUpper()) == 0) ovp = true;
                    break;

                case QueryModel.field.proj:
                     if (project.ToUpper().CompareTo(qm.Waarde.ToUpper()) == 0) ovp = true;
                    break;

                case QueryModel.field.descr:
                    if (description.ToUpper().CompareTo(qm.Waarde.ToUpper()) == 0) ovp = true;
                    break;

            }
            return ovp;
        }
    }

    /// <summary>
    /// Here the Attributes are listed that relate to PLC type POI
    /// </summary>
    public class CUDpoiMeta
    {
        public string id { get; set; }
        public string datetime { get; set; }
        public string module { get; set; }
        public string source { get; set; }
        public string originator { get; set; }
        public string description { get; set; }
        public string label { get; set; }
        public string project { get; set; }
        public string status { get; set; }
        /// <summary>
        /// empty constructor
        /// </summary>
        public CUDpoiMeta()
        {
        }
        /// <summary>
        /// Copies each metadata value and puts _blank_ in place of a null or empty project.
        /// </summary>
        public CUDpoiMeta(PoiFeature ft)
        {
            id = ft.FeatureMeta.id;
            datetime = ft.FeatureMeta.datetime;
            module = ft.FeatureMeta.module;
            source = ft.FeatureMeta.source;
            originator = ft.FeatureMeta.originator;
            description = ft.FeatureMeta.description;
            label = ft.FeatureMeta.label;
            project = ft.FeatureMeta.project;
            if (string.IsNullOrEmpty(project)) project = "_blank_";
            status = ft.FeatureMeta.status;
        }

        /// <summary>
        /// Goes through PoiMeta's normalising constructor, so an empty id gets a new POIM_ id and
        /// datetime is parsed again and reformatted in UTC. This call also writes _blank_ into this
        /// object's empty project.
        /// </summary>
        public PoiMeta CastToMeta()
        {
          if (string.IsNullOrEmpty(project)) project = "_blank_";
            return new PoiMeta(id, datetime, module, source, originator, description, label, project, status);
        }
    }


    /// <summary>
    /// Pairs a metadata field, or geom, with a value; FilterPoi and PoiMeta.Query match Waarde
    /// while ignoring case.
    /// </summary>
    public class QueryModel
    {

        public readonly field Attribute;
        public readonly string Waarde;

        public QueryModel(field attrib, string val)
        {
            Attribute = attrib;
            Waarde = val;
        }

        public enum field
        {
            stat,
            src,
            lbl,
            orig,
            proj,
            descr,
            geom
        }
    }

}
