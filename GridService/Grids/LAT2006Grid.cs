namespace GridService.Grids
{
  /// <summary>
  /// LAT 2006 grid: the same layout (Zc) and lookup as LAT2018Grid.
  /// </summary>
  public class LAT2006Grid : LAT2018Grid
  {
  }
}
