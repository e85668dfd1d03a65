using System;

namespace PCTransGeodeticLibrary.MagneticFunctions
{
    /// <summary>
    /// All geomagnetic elements.
    /// </summary>
    public class GeoMagneticElements
    {
        /// <summary>Gets or sets the X-component of the geomagnetic field</summary>
        public double X { get; set; }
        /// <summary>Gets or sets the Y-component of the geomagnetic field</summary>
        public double Y { get; set; }
        /// <summary>Gets or sets the Z-component of the geomagnetic field</summary>
        public double Z { get; set; }
        /// <summary>Gets or sets the H geomagnetic element</summary>
        public double H { get; set; }
        /// <summary>Gets or sets the F geomagnetic element</summary>
        public double F { get; set; }
        /// <summary>Gets or sets the declination</summary>
        public double Decl { get; set; }
        /// <summary>Gets or sets the inclination</summary>
        public double Incl { get; set; }
        /// <summary>Gets or sets the Rate of change of the X-component</summary>
        public double Xdot { get; set; }
        /// <summary>Gets or sets the Rate of change of the Y-component</summary>
        public double Ydot { get; set; }
        /// <summary>Gets or sets the Rate of change of the Z-component</summary>
        public double Zdot { get; set; }

        /// <summary>Gets or sets the Rate of change of the H geomagnetic
        /// element</summary>
        public double Hdot { get; set; }

        /// <summary>Gets or sets the RRate of change of the F 
        /// geomagnetic element</summary>
        public double Fdot { get; set; }

        /// <summary>Gets or sets the Change of declination</summary>
        public double Decldot { get; set; }
        /// <summary>Gets or sets the Change of inclination</summary>
        public double Incldot { get; set; }

        /// <summary>
        /// Geomagnetic elements at DateTime and GeoLocation
        /// </summary>
        /// <param name="MagGeoResults">Array holding X,Y,and Z value for 
        /// the geomagnetic element</param>
        public GeoMagneticElements(double[] MagGeoResults)
        {
            // MagGeoResults must hold at least three values; only the first three are read, as X,
            // Y and Z.
            X = MagGeoResults[0];
            Y = MagGeoResults[1];
            Z = MagGeoResults[2];
            // Example: X = 3, Y = 4, Z = 12 gives H = 5 and F = 13.
            H = Math.Sqrt(X * X + Y * Y);
            F = Math.Sqrt(H * H + Z * Z);
            // Atan2 keeps the quadrant, so the declination covers the full circle, with zero when
            // Y is zero and X is positive.
            Decl = GeodeticFunctions.RtD(Math.Atan2(Y, X));
            Incl = GeodeticFunctions.RtD(Math.Atan2(Z, H));
        }

        /// <summary>
        /// Secular variation of GeoMagnetic Elements
        /// </summary>
        /// <param name="MagGeoResults">An double array with the 
        /// secular variation</param>
        public void SecVarElements(double[] MagGeoResults)
        {
            // Reads X, Y, Z, H and F, so the constructor must have set them first. Dividing by H
            // or F means an H of zero gives an infinite or NaN rate.
            Xdot = MagGeoResults[0];
            Ydot = MagGeoResults[1];
            Zdot = MagGeoResults[2];
            Hdot = (X * Xdot + Y * Ydot) / H;
            Fdot = (X * Xdot + Y * Ydot + Z * Zdot) / F;
            Decldot = GeodeticFunctions.RtD(X * Ydot - Y * Xdot) / (H * H);
            // Uses Hdot, so Hdot must be computed before this line.
            Incldot = GeodeticFunctions.RtD(H * Zdot - Z * Hdot) / (F * F);
            // Both angular rates are scaled by 60, so a rate of 0.5 becomes 30 (sixtieths, e.g.
            // minutes when the angle is in degrees).
            Decldot *= 60.0;
            Incldot *= 60.0;
        }

        /// <summary>
        /// To get the Values in a double array. Sequence of return is:
        /// Decl,Decldot,Incl,Incldot,F,Fdot,H,Hdot,X,Xdot,Y,Ydot,Z,Zdot
        /// </summary>
        /// <returns>A double array of metric system</returns>
        public double[] GetValues()
        {
            // Callers read this array by position, so the order must stay as documented.
            return new double[] { Decl, Decldot, Incl, Incldot, F, Fdot, H,
                                  Hdot, X, Xdot, Y, Ydot, Z, Zdot };
        }
    }
}
