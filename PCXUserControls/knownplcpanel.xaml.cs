/*
 * Lets the user choose a point database in one combobox and a point from it in a second combobox,
 * and passes both selections on as events. When a combobox opens empty, it gets one placeholder
 * item. Choosing the point placeholder is not reported, but choosing the database placeholder is.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace PCXUserControls
{
    /// <summary>
    /// This Panel gives the possibility to select
    /// a POI position or Premanent Laser Controlo
    /// </summary>
    public partial class KnownPLCPanel : UserControl
    {
        /// <summary>
        /// Placeholder text for an empty point list; a selection equal to it does not raise
        /// ChangePoi.
        /// </summary>
        private String EmptyListText = String.Empty;
        public event EventHandler<SelectionChangedEventArgs> ChangePoi;
        public event EventHandler<SelectionChangedEventArgs> ChangePOIDB;

        public KnownPLCPanel(List<String> DBNames, String ActiveDB, String elt = "No POI in selection!")
        {
            InitializeComponent();
            EmptyListText = elt;
            InitializeFields(DBNames, ActiveDB);
        }

        private void InitializeFields(List<String> DBNames, String ActiveDB)
        {
            cmbbxPoiDBs.ItemsSource = DBNames;
            cmbbxPoiDBs.SelectedValue = ActiveDB;
        }

        /// <summary>
        /// The getter copies the current items, including the placeholder once it has been
        /// inserted. Items that are not strings become null. The setter also clears the selection.
        /// </summary>
        public List<String> PointOfIntrests
        {
            get
            {
                List<string> list = new List<string>();
                foreach (object item in cmbbxPois.ItemsSource) { list.Add(item as string); }
                return list;
            }
            set
            {
                cmbbxPois.ItemsSource = value;
                cmbbxPois.SelectedIndex = -1;
            }
        }

        public void selectPoiItem(String itemID)
        {
            cmbbxPois.SelectedValue = itemID;
        }

        public String POIdb
        {
            get
            {
                string retVal = string.Empty;
                if (cmbbxPoiDBs.SelectedValue != null) { retVal = cmbbxPoiDBs.SelectedValue.ToString(); }
                return retVal;
            }

            // Null or empty clears the database selection.
            set
            {
                if (String.IsNullOrEmpty(value)) { cmbbxPoiDBs.SelectedIndex = -1; }
                else { cmbbxPoiDBs.SelectedValue = value; }
            }
        }

        /// <summary>
        /// A CompareTo result of 0 means the item text equals the placeholder, so that selection is
        /// not passed on.
        /// </summary>
        private void cmbbxPois_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if ((ChangePoi != null) && (e.AddedItems[0].ToString().CompareTo(EmptyListText) != 0))
                {
                    ChangePoi(sender, e);
                }
            }
        }

        private void cmbbxPoiDBs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ChangePOIDB != null) { ChangePOIDB(sender, e); }
        }

        /// <summary>
        /// Fills the empty list with EmptyListText only, which is later filtered out when it is
        /// selected.
        /// </summary>
        private void cmbbxPois_DropDownOpened(object sender, EventArgs e)
        {
            if (cmbbxPois.Items.Count == 0)
            {
                List<string> context = new List<string>();
                context.Add(EmptyListText);
                cmbbxPois.ItemsSource = context;
            }
        }

        /// <summary>
        /// Unlike the point placeholder, this database placeholder is still passed on through
        /// ChangePOIDB when it is selected.
        /// </summary>
        private void cmbbxPoiDBs_DropDownOpened(object sender, EventArgs e)
        {
            if (cmbbxPoiDBs.Items.Count == 0)
            {
                List<string> context = new List<string>();
                context.Add("No POI DB defined!");
                cmbbxPoiDBs.ItemsSource = context;
            }

            }
    }
}
