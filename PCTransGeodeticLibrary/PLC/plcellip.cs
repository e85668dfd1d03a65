using System;


namespace PCTransGeodeticLibrary.PLC
{
    /// <summary>
    /// Ellipsoid values are derived once in the constructor and can afterwards only be changed
    /// through reset(). A default instance has every value NaN.
    /// </summary>
    public class ellipsoid
    {
        private double _axis;
        private double _flat;
        private double _e2;
        private double _ef;
        private double _eb;
        private double _ea;

        public ellipsoid()
        {
            _axis = double.NaN;
            _flat = double.NaN;
            _e2 = double.NaN;
            _ef = double.NaN;
            _eb = double.NaN;
            _ea = double.NaN;
        }

        public ellipsoid(double MajorAxis, double Flattening)
        {
            //Validate entries

            if (double.IsNaN(Flattening) || double.IsNaN(MajorAxis)) 
            {
                // When either input is NaN, axis and flat stay NaN. reset() then sets e2 and ef to
                // 0 and eb and ea to the NaN axis, so callers must test axis or flat for NaN, not
                // e2.
                _flat = double.NaN;
                _axis = double.NaN;
                reset();
                return;
            }

            _flat = Flattening;
            _axis = MajorAxis;
            // The Flattening argument is used as an inverse flattening, so ef holds the flattening
            // itself. Example: MajorAxis 6378137 and Flattening 298.257223563 give ef ≈ 0.0033528,
            // e2 ≈ 0.0066944 and eb ≈ 6356752.3.
            _ef = 1.0 / _flat;
            // e2 = f(2 - f) is the squared first eccentricity. eb is derived from it, so this step
            // must come first.
            _e2 = _ef * (2.0 - _ef);
            // The semi-minor axis is b = a·sqrt(1 - e2). ea just mirrors the major axis.
            _eb = _axis * Math.Sqrt(1.0 - _e2);
            _ea = _axis;
        }

        // Entry RESET
        public void reset()
        {
            // Collapses the figure to a sphere of radius axis: zero flattening and eccentricity,
            // with both semi-axes equal. axis and flat are left unchanged.
            _e2 = 0.0;
            _ef = 0.0;
            _eb = _axis;
            _ea = _axis;
        }

        public double axis
        {
            get
            {
                //Is an exported variable _axis
                return _axis;
            }
        }

        public double flat
        {
            get
            {
                //Is an exported variable _flat
                return _flat;
            }
        }

        public double e2
        {
            get
            {
                //Is an exported variable _e2
                return _e2;
            }
        }

        public double ef
        {
            get
            {
                //Is an exported variable _ef
                return _ef;
            }
        }

        public double eb
        {
            get
            {
                //Is an exported variable _eb
                return _eb;
            }
        }

        public double ea
        {
            get
            {
                //Is an exported variable _ea
                return _ea;
            }
        }
    }

    public class GeoCircle
    {
        /// <summary>
        /// The Circle is a circle on an ellipsoid around a given Point.
        /// The radius measure is either true in meters or nautical miles
        /// </summary>

        public enum MeasuringUnit { m, nm }

        /// <summary>
        /// RadiusType is the type of line of the circle
        /// Normally you should use it as a geodetic line
        /// </summary>
        public enum RadiusType { geodetic, loxodrome }

        //fields
        private GeoPoint _pointA;
        private double _radius;
        public MeasuringUnit unit { get; set; }
        public RadiusType linetypeOfRadius { get; set; }

        //constructor
        public GeoCircle(GeoPoint CentrePoint, double radius)
        {
            _pointA = CentrePoint;
            _radius = radius;
        }
        /// <summary>
        /// returns the point in the centre of the circle
        /// </summary>
        /// <returns></returns>
        public GeoPoint CentrePoint()
        {
            return _pointA;
        }

        /// <summary>
        /// Returns the radius of the circle
        /// </summary>
        /// <returns>Radius in meter</returns>
        public double Radius()
        {
            // unit defaults to the first enum member, m, so an unset unit returns the radius
            // unscaled. nm scales by GeodeticConstants.NauticalMile; radius 2 with unit nm returns
            // 2 × NauticalMile metres.
            double coeff = unit == 0 ? 1.0 : GeodeticConstants.NauticalMile;
            return _radius * coeff;
        }
        // return true if line_type if Loxodrome 
        public bool LoxoDrome()
        {
            if (linetypeOfRadius != RadiusType.loxodrome)
            {
                return false;
            }
            return true;
        }
        public double[] TwoCircleIntersect(GeoCircle Circle2)
        {
            // The returned array is converted in place. Slots 0–1 and 3–4 become degrees and slots
            // 2 and 5 are forced to NaN, giving two points of three values each. The array must
            // hold at least six values.
            double[] P = GeodeticFunctions.TwoCircleIntersect(this, Circle2);

            //conversion radians to degrees
            P[0] = P[0] * GeodeticConstants.RadiansToDegrees;
            P[1] = P[1] * GeodeticConstants.RadiansToDegrees;
            P[2] = double.NaN;
            //conversion radians to degrees
            P[3] = P[3] * GeodeticConstants.RadiansToDegrees;
            P[4] = P[4] * GeodeticConstants.RadiansToDegrees;
            P[5] = double.NaN;

            return P;
        }

        public double[] TangentPointCircle(GeoPoint TangentStartPoint, bool LineTypeIsLoxodrome)
        {
            double[] P = new double[12];

            double[] PP = GeodeticFunctions.TangentCirclePCTrans4(this, TangentStartPoint, LineTypeIsLoxodrome);

            // Each group of five source values becomes six: two angles in degrees, a NaN slot, two
            // more angles, and a fifth value copied unconverted (PP[4] and PP[9]).
            P[0] = PP[0] * GeodeticConstants.RadiansToDegrees;
            P[1] = PP[1] * GeodeticConstants.RadiansToDegrees;
            P[2] = double.NaN;
            P[3] = PP[2] * GeodeticConstants.RadiansToDegrees;
            P[4] = PP[3] * GeodeticConstants.RadiansToDegrees;
            P[5] = PP[4];
            P[6] = PP[5] * GeodeticConstants.RadiansToDegrees;
            P[7] = PP[6] * GeodeticConstants.RadiansToDegrees;
            P[8] = double.NaN;
            P[9] = PP[7] * GeodeticConstants.RadiansToDegrees;
            P[10] = PP[8] * GeodeticConstants.RadiansToDegrees;
            P[11] = PP[9];
            return P;
        }

        public double[] TangentTwoCircles(GeoCircle SecondCircle, bool LineTypeIsLoxodrome)
        {
            double[] P = new double[18];

            double[] PP = GeodeticFunctions.TangentTwoCircles(this, SecondCircle, LineTypeIsLoxodrome);
            // Fourteen source values become eighteen, in two groups of nine. Each group holds two
            // angle pairs each followed by a NaN slot, then a third angle pair, then one value
            // copied unconverted (PP[6] and PP[13]).
            P[0] = PP[0] * GeodeticConstants.RadiansToDegrees;
            P[1] = PP[1] * GeodeticConstants.RadiansToDegrees;
            P[2] = double.NaN;
            P[3] = PP[2] * GeodeticConstants.RadiansToDegrees;
            P[4] = PP[3] * GeodeticConstants.RadiansToDegrees;
            P[5] = double.NaN;
            P[6] = PP[4] * GeodeticConstants.RadiansToDegrees;
            P[7] = PP[5] * GeodeticConstants.RadiansToDegrees;
            P[8] = PP[6];
            P[9] = PP[7] * GeodeticConstants.RadiansToDegrees;
            P[10] = PP[8] * GeodeticConstants.RadiansToDegrees;
            P[11] = double.NaN;
            P[12] = PP[9] * GeodeticConstants.RadiansToDegrees;
            P[13] = PP[10] * GeodeticConstants.RadiansToDegrees;
            P[14] = double.NaN;
            P[15] = PP[11] * GeodeticConstants.RadiansToDegrees;
            P[16] = PP[12] * GeodeticConstants.RadiansToDegrees;
            P[17] = PP[13];
            return P;
        }
    }
}
