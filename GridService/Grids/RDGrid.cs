namespace GridService.Grids
{
    /// <summary>
    /// RDNAPTRANS 2008 x/y correction grid (RD metres, Xc/Yc): the same grid and bilinear interpolation as Lam72Grid,
    /// which was made from it; the path is set afterwards and the grid may be loaded at once.
    /// </summary>
    public class RDGrid : Lam72Grid
    {
        public RDGrid() : base(string.Empty) { }

        public void SetDataPath(string RDCorrectionPath, bool LoadGrid)
        {
            df_Lam72Correction = RDCorrectionPath;
            // This short-circuits: with LoadGrid false nothing is read and the flag is cleared, so
            // the next Interpolate reads the new path.
            Lam72gridloaded = LoadGrid && LoadGridData();
        }
    }
}
