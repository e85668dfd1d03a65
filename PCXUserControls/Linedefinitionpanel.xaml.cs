using System;
using System.Windows;
using System.Windows.Controls;
using GeneralControls;

namespace PCXUserControls
{
    public partial class LineDefinitionPanel : UserControl
    {
        /// <summary>
        /// Panel is in "2 points" mode
        /// </summary>
        private bool FieldStatus2P;
        /// <summary>
        /// Panel is enabled.
        /// </summary>
        private bool _inputEnabled;
        /// <summary>
        /// Numeric height/accuracy panel is enabled.
        /// </summary>
        private bool _heightEnabledPs;        
        
        /// <summary>
        /// COntainer for the position information of the first position.
        /// </summary>
        private GeoCoordinatePanel geoP1;

        /// <summary>
        /// COntainer for the position information of the second position.
        /// </summary>
        private GeoCoordinatePanel geoP2;

        /// <summary>
        /// Container for azimuth, distance, height fields.
        /// </summary>
        private DiffVector dfVctr;

        /// <summary>
        /// CLipboardevent called by the two points panel.
        /// </summary>
        public event EventHandler<CBAttrib> CBpoint1Action;

        /// <summary>
        /// CLipboardevent called by the two points panel.
        /// </summary>
        public event EventHandler<CBAttrib> CBpoint2Action;

        /// <summary>
        /// Raised when the first position panel requests a new datum.
        /// </summary>
        public event EventHandler getNewDatum;

        /// <summary>
        /// This event forwards changes from both position panels and the vector, and also fires
        /// when the button switches modes.
        /// </summary>
        public event EventHandler<ChangedDataType> DataChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="LineDefinitionPanel"/> class.
        /// </summary>
        /// <param name="twoPoints">if set to <c>true</c> [two points].</param>
        public LineDefinitionPanel(bool twoPoints)
        {
            InitializeComponent();
            InitializeFields(twoPoints);
        }

        #region Local methods        
        
        /// <summary>
        /// Initializes the fields.
        /// </summary>
        /// <param name="twoPoints">if set to <c>true</c> [two points].</param>
        private void InitializeFields(bool twoPoints)
        {            
            // All three child panels are created once and kept while detached, so their values and
            // subscriptions survive switching modes.
            geoP1 = new GeoCoordinatePanel();
            geoP1.CBCopyPaste += new EventHandler<CBAttrib>(geoP1_ClipBoardaction);
            // Only point 1 can request a datum. Point 2's datum field is read-only, and
            // ChangeDatum writes to both.
            geoP1.DatumRenew += new EventHandler(geoP1_DatumRenew);
            geoP1.DataChanged += new EventHandler<ChangedDataType>(FireDataChanged);

            geoP2 = new GeoCoordinatePanel();
            geoP2.CBCopyPaste += new EventHandler<CBAttrib>(geoP2_ClipBoardaction);
            geoP2.DatumFieldReadonly(true);
            geoP2.DataChanged += new EventHandler<ChangedDataType>(FireDataChanged);

            dfVctr = new DiffVector();
            dfVctr.DataChanged += new EventHandler<ChangedDataType>(dfVctr_DataChanged);
            // A WPF element can have only one parent, so the stack is cleared before geoP1 is
            // added again.
            stkpnlLine.Children.Clear();
            if (twoPoints)
                setTwoPoints();
            else
                setPAz();
        }

        /// <summary>
        /// Fires the data changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ChangedDataType"/> instance containing the event data.</param>
        private void FireDataChanged(object sender, ChangedDataType e)
        {
            // Re-raised with this panel as sender, so listeners do not see which child changed.
            if (DataChanged != null)
                DataChanged(this, e);
        }

        /// <summary>
        /// Handles the DataChanged event of the dfVctr control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralControls.ChangedDataType"/> instance containing the event data.</param>
        private void dfVctr_DataChanged(object sender, ChangedDataType e)
        {
            if (DataChanged != null)
                DataChanged(this, e);
        }

        /// <summary>
        /// Handles the DatumRenew event of the geoP1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void geoP1_DatumRenew(object sender, EventArgs e)
        {
            if (getNewDatum != null)
                getNewDatum(this, e);
        }

        /// <summary>
        /// cliboard action P1.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PCXUserControls.CBAttrib"/> instance containing the event data.</param>
        private void geoP1_ClipBoardaction(object sender, CBAttrib e)
        {
            if (CBpoint1Action != null)
                CBpoint1Action(this, e);
        }

        /// <summary>
        /// cliboard action P2.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PCXUserControls.CBAttrib"/> instance containing the event data.</param>
        private void geoP2_ClipBoardaction(object sender, CBAttrib e)
        {
            if (CBpoint2Action != null)
                CBpoint2Action(this, e);
        }

        /// <summary>
        /// Sets the P1P2.
        /// </summary>
        private void setTwoPoints()
        {
            stkpnlLine.Children.Add(geoP1);
            stkpnlLine.Children.Add(geoP2);
            // The button text names the other mode, which is the one a click switches to.
            btnLD.Content = "Define line by point-azim-dist.";
            // btnLD_Click reads this flag to decide which layout to switch to.
            FieldStatus2P = true;
        }

        /// <summary>
        /// Sets the P1Az.
        /// </summary>
        private void setPAz()
        {
            stkpnlLine.Children.Add(geoP1);
            stkpnlLine.Children.Add(dfVctr);
            btnLD.Content = "Define line by 2 points";
            FieldStatus2P = false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Handles the Click event of the btnLD control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnLD_Click(object sender, RoutedEventArgs e)
        {
            // geoP1 is in both layouts, so it must be removed before it is re-added.
            stkpnlLine.Children.Clear();
            if (FieldStatus2P)
                setPAz();
            else
                setTwoPoints();
            // A fresh ChangedDataType with default fields tells listeners that the layout changed
            // without naming a field.
            ChangedDataType c = new ChangedDataType();
            FireDataChanged(this, c);
        }

        #endregion

        #region Public methodes



        /// <summary>
        /// Sets the line def.
        /// </summary>
        /// <param name="TwoPoints">if set to <c>true</c> [two points].</param>
        public void SetLineDef(bool TwoPoints)
        {
            // Unlike the button click, this raises no DataChanged.
            stkpnlLine.Children.Clear();
            if (TwoPoints)
                setTwoPoints();
            else
                setPAz();
        }

        /// <summary>
        /// Enables/disables the input fields.
        /// </summary>
        /// <value><c>true</c> if [enable input]; otherwise, <c>false</c>.</value>
        public bool EnableInput
        {
            get { return _inputEnabled; }
            set
            {

                // All three panels are set, including the detached one, so switching modes keeps
                // the same enabled state.
                _inputEnabled = value;
                geoP1.Activate(_inputEnabled);
                geoP2.Activate(_inputEnabled);
                dfVctr.Activate(_inputEnabled);
            }
        }



        /// <summary>
        /// Enables the height of the numeric/accurate field.
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable height ps]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableHeightPs
        {
            get { return _heightEnabledPs; }
            set
            {
                _heightEnabledPs = value;
                // Applies to the two positions only. The vector's height is controlled by
                // EnableHeightAd.
                geoP1.ShowHeight(_heightEnabledPs);
                geoP2.ShowHeight(_heightEnabledPs);
            }
        }



        /// <summary>
        /// Gets or sets a value indicating whether [line definition2 p].
        /// </summary>
        /// <value><c>true</c> if [line definition2 p]; otherwise, <c>false</c>.</value>
        public bool LineDefinition2P
        {
            get { return FieldStatus2P; }
            // The setter rebuilds the layout even when the value is unchanged.
            set { SetLineDef(value); }
        }



        /// <summary>
        /// Sets the accuracy points.
        /// </summary>
        /// <param name="Pointaccurate">Format of the point input fields.</param>
        /// <param name="Heightaccurate">Format of the height input fields.</param>
        public void SetAccuracyPs(string Pointaccurate, string Heightaccurate)
        {
            geoP1.SetAccuracy(Pointaccurate, Heightaccurate);
            geoP2.SetAccuracy(Pointaccurate, Heightaccurate);
        }



        /// <summary>
        /// Limits the latitude hemisphere.
        /// </summary>
        /// <param name="hemisphere">The hemisphere.</param>
        public void SetLatHemisphere(string hemisphere)
        {
            // Applied to both points even while point 2 is detached.
            geoP1.SetLatHemisphere(hemisphere);
            geoP2.SetLatHemisphere(hemisphere);
        }



        /// <summary>
        /// Limits the longitude hemisphere.
        /// </summary>
        /// <param name="hemisphere">The hemisphere.</param>
        public void SetLonHemisphere(string hemisphere)
        {
            geoP1.SetLonHemisphere(hemisphere);
            geoP2.SetLonHemisphere(hemisphere);
        }



        //*******************************************************
        // Point 1
        //*******************************************************
        #region Point1


        /// <summary>
        /// Gets or sets first position.
        /// </summary>
        /// <value>position with an unit.</value>
        public object LinePoint1
        {
            get
            {
                return geoP1.GetGeographicCoordinate();
            }
            set
            {
                // Any value that is not a GeoCoordinate is passed on as null.
                geoP1.SetGeographicCoordinate(value as GeoCoordinate);
            }
        }



        /// <summary>
        /// Gets the line point1.
        /// </summary>
        /// <returns>Array containing the longitude, latitude and height of point 1. Elipsoidal height, meters.</returns>
        public double[] GetLinePoint1()
        {
            // The order is longitude, latitude, then ellipsoidal height in meters.
            double[] geo = new double[3];
            GeoCoordinate XPoint = geoP1.GetGeographicCoordinate();
            geo[0] = XPoint.GeoLon;
            geo[1] = XPoint.GeoLat;
            //  Elipsoidal height
            geo[2] = XPoint.GeoHeight;
            return geo;
        }
        #endregion

        //*******************************************************
        // Point 2
        //*******************************************************
        #region Point2


        /// <summary>
        /// Gets or sets second position.
        /// </summary>
        /// <value>position with an unit.</value>
        public object LinePoint2
        {
            get
            {
                return geoP2.GetGeographicCoordinate();
            }
            set
            {
                geoP2.SetGeographicCoordinate(value as GeoCoordinate);
            }
        }



        /// <summary>
        /// Gets the line point2.
        /// </summary>
        /// <returns>Array containing the longitude, latitude and height of point 2. Elipsoidal height, meters.</returns>
        public double[] GetLinePoint2()
        {
            double[] geo = new double[3];
            GeoCoordinate XPoint = geoP2.GetGeographicCoordinate();
            geo[0] = XPoint.GeoLon;
            geo[1] = XPoint.GeoLat;
            //  Elipsoidal height
            geo[2] = XPoint.GeoHeight;
            return geo;
        }
        #endregion

        /// <summary>
        /// Gets the datum.
        /// </summary>
        /// <returns></returns>
        public string GetDatum()
        {
            // The datum always comes from point 1, because point 2's datum field is read-only.
            return geoP1.GetGeographicCoordinate().GeoDatum;
        }

        //*******************************************************
        // Paste . . . 
        //*******************************************************
        #region paste events

        /// <summary>
        /// Setps the paste P1.
        /// </summary>
        /// <param name="actie">if set to <c>true</c> [actie].</param>
        public void SetPasteP1(bool actie)
        {
            geoP1.setPaste(actie);
        }



        /// <summary>
        /// Setps the paste P2.
        /// </summary>
        /// <param name="actie">if set to <c>true</c> [actie].</param>
        public void SetPasteP2(bool actie)
        {
            geoP2.setPaste(actie);
        }
        #endregion

        //*******************************************************
        // DATUM . . . 
        //*******************************************************
        #region Datum


        /// <summary>
        /// Changes the datum.
        /// </summary>
        /// <param name="strDatum">The new datum string.</param>
        public void ChangeDatum(string strDatum)
        {
            geoP1.DatumField = strDatum;
            geoP2.DatumField = strDatum;
        }
        #endregion

        //*******************************************************
        // azimuth/distance/height . . . 
        //*******************************************************
        #region Azimuth/distance/height

        /// <summary>
        /// Sets the accuracy az.
        /// </summary>
        /// <param name="Azimuthaccurate">Format of the azimuth input fields.</param>
        /// <param name="Distanceaccurate">Format of the distance input fields.</param>
        /// <param name="Heightaccurate">Format of the height input fields.</param>
        public void SetAccuracyAz(string Azimuthaccurate, string Distanceaccurate, string Heightaccurate)
        {
            dfVctr.SetAccuracy(Azimuthaccurate, Distanceaccurate, Heightaccurate);
        }

        /// <summary>
        /// Gets the AD values.
        /// </summary>
        /// <returns></returns>
        public DOAzDist GetADValues()
        {
            return dfVctr.GetValues();
        }

        /// <summary>
        /// Enables the height ad.
        /// </summary>
        /// <param name="_Enabled">if set to <c>true</c> [_ enabled].</param>
        public void EnableHeightAd(bool _Enabled)
        {
            dfVctr.EnableHeight(_Enabled);
        }



        /// <summary>
        /// Enables the azimuth b.
        /// </summary>
        /// <param name="_Enabled">if set to <c>true</c> [_ enabled].</param>
        public void EnableAzimuthB(bool _Enabled)
        {
            dfVctr.EnableAzimuthB(_Enabled);
        }

        /// <summary>
        /// Enables the DMS model B.
        /// </summary>
        /// <param name="_Enabled">if set to <c>true</c> [_ enabled].</param>
        public void EnableDMSModeB(bool _Enabled)
        {
            dfVctr.EnableDMSModeB(_Enabled);
        }



        /// <summary>
        /// Enables the distance.
        /// </summary>
        /// <param name="_Enabled">if set to <c>true</c> [_ enabled].</param>
        /// <param name="_vissible">if set to <c>true</c> [_ vissible].</param>
        public void EnableDistance(bool _Enabled, bool _vissible)
        {
            dfVctr.EnableDistance(_Enabled, _vissible);
        }



        /// <summary>
        /// Gets or sets the azimuth.
        /// </summary>
        /// <value>The azimuth.</value>
        public double Azimuth
        {
            get { return dfVctr.Azimuth; }
            set { dfVctr.Azimuth = value; }
        }



        public double AzimuthB
        {
            get
            {
                return dfVctr.AzimuthB;
            }
            set
            {
                dfVctr.AzimuthB = value;
            }
        }


        /// <summary>
        /// Gets or sets the azimuth unit.
        /// </summary>
        /// <value>The azimuth unit.</value>
        public PCXLibrary.azimuthUnit AzimuthUnit
        {
            get { return dfVctr.AzimuthUnit; }
            set { dfVctr.AzimuthUnit = value; }
        }



        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        /// <value>The distance.</value>
        public double Distance
        {
            get { return dfVctr.Distance; }
            set { dfVctr.Distance = value; }
        }



        /// <summary>
        /// Gets or sets the distance unit.
        /// </summary>
        /// <value>The distance unit.</value>
        public PCXLibrary.distanceUnit DistanceUnit
        {
            get { return dfVctr.DistanceUnit; }
            set { dfVctr.DistanceUnit = value; }
        }

        /// <summary>
        /// Sets the values.
        /// </summary>
        /// <param name="Newset">The newset.</param>
        public void SetValues(DOAzDist Newset)
        {
            // The forwarder is detached so that loading values in code raises no DataChanged. It
            // can be removed with a new delegate because delegates compare by target and method.
            this.dfVctr.DataChanged -= new EventHandler<ChangedDataType>(dfVctr_DataChanged);
            this.dfVctr.SetValues(Newset);
            // Re-attached so that later user edits are forwarded again.
            this.dfVctr.DataChanged += new EventHandler<ChangedDataType>(dfVctr_DataChanged);
        }
        #endregion
        #endregion
    }
}
