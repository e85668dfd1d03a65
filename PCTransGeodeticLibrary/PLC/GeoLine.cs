using System;

namespace PCTransGeodeticLibrary.PLC
{
    /// <summary>
    /// Line between two points on a ellipsoid.
    /// </summary>
    public class GeoLine
    {
        /// <summary>
        /// Stored azimuths and point coordinates are in radians; these convert them for the degree
        /// outputs.
        /// </summary>
        private const double Dtr = Math.PI / 180.0;
        private const double Rtd = 180.0 / Math.PI;

        /// <summary>
        /// The line holds the GeoPoint instances it was given. GeodeticFunctions and
        /// SystemOfEquations may change them in place.
        /// </summary>
        private GeoPoint _pointA;
        private GeoPoint _pointB;

        #region "Enumerations"

        /// <summary>
        /// Measurement unit for the azimuth and distance calculation
        /// </summary>
        public enum MeasuringUnit
        {
            /// <summary>distance measured in m</summary>
            m, 
            /// <summary>distance measured in nm</summary>
            nm 
        };

        /// <summary>
        /// TypeOfLine: the connection type of the points
        /// </summary>
        public enum LineType
        { 
            /// <summary> Line is geodetic</summary>
            geodetic,
            /// <summary>Line is loxodrome </summary>
            loxodrome
        };

        #endregion

        #region "PublicPropertys"
        /// <summary>Gets or sets the Unit used in the calculations</summary>
        public GeoLine.MeasuringUnit unit { get; set; }
        /// <summary>Gets or sets the two points connection type</summary>
        public LineType TypeOfLine { get; set; }
        /// <summary>Gets or sets the current Azimuth from point A to B</summary>
        public double AzimuthAB { get; set; }
        /// <summary>Gets or sets the current Azimuth from point B to A
        /// </summary>
        public double AzimuthBA { get; set; }
        /// <summary>Gets or sets the current Distance from A to B</summary>
        public double Distance { get; set; }

        #endregion

        /// <summary>
        /// Make a new GeoLine,new points are given
        /// </summary>
        /// <param name="puntA">Start point of the GeoLine</param>
        /// <param name="puntB">End point of the GeoLine</param>
        public GeoLine(GeoPoint puntA, GeoPoint puntB)
        {
            // Keeps the caller's instances, not copies, so later changes to those points also
            // change this line.
            _pointA = puntA;
            _pointB = puntB;

            TypeOfLine = LineType.geodetic;
        }

        /// <summary>
        /// Make a a new GeoLine by using the direct Geodetic problem.
        /// </summary>
        /// <param name="puntA">Start point of the GeoLine</param>
        /// <param name="Azimuth">Azimuth from puntA</param>
        /// <param name="distance">Distance in m</param>
        /// <param name="radians">Boolean</param>
        /// <returns>Make a new object GeoLine</returns>
        public GeoLine(GeoPoint puntA, double Azimuth, double distance,
            bool radians)
        {
            // Direct-problem form: no point B is set. Methods that read point B, such as
            // AzimuthDistance, throw until one exists.
            _pointA = puntA;
            AzimuthAB = Azimuth;
            // The azimuth is always stored in radians.
            if (!radians)
            {
                AzimuthAB *= Dtr;
            }
            Distance = distance;
            TypeOfLine = LineType.geodetic;
        }

        /// <summary>
        /// Determines the Azimuth and Distance between point A and B
        /// </summary>
        /// <param name="radians">Boolean to return the azimuth(s) 
        /// in radians, degrees if value false</param>
        /// <returns>Azimuth A to B, Azimuth B to A and Distance of the 
        /// line in meter and the height difference between A and B</returns>
        public double[] AzimuthDistance(bool radians)
        {
            // Result: [0] azimuth A→B, [1] azimuth B→A, [2] Distance, [3] height of A minus height
            // of B, never converted.
            var ReturnValues = new double[4];

            // Runs before the computation so a line with both points on the equator uses the reset
            // datum of point A.
            checkellips();
            if (TypeOfLine == LineType.loxodrome)
            {
                TypeOfLine = LineType.loxodrome;
                GeodeticFunctions.GeolineLoxodromeToAzimuthDistance(this);
            }
            else
            {
                TypeOfLine = LineType.geodetic;
                GeodeticFunctions.GeolineGeodesicToAzimuthDistance(this);
            }

            if (!radians)
            {
                ReturnValues[0] = AzimuthAB * Rtd;
                ReturnValues[1] = AzimuthBA * Rtd;
            }
            else
            {
                ReturnValues[0] = AzimuthAB;
                ReturnValues[1] = AzimuthBA;
            }
            ReturnValues[2] = Distance;
            ReturnValues[3] = _pointA.Z - _pointB.Z;
            return ReturnValues;
        }

        /// <summary>
        /// Determines the Azimuth and Distance between point A and B
        /// </summary>
        /// <param name="radians">Boolean to return the azimuth(s) in radians,
        /// degrees if value false</param>
        /// <param name="loxodrome">Boolean to use loxodrome line, geodetic is
        /// value false</param>
        /// <returns>Azimuth A to B, Azimuth B to A and Distance of the line in
        /// meter and the height difference between A and B</returns>
        public double[] AzimuthDistance(bool radians, bool loxodrome)
        {
            var ReturnValues = new double[4];

            // This overload also stores the chosen type in TypeOfLine. Later calls to the
            // one-argument overload and to DirectGeodeticProblem then use it.
            checkellips();
            if (loxodrome)
            {
                TypeOfLine = LineType.loxodrome;
                GeodeticFunctions.GeolineLoxodromeToAzimuthDistance(this);
            }
            else
            {
                TypeOfLine = LineType.geodetic;
                GeodeticFunctions.GeolineGeodesicToAzimuthDistance(this);
            }

            if (!radians)
            {
            ReturnValues[0] = AzimuthAB * Rtd;
            ReturnValues[1] = AzimuthBA * Rtd;
            }
            else
            {
                ReturnValues[0] = AzimuthAB;
                ReturnValues[1] = AzimuthBA;
            }
            ReturnValues[2] = Distance;
            ReturnValues[3] = _pointA.Z - _pointB.Z;
            return ReturnValues;
        }

        /// <summary>
        /// Direct Geodetic Problem, using the start point and
        /// the azimuth and distance from A as the given.
        /// </summary>
        /// <param name="radians">True then the result will be returned
        /// in radians, false then in degrees.</param>
        /// <returns>The Latitude, Longitude, Height in geopoint
        /// and the back azimuth</returns>
        public double[] DirectGeodeticProblem(bool radians)
        {
            var ReturnValues = new double[4];
            double backAzimuth = double.NaN;

            checkellips();
            GeoPoint newPoint = new GeoPoint();
            // [0] is X and [1] is Y of the new point, the values LamA and PhiA read. [2] is its
            // height, unconverted, and [3] the back azimuth.
            if (TypeOfLine == LineType.geodetic)
            {
                GeodeticFunctions.GeolineGeodesicToGeopoint(this, newPoint,
                    out backAzimuth);
            }

            if (TypeOfLine == LineType.loxodrome)
            {
                GeodeticFunctions.GeolineLoxodromeToGeopoint(this, newPoint,
                    out backAzimuth);
            }

            if (!radians)
            {
                ReturnValues[0] = newPoint.X * Rtd;
                ReturnValues[1] = newPoint.Y * Rtd;
                ReturnValues[3] = backAzimuth * Rtd;
            }
            else
            {
                ReturnValues[0] = newPoint.X;
                ReturnValues[1] = newPoint.Y;
                ReturnValues[3] = backAzimuth;
            }
            ReturnValues[2] = newPoint.Z;

            return ReturnValues;
        }

        /// <summary>
        /// Results Nearest Approach calculation
        /// The nearest approach calculation determines
        /// the minimum distance from a point to a
        /// geodesic
        /// </summary>
        /// <param name="ApproachPoint">The Point to check the nearest 
        /// approach for</param>
        /// <param name="radians">If False the angles are given in degrees,
        /// True the same but the angles are given in radians</param>
        /// <param name="loxodrome">Boolean to use loxodrome line, geodetic is
        /// value false</param>
        /// <returns>The coordinates of the point and the azimuth from
        /// the perpendicular line to point A and then the distance to point A
        /// </returns>
        public double[] NearestApproach(GeoPoint ApproachPoint, bool radians, 
            bool loxodrome)
        {
            var ReturnValues = new double[6];
            checkellips();
            // Both points are copied, so neither ApproachPoint nor point B of this line is
            // changed.
            GeoPoint newPoint = ApproachPoint.Copy();
            GeoLine PerpendicularLine = new GeoLine(PointB().Copy(), newPoint)
            {
                TypeOfLine = LineType.geodetic
            };
            
            if (loxodrome)
            {
                PerpendicularLine.TypeOfLine = LineType.loxodrome;
            }
            GeodeticFunctions.PerpendicularLine(this, PerpendicularLine);

            if (!radians)
            {
                ReturnValues[0] = PerpendicularLine.PointA().X * 
                    Rtd;
                ReturnValues[1] = PerpendicularLine.PointA().Y * 
                    Rtd;
                // Index 2 is always NaN.
                ReturnValues[2] = double.NaN;
                ReturnValues[3] = PerpendicularLine.AzimuthAB * 
                    Rtd;
                ReturnValues[4] = PerpendicularLine.AzimuthBA * 
                    Rtd;
                ReturnValues[5] = PerpendicularLine.Distance;
            }
            else
            {
                ReturnValues[0] = PerpendicularLine.PointA().X;
                ReturnValues[1] = PerpendicularLine.PointA().Y;
                ReturnValues[2] = double.NaN;
                ReturnValues[3] = PerpendicularLine.AzimuthAB;
                ReturnValues[4] = PerpendicularLine.AzimuthBA;
                ReturnValues[5] = PerpendicularLine.Distance;
            }

            return ReturnValues;
        }

        /// <summary>
        /// Line intersection, determines the intersection 
        /// of the current geoline with another defined by Line2
        /// </summary>
        /// <param name="LineToCross">The line to cross with
        /// the current geoline PointA and PointB are required
        /// to describe the GeoLine
        /// </param>
        /// <param name="radians">If False the latitude and longitude of the
        /// intersection point are given in degrees,
        /// True the same but the angle is given in radians
        /// </param>
        /// <returns>
        ///  Lattitude and Longitude representing the intersect poin
        /// If there is no intersection return NaN for latitude
        /// </returns>
        public double[] IntersectLines(GeoLine LineToCross, bool radians)
        {
            var ReturnValues = new double[3];
            checkellips();

            // NaN in [0] marks no intersection, and then nothing is converted. In degrees mode [2]
            // becomes NaN; in radians mode it stays as CrossLine returned it.
            ReturnValues = GeodeticFunctions.CrossLine(this, LineToCross);

            if (!radians)
            {
                if (!double.IsNaN(ReturnValues[0]))
                {
                    ReturnValues[0] = ReturnValues[0] * Rtd;
                    ReturnValues[1] = ReturnValues[1] * Rtd;
                    ReturnValues[2] = double.NaN;
                }
            }

            return ReturnValues;
        }

        /// <summary>
        /// Determines the point of intersection of
        /// the current geoline and a latitude line
        /// </summary>
        /// <param name="LatToCross">The latitude line to cross with</param>
        /// <param name="radians">True then the result will be returned
        /// in radians, false then in degrees.</param>
        /// <returns>The latitude and longitude of the point of intersection</returns>
        public double[] IntersectLatLine(GeoPoint LatToCross, bool radians)
        {
            var ReturnValues = new double[3];
            checkellips();

            ReturnValues = GeodeticFunctions.IntersectLatLine(this, LatToCross);

            if (!radians)
            {
                if (!double.IsNaN(ReturnValues[0]))
                {
                    ReturnValues[0] = ReturnValues[0] * Rtd;
                    ReturnValues[1] = ReturnValues[1] * Rtd;
                    ReturnValues[2] = double.NaN;
                }
            }

            return ReturnValues;
        }

        /// <summary>
        /// Determines the point of intersection of
        /// the current geoline and a longitude line
        /// </summary>
        /// <param name="LonToCross">The longitude line to cross with</param>
        /// <param name="radians">True then the result will be returned
        /// in radians, false then in degrees.</param>
        /// <returns>The latitude and longitude of the point of intersection</returns>
        public double[] IntersectLonLine(GeoPoint LonToCross, bool radians)
        {
            var ReturnValues = new double[3];
            checkellips();
            ReturnValues = GeodeticFunctions.IntersectLonLine(this, LonToCross);
            if (!radians)
            {
                // Here NaN in index 1 marks no intersection.
                if (!double.IsNaN(ReturnValues[1]))
                {
                    ReturnValues[0] = ReturnValues[0] * Rtd;
                    ReturnValues[1] = ReturnValues[1] * Rtd;
                    ReturnValues[2] = double.NaN;
                }
            }
            return ReturnValues;
        }

        /// <summary>
        /// Determines the point of intersection of
        /// the current geoline and a Geocircle
        /// </summary>
        /// <param name="CircleToCross">The Circle to intersect with</param>
        /// <param name="radians">True then the result will be returned
        /// in radians, false then in degrees.</param>
        /// <returns>The latitude and longitude of the point of intersection,
        ///  the distance to the other point of
        /// intersection and the height difference between the first point
        /// and CPA,TCPA point
        /// Return Values[0], [1] are invalid when there
        /// is no cross
        /// Return Values[3], [4] are invalid when one point of cross
        /// Return Values[6], [7] are invalid when the crossline is 
        /// tangent to the circle,
        /// The circle is cutted in the point where the tangential 
        /// line cuts the circle.</returns>
        public double[] IntersectLineCircle(GeoCircle CircleToCross,
            bool radians)
        {
            var ReturnValues = new double[9];
            checkellips();
            ReturnValues = GeodeticFunctions.CircleIntersection(this,
                CircleToCross);
            // Only [0] is tested: if it is NaN, no index is converted, including ones that hold
            // values. Indices 0–1, 3–4 and 6–7 are angle pairs, 2 and 5 become NaN, and 8 is
            // passed through.
            if (!radians)
            {
                if (!double.IsNaN(ReturnValues[0]))
                {
                    ReturnValues[0] = ReturnValues[0] * Rtd;
                    ReturnValues[1] = ReturnValues[1] * Rtd;
                    ReturnValues[2] = double.NaN;
                    ReturnValues[3] = ReturnValues[3] * Rtd;
                    ReturnValues[4] = ReturnValues[4] * Rtd;
                    ReturnValues[5] = double.NaN;
                    ReturnValues[6] = ReturnValues[6] * Rtd;
                    ReturnValues[7] = ReturnValues[7] * Rtd;
                }
            }
            return ReturnValues;
        }

        /// <summary>
        /// Solve linear system of equations 
        /// to get a parallel line through a point for a collision course
        /// the given geoline (current) is the aiming line and 
        /// Pointoftangent is the found tangentpoint.
        /// The aiming line is through pointB to the computed line on parallel.
        /// </summary>
        /// <param name="PointOfTangent">The point of tangent get the initial
        /// guess is the intersect point of the aiming line and the given 
        /// circle</param>
        /// <param name="DeltaDistance">Distance between cpa and circle should
        /// be 0, needed as residual in the linear system of equations</param>
        /// <param name="DeltaAzimuth">Angle beteen points A and B in relation 
        /// to true north = azimuth in degrees</param>
        /// <param name="eps">The convergence of the linear system of equations
        /// </param>
        /// <returns>True if converged, false if unstable
        /// </returns>
        /// <remarks>Fill the X and Y co-ordinates of the points A, B 
        /// and pointoftangent by the Circleintersection, on forward</remarks>
        public bool SystemOfEquations(GeoLine PointOfTangent, 
            double DeltaDistance, double DeltaAzimuth, out double eps)
        {
            // Solves rho·x + R·y = DeltaDistance and S·x + T·y = DeltaAzimuth by Cramer's rule.
            // Point B of both lines is moved by the result, x into Y and y into X.
            bool converged = true;
            eps = double.NaN;
            double[] norm = this.PointA().radcurv();
            double rho = -norm[1] * Math.Cos(this.AzimuthBA) / this.Distance;
            double R = -norm[0] * Math.Cos(this.PointB().Y) * 
                Math.Sin(this.AzimuthBA) / this.Distance;
            double S = norm[1] * ((Math.Sin(this.AzimuthBA) / this.Distance) - 
                (Math.Sin(PointOfTangent.AzimuthBA) / PointOfTangent.Distance));
            double T = -norm[0] * Math.Cos(this.PointB().Y) * 
                ((Math.Cos(this.AzimuthBA) / this.Distance) - 
                (Math.Cos(PointOfTangent.AzimuthBA) / PointOfTangent.Distance));
            // A determinant within 1e-12 of zero returns false, with eps NaN and no point moved.
            // Because the test is negated, a NaN determinant (e.g. from a zero Distance) takes the
            // solve branch and puts NaN into the points.
            if (!(Math.Abs((rho*T) - (S*R)) <= 1e-12)
                )
            {
                double determin = (rho * T) - (S * R);
                double Xout = ((T * DeltaDistance) - (R * DeltaAzimuth)) / determin;
                // Parsed as 0 − (S·DeltaDistance).
                double Yout = ((0-S * DeltaDistance) + (rho * DeltaAzimuth)) / determin;

                this.PointB().X += Yout;
                this.PointB().Y += Xout;
                PointOfTangent.PointB().X += Yout;
                PointOfTangent.PointB().Y += Xout;
                // Length of the correction step, in the units of the point coordinates.
                eps = Math.Sqrt((Yout * Yout) + (Xout * Xout));
            }
            else
            {
                converged = false;
            }
            return converged;
        }

        #region "Previous Methods"
        /// <summary>
        /// Solve the inverse geodetic problem on a unit sphere
        /// </summary>
        public void InverseProblemOnUnitSphere()
        {
            // Distance becomes the central angle in radians on a unit sphere; both azimuths are
            // kept in [0, 2π].
            checkellips();
            double lam_1, phi_1, lam_2, phi_2, theta;
            lam_1 = LamA();
            phi_1 = PhiA();
            lam_2 = LamB();
            phi_2 = PhiB();
            // Moves one longitude by 2π so theta goes the short way round: 179° and −179° give 2°,
            // not −358°.
            if (Math.Abs(lam_2 - lam_1) > Math.PI)
            {
                if (lam_2 > lam_1)
                    lam_1 += 2.0 * Math.PI;
                else
                    lam_2 += 2.0 * Math.PI;
            }
            theta = lam_2 - lam_1;
            double sin_theta = Math.Sin(theta);
            double cos_theta = Math.Cos(theta);
            double sin_phi_1 = Math.Sin(phi_1);
            double cos_phi_1 = Math.Cos(phi_1);
            double sin_phi_2 = Math.Sin(phi_2);
            double cos_phi_2 = Math.Cos(phi_2);
            Distance = Math.Acos(sin_phi_1 * sin_phi_2 + cos_phi_1 * cos_phi_2 * cos_theta);
            // Divides by cos of the latitudes, so a point at a pole gives infinite terms.
            double sigma1 = Math.Atan2(sin_theta, cos_phi_1 * sin_phi_2 / cos_phi_2 - sin_phi_1 * cos_theta);
            while (sigma1 < 0.0) { sigma1 += 2.0 * Math.PI; }
            while (sigma1 > 2.0 * Math.PI) { sigma1 -= 2.0 * Math.PI; }
            double sigma2 = Math.Atan2(-sin_theta, cos_phi_2 * sin_phi_1 / cos_phi_1 - sin_phi_2 * cos_theta);
            while (sigma2 < 0.0) { sigma2 += 2.0 * Math.PI; }
            while (sigma2 > 2.0 * Math.PI) { sigma2 -= 2.0 * Math.PI; }
            AzimuthAB = sigma1;
            AzimuthBA = sigma2;
        }

        /// <summary>
        /// Solve the direct geodetic problem on a unit sphere
        /// </summary>
        public void DirectProblemOnUnitSphere()
        {
            // Distance is read as a central angle in radians. Point B is replaced by a new
            // GeoPoint at height 0 that takes A's datum constants; Distance and AzimuthAB stay
            // unchanged.
            double delta = Distance;
            double phi_o = PhiA();
            double lambda_o = LamA();
            double azimuth = AzimuthAB;
            double sin_phi_o = Math.Sin(phi_o);
            double cos_phi_o = Math.Cos(phi_o);
            double sin_azimuth = Math.Sin(azimuth);
            double sin_delta = Math.Sin(delta);
            double cos_delta = Math.Cos(delta);
            double cos_azimuth = Math.Cos(azimuth);
            double phi = Math.Asin(sin_phi_o * cos_delta + cos_phi_o * sin_delta * cos_azimuth);
            double cos_phi = Math.Cos(phi);
            double A_prime = Math.Atan2(-sin_azimuth, sin_delta * sin_phi_o / cos_phi_o - cos_delta * cos_azimuth);
            // Asin limits the longitude change to ±90°; the result is then wrapped into [−π, π].
            double B = lambda_o + Math.Asin(sin_azimuth * sin_delta / cos_phi);
            while (B < -Math.PI) { B += 2.0 * Math.PI; }
            while (B > Math.PI) { B -= 2.0 * Math.PI; }
            while (A_prime < 0.0) { A_prime += 2.0 * Math.PI; }
            while (A_prime > 2.0 * Math.PI) { A_prime -= 2.0 * Math.PI; }
            AzimuthBA = A_prime;
            _pointB = new GeoPoint(phi, B, 0.0, true);
            _pointB.datumconstants = _pointA.datumconstants;
        }


        /// <summary>
        /// True if geoline (=GeopointA to GeopointB) lies on equator (the
        /// equator is also a point of a parallel)
        /// or on a north or south Pole
        /// </summary>
        /// <returns></returns>
        public bool LineOnEquatorNSpole()
        {
            bool OnEquatorOrOnNorthOrSouthPole = false;

            // Latitudes must be equal within 5e-6 rad (about 1″). Point A must then be exactly on
            // the equator or within 1e-12 rad of a pole.
            if (Math.Abs(_pointA.Y - _pointB.Y) < 0.000005)
            {
                if (_pointA.Y == 0.0 ||
                    Math.Abs(Math.Abs(_pointA.Y) - 0.5 * Math.PI)
                        < 1e-12)
                {
                    OnEquatorOrOnNorthOrSouthPole = true;
                }
            }

            return OnEquatorOrOnNorthOrSouthPole;
        }

        /// <summary>
        /// True if geoline (=GeopointA to GeopointB) lies on the same 
        /// meridian or lies on the prolongation of this meridian.
        /// </summary>
        /// <returns></returns>
        public bool LineOnMeridian()
        {
            bool LineOnMeridian = false;
            // Only equal longitudes count; longitudes differing by π or 2π return false.
            if (Math.Abs(LamA() - LamB()) < 0.000000001)
            {
                LineOnMeridian = true;
            }
            return LineOnMeridian;
        }

        /// <summary>
        /// Exchange the given A and B point
        /// so the end point becomes the start 
        /// and the start the end.
        /// </summary>
        public void ExchangeA_B()
        {
            // Both points are replaced by copies, so references taken earlier from PointA or
            // PointB no longer belong to this line. AzimuthAB, AzimuthBA and Distance are not
            // swapped.
            GeoPoint ptA = _pointA.Copy();
            _pointA = _pointB.Copy();
            _pointB = ptA.Copy();
        }

        /// <summary>
        /// Check the line type, geodetic or loxodrome.
        /// </summary>
        /// <returns>LineType method that determines the line type</returns>
        public LineType CheckLineType()
        {
            // Equal latitudes put both points on one parallel, which is a rhumb line, so loxodrome
            // is returned.
            if (Math.Abs(PhiA() - PhiB()) > 1e-12)
            {
                return LineType.geodetic;
            }
            else
            {
                return LineType.loxodrome;
            }
        }
        #endregion

        #region "Private Methodes"

        /// <summary>
        /// Resets A's datum constants only when both points lie within 1e-12 rad of the equator and
        /// A's e2 is non-zero; B's e2 is not checked. A null point leaves its flag true and so
        /// prevents the reset.
        /// </summary>
        private void checkellips()
        {
            bool PointA = true;
            bool PointB = true;
            // If both points lie on the equator, the ellipsoid of
            // point A is reset.
            if (_pointA != null)
            {
                if (Math.Abs(_pointA.Y) < 0.000000000001)
                {
                    if (_pointA.datumconstants.e2 != 0.0)
                    {
                        PointA = false;
                    }

                }
            }
            if (_pointB != null)
            {
                if (Math.Abs(_pointB.Y) < 0.000000000001)
                {
                    PointB = false;
                }
            }

            if (PointA == false && PointB == false)
            {
                _pointA.datumconstants.reset();
            }
        }
        #endregion

        #region "Public Methodes"
        /// <summary>
        /// Get the GeoPoint of start A
        /// </summary>
        /// <returns>The GeoPoint of start A</returns>
        public GeoPoint PointA() { return _pointA; }

        /// <summary>
        /// Get the GeoPoint of end B
        /// </summary>
        /// <returns>The GeoPoint of end B</returns>
        public GeoPoint PointB() { return _pointB; }

        /// <summary>
        /// Get the latitude of A
        /// </summary>
        /// <returns>Latitude of point A</returns>
        public double PhiA() { return _pointA.Y; }

        /// <summary>
        /// Get the longitude of A
        /// </summary>
        /// <returns>Longitude of point A</returns>
        public double LamA() { return _pointA.X; }

        /// <summary>
        /// Get the latitude of B
        /// </summary>
        /// <returns>Latitude of B</returns>
        public double PhiB() { return _pointB.Y; }

        /// <summary>
        /// Get the longitude of B
        /// </summary>
        /// <returns>Longitude of B</returns>
        public double LamB() { return _pointB.X; }
        #endregion
    }
}
