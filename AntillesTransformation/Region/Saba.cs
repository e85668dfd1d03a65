/*
 * Holds Saba's fixed parameters for the Windward local-grid mapping. Its DP1 values are NaN, so
 * Island takes the rotate-and-scale path using TAU, RK, X0/Y0, RE0/RN0 and the shifts. Two
 * datum-shift triples exist, and UseOldxyz picks which one dx, dy and dz return.
 */
namespace AntillesTransformation.Region
{
    public class Saba : IWindwardIsland
    {
        /// <summary>
        /// Defaults to false. Island copies dx/dy/dz once when it builds this object, so later
        /// changes here do not reach it.
        /// </summary>
        public bool UseOldxyz { get; set; }
        public double TAU { get { return _TAU; } }
        public double RK { get { return _RK; } }
        public double RE0 { get { return _RE0; } }
        public double RN0 { get { return _RN0; } }
        public double X0 { get { return _X0; } }
        public double Y0 { get { return _Y0; } }
        public double CM { get { return _CM; } }
        public double Xshift { get { return _xshift; } }
        public double Yshift { get { return _yshift; } }
        public double DP1N { get { return _DP1N; } }
        public double DP1E { get { return _DP1E; } }
        public double DP1X { get { return _DP1X; } }
        public double DP1Y { get { return _DP1Y; } }

        public double dx { get { if (UseOldxyz) { return _dxO; } else { return _dx; } } }
        public double dy { get { if (UseOldxyz) { return _dyO; } else { return _dy; } } }
        public double dz { get { if (UseOldxyz) { return _dzO; } else { return _dz; } } }

        /// <summary>
        /// TAU is an angle in radians, since Island passes it to Math.Cos and Math.Sin.
        /// </summary>
        private readonly double _TAU = -0.00274009711246992;
        private readonly double _RK = 0.9996;
        /// <summary>
        /// RE0/RN0 and X0/Y0 form the pair of matching origins: local (X0,Y0) lands on UTM
        /// (RE0,RN0) after the shift is applied.
        /// </summary>
        private readonly double _RE0 = 474740.94;
        private readonly double _RN0 = 1949893.13;
        private readonly double _X0 = 474714.78;
        private readonly double _Y0 = 1950111.86;
        private readonly double _CM = -63;
        private readonly double _dx = -85;
        private readonly double _dy = 307;
        private readonly double _dz = 45;

        /// <summary>
        /// The alternative shift triple returned only while UseOldxyz is true.
        /// </summary>
        private readonly double _dxO = -79.3;
        private readonly double _dyO = 294;
        private readonly double _dzO = 35.6;

        /// <summary>
        /// Added to XLR/YLR before rotation in LRtoUTM_IE and subtracted after it in UTM_IEtoLR.
        /// </summary>
        private readonly double _xshift = 469999.91;
        private readonly double _yshift = 1948144.67;

        /// <summary>
        /// All four NaN values make Island test DP1X as NaN and skip the two-point mapping.
        /// </summary>
        private readonly double _DP1E = double.NaN;
        private readonly double _DP1N = double.NaN;
        private readonly double _DP1X = double.NaN;
        private readonly double _DP1Y = double.NaN;
    }
}
