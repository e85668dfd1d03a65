using System;
using System.Linq;

namespace PCTransGeodeticLibrary.PLC
{
    /// <summary>
    /// Latitude, Longitude, Height
    /// </summary>
    public class GeoPoint : point
    {
        /// <summary>
        /// Factors between degrees and radians; every coordinate is stored in radians and only
        /// converted on input and in pointInDeg.
        /// </summary>
        private const double Dtr = Math.PI / 180.0;
        private const double Rtd = 180.0 / Math.PI;

        /// <summary>
        /// Holds the coordinates in radians: X longitude, Y latitude, Z height in its own unit. The
        /// X, Y and Z properties read and write this object.
        /// </summary>
        private point _RadPunt;
        private ellipsoid _PuntRS;

        /// <summary>
        /// Constructor
        /// </summary>
        public GeoPoint()
        {
            _RadPunt = new PCTransGeodeticLibrary.PLC.point();
            _PuntRS = new ellipsoid();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lat">Latitude</param>
        /// <param name="lon">Longitude</param>
        /// <param name="height">Height</param>
        /// <param name="radians">Boolean when value is true then the 
        /// parameters are already converted to radians. False = degrees
        /// </param>
        public GeoPoint(double lat, double lon, double height, bool radians)
        {
            _RadPunt = new PCTransGeodeticLibrary.PLC.point();
            if (radians)
            {
                _RadPunt.Y = lat;
                _RadPunt.X = lon;
                _RadPunt.Z = height;
            }
            else
            {
                _RadPunt.Y = Dtr * lat;
                _RadPunt.X = Dtr * lon;
                _RadPunt.Z = height;
            }
            // No initializer sets _PuntRS, so this branch always runs and the point starts with a
            // NaN axis and flattening. Call setEllips or assign datumconstants before using the
            // curvature methods.
            if (_PuntRS == null)
            {
                _PuntRS = new ellipsoid(double.NaN, 
                    double.NaN);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="PointOf3Elements">In array
        /// first double is Longitude, second is Latitude, third is Height</param>
        /// <param name="radians">Boolean when value is true then the 
        /// parameters are already converted to radians. False = degrees
        /// </param>
        public GeoPoint(double[] PointOf3Elements, bool radians)
        {
            _RadPunt = new PCTransGeodeticLibrary.PLC.point();
            // The array order is longitude, latitude, height, the reverse of the scalar
            // constructor. It needs at least three elements, and the height is never scaled.
            // pointInDeg and pointInRad return this same order, so their output can be passed back
            // here.
            if (radians)
            {
                _RadPunt.X = PointOf3Elements[0];
                _RadPunt.Y = PointOf3Elements[1];
            }
            else
            {
                _RadPunt.X = Dtr * PointOf3Elements[0];
                _RadPunt.Y = Dtr * PointOf3Elements[1];
            }
            _RadPunt.Z = PointOf3Elements[2];
            if (_PuntRS == null)
            {
                _PuntRS = new ellipsoid(double.NaN,
                    double.NaN);
            }
        }

        /// <summary>
        /// Set the ellipse as ellipsoid
        /// </summary>
        /// <param name="Axis">Value of the equatorial axis of 
        /// the ellipsoid</param>
        /// <param name="Flattening">Value of the flattening of the 
        /// ellipsoid</param>
        public void setEllips(double Axis, double Flattening)
        {
            _PuntRS = new ellipsoid(Axis, Flattening);
        }

        /// <summary>
        /// Gets or sets the Longitude
        /// </summary>
        public double X
        {
            get { return _RadPunt.X; }
            set { _RadPunt.X = value; }
        }

        /// <summary>
        /// Gets or sets the Latitude
        /// </summary>
        public double Y
        {
            get { return _RadPunt.Y; }
            set { _RadPunt.Y = value; }
        }

        /// <summary>
        /// Gets or sets the Height
        /// </summary>
        public double Z
        {
            get { return _RadPunt.Z; }
            set { _RadPunt.Z = value; }
        }

        /// <summary>
        /// Gets or sets the datumconstants
        /// </summary>
        public ellipsoid datumconstants
        {
            get { return _PuntRS; }
            set { _PuntRS = value; }
        }

        /// <summary>
        /// Criterium reeks approximate
        /// </summary>
        /// <returns>The Reeks approximation</returns>
        public double SinReeks()
        {
            // Returns sinφ times a series in e2 and sin²φ. It stays NaN when the latitude or e2 is
            // NaN.
            double SinRe = double.NaN;

            if (!double.IsNaN(_RadPunt.Y))
            {
                if (!double.IsNaN(_PuntRS.e2))
                {
                    double dummy = 1.0;
                    double dummy2 = 1.0;
                    double series = 1.0;
                    // dummy runs 2..9 and dummy2 runs 3..17, so term j is
                    // (j+1)/(2j+1)·e2^j·sin^(2j)φ. For j = 1 this is 2/3·e2·sin²φ. The series
                    // stops after eight terms.
                    for (int j = 1; j <= 8; j++)
                    {
                        dummy += 1.0;
                        dummy2 += 2.0;
                        series += ((dummy * Math.Pow(_PuntRS.e2, j)) / 
                            dummy2) *
                                     Math.Pow(
                                     Math.Sin(_RadPunt.Y), 
                                     (j + j));
                    }
                    SinRe = Math.Sin(_RadPunt.Y)*series;
                }
            }

            return SinRe;
        }

        /// <summary>
        /// Get the section between the equator and the point
        /// </summary>
        /// <returns>The value of from equator to point </returns>
        public double Simpson()
        {
            double simp = double.NaN;
            if (!double.IsNaN(_RadPunt.Y) || !double.IsNaN(_PuntRS.e2))
            {
                // Gives (1 − e2·sin²φ)^1.5. A NaN in either input still comes out as NaN through
                // the arithmetic.
                simp = Math.Pow(1.0 - (_PuntRS.e2 *
                    Math.Pow((Math.Sin(_RadPunt.Y)), 2.0)), 1.5);
            }
            return simp;
        }

        /// <summary>
        /// Curvature norm, meridian curvature of radius and meridian curvature
        /// At first the values are calculated for the ellipsoid
        /// </summary>
        /// <returns></returns>
        public double[] radcurv()
        {
            double[] curv = new double[2];

            // curv[0] = a/W and curv[1] = a(1 − e2)/W³, with W = √(1 − e2·sin²φ). At the equator W
            // = 1, so these are a and a(1 − e2).
            double Sinus = Math.Sin(_RadPunt.Y);
            double Norm = Math.Sqrt(1 - (_PuntRS.e2 * (Sinus * Sinus)));
            curv[0] = _PuntRS.axis / Norm;
            curv[1] = (_PuntRS.axis * (1 - _PuntRS.e2)) /
                (Norm * Norm * Norm);

            return curv;
        }

        /// <summary>
        /// Copy current GeoPoint
        /// </summary>
        /// <returns>Copied GeoPoint</returns>
        public GeoPoint Copy()
        {
            // The nested initializer without new fills the point made by the parameterless
            // constructor rather than replacing it. The ellipsoid is rebuilt from axis and flat so
            // the copy does not share it. A null datumconstants throws here.
            return new GeoPoint 
                { 
                    datumconstants = new ellipsoid(
                        datumconstants.axis,
                        datumconstants.flat),
                    _RadPunt =
                        {
                            X = _RadPunt.X,
                            Y = _RadPunt.Y,
                            Z = _RadPunt.Z
                        }
                };
        }

        /// <summary>
        /// Calculate distance on parallel between current Geopoint
        /// and other GeoPoint.
        /// </summary>
        /// <param name="deltaLambda">Difference in longitude between to points,
        /// must be radians</param>
        /// <returns>Distance on parallel between two points</returns>
        public double distanceOnParallel(double deltaLambda)
        {
            // deltaLambda times the parallel radius a·cosφ/W. At the equator 1 rad gives a. The
            // sign follows deltaLambda.
            return deltaLambda * Math.Cos(_RadPunt.Y) * 
                this.datumconstants.axis /
                Math.Sqrt(1 - this.datumconstants.e2 *
                    Math.Pow(Math.Sin(_RadPunt.Y), 2.0));
        }

        /// <summary>
        /// Return the values of the GeoPoint in an array of 3 doubles
        /// </summary>
        /// <returns>The Values of the GeoPoint in degrees. 
        /// Height is unchanged</returns>
        public double[] pointInDeg()
        {
            return new double[]{(this._RadPunt.X *
                    Rtd),
                                   (this._RadPunt.Y *
                    Rtd), this._RadPunt.Z};
        }

        /// <summary>
        /// Return the values of the GeoPoint in an array of 3 doubles
        /// </summary>
        /// <returns>The Values of the GeoPoint in radians. 
        /// Height is unchanged</returns>
        public double[] pointInRad()
        {
            return new double[] { (this._RadPunt.X), (this._RadPunt.Y), this._RadPunt.Z };
        }

        /// <summary>
        /// Calculates the value false or true
        /// by comparing A to B
        /// </summary>
        /// <param name="obj">GeoPoint A</param>
        /// <returns>Value False when no Equal</returns>
        public override bool Equals(object obj)
        {
            // If base.Equals holds, the coordinates are not compared.
            if (base.Equals(obj))
            {
                return true;
            }

            GeoPoint tObj = obj as GeoPoint;
            if (tObj == null)
            {
                return false;
            }
            bool result = false;
            // Exact comparison in radians. A NaN height never equals itself, so two-element
            // polygon points or bounding-box corners only match through base.Equals.
            if (tObj.X == X && tObj.Y == Y && tObj.Z == Z)
            {
                result = true;
            }

            return result;
        }
    }
}
