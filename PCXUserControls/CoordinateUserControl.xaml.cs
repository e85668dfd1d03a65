/*
 * Holds a small three-axis coordinate type and a WPF user control that shows shift, rotation and
 * scale parameters with standard deviations for one datum picked from a family list. InitFamily
 * loads the start/end datum pairs into the combo box and clears the fields. Picking an entry runs
 * cbFamilyList_SelectionChanged, which finds the matching pair and calls Interpolate; Interpolate
 * builds selecteddatum for the stored date and FillUp writes it into the child fields. GetDatum
 * and the private SetDatum, reached through the DatumInformation property, read and write
 * selecteddatum, or the child fields when admin is set. The interpolation date is read only when
 * the selection changes, so it must be set before the user picks an entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PCXLibrary;

namespace PCXUserControls
{
    public class XYZCoordinate
    {
        private string _dtm = string.Empty;
        /// <summary>
        /// NaN in X, Y and Z marks an axis that was never set; the datum name starts empty and IDnr
        /// starts at zero.
        /// </summary>
        private double _x = double.NaN;
        private double _y = double.NaN;
        private double _z = double.NaN;

        private int _num = 0;
        #region properties

        public String XYZDatum { get { return _dtm; } set { _dtm = value; } }

        public Double X { get { return _x; } set { _x = value; } }

        public Double Y { get { return _y; } set { _y = value; } }


        public Double Z { get { return _z; } set { _z = value; } }

        public int IDnr { get { return _num; } set { _num = value; } }

        #endregion

        #region Public Methodes

        /// <summary>
        /// Maakt een accurate kopie van de coordinaat
        /// </summary>
        /// <returns>De gekopieerde coordinates</returns>
        public XYZCoordinate CopyCoord()
        {
            // Builds a new object field by field; every member is a string, double or int, so the
            // copy shares nothing changeable with the original.
            return new XYZCoordinate()
            {
                XYZDatum = XYZDatum,
                X = X,
                Y = Y,
                Z = Z,
                IDnr = IDnr
            };
        }
        /// <summary>
        /// Stelt het coordinaat samen tot een combobox vriendelijke string
        /// </summary>
        public String CBToString
        {
            get
            {
                // Joins X, Y and Z with " - " through Convert.ToString, so the decimal separator
                // follows the current culture and unset axes show as "NaN"; X=1.5, Y=2, Z unset
                // gives "1.5 - 2 - NaN" under a culture that uses a dot.
                return (Convert.ToString(X) + " - " + Convert.ToString(Y) + " - " + Convert.ToString(Z));
            }
        }

        #endregion public methodes

    }


    public partial class DatumInfo : UserControl
    {
        /// <summary>
        /// The datum pairs of the current family, replaced as a whole by InitFamily; the index
        /// found in cbFamilyList_SelectionChanged points into this list.
        /// </summary>
        List<trsDatumInfo> completeList = new List<trsDatumInfo>();
        /// <summary>
        /// The datum shown in the fields; null until an entry is picked and again after InitFamily.
        /// It is either a freshly interpolated object or the list's own startDatum object.
        /// </summary>
        datumInformation selecteddatum;

        /// <summary>
        /// Date the parameters are interpolated to; it keeps DateTime's default (its minimum value)
        /// until SetDatum(DateTime) or SetInterpolateDate is called.
        /// </summary>
        DateTime _dateToInterpolateTo = new DateTime();

        /// <summary>
        /// When true, GetDatum and SetDatum work through the on-screen fields instead of through
        /// selecteddatum.
        /// </summary>
        bool admin = false;
        #region Constructors
        public DatumInfo()
        {
            InitializeComponent();
            // InitializeFields uses the named child controls, so it must run after
            // InitializeComponent has created them.
            InitializeFields();
        }
        #endregion Constructors

        #region field
        /// <summary>
        /// The three shifts share one narrow layout, the rotations get a "sec" unit label and the
        /// scale factor "ppm", and the standard deviation rows get a wide label with the unit label
        /// set to width 0.
        /// </summary>
        private void InitializeFields()
        {
            sbPS.txtbx_String.Width = 210;
            sbPS.SetLabel("parameterset:");
            sbDT.txtbx_String.Width = 210;
            sbDT.SetLabel("datum:");

            sbRG.txtbx_String.Width = 210;
            sbRG.SetLabel("region:");

            nbDX.lblNumBase.Width = 30;
            nbDX.txtbx_Num.Width = 80;
            nbDX.lblSize.Width = 10;
            nbDX.SetLabel("dx:");

            nbDY.lblNumBase.Width = 30;
            nbDY.txtbx_Num.Width = 80;
            nbDY.lblSize.Width = 10;
            nbDY.SetLabel("dy:");

            nbDZ.lblNumBase.Width = 30;
            nbDZ.txtbx_Num.Width = 80;
            nbDZ.lblSize.Width = 10;
            nbDZ.SetLabel("dz:");

            nbRX.lblNumBase.Width = 30;
            nbRX.txtbx_Num.Width = 80;
            nbRX.SetLabel("Rx:");
            nbRX.AddSizeLabelText("sec");

            nbRY.lblNumBase.Width = 30;
            nbRY.txtbx_Num.Width = 80;
            nbRY.SetLabel("Ry:");
            nbRY.AddSizeLabelText("sec");

            nbRZ.lblNumBase.Width = 30;
            nbRZ.txtbx_Num.Width = 80;
            nbRZ.SetLabel("Rz:");
            nbRZ.AddSizeLabelText("sec");

            nbSf.txtbx_Num.Width = 90;
            nbSf.SetLabel("Scale factor:");
            nbSf.AddSizeLabelText("ppm");

            nbsdDX.lblNumBase.Width = 140;
            nbsdDX.txtbx_Num.Width = 150;
            nbsdDX.lblSize.Width = 0;
            nbsdDX.SetLabel("standard deviation   dx:");

            nbsdDY.lblNumBase.Width = 140;
            nbsdDY.txtbx_Num.Width = 150;
            nbsdDY.lblSize.Width = 0;
            nbsdDY.SetLabel("standard deviation   dy:");

            nbsdDZ.lblNumBase.Width = 140;
            nbsdDZ.txtbx_Num.Width = 150;
            nbsdDZ.lblSize.Width = 0;
            nbsdDZ.SetLabel("standard deviation   dz:");
        }
        #endregion field

        #region public methodes
        /// <summary>
        /// stelt in welke velden actief zijn en dus aan te passen
        /// </summary>
        /// <param name="active">true=actief, false=niet actief</param>
        public void Activate(Boolean active)
        {
            // Passes the same flag to all thirteen string and number fields.
            sbDT.Activate(active);
            sbPS.Activate(active);
            sbRG.Activate(active);
            nbDX.Activate(active);
            nbDY.Activate(active);
            nbDZ.Activate(active);
            nbRX.Activate(active);
            nbRY.Activate(active);
            nbRZ.Activate(active);
            nbSf.Activate(active);
            nbsdDX.Activate(active);
            nbsdDY.Activate(active);
            nbsdDZ.Activate(active);
        }
        /// <summary>
        /// stel het te interpoleren datum in
        /// </summary>
        /// <param name="DateToInterpolateTo">datum</param>
        public void SetDatum(DateTime DateToInterpolateTo)
        {
            // Same effect as SetInterpolateDate; it only stores the date, so the shown values
            // change only when Interpolate runs on the next selection.
            _dateToInterpolateTo = DateToInterpolateTo;
        }
        /// <summary>
        /// stel het te interpoleren datum in
        /// </summary>
        /// <param name="DateToInterpolateTo">datum</param>
        public void SetInterpolateDate(DateTime DateToInterpolateTo)
        {
            _dateToInterpolateTo = DateToInterpolateTo;
        }
        /// <summary>
        /// stelt de weergavenauwkeurigheid van de numerieke velden in
        /// </summary>
        /// <param name="numberAccurate">aantal getallen achter de komma</param>
        public void SetAccuracy(String numberAccurate)
        {
            // Shifts and standard deviations receive the string unchanged, the rotations get it
            // with a "c" prefix and the scale factor with a "p" prefix.
            nbDX.SetAccurate(numberAccurate);
            nbDY.SetAccurate(numberAccurate);
            nbDZ.SetAccurate(numberAccurate);
            nbRX.SetAccurate("c" + numberAccurate);
            nbRY.SetAccurate("c" + numberAccurate);
            nbRZ.SetAccurate("c" + numberAccurate);
            nbsdDX.SetAccurate(numberAccurate);
            nbsdDY.SetAccurate(numberAccurate);
            nbsdDZ.SetAccurate(numberAccurate);
            nbSf.SetAccurate("p" + numberAccurate);
        }

        #endregion public methodes

        #region private methodes

        /// <summary>
        /// Builds selecteddatum for the entry at datumInList and shows it; a negative index,
        /// meaning no match, leaves both selecteddatum and the fields as they were.
        /// </summary>
        private void Interpolate(int datumInList)
        {
            if (datumInList > -1)
            {
                // Without an end datum there is nothing to interpolate between, so the else branch
                // uses the start datum as it is.
                if (completeList[datumInList].endDatum != null)
                {
                    // epochs is the span between the two datums' start dates. elapsed runs from
                    // the first start date to the chosen date and may be negative or longer than
                    // epochs, in which case interpol extrapolates along the same line.
                    TimeSpan epochs = completeList[datumInList].endDatum.startdate - completeList[datumInList].startDatum.startdate;
                    TimeSpan elapsed = _dateToInterpolateTo - completeList[datumInList].startDatum.startdate;


                    // A new object leaves the list entries unchanged; identity, ellipsoid and
                    // region are taken from the start datum.
                    selecteddatum = new datumInformation();
                    //standaard velden invullen
                    selecteddatum.EllipsAxis = completeList[datumInList].startDatum.EllipsAxis;
                    selecteddatum.EllipsFlat = completeList[datumInList].startDatum.EllipsFlat;
                    selecteddatum.EllipsName = completeList[datumInList].startDatum.EllipsName;
                    selecteddatum.ID = completeList[datumInList].startDatum.ID;
                    selecteddatum.ParAcronym = completeList[datumInList].startDatum.ParAcronym;

                    // Only the shifts, rotations and scale factor are interpolated. elapsed is cut
                    // to whole days by Math.Floor while epochs keeps its fraction. Example: a
                    // 100-day span, ParDX 1.0 at start and 2.0 at end, and a date 25.7 days after
                    // start give floor 25, so 1.0 + (1.0/100)*25 = 1.25.
                    selecteddatum.ParDX = interpol(completeList[datumInList].startDatum.ParDX, completeList[datumInList].endDatum.ParDX, epochs.TotalDays, Math.Floor(elapsed.TotalDays));
                    selecteddatum.ParDY = interpol(completeList[datumInList].startDatum.ParDY, completeList[datumInList].endDatum.ParDY, epochs.TotalDays, Math.Floor(elapsed.TotalDays));
                    selecteddatum.ParDZ = interpol(completeList[datumInList].startDatum.ParDZ, completeList[datumInList].endDatum.ParDZ, epochs.TotalDays, Math.Floor(elapsed.TotalDays));
                    selecteddatum.ParRX = interpol(completeList[datumInList].startDatum.ParRX, completeList[datumInList].endDatum.ParRX, epochs.TotalDays, Math.Floor(elapsed.TotalDays));
                    selecteddatum.ParRY = interpol(completeList[datumInList].startDatum.ParRY, completeList[datumInList].endDatum.ParRY, epochs.TotalDays, Math.Floor(elapsed.TotalDays));
                    selecteddatum.ParRZ = interpol(completeList[datumInList].startDatum.ParRZ, completeList[datumInList].endDatum.ParRZ, epochs.TotalDays, Math.Floor(elapsed.TotalDays));
                    selecteddatum.ParSF = interpol(completeList[datumInList].startDatum.ParSF, completeList[datumInList].endDatum.ParSF, epochs.TotalDays, Math.Floor(elapsed.TotalDays));

                    // Source and the standard deviations are not interpolated; they come straight
                    // from the start datum.
                    selecteddatum.ParSource = completeList[datumInList].startDatum.ParSource;
                    selecteddatum.ParSX = completeList[datumInList].startDatum.ParSX;
                    selecteddatum.ParSY = completeList[datumInList].startDatum.ParSY;
                    selecteddatum.ParSZ = completeList[datumInList].startDatum.ParSZ;
                    selecteddatum.Region = completeList[datumInList].startDatum.Region;
                }
                else
                {
                    // This shares the list's object, so later non-admin writes through SetDatum
                    // also change that entry in completeList.
                    selecteddatum = completeList[datumInList].startDatum;
                }
                // FillUp runs after both branches so the fields always mirror the new
                // selecteddatum.
                FillUp();
            }
        }

        /// <summary>
        /// Straight-line formula: the change per day, (endval - startval) over the full span, times
        /// the elapsed days, plus startval. Elapsed 0 returns startval and elapsed equal to the
        /// span returns endval.
        /// </summary>
        private double interpol(double startval, double endval, double e_sTimelapInDays, double i_sTimelapInDays)
        {
            return (((endval - startval) / e_sTimelapInDays) * i_sTimelapInDays) + startval;
        }

        /// <summary>
        /// Needs a non-null selecteddatum. The scale factor is passed as text through ToString,
        /// while the other numbers are passed as values.
        /// </summary>
        private void FillUp()
        {
            sbPS.SetString(selecteddatum.ParAcronym, false);
            sbDT.SetString(selecteddatum.ID, false);
            sbRG.SetString(selecteddatum.Region, false);

            nbDX.SetNum(selecteddatum.ParDX);
            nbDY.SetNum(selecteddatum.ParDY);
            nbDZ.SetNum(selecteddatum.ParDZ);
            nbRX.SetNum(selecteddatum.ParRX);
            nbRY.SetNum(selecteddatum.ParRY);
            nbRZ.SetNum(selecteddatum.ParRZ);
            nbsdDX.SetNum(selecteddatum.ParSX);
            nbsdDY.SetNum(selecteddatum.ParSY);
            nbsdDZ.SetNum(selecteddatum.ParSZ);
            nbSf.SetNum(selecteddatum.ParSF.ToString());
        }

        /// <summary>
        /// Empties every field but leaves selecteddatum alone; InitFamily calls it after setting
        /// selecteddatum to null.
        /// </summary>
        private void ClearUp()
        {
            sbPS.SetString("", false);
            sbDT.SetString("", false);
            sbRG.SetString("", false);

            nbDX.ClearNum();
            nbDY.ClearNum();
            nbDZ.ClearNum();
            nbRX.ClearNum();
            nbRY.ClearNum();
            nbRZ.ClearNum();
            nbsdDX.ClearNum();
            nbsdDY.ClearNum();
            nbsdDZ.ClearNum();
            nbSf.ClearNum();
        }
        #endregion private methodes

        #region datum properties
        /// <summary>
        /// Always returns a new object, so changes to the returned fields do not reach
        /// selecteddatum. With admin off and nothing selected, it returns a default-constructed
        /// datumInformation.
        /// </summary>
        public datumInformation GetDatum()
        {
            datumInformation rtn = new datumInformation();

            if (admin)
            {
                // In admin mode the names and numbers come from the edited fields, but the
                // ellipsoid values still come from selecteddatum, so an entry must be selected.
                rtn.ParAcronym = sbPS.GetString();
                rtn.ID = sbDT.GetString();
                rtn.Region = sbRG.GetString();
                rtn.EllipsAxis = selecteddatum.EllipsAxis;
                rtn.EllipsFlat = selecteddatum.EllipsFlat;
                rtn.EllipsName = selecteddatum.EllipsName;

                rtn.ParDX = nbDX.GetNumD();
                rtn.ParDY = nbDY.GetNumD();
                rtn.ParDZ = nbDZ.GetNumD();
                rtn.ParRX = nbRX.GetNumD();
                rtn.ParRY = nbRY.GetNumD();
                rtn.ParRZ = nbRZ.GetNumD();
                rtn.ParSX = nbsdDX.GetNumD();
                rtn.ParSY = nbsdDY.GetNumD();
                rtn.ParSZ = nbsdDZ.GetNumD();
                rtn.ParSF = nbSf.GetNumD();
            }
            else if (selecteddatum != null)
            {

                // Only these fields are copied; ParSource is not carried into the result.
                rtn.ParAcronym = selecteddatum.ParAcronym;
                rtn.ID = selecteddatum.ID;
                rtn.Region = selecteddatum.Region;
                rtn.EllipsAxis = selecteddatum.EllipsAxis;
                rtn.EllipsFlat = selecteddatum.EllipsFlat;
                rtn.EllipsName = selecteddatum.EllipsName;

                rtn.ParDX = selecteddatum.ParDX;
                rtn.ParDY = selecteddatum.ParDY;
                rtn.ParDZ = selecteddatum.ParDZ;
                rtn.ParRX = selecteddatum.ParRX;
                rtn.ParRY = selecteddatum.ParRY;
                rtn.ParRZ = selecteddatum.ParRZ;
                rtn.ParSX = selecteddatum.ParSX;
                rtn.ParSY = selecteddatum.ParSY;
                rtn.ParSZ = selecteddatum.ParSZ;
                rtn.ParSF = selecteddatum.ParSF;
            }
            return rtn;
        }
        /// <summary>
        /// Counterpart of GetDatum, used by the DatumInformation setter. In admin mode it writes
        /// into the fields and the ellipsoid values into selecteddatum. Otherwise it overwrites
        /// selecteddatum in place, and with nothing selected it does nothing.
        /// </summary>
        private void SetDatum(datumInformation rtn)
        {

            if (admin)
            {
                sbPS.SetString(rtn.ParAcronym, false);
                sbDT.SetString(rtn.ID, false);
                sbRG.SetString(rtn.Region, false);
                selecteddatum.EllipsAxis = rtn.EllipsAxis;
                selecteddatum.EllipsFlat = rtn.EllipsFlat;
                selecteddatum.EllipsName = rtn.EllipsName;

                nbDX.SetNum(rtn.ParDX);
                nbDY.SetNum(rtn.ParDY);
                nbDZ.SetNum(rtn.ParDZ);
                nbRX.SetNum(rtn.ParRX);
                nbRY.SetNum(rtn.ParRY);
                nbRZ.SetNum(rtn.ParRZ);
                nbsdDX.SetNum(rtn.ParSX);
                nbsdDY.SetNum(rtn.ParSY);
                nbsdDZ.SetNum(rtn.ParSZ);
                nbSf.SetNum(rtn.ParSF);
            }
            else if (selecteddatum != null)
            {
                // FillUp is not called here, so the fields keep their old values until the next
                // selection.
                selecteddatum.ParAcronym = rtn.ParAcronym;
                selecteddatum.ID = rtn.ID;
                selecteddatum.Region = rtn.Region;
                selecteddatum.EllipsAxis = rtn.EllipsAxis;
                selecteddatum.EllipsFlat = rtn.EllipsFlat;
                selecteddatum.EllipsName = rtn.EllipsName;

                selecteddatum.ParDX = rtn.ParDX;
                selecteddatum.ParDY = rtn.ParDY;
                selecteddatum.ParDZ = rtn.ParDZ;
                selecteddatum.ParRX = rtn.ParRX;
                selecteddatum.ParRY = rtn.ParRY;
                selecteddatum.ParRZ = rtn.ParRZ;
                selecteddatum.ParSX = rtn.ParSX;
                selecteddatum.ParSY = rtn.ParSY;
                selecteddatum.ParSZ = rtn.ParSZ;
                selecteddatum.ParSF = rtn.ParSF;
            }
        }
        #endregion datum properties

        #region town changer
        /// <summary>
        /// Dit veld friendly datum informatie
        /// </summary>
        public datumInformation DatumInformation { get { return GetDatum(); } set { SetDatum(value); } }

        /// <summary>
        /// Initializeert de usercontrol met een datumlist in een bepaalde datumfamily
        /// </summary>
        /// <param name="name">de naam van de datumfamily (zoals ITRS, ETRS)</param>
        /// <param name="datums">de lijst met datums</param>
        public void InitFamily(string name, List<trsDatumInfo> datums)
        {
            // Makes the family panel visible before it is filled.
            this.stkpnlFamily.Visibility = System.Windows.Visibility.Visible;

            this.txtbxFamilyName.Text = name;
            List<String> ids = new List<string>();

            foreach (trsDatumInfo tdi in datums)
            {
                // The combo box lists FullID strings in list order. The selection handler maps a
                // chosen string back to the first entry with that FullID, so duplicate IDs resolve
                // to the earliest one.
                ids.Add(tdi.startDatum.FullID);
            }
            this.cbFamilyList.ItemsSource = ids;
            // Clearing the selection, dropping selecteddatum and emptying the fields leave the
            // control blank until the user picks an entry; completeList keeps the caller's list
            // itself, not a copy.
            this.cbFamilyList.SelectedIndex = -1;
            completeList = datums;
            selecteddatum = null;
            ClearUp();
        }

        /// <summary>
        /// Runs on every selection change of cbFamilyList. Only an added item triggers
        /// interpolation, while DatumChange is raised in every case, including when the selection
        /// is cleared.
        /// </summary>
        private void cbFamilyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int newidx = -1;
            if (e.AddedItems.Count > 0)
            {
                Boolean found = false;
                for (int i = 0; i < completeList.Count() && !found; i++)
                {
                    // CompareTo compares the added item's text under the current culture's rules;
                    // a result of zero counts as a match.
                    if (completeList[i].startDatum.FullID.CompareTo(e.AddedItems[0].ToString()) == 0)
                    {
                        newidx = i;
                        found = true;
                    }
                }
                // If nothing matched, newidx stays -1 and Interpolate leaves the display
                // unchanged.
                Interpolate(newidx);
            }

            if (DatumChange != null)
            {
                // Forwards the selection event arguments as plain EventArgs; subscribers read
                // DatumInformation to get the new values.
                DatumChange(this, e);
            }
        }
        /// <summary>
        /// Raised after each selection change in the family combo box, after the fields have been
        /// updated.
        /// </summary>
        public event EventHandler DatumChange;
        #endregion town changer
    }
}
