/*
 * Holds an X/Y position with three separate heights, a status value, a datum name and an ID
 * number, all as plain settable properties. Every double starts as NaN to mark it as not yet set,
 * while IDnr starts at zero. CopyCoord duplicates all eight members from the backing fields, and
 * CBToString builds a short display line for a combo box.
 */
using System;

namespace PCXUserControls
{
    public class RDCoordinate
    {
        private string _dtm = string.Empty;
        private double _x = double.NaN;
        private double _y = double.NaN;
        private double _helps = double.NaN;
        private double _hnap = double.NaN;
        private double _hmsl = double.NaN;

        private double _stat = double.NaN;

        private int _num = 0;

        #region properties

        public String RDDatum { get { return _dtm; } set { _dtm = value; } }

        public Double X { get { return _x; } set { _x = value; } }

        public Double Y { get { return _y; } set { _y = value; } }

        /// <summary>
        /// Z is backed by _helps, a value kept separate from NAPHeight and MSLHeight.
        /// </summary>
        public Double Z { get { return _helps; } set { _helps = value; } }

        public Double NAPHeight { get { return _hnap; } set { _hnap = value; } }

        public Double MSLHeight { get { return _hmsl; } set { _hmsl = value; } }

        public Double Status { get { return _stat; } set { _stat = value; } }

        public int IDnr { get { return _num; } set { _num = value; } }

        #endregion properties

        #region public methodes

        /// <summary>
        /// Makes a accurate copy of the coordinates
        /// </summary>
        /// <returns>A accurate copy of the coordinates</returns>
        public RDCoordinate CopyCoord()
        {
            // Reads the backing fields directly; the result matches reading the properties, since
            // every getter simply returns its field.
            return new RDCoordinate()
            {
                X = _x,
                Y = _y,
                Z = _helps,
                MSLHeight = _hmsl,
                NAPHeight = _hnap,
                IDnr = _num,
                RDDatum = _dtm,
                Status = _stat
            };
        }
        /// <summary>
        /// Makes a combobox friendly string
        /// </summary>
        public String CBToString
        {
            get
            {
                // The display text uses X, Y and NAPHeight, not Z; if NAPHeight is unset the text
                // ends in "NaN".
                return (Convert.ToString(_x) + " - " + Convert.ToString(_y) + " - " + Convert.ToString(_hnap));
            }
        }

        #endregion public methodes
    }
}
