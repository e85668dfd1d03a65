using System;
using System.Windows;
using System.Windows.Controls;

namespace PCXUserControls
{
    /// <summary>
    /// UTM Coordinate:
    /// contains the full UTM specification of position plus an 
    /// optional height (which has a use when it is needed to 
    /// get and express the Ellipsoidical height of a point)
    /// </summary>
    public class UTMCoordinate 
    {
        /// <summary>
        /// Numeric fields start as NaN so an unset value can be told apart from zero;
        /// UTMCoordinatePanel.SetUTMCoordinate shows a NaN easting or northing as an error.
        /// </summary>
        private double _x = double.NaN;     //Easting
        private double _y = double.NaN;     //Northing
        private double _cm = double.NaN;    //Central Meridian
        private double _msl = double.NaN;   //Mean Sea Level, the Height of the Geoid above the 
                                            // ellipsoid ~ NAP in NL
        private string _dtm = string.Empty; // Datum as a string; is compared to values in Datum.datumnames
        private string _ns = string.Empty;  // Northern or Southern Hemisphere
        private int _num = 0;               // Optional identification number
        private bool _GKmode = false;       // Flag for Gauss-Kruger or UTM 

        public double Eas { get { return _x; } set { _x = value; } }
        public double Nor { get { return _y; } set { _y = value; } }
        public double CM { get { return _cm; } set { _cm = value; } }
        public double Msl { get { return _msl; } set { _msl = value; } }
        public string UtmDatum { get { return _dtm; } set { _dtm = value; } }
        public string Hem { get { return _ns; } set { _ns = value; } }
        public int IDnr { get { return _num; } set { _num = value; } }
        public bool GausKrugerMode { get { return _GKmode; } set { _GKmode = value; } }
        /// <summary>
        /// All fields are numbers, strings or flags, so the copy shares no mutable state with the
        /// source.
        /// </summary>
        public UTMCoordinate CopyCoord()
        {
            UTMCoordinate x = new UTMCoordinate()
            {
                Eas = this.Eas,
                Nor = this.Nor,
                CM = this.CM,
                Msl = this.Msl,
                Hem = this.Hem,
                UtmDatum = this.UtmDatum,
                IDnr = this.IDnr,
                GausKrugerMode = this.GausKrugerMode,
            };
            return x;
        }
        /// <summary>
        /// Only easting, northing and CM, formatted in the current culture, e.g. 500000.5, 5800000,
        /// 9 gives "500000.5 - 5800000 - 9"; height, datum and hemisphere are left out.
        /// </summary>
        public string CBToString
        {
            get
            {
                return
                    Convert.ToString(Eas) + " - " + Convert.ToString(Nor) + " - " + Convert.ToString(CM);
            }
        }
    }
}
