namespace GridService.Grids
{
    /// <summary>
    /// RK88 height grid on UTM metres (Zc): the layout and lookup of LAT2018Grid.
    /// </summary>
    public class RK88Grid : LAT2018Grid
    {
    }
}
