/*
 * Builds a WPF panel for editing a coordinate with epoch and velocity. It has a datum or frame
 * text box, an optional frame combo box, and numeric fields for X, Y, Z, epoch, vX, vY and vZ.
 * Callers push a coordinate in with SetECEFCoordinate and read it back with GetECEFCoordinate,
 * which builds a new ECEFCoordinate from the fields on each call. Each numeric field's DataChanged
 * goes through a Fire method that adds an axis tag and raises the panel's own DataChanged, and
 * combo selections raise it with a datum tag. Copy, paste and clear come from the context menu of
 * the CPCcontext instance created in the constructor, and copy and paste are reported through
 * CBCopyPaste.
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
    /// Interaction logic for ECEFCoordinatePanel.xaml
    /// </summary>
    public partial class ECEFCoordinatePanel : UserControl
    {
        // Declarations
        private List<string> Frames = new List<string>();

        // Event
        public event EventHandler DatumRenew;
        /// <summary>
        /// Raised for field edits, each tagged with an axis by its Fire method, and for frame combo
        /// selections, tagged as datum. The sender passed on is the inner control that changed, not
        /// this panel.
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;
        /// <summary>
        /// Raised for copy and paste from the context menu. For copy the argument carries the
        /// current coordinate; for paste it carries no point and the panel changes no field itself.
        /// </summary>
        public event EventHandler<CBAttrib> CBCopyPaste;

        /// <summary>
        /// Constructor
        /// </summary>
        public ECEFCoordinatePanel()
        {
            // InitializeFields sets up the named child controls, so it must run after
            // InitializeComponent has created them.
            InitializeComponent();
            InitializeFields();

            // The Clear, Copy and Paste events are hooked to this panel's handlers before the menu
            // is attached to the layout border, so right-clicking the border offers these actions.
            cm = new CPCcontext();
            cm.ehClear += new EventHandler(cm_ehClear);
            cm.ehCopy += new EventHandler(cm_ehCopy);
            cm.ehPaste += new EventHandler(cm_ehPaste);
            brdrLayout.ContextMenu = cm.theMenu;
        }

        /// <summary>
        /// Cut - Paste event from right mouse context menu paste
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cm_ehPaste(object sender, EventArgs e)
        {
            // No point is attached and no field changes here. The request is only raised to
            // CBCopyPaste subscribers, and nothing happens when there are none.
            CBAttrib modifier = new CBAttrib();
            modifier.CBAction = CBAttrib.CopyOrPaste.paste;
            modifier.CBPointType = CBAttrib.PointType.ecef;

            if (CBCopyPaste != null)
                CBCopyPaste(this, modifier);
        }

        /// <summary>
        /// Cut - Paste event from right mouse context menu copy
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cm_ehCopy(object sender, EventArgs e)
        {
            CBAttrib modifier = new CBAttrib();
            modifier.CBAction = CBAttrib.CopyOrPaste.copy;
            modifier.CBPointType = CBAttrib.PointType.ecef;

            // The coordinate is read from the fields twice: once for the event argument and once
            // for the clipboard text. Each call builds a separate object.
            modifier.CBpoint = GetECEFCoordinate();

            System.Windows.Clipboard.SetText(GetECEFCoordinate().CBToString);
            if (CBCopyPaste != null)
                CBCopyPaste(this, modifier);
        }

        /// <summary>
        /// Cut - Paste event from right mouse context menu clear
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cm_ehClear(object sender, EventArgs e)
        {
            // Only X, Y and Z are reset, and epoch, velocities and datum keep their values. Unlike
            // CleanField, which calls ClearNum, this writes the text "0.0".
            nbX.SetNum("0.0");
            nbY.SetNum("0.0");
            nbZ.SetNum("0.0");
        }

        /// <summary>
        /// Datum changed by combobox event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbxFrames_ChangeSelection(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is cleared, and then neither the datum text
            // nor any event changes. Otherwise the chosen frame name is copied into the datum text
            // box, which is where GetECEFCoordinate reads the frame.
            if (e.AddedItems.Count > 0)
            {
                sbDatum.SetString((string)e.AddedItems[0]);
                if (DataChanged != null)
                {
                    // The argument is only built when DataChanged has subscribers. It carries the
                    // datum tag and the new frame name, and it is raised with the combo box as
                    // sender.
                    ChangedDataType cdt = new ChangedDataType();
                    cdt.type = ChangedDataType.cdt.datum;
                    cdt.NewListItem = (string)e.AddedItems[0];

                    FireDDataChange(sender, cdt);
                }
            }
        }

        /// <summary>
        /// Control of Custom control show mode
        /// </summary>
        /// <param name="Pointaccurate"></param>
        /// <param name="Heightaccurate"></param>
        public void SetAccuracy(string Pointaccurate, string Heightaccurate)
        {
            // Both strings are kept so that UseHforZ can later switch Z between height and point
            // accuracy, and both stay empty until this runs. Z is set to point accuracy here, so
            // calling this after UseHforZ(true) leaves H with point accuracy. The epoch field gets
            // no accuracy here.
            _AccuracyPoint = Pointaccurate;
            _AccuracyHeight = Heightaccurate;
            nbX.SetAccurate(_AccuracyPoint);
            nbY.SetAccurate(_AccuracyPoint);
            nbZ.SetAccurate(_AccuracyPoint);
            nbvX.SetAccurate(_AccuracyPoint);
            nbvY.SetAccurate(_AccuracyPoint);
            nbvZ.SetAccurate(_AccuracyPoint);
        }

        /// <summary>
        /// Adds Additional text for ellipsoid height
        /// </summary>
        /// <param name="info"></param>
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

            // Only X, Y and Z are checked; the epoch and velocity fields do not affect the result.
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
        public ECEFCoordinate getCBPosition()
        {
            return GetECEFCoordinate();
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
        /// Enable Disable ECEF panel
        /// </summary>
        /// <param name="enable"></param>
        public void Activate(bool enable)
        {
            // The epoch field is not included, so its enabled state is left as it is.
            sbDatum.Activate(enable);
            nbX.Activate(enable);
            nbY.Activate(enable);
            nbZ.Activate(enable);
            nbvX.Activate(enable);
            nbvY.Activate(enable);
            nbvZ.Activate(enable);
        }

        /// <summary>
        /// Value of Datum
        /// </summary>
        public string DatumField
        {
            get { return sbDatum.GetString(); }
            set
            {
                // A null or empty value hides the datum text box and clears it. A non-empty value
                // sets the text but does not make a hidden box visible again; DatumFieldVissible
                // does that.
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
        /// True turns Z into a height field labelled H, with a 50-wide text box, a 145-wide size
        /// label and the height accuracy. False restores the Z label, widths 90 and 40, and the
        /// point accuracy. Both accuracies come from the last SetAccuracy call.
        /// </summary>
        public void UseHforZ(bool enable)
        {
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
                nbZ.txtbx_Num.Width = 90.0;
                nbZ.lblSize.Width = 40.0;
                nbZ.SetLabel("Z");
                nbZ.ResetSizeLabel();
                nbZ.SetAccurate(_AccuracyPoint);
            }
        }

        /// <summary>
        /// Sets only X, Y and Z, and passes NaN on as a number, unlike SetECEFCoordinate, which
        /// calls ErrorNum for NaN.
        /// </summary>
        public void SetValues(double X, double Y, double Z)
        {
            nbX.SetNum(X);
            nbY.SetNum(Y);
            nbZ.SetNum(Z);
        }

        public void SetECEFCoordinate(ECEFCoordinate CoordinateIn)
        {
            // The datum text is always overwritten. The combo box is only synced when a frame list
            // has been loaded, the combo box is visible and the frame name is not empty.
            sbDatum.SetString(CoordinateIn.XYZFrame);
            if ((Frames.Count > 0) && (cmbxFrames.Visibility == Visibility.Visible) && (CoordinateIn.XYZFrame.Length > 0))
            {
                try
                {
                    // Any exception while selecting the frame is ignored, so the numeric fields
                    // below are still filled.
                    cmbxFrames.combobox.SelectedValue = CoordinateIn.XYZFrame;
                }
                catch (Exception)
                {                    
                }
            }
            // A NaN component calls ErrorNum on its field instead of writing a number. Each
            // component is handled on its own, so one NaN does not stop the others from being set.
            if (Double.IsNaN(CoordinateIn.Epoch))
                nbEpoch.ErrorNum();
            else
                nbEpoch.SetNum(CoordinateIn.Epoch);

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

            if (Double.IsNaN(CoordinateIn.vX))
                nbvX.ErrorNum();
            else
                nbvX.SetNum(CoordinateIn.vX);

            if (Double.IsNaN(CoordinateIn.vY))
                nbvY.ErrorNum();
            else
                nbvY.SetNum(CoordinateIn.vY);

            if (Double.IsNaN(CoordinateIn.vZ))
                nbvZ.ErrorNum();
            else
                nbvZ.SetNum(CoordinateIn.vZ);
        }

        public ECEFCoordinate GetECEFCoordinate()
        {
            // Values are read from the fields on every call, so the result holds the latest edits.
            // The frame comes from the datum text box, which combo selections also update.
            return new ECEFCoordinate()
            {
                XYZFrame = sbDatum.GetString(),
                Epoch = nbEpoch.GetNumD(),
                X = nbX.GetNumD(),
                Y = nbY.GetNumD(),
                Z = nbZ.GetNumD(),
                vX = nbvX.GetNumD(),
                vY = nbvY.GetNumD(),
                vZ = nbvZ.GetNumD()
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

        #region DatumBox
        /// <summary>
        /// Init Combobox Datumlist with datums
        /// </summary>
        /// <param name="Frames"></param>
        public void InitDatumList(List<string> Frames, int itemselected)
        {
            //Init controls
            sbDatum.Visibility = Visibility.Collapsed;
            // This switches from the datum text box to the combo box. The parameter Frames hides
            // the field of the same name, so the list handed to ResetDatumList is the caller's
            // list.
            cmbxFrames.Visibility = Visibility.Visible;
            cmbxFrames.SetLabel("Frame:");
            cmbxFrames.combobox.Width = 250.0;

            //Init Datumlist
            ResetDatumList(Frames, itemselected);
            cmbxFrames.ChangeSelection += new EventHandler<SelectionChangedEventArgs>(cmbxFrames_ChangeSelection);

        }

        public void ResetDatumList(List<string> datums, int itemselected)
        {
            // The caller's list is copied into the field, so later changes to that list do not
            // reach the panel. Frames.Count is what SetECEFCoordinate checks before syncing the
            // combo box. The datum text box is not updated from the selected index here.
            this.Frames.Clear();
            foreach (string st in datums)
            {
                this.Frames.Add(st);
            }
            cmbxFrames.SetComboxOptions(this.Frames);            
            cmbxFrames.SetComboxIndex(itemselected);
        }
        #endregion

        public void ShowIDnr(bool showit)
        {
            if (showit)
                sbIDnr.Visibility = Visibility.Visible;
            else
                sbIDnr.Visibility = Visibility.Collapsed;
        }

        public int[] GetToMeterFactors()
        {
            // One factor per field, in X, Y, Z order; the velocity fields are not included.
            return new int[] { nbX.ToMeter, nbY.ToMeter, nbZ.ToMeter };
        }

        public void CleanField()
        {
            // Clears only X, Y and Z; epoch and velocities keep their values.
            nbX.ClearNum();
            nbY.ClearNum();
            nbZ.ClearNum();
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
        /// The argument is tagged in place with the X axis before it is raised, and the X field is
        /// passed on as sender.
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
        /// vX uses the same xVector tag as X, and vY and vZ below share the Y and Z tags, so only
        /// the sender tells a velocity edit from a position edit.
        /// </summary>
        private void FirevXDataChange(object sender, ChangedDataType e)
        {
            // Changed Coordinate
            if (e != null)
                e.Vector = ChangedDataType.dim.xVector;
            if (DataChanged != null)
                DataChanged(sender, e);
        }

        private void FirevYDataChange(object sender, ChangedDataType e)
        {
            // Changed Coordinate
            if (e != null)
                e.Vector = ChangedDataType.dim.yVector;
            if (DataChanged != null)
                DataChanged(sender, e);
        }

        private void FirevZDataChange(object sender, ChangedDataType e)
        {
            // Changed Coordinate
            if (e != null)
                e.Vector = ChangedDataType.dim.zVector;
            if (DataChanged != null)
                DataChanged(sender, e);
        }

        /// <summary>
        /// Unlike DataChanged, this event is raised with the panel itself as sender, passing on the
        /// original EventArgs.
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
            nbX.lblNumBase.Width = 40.0;
            // Each position field starts at "0.0" and is wired to its own Fire method, which adds
            // that axis's tag.
            nbX.txtbx_Num.Width = 90.0;
            nbX.SetLabel("X");
            nbX.SetNum("0.0");
            // Connect event so that changed value can be handled
            nbX.DataChanged += new EventHandler<ChangedDataType>(FireXDataChange);

            // Y coordinate
            nbY.lblNumBase.Width = 40.0;
            nbY.txtbx_Num.Width = 90.0;
            nbY.SetLabel("Y");
            nbY.SetNum("0.0");
            // Connect event so that changed value can be handled
            nbY.DataChanged += new EventHandler<ChangedDataType>(FireYDataChange);

            // Z coordinate
            nbZ.lblNumBase.Width = 40.0;
            nbZ.txtbx_Num.Width = 90.0;
            nbZ.SetLabel("Z");
            nbZ.SetNum("0.0");
            // Connect event so that changed value can be handled
            nbZ.DataChanged += new EventHandler<ChangedDataType>(FireZDataChange);

            // vX velocity
            nbvX.lblNumBase.Width = 40.0;
            nbvX.txtbx_Num.Width = 90.0;
            nbvX.SetLabel("vX");
            // The velocity fields start at "0.1", not the "0.0" of the position fields.
            nbvX.SetNum("0.1");
            // Connect event so that changed value can be handled
            nbvX.DataChanged += new EventHandler<ChangedDataType>(FirevXDataChange);

            // vY velocity
            nbvY.lblNumBase.Width = 40.0;
            nbvY.txtbx_Num.Width = 90.0;
            nbvY.SetLabel("vY");
            nbvY.SetNum("0.1");
            // Connect event so that changed value can be handled
            nbvY.DataChanged += new EventHandler<ChangedDataType>(FirevYDataChange);

            // vZ velocity
            nbvZ.lblNumBase.Width = 40.0;
            nbvZ.txtbx_Num.Width = 90.0;
            nbvZ.SetLabel("vZ");
            nbvZ.SetNum("0.1");
            // Connect event so that changed value can be handled
            nbvZ.DataChanged += new EventHandler<ChangedDataType>(FirevZDataChange);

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
