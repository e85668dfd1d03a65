/*
 * Names the six island regions, with nop as the zero value for an unrecognised region. IIsland is
 * the mutable set of coordinates for one point: local grid, Intersecta UTM and geographic, WGS84
 * UTM and geographic, and heights. Island implements it and its conversion methods read one group
 * of these properties and write another. ILeewardIsland and IWindwardIsland are read-only
 * parameter sets for the two local-grid schemes that Island applies.
 */
namespace AntillesTransformation.Region
{
    public enum RegionName
    {
        /// <summary>
        /// Island.RegioEnum returns nop when the region text matches no island, and leaves both
        /// parameter objects null.
        /// </summary>
        nop = 0,
        Aruba,
        Bonaire,
        Curacao,
        Saba,
        stmaarten,
        steustatius
    }

    public interface IIsland
    {
        RegionName Regio { get; }

        double CM { get; set; }
        double RE { get; set; }
        double RN { get; set; }
        double dx { get; set; }
        double dy { get; set; }
        double dz { get; set; }

        double XIE { get; set; }
        double YIE { get; set; }

        double XWGS { get; set; }
        double YWGS { get; set; }

        double XLR { get; set; }
        double YLR { get; set; }
        double ZLR { get; set; }

        /// <summary>
        /// Geoid hoogte
        /// </summary>
        double GEON { get; set; }

        /// <summary>
        /// Hoogte ellipsoïde 
        /// </summary>
        double hell { get; set; }

        /// <summary>
        /// Breedte WGS84
        /// </summary>
        double LATwgs { get; set; }
        /// <summary>
        /// Lengte WGS84
        /// </summary>
        double LONwgs { get; set; }

        /// <summary>
        /// ZWGS gaat naar de Ellipsoide
        /// </summary>
        double ZWGS { get; set; }

        /// <summary>
        /// Breedte in ellipsoïde coordinaten
        /// </summary>
        double LATie { get; set; }
        /// <summary>
        /// Lengte in Ellipsoide coordinaten
        /// </summary>
        double LONie { get; set; }
        double ZIE { get; set; }

        double hoogte { get; set; }
    }

    /// <summary>
    /// Parameters of the polar mapping Island uses: a first-order term (R1K0, Q1) and a
    /// second-order term (R2K2, Q2) about local origin XP0/YP0, offset by DE0/DN0.
    /// </summary>
    public interface ILeewardIsland
    {
        double Q1 { get; }
        double Q2 { get; }
        double R1K0 { get; }
        double R2K2 { get; }
        double DE0 { get; }
        double DN0 { get; }
        double XP0 { get; }
        double YP0 { get; }

        double CM { get; }

        double dx { get; }
        double dy { get; }
        double dz { get; }
    }

    /// <summary>
    /// Parameters of the Windward local-grid mapping. When DP1X is NaN, Island rotates by TAU and
    /// scales by RK. Otherwise it builds the mapping from origin X0/Y0 (RE0/RN0) and the second
    /// point DP1X/DP1Y (DP1E/DP1N).
    /// </summary>
    public interface IWindwardIsland
    {
        double TAU { get; }
        double RK { get; }
        double RE0 { get; }
        double RN0 { get; }
        double X0 { get; }
        double Y0 { get; }
        double CM { get; }
        double Xshift { get; }
        double Yshift { get; }

        double dx { get; }
        double dy { get; }
        double dz { get; }

        /// <summary>
        /// Leave these NaN to select the rotation scheme. If DP1X is set, DP1Y, DP1E and DP1N must
        /// be set too.
        /// </summary>
        double DP1E { get; }
        double DP1N { get; }
        double DP1X { get; }
        double DP1Y { get; }
    }
}
