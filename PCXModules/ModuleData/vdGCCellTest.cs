/*
 * Holds one source point with its datum, plus a PCXLibrary.Service reference that is stored and
 * returned through PolygonService without being used here. The point is read and written either as
 * a longitude, latitude, height array or as the whole GeoCoordinate object.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

using PCXUserControls;

using PCXLibrary;

namespace PCXModules.ModuleData
{
  public class vdGCCellTest
  {
    private GeoCoordinate SrcCoordinate;
    private PCXLibrary.Service polyService;

    //------------------------------------
    //Constructor
    //------------------------------------
    public vdGCCellTest(bool useSelfies)
    {
      SrcCoordinate = new GeoCoordinate();

      if (useSelfies)
        SetSelfies();
    }

    //--------------------------------
    //VMD for Source
    //Set some values, etc. 
    //--------------------------------
    public void SetSelfies()
    {
      SrcCoordinate.GeoLat = 52.95;
      SrcCoordinate.GeoLon = 4.28;
      SrcCoordinate.GeoHeight = 0.0000;
      SrcCoordinate.GeoDatum = "WGS84;WGS84;World";
    }

    public double[] SourcePoint
    {
      set
      {
        // Longitude comes first, and an array with fewer than three elements throws
        // IndexOutOfRangeException.
        SrcCoordinate.GeoLon = value[0];
        SrcCoordinate.GeoLat = value[1];
        SrcCoordinate.GeoHeight = value[2];
      }
      get
      {
        return new double[3] { SrcCoordinate.GeoLon, SrcCoordinate.GeoLat, SrcCoordinate.GeoHeight };
      }
    }

    public object SourcePointObject
    {
      set { SrcCoordinate = (GeoCoordinate)value; }
      // Returns the stored field itself rather than a CopyCoord() result.
      get { return SrcCoordinate; }
    }

    public Service PolygonService
    {
      set { polyService = value; }
      get { return polyService; }
    }

    public string SourceDatum
    {
      set { SrcCoordinate.GeoDatum = value; }
      get { return SrcCoordinate.GeoDatum; }
    }
  }

}
