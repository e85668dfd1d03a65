/*
 * Shows three numeric height fields side by side and routes each call to one of them by a field
 * number from 1 to 3. Calls with any other number are ignored, and GetHeight then returns NaN. The
 * constructor builds the XAML fields first and then gives each one the same inactive state, label
 * and widths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PCXUserControls
{
    public partial class BaseValuePanel : UserControl
    {

        /// <summary>
        /// InitializeComponent must run before InitializeFields, because it creates the nbField1 to
        /// nbField3 controls that InitializeFields configures.
        /// </summary>
        public BaseValuePanel()
        {
            InitializeComponent();
            InitializeFields();
        }

        public void Activate(Boolean enable)
        {
            nbField1.Activate(enable);
            nbField2.Activate(enable);
            nbField3.Activate(enable);
        }

        public void SetAccuracy(String Heightaccurate)
        {
            nbField1.SetAccurate(Heightaccurate);
            nbField2.SetAccurate(Heightaccurate);
            nbField3.SetAccurate(Heightaccurate);
        }

        /// <summary>
        /// Labels of 30 characters or more are dropped without notice, so "Height:" is applied but
        /// a 30-character text leaves the old label in place.
        /// </summary>
        public void SetLabel(String labelText, int fieldNr)
        {
            if (labelText.Length < 30)
            {
                switch (fieldNr)
                {
                    case 1: nbField1.SetLabel(labelText); break;
                    case 2: nbField2.SetLabel(labelText); break;
                    case 3: nbField3.SetLabel(labelText); break;
                }
            }
        }

        public void SetAdditionalHeightLabeltext(String info, int fieldNr)
        {
            switch (fieldNr)
            {
                case 1: nbField1.AddSizeLabelText(info); break;
                case 2: nbField2.AddSizeLabelText(info); break;
                case 3: nbField3.AddSizeLabelText(info); break;
            }
        }

        public void SetHeight(Double hgt, int fieldNr)
        {
            switch (fieldNr)
            {
                case 1: nbField1.SetNum(hgt); break;
                case 2: nbField2.SetNum(hgt); break;
                case 3: nbField3.SetNum(hgt); break;
            }
        }

        /// <summary>
        /// Starts from NaN, so a field number outside 1 to 3 returns NaN and never a real height.
        /// </summary>
        public Double GetHeight(int fieldNr)
        {
            Double value = Double.NaN;
            switch (fieldNr)
            {
                case 1: value = nbField1.GetNumD(); break;
                case 2: value = nbField2.GetNumD(); break;
                case 3: value = nbField3.GetNumD(); break;
            }
            return value;
        }

        /// <summary>
        /// Clears the numbers in all three fields but keeps their labels, accuracy and active
        /// state.
        /// </summary>
        public void CleanField()
        {
            this.nbField1.ClearNum();
            this.nbField2.ClearNum();
            this.nbField3.ClearNum();
        }

        /// <summary>
        /// Every field starts inactive with the label "Height:"; Activate(true) must be called
        /// before the user can edit them.
        /// </summary>
        private void InitializeFields()
        {
            nbField1.Activate(false);
            nbField1.lblNumBase.Width = 95;
            nbField1.SetLabel("Height:");
            nbField1.txtbx_Num.Width = 60;
            nbField1.lblSize.Width = 164;

            nbField2.Activate(false);
            nbField2.lblNumBase.Width = 95;
            nbField2.SetLabel("Height:");
            nbField2.txtbx_Num.Width = 60;
            nbField2.lblSize.Width = 164;

            nbField3.Activate(false);
            nbField3.lblNumBase.Width = 95;
            nbField3.SetLabel("Height:");
            nbField3.txtbx_Num.Width = 60;
            nbField3.lblSize.Width = 164;
        }
    }
}
