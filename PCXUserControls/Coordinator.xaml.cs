/*
 * Hosts one coordinate entry panel at a time (geographic, UTM, RD, ECEF or XYZ) inside
 * CoordinateBlock and routes each public call to the panel that matches the active coordinate
 * type. Setting TypeOfCoordinate clears the block, builds a fresh panel of that type, keeps it in
 * its field and hooks the panel's copy/paste, data-changed and (except RD) datum-renew events to
 * this control's own events, so a host subscribes once here instead of on each panel. The other
 * members switch on the same _activeCT, so TypeOfCoordinate must be set before the Enable flags,
 * datum lists or point are touched. Where the active type has no case, a member does nothing or
 * hands back a NaN, null or -1 default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using GeneralControls;
using GeneralUserControls;

namespace PCXUserControls
{
    /// <summary>
    /// UserControl for display and editing of the different types of
    /// coordinates used in SelleVia
    /// </summary>
    public partial class Coordinator : UserControl
    {
        #region combobox suplied options
        /// <summary>
        /// Options for the input-type combobox; their index order (0 Geographic, 1 UTM, 2 RD) is
        /// what a listener of InputChoiceChanged sees as the selected position, and
        /// CoordinateInputChoice selects index 0 when it fills the list.
        /// </summary>
        private List<string> InputOptions =
            new List<string> { "Geographic", "UTM", "RD" };
        #endregion

        /// <summary>
        /// One field per panel type; each stays null until TypeOfCoordinate is set to that type,
        /// and after a switch to another type the old panel stays referenced here even though it is
        /// no longer in CoordinateBlock.
        /// </summary>
        private GeoCoordinatePanel GeoField;
        private UTMCoordinatePanel UTMField;
        private RDCoordinatePanel RDField;
        private XYZCoordinatePanel XYZField;
        private ECEFCoordinatePanel ECEFField;

        public Coordinator()
        {
            // Builds the XAML tree, which supplies CoordinateBlock and InputCoord; no coordinate
            // panel exists yet at this point.
            InitializeComponent();
        }

        #region generic events
        /// <summary>
        /// Call to clear entry fields
        /// </summary>
        public void Clean()
        {
            // Clears only the panel of the active type; any other panel that was built earlier
            // keeps its values.
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.CleanField();
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMField.CleanField();
                    break;

                case PCXLibrary.CoordinateType.rd:
                    RDField.CleanField();
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFField.CleanField();
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZField.CleanField();
                    break;
            }
        }
        /// <summary>
        /// Check is all fields are filled with allowed values
        /// </summary>
        /// <returns></returns>
        public bool ValidStatus()
        {
            // Starts at false so that a coordinate type without a case below reports invalid
            // rather than valid.
            bool fl = false;

            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    fl = GeoField.ValidStatus();
                    break;

                case PCXLibrary.CoordinateType.utm:
                    fl = UTMField.ValidStatus();
                    break;

                case PCXLibrary.CoordinateType.rd:
                    fl = RDField.ValidStatus();
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    fl = ECEFField.ValidStatus();
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    fl = XYZField.ValidStatus();
                    break;
            }
            return fl;
        }
        /// <summary>
        /// Used by a copy paste mechanism; set a flag to indicate
        /// if action Copy or Paste should be enabled
        /// </summary>
        /// <param name="actie"></param>
        public void SetPaste(bool actie)
        {
            // Forwards the copy/paste enable flag to the active panel only; a panel built later by
            // TypeOfCoordinate does not get this value, so call this again after changing the
            // type.
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.setPaste(actie);
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMField.setPaste(actie);
                    break;

                case PCXLibrary.CoordinateType.rd:
                    RDField.setPaste(actie);
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFField.setPaste(actie);
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZField.setPaste(actie);
                    break;
            }
        }
        /// <summary>
        /// Sets the label above the entry field for possible additional
        /// height information
        /// </summary>
        /// <param name="labelText"></param>
        public void SetAdditionalHeightText(string labelText)
        {
            // Every panel type, ECEF and XYZ included, gets the label text; nothing is stored
            // here, so a later type switch shows the new panel's own label.
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.SetAdditionalHeightLabelText(labelText);
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMField.SetAdditionalHeightLabelText(labelText);
                    break;

                case PCXLibrary.CoordinateType.rd:
                    RDField.SetAdditionalHeightLabelText(labelText);
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFField.SetAdditionalHeightLabelText(labelText);
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZField.SetAdditionalHeightLabelText(labelText);
                    break;
            }
        }
        /// <summary>
        /// Sets color indicators for the reported accuracy of the point
        /// </summary>
        /// <param name="Pointaccurate">0 .. 1 reported accuracy</param>
        /// <param name="Heightaccurate">0 .. 1 reported accuracy</param>
        public void SetAccuracy(string Pointaccurate, string Heightaccurate)
        {
            // The UTM panel's SetAccuracy takes a third argument, and it is always given the fixed
            // string "1" here; the other four panels take only the point and height accuracy.
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.SetAccuracy(Pointaccurate, Heightaccurate);
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMField.SetAccuracy(Pointaccurate, Heightaccurate, "1");
                    break;

                case PCXLibrary.CoordinateType.rd:
                    RDField.SetAccuracy(Pointaccurate, Heightaccurate);
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFField.SetAccuracy(Pointaccurate, Heightaccurate);
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZField.SetAccuracy(Pointaccurate, Heightaccurate);
                    break;
            }
        }
        /// <summary>
        /// Initializes datum selection, with reference to index list 
        /// (keep in sync with the 'Datum.cs' settings in PCXLibrary)
        /// the control also gets a list of Datum code strings to fill the
        /// dropdown list with
        /// </summary>
        /// <param name="datumstrings"></param>
        /// <param name="itemselector"></param>
        public void InitDatumList(List<string> datumstrings, int itemselector)
        {
            // There is no RD case, so for an RD panel the datum list is never filled through this
            // control and the call does nothing.
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.InitDatumList(datumstrings, itemselector);
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMField.InitDatumList(datumstrings, itemselector);
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFField.InitDatumList(datumstrings, itemselector);
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZField.InitDatumList(datumstrings, itemselector);
                    break;
            }
        }
        /// <summary>
        /// Same routing as InitDatumList, again without an RD case; the two differ only in which
        /// panel method is called.
        /// </summary>
        public void ResetDatumList(List<string> datumstrings, int itemselector)
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.ResetDatumList(datumstrings, itemselector);
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMField.ResetDatumList(datumstrings, itemselector);
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFField.ResetDatumList(datumstrings, itemselector);
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZField.ResetDatumList(datumstrings, itemselector);
                    break;
            }
        }
        /// <summary>
        /// When not enabled, the user has no input possibilities
        /// </summary>
        private bool _inputEnabled = false;
        /// <summary>
        /// The getter returns the stored flag, not the panel's state, so after a type switch it can
        /// report true while the new panel was never activated until this setter runs again.
        /// </summary>
        public bool EnableInput
        {
            get { return _inputEnabled; }
            set
            {
                // The flag is stored before the switch so the getter matches what was last
                // requested even when the active type has no panel method to call.
                _inputEnabled = value;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.geo:
                        GeoField.Activate(_inputEnabled);
                        break;

                    case PCXLibrary.CoordinateType.utm:
                        UTMField.Activate(_inputEnabled);
                        break;

                    case PCXLibrary.CoordinateType.rd:
                        RDField.Activate(_inputEnabled);
                        break;

                    case PCXLibrary.CoordinateType.ecef:
                        ECEFField.Activate(_inputEnabled);
                        break;

                    case PCXLibrary.CoordinateType.xyz:
                        XYZField.Activate(_inputEnabled);
                        break;
                }
            }
        }
        /// <summary>
        /// Stored height flag; like the other Enable flags it is only pushed to the panel that is
        /// active when the setter runs.
        /// </summary>
        private bool _heightEnabled = false;
        public bool EnableHeight
        {
            get { return _heightEnabled; }
            set
            {
                // Each type shows height differently: geo and UTM call ShowHeight, RD calls both
                // ShowHeight and ShowZ with the same flag, and ECEF and XYZ call UseHforZ instead.
                _heightEnabled = value;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.geo:
                        GeoField.ShowHeight(_heightEnabled);
                        break;

                    case PCXLibrary.CoordinateType.utm:
                        UTMField.ShowHeight(_heightEnabled);
                        break;

                    case PCXLibrary.CoordinateType.rd:
                        RDField.ShowHeight(_heightEnabled);
                        RDField.ShowZ(_heightEnabled);
                        break;

                    case PCXLibrary.CoordinateType.ecef:
                        ECEFField.UseHforZ(_heightEnabled);
                        break;

                    case PCXLibrary.CoordinateType.xyz:
                        XYZField.UseHforZ(_heightEnabled);
                        break;
                }
            }
        }
        /// <summary>
        /// Stored identification-number visibility flag, pushed to the active panel by the setter
        /// below.
        /// </summary>
        private bool _IDnrEnabled = false;
        public bool EnableIDnr
        {
            get { return _IDnrEnabled; }
            set
            {
                // All five panel types have an ID number field, so every case forwards the flag.
                _IDnrEnabled = value;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.geo:
                        GeoField.ShowIDnr(_IDnrEnabled);
                        break;

                    case PCXLibrary.CoordinateType.rd:
                        RDField.ShowIDnr(_IDnrEnabled);
                        break;

                    case PCXLibrary.CoordinateType.utm:
                        UTMField.ShowIDnr(_IDnrEnabled);
                        break;

                    case PCXLibrary.CoordinateType.ecef:
                        ECEFField.ShowIDnr(_IDnrEnabled);
                        break;

                    case PCXLibrary.CoordinateType.xyz:
                        XYZField.ShowIDnr(_IDnrEnabled);
                        break;
                }
            }
        }
        /// <summary>
        /// Starts true, unlike the other Enable flags; only a UTM panel uses it, and for any other
        /// active type the setter just stores the value.
        /// </summary>
        private bool _HemiSpherEnabled = true;
        public bool EnableHemisphere
        {
            get { return _HemiSpherEnabled; }
            set
            {
                _HemiSpherEnabled = value;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.utm:
                        UTMField.ShowHemisphere(_HemiSpherEnabled);
                        break;
                }
            }
        }
        /// <summary>
        /// Only a geographic panel can be limited to latitude; for other types the call does
        /// nothing.
        /// </summary>
        public void setLatOnly()
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.SetLatOnly();
                    break;
            }
        }
        /// <summary>
        /// Counterpart of setLatOnly for longitude, again only for a geographic panel.
        /// </summary>
        public void setLonOnly()
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.SetLonOnly();
                    break;
            }
        }

        /// <summary>
        /// Central meridian visibility flag; only a UTM panel acts on it.
        /// </summary>
        private bool _CMEnabled = false;
        public bool EnableCM
        {
            get { return _CMEnabled; }
            set
            {
                _CMEnabled = value;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.utm:
                        UTMField.ShowCM(_CMEnabled);
                        break;
                }
            }
        }
        /// <summary>
        /// Central meridian of the UTM panel; other active types read NaN.
        /// </summary>
        public double CM
        {
            get
            {
                double cm = double.NaN;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.utm:
                        cm = UTMField.GetCM();
                        break;
                }
                return cm;
            }
            set
            {
                // The setter checks only that a UTM panel was ever built, not that UTM is the
                // active type, so it writes to the last UTM panel created even after a switch to
                // another type; before any UTM panel exists the value is dropped.
                if (UTMField != null)
                    UTMField.SetCM(value);
            }
        }
        /// <summary>
        /// Distance display flag; only an XYZ panel acts on it.
        /// </summary>
        private bool _Distance = false;
        public bool EnableDistance
        {
            get { return _Distance; }
            set
            {
                _Distance = value;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.xyz:
                        XYZField.ShowDistance(_Distance);
                        break;
                }
            }
        }
        /// <summary>
        /// Returns the active panel's own coordinate object (GeoCoordinate, UTMCoordinate,
        /// RDCoordinate, ECEFCoordinate or XYZCoordinate), typed as object, so callers must cast to
        /// the type matching TypeOfCoordinate.
        /// </summary>
        public object Point
        {
            get
            {
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.geo:
                        return GeoField.GetGeographicCoordinate();

                    case PCXLibrary.CoordinateType.utm:
                        return UTMField.GetUTMCoordinate();

                    case PCXLibrary.CoordinateType.rd:
                        return RDField.GetRDCoordinate();

                    case PCXLibrary.CoordinateType.ecef:
                        return ECEFField.GetECEFCoordinate();

                    case PCXLibrary.CoordinateType.xyz:
                        return XYZField.GetXYZCoordinate();

                    default:
                        return null;
                }
            }
            set
            {
                // Each case casts with 'as', so a value of the wrong class, for example a
                // GeoCoordinate while UTM is active, reaches the panel as null instead of throwing
                // here.
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.geo:
                        GeoField.SetGeographicCoordinate(value as GeoCoordinate);
                        break;

                    case PCXLibrary.CoordinateType.utm:
                        UTMField.SetUTMCoordinate(value as UTMCoordinate);
                        break;

                    case PCXLibrary.CoordinateType.rd:
                        RDField.SetRDCoordinate(value as RDCoordinate);
                        break;

                    case PCXLibrary.CoordinateType.ecef:
                        ECEFField.SetECEFCoordinate(value as ECEFCoordinate);
                        break;

                    case PCXLibrary.CoordinateType.xyz:
                        XYZField.SetXYZCoordinate(value as XYZCoordinate);
                        break;
                }
            }
        }
        /// <summary>
        /// Sets an identification number
        /// </summary>
        /// <param name="nr"></param>
        public void SetIDNr(string nr)
        {
            // Writes the number straight into the active panel's sbIDnr box; the second argument
            // is always false here.
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.sbIDnr.SetString(nr, false);
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMField.sbIDnr.SetString(nr, false);
                    break;

                case PCXLibrary.CoordinateType.rd:
                    RDField.sbIDnr.SetString(nr, false);
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFField.sbIDnr.SetString(nr, false);
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZField.sbIDnr.SetString(nr, false);
                    break;
            }
        }
        /// <summary>
        /// Flattens the active point into three doubles; for geo the order is longitude, latitude,
        /// height, so index 0 is the east-west value for every type.
        /// </summary>
        public double[] GetPoint()
        {
            double[] coord = new double[3];
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoCoordinate geo = GeoField.GetGeographicCoordinate();
                    coord[0] = geo.GeoLon;
                    coord[1] = geo.GeoLat;
                    coord[2] = geo.GeoHeight;
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMCoordinate utm = UTMField.GetUTMCoordinate();
                    // For UTM the third slot is not a height: it is 1.0 when Hem is exactly "N"
                    // and 0.0 for anything else, so "S" and an empty hemisphere both give 0.0; Eas
                    // and Nor fill slots 0 and 1.
                    coord[0] = utm.Eas;
                    coord[1] = utm.Nor;
                    coord[2] = utm.Hem.CompareTo("N") == 0 ? 1.0 : 0.0;                 // 2014-10-17 as factor!!!
                    break;

                case PCXLibrary.CoordinateType.rd:
                    RDCoordinate rd = RDField.GetRDCoordinate();
                    coord[0] = rd.X;
                    coord[1] = rd.Y;
                    coord[2] = rd.Z;
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFCoordinate ecef = ECEFField.GetECEFCoordinate();
                    coord[0] = ecef.X;
                    coord[1] = ecef.Y;
                    coord[2] = ecef.Z;
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZCoordinate xyz = XYZField.GetXYZCoordinate();
                    coord[0] = xyz.X;
                    coord[1] = xyz.Y;
                    coord[2] = xyz.Z;
                    break;

                // An active type without a case yields three NaN values rather than an empty or
                // null array, so the result always has length 3.
                default:
                    coord[0] = double.NaN;
                    coord[1] = double.NaN;
                    coord[2] = double.NaN;
                    break;
            }
            return coord;
        }
        /// <summary>
        /// Same layout and UTM hemisphere rule as GetPoint, but as text; numbers use the current
        /// culture, so 52.1 may appear as "52,1" under a culture with a comma decimal separator,
        /// unlike the invariant format of GeoCoordinate.CBToString.
        /// </summary>
        public string[] GetPointinstring()
        {
            string[] coord = new string[3];
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoCoordinate geo = GeoField.GetGeographicCoordinate();
                    coord[0] = geo.GeoLon.ToString();
                    coord[1] = geo.GeoLat.ToString();
                    coord[2] = geo.GeoHeight.ToString();
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMCoordinate utm = UTMField.GetUTMCoordinate();
                    coord[0] = utm.Eas.ToString();
                    coord[1] = utm.Nor.ToString();
                    // Gives the hemisphere as the literal text "1.0" or "0.0", which does not
                    // follow the current culture the way the ToString calls above do.
                    coord[2] = utm.Hem.CompareTo("N") == 0 ? "1.0" : "0.0";     // 2014-10-17 as factor!!!
                    break;

                case PCXLibrary.CoordinateType.rd:
                    RDCoordinate rd = RDField.GetRDCoordinate();
                    coord[0] = rd.X.ToString();
                    coord[1] = rd.Y.ToString();
                    coord[2] = rd.Z.ToString();
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFCoordinate ecef = ECEFField.GetECEFCoordinate();
                    coord[0] = ecef.X.ToString();
                    coord[1] = ecef.Y.ToString();
                    coord[2] = ecef.Z.ToString();
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZCoordinate xyz = XYZField.GetXYZCoordinate();
                    coord[0] = xyz.X.ToString();
                    coord[1] = xyz.Y.ToString();
                    coord[2] = xyz.Z.ToString();
                    break;

                default:
                    // Falls back to the current culture's NaN symbol in all three slots.
                    coord[0] = double.NaN.ToString();
                    coord[1] = double.NaN.ToString();
                    coord[2] = double.NaN.ToString();
                    break;
            }
            return coord;
        }
        /// <summary>
        /// Get the point's string identification Datum
        /// </summary>
        /// <returns></returns>
        public string GetPointDatum()
        {
            // Returns exactly what GetSelectedDatum returns; both read the active panel's
            // DatumField through getDatum.
            return getDatum();
        }
        /// <summary>
        /// Get the selected string identification Datum from the combobox
        /// </summary>
        /// <returns></returns>
        public string GetSelectedDatum()
        {
            return getDatum();
        }
        /// <summary>
        /// Shared lookup for both datum getters; it returns null when the active type has no case,
        /// so callers should expect null as well as a datum string.
        /// </summary>
        private string getDatum()
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    return GeoField.DatumField;

                case PCXLibrary.CoordinateType.utm:
                    return UTMField.DatumField;

                case PCXLibrary.CoordinateType.rd:
                    return RDField.DatumField;

                case PCXLibrary.CoordinateType.ecef:
                    return ECEFField.DatumField;

                case PCXLibrary.CoordinateType.xyz:
                    return XYZField.DatumField;

                default:
                    return null;
            }
        }
        /// <summary>
        /// UTM height of the active panel; any other active type reads NaN.
        /// </summary>
        public double UTMHeight
        {
            get
            {
                double h;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.utm:
                        h = UTMField.UTMHeight; ;
                        break;

                    default:
                        h = double.NaN;
                        break;
                }
                return h;
            }
            set
            {
                // Like the CM setter, this writes to the last UTM panel built whenever one exists,
                // regardless of the active type.
                if (UTMField != null)
                    UTMField.UTMHeight = value;
            }
        }
        /// <summary>
        /// Switches the UTM panel to Gauss-Kruger mode; only true is ever passed here, so this
        /// control has no call that switches back.
        /// </summary>
        public void SetGausKrugerMode()
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.utm:
                    UTMField.SetGKmode(true);
                    break;
            }
        }
        /// <summary>
        /// Puts an XYZ panel into its PC mode; for any other type nothing happens.
        /// </summary>
        public void SetPaperChartMode()
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.xyz:
                    XYZField.SetPCmode();
                    break;
            }
        }
        /// <summary>
        /// Starts at -1 for each axis, which is what callers get unless the active panel is XYZ and
        /// supplies its own factors.
        /// </summary>
        public int[] GetToMeterFactors()
        {
            int[] factors = { -1, -1, -1 };
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.xyz:
                    factors = XYZField.GetToMeterFactors();
                    break;
            }
            return factors;
        }
        /// <summary>
        /// Overwrites the active panel's datum text directly, without going through InitDatumList
        /// or ResetDatumList; unlike those, this also reaches an RD panel.
        /// </summary>
        public void ChangeDatum(string strDatum)
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.DatumField = strDatum;
                    break;

                case PCXLibrary.CoordinateType.utm:
                    UTMField.DatumField = strDatum;
                    break;

                case PCXLibrary.CoordinateType.rd:
                    RDField.DatumField = strDatum;
                    break;

                case PCXLibrary.CoordinateType.ecef:
                    ECEFField.DatumField = strDatum;
                    break;

                case PCXLibrary.CoordinateType.xyz:
                    XYZField.DatumField = strDatum;
                    break;
            }
        }

        /// <summary>
        /// Only a geographic panel has latitude and longitude hemispheres to set; other types
        /// ignore both calls.
        /// </summary>
        public void SetLatHemisphere(string hemisphere)
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.SetLatHemisphere(hemisphere);
                    break;
            }
        }
        public void SetLonHemisphere(string hemisphere)
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.geo:
                    GeoField.SetLonHemisphere(hemisphere);
                    break;
            }
        }

        /// <summary>
        /// Grid status is passed only to an RD panel.
        /// </summary>
        public void SetGridStatus(double status)
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.rd:
                    RDField.SetGridStatus(status);
                    break;
            }
        }
        /// <summary>
        /// Distance values are passed only to an XYZ panel; its display still depends on
        /// EnableDistance.
        /// </summary>
        public void SetDistance(double d, double dpp)
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.xyz:
                    XYZField.SetDistance(d, dpp);
                    break;
            }
        }

        /// <summary>
        /// Read-only state of the datum field; the backing flag defaults to true, so the datum
        /// stays locked until this is set to false after the type is chosen.
        /// </summary>
        public bool DatumFieldReadonly
        {
            get { return _DatumFieldRO; }
            set 
            { 
                _DatumFieldRO = value;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.geo:
                        GeoField.DatumFieldReadonly(_DatumFieldRO);
                        break;

                    case PCXLibrary.CoordinateType.utm:
                        UTMField.DatumFieldReadonly(_DatumFieldRO);
                        break;

                    case PCXLibrary.CoordinateType.rd:
                        RDField.DatumFieldReadonly(_DatumFieldRO);
                        break;

                    case PCXLibrary.CoordinateType.ecef:
                        ECEFField.DatumFieldReadonly(_DatumFieldRO);
                        break;

                    case PCXLibrary.CoordinateType.xyz:
                        XYZField.DatumFieldReadonly(_DatumFieldRO);
                        break;
                }
            }
        }
        /// <summary>
        /// Backing flag for DatumFieldReadonly, declared after the property; starts as read-only.
        /// </summary>
        private bool _DatumFieldRO = true;
        /// <summary>
        /// Visibility of the datum field on the active panel; like the other flags it is applied
        /// only when set, not when a new panel is built.
        /// </summary>
        public bool DatumFieldVisibility
        {
            get { return _DatumFieldVI; }
            set
            {
                _DatumFieldVI = value;
                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.geo:
                        GeoField.DatumFieldVissible(_DatumFieldVI);
                        break;

                    case PCXLibrary.CoordinateType.utm:
                        UTMField.DatumFieldVissible(_DatumFieldVI);
                        break;

                    case PCXLibrary.CoordinateType.rd:
                        RDField.DatumFieldVissible(_DatumFieldVI);
                        break;

                    case PCXLibrary.CoordinateType.ecef:
                        ECEFField.DatumFieldVissible(_DatumFieldVI);
                        break;

                    case PCXLibrary.CoordinateType.xyz:
                        XYZField.DatumFieldVissible(_DatumFieldVI);
                        break;
                }
            }
        }
        /// <summary>
        /// Backing flag for DatumFieldVisibility; starts visible.
        /// </summary>
        private bool _DatumFieldVI = true;
        /// <summary>
        /// Label text for the central meridian size, used only by a UTM panel.
        /// </summary>
        public void SetCMSizeLabel(string text)
        {
            switch (_activeCT)
            {
                case PCXLibrary.CoordinateType.utm:
                    UTMField.SetCMSizeLabel(text);
                    break;
            }
        }
        /// <summary>
        /// Raised with this control as sender whenever a geo, UTM, ECEF or XYZ panel asks for a new
        /// datum; RD panels are never hooked to it, so they cannot trigger it.
        /// </summary>
        public event EventHandler getNewDatum;
        /// <summary>
        /// Replaces the panel sender with this control before re-raising, so subscribers see the
        /// Coordinator, not the inner panel.
        /// </summary>
        private void Datum_DatumRenew(object sender, EventArgs e)
        {
            if (getNewDatum != null)
                getNewDatum(this, e);
        }
        #endregion

        /// <summary>
        /// Get or set the type of coordinate to be used 
        /// </summary>
        private PCXLibrary.CoordinateType _activeCT;
        /// <summary>
        /// Selecting a type is what creates the panels used by every other member; setting the same
        /// type again still discards the shown panel and builds a fresh, empty one.
        /// </summary>
        public PCXLibrary.CoordinateType TypeOfCoordinate
        {
            get { return _activeCT; }
            set
            {
                // The type is stored before the panel is built; the switch below then adds exactly
                // one panel to CoordinateBlock for each of the five known types.
                _activeCT = value;

                switch (_activeCT)
                {
                    case PCXLibrary.CoordinateType.geo:
                        // Removing the previous panel first keeps at most one panel in
                        // CoordinateBlock; the earlier panel's event handlers are left attached.
                        CoordinateBlock.Children.Clear();
                        GeoField = new GeoCoordinatePanel();
                        GeoField.CBCopyPaste += new EventHandler<CBAttrib>(PointField_CBCopyPaste);
                        // RD is the only type whose panel is not subscribed to DatumRenew; the
                        // other four forward it through Datum_DatumRenew.
                        GeoField.DatumRenew += Datum_DatumRenew;
                        GeoField.DataChanged += Fire_DataChanged;
                        CoordinateBlock.Children.Add(GeoField);
                        break;

                    case PCXLibrary.CoordinateType.utm:
                        CoordinateBlock.Children.Clear();
                        UTMField = new UTMCoordinatePanel();
                        UTMField.CBCopyPaste += new EventHandler<CBAttrib>(PointField_CBCopyPaste);
                        UTMField.DatumRenew += Datum_DatumRenew;
                        UTMField.DataChanged += Fire_DataChanged;
                        CoordinateBlock.Children.Add(UTMField);
                        break;

                    case PCXLibrary.CoordinateType.rd:
                        CoordinateBlock.Children.Clear();
                        RDField = new RDCoordinatePanel();
                        RDField.CBCopyPaste += new EventHandler<CBAttrib>(PointField_CBCopyPaste);
                        RDField.DataChanged += Fire_DataChanged;
                        CoordinateBlock.Children.Add(RDField);
                        break;

                    case PCXLibrary.CoordinateType.ecef:
                        CoordinateBlock.Children.Clear();
                        ECEFField = new ECEFCoordinatePanel();
                        ECEFField.CBCopyPaste += new EventHandler<CBAttrib>(PointField_CBCopyPaste);
                        ECEFField.DatumRenew += Datum_DatumRenew;
                        ECEFField.DataChanged += Fire_DataChanged;
                        CoordinateBlock.Children.Add(ECEFField);
                        break;

                    case PCXLibrary.CoordinateType.xyz:
                        CoordinateBlock.Children.Clear();
                        XYZField = new XYZCoordinatePanel();
                        XYZField.CBCopyPaste += new EventHandler<CBAttrib>(PointField_CBCopyPaste);
                        XYZField.DatumRenew += Datum_DatumRenew;
                        XYZField.DataChanged += Fire_DataChanged;
                        CoordinateBlock.Children.Add(XYZField);
                        break;
                }
            }
        }
        /// <summary>
        /// If a Coordinator panel is used, the user can elect the type of 
        /// input format to be used
        ///      (for instance choose between geographical and RD in a 
        ///       Geoscreen item window)
        /// </summary>
        private bool _coordinateInputChoice = false;
        /// <summary>
        /// Any set, true or false, refills the combobox with InputOptions, selects index 0 and adds
        /// another ChangeSelection subscription; the value only decides whether InputCoord is
        /// visible or collapsed.
        /// </summary>
        public bool CoordinateInputChoice
        {
            get { return _coordinateInputChoice; }
            set 
            { 
                InputCoord.SetComboxOptions(InputOptions);
                InputCoord.SetLabel("Coordinate input type:");
                InputCoord.SetComboxIndex(0);
                InputCoord.ChangeSelection += new EventHandler<SelectionChangedEventArgs>(InputCoord_ChangeSelection);
                // The field must be assigned before the visibility line, because that line reads
                // it back through the CoordinateInputChoice getter.
                _coordinateInputChoice = value;
                InputCoord.Visibility = CoordinateInputChoice ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// For internal (as a principle hidden) use in the RD type of
        /// coordinate input (i.e. Bounding box parameter entry in Model Area/
        /// Diver Area settings) as a flag to block out a small
        /// RD screen workaround (but it was too fancy to be no more than hidden)
        /// </summary>
        private bool _inUseForRD18 = false;
        /// <summary>
        /// Stored here and copied into RDField when one already exists; an RD panel built later by
        /// TypeOfCoordinate does not get the value unless this is set again.
        /// </summary>
        public bool InUseForRD18
        {
            get { return _inUseForRD18; }
            set
            {
                _inUseForRD18 = value;
                if (RDField != null)
                    RDField.InUseForRD18 = _inUseForRD18; // RdField will take over
            }
        }

        /// <summary>
        /// In cases where the use needs to chose an input type, 
        /// the user can select one out of several options:
        ///  - geographic 
        ///  - UTM
        ///  - RD
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputCoord_ChangeSelection(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes that only remove items are not forwarded, so listeners see only a
            // change that lands on a new option.
            if (InputChoiceChanged != null && e.AddedItems.Count>0)
                InputChoiceChanged(this, e);
        }
        /// <summary>
        /// Carries the combobox's own SelectionChangedEventArgs; the chosen option is in
        /// e.AddedItems, with the order given by InputOptions.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> InputChoiceChanged;

        /// <summary>
        /// Event handler to capture text or value changes in any of the fields of
        /// a given selected coordinate type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public event EventHandler<ChangedDataType> DataChanged;
        /// <summary>
        /// Unlike CBpointAction and getNewDatum, this forwards the original panel as sender rather
        /// than this control.
        /// </summary>
        private void Fire_DataChanged(object sender, ChangedDataType e)
        {
            if (DataChanged != null)
                DataChanged(sender, e);
        }
        /// <summary>
        /// Event handler to capture and pass an Item from and to a GeoObject on which
        /// a point is placed
        /// </summary>
        public event EventHandler<CBAttrib> CBpointAction;
        /// <summary>
        /// Re-raises a panel's copy or paste request with this control as sender; the CBAttrib
        /// payload is passed on unchanged.
        /// </summary>
        private void PointField_CBCopyPaste(object sender, CBAttrib e)
        {
            if (CBpointAction != null)
                CBpointAction(this, e);
        }

    }

    /// <summary>
    /// Standard attribute to pass or accept an coordinate object in a Copy/Paste action
    /// </summary>
    public class CBAttrib : EventArgs
    {
        /// <summary>
        /// Tells the receiver of CBpointAction whether the point in CBpoint is being copied out of
        /// a panel or pasted into one.
        /// </summary>
        public enum CopyOrPaste { copy, paste };
        /// <summary>
        /// PointType includes mgrs, for which Coordinator has no panel or CoordinateType case.
        /// </summary>
        public enum PointType { geo, utm, xyz, rd, mgrs, ecef}; 
        public PointType CBPointType { get; set; }
        public CopyOrPaste CBAction { get; set; }
        /// <summary>
        /// Holds the coordinate object itself, typed as object, so the receiver must cast it
        /// according to CBPointType.
        /// </summary>
        public object CBpoint { get; set; }
    }
}
