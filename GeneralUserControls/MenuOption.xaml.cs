/*
 * Shows the categories in one list box and the modules of the selected category in a second.
 * Selecting a category refills the module list and raises MainMenuSelectionChanged; selecting a
 * module raises SubMenuOptionSelectionChanged with its SOId. SelectMenuItem sets the same
 * selections from code, so the same handlers run and the events fire as if the user had chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GeneralUserControls
{
    /// <summary>
    /// The two-level module menu: the categories (main options) and the modules (sub options)
    /// of the chosen category
    /// </summary>
    public partial class MenuOption : UserControl
    {
        public event EventHandler<selectedOption> SubMenuOptionSelectionChanged;
        public event EventHandler MainMenuSelectionChanged;

        public MenuOption(bool visible)
        {
            InitializeComponent();
            this.Visible(visible);
        }

        public void SetMenuOptions(List<MainOption> options)
        {
            // The module list is emptied first, so no module of the old tree stays shown while the
            // categories are swapped.
            this.lstbxSub.ItemsSource = null;
            this.lstbxMain.ItemsSource = null;
            this.lstbxMain.ItemsSource = options;
        }

        /// <summary>
        /// Selects the module in the category as if it was chosen by the user
        /// </summary>
        public void SelectMenuItem(string category, string moduleName)
        {
            MainOption main = this.lstbxMain.Items.Cast<MainOption>().FirstOrDefault(m => m.OptionDescriptor == category);
            if (main != null)
            {
                // Setting a different category runs lstbxMain_SelectionChanged, which loads its
                // modules into the second list before the module is looked up below.
                this.lstbxMain.SelectedItem = main;
                // Clearing first makes a real change even when that module was already selected,
                // so the module event fires again; if no module has that name the selection stays
                // empty and nothing is raised.
                this.lstbxSub.SelectedItem = null;
                this.lstbxSub.SelectedItem = main.SubOptions.FirstOrDefault(s => s.SODescription == moduleName);
            }
        }

        public void Visible(bool visible)
        {
            this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ActivateMenu(bool active)
        {
            this.IsEnabled = active;
        }

        private void lstbxMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainOption main = this.lstbxMain.SelectedItem as MainOption;
            // With no category selected the module list is emptied and no event is raised.
            this.lstbxSub.ItemsSource = (main != null) ? main.SubOptions : null;
            if (main != null && this.MainMenuSelectionChanged != null)
                this.MainMenuSelectionChanged(this, e);
        }

        private void lstbxSub_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SubOption sub = this.lstbxSub.SelectedItem as SubOption;
            if (sub != null && this.SubMenuOptionSelectionChanged != null)
                this.SubMenuOptionSelectionChanged(this, new selectedOption(sub.SOId));
        }
    }
}
