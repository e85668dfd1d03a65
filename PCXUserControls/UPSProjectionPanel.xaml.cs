/*
 * Provides seven numeric input boxes for UPS projection parameters and converts between them and a
 * UPSDO value object. GetUPSPaneldata reads every box into a new UPSDO. SetUPSPaneldata writes a
 * UPSDO's seven values back, using the same box-to-property pairing. The constructor styles the
 * boxes through InitializeFields only after InitializeComponent has created them from the XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for UPSProjectionPanel.xaml
    /// </summary>
    public partial class UPSProjectionPanel : UserControl
    {
        public UPSProjectionPanel()
        {
            InitializeComponent();
            // InitializeFields must follow InitializeComponent, because the number boxes it
            // configures only exist once the XAML has been loaded.
            InitializeFields();
        }

        public void Activate(bool enable)
        {
            if (enable)
            {
                nbNZl.Activate(false);
                nbNZu.Activate(false);
                nbSZl.Activate(false);
                nbSZu.Activate(false);
                nbSf.Activate(false);
                nbFE.Activate(false);
                nbFN.Activate(false);
            }
            else
            {
                nbNZl.Activate(false);
                nbNZu.Activate(false);
                nbSZl.Activate(false);
                nbSZu.Activate(false);
                nbSf.Activate(false);
                nbFE.Activate(false);
                nbFN.Activate(false);
            }
        }

        /// <summary>
        /// Given the layout of the UPS projection panel, return a UPS Data Object.
        /// </summary>
        /// <returns>UPSDO</returns>
        public UPSDO GetUPSPaneldata()
        {
            // Each box is read with GetNumD into a fresh object that holds plain doubles, so later
            // edits in the boxes do not alter a UPSDO already returned.
            UPSDO tempUPS = new UPSDO();
            tempUPS.ZoneNorthL = nbNZl.GetNumD();
            tempUPS.ZoneNorthU = nbNZu.GetNumD();
            tempUPS.ZoneSouthL = nbSZl.GetNumD();
            tempUPS.ZoneSouthU = nbSZu.GetNumD();
            tempUPS.ScaleFactor = nbSf.GetNumD();
            tempUPS.FalseEasting = nbFE.GetNumD();
            tempUPS.FalseNorthing = nbFN.GetNumD();
            return tempUPS;
        }

        /// <summary>
        /// Given the values off a UPSDO, set this panel.
        /// </summary>
        /// <param name="theValues">UPSDO</param>
        public void SetUPSPaneldata(UPSDO theValues)
        {
            // Each property goes back to the same box GetUPSPaneldata reads it from, so a set
            // followed by a get addresses the same boxes; theValues must not be null, since its
            // properties are read directly.
            nbNZl.SetNum(theValues.ZoneNorthL);
            nbNZu.SetNum(theValues.ZoneNorthU);
            nbSZl.SetNum(theValues.ZoneSouthL);
            nbSZu.SetNum(theValues.ZoneSouthU);
            nbSf.SetNum(theValues.ScaleFactor);
            nbFE.SetNum(theValues.FalseEasting);
            nbFN.SetNum(theValues.FalseNorthing);
        }

        /// <summary>
        /// Initialize the layout.
        /// </summary>
        private void InitializeFields()
        {
            // The zone rows pair two boxes. The first box carries the row label and has its size
            // label at zero width. The second has its base label at zero width and carries the deg
            // unit. Each pair therefore reads as one labelled line with two values.
            nbNZl.lblNumBase.Width = 100;
            nbNZl.SetLabel("North zone:");
            nbNZl.lblSize.Width = 0;
            nbNZl.txtbx_Num.Width = 50;
            nbNZl.SetAccurate("1");

            nbNZu.lblNumBase.Width = 0;
            nbNZu.txtbx_Num.Width = 50;
            nbNZu.SetAccurate("1");
            nbNZu.AddSizeLabelText("deg");

            nbSZl.lblNumBase.Width = 100;
            nbSZl.SetLabel("South zone:");
            nbSZl.lblSize.Width = 0;
            nbSZl.txtbx_Num.Width = 50;
            nbSZl.SetAccurate("1");

            nbSZu.lblNumBase.Width = 0;
            nbSZu.txtbx_Num.Width = 50;
            nbSZu.SetAccurate("1");
            nbSZu.AddSizeLabelText("deg");

            // The other three boxes keep a 100-wide base label so their labels line up with the
            // zone rows; their accuracy strings are handed to SetAccurate as given.
            nbSf.lblNumBase.Width = 100;
            nbSf.SetLabel("Scale factor");
            nbSf.SetAccurate("4");

            nbFE.lblNumBase.Width = 100;
            nbFE.SetLabel("False Easting");
            nbFE.SetAccurate("m.x");

            nbFN.lblNumBase.Width = 100;
            nbFN.SetLabel("False Northing");
            nbFN.SetAccurate("m.x");
        }
    }

    /// <summary>
    /// To store the layout of the UPSProjectionPanel. 
    /// </summary>
    public class UPSDO
    {
        /// <summary>
        /// Plain holder with one double per panel box, filled by GetUPSPaneldata and read by
        /// SetUPSPaneldata.
        /// </summary>
        public double ZoneNorthL { get; set; }
        public double ZoneNorthU { get; set; }
        public double ZoneSouthL { get; set; }
        public double ZoneSouthU { get; set; }
        public double ScaleFactor { get; set; }
        public double FalseEasting { get; set; }
        public double FalseNorthing { get; set; }
    }
}
