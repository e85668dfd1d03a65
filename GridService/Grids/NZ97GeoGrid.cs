namespace GridService.Grids
{
    /// <summary>
    /// NZ97 separation grid (degrees; Gc, Ec, Sc): the layout and lookup of LAT2018GESGrid, [0] the separation, [3] the flag;
    /// the path is set with the option to load the grid at once.
    /// </summary>
    public class NZ97GeoGrid : LAT2018GESGrid
    {
        /// <summary>
        /// With LoadGrid false the loaded flag keeps its value, so a grid already read stays in use
        /// after the path changes.
        /// </summary>
        public void SetDataPath(string NZ97Path, bool LoadGrid)
        {
            SetDataPath(NZ97Path);
            if (LoadGrid)
                gridloaded = LoadGridData();
        }
    }
}
