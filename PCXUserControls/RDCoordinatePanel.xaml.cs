/*
 * A WPF panel that shows and edits a coordinate with datum, ID number, X, Y and height fields, and
 * converts between those fields and an RDCoordinate value. SetRDCoordinate fills the fields from a
 * coordinate, and GetRDCoordinate reads them back into a new one. InUseForRD18 switches both
 * methods between two modes: in one, nbZ carries the NAP height; in the other, nbZ, nbHNAP and
 * nbHMSL carry three separate heights. Edits in X, Y and nbZ, and datum selections in the
 * combobox, are forwarded through DataChanged. Clear, copy and paste come from a CPCcontext
 * context menu, with copy and paste reported through CBCopyPaste.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralControls;

namespace PCXUserControls
{
    /// <summary>
    /// Interaction logic for RDCoordinatePanel.xaml
    /// </summary>
    public partial class RDCoordinatePanel: UserControl
    {
        #region Datafields

        /// <summary>
        /// Datum names; SetRDCoordinate only syncs the combobox when this list holds at least one
        /// entry.
        /// </summary>
        List<string> Datums = new List<string>();
        /// <summary>
        /// Context menu provider built in the constructor; its clear, copy and paste events drive
        /// cm_ehClear, cm_ehCopy and cm_ehPaste.
        /// </summary>
        GeneralControls.CPCcontext cm ;
        /// <summary>
        /// Backing field for InUseForRD18; it defaults to false, so the panel starts in the
        /// three-height mode.
        /// </summary>
        private bool _inUseForRD18;

        #endregion

        #region Constructor

        public RDCoordinatePanel()
        {
            InitializeComponent();
            // This runs before any caller can set InUseForRD18, so the fields are laid out for the
            // three-height mode; a later switch to RD18 is applied by the InUseForRD18 setter.
            InitializeFields();

            cm = new CPCcontext();
            cm.ehClear += new EventHandler(cm_ehClear);
            cm.ehCopy += new EventHandler(cm_ehCopy);
            cm.ehPaste += new EventHandler(cm_ehPaste);
            // The menu is attached to the layout border, so right-clicking anywhere on the panel
            // offers clear, copy and paste.
            brdrLayout.ContextMenu = cm.theMenu;

            // These focus handlers warn when the user starts on one of the NAP or MSL heights
            // while the other already holds text.
            nbHNAP.GotFocus += nbHNAP_GotFocus;
            nbHMSL.GotFocus += nbHMSL_GotFocus;
        }
        #endregion

        #region Eventhandling
        /// <summary>
        /// Eventhandling routines
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;
        /// <summary>
        /// Raised for both copy and paste with point type rd; only the copy message carries the
        /// current coordinate.
        /// </summary>
        public event EventHandler<CBAttrib> CBCopyPaste;

        #endregion

        #region Other functions
        /// <summary>
        /// Eventhandling routines copy paste
        /// </summary>
        void cm_ehPaste(object sender, EventArgs e)
        {
            // Paste only announces the request; no point is attached to the message.
            CBAttrib cMessage = new CBAttrib();

            cMessage.CBAction = CBAttrib.CopyOrPaste.paste;
            cMessage.CBPointType = CBAttrib.PointType.rd;

            if (CBCopyPaste != null) { CBCopyPaste(this, cMessage); }
        }

        void cm_ehCopy(object sender, EventArgs e)
        {
            CBAttrib cMessage = new CBAttrib();

            cMessage.CBAction = CBAttrib.CopyOrPaste.copy;
            cMessage.CBPointType = CBAttrib.PointType.rd;
            // The coordinate is sent as an object in the message and also placed on the system
            // clipboard as its CBToString text.
            cMessage.CBpoint = this.GetRDCoordinate(); 
            Clipboard.SetText(GetRDCoordinate().CBToString);
            if (CBCopyPaste != null) { CBCopyPaste(this, cMessage); }
        }

        void cm_ehClear(object sender, EventArgs e)
        {
           // Zeroes the four numeric fields only; nbZ, datum and ID keep their values, unlike
           // CleanField, which empties all five numeric fields.
           nbX.SetNum("0.0");
            nbY.SetNum("0.0");
            nbHNAP.SetNum("0.0");
            nbHMSL.SetNum("0.0");
        }

        /// <summary>
        /// Message fromm combobox
        /// </summary>
        private void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChangedEventArgs M = e;
            // AddedItems can be empty, for example when the selection is cleared; then neither the
            // datum text nor listeners change.
            if (M.AddedItems.Count > 0)
            {

                // Mirrors the chosen name into the read-only datum text box.
                sbDatum.SetString((string)M.AddedItems[0], false);

                if (this.DataChanged != null)
                {
                    ChangedDataType newMessage = new ChangedDataType();
                    // The message type is datum and it carries the new item name, so listeners can
                    // tell it apart from the X, Y and Z messages.
                    newMessage.type = ChangedDataType.cdt.datum;
                    newMessage.NewListItem = (string)M.AddedItems[0];

                    FireDDataChange(sender, newMessage);
                }
            }
        }

        /// <summary>
        /// Activate copy/past menu
        /// </summary>
        public void setPaste(bool actie)
        {
            // Enables or disables the paste entry of the context menu.
            cm.SetPaste(actie);
        }
        
        /// <summary>
        /// Set Accuracy
        /// </summary>
        public void SetAccuracy(string Pointaccurate, string Heightaccurate)
        {
            // X and Y share the point accuracy, while nbZ, NAP and MSL share the height accuracy.
            nbX.SetAccurate(Pointaccurate);
            nbY.SetAccurate(Pointaccurate);
            nbZ.SetAccurate(Heightaccurate);
            nbHNAP.SetAccurate(Heightaccurate);
            nbHMSL.SetAccurate(Heightaccurate);

        }

        public bool InUseForRD18 
        {
            get
            {
                return _inUseForRD18;
            }
            set
            {
                _inUseForRD18 = value;
                // Only true changes the display: the NAP and MSL fields are hidden but keep their
                // space, and nbZ is relabelled as the NAP height; setting false stores the flag
                // and leaves the layout as it is.
                if (_inUseForRD18)
                {
                    nbHMSL.Visibility = Visibility.Hidden;
                    nbHNAP.Visibility = Visibility.Hidden;
                    nbZ.SetLabel("NAP height:");
                    nbZ.SetSizeLabel();
                }
            }
        }
        public void SetAdditionalHeightLabelText(string info)
        {
            // Appends text to nbZ's size label, in the same way InitializeFields adds " above
            // Ellipsoid".
            nbZ.AddSizeLabelText(info);
        }

        /// <summary>
        /// Eventhandling Height
        /// </summary>
        
        void nbHMSL_GotFocus(object sender, EventArgs e)
        {
            // The warning appears each time focus enters this field while the NAP field has text;
            // neither field is cleared.
            if (nbHNAP.txtbx_Num.Text.Length > 0)
            {
                MessageBox.Show("Please use only NAP or MSL Height");
            }

        }

        void nbHNAP_GotFocus(object sender, EventArgs e)
        {
            if (nbHMSL.txtbx_Num.Text.Length > 0)
            {
                MessageBox.Show("Please use only NAP or MSL Height");
            }
        }
    
        /// <summary>
        /// Checks if Status of all fields is Valid 
        /// </summary>
        public bool ValidStatus()
        {
            // Validity depends on X, Y and nbZ only; the NAP and MSL fields do not count.
            if (this.nbX.ValidStatus() && nbY.ValidStatus() && nbZ.ValidStatus())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns Result of calculation to calling app. 
        /// </summary>
        public RDCoordinate getCBPosition() { return GetRDCoordinate(); }

        /// <summary>
        /// Enables and disables controls
        /// </summary>
        public void Activate(bool enable)
        {
            if (enable)
            { 
                sbDatum.Activate(true);
                sbIDnr.Activate(true);
                nbX.Activate(true);
                nbY.Activate(true);
                nbZ.Activate(true);
                // In RD18 mode the NAP and MSL fields stay inactive even when the panel is
                // enabled.
                nbHNAP.Activate(!InUseForRD18);
                nbHMSL.Activate(!InUseForRD18);
            }
            else
            {
                sbDatum.Activate(true);
                sbIDnr.Activate(false);
                nbX.Activate(false);
                nbY.Activate(false);
                nbZ.Activate(false);
                nbHNAP.Activate(false);
                nbHMSL.Activate(false);
            }
        }

        /// <summary>
        /// set visibility of Height
        /// </summary>
        public void ShowHeight(bool showit)
        {
            // Collapsed removes the height block from the layout, while InUseForRD18 uses Hidden,
            // which keeps the space.
            if (showit)
            { this.spHght.Visibility = Visibility.Visible; }
            else
            { this.spHght.Visibility = Visibility.Collapsed; }
        }

        public void ShowZ(bool showit)
        {
            if (showit)
            { this.nbZ.Visibility = Visibility.Visible; }
            else
            { this.nbZ.Visibility = Visibility.Collapsed; }
        }

        /// <summary>
        /// Set visibillity off IDnr field
        /// </summary>
        public void ShowIDnr(bool showit)
        {
            if (showit)
                this.sbIDnr.Visibility = Visibility.Visible;
            else
                this.sbIDnr.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Set field ReadOnly
        /// </summary>
        public void DatumFieldReadonly(bool setReadOnly)
        {
            // Read-only is implemented by deactivating the field, so the flag is negated.
            sbDatum.Activate(!setReadOnly );
        }

        /// <summary>
        /// Set field visible
        /// </summary>
        public void DatumFieldVissible(bool state)
        {
            if (state)
                this.sbDatum.Visibility = Visibility.Visible ;
            else
                this.sbDatum.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// set and get datum field
        /// </summary>
        public String DatumField
        {
            get
            {
                return this.sbDatum.GetString();
            }
            set
            {

                // A null or empty value collapses and blanks the datum field; a non-empty value
                // sets the text but does not make a collapsed field visible again.
                if (string.IsNullOrEmpty(value))
                {
                    this.sbDatum.Visibility = Visibility.Collapsed;
                    this.sbDatum.SetString("", false);
                }
                else
                {
                    this.sbDatum.SetString(value, false);
                }
            }
        }

        /// <summary>
        /// Set x and y values
        /// </summary>
        public void SetRDCoordinate(RDCoordinate CoordinateIn)
        {
            // A datum already showing "RDNAP 2008" or "RDNAP 2018" is kept; for example, with
            // "RDNAP 2018" shown and an incoming RDDatum "Bessel", the field still reads "RDNAP
            // 2018".
            if (!sbDatum.GetString().Contains("RDNAP 2008") && !sbDatum.GetString().Contains("RDNAP 2018"))
            {
                sbDatum.SetString(CoordinateIn.RDDatum, false);
            }

            // Any exception from selecting the incoming datum in the combobox is caught and
            // ignored, so the rest of the fields are still filled.
            if (Datums.Count > 0 && this.cmbxDatum.Visibility == Visibility.Visible)
            {
                try
                {
                    cmbxDatum.combobox.SelectedValue = CoordinateIn.RDDatum;
                }
                catch (Exception)
                { }
            }
            this.sbIDnr.SetString(CoordinateIn.IDnr.ToString(), false);

            // A NaN coordinate puts the field into its error state instead of showing a number.
            if (double.IsNaN(CoordinateIn.X))
            { this.nbX.ErrorNum();}
            else
            { this.nbX.SetNum(CoordinateIn.X); }

            if (double.IsNaN(CoordinateIn.Y))
            { this.nbY.ErrorNum(); }
            else
            { this.nbY.SetNum(CoordinateIn.Y); }

            // In RD18 mode nbZ shows NAPHeight, matching GetRDCoordinate, which reads NAPHeight
            // back from nbZ.
            if (InUseForRD18)
            {
                nbZ.SetNum(CoordinateIn.NAPHeight);
            }
            else
            {
                if (double.IsNaN(CoordinateIn.Z)) { this.nbZ.ErrorNum(); }
                else
                { this.nbZ.SetNum(CoordinateIn.Z); }
                this.nbHNAP.SetNum(CoordinateIn.NAPHeight);
                this.nbHMSL.SetNum(CoordinateIn.MSLHeight);
            }
        }

        /// <summary>
        /// Return x and y
        /// </summary>
        public RDCoordinate GetRDCoordinate()
        {
            RDCoordinate  CoordinateOut = new RDCoordinate();
            // The ID parser defaults to a comma decimal separator and switches to a dot when the
            // ID text contains one.
            System.Globalization.NumberFormatInfo float_Converter = new System.Globalization.NumberFormatInfo();
            float_Converter.NumberDecimalSeparator = ",";

            CoordinateOut.RDDatum = this.sbDatum.GetString();
            CoordinateOut.X = this.nbX.GetNumD();
            CoordinateOut.Y = this.nbY.GetNumD();
            
            // In RD18 mode Z and MSLHeight are set to NaN, so consumers see them as absent rather
            // than zero.
            if ( InUseForRD18)
            {
                CoordinateOut.NAPHeight = this.nbZ.GetNumD();
                CoordinateOut.Z = double.NaN;
                CoordinateOut.MSLHeight = double.NaN;

            }
            else
            {
                CoordinateOut.Z = this.nbZ.GetNumD();
                CoordinateOut.NAPHeight = this.nbHNAP.GetNumD();
                CoordinateOut.MSLHeight = this.nbHMSL.GetNumD();
            }
           
            String Nr = this.sbIDnr.GetString();

            // Example: "12,6" parses to 12.6 and Convert.ToInt32 rounds it to 13, while "12.5"
            // becomes 12 under round-half-to-even. The range check keeps the conversion from
            // overflowing, and empty or unparsable text leaves IDnr at its default.
            if (Nr.Length > 0)
            {
                if (Nr.Contains(".")) { float_Converter.NumberDecimalSeparator = "."; }
                double nrValue;
                if (double.TryParse(Nr, System.Globalization.NumberStyles.Float, float_Converter, out nrValue)
                    && nrValue >= Int32.MinValue && nrValue <= Int32.MaxValue)
                {
                    CoordinateOut.IDnr = System.Convert.ToInt32(nrValue);
                }
               
            }
            return CoordinateOut;

        }

        /// <summary>
        /// CleanField
        /// </summary>
        public void CleanField()
        {
            this.nbX.ClearNum();
            this.nbY.ClearNum();
            this.nbZ.ClearNum();
            this.nbHNAP.ClearNum();
            this.nbHMSL.ClearNum();

            // Hidden keeps the status panel's space in the layout, so clearing does not shift the
            // fields.
            stkpnlGridStatus.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Set status of Grid field
        /// </summary>
        public void SetGridStatus(Double statusWord)
        {
            // NaN means there is no status, so the grid status panel is hidden.
            if (!Double.IsNaN(statusWord))
            {
                string InOut;
                stkpnlGridStatus.Visibility = Visibility.Visible;

                if (InUseForRD18)
                {
                    InOut = "Point NOT in NAP grid";
                    // The NAP flag is the status word divided by 10 and truncated. For example,
                    // 111 gives 11, so the point is in the NAP grid, and 10 gives 1, which also
                    // counts as in.
                    if ((int)(statusWord / 10) == 1 || (int)(statusWord / 10) == 11) InOut = "Point in NAP grid";
                    txtblkNAP.Text = InOut;

                }
                else
                {
                    InOut = "Point in RD correction Grid";
                    // Even status words mean the point is outside the RD grid, so 111 is inside
                    // and 110 is outside.
                    if (statusWord % 2 == 0) InOut = "Point NOT in RD correction Grid";
                    txtblkXY.Text = InOut;

                    InOut = "Point NOT in NAP grid";
                    if ((int)(statusWord / 10) == 1 || (int)(statusWord / 10) == 11) InOut = "Point in NAP grid";
                    txtblkNAP.Text = InOut;

                    InOut = "Point NOT in MSL grid";
                    // The MSL flag is the word divided by 100 and truncated; 111 gives 1, so the
                    // point is in the MSL grid, while 11 gives 0.
                    if ((int)(statusWord / 100) == 1) InOut = "Point in MSL grid";
                    txtblkMSL.Text = InOut;
                }

               
            }
            else
            { stkpnlGridStatus.Visibility = Visibility.Hidden; }


        }


        /// <summary>
        /// Initial display settings 
        /// </summary>
        private void InitializeFields()
        {
            this.sbDatum.SetLabel("Datum:");
            this.sbDatum.txtbx_String.Width = 199;
            // The datum text box is read-only; its text changes through the combobox, DatumField
            // or SetRDCoordinate.
            this.sbDatum.txtbx_String.IsReadOnly = true;

            this.sbIDnr.SetLabel("[nr/ID]");
            this.sbIDnr.txtbx_String.Width = 150;


            this.nbX.SetLabel("X:");
            this.nbX.DataChanged += new EventHandler<ChangedDataType>(FireXDataChange);

            this.nbY.SetLabel("Y:");
            this.nbY.DataChanged += new EventHandler<ChangedDataType>(FireYDataChange);

            if (InUseForRD18)
            {
                this.nbZ.txtbx_Num.Width = 90;
                this.nbZ.lblSize.Width = 130;
                nbZ.SetLabel("NAP height:");
                // Both branches subscribe nbZ to FireZDataChange, so height edits are reported in
                // either mode.
                nbZ.DataChanged += new EventHandler<ChangedDataType>(FireZDataChange);

            }
            else
            {
                this.nbZ.txtbx_Num.Width = 90;
                this.nbZ.lblSize.Width = 130;
                nbZ.SetLabel("Height:");
                // Extends the label so it reads as the height above the ellipsoid, as opposed to
                // the NAP and MSL heights.
                nbZ.AddSizeLabelText(" above Ellipsoid");
                nbZ.DataChanged += new EventHandler<ChangedDataType>(FireZDataChange);

                this.nbHNAP.SetLabel("NAP Height:");
                this.nbHMSL.SetLabel("MSL Height:");
            }
        }

        /// <summary>
        /// Event handling DataChaged
        /// </summary>
        private void FireDDataChange(object sender, ChangedDataType e)
        {
            if (this.DataChanged != null)
            {
                // The datum message is forwarded unchanged, with the combobox as sender.
                this.DataChanged(sender, e);
            }
        }

        private void FireXDataChange(object sender, ChangedDataType e)
        {
            // The X, Y and Z handlers stamp the axis onto the child field's message before
            // forwarding, so subscribers see which coordinate changed; the sender stays the child
            // field.
            if (e != null) { e.Vector = ChangedDataType.dim.xVector; };
            if (this.DataChanged != null)
            {
                this.DataChanged(sender, e);
            }
        }

        private void FireYDataChange(object sender, ChangedDataType e)
        {
            if (e != null) { e.Vector = ChangedDataType.dim.yVector; };
            if (this.DataChanged != null)
            {
                this.DataChanged(sender, e);
            }
        }

        private void FireZDataChange(object sender, ChangedDataType e)
        {
            if (e != null) { e.Vector = ChangedDataType.dim.zVector; };
            if (this.DataChanged != null)
            {
                this.DataChanged(sender, e);
            }
        }

        private void HandlerContextMenu(object sender, ContextMenuEventArgs e)
        {
            object test = e.Source;

        }
    }
}
#endregion
