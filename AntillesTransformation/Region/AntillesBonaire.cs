namespace AntillesTransformation.Region
{
    /// <summary>
    /// Bonaire contains the constants for Bonaire. All Leward Antilles contain
    /// the same system.
    /// </summary>
    public class Bonaire : ILeewardIsland
    {
        /// <summary>
        /// False by default, so dx, dy and dz give the current set. True switches only these three
        /// to the OLD values, and the projection constants stay the same.
        /// </summary>
        public bool UseOldxyz { get; set; }
        /// <summary>
        /// 0.9996 is the standard UTM scale factor on the central meridian.
        /// </summary>
        private readonly double _R1K0 = 0.9996;        //!< general gauss UTM factor
        private readonly double _R2K2 = 1.006464803e-9; //!< sphere-ellipsoid  parameter gauss
        private readonly double _Q1 = -0.00275495371460077;              //!< gauss Q1 factor (Q[1])
        private readonly double _Q2 = 4.70825656258471;        //!< (Q[2])
        private readonly double _DN0 = 1346469.725;       //!< gauss y0 offset
        private readonly double _DE0 = 540696.464;        //!< gauss x0 offset
        private readonly double _XP0 = -17712.784;         //!< basis correction parameter Bonaire
        private readonly double _YP0 = 21008.53;         //!< basis correction parameter Bonaire
        /// <summary>
        /// CM is -69.0 on all three islands, while the offsets and gauss factors differ per island.
        /// </summary>
        private readonly double _CM = -69.0;             //!< basis correction parameter Bonaire
        /// <summary>
        /// The current shifts here equal Aruba's values, while Curacao has its own.
        /// </summary>
        private readonly double _dx = -266.817;          //!< transformation parameter  dx
        private readonly double _dy = 113.639;           //!< transformation parameter  dy
        private readonly double _dz = -360.441;          //!< transformation parameter  dz
        private readonly double _dxO = -288.0;          //!< transformation parameter  dx OLD
        private readonly double _dyO = 175.0;          //!< transformation parameter  dy OLD
        private readonly double _dzO = -376.0;          //!< transformation parameter  dz OLD
        public double R1K0 { get { return _R1K0; } }
        public double R2K2 { get { return _R2K2; } }
        public double DE0 { get { return _DE0; } }
        public double DN0 { get { return _DN0; } }
        public double XP0 { get { return _XP0; } }
        public double YP0 { get { return _YP0; } }
        public double CM { get { return _CM; } }
        public double Q1 { get { return _Q1; } }
        public double Q2 { get { return _Q2; } }
        public double dx { get { if (UseOldxyz) return _dxO; else return _dx; } }
        public double dy { get { if (UseOldxyz) return _dyO; else return _dy; } }
        public double dz { get { if (UseOldxyz)return _dzO; else return _dz; } }
    }
}
