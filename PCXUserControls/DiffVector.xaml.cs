/*
 * Combines a distance box, two azimuth boxes, a height-difference box and a metre/NM combo into
 * one input panel. Edits in the distance and azimuth boxes, and unit selections, are raised again
 * through DataChanged, tagged with the part that changed. The chosen distance unit and a decimal
 * count for each unit are kept here. SetAccuracy fills them, and DistanceUnitChange and SetValues
 * apply them to the distance box. No value is ever converted between units; only the decimal count
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using PCXLibrary;
using GeneralControls;
using System.Linq;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for DiffVector.xaml
    /// </summary>
    public partial class DiffVector : UserControl
    {
        /// <summary>
        /// Raised for distance or azimuth edits and for unit selections; the argument's Vector says
        /// which, and the child's own argument is not passed on.
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;

        /// <summary>
        /// Starts as metres and is changed by the combo, by the accuracy string in SetAccuracy or
        /// by the DistanceUnit setter.
        /// </summary>
        private distanceUnit activeDistUnit;
        private azimuthUnit activeAziUnit;

        /// <summary>
        /// Decimal counts for the distance box in metres and in NM, derived together in SetAccuracy
        /// so NM shows three more decimals than metres.
        /// </summary>
        private int mDistanceAccur;
        private int NMDistanceAccur;

        public DiffVector()
        {
            this.InitializeComponent();
            InitializeFields();
        }

        public void CleanField()
        {
            this.nbDistance.ClearNum();
            this.gbAzimuth.ResetGeo();
            this.gbAzimuthB.ResetGeo();
            this.nbHghtDif.ClearNum();
        }

        private void InitializeFields()
        {
            this.nbDistance.lblNumBase.Width = 104;
            this.nbDistance.lblSize.Width = 40;
            this.nbDistance.txtbx_Num.Width = 90;
            nbDistance.SetLabel("Distance");
            nbDistance.DataChanged += FireDisDataChanged;

            this.gbAzimuth.lblGeoBase.Width = 104;
            this.gbAzimuth.SetHemOptions("");
            this.gbAzimuth.SetLabel("Azimuth");
            this.gbAzimuth.Type = GeoBase.GeoBaseType.azimuth;
            this.gbAzimuth.DataChanged += FireAziDataChanged;

            this.gbAzimuthB.lblGeoBase.Width = 104;
            this.gbAzimuthB.SetHemOptions("");
            this.gbAzimuthB.SetLabel("Back Azimuth");
            this.gbAzimuthB.Type = GeoBase.GeoBaseType.azimuth;
            this.gbAzimuthB.DataChanged += FireAziDataChanged;

            this.nbHghtDif.lblNumBase.Width = 104;
            this.nbHghtDif.lblSize.Width = 40;
            this.nbHghtDif.txtbx_Num.Width = 90;
            this.nbHghtDif.SetLabel("Height difference");

            // These strings must match the literals compared in DistanceUnitChange, SetValues and
            // DisplayAndGetDistanceUnit, leading space and trailing dot included.
            this.cbDist.ItemsSource = new List<String>() { " m.", " NM" };
            this.activeDistUnit = distanceUnit.m;
            this.activeAziUnit = azimuthUnit.deg;
        }

        /// <summary>
        /// Both azimuth boxes share this handler, so listeners get the same PI2 tag whichever
        /// azimuth changed.
        /// </summary>
        private void FireAziDataChanged(object sender, ChangedDataType e)
        {
            ChangedDataType cd = new ChangedDataType();
            cd.type = ChangedDataType.cdt.ad;
            cd.Vector = ChangedDataType.dim.PI2;
            this.FireDataChange(this, cd);
        }
        private void FireDisDataChanged(object sender, ChangedDataType e)
        {
            ChangedDataType cd = new ChangedDataType();
            cd.type = ChangedDataType.cdt.ad;
            cd.Vector = ChangedDataType.dim.dis;
            this.FireDataChange(this, cd);
        }

        /// <summary>
        /// Any added item other than " NM" counts as metres; the box gets that unit's decimal count
        /// but its number is not rescaled. The disUnit notice is raised even when nothing was
        /// added.
        /// </summary>
        public void DistanceUnitChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                this.activeDistUnit = distanceUnit.m;
                int accurwant = this.mDistanceAccur;

                if (e.AddedItems[0].ToString().CompareTo(" NM") == 0) { this.activeDistUnit = distanceUnit.NM; accurwant = this.NMDistanceAccur; }
                
                this.nbDistance.UseAccuracy(accurwant);
            }
            ChangedDataType cd = new ChangedDataType();
            cd.type = ChangedDataType.cdt.ad;
            cd.Vector = ChangedDataType.dim.disUnit;
            this.FireDataChange(this, cd);
        }

        public void Activate(bool enable)
        {
            this.nbDistance.Activate(enable);
            this.gbAzimuth.Activate(enable);
            this.gbAzimuthB.Activate(enable);
            this.nbHghtDif.Activate(enable);
        }

        /// <summary>
        /// Hiding also hides the mode button, but showing leaves the button as it is; EnableDMSMode
        /// controls it separately.
        /// </summary>
        public void EnableAzimuth(bool enable)
        {
            if (enable) { this.gbAzimuth.Visibility = Visibility.Visible; }
            else { this.gbAzimuth.Visibility = Visibility.Hidden; this.btnSetMode.Visibility = Visibility.Hidden; }
        }
        public void EnableAzimuthB(bool enable)
        {
            if (enable) { this.gbAzimuthB.Visibility = Visibility.Visible; }
            else { this.gbAzimuthB.Visibility = Visibility.Hidden; this.btnSetModeB.Visibility = Visibility.Hidden; }
        }
        public void EnableHeight(bool enable)
        {
            if (enable) { this.nbHghtDif.Visibility = Visibility.Visible; }
            else { this.nbHghtDif.Visibility = Visibility.Hidden; }
        }

        public void EnableDMSMode(bool enable)
        {
            if (enable) { btnSetMode.Visibility = Visibility.Visible; }
            else { btnSetMode.Visibility = Visibility.Hidden; }
        }

        public void EnableDMSModeB(bool enable)
        {
            if (enable) { this.btnSetModeB.Visibility = Visibility.Visible; }
            else { this.btnSetModeB.Visibility = Visibility.Hidden; }
        }

        /// <summary>
        /// With ComboboxVisible false the whole distance box is hidden and enable is ignored.
        /// Otherwise enable swaps the unit combo with the fixed size label and attaches or detaches
        /// DistanceUnitChange, so only a shown combo drives the unit.
        /// </summary>
        public void EnableDistance(bool enable, bool ComboboxVisible)
        {
            if (ComboboxVisible)
            {
                if (enable)
                {
                    this.cbDist.Visibility = Visibility.Visible;
                    this.nbDistance.lblSize.Visibility = Visibility.Hidden;
                    this.cbDist.SelectionChanged += DistanceUnitChange;
                }
                else
                {
                    this.cbDist.Visibility = Visibility.Hidden;
                    this.cbDist.SelectionChanged -= DistanceUnitChange;
                    this.nbDistance.lblSize.Visibility = Visibility.Visible;
                }
            }
            else
            {
                this.nbDistance.Visibility = Visibility.Hidden;
            }    
        }
        public void EnableRadius(bool enable = true)
        {
            if( enable)
            { 
                this.nbDistance.SetLabel("Radius");
            }
            else
            {
                this.nbDistance.SetLabel("Distance");
            }
        }

        public void SetAzimuthLabel(string tekst)
        {
            this.gbAzimuth.SetLabel(tekst);
        }
        public void SetAzimuthBLabel(string tekst)
        {
            this.gbAzimuthB.SetLabel(tekst);
        }

        /// <summary>
        /// Both azimuth boxes take the same accuracy string; each returns through the out value the
        /// mode that InitMode then applies.
        /// </summary>
        public void SetAccuracy(string Azimuthaccurate, string distanceaccurate,string heightaccurate)
        {
            int modeA = 0;
            int modeB = 0;
            this.gbAzimuth.SetAccurate(Azimuthaccurate, out modeA);
            this.gbAzimuthB.SetAccurate(Azimuthaccurate, out modeB);
            this.gbAzimuth.InitMode(modeA);
            this.gbAzimuthB.InitMode(modeB);
            
            // DisplayAndGetDistanceUnit can switch activeDistUnit from the string's prefix, so it
            // must run before the unit test below.
            this.nbDistance.SetAccurate(DisplayAndGetDistanceUnit(distanceaccurate));
            int nrOfDecimals = this.nbDistance.NrOfDecimals();
            // The box's decimal count belongs to the current unit and the other is derived: 2 in
            // metres gives 5 in NM; 2 in NM gives -1 for metres, clamped to 0.
            if (this.activeDistUnit == distanceUnit.NM)
            {
                this.NMDistanceAccur = nrOfDecimals;
                this.mDistanceAccur = this.NMDistanceAccur - 3;
                if (this.mDistanceAccur < 0) { this.mDistanceAccur = 0; }
            }
            else
            {
                this.mDistanceAccur = nrOfDecimals;
                this.NMDistanceAccur = this.mDistanceAccur + 3;
            }

            this.nbHghtDif.SetAccurate(heightaccurate);
        }

        /// <summary>
        /// Reads and writes the box's number directly; AzimuthUnit is a separate stored field,
        /// default deg.
        /// </summary>
        public double Azimuth
        {
            get { return this.gbAzimuth.GetGeoD(); }
            set { this.gbAzimuth.SetGeo(value); }
        }
        public double AzimuthB
        {
            get { return this.gbAzimuthB.GetGeoD(); }
            set { this.gbAzimuthB.SetGeo(value); }
        }
        public azimuthUnit AzimuthUnit
        {
            get { return this.activeAziUnit; }
            set { this.activeAziUnit = value; }
        }
        /// <summary>
        /// Advances the azimuth box to its next display mode; setmodeB_Click does the same for the
        /// back azimuth.
        /// </summary>
        private void setmode_Click(object sender, RoutedEventArgs e)
        {
            this.gbAzimuth.SetNextMode();
        }
        private void setmodeB_Click(object sender, RoutedEventArgs e)
        {
            this.gbAzimuthB.SetNextMode();
        }

        public double Distance
        {
            get { return this.nbDistance.GetNumD(); }
            set { this.nbDistance.SetNum(value); }
        }
        public distanceUnit DistanceUnit
        {
            get { return this.activeDistUnit; }
            set { this.activeDistUnit = value; }
        }
        public double Difference
        {
            get { return this.nbHghtDif.GetNumD(); }
            set { this.nbHghtDif.SetNum(value); }
        }

        public DOAzDist GetValues()
        {
            DOAzDist resultValues = new DOAzDist();
            resultValues.Azimuth = this.Azimuth;
            resultValues.AzimuthB = this.AzimuthB;
            resultValues.AzimuthUnit = this.activeAziUnit;
            resultValues.Distance = this.Distance;
            resultValues.DistanceUnit = this.activeDistUnit;
            resultValues.Difference = this.Difference;

            return resultValues;
        }

        /// <summary>
        /// The three forwarding handlers are detached first and reattached last, so the boxes'
        /// change events during these writes raise no DataChanged.
        /// </summary>
        public void SetValues(DOAzDist Newset)
        {
            this.nbDistance.DataChanged -= FireDisDataChanged;
            this.gbAzimuth.DataChanged -= FireAziDataChanged;
            this.gbAzimuthB.DataChanged -= FireAziDataChanged;
            this.Azimuth = Newset.Azimuth;
            this.AzimuthUnit = Newset.AzimuthUnit;
            this.AzimuthB = Newset.AzimuthB;
            this.DistanceUnit = Newset.DistanceUnit;
            // Detached while the selection is set so DistanceUnitChange neither fires nor
            // reapplies accuracy; the matching accuracy is applied directly instead. A unit other
            // than m or NM leaves combo and accuracy untouched.
            this.cbDist.SelectionChanged -= DistanceUnitChange;
            if (this.activeDistUnit == distanceUnit.NM) { this.cbDist.SelectedValue = " NM"; this.nbDistance.UseAccuracy(this.NMDistanceAccur); }
            else if (this.activeDistUnit == distanceUnit.m) { this.cbDist.SelectedValue = " m."; this.nbDistance.UseAccuracy(this.mDistanceAccur); }
            // Reattached only for a visible combo, matching the subscription EnableDistance makes.
            if (this.cbDist.Visibility == Visibility.Visible) { this.cbDist.SelectionChanged += DistanceUnitChange; }
            // Written after UseAccuracy, so the box already has the new unit's decimal count.
            this.Distance = Newset.Distance;
            this.Difference = Newset.Difference;
            this.nbDistance.DataChanged += FireDisDataChanged;
            this.gbAzimuth.DataChanged += FireAziDataChanged;
            this.gbAzimuthB.DataChanged += FireAziDataChanged;
        }

        void FireDataChange(object sender, ChangedDataType e)
        {
            if (DataChanged != null)
            {
                DataChanged(sender, e);
            }
        }

        /// <summary>
        /// Takes the unit from the text before the first dot: "NM" in any letter case gives NM,
        /// anything else metres, and the combo selection follows, which can raise
        /// DistanceUnitChange if it is subscribed. A string with no dot leaves unit and combo
        /// unchanged. The string is returned as given.
        /// </summary>
        private string DisplayAndGetDistanceUnit(string accurate)
        {
            string deelAccurate = accurate;
            String[] split = accurate.Split('.');
            if (split.Count() > 1)
            {
                this.activeDistUnit = distanceUnit.m;
                if (split[0].ToUpper().CompareTo("NM") == 0) { this.activeDistUnit = distanceUnit.NM; }

                switch (this.activeDistUnit)
                {
                    case distanceUnit.m:
                        {
                            this.cbDist.SelectedValue = " m."; break;
                        }
                    case distanceUnit.NM:
                        {
                            this.cbDist.SelectedValue = " NM"; break;
                        }
                    default: { break; }
                }
            }
            return deelAccurate;
        }
    }
}
