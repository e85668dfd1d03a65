/*
 * Shows magnetic field values from a MagneticVariationValues object in a WPF panel: declination
 * and inclination in two angle fields, plus total, horizontal and X, Y, Z components, each with a
 * change-rate field. Assigning MVPanelData stores the object and pushes it into the fields through
 * SetPanelData, which first calls SetChangeRates for the two angles. The mode button steps both
 * angle fields to their next display mode and reruns SetChangeRates, so rate values and labels
 * follow the angle format. SetAccuracy sets the number formats and the starting angle mode, while
 * CleanField and Activate act on the fields without touching the stored object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PCXLibrary;

namespace PCXUserControls
{
    public partial class MagneticVariationPanel : UserControl
    {
        /// <summary>
        /// Object containing magnetic variation data.
        /// </summary>
        private MagneticVariationValues _magneticVariationValues;

        /// <summary>
        /// Initializes a new instance of the <see cref="MagneticVariationPanel"/> class.
        /// </summary>
        public MagneticVariationPanel()
        {
            // InitializeComponent must run first, because InitializeFields sets widths and labels
            // on the named child controls that it creates.
            InitializeComponent();
            InitializeFields();
        }

        /// <summary>
        /// Sets the panel usage.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public void Activate(bool enable)
        {
            // Applies the same flag to all fourteen display fields: the two angle fields and the
            // twelve numeric ones.
            gbDeclination.Activate(enable);
            nbDeclinationRate.Activate(enable);
            gbInclination.Activate(enable);
            nbInclinationRate.Activate(enable);
            nbTotal.Activate(enable);
            nbTotalRate.Activate(enable);
            nbHor.Activate(enable);
            nbHorRate.Activate(enable);
            nbX.Activate(enable);
            nbXRate.Activate(enable);
            nbY.Activate(enable);
            nbYRate.Activate(enable);
            nbZ.Activate(enable);
            nbZRate.Activate(enable);
        }

        /// <summary>
        /// Sets the accuracy.
        /// </summary>
        /// <param name="Pointaccurate">The point accurate.</param>
        /// <param name="Heightaccurate">The height accurate.</param>
        public void SetAccuracy(string Pointaccurate, string Heightaccurate)
       {
            // SetAccurate reports the mode that fits the point format through its out parameter,
            // so these zero start values are always overwritten.
            int modeI = 0;
            int modeD = 0;
            gbDeclination.SetAccurate(Pointaccurate, out modeD);
            gbInclination.SetAccurate(Pointaccurate, out modeI);
            // DMSModes is set between SetAccurate and InitMode, and each angle field is then
            // started in the mode that its own SetAccurate call reported.
            gbDeclination.DMSModes = 2;
            gbInclination.DMSModes = 2;

            gbDeclination.InitMode(modeD);
            gbInclination.InitMode(modeI);

            // Every numeric field, rates included, takes the height format and then has
            // ResetSizeLabel called on it.
            nbDeclinationRate.SetAccurate(Heightaccurate);
            nbDeclinationRate.ResetSizeLabel();

            nbInclinationRate.SetAccurate(Heightaccurate);
            nbInclinationRate.ResetSizeLabel();

            nbTotal.SetAccurate(Heightaccurate);
            nbTotal.ResetSizeLabel();
            nbTotalRate.SetAccurate(Heightaccurate);
            nbTotalRate.ResetSizeLabel();

            nbHor.SetAccurate(Heightaccurate);
            nbHor.ResetSizeLabel();
            nbHorRate.SetAccurate(Heightaccurate);
            nbHorRate.ResetSizeLabel();

            nbX.SetAccurate(Heightaccurate);
            nbX.ResetSizeLabel();
            nbXRate.SetAccurate(Heightaccurate);
            nbXRate.ResetSizeLabel();

            nbY.SetAccurate(Heightaccurate);
            nbY.ResetSizeLabel();
            nbYRate.SetAccurate(Heightaccurate);
            nbYRate.ResetSizeLabel();

            nbZ.SetAccurate(Heightaccurate);
            nbZ.ResetSizeLabel();
            nbZRate.SetAccurate(Heightaccurate);
            nbZRate.ResetSizeLabel();
        }

        /// <summary>
        /// Sets the name of the model used.
        /// </summary>
        /// <param name="modelName">Name of the model.</param>
        public void SetModelUsedName(String modelName)
        {
            // Only the exact string "2019" is shown with the longer label, and any other name
            // appears unchanged; modelName must not be null, since Equals is called on it.
            string Totaal;
            if (modelName.Equals("2019"))
                Totaal = "2015v2/2019";
            else
                Totaal = modelName;
            lblModel.Content = string.Format("Used WMM model: {0}", Totaal);
        }

        /// <summary>
        /// Cleans the field.
        /// </summary>
        public void CleanField()
        {
            // Only the displayed values are cleared; _magneticVariationValues stays, so
            // MVPanelData still returns the last assigned object.
            gbDeclination.ResetGeo();
            gbInclination.ResetGeo();
            nbDeclinationRate.ClearNum();
            nbInclinationRate.ClearNum();
            nbTotal.ClearNum();
            nbTotalRate.ClearNum();
            nbHor.ClearNum();
            nbHorRate.ClearNum();
            nbX.ClearNum();
            nbXRate.ClearNum();
            nbY.ClearNum();
            nbYRate.ClearNum();
            nbZ.ClearNum();
            nbZRate.ClearNum();
        }

        /// <summary>
        /// Gets or sets the MV panel data.
        /// </summary>
        /// <value>The MV panel data.</value>
        public MagneticVariationValues MVPanelData
        {
            // The getter hands back the same object that was assigned; later edits to it reach the
            // fields only when SetPanelData or SetChangeRates runs again.
            get { return _magneticVariationValues; }
            set
            {
                // Storing before SetPanelData matters, because SetPanelData and SetChangeRates
                // read the values back through this property.
                _magneticVariationValues = value;
                SetPanelData();
            }
        }

        /// <summary>
        /// Sets the MV panel data.
        /// </summary>
        private void SetPanelData()
        {
            // A null value leaves every field showing whatever it held before.
            if (MVPanelData != null)
            {
                string units;
                // Declination and inclination are filled first by SetChangeRates, which also picks
                // their labels from the current angle mode.
                SetChangeRates();
                nbTotal.SetNum(MVPanelData.Total);
                nbTotalRate.SetNum(MVPanelData.TotalRate);
                nbHor.SetNum(MVPanelData.Horizontal);
                nbHorRate.SetNum(MVPanelData.HorizontalRate);
                nbX.SetNum(MVPanelData.X);
                nbXRate.SetNum(MVPanelData.XRate);
                // The direction word on the X rate follows the sign of X itself, not of XRate: X =
                // -1200 gives "South", X = 0 gives "North", and a NaN X adds no word.
                if (!Double.IsNaN(MVPanelData.X))
                {
                    units = "North";
                    if (MVPanelData.X < 0) units = "South";
                    nbXRate.AddSizeLabelText(units);
                }
                nbY.SetNum(MVPanelData.Y);
                nbYRate.SetNum(MVPanelData.YRate);
                // Same rule for Y: a negative Y gives "West", zero or positive gives "East".
                if (!Double.IsNaN(MVPanelData.Y))
                {
                    units = "East";
                    if (MVPanelData.Y < 0) units = "West";
                    nbYRate.AddSizeLabelText(units);
                }
                nbZ.SetNum(MVPanelData.Z);
                nbZRate.SetNum(MVPanelData.ZRate);
                // For Z, a negative value gives "Up", zero or positive gives "Down".
                if (!Double.IsNaN(MVPanelData.Z))
                {
                    units = "Down";
                    if (MVPanelData.Z < 0) units = "Up";
                    nbZRate.AddSizeLabelText(units);
                }
            }
        }

        /// <summary>
        /// Sets the change rates.
        /// </summary>
        private void SetChangeRates()
        {
            if (MVPanelData != null)
            {
                string units;
                // Both rate labels are reset before any direction text is added, so each refresh
                // from the mode button starts again from the reset label.
                nbDeclinationRate.ResetSizeLabel();
                nbInclinationRate.ResetSizeLabel();
                gbDeclination.SetGeo(MVPanelData.Declination);
                string ChangeRate = "Change rate (deg/year)";
                string Declination = "Declination (deg)";
                string Inclination = "Inclination (deg)";
                // The stored rates are read as minutes per year; outside mode 1 they are divided
                // by 60 to show degrees per year, so a DeclinationRate of 6 shows as 0.1, while in
                // mode 1 the raw 6 is shown under the min/year label.
                double dtDeclinationRate = MVPanelData.DeclinationRate / 60.0;
                double dtInclinationRate = MVPanelData.InclinationRate / 60.0;
                // Only the declination field's mode is read, and it sets the labels and scaling
                // for both angles; the two fields are stepped together in setmodeInDe_Click.
                if (gbDeclination.DmsMode() == 1)
                {
                    dtDeclinationRate = MVPanelData.DeclinationRate;
                    ChangeRate = "Change rate (min/year)";
                    dtInclinationRate = MVPanelData.InclinationRate;
                    Declination = "Declination (deg-min)";
                    Inclination = "Inclination (deg-min)";
                }
                gbDeclination.SetLabel(Declination);
                nbDeclinationRate.SetNum(dtDeclinationRate);
                // The sign of the declination, not of its rate, picks East or West; when the
                // declination is NaN, the rate label keeps its previous text and no word is added.
                if (!Double.IsNaN(MVPanelData.Declination))
                {
                    units = "East";
                    if (MVPanelData.Declination < 0) units = "West";
                    nbDeclinationRate.SetLabel(ChangeRate);
                    nbDeclinationRate.AddSizeLabelText(units);
                }
                gbInclination.SetGeo(MVPanelData.Inclination);
                gbInclination.SetLabel(Inclination);
                nbInclinationRate.SetNum(dtInclinationRate);
                // A negative inclination gives "Up", zero or positive gives "Down", again decided
                // by the angle rather than by its rate.
                if (!Double.IsNaN(MVPanelData.Inclination))
                {
                    units = "Down";
                    if (MVPanelData.Inclination < 0) units = "Up";
                    nbInclinationRate.SetLabel(ChangeRate);
                    nbInclinationRate.AddSizeLabelText(units);
                }
            }
        }

        /// <summary>
        /// Initializes the fields.
        /// </summary>
        private void InitializeFields()
        {
            #region set declination standard variables
            #region declination
            gbDeclination.lblGeoBase.Width = 140;
            gbDeclination.SetLabel("Declination (deg)");
            gbDeclination.SetHemOptions("");
            gbDeclination.Type = GeoBase.GeoBaseType.longitude;
            #endregion
            #region change rate
            nbDeclinationRate.lblNumBase.Width = 140;
            // This start-up label and "nT" unit text last until data arrives; SetChangeRates
            // resets the unit text on each call and sets the label whenever the angle is not NaN.
            nbDeclinationRate.SetLabel("Change rate (min/year)");
            nbDeclinationRate.lblSize.Width = 40;
            nbDeclinationRate.txtbx_Num.Width = 80;
            nbDeclinationRate.AddSizeLabelText("nT");
            #endregion
            #endregion

            // This text stays until SetModelUsedName is called.
            lblModel.Content = "Model: NN";
            xpndrPars.Header = "View Parameters";

            #region set inclination standard variables
            #region inclination
            gbInclination.lblGeoBase.Width = 140;
            gbInclination.SetLabel("Inclination (deg)");
            gbInclination.SetHemOptions("");
            gbInclination.Type = GeoBase.GeoBaseType.longitude;
            #endregion
            #region change rate
            nbInclinationRate.lblNumBase.Width = 140;
            nbInclinationRate.SetLabel("Change rate (min/year)");
            nbInclinationRate.lblSize.Width = 40;
            nbInclinationRate.txtbx_Num.Width = 80;
            nbInclinationRate.AddSizeLabelText("nT");
            #endregion
            #endregion

            #region Set as standard, small differences
            // Each value field gets an 18-wide label for its one-letter name, and the rate field
            // beside it gets a zero-width label, so only its number and unit show.
            nbTotal.lblNumBase.Width = 18;
            nbTotal.lblSize.Width = 40;
            nbTotal.txtbx_Num.Width = 80;
            nbTotal.SetLabel("F");
            nbTotal.AddSizeLabelText("nT");
            nbTotalRate.lblNumBase.Width = 0;
            nbTotalRate.lblSize.Width = 40;
            nbTotalRate.txtbx_Num.Width = 80;
            nbTotalRate.AddSizeLabelText("nT");

            nbHor.lblNumBase.Width = 18;
            nbHor.lblSize.Width = 40;
            nbHor.txtbx_Num.Width = 80;
            nbHor.SetLabel("H");
            nbHor.AddSizeLabelText("nT");
            nbHorRate.lblNumBase.Width = 0;
            nbHorRate.lblSize.Width = 40;
            nbHorRate.txtbx_Num.Width = 80;
            nbHorRate.AddSizeLabelText("nT");

            nbX.lblNumBase.Width = 18;
            nbX.lblSize.Width = 40;
            nbX.txtbx_Num.Width = 80;
            nbX.SetLabel("X");
            nbX.AddSizeLabelText("nT");
            nbXRate.lblNumBase.Width = 0;
            nbXRate.lblSize.Width = 40;
            nbXRate.txtbx_Num.Width = 80;
            nbXRate.AddSizeLabelText("nT");

            nbY.lblNumBase.Width = 18;
            nbY.lblSize.Width = 40;
            nbY.txtbx_Num.Width = 80;
            nbY.SetLabel("Y");
            nbY.AddSizeLabelText("nT");
            nbYRate.lblNumBase.Width = 0;
            nbYRate.lblSize.Width = 40;
            nbYRate.txtbx_Num.Width = 80;
            nbYRate.AddSizeLabelText("nT");

            nbZ.lblNumBase.Width = 18;
            nbZ.lblSize.Width = 40;
            nbZ.txtbx_Num.Width = 80;
            nbZ.SetLabel("Z");
            nbZ.AddSizeLabelText("nT");
            nbZRate.lblNumBase.Width = 0;
            nbZRate.lblSize.Width = 40;
            nbZRate.txtbx_Num.Width = 80;
            nbZRate.AddSizeLabelText("nT");
            #endregion
        }

        /// <summary>
        /// Handles the Click event of the setmodeInDe control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void setmodeInDe_Click(object sender, RoutedEventArgs e)
        {
            // Both angle fields advance together, then SetChangeRates rereads MVPanelData so the
            // rate values and labels match the new mode; with no data set, the angles change mode
            // but the rate fields stay as they were.
            gbDeclination.SetNextMode();
            gbInclination.SetNextMode();
            SetChangeRates();
        }

        /// <summary>
        /// Handles the Expanded event of the Expander control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // The header text swaps between "Hide Parameters" while open and "View Parameters"
            // while closed; InitializeFields sets the closed text at start-up.
            xpndrPars.Header = "Hide Parameters";
        }

        /// <summary>
        /// Handles the Collapsed event of the Expander control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            xpndrPars.Header = "View Parameters";
        }
    }
}
