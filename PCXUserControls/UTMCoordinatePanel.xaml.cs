/*
 * Edits one UTM or Gauß-Krüger coordinate: datum, ID, easting, northing, hemisphere, central
 * meridian and height, each held in its own child input control. SetUTMCoordinate spreads a
 * UTMCoordinate over those controls, and GetUTMCoordinate gathers them back into a new one;
 * copying from the context menu and getCBPosition both go through GetUTMCoordinate. Edits in the
 * easting, northing and height boxes, the hemisphere buttons and the datum combobox are forwarded
 * as DataChanged, tagged with a dimension or a change kind. The datum field's request is relayed
 * as DatumRenew, and menu copy and paste are relayed as CBCopyPaste. UTMDO holds projection
 * parameters around a central-meridian coordinate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Globalization;

namespace PCXUserControls
{
    /// <summary>
    /// UserControl for UTM coordinates.
    /// </summary>
    public partial class UTMCoordinatePanel : UserControl
    {
        /// <summary>
        /// Context menu helper created in the constructor; its Clear, Copy and Paste events drive
        /// the cm_eh handlers below.
        /// </summary>
        GeneralControls.CPCcontext cm;
        /// <summary>
        /// Copy of the datum names last passed to ResetDatumList; while it is empty,
        /// SetUTMCoordinate leaves the combobox selection alone.
        /// </summary>
        List<string> Datums = new List<string>();
        bool gkMode = false;

        /// <summary>
        /// Raised with this panel as sender when the datum text field signals GetNewDatum.
        /// </summary>
        public event EventHandler DatumRenew;

        /// <summary>
        /// Raised for value edits; the sender is the child control that changed, except for
        /// hemisphere clicks, where it is this panel.
        /// </summary>
        public event EventHandler<GeneralControls.ChangedDataType > DataChanged;

        public event EventHandler<CBAttrib> CBCopyPaste;

        public UTMCoordinatePanel()
        {
            InitializeComponent();
            InitializeFields();
            // The menu is built after InitializeFields and attached to brdrLayout, so it opens
            // from anywhere on the panel's border area.
            cm = new GeneralControls.CPCcontext();
            cm.ehClear += new EventHandler(cm_ehClear);
            cm.ehCopy += new EventHandler(cm_ehCopy);
            cm.ehPaste += new EventHandler(cm_ehPaste);
            brdrLayout.ContextMenu = cm.theMenu;
        }

        private void cm_ehPaste(object sender, EventArgs e)
        {
            // Paste carries no point and changes no field; it only announces a utm paste to
            // CBCopyPaste subscribers.
            CBAttrib tmp = new CBAttrib();
            tmp.CBAction = CBAttrib.CopyOrPaste.paste;
            tmp.CBPointType = CBAttrib.PointType.utm;
            if (CBCopyPaste != null)
                CBCopyPaste(this, tmp);
        }

        private void cm_ehCopy(object sender, EventArgs e)
        {
            CBAttrib tmp = new CBAttrib();
            tmp.CBAction = CBAttrib.CopyOrPaste.copy;
            tmp.CBPointType = CBAttrib.PointType.utm;
            // The fields are read twice, once for the event payload and once for the clipboard
            // text; the clipboard is filled with CBToString before subscribers are notified.
            tmp.CBpoint = GetUTMCoordinate();
            Clipboard.SetText(GetUTMCoordinate().CBToString);
            if (CBCopyPaste != null)
                CBCopyPaste(this, tmp);
        }

        private void cm_ehClear(object sender, EventArgs e)
        {
            // Clear only resets easting and northing to zero; height, CM, ID, datum and hemisphere
            // keep their values.
            nbEas.SetNum("0.0");
            nbNor.SetNum("0.0");
        }

        private void cmbxDatum_ChangeSelection(object sender, SelectionChangedEventArgs e)
        {
            // Only selections that add an item are handled, so clearing the selection raises
            // nothing. The chosen name is copied into sbDatum so GetUTMCoordinate reports it, then
            // forwarded as a datum change with the combobox as sender.
            if (e.AddedItems.Count > 0)
            {
                sbDatum.SetString((string)e.AddedItems[0]);
                if (DataChanged != null)
                {
                    GeneralControls.ChangedDataType cType = new GeneralControls.ChangedDataType();
                    cType.type = GeneralControls.ChangedDataType.cdt.datum;
                    cType.NewListItem = (string)e.AddedItems[0];
                    FireDDataChange(sender, cType);
                }
            }
        }

        /// <summary>
        /// Set hemisphere items.
        /// </summary>
        /// <param name="hemisphere">string</param>
        public void SetHemOptions(string hemisphere)
        {
        }

        //------------------------------------------------
        public void SetGKmode(bool activetGK)
        {
            // for Gauß-Krüger.
            if (activetGK)
            {
                // Gauß-Krüger uses the German axis labels and has no hemisphere choice; Hidden
                // keeps the row's space in the layout, whereas ShowHemisphere(false) collapses it.
                nbEas.SetLabel("Rechtswert");
                nbNor.SetLabel("Hochwert");
                stkpnlHem.Visibility = System.Windows.Visibility.Hidden; // for GK mode hidden.
                gkMode = true;
            }
            else // default, show UTM.
            {
                nbEas.SetLabel("Easting:");
                nbNor.SetLabel("Northing:");
                stkpnlHem.Visibility = System.Windows.Visibility.Visible; // if not GK mode, visible.
                gkMode = false;
            }
        }

        //------------------------------------------------
        public void SetAccuracy(string Pointaccurate, string Heightaccurate, string CMaccurate = "0")
        {
            // Easting and northing share one accuracy setting; CM uses "0" when the caller passes
            // none.
            nbEas.SetAccurate(Pointaccurate);
            nbNor.SetAccurate(Pointaccurate);
            nbHght.SetAccurate(Heightaccurate);
            nbCM.SetAccurate(CMaccurate);
        }

        //------------------------------------------------
        public void SetAdditionalHeightLabelText(string info)
        {
            nbHght.AddSizeLabelText(info);
        }

        //------------------------------------------------
        public bool ValidStatus()
        {
            // Only the easting, northing and height boxes decide validity; CM and ID are not
            // checked.
            if (nbEas.ValidStatus() && nbNor.ValidStatus() && nbHght.ValidStatus())
                return true;
            else
                return false;
        }

        //------------------------------------------------
        public UTMCoordinate getCBPosition()
        {
            return GetUTMCoordinate();
        }

        public void setPaste(bool actie)
        {
            cm.SetPaste(actie);
        }
        public void Activate(bool enable)
        {
            // Every child control, the hemisphere buttons included, ends up with the same enabled
            // state.
            bspmPM.Activate(enable);    // Hemisfeer

            if (enable)
            {
                sbDatum.Activate(true);
                sbIDnr.Activate(true);
                nbEas.Activate(true);
                nbNor.Activate(true);
                nbCM.Activate(true);
                nbHght.Activate(true);
            }
            else
            {
                sbDatum.Activate(false);
                sbIDnr.Activate(false);
                nbEas.Activate(false);
                nbNor.Activate(false);
                nbCM.Activate(false);
                nbHght.Activate(false);
            }
        }
        //------------------------------------------------
        public void ShowHemisphere(bool showit)
        {
            if (showit)
                stkpnlHem.Visibility = System.Windows.Visibility.Visible;
            else
                stkpnlHem.Visibility = System.Windows.Visibility.Collapsed;
        }

        //------------------------------------------------
        public void ShowHeight(bool showit)
        {
            if (showit)
                nbHght.Visibility = System.Windows.Visibility.Visible;
            else
                nbHght.Visibility = System.Windows.Visibility.Collapsed;
        }
        //------------------------------------------------
        public void ShowIDnr(bool showit)
        {
            if (showit)
                sbIDnr.Visibility = System.Windows.Visibility.Visible;
            else
                sbIDnr.Visibility = System.Windows.Visibility.Collapsed;
        }
        //------------------------------------------------
        public void SetCMSizeLabel(string info)
        {
            nbCM.ResetSizeLabel();
            nbCM.AddSizeLabelText(info);
        }
        //------------------------------------------------
        public void SetCM(double CMinDeg)
        {
            nbCM.SetNum(CMinDeg);

            // The suffix is "= E" for zero or positive degrees and "= W" for negative ones: 9
            // gives "= E", -3 gives "= W". NaN gets an empty suffix, so no direction is shown for
            // an unknown meridian.
            string ew = "";
            if (!double.IsNaN(CMinDeg))
                ew = (CMinDeg >= 0.0) ? "= E" : "= W";

            nbCM.AddSizeLabelText(ew);
        }
        ///------------------------------------------------
        public double GetCM()
        {
            return nbCM.GetNumD();
        }
        //------------------------------------------------
        public double UTMHeight
        {
            // Height above mean sea level; GetUTMCoordinate stores the same box value as Msl.
            get { return nbHght.GetNumD(); }
            set { nbHght.SetNum(value); }
        }
        //------------------------------------------------
        public void ShowCM(bool showit)
        {
            if (showit)
                nbCM.Visibility = System.Windows.Visibility.Visible;
            else
                nbCM.Visibility = System.Windows.Visibility.Collapsed;
        }

        //------------------------------------------------
        public void DatumFieldReadonly(bool setReadOnly)
        {
            sbDatum.DatumFieldReadOnly(setReadOnly);
        }

        //------------------------------------------------
        public void DatumFieldVissible(bool state)
        {
            if (state)
                sbDatum.Visibility = System.Windows.Visibility.Visible;
            else
                sbDatum.Visibility = System.Windows.Visibility.Collapsed;
        }

        //------------------------------------------------
        public string DatumField
        {
            get { return sbDatum.GetString(); }
            set
            {
                // Null or empty hides the datum text field as well as clearing it. A later
                // non-empty value sets the text but leaves the field hidden until
                // DatumFieldVissible(true) is called.
                if (string.IsNullOrEmpty(value))
                {
                    sbDatum.Visibility = System.Windows.Visibility.Collapsed;
                    sbDatum.SetString("");
                }
                else
                    sbDatum.SetString(value);
            }
        }

        //------------------------------------------------
        public void InitDatumList(List<string> datums, int itemselected)
        {
            // Passive status.
            sbDatum.Visibility = System.Windows.Visibility.Collapsed;
            // Swaps the datum text field for the combobox; sbDatum stays filled in the background
            // by selections, so GetUTMCoordinate still reads the datum from it.
            cmbxDatum.Visibility = System.Windows.Visibility.Visible;

            cmbxDatum.SetLabel("Datum:");
            cmbxDatum.combobox.Width = 250;

            // The options and the initial index are set before the selection handler is attached,
            // so the initial selection raises no DataChanged. Each call attaches the handler once
            // more.
            ResetDatumList(datums, itemselected);
            cmbxDatum.ChangeSelection += new EventHandler<SelectionChangedEventArgs>(cmbxDatum_ChangeSelection);
        }

        //------------------------------------------------
        public void ResetDatumList(List<string> datums, int itemselected)
        {
            // The items are copied, so later changes to the caller's list reach neither the
            // combobox options nor the Count check in SetUTMCoordinate.
            Datums.Clear();
            foreach (string item in datums)
                Datums.Add(item);

            cmbxDatum.SetComboxOptions(Datums);

            cmbxDatum.SetComboxIndex(itemselected);
            // With an index other than -1, the selected name is also written to sbDatum; -1 leaves
            // sbDatum as it was.
            if (itemselected != -1)
                sbDatum.SetString(cmbxDatum.combobox.SelectedValue.ToString());
        }

        //------------------------------------------------
        public void SetUTMCoordinate(UTMCoordinate CoordinateIn)
        {
            // Set datum first.
            sbDatum.SetString(CoordinateIn.UtmDatum);

            // Set datum in combobox, too.
            if (Datums.Count > 0 && cmbxDatum.Visibility == Visibility.Visible && CoordinateIn.UtmDatum.Length > 0)
            {
                // The combobox is synced only while it is in use (visible, with options loaded)
                // and the datum is non-empty. Any exception from the assignment is discarded, and
                // sbDatum keeps the datum regardless.
                try
                {
                    cmbxDatum.combobox.SelectedValue = CoordinateIn.UtmDatum;
                }
                catch (Exception )
                {
                }
            }
            
            // The ID is shown as its ToString text; GetUTMCoordinate parses that text back to an
            // int.
            sbIDnr.SetString(CoordinateIn.IDnr.ToString(), false);

            //---------
            if (double.IsNaN(CoordinateIn.Eas))
                nbEas.ErrorNum();
            else
                nbEas.SetNum(CoordinateIn.Eas.ToString());

            // A NaN easting or northing puts its box into the error display instead of showing a
            // number.
            if (double.IsNaN(CoordinateIn.Nor))
                nbNor.ErrorNum();
            else
            {
                // A negative northing is shown as its absolute value with the hemisphere set to S,
                // overwriting Nor and Hem on the input. For example, Nor = -5000 shows 5000 and
                // selects south. Zero or positive northings keep the given Hem.
                if (CoordinateIn.Nor < 0)
                {
                    CoordinateIn.Nor = Math.Abs(CoordinateIn.Nor);
                    CoordinateIn.Hem = "S";
                }

                nbNor.SetNum(CoordinateIn.Nor.ToString());
            }

            //------

            if (CoordinateIn.Hem.CompareTo("S") == 0)
                bspmPM.SelectSouth();
            else
                bspmPM.SelectNorth();


            //---------
            nbCM.SetNum(CoordinateIn.CM);
            // CM and height go to SetNum as doubles, while easting and northing are passed as
            // ToString text.
            nbHght.SetNum(CoordinateIn.Msl);

        }

        //------------------------------------------------
        public UTMCoordinate GetUTMCoordinate()
        {
            // Reads the current field contents into a fresh coordinate without validating them;
            // ValidStatus is the separate check.
            UTMCoordinate tempCoor = new UTMCoordinate();
            NumberFormatInfo nfo = new NumberFormatInfo();
            nfo.NumberDecimalSeparator = ",";   // Korrekt ist ".", deshalb unten nochmal!

            // Datum, Name.
            tempCoor.UtmDatum = sbDatum.GetString();

            // Numeric: Easting, Northing.
            tempCoor.Eas = nbEas.GetNumD();
            tempCoor.Nor = nbNor.GetNumD();

            // ID, Name.
            string idnr = sbIDnr.GetString();
            // An empty ID text leaves IDnr at whatever a new UTMCoordinate holds.
            if (idnr.Length > 0)
            {
                // The decimal separator follows the text: "12.0" is parsed with '.' and "12,0"
                // with ','. NumberStyles.Float allows no thousands separators, so "1.234,5" fails
                // to parse.
                if (idnr.Contains("."))
                    nfo.NumberDecimalSeparator = ".";

                double id;
                // The range test keeps Convert.ToInt32 from overflowing, and text that fails it or
                // fails to parse leaves IDnr unset. Convert.ToInt32 rounds halves to even, so
                // "12,5" gives 12 and "13,5" gives 14.
                if (double.TryParse(idnr, NumberStyles.Float, nfo, out id) && id >= int.MinValue && id <= int.MaxValue)
                    tempCoor.IDnr = Convert.ToInt32(id);
            }

            // Numeric: CM, UTMHeight
            tempCoor.CM = nbCM.GetNumD();
            tempCoor.Msl = nbHght.GetNumD();

            // North/South.
            tempCoor.Hem = bspmPM.SelectedValue;

            return tempCoor;
        }

        //------------------------------------------------
        public void CleanField()
        {
            // Empties the numeric boxes only; datum, ID and hemisphere keep their values.
            nbEas.ClearNum();
            nbNor.ClearNum();
            nbHght.ClearNum();
            nbCM.ClearNum();
            nbHght.ClearNum();
        }
        //------------------------------------------------
        private void InitializeFields()
        {
            // The datum text box is read-only to the user. The datum changes through
            // SetUTMCoordinate, DatumField or the combobox, or on a GetNewDatum request, which is
            // relayed as DatumRenew.
            sbDatum.SetLabel("Datum:");
            sbDatum.txtbx_String.Width = 199;
            sbDatum.txtbx_String.IsReadOnly = true;
            sbDatum.GetNewDatum += new EventHandler(sbDatum_GetNewDatum);
            sbIDnr.SetLabel("[nr/ID]");
            sbIDnr.txtbx_String.Width = 150;
            nbEas.SetLabel("Easting:");
            // Each coordinate box routes its DataChanged through its own relay, which stamps the
            // x, y or z dimension on the event before forwarding it.
            nbEas.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(FireXDataChange);
            nbNor.SetLabel("Northing:");
            nbNor.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(FireYDataChange);
            nbHght.txtbx_Num.Width = 50;
            nbHght.lblSize.Width = 145;
            nbHght.SetLabel("[Height]");
            nbHght.AddSizeLabelText(" above Mean Sea Level");
            nbHght.DataChanged += new EventHandler<GeneralControls.ChangedDataType>(FireZDataChange);
            nbCM.lblNumBase.Width = 36;
            nbCM.SetLabel("CM:");
            nbCM.txtbx_Num.Width = 40;
            nbCM.AddSizeLabelText("deg");

            bspmPM.ButtonClicked += new EventHandler(bspmPM_ButtonClicked);
        }

        private void bspmPM_ButtonClicked(object sender, EventArgs e)
        {
            if (DataChanged != null)
            {
                // A hemisphere change carries only the hem type, with no dimension or list item,
                // and uses this panel as sender.
                GeneralControls.ChangedDataType cType = new GeneralControls.ChangedDataType();
                cType.type = GeneralControls.ChangedDataType.cdt.hem;
                DataChanged(this, cType);
            }
        }

        //----------------------------------------------------------
        private void FireDDataChange(object sender, GeneralControls.ChangedDataType e)
        {
            if (DataChanged != null)
                DataChanged(sender, e);
        }
        //----------------------------------------------------------
        private void FireXDataChange(object sender, GeneralControls.ChangedDataType e)
        {
            // A null event is forwarded unchanged; otherwise its Vector is set on the same object
            // the child raised.
            if (e != null)
                e.Vector = GeneralControls.ChangedDataType.dim.xVector;
            if (DataChanged != null)
                DataChanged(sender, e);
        }

        //----------------------------------------------------------
        private void FireYDataChange(object sender, GeneralControls.ChangedDataType e)
        {
            if (e != null)
                e.Vector = GeneralControls.ChangedDataType.dim.yVector;
            if (DataChanged != null)
                DataChanged(sender, e);
            
        }

        //----------------------------------------------------------
        private void FireZDataChange(object sender, GeneralControls.ChangedDataType e)
        {
            if (e != null)
                e.Vector = GeneralControls.ChangedDataType.dim.zVector;
            if (DataChanged != null)
                DataChanged(sender, e);
        }
        //------------------------------------------------------
        private void sbDatum_GetNewDatum(object sender, EventArgs e)
        {
            if (DatumRenew != null)
                DatumRenew(this, e);
        }

        private void HandlerContextMenu(object sender, ContextMenuEventArgs e)
        {
        }
    }

    /// <summary>
    /// To store the layout of the UTMCoordinatePanel.
    /// </summary>
    public class UTMDO
    {
        /// <summary>
        /// Central-meridian coordinate; ZoneChanged writes the meridian into its GeoLon in degrees.
        /// </summary>
        public GeoCoordinate CePaMe { get; set; }
        public double ScaleFactor { get; set; }
        public double FalseEasting { get; set; }
        public double FalseNorthing { get; set; }
        public string Proj4ProjectionID { get; set; }


        /// <summary>
        /// central meridian is angle, so setting here could cause is angle change to 359.999999999 or -0.0000000009 or even NaN.
        /// </summary>
        /// <param name="cm">Convention:  degrees =  -180..180</param>
        public void ZoneChanged(double cm)
        {
            // Without a CePaMe the call does nothing. The value is stored as given, with no
            // wrapping into -180..180.
            if (CePaMe != null)
                CePaMe.GeoLon = cm; // cm is in degrees, not in rad.
        }

        public bool IsValid()
        {
            // Valid means that no NaN appears among CePaMe's latitude and longitude and the three
            // numeric parameters. Infinities and Proj4ProjectionID are not checked, and CePaMe
            // must be non-null because it is read without a check.
            bool isValid = false;
            if (!double.IsNaN(CePaMe.GeoLat) && !double.IsNaN(CePaMe.GeoLon) && !double.IsNaN(ScaleFactor) &&
                !double.IsNaN(FalseEasting) && !double.IsNaN(FalseNorthing))
                isValid = true;
            return isValid;
        }
    }
}
