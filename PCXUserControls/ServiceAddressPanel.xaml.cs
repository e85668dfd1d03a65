/*
 * Lists named polygon services in a combobox and reports the chosen name through DataChanged.
 * Callers refill the list with ResetServiceList, which also picks a selection. The selection
 * handler is attached only once the control has loaded, and it wraps the new name in a list-type
 * ChangedDataType.
 */
using System;
using System.Collections.Generic;
using GeneralControls;
using System.Windows.Controls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for ServiceAddressPanel.xaml
    /// </summary>
    public partial class ServiceAddressPanel : UserControl
    {
        #region Datafields

        public event EventHandler<ChangedDataType> DataChanged;
        /// <summary>
        /// The same list instance is reused as ItemsSource on every reset.
        /// </summary>
        List<string> serviceNames = new List<string>();

        #endregion

        #region Constructor

        public ServiceAddressPanel()
        {
            InitializeComponent();
            lblServiceNames .Content = "Polygon services:        ";

            cmbxServiceNames.Width = 250;

            this.Loaded += new System.Windows.RoutedEventHandler(ServiceAddressPanel_Loaded);
        }
       #endregion

        #region Function

        void ServiceAddressPanel_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
          
            // Because the handler is subscribed on Loaded, selections made before the control
            // loads, such as by an early ResetServiceList, raise no DataChanged.
            cmbxServiceNames.SelectionChanged += cmbxServiceNames_ChangeSelection;
        }

        public void ResetServiceList(List<string> serviceName, string ServiceName = "")
        {
            // Items are copied, so later changes to the caller's list do not reach the combobox; a
            // null list throws in the loop.
            serviceNames.Clear();
            foreach (string str in serviceName)
                serviceNames.Add(str);
            
            cmbxServiceNames.ItemsSource = serviceNames;
            // ItemsSource receives the same list object each time, so Refresh is what makes the
            // combobox show the new contents.
            cmbxServiceNames.Items.Refresh();

            // With no name given, the first entry is selected; otherwise the item equal to the
            // given name is selected.
            if (string.IsNullOrEmpty(ServiceName)) cmbxServiceNames.SelectedIndex = 0;
            else cmbxServiceNames.SelectedValue = ServiceName;
        }

        private void cmbxServiceNames_ChangeSelection(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (DataChanged != null)
                {
                    ChangedDataType newMessage = new ChangedDataType();
                    newMessage.type = ChangedDataType.cdt.list;
                    newMessage.NewListItem = (string)e.AddedItems[0];

                    DataChanged(sender, newMessage);
                }
            }
        }
        #endregion

    }
}
