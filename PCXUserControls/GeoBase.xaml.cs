/*
 * Provides a WPF input control for one angle (longitude, latitude, azimuth or zone) that is shown
 * and edited as degrees-minutes-seconds, degrees-minutes or decimal degrees, with a hemisphere
 * toggle carrying the sign. SetGeo splits a signed double into the boxes of the current mode and
 * sets the toggle, while GetGeoD parses those boxes back, checks them against maxDeg, applies the
 * toggle's sign and returns NaN on any failure. DmsMode maps the dmsfield counter onto one of the
 * three panels, and SetNextMode reads the value, advances the counter and writes the value again
 * in the new format. SetAccurate must run before SetGeo or GetGeoD, because it creates the number
 * format both of them use. Keystroke filters and text-changed handlers keep input numeric, reset
 * bad entries and raise DataChanged to say which part changed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GeneralControls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for GeoBase.xaml
    /// Geobase: basis geo throughout proj and combines for degree, degree minutes and degree minute seconds input
    /// </summary>
    public partial class GeoBase : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The type picks the upper degree bound in maxDeg; zone has no case there and so keeps the
        /// default of 180.
        /// </summary>
        public enum GeoBaseType { longitude, latitude, azimuth, zone };
        private GeoBaseType _GBtype;

        /// <summary>
        /// Raised with a ChangedDataType whose type is hem, sec, min or deg, depending on which
        /// handler fired; it is only raised when there are subscribers.
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;
        /// <summary>
        /// Shared format for the decimal boxes, created only by SetAccurate; SetGeo and GetGeoD
        /// rewrite its digit count per mode, and GetGeoD also rewrites its decimal separator, so
        /// one method's settings carry over into the other's next call.
        /// </summary>
        private System.Globalization.NumberFormatInfo nimf;
        /// <summary>
        /// Number of formats cycled through by DmsMode; the DMSModes setter only lets it be 2 or 3.
        /// </summary>
        private int dmsmodes = 3;
        /// <summary>
        /// Counter that only grows (set by InitMode, incremented by SetNextMode); DmsMode reduces
        /// it modulo dmsmodes to get the visible format.
        /// </summary>
        private int dmsfield;
        /// <summary>
        /// Base number of decimals, set by SetAccurate; the seconds box uses it as is, minutes add
        /// 2 and decimal degrees add 4.
        /// </summary>
        private int accuracyDecSec;
        /// <summary>
        /// Last non-NaN value passed to SetGeo.
        /// </summary>
        private double origvalue = Double.NaN;
        /// <summary>
        /// Border brush captured at construction, used to undo the red border that ResetGeo sets.
        /// </summary>
        private System.Windows.Media.Brush StandardBorder;
        /// <summary>
        /// Used by IsCharAllowed to detect a decimal mark in typed text or in the box content.
        /// </summary>
        private Regex AlphabetPC = new Regex("[.,]+"); // decimal mark
        private Regex AlphabetM = new Regex("[0-9]+"); // number
        /// <summary>
        /// Chooses between the west/east and south/north buttons in SetHem; SetHemOptions sets it,
        /// independently of the Type property.
        /// </summary>
        private bool longitude = true; // only used for trans

        public GeoBase() : base()
        {
            InitializeComponent();
            // All degree boxes are assumed to share this border, so restoring any of them uses the
            // D box's original brush.
            StandardBorder = txtbx_D_D.BorderBrush;
            _GBtype = GeoBaseType.longitude;

            // A hemisphere toggle click only reports a hem change; the sign itself is read again
            // from bspmPM.SelectedValue at each GetGeoD call.
            bspmPM.ButtonClicked += new System.EventHandler(bspmPM_ButtonClicked);
        }

        /// <summary>
        /// Activate visual representation of usercontrol, change to green
        /// </summary>
        /// <param name="active"></param>
        public void Activate(bool active)
        {
            // Both branches style all six boxes in the three panels, including the hidden ones, so
            // switching mode later keeps the same look.
            bspmPM.Activate(active);
            if (active)
            {
                this.txtbx_DMS_D.Style = (Style)Resources["TxtBoxActiveStyle"];
                this.txtbx_DMS_M.Style = (Style)Resources["TxtBoxActiveStyle"];
                this.txtbx_DMS_S.Style = (Style)Resources["TxtBoxActiveStyle"];

                this.txtbx_DM_D.Style = (Style)Resources["TxtBoxActiveStyle"];
                this.txtbx_DM_M.Style = (Style)Resources["TxtBoxActiveStyle"];

                this.txtbx_D_D.Style = (Style)Resources["TxtBoxActiveStyle"];
            }
            else
            {
                this.txtbx_DMS_D.Style = (Style)Resources["TxtBoxNotActiveStyle"];
                this.txtbx_DMS_M.Style = (Style)Resources["TxtBoxNotActiveStyle"];
                this.txtbx_DMS_S.Style = (Style)Resources["TxtBoxNotActiveStyle"];

                this.txtbx_DM_D.Style = (Style)Resources["TxtBoxNotActiveStyle"];
                this.txtbx_DM_M.Style = (Style)Resources["TxtBoxNotActiveStyle"];

                this.txtbx_D_D.Style = (Style)Resources["TxtBoxNotActiveStyle"];
            }
        }

        /// <summary>
        /// Shows or hides the hemisphere toggle and sets its initial side from the string's first
        /// letter: "W..." selects west, any other string containing W selects east; without W, a
        /// leading S or Z selects south, anything else north. An empty string hides the toggle and
        /// leaves the side unchanged.
        /// </summary>
        public void SetHemOptions(string hemisphere)
        {
            this.bspmPM.Visibility = System.Windows.Visibility.Visible;
            if (hemisphere.Length == 0) bspmPM.Visibility = System.Windows.Visibility.Hidden;
            else
                if (hemisphere.Contains("W")) // turn toggle Button Wx
                {
                    longitude = true;
                    // Substring(0, 1) is safe here because the empty string was handled above and
                    // a string containing W has at least one character.
                    if (hemisphere.Substring(0, 1).CompareTo("W") == 0) bspmPM.SelectWest();
                    else bspmPM.SelectEast();
                }
                else
                {
                    longitude = false;
                    if ((hemisphere.Substring(0, 1).CompareTo("S") == 0) || (hemisphere.Substring(0, 1).CompareTo("Z") == 0)) bspmPM.SelectSouth();
                    else bspmPM.SelectNorth();
                }
        }

        public void SetLabel(string itemText)
        {
            lblGeoBase.Content = itemText;
        }

        /// <summary>
        /// Set decimal accuracy of input value for decimal separator precision
        /// </summary>
        /// <param name="accuracy">mode letter (D, M or S) and a digit giving the number of decimals</param>
        /// <param name="newmode">input mode derived from the mode letter</param>
        public void SetAccurate(string accuracy, out int newmode)
        {
            // Parses a format pattern: the last D, M or S letter sets newmode (2 = D, 1 = DM, 0 =
            // DMS, matching DmsMode), and a digit sets accuracyDecSec directly. After a '.', the
            // letters that follow are counted as decimals instead, and that count, less 2 per mode
            // step, replaces the digit value.
            accuracyDecSec = 0;
            newmode = 0;
            int decimalLetters = -1;

            foreach (char ch in accuracy.ToUpper().ToArray())
            {
                // Counting happens before the switch, so a letter after the '.' counts as a
                // decimal and still changes newmode.
                if (decimalLetters >= 0 && Char.IsLetter(ch)) decimalLetters++;   // "ddd mm ss.ss": decimals as letters
                switch (ch)
                {
                    case 'D':
                        newmode = 2;
                        break;
                    case 'M':
                        newmode = 1;
                        break;
                    case 'S':
                        newmode = 0;
                        break;
                    case '.':
                        decimalLetters = 0;
                        break;
                    default:
                        if (Char.IsNumber(ch))
                        {
                            accuracyDecSec = (int) Char.GetNumericValue(ch);
                        }
                        break;
                }
            }
            // Traced example: "ddd.dddd" gives newmode 2 and 4 letters, so 4 - 4 = 0, and SetGeo
            // then shows 0 + 4 = 4 decimals; "ddd mm ss.ss" gives newmode 0 and 2 letters, so 2
            // decimals on the seconds. With no '.', the value of the last digit stays, for example
            // "D6" gives 6.
            if (decimalLetters >= 0) accuracyDecSec = Math.Max(0, decimalLetters - 2 * newmode);

            // The separator comes from the current culture here, but GetGeoD later overwrites it
            // with "," or "." based on what the user typed.
            this.nimf = new System.Globalization.NumberFormatInfo()
            {
                NumberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator,
                NumberDecimalDigits = accuracyDecSec
            };
        }

        public GeoBaseType Type
        {
            get { return _GBtype; }
            set { _GBtype = value; }
        }

        /// <summary>
        /// Set visual in which format...
        /// </summary>
        /// <param name="mode"></param>
        public void InitMode(int mode)
        {
            // Only the panel for the new mode is made visible; unlike SetNextMode, none are
            // hidden, so this is meant for the first setup.
            this.dmsfield = mode;
            switch (DmsMode())
            {
                case 0: // DMS - Degree Minutes Second - Original
                    this.spDMS.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 1: // DM - Degree Minutes
                    this.spDM.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 2: // D - Degree
                    this.spD.Visibility = System.Windows.Visibility.Visible;
                    break;
                default: // DM
                    this.spDM.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Values other than 2 or 3 are silently ignored, so dmsmodes stays valid for the modulo in
        /// DmsMode.
        /// </summary>
        public int DMSModes
        {
            get { return this.dmsmodes; }
            set 
            {
                if ((value > 1) && (value <= 3)) this.dmsmodes = value;
            }
        }

        /// <summary>
        /// Function increment mode into a new mode and 
        /// select new input-format: DMS/DM/D
        /// </summary>
        public void SetNextMode()
        {
            // The value has to be read before dmsfield changes, because GetGeoD parses the boxes
            // of the current mode; an invalid entry gives NaN and SetGeo then calls ResetGeo.
            double geod = GetGeoD(); // get Original data > mode is to be update to show a new Value setGeo
            this.spDMS.Visibility = System.Windows.Visibility.Hidden;
            this.spDM.Visibility = System.Windows.Visibility.Hidden;
            this.spD.Visibility = System.Windows.Visibility.Hidden;

            // With 3 modes the cycle is DMS, DM, D, DMS, and so on; with 2 modes, DmsMode makes it
            // alternate between D and DM.
            this.dmsfield += 1;
            switch (DmsMode())
            {
                case 0: // DMS 
                    this.spDMS.Visibility = System.Windows.Visibility.Visible;
                    SetGeo(geod);
                    break;
                case 1: // DM
                    this.spDM.Visibility = System.Windows.Visibility.Visible;
                    SetGeo(geod);
                    break;
                case 2: // D
                    this.spD.Visibility = System.Windows.Visibility.Visible;
                    SetGeo(geod);
                    break;
                default: // DM
                    this.spDM.Visibility = System.Windows.Visibility.Visible;
                    SetGeo(geod);
                    break;
            }
        }

        /// <summary>
        /// Writes a signed value into the current mode's boxes: the sign goes to the hemisphere
        /// toggle, the magnitude is split into parts, and the borders are reset to normal. NaN
        /// clears all boxes through ResetGeo instead.
        /// </summary>
        public void SetGeo(double GeoValue)
        {
            if (!Double.IsNaN(GeoValue))
            {
                this.origvalue = GeoValue;
                double geoval = GeoValue;
                int mode = DmsMode();
                switch (mode)
                {
                    case 0:
                        this.SetHem(geoval < 0);

                        geoval = Math.Abs(geoval);
                        nimf.NumberDecimalDigits = accuracyDecSec;

                        // Traced example: 12.51 gives 12 degrees, floor(0.51 * 60) = 30 minutes
                        // and (30.6 - 30) * 60 = 36 seconds.
                        int _geod = (int)Math.Floor(geoval);
                        double _geomod = Math.Abs(Math.Floor((geoval - _geod) * 60));
                        double _geomodsec = Math.Abs((((geoval - _geod) * 60) - _geomod) * 60);
                        // Seconds that would display as 60 are carried over: with 2 decimals,
                        // 10.9999999 gives 59 minutes and 59.99964 seconds, which rounds to 60.00,
                        // so the seconds become 0, the minutes 60, and then the next check makes
                        // that 11 degrees 0 minutes.
                        if (Math.Round(_geomodsec, nimf.NumberDecimalDigits) >= 60)
                        {
                            _geomodsec = 0;
                            _geomod += 1;
                        }
                        if (_geomod >= 60)
                        {
                            _geomod = 0;
                            _geod += 1;
                        }
                        int _geomo = (int)_geomod;

                        this.txtbx_DMS_D.BorderBrush = StandardBorder;
                        this.txtbx_DMS_M.BorderBrush = StandardBorder;
                        this.txtbx_DMS_S.BorderBrush = StandardBorder;
                        
                        this.txtbx_DMS_D.Text = _geod.ToString();
                        this.txtbx_DMS_M.Text = _geomo.ToString();
                        // The "F" format takes its decimals from nimf.NumberDecimalDigits, which
                        // was just set to accuracyDecSec.
                        this.txtbx_DMS_S.Text = String.Format(_geomodsec.ToString("F", nimf));
                        break;
                    case 1:
                        this.SetHem(geoval < 0);

                        geoval = Math.Abs(geoval);
                        // Degrees-minutes shows two more decimals than seconds would, since the
                        // minutes carry the seconds' part as a fraction.
                        nimf.NumberDecimalDigits = accuracyDecSec + 2;

                        int _dm_geod = (int)Math.Floor(geoval);
                        double _dm_geomod = Math.Abs((geoval - _dm_geod) * 60);
                        // Tolerance gives 59 followed by as many 9 decimals as are displayed
                        // (59.99 for 2), so minutes at or above it roll over to 0 and add one
                        // degree, to avoid showing 60.00.
                        if ((_dm_geomod - Tolerance(nimf.NumberDecimalDigits)) >= 0)
                        {
                            _dm_geomod = 0;
                            _dm_geod += 1;
                        }
                        this.txtbx_DM_M.BorderBrush = StandardBorder;
                        this.txtbx_DM_D.BorderBrush = StandardBorder;
                        this.txtbx_DM_D.Text = String.Format("{0}", _dm_geod);
                        this.txtbx_DM_M.Text = String.Format(_dm_geomod.ToString("F", nimf));
                        break;
                    case 2:
                        this.SetHem(geoval < 0);

                        geoval = Math.Abs(geoval);
                        // Decimal degrees show four more decimals than the base accuracy.
                        nimf.NumberDecimalDigits = accuracyDecSec + 4;

                        this.txtbx_D_D.BorderBrush = StandardBorder;
                        this.txtbx_D_D.Text = String.Format(geoval.ToString("F", nimf));
                        break;
                    default:
                        break;
                }
            }
            else ResetGeo();
        }

        /// <summary>
        /// Parses the current mode's boxes into a signed decimal-degree value; returns NaN when a
        /// box cannot be parsed or a part is out of range (seconds and minutes in 0 to below 60,
        /// degrees in 0 to below maxDeg).
        /// </summary>
        public double GetGeoD()
        {
            double geod = Double.NaN;
            int mode = DmsMode();
            switch (mode)
            {
                case 0: // DMS
                    Decimal deg = 0, minutes = 0;
                    Decimal sec = 0.0m;
                    this.nimf.NumberDecimalDigits = accuracyDecSec;
                    try
                    {
                        // The degree box is parsed with the current culture, so the "NaN" that
                        // ResetGeo writes fails here and the whole result is NaN.
                        deg = Convert.ToDecimal(this.txtbx_DMS_D.Text);
                        try { minutes = (String.IsNullOrEmpty(this.txtbx_DMS_M.Text)) ? 0 : Convert.ToDecimal(this.txtbx_DMS_M.Text); }
                        catch (FormatException) { return geod; }
                        try
                        {
                            if (String.IsNullOrEmpty(this.txtbx_DMS_S.Text))
                                sec = 0.0m;
                            else
                            {
                                // The seconds separator follows the user's text, "." if present,
                                // otherwise ","; this overwrites the culture separator set by
                                // SetAccurate for every later use of nimf.
                                this.nimf.NumberDecimalSeparator = ",";
                                if (this.txtbx_DMS_S.Text.Contains(".")) this.nimf.NumberDecimalSeparator = ".";
                                sec = Decimal.Parse(this.txtbx_DMS_S.Text, this.nimf);
                            }
                            if ((sec >= 0.0m && sec < 60.0m) &&
                                (minutes >= 0.0m && minutes < 60.0m) &&
                                (deg >= Decimal.Zero && deg < maxDeg()))
                            {
                                // Traced example: 12° 30' 36" gives 12 + 30/60 + 36/3600 = 12.51;
                                // decimal arithmetic keeps the sum exact before the single
                                // conversion to double.
                                double geoval = (double)((deg) + (minutes / 60) + (sec / 3600));
                                // The value is negative unless the toggle's selected value
                                // contains E, O or N in any case.
                                if (this.bspmPM.SelectedValue.ToUpper().IndexOfAny(new char[] { 'E', 'O', 'N' }) == -1)
                                    geoval = -1.0 * geoval;
                                geod = geoval;
                            }
                        }
                        catch (FormatException) { geod = Double.NaN; }
                    }
                    catch (FormatException) { geod = Double.NaN; }
                    break;
                case 1: // DM
                    Decimal deg_dm = 0;
                    Decimal minutes_dm = 0;
                    this.nimf.NumberDecimalDigits = accuracyDecSec + 2;
                    try
                    {
                        // An empty or "NaN" degree box throws FormatException and gives NaN, while
                        // an empty minutes box counts as 0.
                        deg_dm = Convert.ToDecimal(this.txtbx_DM_D.Text);
                        try
                        {
                            if (String.IsNullOrEmpty(this.txtbx_DM_M.Text)) minutes_dm = 0;
                            else
                            {
                                this.nimf.NumberDecimalSeparator = ",";
                                if (this.txtbx_DM_M.Text.Contains(".")) this.nimf.NumberDecimalSeparator = ".";
                                minutes_dm = Convert.ToDecimal(this.txtbx_DM_M.Text, this.nimf);
                            }
                        }
                        catch (FormatException) { return geod; }
                        if ((minutes_dm >= 0 && minutes_dm < 60) && (deg_dm >= 0 && deg_dm < maxDeg()))
                        {
                            double geoval = (double)(deg_dm + (minutes_dm / 60));
                            if (this.bspmPM.SelectedValue.ToUpper().IndexOfAny(new char[] { 'E', 'O', 'N' }) == -1)
                                geoval = -1.0 * geoval;
                            geod = geoval;
                        }
                    }
                    catch (FormatException) { geod = Double.NaN; }
                    break;
                case 2: // D
                    Decimal deg_d = 0.0m;
                    this.nimf.NumberDecimalDigits = accuracyDecSec + 4;
                    try
                    {
                        this.nimf.NumberDecimalSeparator = ",";
                        if (this.txtbx_D_D.Text.Contains(".")) this.nimf.NumberDecimalSeparator = ".";
                        // An empty box throws FormatException here, so decimal-degree mode gives
                        // NaN for empty input.
                        deg_d = Convert.ToDecimal(this.txtbx_D_D.Text, this.nimf);
                        if (deg_d >= 0.0m && deg_d < maxDeg())
                        {
                            double geoval = (double)((double)deg_d);
                            if (this.bspmPM.SelectedValue.ToUpper().IndexOfAny(new char[] { 'E', 'O', 'N' }) == -1)
                                geoval = -1.0 * geoval;
                            geod = geoval;
                        }
                    }
                    catch (FormatException) { geod = Double.NaN; }
                    break;
            }
            return geod;
        }

        /// <summary>
        /// Marks the value as missing: all degree boxes read "NaN" and get red borders, and the
        /// sub-fields get zeros. GetGeoD then returns NaN until the user types a degree.
        /// </summary>
        public void ResetGeo()
        {
            this.txtbx_DMS_D.Text = "NaN";
            this.txtbx_DMS_M.Text = "0";
            this.txtbx_DMS_S.Text = "0.0";

            this.txtbx_DM_D.Text = "NaN";
            this.txtbx_DM_M.Text = "0.0";
            this.txtbx_D_D.Text = "NaN";

            this.txtbx_DMS_D.BorderBrush = Brushes.Red;
            this.txtbx_DM_D.BorderBrush = Brushes.Red;
            this.txtbx_D_D.BorderBrush = Brushes.Red;
        }

        /// <summary>
        /// True only when the current mode's boxes parse and are in range, so it reflects what is
        /// on screen, not the last value given to SetGeo.
        /// </summary>
        public bool ValidStatus()
        {
            if (Double.IsNaN(GetGeoD())) return false;
            return true;
        }

        /// <summary>
        /// Maps dmsfield onto a format: with 3 modes, 0, 1, 2 mean DMS, DM, D. With 2 modes the
        /// result is mirrored to 2 - (dmsfield % 2), so dmsfield 0 gives D and 1 gives DM, and DMS
        /// is never shown.
        /// </summary>
        public int DmsMode()
        {
            int mode = this.dmsfield % this.DMSModes;
            mode = (this.DMSModes == 2) ? 2 - mode : mode;

            return mode;
        }

        #region Event
        private void bspmPM_ButtonClicked(object sender, System.EventArgs e)
        {
            if (this.DataChanged != null)
            {
                ChangedDataType ChngdDT = new ChangedDataType();
                ChngdDT.type = ChangedDataType.cdt.hem;
                this.DataChanged(this, ChngdDT);
            }
        }
        /// <summary>
        /// Builds 59 plus numberofdigits nines after the decimal point: 1 digit gives 59.9 and 3
        /// digits give 59.999; 0 or fewer digits give 59.
        /// </summary>
        private double Tolerance(int numberofdigits)
        {
            double ret = 59;
            if (numberofdigits > 0)
            {
                double sub = 9;
                for (int i = 1; i < numberofdigits; i++)
                {
                    sub = sub * 10 + 9;
                }
                ret += Math.Pow(10, -numberofdigits) * sub;
            }
            return ret;
        }
        /// <summary>
        /// Upper bound for the degree part, used as an exclusive limit in GetGeoD and as an
        /// inclusive limit in the text-changed handlers; each typed bound has scale 8 as its
        /// comments show, so an exact 90, 180 or 360 still passes, while zone keeps 180.
        /// </summary>
        private Decimal maxDeg()
        {
            Decimal ret = new Decimal(180);
            switch (this._GBtype)
            {
                case GeoBaseType.azimuth:
                    ret = new Decimal(1640261633, 8, 0, false, (byte)8); // 360.00000001
                    break;
                case GeoBaseType.latitude:
                    ret = new Decimal(410065409, 2, 0, false, (byte)8); // 90.00000001
                    break;
                case GeoBaseType.longitude:
                    ret = new Decimal(820130817, 4, 0, false, (byte)8); // 180.00000001
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// PM-oN sign manipulator.
        /// </summary>
        /// <param name="negative">false = Pos; true = Neg</param>
        private void SetHem(bool negative)
        {
            // Which pair of buttons is used depends on the longitude field set by SetHemOptions,
            // not on the Type property.
            if (this.longitude)
            {
                if (negative) this.bspmPM.SelectWest();
                else this.bspmPM.SelectEast();
            }
            else
            {
                if (negative) this.bspmPM.SelectSouth();
                else this.bspmPM.SelectNorth();
            }
        }

        #endregion
        #region EventsTxtbx
        private void txtbx_DMS_D_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A rejected character is marked as handled, so the TextBox does not insert it.
            e.Handled = !IsCharAllowed(e.Text, null);
            if (e.Handled == false)
            {
                // The first accepted key in a box showing "NaN" clears the placeholder and its red
                // border, so the typed digit does not end up after "NaN".
                if (this.txtbx_DMS_D.Text.CompareTo("NaN") == 0)
                {
                    this.txtbx_DMS_D.Text = String.Empty;
                    this.txtbx_DMS_D.BorderBrush = StandardBorder;
                }
            }
        }
        private void txtbx_DMS_M_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Null box content means a decimal mark is never accepted, so whole minutes only in
            // DMS mode.
            e.Handled = !IsCharAllowed(e.Text, null);
        }
        private void txtbx_DMS_S_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Passing the current content allows one decimal mark in the seconds; a second one is
            // refused.
            e.Handled = !IsCharAllowed(e.Text, this.txtbx_DMS_S.Text);
        }

        private void txtbx_DM_D_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsCharAllowed(e.Text, null);
            if (e.Handled == false)
            {
                if (this.txtbx_DM_D.Text == "NaN")
                {
                    this.txtbx_DM_D.Text = String.Empty;
                    this.txtbx_DM_D.BorderBrush = StandardBorder;
                }
            }
        }
        private void txtbx_DM_M_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsCharAllowed(e.Text, this.txtbx_DM_M.Text);
        }

        private void txtbx_D_D_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsCharAllowed(e.Text, this.txtbx_D_D.Text);
            if (e.Handled == false)
            {
                if (this.txtbx_D_D.Text.CompareTo("NaN") == 0)
                {
                    this.txtbx_D_D.Text = String.Empty;
                    this.txtbx_D_D.BorderBrush = StandardBorder;
                }
            }
        }

        /// <summary>
        /// Function that checks input of digits on property panel in item. 
        /// Reject input of not Double value. Only for '.' ',' - signs
        /// </summary>
        /// <returns>allowed</returns>
        private bool IsCharAllowed(string text, string boxContent)
        {
            bool allowed = false;
            if (!this.AlphabetM.IsMatch(text)) // not matching geodata '87245.34' for DMS, '6782.234' for DM, '82234.3245325' for Decimal
            {
               if (AlphabetPC.IsMatch(text)) // Matching '.', ',' in string geodata
               {
                   if (boxContent != null)
                   {
                        allowed = true;
                        if (AlphabetPC.IsMatch(boxContent)) allowed = false;
                    }
                }
                else allowed = false; // not '.' or ','
            }
            else allowed = true; // is number

            return allowed;
        }
        #endregion

        #region EventTxtbxChanged
        /// <summary>
        /// After a sub-field edit, the whole value is parsed again from the current mode's boxes;
        /// if it is invalid or above maxDeg, the edited box is set to "0.0" (which raises this
        /// event again), and subscribers are then told that seconds changed.
        /// </summary>
        private void txtbx_MAXSx_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(((TextBox)sender).Text))
            {
                double geoval = Math.Abs(GetGeoD());
                if (Double.IsNaN(geoval))
                {
                    ((TextBox)sender).Text = "0.0";
                }
                else
                    if ((geoval < 0) || (geoval > (double)maxDeg()))
                    {
                        ((TextBox)sender).Text = "0.0";
                    }
            }

            if (this.DataChanged != null)
            {
                ChangedDataType ChngdDT = new ChangedDataType();
                ChngdDT.type = ChangedDataType.cdt.sec;
                this.DataChanged(this, ChngdDT);
            }
        }

        /// <summary>
        /// Same check as for seconds, but the box is reset to "0" and subscribers are told that
        /// minutes changed.
        /// </summary>
        private void txtbx_MAXMx_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(((TextBox)sender).Text))
            {
                double geoval = Math.Abs(GetGeoD());
                if (Double.IsNaN(geoval))
                {
                    ((TextBox)sender).Text = "0";
                }
                else
                    if ((geoval < 0) || (geoval > (double)maxDeg()))
                        ((TextBox)sender).Text = "0";
            }

            if (this.DataChanged != null)
            {
                ChangedDataType ChngdDT = new ChangedDataType();
                ChngdDT.type = ChangedDataType.cdt.min;
                this.DataChanged(this, ChngdDT);
            }
        }

        /// <summary>
        /// For a degree edit that leaves the value invalid or out of range, every box is reset
        /// through ResetGeo instead of only the edited one; subscribers are then told that degrees
        /// changed.
        /// </summary>
        private void txtbx_MAXDx_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(((TextBox)sender).Text))
            {
                double geoval = Math.Abs(GetGeoD());
                if (Double.IsNaN(geoval))
                {
                    ResetGeo();
                }
                else
                    if ((geoval < 0) || (geoval > (double)maxDeg()))
                        ResetGeo();
            }

            if (this.DataChanged != null)
            {
                GeneralControls.ChangedDataType ChngdDT = new ChangedDataType();
                ChngdDT.type = GeneralControls.ChangedDataType.cdt.deg;
                this.DataChanged(this, ChngdDT);
            }
        }
        #endregion

        #region Focus
        /// <summary>
        /// Selecting all on focus lets the next typed character replace the whole entry, including
        /// a "NaN" placeholder.
        /// </summary>
        private void txtbx_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Double-click selects the whole entry rather than one word, so "12.5" is not split at the
        /// decimal mark.
        /// </summary>
        private void txtbx_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
        #endregion
    }
}
