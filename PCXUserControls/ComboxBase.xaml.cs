/*
 * Wraps the combobox control with methods to fill it with options, select items by index or value,
 * switch its style between active and inactive, and show a label. Selection changes from the
 * control are relayed through the ChangeSelection event. The exception is SetComboxIndex, which
 * detaches the relay handler while it assigns the index.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace PCXUserControls
{
    /// <summary>
    ///     Interaction logic for ComboxBase.xaml
    /// </summary>
    public partial class ComboxBase : UserControl
    {
        /// <summary>
        /// Raised with the inner combobox as sender and its original event arguments.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> ChangeSelection;

        #region  Constructors

        public ComboxBase()
        {
            InitializeComponent();
        }

        #endregion

        public void Activate( bool active )
        {
            // Both styles come from this control's own Resources dictionary.
            if (active)
                combobox.Style = (Style)Resources[ "cmbboxActiveStyle" ];
            else
                combobox.Style = (Style)Resources[ "cmbboxNotActiveStyle" ];
        }

        public void SetLabel( string itemText )
        {
            lblComboxBase.Content       = itemText;
            lblComboxBase.Visibility    = Visibility.Visible;
        }

        public void SetComboxIndex( int index )
        {
            // Out-of-range indexes, including -1, are ignored and do not clear the selection.
            if (index >= 0 && index < combobox.Items.Count)
            {
                // Detaching the handler keeps this programmatic change from raising
                // ChangeSelection.
                combobox.SelectionChanged -= combobox_SelectionChanged;
                combobox.SelectedIndex     = index;
                combobox.SelectionChanged += combobox_SelectionChanged;
            }
        }

        public int GetComboxIndex()
        {
            return combobox.SelectedIndex;
        }

        public void SetItem( string item )
        {
            if (combobox.Items.Count > 0)
            {
                // Unlike SetComboxIndex, selecting by value leaves the handler attached, so
                // ChangeSelection is raised if the selection changes.
                combobox.SelectedValue = item;
            }
        }

        public int Count()
        {
            return combobox.Items.Count;
        }

        public void SetComboxOptions( string options )
        {
            // Each character becomes its own option: "ABC" yields "A", "B" and "C". An empty
            // string collapses the combobox instead, so it takes no layout space.
            if (options.Length > 0)
            {
                var lstOptions = new List<string>();
                foreach (var opt in options)
                {
                    lstOptions.Add( opt.ToString() );
                }

                combobox.ItemsSource = lstOptions;
            }
            else
            {
                combobox.Visibility = Visibility.Collapsed;
            }
        }

        public void SetComboxOptions( List<string> options )
        {
            if (options.Count > 0)
            {
                // A new list is built, so later changes to the caller's list do not reach
                // ItemsSource.
                var lstOptions = new List<string>();
                foreach (var opt in options)
                {
                    lstOptions.Add( opt );
                }

                combobox.ItemsSource = lstOptions;
            }
            else
            {
                // An empty list hides the combobox but, unlike the string overload, keeps its
                // layout space.
                combobox.Visibility = Visibility.Hidden;
            }
        }

        public void SetComboxOption( string option )
        {
            if (combobox.Items.Count > 0)
                combobox.SelectedValue = option;
        }

        public string GetComboxOption()
        {
            string strselection = string.Empty;
            // Returns an empty string when nothing is selected.
            if (combobox.SelectedValue != null)
                strselection = combobox.SelectedValue.ToString();

            return strselection;
        }

        private void combobox_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if (ChangeSelection != null)
                ChangeSelection( sender, e );
        }

        private void combobox_MouseEnter( object sender, MouseEventArgs e )
        {
        }
    }
}
