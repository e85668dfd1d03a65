/*
 * A WPF panel for setting up a map-projection zone, with false easting, scale factor, a zone
 * selector and, in Gauss-Krüger mode, a zone-in-rechtswert checkbox. The mode flag fixed at
 * construction sets the selector's interval flag, whether the GK options border is shown, and
 * whether zone numbers are shifted by one on the way in and out. Values move through ZoneCMDO, and
 * selector and checkbox changes are re-raised as this panel's events.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PCXUserControls
{
    public partial class ZoneCMPanel : UserControl
    {
        private bool GausKrugerMode;

        #region constructor

        public ZoneCMPanel(bool GKmode)
        {
            // Required to initialize variables
            InitializeComponent();

            // The mode must be stored before InitializeFields reads it.
            GausKrugerMode = GKmode;

            InitializeFields();
        }

        #endregion

        #region public methods

        public void Activate(bool active)
        {
            utmZone.Activate(active);
        }

        public void ZoneList(int start, int end)
        {
            utmZone.VisibilityList(start, end);
        }

        public ZoneCMDO getZoneCMPaneldata()
        {
            ZoneCMDO DO = new ZoneCMDO();

            // Parse uses the current culture and throws if the text is not a number.
            DO.FalseEasting = double.Parse(txtblkFE.Text);
            DO.ScaleFactor = double.Parse(txtblkSF.Text);
            DO.ZoneInRechtswert = sngvk.VinkStatus;
            DO.ZoneNumber = utmZone.ZoneNumber;

            if (!GausKrugerMode)
            {
                // Undoes the decrement in setZoneCMPaneldata, so in UTM mode callers see zones
                // starting at 1.
                DO.ZoneNumber++;
            }
            DO.CentralMeridian = utmZone.standardCM;

            return DO;
        }

        public void setZoneCMPaneldata(ZoneCMDO DO)
        {
            txtblkFE.Text = DO.FalseEasting.ToString();
            txtblkSF.Text = DO.ScaleFactor.ToString();

            // A zone number outside 0..120 selects no zone; the central meridian is applied
            // directly instead.
            if ((DO.ZoneNumber >= 0) && (DO.ZoneNumber <= 120))
            {
                int zonenumber = DO.ZoneNumber;
                if (!GausKrugerMode)
                {
                    zonenumber--; //zonenr [1..60] becomes zone number [0..59]
                }

                utmZone.ZoneNumber = zonenumber;
            }
            else
            {
                utmZone.standardCM = DO.CentralMeridian;
            }
        }

        public void setZoneCMPanelData(double Longitude)
        {
            if (GausKrugerMode)
            {
                int LngSign = 1;
                // Longitudes below 1.5 count backwards from 121, so 120 zones cover the full
                // circle.
                if ((Longitude - 1.5) < (0.0))
                {
                    LngSign = -1;
                } //else it remains 1
                double fLngZoneNr = (Longitude - 1.5) / 3.0;
                // The int cast truncates toward zero. At 10°: (10-1.5)/3 is 2.83, so 2+1 gives
                // zone 3. At -5°: -6.5/3 is -2.17, so -2-1 is -3, and adding 121 gives 118.
                int sLngZoneNrTimesThree = ((int)(fLngZoneNr)) + LngSign;
                int ZoneNr = (LngSign == -1) ? sLngZoneNrTimesThree + 121 : sLngZoneNrTimesThree;
                // At 0°, the result is -1+121 = 120, which wraps to 0.
                utmZone.ZoneNumber = (ZoneNr == 120) ? 0 : ZoneNr;
            }
            else
            {
                //UTM Zone number ranges from [1..60]
                int NrSign = (Longitude < 0) ? 1 : 31;
                double lng = (Longitude < 0) ? (180.0 + Longitude) : Longitude;
                // At 10°: 10/6 is 1, plus 31 gives 32, and index 31 is stored. At -75°: 105/6 is
                // 17, plus 1 gives 18, and index 17 is stored.
                int sLngZoneNrTimesSix = ((int)((lng) / 6.0)) + NrSign;
                utmZone.ZoneNumber = sLngZoneNrTimesSix -1;
            }
 
        }

        #endregion

        #region private methods

        private void InitializeFields()
        {
            if (GausKrugerMode)
            {
                utmZone.Int6Deg = false;

                sngvk.VinkStatus = true;
                sngvk.labeltext = "  Use zone in rechtswert";
                sngvk.CheckBoxChanged += new System.EventHandler(sngvk_CheckBoxChanged);
            }
            else //UTM mode
            {
                utmZone.Int6Deg = true;
                borderGKoptions.Visibility = System.Windows.Visibility.Collapsed;
 
            }
 
            // Subscribed in both modes; the checkbox handler is attached only in GK mode.
            utmZone.ZoneChanged += new System.EventHandler<ZoneInfo>(utmZone_ZoneChanged);
        }

        private void sngvk_CheckBoxChanged(object sender, EventArgs e)
        {
              if(ZoneInRechtsWertChanged!= null){ZoneInRechtsWertChanged(sender, e);}
        }

        private void utmZone_ZoneChanged(object sender, ZoneInfo e)
        {
            if (ZoneChanged != null)
            {
                ZoneChanged(sender, e);
            }

        }

        #endregion

        #region Events

        public event EventHandler<ZoneInfo> ZoneChanged;
        public event EventHandler ZoneInRechtsWertChanged;
        #endregion
    }

    public class ZoneCMDO
    {
        public double FalseEasting { get; set; }
        public double ScaleFactor { get; set; }
        public bool ZoneInRechtswert { get; set; }
        /// <summary>
        /// The meaning of this value depends on the panel mode. UTM zones start at 1.
        /// </summary>
        public int ZoneNumber { get; set; }
        public double CentralMeridian { get; set; }
    }

}
