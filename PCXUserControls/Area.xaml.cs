/*
 * Lets the user enter an area size in km2 or m2 through the nbArea number field and the cbArea
 * unit list. SetAccuracy sets the field's format and derives the decimals for both units, six
 * places apart since 1 km2 is 1,000,000 m2. Switching the unit afterwards applies the matching
 * decimals and raises DataChanged. The unit handler is detached while code sets the unit, so only
 * a user's choice raises the event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PCXLibrary;
using GeneralControls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for Area.xaml: the size of an area with its unit (km2 or m2)
    /// </summary>
    public partial class Area : UserControl
    {
        public event EventHandler<ChangedDataType> DataChanged;

        private areaUnit activeAreaUnit;

        private int km2Accur;
        private int m2Accur;

        public Area()
        {
            this.InitializeComponent();
            InitializeFields();
        }

        private void InitializeFields()
        {
            this.nbArea.lblNumBase.Width = 104;
            this.nbArea.txtbx_Num.Width = 90;
            this.nbArea.lblSize.Visibility = Visibility.Collapsed;
            this.nbArea.SetLabel("Area");

            // Index 0 is km2 and index 1 is m2, matching AreaUnitChange. The handler is attached
            // only after the first selection, so building the control raises no DataChanged.
            this.cbArea.ItemsSource = new List<String>() { " km2", " m2" };
            this.cbArea.SelectedIndex = 0;
            this.activeAreaUnit = areaUnit.km2;
            this.cbArea.SelectionChanged += AreaUnitChange;
        }

        public void Activate(bool enable)
        {
            this.nbArea.Activate(enable);
        }

        /// <summary>
        /// set accuracy as "km2.xx" or "m2.xx": unit and number of decimals
        /// </summary>
        public void SetAccuracy(string areaaccurate)
        {
            this.nbArea.SetAccurate(areaaccurate);
            bool km2 = areaaccurate.Trim().ToUpper().StartsWith("KM");
            // Example: a km2 format with 8 decimals gives m2 2 decimals, and fewer than 6 gives m2
            // 0. An m2 format with 2 decimals gives km2 8.
            if (km2)
            {
                this.km2Accur = this.nbArea.NrOfDecimals();
                this.m2Accur = Math.Max(0, this.km2Accur - 6);
            }
            else
            {
                this.m2Accur = this.nbArea.NrOfDecimals();
                this.km2Accur = this.m2Accur + 6;
            }
            // Detached so that setting the list from code neither re-applies an accuracy nor
            // raises DataChanged.
            this.cbArea.SelectionChanged -= AreaUnitChange;
            this.cbArea.SelectedIndex = km2 ? 0 : 1;
            this.activeAreaUnit = km2 ? areaUnit.km2 : areaUnit.m2;
            this.cbArea.SelectionChanged += AreaUnitChange;
        }

        public double AreaSize
        {
            get { return this.nbArea.GetNumD(); }
            set { this.nbArea.SetNum(value); }
        }

        public areaUnit AreaUnit
        {
            get { return this.activeAreaUnit; }
        }

        private void AreaUnitChange(object sender, SelectionChangedEventArgs e)
        {
            // Any index other than 1, including -1 for no selection, counts as km2.
            this.activeAreaUnit = (this.cbArea.SelectedIndex == 1) ? areaUnit.m2 : areaUnit.km2;
            this.nbArea.UseAccuracy(this.activeAreaUnit == areaUnit.m2 ? this.m2Accur : this.km2Accur);
            if (DataChanged != null)
            {
                DataChanged(this, new ChangedDataType(ChangedDataType.cdt.list, ChangedDataType.dim.areaUnit));
            }
        }
    }
}
