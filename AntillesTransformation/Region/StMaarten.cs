/*
 * Holds Sint Maarten's fixed parameters for the Windward local-grid mapping. DP1X is set, so
 * Island uses the two-point similarity transform built from origin X0/Y0 ↔ RE0/RN0 and point
 * DP1X/DP1Y ↔ DP1E/DP1N. TAU and the shifts are NaN and are not read on that path.
 */
using System;

namespace AntillesTransformation.Region
{
    public class StMaarten : IWindwardIsland
    {
        /// <summary>
        /// It has no initializer, so it keeps the double default 0, and Y0 returns 0.
        /// </summary>
        private readonly double _Y0;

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
        public double DP1E { get { return _dp1E; } }
        public double DP1N { get { return _dp1N; } }
        public double DP1X { get { return _dp1X; } }
        public double DP1Y { get { return _dp1Y; } }

        /// <summary>
        /// As in Saba, UseOldxyz chooses the shift triple at the moment of reading.
        /// </summary>
        public double dx { get { if (UseOldxyz) { return _dxO; } else { return _dx; } } }
        public double dy { get { if (UseOldxyz) { return _dyO; } else { return _dy; } } }
        public double dz { get { if (UseOldxyz) { return _dzO; } else { return _dz; } } }

        /// <summary>
        /// The two-point path never reads TAU, so NaN has no effect there.
        /// </summary>
        private readonly double _TAU = Double.NaN;
        private readonly double _RK = 0.9996;
        /// <summary>
        /// For example, the local offset of DP1 from the origin is (4598.47, 3999.18) and its UTM
        /// offset is (4596.36, 3994.07). These give K ≈ 0.9992 and T ≈ -0.0004 in LRtoUTM_IE.
        /// </summary>
        private readonly double _RE0 = 492000;
        private readonly double _RN0 = 1990500;
        private readonly double _X0 = 8000;
        private readonly double _CM = -63;
        private readonly double _dx = -86.027;
        private readonly double _dy = 309.111;
        private readonly double _dz = 44.529;

        private readonly double _dxO = -79.3;
        private readonly double _dyO = 294;
        private readonly double _dzO = 35.6;

        /// <summary>
        /// The shifts are used only on the rotation path, which this island does not take.
        /// </summary>
        private readonly double _xshift = Double.NaN;
        private readonly double _yshift = Double.NaN;

        /// <summary>
        /// Real values here make Island's DP1X NaN test fail, which selects the two-point mapping.
        /// </summary>
        private readonly double _dp1E = 496596.36;
        private readonly double _dp1N = 1994494.07;
        private readonly double _dp1X = 12598.47;
        private readonly double _dp1Y = 3999.18;
    }
}
