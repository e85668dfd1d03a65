/*
 * Shows the active datums from DatumList as expandable groups, grouped by region or by datum ID
 * according to a combo box, and reports the datum the user picks. Each change of the combo box
 * rebuilds the query, the expanders and the auto-complete entries together. Choosing a row in an
 * expander looks the datum up again by its position in the sorted query and binds it to DF. The
 * use button then raises EHDatumSelected with the datum's full ID and the grouping in use. The
 * grouping choice is kept in _lastUsedCategory and restored when the control loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using PCXLibrary;

using PCXUserControls;
using GeneralUserControls;

namespace PCTrans.Base
{
  public partial class HorizontalDatumView : UserControl
  {
    #region Declarations
    List<Datum> _datumList;
    Datum SelectedDatum;
    /// <summary>
    /// Deferred query shared by GetList and expand_EHRowSelected; the row indices stored in the
    /// grids are positions in this sequence.
    /// </summary>
    IEnumerable<Datum> sortedList;
    string _lastUsedCategory;
    #endregion
    #region Event
    public event EventHandler<HDViewerSelection> EHDatumSelected;
    #endregion
    #region Constructor
    /// <summary>
    /// The selection handler is attached inside InitializeBoxes before Loaded runs, so setting the
    /// combo value on load builds the first list.
    /// </summary>
    public HorizontalDatumView(string LastUsedCategory)
    {
      InitializeComponent();
      _lastUsedCategory = LastUsedCategory;
      actbDatum.EHSelectedChange += actbDatum_EHSelectedChange;
      InitializeBoxes(); //initialize choices, and fill expanders
      Loaded += HorizontalDatumView_Loaded;
    }

    private void HorizontalDatumView_Loaded(object sender, RoutedEventArgs e)
    {
      // This fires GBFilter_SelectionChanged and so SetPCV; DatumList must be assigned before the
      // control loads, since Cast throws on a null _datumList.
      cmbxGBFilter.SelectedValue = string.IsNullOrEmpty(_lastUsedCategory) ? "Region" : _lastUsedCategory;
    }

    private void InitializeBoxes()
    {
      List<string> choices = new List<string>();
      choices.Add("Region");
      choices.Add("Datum");
      cmbxGBFilter.ItemsSource = choices;
      cmbxGBFilter.SelectionChanged += GBFilter_SelectionChanged;
    }

    /// <summary>
    /// IndexKey is the running row count that GetList stored for a group, which FindExpander maps
    /// back to that group's expander.
    /// </summary>
    private void actbDatum_EHSelectedChange(object sender, AutoCompleteEntry e)
    {
      if (e != null)
        FindExpander(e.IndexKey).expand();
    }
    #endregion
    #region properties
    public List<Datum> DatumList
    {
      get { return _datumList; }

      set { _datumList = value; }

    }
    #endregion
    #region methodes
    /// <summary>
    /// Does nothing until a row has been chosen; the auto-complete text is cleared after
    /// subscribers have run.
    /// </summary>
    private void UseDatum_Click(object sender, RoutedEventArgs e)
    {
      if (SelectedDatum != null)
      {
        HDViewerSelection datumSelIndex = new HDViewerSelection();
        datumSelIndex.SelectedDatum = SelectedDatum.FullID();
        datumSelIndex.UsedGBFilter = cmbxGBFilter.SelectedValue.ToString();
        if (EHDatumSelected != null)
          EHDatumSelected(this, datumSelIndex);
        actbDatum.ClearSelectedInTextBox();
      }
    }
    #endregion
    #region Private routines
    /// <summary>
    /// Only datums whose status is ACTIVE in any letter case are kept. Ordering by the grouping key
    /// puts equal keys next to each other, which GetList relies on. The first column shows the
    /// other of region and ID. A group name other than the two choices leaves the previous query in
    /// place.
    /// </summary>
    void SetPCV(string groupName)
    {
      string Field1Name = string.Empty;
      switch (groupName)
      {
        case "Region":
          sortedList =
                   from node in _datumList.Cast<Datum>()
                   where node.DatumInfo.Status.ToUpper().CompareTo("ACTIVE") == 0
                   orderby node.DatumInfo.Region
                   select node;
          Field1Name = "Datum_name";
          break;

        case "Datum":
          sortedList =
                   from node in _datumList.Cast<Datum>()
                   where node.DatumInfo.Status.ToUpper().CompareTo("ACTIVE") == 0
                   orderby node.DatumInfo.ID
                   select node;
          Field1Name = "Region";
          break;

      }
      if (sortedList != null)
        DGList.ItemsSource = GetList(groupName, Field1Name);

    }
    void GBFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Falls back to Region when the change removed the selection without adding one.
      string currSelGBType = "Region";
      if (e.AddedItems.Count > 0)
        currSelGBType = e.AddedItems[0].ToString();
      _lastUsedCategory = currSelGBType;
      SetPCV(currSelGBType);
    }

    // Get List to show in expanders
    List<ExpanderList> GetList(string groupName, string Field1Name)
    {
      // Walks sortedList once and starts a new expander whenever groupValue differs from
      // currGroup. CurrentItemNr counts every datum, so each row's index equals the datum's
      // position in sortedList, while ItemCount counts only the current group. Example: regions A,
      // A, B give rows 0 and 1 under "A  2 items" and row 2 under B.
      actbDatum.ClearList();
      List<ExpanderList> ItemsList = new List<ExpanderList>();
      string currGroup = string.Empty;
      ExpanderList expand = new ExpanderList();
      DatumGridTemplate template = new DatumGridTemplate(Field1Name);

      int ItemCount = 0;
      int CurrentItemNr = 0;
      string groupValue, rowValue;
      foreach (Datum datum in sortedList)
      {
        if (groupName.CompareTo("Region") == 0)
        {
          groupValue = datum.DatumInfo.Region;
          rowValue = datum.DatumInfo.ID;

        }
        else
        {
          groupValue = datum.DatumInfo.ID;
          rowValue = datum.DatumInfo.Region;

        }

        if (groupValue.CompareTo(currGroup) == 0)
        {//still same group
          template.AddRow(rowValue, datum.Parameters.Acronym, datum.Parameters.Source, datum.Ellipsoid.Name, CurrentItemNr);
          CurrentItemNr++;
          ItemCount++;

        }
        else
        {
          // An empty currGroup marks the first datum.
          if (currGroup.Length == 0)//first itemtime
          {
            template.AddRow(rowValue, datum.Parameters.Acronym, datum.Parameters.Source, datum.Ellipsoid.Name, CurrentItemNr);
            currGroup = groupValue;
            CurrentItemNr++;
            ItemCount++;
          }
          else
          {//save group and start new one
            string items = ItemCount == 1 ? "item" : "items";
            expand.CreateGrid(template.DatumGrid());
            expand.ExpandHeader = string.Format("{0}  {1} {2}", currGroup, ItemCount, items);
            expand.EHRowSelected += expand_EHRowSelected;
            ItemsList.Add(expand);
            // The entry carries CurrentItemNr before the new row is added, which is the number of
            // rows in all groups so far; with groups of 3 and 2 rows the entries get 3 and 5.
            AutoCompleteEntry actbEntry = new AutoCompleteEntry(currGroup, CurrentItemNr, null);
            actbDatum.AddItem(actbEntry);
            expand = new ExpanderList();
            template = new DatumGridTemplate(Field1Name);  //start new template
            ItemCount = 0;
            template.AddRow(rowValue, datum.Parameters.Acronym, datum.Parameters.Source, datum.Ellipsoid.Name, CurrentItemNr);
            currGroup = groupValue;
            CurrentItemNr++;
            ItemCount++;
          }
        }
      }
      //create expander line for last group 
      if (ItemCount != 0)
      {
        // The last group is written after the loop because the else branch only saves a group when
        // the next one starts; an empty query yields no expanders.
        expand.CreateGrid(template.DatumGrid());
        expand.ExpandHeader = string.Format("{0}  {1} items", currGroup, ItemCount);
        expand.EHRowSelected += expand_EHRowSelected;
        ItemsList.Add(expand);
        actbDatum.AddItem(new AutoCompleteEntry(currGroup, CurrentItemNr, null));
      }
      return ItemsList;
    }

    /// <summary>
    /// SLindex is the IndexSL written by CreateRow; ElementAt runs the query again in the same
    /// order, so the index finds the same datum.
    /// </summary>
    void expand_EHRowSelected(object sender, ExpanderList.SelectedRow e)
    {
      if (!string.IsNullOrEmpty(e.SLindex))
      {
        SelectedDatum = sortedList.ElementAt(Convert.ToInt32(e.SLindex));
        DF.DataContext = SelectedDatum;
        btnUseDatum.IsEnabled = true;
      }
    }

    /// <summary>
    /// Adds each expander's NrItems to a running sum and stops at the first one where the sum
    /// reaches ItemIndex. With entries 3 and 5, index 5 gives sums 3 and then 5 and selects the
    /// second expander. If the sum is never reached, the last expander is returned.
    /// </summary>
    private ExpanderList FindExpander(int ItemIndex)
    {
      ExpanderList expand = null;
      int SumItNumber = 0;
      int i = 0;
      bool found = false;
      do
      {
        expand = DGList.Items[i] as ExpanderList;
        SumItNumber += expand.NrItems();
        if (SumItNumber >= ItemIndex)
        {
          found = true;
          DGList.SelectedIndex = i;
          DGList.ScrollIntoView(DGList.SelectedItem);
        }
        i++;
        if (i == DGList.Items.Count)
          found = true;

      }
      while (!found);
      return expand;
    }
    #endregion

    #region XML Template
    /// <summary>
    /// Builds the grid description as an XML string: a columns element with each column's name and
    /// width, and a rows element to which AddRow appends.
    /// </summary>
    private class DatumGridTemplate
    {
      private XElement _template;
      string field1name = string.Empty;
      string field2name = "Parameter_Set";
      string field3name = "Bron";
      string field4name = "Ellipsoide";
      public DatumGridTemplate(string field1Name)
      {
        _template = new XElement("GridData",
                      new XElement("columns",
                        new XElement("name", field1Name, new XAttribute("width", 150)),
                        new XElement("name", field2name, new XAttribute("width", 100)),
                        new XElement("name", field3name, new XAttribute("width", 200)),
                        new XElement("name", field4name, new XAttribute("width", 150))
                              ),
                      new XElement("rows"));
        field1name = field1Name;
      }
      public void AddRow(string field1, string field2, string field3, string field4, int index)
      {
        _template.Element("rows").Add(CreateRow(field1, field2, field3, field4, index));
      }
      public string DatumGrid()
      {
        return _template.ToString();
      }

      /// <summary>
      /// The element names match the column names, and IndexSL carries the position that comes back
      /// as SLindex.
      /// </summary>
      private XElement CreateRow(string field1, string field2, string field3, string field4, int index)
      {
        return new XElement("row",
                      new XElement("IndexSL", index),
                      new XElement(field1name, field1),
                      new XElement(field2name, field2),
                      new XElement(field3name, field3),
                      new XElement(field4name, field4)
                      );
      }
    }
    #endregion
    #region Custom event info when datum has been selected
    /// <summary>
    /// Event data for EHDatumSelected: the datum's full ID and the grouping that was active.
    /// </summary>
    public class HDViewerSelection
    {
      private string _selectedDatum;
      public string SelectedDatum
      {
        get { return _selectedDatum; }
        set { _selectedDatum = value; }
      }
      private string _usedGroupByFilter;
      public string UsedGBFilter
      {
        get { return _usedGroupByFilter; }
        set { _usedGroupByFilter = value; }
      }
    }
    #endregion
  }
}
