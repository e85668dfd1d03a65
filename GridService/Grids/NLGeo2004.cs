namespace GridService.Grids
{
    /// <summary>
    /// NLGEO2004 geoid grid (degrees, Zc): read and interpolated as its successor RD2018NAP_Var1 (NLGEO2018).
    /// </summary>
    public class NLGeo2004 : RD2018NAP_Var1
    {
    }
}
