namespace PCXUserControls
{
    /// <summary>
    /// Geoid and astronomy values of a point: geoid undulation N and height H (m),
    /// deflection of the vertical (total, latitude, longitude) and Laplace azimuth difference (arc sec.)
    /// </summary>
    public class AstronomyParameters
    {
        public double N { get; set; }
        public double H { get; set; }
        public double DefTot { get; set; }
        public double DefLat { get; set; }
        public double DefLon { get; set; }
        public double DifAzi { get; set; }

        /// <summary>
        /// NaN marks a value not yet given. NaN never equals anything, itself included, so test it
        /// with double.IsNaN.
        /// </summary>
        public AstronomyParameters()
        {
            N = double.NaN;
            H = double.NaN;
            DefTot = double.NaN;
            DefLat = double.NaN;
            DefLon = double.NaN;
            DifAzi = double.NaN;
        }
    }
}
