/*
 * A WPF control for storing, updating, deleting or filtering POI features in a set of known POI
 * databases, all through one KnownDBHandler. The host calls InitializePOI (and optionally AddStore
 * and SetPrefs) and then ShowPLCData with a DBEvent. ShowPLCData configures the buttons through
 * ActionList and fills the geometry panel, the metadata panel, the project and originator boxes
 * and the POI list. Choosing a database rebuilds the privilege list in status, which has the same
 * order as the database combo box, so selectedStatus indexes both. Each action button builds a
 * PoiFeature from the current geometry and bound metadata, passes it to KnownStore.DoAction, and
 * Close reports the outcome through EHDBchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PCXLibrary.POI;
using PCXLibrary;

namespace PCTrans.Base
{
	// ------------------------------------- for staging in the xaml in hierarchical order

		public class PLCControls
		{
			/// <summary>
			/// Heading shown above one group of geometry controls; setFeatureControl prefixes it
			/// with "new" or "selected" and appends the geometry's feature type.
			/// </summary>
			public string label { get; set; }
			/// <summary>
			/// Controls produced by FeatureControl.getFeatureControls for a single geometry.
			/// </summary>
			public List<UserControl> geometryControl { get; set; }
		}

	/// <summary>
	/// Interaction logic for PLCDataBase.xaml
	/// </summary>
	public partial class PLCDataBase : UserControl
	{
		/// <summary>
		/// Passed to every FeatureControl; stays null until SetPrefs is called.
		/// </summary>
		private Defaults AccuracySettings;
		/// <summary>
		/// Created by InitializePOI; FillpoiList, FillProjectBox and the button handlers
		/// dereference it without a check, so InitializePOI has to run before ShowPLCData.
		/// </summary>
		private KnownDBHandler KnownStore;
		private List<string> SelectedPLCdata1;
		/// <summary>
		/// Actions of the current mode; CheckButtons and ActiveAction both iterate it, so
		/// ActionList must be set before either runs.
		/// </summary>
		private List<PoiAction> ActiveModes;
		private PoiFeature NewFeature;
		/// <summary>
		/// One entry per valid database, in the order StoreNames feeds the combo box, so a combo
		/// index is also an index here.
		/// </summary>
		private List<PrivNameWarn> status;

		public class PrivNameWarn{
			public string DBname { get; set; }
			public bool WritePriv { get; set; }
			public string warning { get; set; }
		}

		/// <summary>
		/// Index of the active database in status, or -1 when FillStatus found no match.
		/// </summary>
		private int selectedStatus;
		private int Action2Do;
		/// <summary>
		/// Starts as "Administrator" after InitializePOI and is replaced by AddStore; CheckPriv and
		/// the "_PCX" originator rule read it.
		/// </summary>
		private string ActiveUser = string.Empty;
        private string featureType = string.Empty;

		/// <summary>
		/// Metadata bound as DataContext of stkpnlMetaInfo; UpdateFeatureInfo casts it back into
		/// the feature that gets saved.
		/// </summary>
		private CUDpoiMeta poiFeatureInControl;
		/// <summary>
		/// Geometry of the incoming feature (DBEvent.FeatureToDo) that store and update write.
		/// </summary>
		private PoiGeometry pcxFeatureInControl;
		/// <summary>
		/// Geometry of the POI picked in the list, shown beside the new one for comparison.
		/// </summary>
		private PoiGeometry pcxFeatureOld;

		/// <summary>
		/// Sent to the host as dbReload.changed when Close runs.
		/// </summary>
		private bool POIUpdated;
		/// <summary>
		/// Set once a list item has been picked; update and delete refuse to run until then.
		/// </summary>
		private bool POIpointSelected;
		/// <summary>
		/// True in create or update mode; only then may picking "_blank_" make the project box
		/// editable.
		/// </summary>
		private bool _NewProject;

		/// <summary>
		/// Number of criteria in the last filter; any non-zero count labels the list as filtered.
		/// </summary>
		private int Filtered;

		public event EventHandler<dbReload> EHDBchanged;
		
		public PLCDataBase()
		{
			InitializeComponent();
			InitializeFields();
			// The database combo's handler is attached on Loaded rather than here.
			this.Loaded += PLCDataBase_Loaded;
		}

		public void InitializePOI(string PoiDbFileName, bool forceLogin, PCXDataLayer.InfraProcessing pcxDl)
		{
			KnownStore = new KnownDBHandler(PoiDbFileName, "", "", forceLogin, pcxDl);
			ActiveUser = "Administrator";
		}

		public void AddStore(string PoiDbFileName, string UserName)
		{
			// Without a handler only the active user changes.
			if (KnownStore != null) {
				KnownStore.AddPOIStore(PoiDbFileName, UserName);
			}
			ActiveUser = UserName;
		}

		public KnownDBHandler GetPoiStoreHandler()
		{
			if (KnownStore != null)
				return KnownStore;
			return null;
		}

		public void SetPrefs(Defaults userSettings)
		{
			AccuracySettings = userSettings;
		}


		/// <summary>
		/// set actionlist in control
		/// </summary>
		public List<PoiAction> ActionList {
			get { return ActiveModes; }
			// Every button is reset to its default state first, so actions left over from an
			// earlier mode do not remain visible.
			set{ ActiveModes = value;
				txtblkNote.Text = string.Empty;
				lbPointsinDB.IsEnabled = true;
				btnStore.Visibility = Visibility.Hidden;
				btnUpdate.Visibility = Visibility.Hidden;
				btnUpdate.IsEnabled = false;
				btnDelete.Visibility = Visibility.Hidden;
				btnDelete.IsEnabled = false;
				btnSearch.Visibility = Visibility.Hidden;
				btnDoneDb.Visibility = Visibility.Visible;
				btnClear.Visibility = Visibility.Visible;
				txtbxOriginator.Visibility = Visibility.Visible;
				cmbbxOriginator.Visibility = Visibility.Hidden;
			    _NewProject = false;
				int releaseWidth = 0; // there are 35 spare pixels per enabled action

				// Each recognised action reveals its button and adds 35 to the top margin of
				// btnDoneDb. For example, create plus delete gives releaseWidth 70, so btnDoneDb
				// moves down by 70 pixels.
				foreach (PoiAction pa in ActiveModes) {
					switch (pa.Action) {
						case PoiAction.ActionType.filter:
							btnSearch.Visibility = Visibility.Visible;
							btnClear.Visibility = Visibility.Visible;
							btnDoneDb.Visibility = Visibility.Visible;
							txtbxOriginator.Visibility = Visibility.Hidden;
							cmbbxOriginator.Visibility = Visibility.Visible;
							releaseWidth += 35;
							break;
						case PoiAction.ActionType.create:
							btnStore.Tag = pa.ID;
							btnStore.Visibility = Visibility.Visible;
							lbPointsinDB.IsEnabled = false;
							releaseWidth += 35;
							// Both create and update allow a new project name to be typed.
							_NewProject = true;
							break;
						case PoiAction.ActionType.update:
							btnUpdate.Visibility = Visibility.Visible;
							btnUpdate.Tag = pa.ID;
							releaseWidth += 35;
							_NewProject = true;
							break;
						case PoiAction.ActionType.delete:
							btnDelete.Visibility = Visibility.Visible;
							btnDelete.Tag = pa.ID;
							releaseWidth += 35;
							break;
					}
				}
				btnDoneDb.Margin = new Thickness( 10, releaseWidth, 10, 10 );
			}
		}

		/// <summary>
		/// actiongroup to do selection poi
		/// </summary>
		/// <param name="Event"></param>
		public void ShowPLCData( DBEvent Event )
		{
			// ActionList is assigned first because the fill methods below reach CheckButtons,
			// which iterates ActiveModes.
			this.ActionList = new PoiAction(Event.Action).Actions;
			featureType = Event.FeatureTypeFilter;
		    NewFeature = Event.FeatureToDo;
			Action2Do = Event.Action;
			switch (Event.Action) {
				case 1://"store":
					this.StorePOI(Event.StoreName);
					break;
				case 2://"filter":
					this.FilterPOI(Event.StoreName);
					break;
				default://"update":
					this.UpdatePOI(Event.StoreName);
					break;
			}
		}

		private void StorePOI(string PoiName = "")
		{
			if (NewFeature != null) {
				poiFeatureInControl = new CUDpoiMeta(NewFeature);
				// A feature whose originator is the "_PCX" placeholder is credited to the active
				// user, unless that user is itself "_PCX".
				if (poiFeatureInControl.originator.CompareTo("_PCX") == 0 && this.ActiveUser.CompareTo("_PCX") != 0) {
					poiFeatureInControl.originator = this.ActiveUser;
				}
				pcxFeatureInControl = NewFeature.FeatureGeo;
				setFeatureControl();
				setPoiMetaControl();

				FillProjectBox();
				FillOriginatorBox();	
				// FillpoiList with a store name also rebuilds status and selects that database
				// row.
				FillpoiList(PoiName);
			}
		}

		private void FilterPOI(string PoiName = "")
		{
			CleanFeatureControl();
			CleanMetaControl();
			FillpoiList(PoiName);
			FillProjectBox();
			FillOriginatorBox();
			// In filter mode the project box is read-only, so only existing projects can be
			// chosen.
			cmbbxProject.IsEditable = false;
			cmbbxProject.IsReadOnly = true;
		}

		private void UpdatePOI(string PoiName = "")
		{
			if (NewFeature != null) {
				poiFeatureInControl = new CUDpoiMeta(NewFeature);
				if (poiFeatureInControl.originator.CompareTo("_PCX") == 0 && this.ActiveUser.CompareTo("_PCX") != 0) {
					poiFeatureInControl.originator = this.ActiveUser;
				}
				pcxFeatureInControl = NewFeature.FeatureGeo;
				txtblkNote.Text = "Select point in POI list to be updated with new Geometric";
				setFeatureControl();
				setPoiMetaControl();

				FillProjectBox();
				FillOriginatorBox();
				FillpoiList(PoiName);
			}
		}


		private void PLCDataBase_Loaded(object sender, RoutedEventArgs e)
		{
			// Removing the handler before adding it keeps exactly one subscription even if Loaded
			// fires more than once.
			cmbxpoidbs.SelectionChanged -= poidbs_SelectionChanged; // this is to avoid double eventfeed
			cmbxpoidbs.SelectionChanged += poidbs_SelectionChanged;
		}

		private void FillpoiList(string storeName = "")
		{
			// A non-empty name rebuilds the database list and switches the active store. An empty
			// name only refreshes the list for the store already active.
			if (storeName.Length > 0) {
				SelectedPLCdata1 = new List<string>();
				SetDataBaseRow(storeName);

			    KnownStore.activeStore = storeName;
				KnownStore.getAllIds(storeName);
			}
            // The list comes from SetGeometryQuery for the feature type filter and replaces any
            // earlier value of SelectedPLCdata1.
            SelectedPLCdata1 = KnownStore.SetGeometryQuery(featureType, "");
			lbPointsinDB.ItemsSource = SelectedPLCdata1;
			// Clearing the selection keeps a previously picked item from staying highlighted in
			// the new list.
			lbPointsinDB.SelectedIndex = -1;
		}

		private void InitializeFields()
		{
			List<string> Sources = new List<string>();
			Sources.Add("manually");
			Sources.Add("calculated");
			cmbbxSource.ItemsSource = Sources;
			List<string> statusi = new List<string>();
			statusi.Add("draft");
			statusi.Add("fixed");
			cmbbxStatus.ItemsSource = statusi;
		}

		private void SetDataBaseRow(string StoreToUse)
		{
			int selectedIndex = -1;
			// A null store name becomes "", which matches no database, so selectedIndex stays -1.
			string StoreToSelect = (StoreToUse == null)?"":StoreToUse;

			if (KnownStore != null) {
				selectedIndex = FillStatus(StoreToSelect);
			}
			SetHeaderFields(selectedIndex);
			// Stored before CheckButtons, which reads it to look up write privilege.
			selectedStatus = selectedIndex;
			CheckButtons();
		}

		private int FillStatus(string StoreToUse)
		{
			int selectedIndex = -1;
			status = new List<PrivNameWarn>();
			int i = 0;
			// Invalid databases are skipped without advancing i, so i counts only listed entries.
			// With A invalid and B, C valid, asking for "C" returns 1.
			foreach (DBInfo dbi in KnownStore.DBStores()) {
				if ( dbi.IsValid() ) {
					PrivNameWarn pnw = new PrivNameWarn() {
                        DBname = dbi.Name, 
						WritePriv = CheckPriv(dbi.Status)
					};
					pnw.warning = (pnw.WritePriv) ? "" : string.Format("You have no write privilege for DB: {0}", dbi.Name);
					status.Add(pnw);
                    
					// The comparison is case-sensitive; if two databases share a name, the later
					// one wins.
					if (pnw.DBname.CompareTo(StoreToUse) == 0) {
						selectedIndex = i;
					}
					++i;
				}
			}
			return selectedIndex;
		}

		/// <summary>
		/// "open" is always writable; "protected" is writable for any user except ANONYMOUS
		/// (case-insensitive); any other status grants no write access.
		/// </summary>
		private bool CheckPriv(string Status)
		{
			bool WritePriv = false;
			if (Status.CompareTo("open") == 0) {
				WritePriv = true;
			}
			if (Status.CompareTo("protected") == 0 && ActiveUser.ToUpper().CompareTo("ANONYMOUS") != 0) {
				WritePriv = true;
			}
			return WritePriv;
		}

		private void SetHeaderFields(int SelectedIndex)
		{
			// The handler is detached while the items and selection change in code; otherwise
			// poidbs_SelectionChanged would call FillpoiList and SetDataBaseRow again in a loop.
			cmbxpoidbs.SelectionChanged -= poidbs_SelectionChanged;
			cmbxpoidbs.ItemsSource = StoreNames();
			// An index out of range leaves the selection as it is after the new ItemsSource.
			if (SelectedIndex >= 0 && SelectedIndex < cmbxpoidbs.Items.Count) {
				cmbxpoidbs.SelectedIndex = SelectedIndex;
			}
			cmbxpoidbs.SelectionChanged += poidbs_SelectionChanged;
			// The active store is taken from what the combo box shows, not from the name passed
			// in.
			KnownStore.activeStore = cmbxpoidbs.SelectedValue.ToString();
			txtblkDBactive.Text = KnownStore.activeStore;
			txtblkuser.Text = ActiveUser;
			// Shows the warning text for the selected database; it is empty when the database is
			// writable.
			SetWarning(SelectedIndex);
		}

		private List<string> StoreNames()
		{
			List<string> l = new List<string>();
			foreach (PrivNameWarn pnw in status) {
				l.Add(pnw.DBname);
			}
			return l;
		}

		private void SetWarning(int ControlledIndex)
		{
			this.txtblkWarning.Text = status.ElementAt(ControlledIndex).warning;
		}

		private void SetContentLabel()
		{
			if (Filtered != 0) {
				this.lblPoilst.Content = string.Format("POI {0} filtered:", this.KnownStore.activeStore );
				return;
			}
			this.lblPoilst.Content = string.Format("POI {0} NOT filtered:", this.KnownStore.activeStore);
		}

		private void setPoiMetaControl()
		{		
			// Clearing the DataContext first forces WPF to rebind even when the same object is
			// assigned again.
			stkpnlMetaInfo.DataContext = null;
			if (poiFeatureInControl == null) {
				poiFeatureInControl = new CUDpoiMeta();
			}
			stkpnlMetaInfo.DataContext = poiFeatureInControl;
		}

		private void setFeatureControl()
		{
			// Builds up to two groups, the new geometry first and then the stored one. SP2
			// therefore shows zero, one or two sections.
			List<PLCControls> l1 = new List<PLCControls>();
			if (pcxFeatureInControl != null) {
				PLCControls geoConSelected = new PLCControls();
				geoConSelected.label = "new POI geometric : " + pcxFeatureInControl.GeoFeatureType;
				geoConSelected.geometryControl = new List<UserControl>();
				foreach (UserControl uc in new PCXModules.FeatureControl(pcxFeatureInControl, AccuracySettings, -1).getFeatureControls()) {
					geoConSelected.geometryControl.Add(uc);
				}
				l1.Add(geoConSelected);
			}
			if (pcxFeatureOld != null) {
				PLCControls geoConFromDB = new PLCControls();
				geoConFromDB.label = "selected POI geometric : " + pcxFeatureOld.GeoFeatureType;
				geoConFromDB.geometryControl = new List<UserControl>();
				foreach (UserControl uc in new PCXModules.FeatureControl(pcxFeatureOld, AccuracySettings, -1).getFeatureControls()) {
					geoConFromDB.geometryControl.Add(uc);
				}
				l1.Add(geoConFromDB);
			}
			SP2.ItemsSource = l1;
		}

		// ---------------------------- controleevents ----------------------------

		private void poidbs_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// A newly chosen database starts unfiltered. FillpoiList switches the store and
			// rebuilds status, and SetDataBaseRow then reselects the row and refreshes the
			// buttons.
			if (e.AddedItems.Count > 0) {
				Filtered = 0;
				FillpoiList((string)(e.AddedItems[0]));
				SetDataBaseRow(this.KnownStore.activeStore);
				SetContentLabel();
				FillProjectBox();
				FillOriginatorBox();
			}
		}

		private void FillProjectBox()
		{
			List<string> pl = new List<string>();
			pl.AddRange(this.KnownStore.AllProjects(""));
			cmbbxProject.ItemsSource = pl;
		}

		private void FillOriginatorBox()
		{
			List<string> ml = new List<string>();
			ml.AddRange(this.KnownStore.AllOriginators(""));
			cmbbxOriginator.ItemsSource = ml;
		}


		/// <summary>
		/// enables the action buttons when the selected DB grants write privilege
		/// </summary>
		private void CheckButtons()
		{
			// All buttons are disabled first and enabled again only for actions present in
			// ActiveModes when the active database is writable.
			btnDelete.IsEnabled = false;
			btnUpdate.IsEnabled = false;
			btnStore.IsEnabled = false;
			bool canWrite = status.ElementAt(this.selectedStatus).WritePriv;
			foreach (PoiAction pa in ActiveModes) {
				switch (pa.Action) {
					case PoiAction.ActionType.create:
						if( canWrite ) btnStore.IsEnabled = true;
						break;
					case PoiAction.ActionType.update:
						if ( canWrite ) btnUpdate.IsEnabled = true;
						break;
					case PoiAction.ActionType.delete:
						if (canWrite) btnDelete.IsEnabled = true;
						break;
				}
			}
		}

		private void FilterPOIList(List<QueryModel> qms)
		{
			CleanFeatureControl();
            // The filter is applied to the active store; FillpoiList then reloads the list through
            // the handler.
            SelectedPLCdata1 = KnownStore.SetFilterQuery(qms, featureType, KnownStore.activeStore);
			FillpoiList();
			cmbbxProject.IsEditable = false;
			cmbbxProject.IsReadOnly = true;
		}

		private void CleanFeatureControl()
		{
			pcxFeatureInControl = null;
			pcxFeatureOld = null;
			this.setFeatureControl();
		}

		private void CleanMetaControl()
		{
			poiFeatureInControl = null;
			lbPointsinDB.SelectedIndex = -1;
			setPoiMetaControl();
		}

		// ----------------- actions to be done -------------
		private void lbPointsinDB_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0) {
				string description = e.AddedItems[0].ToString();
				PoiFeature geo = this.KnownStore.GetFeature(description, KnownStore.activeStore);
					// The stored metadata, including its id, is copied into a fresh CUDpoiMeta,
					// while pcxFeatureInControl keeps the new geometry. UpdateFeatureInfo
					// therefore pairs the new geometry with the picked POI's metadata, which is
					// what update and delete send.
					poiFeatureInControl = new CUDpoiMeta();
					poiFeatureInControl.id = geo.FeatureMeta.id;
					poiFeatureInControl.description = geo.FeatureMeta.description;
					poiFeatureInControl.datetime = geo.FeatureMeta.datetime;
					poiFeatureInControl.source = geo.FeatureMeta.source;
					poiFeatureInControl.status = geo.FeatureMeta.status;
					poiFeatureInControl.label = geo.FeatureMeta.label;
					poiFeatureInControl.project = geo.FeatureMeta.project;
					poiFeatureInControl.module = geo.FeatureMeta.module;
					poiFeatureInControl.originator = geo.FeatureMeta.originator;
					pcxFeatureOld = geo.FeatureGeo;
					setPoiMetaControl();
					setFeatureControl();
					POIpointSelected = true;
					CheckButtons();
			}
		}

		private void cmbbxProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Picking "_blank_" lets the user type a new project name, but only in create or
			// update mode.
			if (e.AddedItems.Count > 0 && (e.AddedItems[0] as string).CompareTo("_blank_") == 0 && _NewProject) {
				this.cmbbxProject.IsEditable = true;
				this.cmbbxProject.IsReadOnly = false;
			}
		}

		private void btnStore_Click(object sender, RoutedEventArgs e)
		{
			PoiFeature poiTC = UpdateFeatureInfo();
			// With an empty description, Yes abandons the store and reports no change; No leaves
			// the control open for editing.
			if (poiTC.FeatureMeta.description.Length == 0) {
				if (MessageBox.Show("POI description needed \n\nDismiss this store action", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
					POIUpdated = false;
					this.Close();
				}
			}
			else {
				// A "_BLANK_" project (case-insensitive) skips the duplicate check. A false result
				// from CheckFeatureID is treated as "this description already exists".
				if (poiTC.FeatureMeta.project.ToUpper().CompareTo("_BLANK_") != 0) {
					if (!KnownStore.CheckFeatureID(poiTC.FeatureMeta.description, "")) {
						if (MessageBox.Show(string.Format("POI with same description allready exists\n\n Override POI: {0}",
																  poiTC.FeatureMeta.description), "Duplicate", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
							PoiAction Action = new PoiAction(PoiAction.ActionType.update);
							// The existing POI is found by a case-insensitive match on its
							// description. Its id is copied into the metadata, and
							// UpdateFeatureInfo is called again so that the update carries that
							// id. Answering No leaves the control open.
							poiFeatureInControl.id = KnownStore.GetFeature(KnownStore.getAllIds("").Find(d => d.ToUpper().CompareTo(poiTC.FeatureMeta.description.ToUpper()) == 0), "").FeatureMeta.id;
							KnownStore.DoAction(Action, UpdateFeatureInfo(), "");
							POIUpdated = true;
							this.Close();
						}
					}
					else {
						// btnStore.Tag holds the create action's ID set in ActionList, so
						// ActiveAction returns that action.
						KnownStore.DoAction(this.ActiveAction(btnStore.Tag), poiTC, "");
						POIUpdated = true;
						this.Close();
					}
				}
				else {
					KnownStore.DoAction(this.ActiveAction(btnStore.Tag), poiTC, "");
					POIUpdated = true;
					this.Close();
				}
			}
		}

		private void btnUpdate_Click(object sender, RoutedEventArgs e)
		{
			if (!POIpointSelected) {
				System.Windows.MessageBox.Show("No item selected in POI list  !");
				return;
			}
			PoiFeature poiTC = UpdateFeatureInfo();
			if (poiTC.FeatureMeta.description.Length == 0) {
				if (MessageBox.Show("POI description needed \n\nDismiss this update action", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
					POIUpdated = false;
					this.Close();
				}
			}
			else {
				PoiAction Action = new PoiAction(PoiAction.ActionType.update);
				KnownStore.DoAction(Action, poiTC, "");
				POIUpdated = true;
				this.Close();
			}
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if (!POIpointSelected) {
				System.Windows.MessageBox.Show("No item selected in POI list  !");
				return;
			}
			if( MessageBox.Show("Are you sure remove this item", "Remove POI", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
				// Deletion uses the metadata of the picked POI; afterwards the panels are cleared
				// but the control is not closed, and POIUpdated stays true for the later Close.
				PoiFeature poiTC = UpdateFeatureInfo();
				PoiAction Action = new PoiAction(PoiAction.ActionType.delete);
				KnownStore.DoAction(Action, poiTC, "");
				POIUpdated = true;
				btnClear_Click(this, e);
			}
		}

		private void btnDoneDb_Click(object sender, RoutedEventArgs e)
		{
			POIUpdated = false;
			this.Close();
		}

		private void btnFilter_Click(object sender, RoutedEventArgs e)
		{
			// Each filled criterion adds one QueryModel and increments filterCt. With status
			// "draft" and label "A", two queries are sent, Filtered becomes 2 and the label reads
			// "filtered".
			List<QueryModel> ql = new List<QueryModel>();
			int filterCt = 0;

			if (this.cmbbxStatus.SelectedIndex > -1) {
				ql.Add(new QueryModel(QueryModel.field.stat, this.cmbbxStatus.Text));
				++filterCt;
			}
			if (this.cmbbxSource.SelectedIndex > -1) {
				ql.Add(new QueryModel(QueryModel.field.src, this.cmbbxSource.Text));
				++filterCt;
			}
			if (this.cmbbxOriginator.SelectedIndex > -1) {
				ql.Add(new QueryModel(QueryModel.field.orig, this.cmbbxOriginator.Text));
				++filterCt;
			}
			if (this.cmbbxProject.SelectedIndex > -1) {
				ql.Add(new QueryModel(QueryModel.field.proj, this.cmbbxProject.Text));
				++filterCt;
			}
			if (!string.IsNullOrEmpty(this.txtbxdescptr.Text)) {
				ql.Add(new QueryModel(QueryModel.field.descr, this.txtbxdescptr.Text));
				++filterCt;
			}
			if (!string.IsNullOrEmpty( this.txtbxLabel.Text )) {
				ql.Add(new QueryModel(QueryModel.field.lbl, this.txtbxLabel.Text));
				++filterCt;
			}
			FilterPOIList(ql);
			this.btnDoneDb.IsEnabled = true;
			Filtered = filterCt;
			SetContentLabel();
		}

		private void btnClear_Click(object sender, RoutedEventArgs e)
		{
			CleanFeatureControl();
			CleanMetaControl();
		}

		// ----------------- actionselection -------------
		private PoiFeature UpdateFeatureInfo()
		{
			// Pairs the current geometry with the bound metadata; setPoiMetaControl makes sure
			// poiFeatureInControl is non-null once a mode has started.
			PoiFeature pf = new PoiFeature(pcxFeatureInControl, poiFeatureInControl.CastToMeta() );
			return pf;
		}

		/// <summary>
		/// easy solution to find action done by fields, Has to be adjusted when logic changed
		/// </summary>
		private PoiAction ActiveAction(object tag)
		{
			// The tag is cast to string. The first action with a matching ID is returned, or null
			// when none matches.
			string Tag = (string)tag;
			IEnumerable<PoiAction> matchingActions = ActiveModes.Where( node => node.ID.CompareTo( Tag ) == 0);
			if (matchingActions.Count() > 0) {
				return matchingActions.ElementAt(0);
			}
			return null;
		}

		// --------------------- close
		private void Close()
		{
			// Nothing is closed here: the host receives whether anything changed and the active
			// database name through EHDBchanged, and decides what to do next.
			dbReload dbr = new dbReload();
			dbr.changed = this.POIUpdated;
			dbr.dbName = txtblkDBactive.Text;
			lbPointsinDB.SelectedIndex = -1;
			EventHandler<dbReload> handler = this.EHDBchanged;
			if (handler != null) {
				handler(this, dbr);
			}
		}

	}
}
