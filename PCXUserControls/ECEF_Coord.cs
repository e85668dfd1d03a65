/*
 * Holds one position with a frame name, an epoch and three velocity components, all as plain
 * settable properties. Position and epoch start as NaN to mark unset values, while the velocities
 * start at zero and IDnr at zero. CopyCoord makes an independent duplicate of all nine members,
 * and CBToString joins them into one line for a combo box.
 */
using System;

namespace PCXUserControls
{
    public class ECEFCoordinate
    {
        private string _frame = string.Empty;
        private double _epoch = double.NaN;
        private double _x = double.NaN;
        private double _y = double.NaN;
        private double _z = double.NaN;
        private double _vx = 0;
        private double _vy = 0;
        private double _vz = 0;

        private int _num = 0;
        #region properties

        public String XYZFrame { get { return _frame; } set { _frame = value; } }

        public Double Epoch { get { return _epoch; } set { _epoch = value; } }

        public Double X { get { return _x; } set { _x = value; } }

        public Double Y { get { return _y; } set { _y = value; } }

        public Double Z { get { return _z; } set { _z = value; } }

        public Double vX { get { return _vx; } set { _vx = value; } }

        public Double vY { get { return _vy; } set { _vy = value; } }

        public Double vZ { get { return _vz; } set { _vz = value; } }

        public int IDnr { get { return _num; } set { _num = value; } }

        #endregion

        #region Public Methodes

        /// <summary>
        /// Maakt een accurate kopie van de coordinaat
        /// </summary>
        /// <returns>De gekopieerde coordinates</returns>
        public ECEFCoordinate CopyCoord()
        {
            // Every member is a string, double or int, so the copy shares nothing changeable with
            // the original.
            return new ECEFCoordinate()
            {
                XYZFrame = XYZFrame,
                Epoch = Epoch,
                X = X,
                Y = Y,
                Z = Z,
                vX = vX,
                vY = vY,
                vZ = vZ,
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
                // The order is frame, epoch, X, Y, Z and then the three velocities, joined by " -
                // ". Numbers go through Convert.ToString, so unset values show as "NaN" and the
                // separator follows the current culture. An empty frame makes the text start with
                // " - ".
                return (XYZFrame + " - " + Convert.ToString(Epoch) + " - " + Convert.ToString(X) + " - " + Convert.ToString(Y) + " - " + Convert.ToString(Z) + " - " + Convert.ToString(vX) + " - " + Convert.ToString(vY) + " - " + Convert.ToString(vZ));
            }
        }

        #endregion public methodes

    }


}
