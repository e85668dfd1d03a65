/*
 * Edits one height value in a text box together with a reference surface picked from a combobox.
 * MSLVisible chooses between two sets of three references: NAP, ellipsoid and MSL, or
 * NLGEO2018/NAP, LAT2018 and ellipsoid. Rebuilding the list resets the choice to the first entry.
 * Hoogte formats and parses the text with a fixed number of decimals and shows missing values as
 * NaN with a red border. The Is…Reference properties test the selected reference text, and the
 * hoog class pairs an ID with a description for the height options the panel stores.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralControls;
using System.Windows.Media;
using System.ComponentModel;
using System.Globalization;

namespace PCXUserControls
{
    public partial class RDHeightPanel : UserControl
    {
        #region Datafields
        /// <summary>
        /// Decimals shown by SetNum; for example, 12.3456 is shown as 12.346.
        /// </summary>
        int accurate = 3;
        private bool _MSLVisible = true;
        /// <summary>
        /// Captured in InitializeFields so that SetNum can restore the border after ResetNum has
        /// turned it red.
        /// </summary>
        Brush StandardBorder;
        private List<hoog> _hgtOptions;
        private hoog _selectedH;
        #endregion

        #region Constructor
        public RDHeightPanel()
        {
            InitializeComponent();
            InitializeFields();
        }
        #endregion

        #region public properties
        /// <summary>
        /// De hoogte 
        /// </summary>
        public Double Hoogte
        {
            get
            { return GetNumD(); }
            set
            { SetNum(value); }
        }

        public bool MSLVisible
        {
            get
            {
                return _MSLVisible;
            }
            set
            {
                _MSLVisible = value;
                // Rebuilds the reference list, which also resets the selection to the first entry.
                InitializeFields();
            }
        }

        public string HeightReference 
        {
            get
            {
                return cmbxHRef.SelectedValue as string;
            }
            set
            {
                // Matching is by substring and in this order, so the indexes must follow the list
                // order built in InitializeFields. A value that matches nothing leaves the
                // selection as it is, and a null value throws.
                if (MSLVisible)
                {
                    if (value.Contains("NAP"))
                    {
                        cmbxHRef.SelectedIndex = 0;
                    }
                    else if (value.Contains("ellipsoid"))
                    {
                        cmbxHRef.SelectedIndex = 1;
                    }
                    else if (value.Contains("MSL"))
                    {
                        cmbxHRef.SelectedIndex = 2;
                    }
                }
                else // op basis van NLGEO2018, LAT en ellipsoidische hoogte
                {
                    // For example, 'm. above NLGEO2018/NAP' matches NLGEO2018 and selects index 0,
                    // while a plain 'NAP' matches nothing in this list.
                    if (value.Contains("NLGEO2018"))
                    {
                        cmbxHRef.SelectedIndex = 0;
                    }
                    else if (value.Contains("LAT"))
                    {
                        cmbxHRef.SelectedIndex = 1;
                    }
                    else if (value.Contains("ellipsoid"))
                    {
                        cmbxHRef.SelectedIndex = 2;
                    }
                }
            }
        }

        public bool IsEllipsHeightReference 
        {
            get
            {
                // These tests read the selected text, so a selection must exist. In the second
                // list, 'm. above NLGEO2018/NAP' also counts as NAP.
                return HeightReference.Contains("ellips");
            }
        }

        public bool IsNAPHeightReference
        {
            get
            {
                return HeightReference.Contains("NAP");
            }
        }

        public bool IsLATHeightReference
        {
            get
            {
                return HeightReference.Contains("LAT");
            }
        }

        public bool IsMSLHeightReference
        {
            get
            {
                return HeightReference.Contains("MSL");
            }
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Displayfields in init state
        /// </summary>
        private void InitializeFields()
        {
            StandardBorder = this.txtbx_Num.BorderBrush;
            lblNumBase.Content = ("Height:");


            List<string> items = new List<string>();
            if (MSLVisible)
            {
                items.Add("m. above NAP");
                items.Add("m. above ellipsoid");
                items.Add("m. above MSL");
            }
            else
            {
                items.Add("m. above NLGEO2018/NAP");
                items.Add("m. above LAT2018");
                items.Add("m. above ellipsoid");
            }

            cmbxHRef.ItemsSource = items;
            // Index 0 is NAP or NLGEO2018/NAP, depending on MSLVisible.
            cmbxHRef.SelectedIndex = 0;
        }

        /// <summary>
        /// Plain stored values for callers; setting them does not change the combobox.
        /// </summary>
        public List<hoog> hgtOptions 
        {
            get { return _hgtOptions; }
            set { _hgtOptions = value; }
        }

        public hoog Selectedhoogte
        {
            get { return _selectedH; }
            set { _selectedH = value; }
        }

        private void SetNum(Double Number)
        {
            if (!Double.IsNaN(Number) )
            {
                System.Globalization.NumberFormatInfo floaty = new System.Globalization.NumberFormatInfo();
                // Output uses the current culture's decimal separator with 'accurate' decimals, so
                // 2.5 shows as 2.500 or 2,500.
                floaty.NumberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                floaty.NumberDecimalDigits = accurate;

                this.txtbx_Num.BorderBrush = this.StandardBorder;
                this.txtbx_Num.Text = string.Format(Number.ToString("F", floaty));
               
            }
            else
            {
                // NaN is shown as the text NaN with a red border instead of being formatted.
                ResetNum();
            }
        }

        public double GetNumD()
        {
            System.Globalization.NumberFormatInfo floaty = new System.Globalization.NumberFormatInfo();
            // A comma is the default separator and a point is used when the text contains one, so
            // '2,5' and '2.5' both read as 2.5. 'NaN' reads back as NaN, and text that does not
            // parse, including empty text, gives NaN.
            floaty.NumberDecimalSeparator = ",";
            floaty.NumberDecimalDigits = accurate;
            Double OutNum = 0.0;
            try
            {
                if (txtbx_Num.Text.Contains(".")) { floaty.NumberDecimalSeparator = "."; }
                OutNum = System.Convert.ToDouble(txtbx_Num.Text, floaty);
            }
            catch (FormatException)
            {
                OutNum = double.NaN;
            }

            return OutNum;
        }

        public void ResetNum()
        {
            this.txtbx_Num.Text = "NaN";
            txtbx_Num.BorderBrush = Brushes.Red;
        }

        #endregion
    }
    /// <summary>
    /// class met de hoogtes en beschrijvingen
    /// </summary>
    public class hoog
    {
        public string ID
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
        public hoog(string ID, string description)
        {
            this.ID = ID;
            this.Description = description;
        }
    }
}
