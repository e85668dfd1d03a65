/*
 * Shows three tide-correction heights in number boxes and converts them to and from a
 * TideCorrectionParameters object, with fields 1, 2 and 3 holding LAT18G, LAT18E and LAT18S. The
 * boxes start inactive and the third starts collapsed, so callers enable them with Activate and
 * reveal the third through Field3Visible. The other public methods set labels, extra label text
 * and accuracy for each box.
 */
using System.Windows;
using System.Windows.Controls;
using GeneralControls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for TidalCorrectionPanel.xaml
    /// </summary>
    public partial class TideCorrectionPanel : UserControl
    {
        #region Datafields

        /// <summary>
        /// Kept in step with nbField3's visibility by the property setter.
        /// </summary>
        private Visibility _field3Visible = Visibility.Collapsed;

        #endregion

        #region Constructor

        public TideCorrectionPanel()
        {
            InitializeComponent();
            InitializeFields();
        }
        #endregion

        #region VisibilityComplete
        public Visibility Field3Visible
        {
            get 
            {
                return _field3Visible;
            }
            set 
            { 
                _field3Visible = value;
                nbField3.Visibility = Field3Visible;
            }
           
        }

        #endregion

        #region Other functions
       /// <summary>
       /// Activate controls
       /// </summary>
        public void Activate(bool enable)
        {
            this.nbField1.Activate(enable);
            this.nbField2.Activate(enable);
            this.nbField3.Activate(enable);
        }
        /// <summary>
        /// set accuarcy 
        /// </summary>
        public void SetAccuracy(string Heightaccurate)
        {
            nbField1.SetAccurate(Heightaccurate);
            nbField2.SetAccurate(Heightaccurate);
            nbField3.SetAccurate(Heightaccurate);
        }

        public void SetLabelField1(string labelText)
        {
            // A label of 30 characters or more is ignored without notice, while a 29-character
            // label is applied; a null label throws.
            if (labelText.Length < 30)
            {
                nbField1.SetLabel(labelText);
            }
        }
        public void SetLabelField2(string labelText)
        {
            if (labelText.Length < 30)
            {
                nbField2.SetLabel(labelText);
            }
        }
        public void SetLabelField3(string labelText)
        {
            if (labelText.Length < 30)
            {
                nbField3.SetLabel(labelText);
            }
        }

        public void SetAdditionalHeightLabelText(string info1, string info2, string info3= "")
        {
            nbField1.AddSizeLabelText(info1);
            nbField2.AddSizeLabelText(info2);
            // An empty third text leaves field 3's label alone, whereas empty first and second
            // texts are still passed on.
            if(!string.IsNullOrEmpty(info3))
                nbField3.AddSizeLabelText(info3);

        }                
       /// <summary>
       /// Given and set calculation result
       /// </summary>
        public TideCorrectionParameters TideCorrectionPaneldata
        {
            // Each read builds a new object from the boxes, and each write copies the three values
            // into them.
            get { return GetCorrections(); }
            set { SetCorrections(value); }
        }

        private TideCorrectionParameters GetCorrections()
        {
            TideCorrectionParameters latmllws = new TideCorrectionParameters();
            latmllws.LAT18G = nbField1.GetNumD();
            latmllws.LAT18E = nbField2.GetNumD();
            latmllws.LAT18S = nbField3.GetNumD();
            return latmllws;
        }

        private void SetCorrections(TideCorrectionParameters latmllws)
        {

            // A null object is ignored, and the boxes keep their values.
            if (latmllws != null)
            {
                this.nbField1.SetNum(latmllws.LAT18G);
                this.nbField2.SetNum(latmllws.LAT18E);
                this.nbField3.SetNum(latmllws.LAT18S);
            }
        }
       /// <summary>
       /// CleanField
       /// </summary>
        public void CleanField()
        {
            this.nbField1.ClearNum();
            this.nbField2.ClearNum();
            this.nbField3.ClearNum();
        }

        private void InitializeFields()
        {
            // All three boxes start inactive and stay that way until Activate(true) is called.
            nbField1.Activate(false);
            nbField2.Activate(false);
            nbField3.Activate(false);

            // Setting the value through the property also collapses nbField3.
            Field3Visible = Visibility.Collapsed;
 
            nbField1.lblNumBase.Width = 95;
            nbField1.SetLabel("NLGEO2018:");
            nbField1.txtbx_Num.Width = 60;
            nbField1.lblSize.Width = 164;

            nbField2.lblNumBase.Width = 95;
            nbField2.SetLabel("LAT 2018:");
            nbField2.txtbx_Num.Width = 60;
            nbField2.lblSize.Width = 164;

            nbField3.lblNumBase.Width = 95;
            // Field 3 starts with the same label as field 1 until SetLabelField3 replaces it.
            nbField3.SetLabel("NLGEO2018:");
            nbField3.txtbx_Num.Width = 60;
            nbField3.lblSize.Width = 164;
        }
        #endregion
    }
}
