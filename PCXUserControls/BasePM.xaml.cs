using System;
using System.Windows;
using System.Windows.Controls;

namespace PCXUserControls
{
    /// <summary>
    /// Base control for north/south and east/west selection
    /// </summary>
    public partial class BasePM
    {
        /// <summary>
        /// True picks N on the north/south axis or W on the east/west axis, and false picks S or E.
        /// What it means depends on _isNsSelector.
        /// </summary>
        private bool _defaultSelected;
        private bool _isNsSelector;

        /// <summary>
        /// Get the currently selected value
        /// </summary>
        public String SelectedValue 
        {
            // Holds the markup's initial text until a Select method or a click has set it.
            get { return _value.Text; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public BasePM()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the active or inactive look and shows the button only when active
        /// </summary>
        public void Activate(bool active)
        {
            if (active)
            {
                _value.Style = (Style)Resources["TxtBoxActiveStyle"];
                _worldButton.Visibility = Visibility.Visible;
            }
            else
            {
                _value.Style = (Style)Resources["TxtBoxNotActiveStyle"];
                // Hidden, unlike Collapsed, keeps the button's layout space, so the control does
                // not resize when toggled.
                _worldButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Select North character for the North/South ticker
        /// </summary>
        public void SelectNorth()
        {
            _defaultSelected = true;
            _isNsSelector = true;
            SetWorldPosition();
        }

        /// <summary>
        /// Select South character for the North/South ticker
        /// </summary>
        public void SelectSouth()
        {
            _defaultSelected = false;
            _isNsSelector = true;
            SetWorldPosition();
        }

        /// <summary>
        /// Select East character for the East/West ticker
        /// </summary>
        public void SelectEast()
        {
            _defaultSelected = false;
            _isNsSelector = false;
            SetWorldPosition();
        }

        /// <summary>
        /// Select West character for the East/West ticker
        /// </summary>
        public void SelectWest()
        {
            _defaultSelected = true;
            _isNsSelector = false;
            SetWorldPosition();
        }

        /// <summary>
        /// Sets the position for the world picture and value text
        /// </summary>
        private void SetWorldPosition()
        {
            SetValueText();
            // The image moves 11 units, on the top margin for north/south or the left margin for
            // east/west. The offset is positive for N or W and negative for S or E.
            if (_defaultSelected)
            {
                if (_isNsSelector)
                    _worldImage.Margin = new Thickness(0, 11, 0, 0);
                else
                    _worldImage.Margin = new Thickness(11, 0, 0, 0);
            }
            else
            {
                if (_isNsSelector)
                    _worldImage.Margin = new Thickness(0, -11, 0, 0);
                else
                    _worldImage.Margin = new Thickness(-11, 0, 0, 0);
            }
        }

        private void SetValueText()
        {
            if (_defaultSelected)
            {
                _value.Text = _isNsSelector ? "N" : "W";
            }
            else
            {
                _value.Text = _isNsSelector ? "S" : "E";
            }
        }

        private void WorldButtonClick(object sender, RoutedEventArgs e)
        {
            // Flips only the side and keeps the axis. Before any Select call both flags are false,
            // so the first click shows "W".
            _defaultSelected = !_defaultSelected;
            SetWorldPosition();
            // Raised after the text and image are updated, so handlers reading SelectedValue see
            // the new side.
            if (ButtonClicked != null)
                ButtonClicked.Invoke(this, new EventArgs());            
        }

        /// <summary>
        /// Event to tell user the button is being clicked 
        /// </summary>
        public event EventHandler ButtonClicked;
    }


}
