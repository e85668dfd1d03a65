using System.Windows.Controls;

namespace PCXUserControls
{
    public partial class MCSFpanel : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MCSFpanel"/> class.
        /// </summary>
        public MCSFpanel()
        {
            InitializeComponent();
            InitializeFields();
        }

        /// <summary>
        /// Actives the specified enable.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public void Activate(bool enable)
        {
            nbSF.Activate(false);
            nbMC.Activate(false);
        }

        /// <summary>
        /// Sets the size matter.
        /// </summary>
        /// <param name="SizeMatter">The size matter.</param>
        public void SetAccuracy(string SizeMatter)
        {
            //  Set format
            nbSF.SetAccurate(SizeMatter);
            nbMC.SetAccurate(SizeMatter);
            SetSizeLabel();
        }

        /// <summary>
        /// Sets the size label.
        /// </summary>
        private void SetSizeLabel()
        {
            // The meridian convergence is shown in decimal degrees, matching MCSFPanelDO.Mc.
            nbMC.AddSizeLabelText("degrees");
            nbSF.AddSizeLabelText("at position");
        }

        /// <summary>
        /// Gets or sets the values.
        /// </summary>
        /// <value>The values.</value>
        public MCSFPanelDO Values
        {
            get
            {
                // A new object is built on every read, so changing its fields does not update the
                // boxes. Assign it back through the setter to apply changes.
                return new MCSFPanelDO
                {
                    Sf = nbSF.GetNumD(),
                    Mc = nbMC.GetNumD()
                };
            }
            set
            {
                // A null value blanks both boxes with NaN rather than keeping the previous
                // numbers.
                if (value == null)
                {
                    nbSF.SetNum(double.NaN);
                    nbMC.SetNum(double.NaN);
                    return;
                }
                nbSF.SetNum(value.Sf);
                nbMC.SetNum(value.Mc);
            }
        }

        /// <summary>
        /// Cleans the field.
        /// </summary>
        public void CleanField()
        {
            nbSF.ClearNum();
            nbMC.ClearNum();
        }

        /// <summary>
        /// Initializes the fields.
        /// </summary>
        private void InitializeFields()
        {
            nbSF.Activate(false);
            nbMC.Activate(false);

            nbMC.lblNumBase.Width = 130;
            nbMC.SetLabel("Meridian convergence:");
            nbMC.txtbx_Num.Width = 75;
            nbMC.lblSize.Width = 75;

            nbSF.lblNumBase.Width = 130;
            nbSF.SetLabel("Scale factor:");
            nbSF.txtbx_Num.Width = 75;
            nbSF.lblSize.Width = 75;
        }
    }
}
