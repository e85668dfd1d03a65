/*
 * Edits one geographic coordinate using latitude and longitude fields, a height field, a datum
 * shown as text or as a combobox, and an ID field. SetGeographicCoordinate copies a GeoCoordinate
 * into the fields, and GetGeographicCoordinate builds a new one from them. A context menu created
 * in the constructor clears the fields or raises CBCopyPaste for copy and paste. Changes in
 * latitude, longitude, height and the datum combobox all pass through FireDataChange to
 * DataChanged. The Datums list is a private copy filled by InitDatumList and ResetDatumList, and
 * datumIsReadOnly controls whether incoming coordinates may replace the shown datum.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PCXUserControls
{
    public partial class GeoCoordinatePanel : UserControl
    {
        public event EventHandler DatumRenew;
        public event EventHandler<GeneralControls.ChangedDataType> DataChanged;
        public event EventHandler<CBAttrib> CBCopyPaste;

        /// <summary>
        /// Menu helper whose clear, copy and paste events are wired in the constructor; its menu is
        /// attached to brdrLayout.
        /// </summary>
        private GeneralControls.CPCcontext cm;
        /// <summary>
        /// Private copy of the datum names shown in cmbxDatum; SetGeographicCoordinate only tries
        /// to select a datum in the combobox when this list is not empty.
        /// </summary>
        private List<String> Datums = new List<string>();
        /// <summary>
        /// When true, SetGeographicCoordinate replaces the datum text only while that text is
        /// empty.
        /// </summary>
        private bool datumIsReadOnly;

        public GeoCoordinatePanel()
        {
            InitializeComponent();
            InitializeFields();
            cm = new GeneralControls.CPCcontext();
            cm.ehClear += new EventHandler(cm_ehClear);
            cm.ehCopy += new EventHandler(cm_ehCopy);
            cm.ehPaste += new EventHandler(cm_ehPaste);
            brdrLayout.ContextMenu = cm.theMenu;
        }

        /// <summary>
        /// Paste only announces the request: the CBAttrib carries no point, and the panel's fields
        /// are not changed here.
        /// </summary>
        private void cm_ehPaste(object sender, EventArgs e)
        {
            CBAttrib cb = new CBAttrib();
            cb.CBAction = CBAttrib.CopyOrPaste.paste;
            cb.CBPointType = CBAttrib.PointType.geo;
            if (CBCopyPaste != null) { CBCopyPaste(this, cb); }
        }

        /// <summary>
        /// Copy reads the current fields, puts the coordinate's CBToString text on the system
        /// clipboard, and then raises CBCopyPaste with the coordinate attached.
        /// </summary>
        private void cm_ehCopy(object sender, EventArgs e)
        {
            CBAttrib cb = new CBAttrib();
            cb.CBAction = CBAttrib.CopyOrPaste.copy;
            cb.CBPointType = CBAttrib.PointType.geo;
            cb.CBpoint = this.GetGeographicCoordinate();
            Clipboard.SetText(((GeoCoordinate)cb.CBpoint).CBToString);
            if (CBCopyPaste != null) { CBCopyPaste(this, cb); }
        }

        /// <summary>
        /// Clears latitude, longitude and height, but leaves the datum and the ID unchanged.
        /// </summary>
        private void cm_ehClear(object sender, EventArgs e)
        {
            gbLat.ResetGeo();
            gbLon.ResetGeo();
            nbHght.ClearNum();
        }



        /// <summary>
        /// Only the first added item is used; a change that only removes a selection adds nothing
        /// and is ignored. The datum text field is updated before DataChanged is raised, so
        /// listeners that read DatumField already get the new name.
        /// </summary>
        private void cmbxDatum_ChangeSelection(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                sbDatum.SetString((String)e.AddedItems[0]);

                if (DataChanged != null)
                {
                    GeneralControls.ChangedDataType cd = new GeneralControls.ChangedDataType();
                    cd.type = GeneralControls.ChangedDataType.cdt.datum;
                    cd.NewListItem = (String)e.AddedItems[0];
                    FireDataChange(sender, cd);
                }
            }
        }

        /// <summary>
        /// Only latitude, longitude and height are checked; the datum and the ID never affect the
        /// result.
        /// </summary>
        public bool ValidStatus()
        {
            
            //Chekc whether latitude and longitude are OK
            if (gbLat.ValidStatus() && gbLon.ValidStatus() && nbHght.ValidStatus()) { return true; }
            else { return false; }
        }

        public void setPaste(bool actie)
        {
            cm.SetPaste(actie);
        }

        /// <summary>
        /// Both calls write the same allow variable, so both fields receive the value returned by
        /// gbLon's SetAccurate call in InitMode.
        /// </summary>
        public void SetAccuracy(string Pointaccurate, String Heightaccurate)
        {
           int allow;
            gbLat.SetAccurate(Pointaccurate, out allow);
            gbLon.SetAccurate(Pointaccurate, out allow);
            gbLat.InitMode(allow);  //setting reflectong pointaccuracy
            gbLon.InitMode(allow);
            nbHght.SetAccurate(Heightaccurate);
        }

        public void SetAdditionalHeightLabelText(string info)
        {
            nbHght.AddSizeLabelText(info);
        }

        public GeoCoordinate getCBPosition()
        {
            return GetGeographicCoordinate();
        }

        public void Activate(bool enable)
        {
            if (enable)
            {
                sbDatum.Activate(true);
                sbIDnr.Activate(true);
                gbLon.Activate(true);
                gbLat.Activate(true);
                nbHght.Activate(true);
            }
            else
            {
                sbDatum.Activate(false);
                sbIDnr.Activate(false);
                gbLon.Activate(false);
                gbLat.Activate(false);
                nbHght.Activate(false);
            }
        }

        public void SetLatOnly()
        {
            gbLat.Visibility = Visibility.Visible;
            gbLon.Visibility = Visibility.Collapsed;
        }

        public void SetLonOnly()
        {
            gbLon.Visibility = Visibility.Visible;
            gbLat.Visibility = Visibility.Collapsed;
        }

        public void ShowHeight(bool showit)
        {
            if (showit)
            {
                nbHght.Visibility = Visibility.Visible;
            }
            else
            {
                nbHght.Visibility = Visibility.Collapsed;
            }
        }

        public void ShowIDnr(bool showit)
        {
            if (showit) { sbIDnr.Visibility = Visibility.Visible; }
            else { sbIDnr.Visibility = Visibility.Collapsed; }
        }

        /// <summary>
        /// Setting null or empty hides the datum field and clears it. Setting a non-empty text
        /// fills the field but does not make a hidden field visible again.
        /// </summary>
        public string DatumField
        {
            get
            {
                return sbDatum.GetString();
            }

            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    sbDatum.Visibility = Visibility.Collapsed;
                    sbDatum.SetString("");
                }
                else
                {
                    sbDatum.SetString(value);
                }
            }
        }

        /// <summary>
        /// Switches the datum display from the text field to the combobox. Each call subscribes the
        /// selection handler again, while ResetDatumList refreshes the list without subscribing.
        /// </summary>
        public void InitDatumList(List<string> datums, int itemselected)
        {
            sbDatum.Visibility = Visibility.Collapsed;
            cmbxDatum.Visibility = Visibility.Visible;
            cmbxDatum.SetLabel("Datum:");
            cmbxDatum.combobox.Width = 250;
            ResetDatumList(datums, itemselected);
            cmbxDatum.ChangeSelection += new EventHandler<SelectionChangedEventArgs>(cmbxDatum_ChangeSelection);
        }
        /// <summary>
        /// An index of -1 leaves the combobox without a selection and the datum text unchanged; any
        /// other index copies the selected value into the datum text.
        /// </summary>
        public void ResetDatumList(List<string> datums, int itemselected)
        {
            Datums.Clear();
            // create copy i.s.o. referencing because content of datums may change afterwards
            foreach (string item in datums) { Datums.Add(item); }
            cmbxDatum.SetComboxOptions(Datums);
            cmbxDatum.SetComboxIndex(itemselected);
            if (itemselected != -1)
            {
                sbDatum.SetString(cmbxDatum.combobox.SelectedValue.ToString());
            }
        }

        /// <summary>
        /// NaN latitude or longitude resets that field, while NaN height puts the height field into
        /// its error state through ErrorNum instead of clearing it.
        /// </summary>
        public void SetGeographicCoordinate(GeoCoordinate CoordinateIn)
        {

            // Example: with datumIsReadOnly true and a datum already shown, an incoming coordinate
            // with another datum leaves the shown text unchanged, although the combobox selection
            // below may still change.
            if (String.IsNullOrEmpty(sbDatum.GetString()) || !this.datumIsReadOnly) 
            { sbDatum.SetString(CoordinateIn.GeoDatum); }

            if (Datums.Count > 0 && cmbxDatum.Visibility == Visibility.Visible && CoordinateIn.GeoDatum.Length > 0)
            {
                // Any exception from selecting a datum that is not in the list is swallowed, so
                // the text field and the combobox can then show different datums.
                try { cmbxDatum.combobox.SelectedValue = CoordinateIn.GeoDatum; }
                catch { }
            }
                        
            sbIDnr.SetString(CoordinateIn.IDnr.ToString(), false);

            if (Double.IsNaN(CoordinateIn.GeoLat)) { gbLat.ResetGeo(); }
            else { gbLat.SetGeo(CoordinateIn.GeoLat); }

            if (Double.IsNaN(CoordinateIn.GeoLon)) { gbLon.ResetGeo(); }
            else { gbLon.SetGeo(CoordinateIn.GeoLon); }

            if (Double.IsNaN(CoordinateIn.GeoHeight)) { nbHght.ErrorNum(); }
            else { nbHght.SetNum(CoordinateIn.GeoHeight.ToString()); }
        }

        /// <summary>
        /// Builds a new coordinate from the fields on every call; an empty or invalid height
        /// becomes 0 instead of NaN.
        /// </summary>
        public GeoCoordinate GetGeographicCoordinate()
        {
            GeoCoordinate CoordinateOut = new GeoCoordinate();
            // Comma is the default decimal separator for the ID, and it is switched to a dot when
            // the text contains one. For example, "12,6" and "12.6" both parse as 12.6, and
            // Convert.ToInt32 rounds that to 13.
            System.Globalization.NumberFormatInfo nfmt = new System.Globalization.NumberFormatInfo();
            nfmt.NumberDecimalSeparator = ",";

            CoordinateOut.GeoDatum = sbDatum.GetString();
            CoordinateOut.GeoLat = gbLat.GetGeoD();
            CoordinateOut.GeoLon = gbLon.GetGeoD();
            CoordinateOut.GeoHeight = nbHght.GetNumD();

            if (Double.IsNaN(CoordinateOut.GeoHeight)) { CoordinateOut.GeoHeight = 0; }

            String num = sbIDnr.GetString();

            if (num.Length > 0)
            {
                //accept . as a decimal separator
                if (num.Contains(".")) { nfmt.NumberDecimalSeparator = "."; }
                // The Int32 range check keeps Convert.ToInt32 from overflowing; text that fails to
                // parse or is out of range leaves IDnr at the value set by the GeoCoordinate
                // constructor.
                double idval;
                if (Double.TryParse(num, System.Globalization.NumberStyles.Float, nfmt, out idval)
                    && idval >= Int32.MinValue && idval <= Int32.MaxValue)
                { CoordinateOut.IDnr = Convert.ToInt32(idval); }
            }
            return CoordinateOut;
        }

        /// <summary>
        /// Stores the flag for SetGeographicCoordinate and also passes it to the datum text field
        /// itself.
        /// </summary>
        public void DatumFieldReadonly(bool setReadOnly)
        {
            datumIsReadOnly = setReadOnly;
            sbDatum.DatumFieldReadOnly(setReadOnly);
        }

        public void DatumFieldVissible(bool state)
        {
            if (state) { sbDatum.Visibility = Visibility.Visible; }
            else { sbDatum.Visibility = Visibility.Collapsed; }
        }

        public void SetLatHemisphere(String hemisphere)
        {
            gbLat.SetHemOptions(hemisphere);
        }

        public void SetLonHemisphere(String hemisphere)
        {
            gbLon.SetHemOptions(hemisphere);
        }

        public void CleanField()
        {
            this.gbLon.ResetGeo();
            this.gbLat.ResetGeo();
            this.nbHght.ClearNum();
        }

        /// <summary>
        /// the reaction to the fire of event DataChanged is deactivated on purpose
        /// this means you can not derive from reaction to SBIDNR whether or not
        /// Lat, Lon, Datum or Height has changed 
        /// </summary>
        private void InitializeFields()
        {
            sbDatum.SetLabel("Datum:");       // Datum if a customized text field
            // The datum text is read-only here, so it is filled only through code, such as
            // DatumField, the combobox or SetGeographicCoordinate.
            sbDatum.txtbx_String.Width = 205;
            sbDatum.txtbx_String.IsReadOnly = true;
            // A GetNewDatum request from the datum field is passed on as DatumRenew with this
            // panel as sender.
            sbDatum.GetNewDatum += new EventHandler(sbDatum_GetNewDatum);
            sbIDnr.SetLabel("[nr/ID]");
            sbIDnr.txtbx_String.Width = 150;
            //  nr/ID is never reported
            gbLat.SetLabel("Latitude:");
            // "NS" and "EW" are the hemisphere choices; SetLatHemisphere and SetLonHemisphere can
            // replace them later.
            gbLat.SetHemOptions("NS");
            // FireDataChange uses this Type to mark latitude changes as the y axis and longitude
            // changes as the x axis.
            gbLat.Type = GeoBase.GeoBaseType.latitude;
            gbLat.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(FireDataChange);
            gbLon.SetLabel("Longitude:");
            gbLon.SetHemOptions("EW");
            gbLon.Type = GeoBase.GeoBaseType.longitude;
            gbLon.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(FireDataChange);
            nbHght.txtbx_Num.Width = 55;
            nbHght.lblSize.Width = 150;
            nbHght.SetLabel("[Height]");
            nbHght.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(FireDataChange);
        }

        /// <summary>
        /// The axis is only set when the sender's exact type is GeoBase. DataChanged is raised even
        /// when e is null, and it passes the inner control as sender instead of this panel.
        /// </summary>
        private void FireDataChange(object sender, GeneralControls.ChangedDataType e)
        {
            if (e != null)
            {
                if (sender.GetType().Equals(typeof(GeoBase)))
                {
                    if (((GeoBase)sender).Type == GeoBase.GeoBaseType.latitude) 
                    { e.Vector = GeneralControls.ChangedDataType.dim.yVector; }
                    else { e.Vector = GeneralControls.ChangedDataType.dim.xVector;}
                }
            }

            if (DataChanged != null) { DataChanged(sender, e); }
        }

        private void sbDatum_GetNewDatum(object sender, EventArgs e)
        {
            if (DatumRenew != null) { DatumRenew(this, e); }
        }

        private void HandlerContextMenu(object sender, ContextMenuEventArgs e)
        {
            var target = e.Source as FrameworkElement;
        }

        /// <summary>
        /// Moves latitude and longitude to their next mode together, so both keep the same entry
        /// mode.
        /// </summary>
        private void setmode_Click(object sender, RoutedEventArgs e)
        {
            gbLat.SetNextMode();
            gbLon.SetNextMode();
        }
    }
}
