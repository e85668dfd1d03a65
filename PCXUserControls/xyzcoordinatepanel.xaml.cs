/*
 * Builds a WPF panel for editing a three-axis coordinate with a datum. It has a datum text box, an
 * optional datum combo box, numeric X, Y and Z fields, and two distance fields that start hidden.
 * SetXYZCoordinate fills the fields, and GetXYZCoordinate reads them into a new XYZCoordinate.
 * Edits to X, Y and Z are forwarded as DataChanged with an axis tag, and the context menu of the
 * CPCcontext instance drives copy, paste and clear through CBCopyPaste. SetGKmode and SetPCmode
 * relabel X and Y and hide Z.
 */
using GeneralControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

#pragma warning disable CS1591

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for XYZCoordinatePanel.xaml
    /// </summary>
    public partial class XYZCoordinatePanel : UserControl
    {
        // Declarations
        private List<string> Datums = new List<string>();

        // Event
        public event EventHandler DatumRenew;
        /// <summary>
        /// Raised for X, Y or Z edits with an axis tag and for datum combo selections; the distance
        /// fields raise nothing.
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;
        public event EventHandler<CBAttrib> CBCopyPaste;

        public XYZCoordinatePanel()
        {
            #pragma warning disable 
            // InitializeFields uses the child controls that InitializeComponent creates, so this
            // order must be kept.
            InitializeComponent();
            #pragma warning restore
            InitializeFields();

            // The menu handlers are hooked up before the menu is attached to the layout border.
            cm = new CPCcontext();
            cm.ehClear += new EventHandler(cm_ehClear);
            cm.ehCopy += new EventHandler(cm_ehCopy);
            cm.ehPaste += new EventHandler(cm_ehPaste);
            brdrLayout.ContextMenu = cm.theMenu;
        }

        private void cm_ehPaste(object sender, EventArgs e)
        {
            // Paste only announces the request to CBCopyPaste subscribers; no point is attached
            // and no field changes.
            CBAttrib modifier = new CBAttrib();
            modifier.CBAction = CBAttrib.CopyOrPaste.paste;
            modifier.CBPointType = CBAttrib.PointType.xyz;

            if (CBCopyPaste != null)
                CBCopyPaste(this, modifier);
        }

        private void cm_ehCopy(object sender, EventArgs e)
        {
            CBAttrib modifier = new CBAttrib();
            modifier.CBAction = CBAttrib.CopyOrPaste.copy;
            modifier.CBPointType = CBAttrib.PointType.xyz;

            // The fields are read twice: once for the event argument and once for the clipboard
            // text.
            modifier.CBpoint = GetXYZCoordinate();

            System.Windows.Clipboard.SetText(GetXYZCoordinate().CBToString);
            if (CBCopyPaste != null)
                CBCopyPaste(this, modifier);
        }

        private void cm_ehClear(object sender, EventArgs e)
        {
            // Resets only X, Y and Z to "0.0"; the datum and the distance fields are left as they
            // are.
            nbX.SetNum("0.0");
            nbY.SetNum("0.0");
            nbZ.SetNum("0.0");
        }

        private void cmbxDatum_ChangeSelection(object sender, SelectionChangedEventArgs e)
        {
            // An empty AddedItems, as when the selection is cleared, changes nothing. Otherwise
            // the datum name goes into the text box that GetXYZCoordinate reads.
            if (e.AddedItems.Count > 0)
            {
                sbDatum.SetString((string)e.AddedItems[0]);
                if (DataChanged != null)
                {
                    ChangedDataType cdt = new ChangedDataType();
                    cdt.type = ChangedDataType.cdt.datum;
                    cdt.NewListItem = (string)e.AddedItems[0];

                    FireDDataChange(sender, cdt);
                }
            }
        }

        /// <summary>
        /// Apply Gauss-Kruger mode
        /// </summary>
        public void SetGKmode()
        {
                // Z is hidden but not cleared, so GetXYZCoordinate still returns its value and
                // ValidStatus still checks it. No method in this panel makes Z visible again.
                nbX.lblNumBase.Width = 80.0;
                nbX.SetLabel("Rechtswert");
                nbY.lblNumBase.Width = 80.0;
                nbY.SetLabel("Hochwert");
                nbZ.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Apply Plane Chart mode
        /// </summary>
        public void SetPCmode()
        {
                // Same layout change as SetGKmode, with chart labels instead.
                nbX.lblNumBase.Width = 80.0;
                nbX.SetLabel("chart X");
                nbY.lblNumBase.Width = 80.0;
                nbY.SetLabel("chart Y");
                nbZ.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Control of Custom control show mode
        /// </summary>
        /// <param name="Pointaccurate"></param>
        /// <param name="Heightaccurate"></param>
        public void SetAccuracy(string Pointaccurate, string Heightaccurate)
        {
            // X, Y and Z take the point accuracy and both distance fields take the height
            // accuracy. Both strings are kept for UseHforZ, so SetAccuracy should run before it.
            _AccuracyPoint = Pointaccurate;
            _AccuracyHeight = Heightaccurate;
            nbX.SetAccurate(_AccuracyPoint);
            nbY.SetAccurate(_AccuracyPoint);
            nbZ.SetAccurate(_AccuracyPoint);
            nbDic.SetAccurate(_AccuracyHeight);
            nbDicpp.SetAccurate(_AccuracyHeight);
        }

        public void SetDistance(double d, double dpp)
        {
            // The distances are written whether or not their fields are shown; ShowDistance
            // controls their visibility.
            nbDic.SetNum(d);
            nbDicpp.SetNum(dpp);
        }

        public void SetAdditionalHeightLabelText(string info)
        {
            nbZ.AddSizeLabelText(info);
        }

        /// <summary>
        /// Control of mainwindow content
        /// </summary>
        /// <returns></returns>
        public bool ValidStatus()
        {

            // Only X, Y and Z count, and the distance fields are ignored.
            if (nbX.ValidStatus() && nbY.ValidStatus() && nbZ.ValidStatus())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Control of mainwindow cut - paste
        /// </summary>
        /// <returns></returns>
        public XYZCoordinate getCBPosition()
        {
            return GetXYZCoordinate();
        }

        /// <summary>
        /// Allow Paste
        /// </summary>
        /// <param name="actie"></param>
        public void setPaste(bool actie)
        {
            cm.SetPaste(actie);
        }

        /// <summary>
        /// Enable Disable XYZ panel
        /// </summary>
        /// <param name="enable"></param>
        public void Activate(bool enable)
        {
            sbDatum.Activate(enable);
            nbX.Activate(enable);
            nbY.Activate(enable);
            nbZ.Activate(enable);
            nbDic.Activate(enable);
            nbDicpp.Activate(enable);
        }

        /// <summary>
        /// Value of Datum
        /// </summary>
        public String DatumField
        {
            get { return sbDatum.GetString(); }
            set
            {
                // A null or empty value hides and clears the datum text box. A non-empty value
                // sets the text but leaves the box's visibility unchanged.
                if (string.IsNullOrEmpty(value))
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
        /// Z zero field changes to Height Field
        /// </summary>
        /// <param name="enable"></param>
        public void UseHforZ(Boolean enable)
        {
            // True gives the label H, a 50-wide text box, a 145-wide size label and the height
            // accuracy. False gives the label Z, widths 120 and 40, and the point accuracy.
            if (enable)
            {
                nbZ.txtbx_Num.Width = 50.0;
                nbZ.lblSize.Width = 145.0;
                nbZ.SetLabel("H");
                nbZ.ResetSizeLabel();
                nbZ.SetAccurate(_AccuracyHeight);
            }
            else
            {
                nbZ.txtbx_Num.Width = 120.0;
                nbZ.lblSize.Width = 40.0;
                nbZ.SetLabel("Z");
                nbZ.ResetSizeLabel();
                nbZ.SetAccurate(_AccuracyPoint);
            }
        }

        /// <summary>
        /// Sets X, Y and Z directly; NaN is not turned into an error mark here.
        /// </summary>
        public void SetValues(double X, double Y, double Z)
        {
            nbX.SetNum(X);
            nbY.SetNum(Y);
            nbZ.SetNum(Z);
        }

        public void SetXYZCoordinate(XYZCoordinate CoordinateIn)
        {
            // The datum text is always overwritten. The combo box is only synced when a list was
            // loaded, the combo box is visible and the name is not empty.
            sbDatum.SetString(CoordinateIn.XYZDatum);
            if ((Datums.Count >0) && (cmbxDatum.Visibility == Visibility.Visible) && (CoordinateIn.XYZDatum.Length >0))
            {
                try
                {
                    cmbxDatum.combobox.SelectedValue = CoordinateIn.XYZDatum;
                }
                catch (Exception)
                {
                    //the selected Datumname is not in the optionlist
                }
            }
            // Each NaN component calls ErrorNum on its field instead of showing a number, and the
            // other components are still set.
            if (Double.IsNaN(CoordinateIn.X))
                nbX.ErrorNum();
            else
                nbX.SetNum(CoordinateIn.X);

            if (Double.IsNaN(CoordinateIn.Y))
                nbY.ErrorNum();
            else
                nbY.SetNum(CoordinateIn.Y);

            if (Double.IsNaN(CoordinateIn.Z))
                nbZ.ErrorNum();
            else
                nbZ.SetNum(CoordinateIn.Z);
        }

        public XYZCoordinate GetXYZCoordinate()
        {
            // Built fresh from the fields on each call; the distances are not part of the result.
            return new XYZCoordinate()
            {
                XYZDatum = sbDatum.GetString(),
                X = nbX.GetNumD(),
                Y = nbY.GetNumD(),
                Z = nbZ.GetNumD()
            };
        }
        
        public void DatumFieldReadonly(bool setReadOnly)
        {
            sbDatum.DatumFieldReadOnly(setReadOnly);
        }

        public void DatumFieldVissible(bool state)
        {
            if (state)
                sbDatum.Visibility = Visibility.Visible;
            else
                sbDatum.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Init Combobox Datumlist with datums
        /// </summary>
        /// <param name="datums"></param>
        public void InitDatumList(List<string> datums, int itemselected)
        {
            //Init controls
            sbDatum.Visibility = Visibility.Collapsed;
            // The list and index are loaded through ResetDatumList before the ChangeSelection
            // handler is attached.
            cmbxDatum.Visibility = Visibility.Visible;
            cmbxDatum.SetLabel("Datum:");
            cmbxDatum.combobox.Width = 250.0;

            //Init Datumlist
            ResetDatumList(datums, itemselected);
            cmbxDatum.ChangeSelection += new EventHandler<SelectionChangedEventArgs>(cmbxDatum_ChangeSelection);
        }

        public void ResetDatumList(List<string> datums, int itemselected)
        {
            // Copies the caller's list into the field that SetXYZCoordinate checks. If an index
            // was given, the combo box's selected value is then mirrored into the datum text box;
            // an index of -1 leaves the text box unchanged.
            Datums.Clear();
            foreach (string st in datums)
            {
                Datums.Add(st);
            }
            cmbxDatum.SetComboxOptions(Datums);
            cmbxDatum.SetComboxIndex(itemselected);
            if (itemselected != -1)
            {
                sbDatum.SetString(cmbxDatum.combobox.SelectedValue.ToString());
            }
        }
        #region extra get set functions
        public void ShowIDnr(bool showit)
        {
            if (showit)
                sbIDnr.Visibility = Visibility.Visible;
            else
                sbIDnr.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Both distance fields are shown or hidden together; InitializeFields starts them
        /// collapsed.
        /// </summary>
        public void ShowDistance(bool showit)
        {
            if (showit)
            {
                nbDic.Visibility = Visibility.Visible;
                nbDicpp.Visibility = Visibility.Visible;
            }
            else
            {
                nbDic.Visibility = Visibility.Collapsed;
                nbDicpp.Visibility = Visibility.Collapsed;
            }
        }

        public int[] GetToMeterFactors()
        {
            // One factor per axis, in X, Y, Z order.
            return new int[] { nbX.ToMeter, nbY.ToMeter, nbZ.ToMeter };
        }
        #endregion

        public void CleanField()
        {
            // Unlike the clear menu item, this also clears both distance fields, and it uses
            // ClearNum instead of writing "0.0".
            nbX.ClearNum();
            nbY.ClearNum();
            nbZ.ClearNum();
            nbDic.ClearNum();
            nbDicpp.ClearNum();

        }
        #region Public firing methods
        /// <summary>
        /// Forwards the datum argument unchanged, with the combo box as sender.
        /// </summary>
        private void FireDDataChange(object sender, ChangedDataType e)
        {
            // Changed DatumComboBox           
            if (DataChanged != null)
                DataChanged(sender, e);
        }

        /// <summary>
        /// Each Fire method sets its axis tag on the argument in place and passes the field on as
        /// sender.
        /// </summary>
        private void FireXDataChange(object sender, ChangedDataType e)
        {
            // Changed Coordinate
            if (e != null)
                e.Vector = ChangedDataType.dim.xVector;
            if (DataChanged != null)
                DataChanged(sender, e);
        }

        private void FireYDataChange(object sender, ChangedDataType e)
        {
            // Changed Coordinate
            if (e != null)
                e.Vector = ChangedDataType.dim.yVector;
            if (DataChanged != null)
                DataChanged(sender, e);
        }

        private void FireZDataChange(object sender, ChangedDataType e)
        {
            // Changed Coordinate
            if (e != null)
                e.Vector = ChangedDataType.dim.zVector;
            if (DataChanged != null)
                DataChanged(sender, e);
        }

        /// <summary>
        /// Raised with the panel itself as sender, unlike DataChanged.
        /// </summary>
        private void sbDatum_GetNewDatum(object sender, EventArgs e)
        {
            // Changed DataInput by user
            if (DatumRenew != null)
                DatumRenew(this, e);
        }
        #endregion
        #region Internal Val / Getters
        private void InitializeFields()
        {
            // Datum
            sbDatum.SetLabel("Datum:");
            // The datum text box starts read-only, and its GetNewDatum event is passed on as
            // DatumRenew.
            sbDatum.txtbx_String.Width = 215.0;
            sbDatum.txtbx_String.IsReadOnly = true;
            sbDatum.GetNewDatum += new System.EventHandler(this.sbDatum_GetNewDatum);

            // X coordinate
            nbX.lblNumBase.Width = 50.0;
            // X, Y and Z each start at "0.0" with a 50-wide label and are wired to their own Fire
            // method.
            nbX.SetLabel("X");
            nbX.SetNum("0.0");
            // Connect event so that changed value can be handled
            nbX.DataChanged += new EventHandler<ChangedDataType>(FireXDataChange);

            // Y coordinate
            nbY.lblNumBase.Width = 50.0;
            nbY.SetLabel("Y");
            nbY.SetNum("0.0");
            // Connect event so that changed value can be handled
            nbY.DataChanged += new EventHandler<ChangedDataType>(FireYDataChange);

            // Z coordinate
            nbZ.lblNumBase.Width = 50.0;
            nbZ.SetLabel("Z");
            nbZ.SetNum("0.0");
            // Connect event so that changed value can be handled
            nbZ.DataChanged += new EventHandler<ChangedDataType>(FireZDataChange);

            //distance in the chart 
            nbDic.lblNumBase.Width = 120.0;
            // The distance fields start hidden and are not wired to DataChanged, so edits in them
            // are not reported.
            nbDic.txtbx_Num.Width = 80.0;
            nbDic.SetLabel("Distance in chart");
            nbDic.SetNum("0.0");
            nbDic.Visibility = Visibility.Collapsed;

            //distance in the chart 
            nbDicpp.lblNumBase.Width = 120.0;
            nbDicpp.txtbx_Num.Width = 80.0;
            nbDicpp.SetLabel("Distance in chart Previous point");
            nbDicpp.SetNum("0.0");
            nbDicpp.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Private variables
        /// <summary>
        /// Set by SetAccuracy and read by UseHforZ; both stay empty until SetAccuracy is called.
        /// </summary>
        private string _AccuracyHeight = string.Empty;
        private string _AccuracyPoint = string.Empty;
        private CPCcontext cm;
        #endregion

        private void HandlerContextMenu(object sender, ContextMenuEventArgs e)
        {
            Object s = e.Source;
        }
    }
}
