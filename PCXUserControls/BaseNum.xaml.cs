/*
 * Runs a WPF numeric entry box whose keystrokes are filtered, with a caption, a unit label and a
 * fixed number of decimals. SetAccurate turns a spec string into the decimal count, the unit text
 * and a meter factor, and the SetNum/GetNum methods format or parse values using that decimal
 * count. Either "." or "," is accepted as the decimal separator when reading text. The text "NaN"
 * with a red border marks an empty or invalid value, and typing into such a box clears it first.
 * Every text change, including programmatic ones, raises DataChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Globalization;


using GeneralControls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for BaseNum.xaml
    /// </summary>

    public partial class NumBase : UserControl
    {
        #region maindeclarations
        /// <summary>
        /// Raised from txtbx_Num_TextChanged with a ChangedDataType of type num, and only when a
        /// handler is attached.
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;

        /// <summary>
        /// positive makes IsCharAllowed refuse "-", while infinit, the constructor default, lets
        /// negative values be typed.
        /// </summary>
        public enum NumBaseType { positive, infinit };
        private NumBaseType _NMtype;
        /// <summary>
        /// Number of decimals used when formatting in SetNum and GetNum; SetAccurate resets it to 0
        /// and derives it again from its spec.
        /// </summary>
        private int accurate;

        /// <summary>
        /// Unit text shown in lblSize; SetAccurate appends to it without clearing it, so only
        /// ResetSizeLabel starts it over.
        /// </summary>
        string ASlabel = string.Empty;
        /// <summary>
        /// How many label units make one meter (1000 for "mm"), set by setToMeterFactor and put
        /// back to 1 by ResetSizeLabel.
        /// </summary>
        private int _meterFactor = 1;


        /// <summary>
        /// Border brush of the text box as first loaded, kept so the red error border from ResetNum
        /// can be undone.
        /// </summary>
        Brush StandardBorder;

        #endregion maindeclarations

        #region constructor


        public NumBase()
        {

            InitializeComponent();
            // Read after InitializeComponent so the brush comes from the loaded XAML.
            StandardBorder = this.txtbx_Num.BorderBrush;
            _NMtype = NumBaseType.infinit;
        }


        /// <summary>
        /// Swaps between two styles looked up in the control's own resources and records the state
        /// in interactive.
        /// </summary>
        public void Activate(bool active)
        {
            if (active)
            {
                this.txtbx_Num.Style = (Style)this.Resources["TxtBoxActiveStyle"];
                interactive = true;
            }
            else
            {
                this.txtbx_Num.Style = (Style)this.Resources["TxtBoxNotActiveStyle"];
                interactive = false;
            }
        }

        bool interactive;

        /// <summary>
        /// A two-character spec is a prefix letter plus one digit: "C" sets "sec.", "P" sets
        /// "ppm.", and "P3" gives 3 decimals. A spec starting with a digit takes that digit as the
        /// decimal count, and one holding "DIGITS" also sets the label "m.". Any other spec is
        /// scanned letter by letter, where letters before "." build the unit and letters after it
        /// count decimals.
        /// </summary>
        public void SetAccurate(string accuracy)
        {
            bool SepSet = false;
            accurate = 0;
            if (accuracy.Length > 0)
            {
                if (accuracy.Length == 2)
                {
                    if ((accuracy.Substring(0, 1)).ToUpper() == "C")
                        ASlabel = "sec.";
                    if ((accuracy.Substring(0, 1)).ToUpper() == "P")
                        ASlabel = "ppm.";
                    // GetNumericValue reads the second character as a digit, so "C2" gives 2
                    // decimals.
                    accurate = (int)char.GetNumericValue(accuracy, 1);
                }
                else
                {
                    if (char.IsNumber(accuracy, 0))
                    {
                        accurate = (int)char.GetNumericValue(accuracy, 0);
                        if (accuracy.ToUpper().Contains("DIGITS")) ASlabel = "m."; // nr of digits 
                    }
                    else // Size given
                    {
                        // Once an "S" has been seen, later "M" letters before the "." are skipped
                        // instead of added to the unit.
                        bool SizeSepSet = false;
                        foreach (char c in accuracy.ToUpper().ToArray())
                        {
                            switch (c)
                            {
                                case ' ':
                                    continue;
                                case 'C':
                                    ASlabel = ASlabel + "c";
                                    break;
                                case 'D':
                                    if (SepSet)
                                        accurate++;
                                    else
                                        ASlabel = ASlabel + "d";
                                    break;
                                case 'K':
                                    ASlabel = ASlabel + "k";
                                    break;
                                case 'M':
                                    // Before the "." an "M" adds "m", or "M" when an "N" is
                                    // already in the label, so "NM" yields "NM" and "MM" yields
                                    // "mm".
                                    if (SepSet)
                                        accurate++;
                                    else if (SizeSepSet)
                                        continue;
                                    else
                                    {
                                        char cc = 'm';
                                        if (ASlabel.Contains("N"))
                                            cc = 'M';
                                        ASlabel = ASlabel + cc;
                                    }
                                    break;
                                case 'N':
                                    if (SepSet)
                                        accurate++;
                                    else
                                        ASlabel = ASlabel + "N";
                                    break;
                                case 'S':
                                    SizeSepSet = true;
                                    break;
                                // "X" only counts a decimal place after the separator and adds
                                // nothing to the unit before it.
                                case 'X':
                                    if (SepSet)
                                        accurate++;
                                    break;
                                case '.':
                                    SepSet = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Runs before the trailing "." is added, so the switch still sees the bare
                        // unit: "MM.XX" yields "mm", factor 1000 and 2 decimals, then shows "mm.".
                        setToMeterFactor(ASlabel);
                        char last_char = ASlabel.Last();
                        if (last_char.CompareTo('m') == 0 || last_char.CompareTo('2') == 0)
                            ASlabel += ".";
                    }
                }
                SetSizeLabel();
            }
        }


        public int NrOfDecimals()
        {
            return accurate;
        }

        /// <summary>
        /// Sets the decimal count directly and leaves the unit label and meter factor untouched.
        /// </summary>
        public void UseAccuracy(int ac)
        {
            accurate = ac;
        }


        public NumBaseType Type
        {
            get
            {
                return _NMtype;
            }
            set
            {
                _NMtype = value;
            }
        }

        // Property og methods for the label
        #region label
        public void SetLabel(string itemText)
        {
            this.lblNumBase.Content = itemText;
        }
        #endregion label


        //Property og methods for handling the Number and displays
        #region NumberAndLabels
        public void SetSizeLabel()
        {
            // Shows the unit built by SetAccurate.
            this.lblSize.Content = ASlabel;
        }

        /// <summary>
        /// Adds the text for display only; ASlabel stays unchanged, so a later SetSizeLabel drops
        /// it.
        /// </summary>
        public void AddSizeLabelText(string text)
        {
            this.lblSize.Content = ASlabel + text;
        }

        public string GetSizeLabelText()
        {
            return this.lblSize.Content.ToString();
        }

        /// <summary>
        /// Clears the unit and meter factor so the next SetAccurate starts from an empty label.
        /// </summary>
        public void ResetSizeLabel()
        {
            ASlabel = string.Empty;
            this.lblSize.Content = string.Empty;
            _meterFactor = 1;
        }

        /// <summary>
        /// Clear the number in the box
        /// </summary>
        public void ClearNum()
        {
            ResetNum();
        }

        public void ErrorNum()
        {
            ResetNum();
        }

        /// <summary>
        /// Setting a string type Number in the TextBox
        /// </summary>
        /// <param name="Number"></param>
        public void SetNum(string Number)
        {
            // "NaN" maps to double.NaN, which the double overload turns into the error display.
            double D;
            if ((Number.CompareTo("NaN") == 0))
                 D = double.NaN;
            else
            {
                // The separator is picked from the input itself, so "3.5" and "3,5" both parse as
                // 3.5 whatever the current culture.
                NumberFormatInfo provider = new NumberFormatInfo();
                provider.NumberDecimalSeparator = ",";
                if (Number.Contains("."))
                    provider.NumberDecimalSeparator = ".";
                D = double.Parse(Number, NumberStyles.Any, provider);
            }
            SetNum(D);
        }

        /// <summary>
        /// Setting a double type Number in the TextBox
        /// </summary>
        /// <param name="Number"></param>
        public void SetNum(double Number)
        {
            // The text is written with the current culture's separator and exactly accurate
            // decimals, so 3.14159 with 2 decimals shows as "3.14" or "3,14".
            if (!double.IsNaN(Number))
            {
                NumberFormatInfo provider = new NumberFormatInfo();
                provider.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                provider.NumberDecimalDigits = accurate;
                // Puts back the normal border in case an earlier ResetNum turned it red.
                this.txtbx_Num.BorderBrush = StandardBorder;
                this.txtbx_Num.Text = string.Format((Number.ToString("F", provider)));
            }
            else
                ResetNum();
        }


        /// <summary>
        /// Getting a string type Number from the TextBox
        /// </summary>
        /// <returns></returns>
        public string GetNum()
        {
            // Returns the box value rounded to accurate decimals, keeping the separator the user
            // typed, so "2,5" with 3 decimals gives "2,500".
            string Num = string.Empty;
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ",";
            provider.NumberDecimalDigits = accurate;
            try
            {
                if (this.txtbx_Num.Text.Contains("."))
                    provider.NumberDecimalSeparator = ".";
                Num = string.Format(Convert.ToDouble(this.txtbx_Num.Text, provider).ToString("F", provider));
            }
            catch (FormatException)
            {
                // Text that cannot be parsed, such as an empty box, is reported as "NaN".
                Num = "NaN";
            }
            return Num;
        }

        /// <summary>
        /// Parses with the same separator rule as GetNum but returns the full value without
        /// rounding, or NaN when parsing fails.
        /// </summary>
        public double GetNumD()
        {
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ",";
            provider.NumberDecimalDigits = accurate;
            double dNum;
            try
            {
                if (this.txtbx_Num.Text.Contains("."))
                    provider.NumberDecimalSeparator = ".";
                dNum = Convert.ToDouble(this.txtbx_Num.Text, provider);
            }
            catch (FormatException)
            {
                dNum = double.NaN;
            }
            return dNum;
        }

        /// <summary>
        /// Marks the value as missing; the next accepted keystroke clears "NaN" and the red border
        /// in txtbx_Num_PreviewTextInput.
        /// </summary>
        public void ResetNum()
        {
            this.txtbx_Num.Text = "NaN";
            this.txtbx_Num.BorderBrush = Brushes.Red;
        }

        /// <summary>
        /// True only when GetNumD can read a number from the box.
        /// </summary>
        public bool ValidStatus()
        { 
            if(double.IsNaN(GetNumD()))
                return false;
            else
                return true;
        }

        #endregion NumberAndLabels

        #endregion constructor


        public int ToMeter
        {
            get { return _meterFactor; }
            // Assignments are ignored; the factor changes only through SetAccurate and
            // ResetSizeLabel.
            set { }
        }

        private bool MinSign
        {
            get { return _minSign; }
            set { _minSign = value; }
        }

        private bool _minSign = false;

        /// <summary>
        /// Runs before the TextBox inserts a typed character, and setting e.Handled to true stops
        /// that insertion. Characters refused by IsCharAllowed are dropped, and signs are placed by
        /// editing Text directly rather than at the caret.
        /// </summary>
        private void txtbx_Num_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsCharAllowed(e.Text);
            if (!e.Handled) // valid
            {
                // Taken from the text before this keystroke is applied.
                MinSign = this.txtbx_Num.Text.StartsWith("-");
                // With e.Handled still false, the typed character is inserted into the box that
                // has just been emptied.
                if (this.txtbx_Num.Text.CompareTo("NaN") == 0)
                {
                    txtbx_Num.Text = string.Empty;
                    txtbx_Num.BorderBrush = StandardBorder;
                    return;
                }
                // A minus always goes to the front of the text, wherever the caret is, and the
                // default insertion is suppressed.
                if (e.Text == "-")
                {
                    if (!MinSign)
                    {
                        this.txtbx_Num.Text = this.txtbx_Num.Text.Insert(0, e.Text);
                        MinSign = true;
                    }
                    e.Handled = true;
                    return;
                }
                // A plus removes a leading minus; without one it falls through and is inserted
                // like any other accepted character.
                if (e.Text == "+")
                {
                    if (MinSign)
                    {
                        txtbx_Num.Text = txtbx_Num.Text.Remove(0, 1);
                        MinSign = false;
                        e.Handled = true;
                        return;
                    }
                }
                // Typing in front of the minus puts the character just after it, so the sign stays
                // first.
                if (MinSign && txtbx_Num.CaretIndex == 0)
                {
                    if (txtbx_Num.Text.Length == 0)
                    {
                        txtbx_Num.Text = "-" + e.Text;
                        txtbx_Num.CaretIndex = 2;
                    }
                    else
                        txtbx_Num.Text = txtbx_Num.Text.Insert(1, e.Text);

                    e.Handled = true;
                    return;
                }
                e.Handled = false;
            }
        }

        /// <summary>
        /// Builds the text that would result, with a sign placed at the front and any other
        /// character appended, and accepts it only if double.Parse succeeds.
        /// </summary>
        private bool IsTextAllowed(string karakter, string comptext)
        {
            bool valid = IsCharAllowed(karakter);
            if (valid)
            {
                string testtext = string.Empty;
                if (karakter.CompareTo("-") == 0 || karakter.CompareTo("+") == 0)
                    testtext = karakter + comptext;
                else
                    testtext = comptext + karakter;

                NumberFormatInfo provider = new NumberFormatInfo();
                provider.NumberDecimalSeparator = ",";
                if (karakter.Contains("."))
                    provider.NumberDecimalSeparator = ".";
                try
                {
                    double val = double.Parse(testtext, NumberStyles.Any, provider);
                    valid = true;
                }
                catch (Exception)
                {
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Any text containing a digit is accepted. A "+" or "-" is accepted only if the box does
        /// not already contain that sign, and "-" is refused for the positive type. A "." or "," is
        /// accepted only while the box holds neither, so "12,5" refuses a further "." and only one
        /// separator is possible. Every other character is refused.
        /// </summary>
        private bool IsCharAllowed(string text)
        {
            Regex regexsign = new Regex("[-+]+");
            Regex regex = new Regex("[.,]+");
            Regex number = new Regex("[0-9]+");
            bool valid = false;
            if (!number.IsMatch(text))
            {
                if (regexsign.IsMatch(text))
                {
                    if (this.txtbx_Num.Text != null && !this.txtbx_Num.Text.Contains(text))
                    {
                        valid = true;
                        if (_NMtype == NumBaseType.positive && text == "-")
                            valid = false;
                    }
                }
                else
                {
                    if (regex.IsMatch(text))
                    {
                        if (this.txtbx_Num.Text != null)
                        {
                            valid = true;
                            if (regex.IsMatch(this.txtbx_Num.Text))
                                valid = false;
                        }
                    }
                    else
                    {
                        valid = false;
                    }
                }
            }
            else
            {
                valid = true;
            }
            return valid;
        }


        /// <summary>
        /// Fires for programmatic changes such as SetNum and ResetNum as well as for typing.
        /// </summary>
        private void txtbx_Num_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.DataChanged != null)
            {
                ChangedDataType cdt = new ChangedDataType();
                cdt.type = ChangedDataType.cdt.num;
                DataChanged(this, cdt);
            }
        }

        /// <summary>
        /// Only the lower-case units "mm", "cm" and "dm" scale; "m" and every other label,
        /// including "NM" or "km", give 1.
        /// </summary>
        private void setToMeterFactor(string Label)
        {
            switch (Label)
            {
                case "mm":
                    _meterFactor = 1000;
                    break;
                case "cm":
                    _meterFactor = 100;
                    break;
                case "dm":
                    _meterFactor = 10;
                    break;
                case "m":
                    _meterFactor = 1;
                    break;
                default:
                    _meterFactor = 1;
                    break;
            }

        }

        /// <summary>
        /// Selects the whole value on double-click so that typing replaces it.
        /// </summary>
        private void txtbx_Num_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

    }
}
