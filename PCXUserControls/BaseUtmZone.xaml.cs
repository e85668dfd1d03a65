/*
 * Lets the user pick a longitude zone, either one of 60 six-degree zones or one of 120
 * three-degree zones. The user steps through them with the left and right buttons or picks from a
 * short numbered list. LoadZones fills five parallel lists (display text, zone number, from, to,
 * central meridian), all indexed by lstTeller, and runs again each time Int6Deg is set. Visualize
 * copies the current row into a new ZoneInfo, which becomes the panel's DataContext, swapping from
 * and to by step direction. After a user action, FireZoneChange passes that same object to
 * ZoneChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for BaseUtmZone.xaml
    /// </summary>
    public partial class BaseUtmZone : UserControl
    {
        public event EventHandler<ZoneInfo> ZoneChanged;

        #region Fields
        List<string> _zones;
        List<string> _vislist;
        bool _interval6deg;

        /// <summary>
        /// Index of the current zone in all five lists.
        /// </summary>
        int lstTeller = 0;

        /// <summary>
        /// Same length and order as _zones: entry i of each list describes the same zone.
        /// </summary>
        List<string> _zn;
        List<string> _from;
        List<string> _to;
        List<string> _cm;
        /// <summary>
        /// Set by the last button step and left unchanged by list picks; Visualize uses it to
        /// decide whether from and to are swapped.
        /// </summary>
        bool DirectionRight = true;

        /// <summary>
        /// The last ZoneInfo built by Visualize; null until a valid index has been shown.
        /// </summary>
        ZoneInfo zi;
 
        #endregion

        #region Constructor
        public BaseUtmZone()
        {
            InitializeComponent();
            // Goes through the property rather than the field, so LoadZones builds the lists
            // before anything reads them.
            this.Int6Deg = true;
        }
        #endregion

        #region Functions
        public void Activate(bool ToActivate)
        {
            if(ToActivate)
            {
                this.btnLeft.IsEnabled = true;
                this.btnRigth.IsEnabled = true;
                this.lstbxVisual.IsEnabled = true;
            }
            else
            {
                this.btnLeft.IsEnabled = false;
                this.btnRigth.IsEnabled = false;
                this.lstbxVisual.IsEnabled = false;
            }
        }
        #endregion

        #region Properties 
        public bool Int6Deg { get { return _interval6deg; } set { _interval6deg = value; LoadZones(); } }               // 6 or 3 deg intervals

        /// <summary>
        /// Acts only when the range spans 1 to 6 steps, start is at least 1 and end is below the
        /// zone count; otherwise nothing changes. Items run from start to end inclusive, padded
        /// with spaces, so (28, 33) gives " 28 " through " 33 ". These numbers are read back as
        /// zones in lstbxVisual_SelectionChanged.
        /// </summary>
        public void VisibilityList(int start, int end)
        {
            int dif = end - start;

            if (dif > 0 && dif < 7 && start>0 && end < _zones.Count())
            {
                _vislist = new List<string>();
                lstbxVisual.Visibility = Visibility.Visible;
                for (int i = start; i < end + 1; i++)
                {
                    string item = string.Format(" {0} ", i);
                    _vislist.Add(item);
                }
                lstbxVisual.ItemsSource = _vislist;
            }
        }
        /// <summary>
        /// Returns the raw central meridian text with its letter, such as "45E" or "9W"; standardCM
        /// gives the signed number instead.
        /// </summary>
        public string SelectedZone()
        {
            return _cm.ElementAt(lstTeller);
        }
        public int ZoneNumber
        {
            get { return lstTeller; }
            // Values from 0 to 120 are stored and others are ignored; no ZoneChanged is raised.
            // Visualize skips an index at or beyond the list length.
            set
            {
                if (value >= 0 && value <= 120)
                {
                    lstTeller = value;
                    Visualize();
                }                
            }
        }

        public double standardCM
        { 
            get
            {
                // selectedZone turns the text into signed degrees. For "180E/W", removing from the
                // W gives "180E/", prefixing "-" gives "-180E/", and removing from the E leaves
                // "-180".
                return double.Parse(selectedZone());
            }
            set
            {
                if (_interval6deg)
                {
                    // Truncation maps a meridian to its index: 3 gives 180 / 6 = 30, which is zone
                    // 31 ("3E"), and -177 gives index 0 ("177W").
                    lstTeller = (int)((value + 177) / 6) ;
                }
                else
                {
                    if (value < 0)
                    {
                        // West values wrap into the upper indices: -9 gives 351 / 3 = 117, whose
                        // central meridian is "9W"; 45 gives index 15 ("45E").
                        lstTeller = (int)((360 + value) / 3);
                    }
                    else
                    {
                        lstTeller = (int)(value / 3);
                    }
                }
                // No range check or ZoneChanged here; Visualize ignores an index outside the
                // lists.
                Visualize();
            }    
        }
        #endregion

        #region Functions

        private void LoadZones()
        {
            // The lists are created on the first call and cleared on later ones, so a mode change
            // rebuilds them in place.
            if (_zones == null)
            {
                _zones = new List<string>();
                _zn = new List<string>();
                _from = new List<string>();
                _to = new List<string>();
                _cm = new List<string>();
            }
            else
            {
                _zones.Clear();
                _zn.Clear();
                _from.Clear();
                _to.Clear();
                _cm.Clear();
            }
            if(!_interval6deg )
            {
                // Three-degree rows go eastward from the central meridian 0E at index 0 (1.5W to
                // 1.5E). Indices 1 to 59 are east, index 60 sits on 180, and 61 to 119 are west.
                for (int i = 0; i < 120; i++)
                {
                    string item = string.Empty;
                    if (i == 0)
                    {
                        int cm = i * 3;
                        item = string.Format("{0}W - {1}E  CM {2}E", 1.5, cm + 1.5, cm);
                        _zn.Add(string.Format("{0}", i));
                        _from.Add(string.Format("{0}W", 1.5));
                        _to.Add(string.Format("{0}E", cm + 1.5));
                        _cm.Add(string.Format("{0}E", cm));
                    }
                    else if (i < 60)
                    {
                        int cm = i * 3;
                        item = string.Format("{0}E - {1}E  CM {2}E", cm - 1.5, cm + 1.5, cm);
                        _zn.Add(string.Format("{0}", i));
                        _from.Add(string.Format("{0}E", cm - 1.5));
                        _to.Add(string.Format("{0}E", cm + 1.5));
                        _cm.Add(string.Format("{0}E", cm));
                    }
                    else if (i == 60)
                    {
                        int cm = i * 3;
                        // Index 60 straddles the antimeridian: "178.5E - 178.5W  CM 180E/W".
                        item = string.Format("{0}E - {1}W  CM {2}E/W", cm - 1.5, 180 - 1.5, cm);
                        _zn.Add(string.Format("{0}", i));
                        _from.Add(string.Format("{0}E", cm - 1.5));
                        _to.Add(string.Format("{0}W", 180 - 1.5));
                        _cm.Add(string.Format("{0}E/W", cm));
                    }
                    else
                    {
                        // Index 61 gives cm 3, so "175.5W - 178.5W  CM 177W". In western rows
                        // "from" is the smaller number and so the eastern bound.
                        int cm = i * 3 - 180;
                        item = string.Format("{0}W - {1}W  CM {2}W", 180 - cm - 1.5, 180 - cm + 1.5, 180 - cm);
                        _zn.Add(string.Format("{0}", i));
                        _from.Add(string.Format("{0}W", 180 - cm - 1.5));
                        _to.Add(string.Format("{0}W", 180 - cm + 1.5));
                        _cm.Add(string.Format("{0}W", 180 - cm));
                    }
                    _zones.Add(item);
                }
            }
            else
            {
                // Zone numbers 1 to 60 are stored in _zn, with list index equal to number minus 1.
                // cm = |183 - 6i| gives 177W for zone 1, 3W for zone 30, 3E for zone 31 and 177E
                // for zone 60.
                for (int i = 1; i < 61; i++)
                {
                    string hemis = i < 31 ? "W" : "E";
                    int cm = Math.Abs(180 - i * 6 + 3);
                    string item = string.Format("{0}{3} - {1}{3}  CM {2}{3}", cm - 3,
                                                                            cm + 3,
                                                                            cm, hemis); 

                    // Zone 1 reads "174W - 180W  CM 177W"; as in three-degree mode, a western
                    // "from" is its eastern bound.
                    _zones.Add(item);
                    _zn.Add(string.Format("{0}", i));
                    _from.Add(string.Format("{0}{1}", cm - 3, hemis));
                    _to.Add(string.Format("{0}{1}", cm + 3, hemis));
                    _cm.Add(string.Format("{0}{1}", cm, hemis));
                } 
            }
            Visualize();
        }

        private string selectedZone()
        {
            string selz = _cm.ElementAt(lstTeller);
            int x = selz.IndexOf('W');
            if (x > -1)
            {
                selz = selz.Remove(x);
                selz = selz.Insert(0, "-");
            }
            x = selz.IndexOf('E');
            if (x > -1)
            {
                selz = selz.Remove(x);
            }
            return selz;
        }

        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            // Stepping left from index 0 wraps to the last zone.
            lstTeller--;
            if (lstTeller < 0)
            {
                lstTeller = _zones.Count() - 1;
            }
            DirectionRight = false;
            // Clearing the list selection re-enters lstbxVisual_SelectionChanged, which ignores
            // -1, so the list no longer shows a number that differs from the stepped zone.
            this.lstbxVisual.SelectedIndex = -1;
            Visualize();
            FireZoneChange();
        }

        private void btnRigth_Click(object sender, RoutedEventArgs e)
        {
            // Stepping right past the last zone wraps to index 0.
            lstTeller++;
            if (lstTeller > _zones.Count() - 1)
            {
                lstTeller = 0;
            }
            DirectionRight = true;
            this.lstbxVisual.SelectedIndex = -1;
            Visualize();
            FireZoneChange();
        }

        private void Visualize()
        {
            if (lstTeller >= 0 && lstTeller < _zones.Count())
            {
                txtbxCM.Text = _zones.ElementAt(lstTeller);
                zi = new ZoneInfo();
                zi.cm = _cm.ElementAt(lstTeller);
                zi.zn = _zn.ElementAt(lstTeller);
                zi.from = _from.ElementAt(lstTeller);
                zi.to = _to.ElementAt(lstTeller);

                if (!_interval6deg)
                {
                    // The three-degree swap applies when stepping right above index 61 or left
                    // below it.
                    if ((DirectionRight && lstTeller > 61) || (!DirectionRight && lstTeller < 61))
                    {
                        zi.from   = _to.ElementAt(lstTeller);
                        zi.to     = _from.ElementAt(lstTeller);
                    }
                }
                else
                {
                    // The six-degree swap applies when stepping right below index 30 or left above
                    // it; for example, index 0 with DirectionRight gives from "180W" and to
                    // "174W".
                    if ((DirectionRight && lstTeller < 30) || (!DirectionRight && lstTeller > 30))
                    {
                        zi.from = _to.ElementAt(lstTeller);
                        zi.to = _from.ElementAt(lstTeller);
                    }
                }
                this.stkpnlzone.DataContext = zi;
            }
        }
  
        #endregion

        #region EventHandlers

        /// <summary>
        /// Convert.ToInt16 accepts the padded item text such as " 28 ". In six-degree mode the
        /// items are zone numbers starting at 1, so one is subtracted to get the index; in
        /// three-degree mode the number is the index itself.
        /// </summary>
        private void lstbxVisual_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lstbxVisual.SelectedIndex != -1)
            {
                lstTeller = Convert.ToInt16(this.lstbxVisual.SelectedValue);
                if (this._interval6deg)
                {
                    lstTeller--; 
                }
                Visualize();

                FireZoneChange();
            }
        }

        /// <summary>
        /// Handlers receive zi, the same instance bound to the panel.
        /// </summary>
        private void FireZoneChange()
        {
            if (this.ZoneChanged != null)
            {
                this.ZoneChanged(this,zi );
            }
        }
        #endregion
    }

    /// <summary>
    /// Event data with four display strings for one zone; Visualize may have swapped from and to.
    /// </summary>
    public class ZoneInfo : EventArgs
    {
        public string zn { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        public string cm { get; set; }
        
    }
}
