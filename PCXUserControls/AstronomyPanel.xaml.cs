/*
 * Shows six geoid and astronomy values of a point in NumBase fields that start disabled. N and H
 * use the height format, while the total deflection, the two deflection components and the azimuth
 * difference use the angle format. Values go in and out as one AstronomyParameters object. Fields
 * gives the six controls in a fixed order for the loops that enable them and set their layout.
 */
using System.Windows.Controls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for AstronomyPanel.xaml: the geoid and astronomy results of a point
    /// </summary>
    public partial class AstronomyPanel : UserControl
    {
        #region Constructor

        public AstronomyPanel()
        {
            InitializeComponent();
            InitializeFields();
        }
        #endregion

        #region Other functions
        /// <summary>
        /// Activate controls
        /// </summary>
        public void Activate(bool enable)
        {
            // Enables or disables all six fields together; there is no per-field switch.
            foreach (NumBase nb in Fields())
            {
                nb.Activate(enable);
            }
        }
        /// <summary>
        /// set accuracy: heights (N, H) and angles (deflections, azimuth difference)
        /// </summary>
        public void SetAccuracy(string Heightaccurate, string Angleaccurate)
        {
            nbN.SetAccurate(Heightaccurate);
            nbH.SetAccurate(Heightaccurate);
            nbDefTot.SetAccurate(Angleaccurate);
            nbDefLat.SetAccurate(Angleaccurate);
            nbDefLon.SetAccurate(Angleaccurate);
            nbDifAzi.SetAccurate(Angleaccurate);
        }
        /// <summary>
        /// Given and set calculation result
        /// </summary>
        public AstronomyParameters AstroPaneldata
        {
            get
            {
                // A fresh object is filled from all six fields, so its NaN defaults are all
                // overwritten, and changing it later does not change the panel.
                AstronomyParameters astro = new AstronomyParameters();
                astro.N = nbN.GetNumD();
                astro.H = nbH.GetNumD();
                astro.DefTot = nbDefTot.GetNumD();
                astro.DefLat = nbDefLat.GetNumD();
                astro.DefLon = nbDefLon.GetNumD();
                astro.DifAzi = nbDifAzi.GetNumD();
                return astro;
            }
            set
            {
                // A null value is ignored and the fields keep what they showed.
                if (value != null)
                {
                    nbN.SetNum(value.N);
                    nbH.SetNum(value.H);
                    nbDefTot.SetNum(value.DefTot);
                    nbDefLat.SetNum(value.DefLat);
                    nbDefLon.SetNum(value.DefLon);
                    nbDifAzi.SetNum(value.DifAzi);
                }
            }
        }

        private NumBase[] Fields()
        {
            // Returns a new array on each call. Adding a field here puts it under Activate and the
            // shared widths, but its label, accuracy and data mapping must be added separately.
            return new NumBase[] { nbN, nbH, nbDefTot, nbDefLat, nbDefLon, nbDifAzi };
        }

        private void InitializeFields()
        {
            nbN.SetLabel("Geoid height N:");
            nbH.SetLabel("Height H:");
            nbDefTot.SetLabel("Deflection total:");
            nbDefLat.SetLabel("Deflection lat.:");
            nbDefLon.SetLabel("Deflection lon.:");
            nbDifAzi.SetLabel("Azimuth difference:");
            foreach (NumBase nb in Fields())
            {
                // Every field starts with Activate(false) until the owner calls Activate.
                nb.Activate(false);
                nb.lblNumBase.Width = 125;
                nb.txtbx_Num.Width = 90;
                nb.lblSize.Width = 60;
            }
        }
        #endregion
    }
}
