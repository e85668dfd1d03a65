using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralControls;

namespace PCXUserControls
{
    public partial class LineTypePanel : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LineTypePanel"/> class.
        /// </summary>
        public LineTypePanel()
        {
            InitializeComponent();
            InitializeFields();
        }

        /// <summary>
        /// Initializes the fields.
        /// </summary>
        private void InitializeFields()
        {
            // These strings are the only values the LineType setter can select after its
            // title-casing.
            List<string> comboxOptions = new List<string>();
            comboxOptions.Add("Geodetic");
            comboxOptions.Add("Loxodrome");
            cbLineType.SetComboxOptions(comboxOptions);
            cbLineType.SetLabel("Line type: ");

            cbLineType.ChangeSelection += new EventHandler<SelectionChangedEventArgs>(cbLineType_ChangeSelection);
        }

        /// <summary>
        /// Handles the ChangeSelection event of the cbLineType control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void cbLineType_ChangeSelection(object sender, SelectionChangedEventArgs e)
        {
            ChangedDataType c = new ChangedDataType();
            c.type = ChangedDataType.cdt.list;
            // When AddedItems is empty, for example after LineType is set to empty, NewListItem
            // keeps its default but the event still fires.
            if (e.AddedItems.Count > 0)
                c.NewListItem = e.AddedItems[0].ToString();
            if (DataChanged != null)
                DataChanged(this, c);
        }

        /// <summary>
        /// Occurs when [data changed].
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;

        /// <summary>
        /// Gets or sets the type of the line.
        /// </summary>
        /// <value>The type of the line.</value>
        public string LineType
        {
            get
            {
                // Returns an empty string, never null, when nothing is selected.
                string strLineType = string.Empty;
                if (cbLineType.combobox.SelectedValue != null)
                    strLineType = cbLineType.combobox.SelectedValue.ToString();
                return strLineType;
            }
            set
            {
                // Null or empty clears the selection.
                if (string.IsNullOrEmpty(value))
                    cbLineType.combobox.SelectedIndex = -1;
                else
                    cbLineType.combobox.SelectedValue = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
            }
        }

        /// <summary>
        /// Actives the specified enable.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public void Active(bool enable)
        {
            cbLineType.IsEnabled = enable;
        }

        /// <summary>
        /// Sets the text in the addtional text field.
        /// </summary>
        /// <param name="text">The text.</param>
        public void SetAdditionalText(string text)
        {
            lblAdditionalText.Content = text;
        }

        /// <summary>
        /// Sets the label.
        /// </summary>
        /// <param name="labeltext">The labeltext.</param>
        public void SetLabel(string labeltext)
        {
            cbLineType.SetLabel(labeltext);
        }

    }
}
