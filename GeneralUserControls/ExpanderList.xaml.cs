/*
 * CreateGrid parses the GridData XML into GridView columns and rows of string arrays, keeping the
 * IndexSL of each row in a separate list in the same order as the rows. Each column binds to its
 * position in the row array, so the column order and the field order stay in step. A click on a
 * row looks up its IndexSL by the row's position and raises EHRowSelected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;

namespace GeneralUserControls
{
    /// <summary>
    /// An expander with a grid of rows, built from
    /// &lt;GridData&gt;&lt;columns&gt;&lt;name width=".."&gt;field&lt;/name&gt;..&lt;/columns&gt;&lt;rows&gt;&lt;row&gt;&lt;IndexSL&gt;n&lt;/IndexSL&gt;&lt;field&gt;..&lt;/field&gt;..&lt;/row&gt;&lt;/rows&gt;&lt;/GridData&gt;.
    /// Clicking a row raises EHRowSelected with its IndexSL.
    /// </summary>
    public partial class ExpanderList : UserControl
    {
        public class SelectedRow : EventArgs
        {
            public string SLindex { get; set; }
        }

        public event EventHandler<SelectedRow> EHRowSelected;

        private List<string> _rowIndexes = new List<string>();

        public ExpanderList()
        {
            InitializeComponent();
        }

        public string ExpandHeader
        {
            get { return this.expdrList.Header as string; }
            set { this.expdrList.Header = value; }
        }

        public void CreateGrid(string gridXml)
        {
            XElement grid = XElement.Parse(gridXml);
            List<string> fields = new List<string>();
            this.grdvwColumns.Columns.Clear();
            foreach (XElement column in grid.Element("columns").Elements("name"))
            {
                GridViewColumn gvc = new GridViewColumn();
                gvc.Header = column.Value;
                // Indexer binding into the row array: the first column shows [0], the second [1];
                // fields.Count is still this column's position because the Add below comes after
                // it.
                gvc.DisplayMemberBinding = new Binding("[" + fields.Count + "]");
                if (column.Attribute("width") != null)
                    gvc.Width = Convert.ToDouble(column.Attribute("width").Value, CultureInfo.InvariantCulture);
                this.grdvwColumns.Columns.Add(gvc);
                fields.Add(column.Value);
            }

            List<string[]> rows = new List<string[]>();
            // A fresh list per call, so indexes of the previous grid never mix with these rows.
            this._rowIndexes = new List<string>();
            foreach (XElement row in grid.Element("rows").Elements("row"))
            {
                // A row without IndexSL adds null here, which keeps both lists aligned by
                // position.
                this._rowIndexes.Add((string)row.Element("IndexSL"));
                // A field absent from a row shows as an empty cell.
                rows.Add(fields.Select(f => (string)row.Element(f) ?? string.Empty).ToArray());
            }
            this.lstvwRows.ItemsSource = rows;
        }

        public int NrItems()
        {
            return this._rowIndexes.Count;
        }

        public void expand()
        {
            this.expdrList.IsExpanded = true;
            this.BringIntoView();
        }

        private void lstvwRows_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = this.lstvwRows.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected; otherwise it indexes _rowIndexes
            // directly, since both lists were filled in the same loop.
            if (index >= 0 && this.EHRowSelected != null)
                this.EHRowSelected(this, new SelectedRow() { SLindex = this._rowIndexes[index] });
        }
    }
}
