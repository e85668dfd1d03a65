/*
 * Keeps a date picker and a decimal-year epoch box in step, converting in whichever direction the
 * focused control dictates. The focus flags stop a programmatic update of one control from
 * converting back into the other. Every change of the epoch box, typed or converted, is raised
 * again as DataChanged.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for EpochTimeControl.xaml
    /// </summary>
    public partial class EpochTimeControl : UserControl
    {

        public event EventHandler<GeneralControls.ChangedDataType> DataChanged;

        public EpochTimeControl()
        {
            this.InitializeComponent();
            this.pickerdate.SelectedDate = DateTime.Now;

            this.epoch.SetAccurate("m.xx");
            this.epoch.SetNum(DateToEpoch(this.pickerdate.SelectedDate));
            this.epoch.lblNumBase.Width = 60;
            this.epoch.txtbx_Num.Width = 80;
            this.epoch.lblSize.Width = 0;
            this.epoch.SetLabel("Epoch");
        }

        public double SelectedEpoch
        {
            get { return this.epoch.GetNumD(); }
        }

        public DateTime? selectedDateEpoch
        {
            get { return this.pickerdate.SelectedDate; }
        }

        /// <summary>
        /// Set and cleared by the focus handlers below; only the control holding focus pushes its
        /// value into the other.
        /// </summary>
        private bool epochFocus { get; set; }
        private bool DatepickerFocus { get; set; }

        private void Epoch_DataChanged(object sender, GeneralControls.ChangedDataType e)
        {
            if (this.epochFocus)
            {
                this.pickerdate.SelectedDate = EpochToDate(this.epoch.GetNumD());
            }

            if (this.DataChanged != null)
            {
                GeneralControls.ChangedDataType res = new GeneralControls.ChangedDataType();
                res.type = GeneralControls.ChangedDataType.cdt.num;
                this.DataChanged(this, res);
            }
        }

        private void Pickerdate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DatepickerFocus)
            {
                this.epoch.SetNum(DateToEpoch(this.pickerdate.SelectedDate));
            }
        }


        /// <summary>
        /// Adds the elapsed fraction of the year to the year number, dividing by 366 in leap years
        /// and 365.25 otherwise, with time of day counted. A value 181 days into a non-leap year N
        /// gives N + 181/365.25 ≈ N.4956. No date gives NaN.
        /// </summary>
        private double DateToEpoch(DateTime? InputDate)
        {
            double epoch = double.NaN;
            if (InputDate.HasValue)
            {
                DateTime date = InputDate.Value;
                int year = date.Year;
                double periode = (DateTime.IsLeapYear(year)) ? 366.0 : 365.25;
                double length = (date - new DateTime(year, 1, 1)).TotalDays;
                double fractie = (length / periode);
                epoch = Convert.ToDouble(year, System.Globalization.CultureInfo.InvariantCulture) + fractie;
            }
            return epoch;
        }

        /// <summary>
        /// Works only for epochs from 1 to below 10000 and otherwise returns DateTime.MaxValue.
        /// Convert.ToInt32 rounds to the nearest year and IEEERemainder gives the signed offset
        /// from it. So N.3 gives 0.3 × 365.25 = 109.575 days after 1 January of N, while N.7 rounds
        /// to N+1 and steps back 0.3 of N+1's period.
        /// </summary>
        private DateTime EpochToDate(double InputEpoch)
        {
            DateTime doelEpoch = DateTime.MaxValue;
            if (InputEpoch != double.MaxValue && InputEpoch >= 1.0 && InputEpoch < 10000.0)
            {
                int year = Convert.ToInt32(InputEpoch);
                double periode = (DateTime.IsLeapYear(year)) ? 366.0 : 365.25;
                double fractie = Math.IEEERemainder(InputEpoch, 1);
                double fractiedagen = periode * fractie;

                doelEpoch = new DateTime(year, 1, 1).AddDays(fractiedagen);
            }
            return doelEpoch;
        }

        private void Pickerdate_GotFocus(object sender, RoutedEventArgs e)
        {
            this.DatepickerFocus = true;
        }

        private void Pickerdate_LostFocus(object sender, RoutedEventArgs e)
        {
            this.DatepickerFocus = false;
        }

        private void Epoch_GotFocus(object sender, RoutedEventArgs e)
        {
            this.epochFocus = true;
        }

        private void Epoch_LostFocus(object sender, RoutedEventArgs e)
        {
            this.epochFocus = false;
        }
    }
}
