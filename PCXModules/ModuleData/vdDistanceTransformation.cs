/*
 * Holds the data for a transformation between two geographic coordinates: a source point, a
 * destination point with their datums, and an azimuth and distance record. A caller writes the
 * source and reads or clears the destination. Azimuth, back azimuth, distance, their units and a
 * difference are all read and written straight through to the DOAzDist held in AzDistInfo.
 */
using PCXLibrary;
using PCXUserControls;
using PCXDataLayer;
using FeatureXML;

namespace PCXModules.ModuleData
{
  public class vdDatumTransformation
  {
    private GeoCoordinate SrcCoordinate;
    private GeoCoordinate DstCoordinate;
    private DOAzDist AzDistInfo;

    /// <summary>
    /// Creates both points and the DOAzDist before SetSelfies writes into the source point. Without
    /// useSelfies, the values are whatever their constructors give.
    /// </summary>
    public vdDatumTransformation(bool useSelfies)
    {
      SrcCoordinate = new GeoCoordinate();
      DstCoordinate = new GeoCoordinate();
      AzDistInfo = new DOAzDist();

      if (useSelfies)
      {
        SetSelfies();
      }
    }

    public void SetSelfies()
    {
      SrcCoordinate.GeoLat = 52.95; // 52.95
      SrcCoordinate.GeoLon = 4.28; // 4.28
      SrcCoordinate.GeoHeight = 0.0; // 0.0
      SrcCoordinate.GeoDatum = "WGS84;WGS84;World";
    }

    /// <summary>
    /// Longitude comes first, then latitude, then height. The getter returns a new array; the
    /// setter reads only indexes 0 to 2, throws on a shorter array and keeps GeoDatum.
    /// </summary>
    public double[] SourcePoint
    {
      get { return (new double[] { SrcCoordinate.GeoLon, SrcCoordinate.GeoLat, SrcCoordinate.GeoHeight }); }
      set
      {
        SrcCoordinate.GeoLon = value[0];
        SrcCoordinate.GeoLat = value[1];
        SrcCoordinate.GeoHeight = value[2];
      }
    }

    /// <summary>
    /// Returns the stored instance, so edits made through it change this object; the setter casts
    /// the value and replaces the instance.
    /// </summary>
    public object SourcePointObject
    {
      get { return (SrcCoordinate); }
      set
      {
        SrcCoordinate = (GeoCoordinate)value;
      }
    }

    public double[] DestinationPoint
    {
      get { return (new double[] { DstCoordinate.GeoLon, DstCoordinate.GeoLat, DstCoordinate.GeoHeight }); }
      set
      {
        DstCoordinate.GeoLon = value[0];
        DstCoordinate.GeoLat = value[1];
        DstCoordinate.GeoHeight = value[2];
      }
    }

    /// <summary>
    /// NaN in all three values marks the destination as empty; the datum is kept.
    /// </summary>
    public void DestinationPointClean()
    {
      DstCoordinate.GeoLon = double.NaN;
      DstCoordinate.GeoLat = double.NaN;
      DstCoordinate.GeoHeight = double.NaN;
    }

    public object DestinationPointObject
    {
      get { return (DstCoordinate); }
      set
      {
        DstCoordinate = (GeoCoordinate)value;
      }
    }

    public string SourceDatum
    {
      get { return (SrcCoordinate.GeoDatum); }
      set
      {
        SrcCoordinate.GeoDatum = value;
      }
    }

    public string DestinationDatum
    {
      get { return (DstCoordinate.GeoDatum); }
      set
      {
        DstCoordinate.GeoDatum = value;
      }
    }

    /// <summary>
    /// Each of these properties reads and writes the matching member of AzDistInfo directly, with
    /// no unit conversion done here.
    /// </summary>
    public double Azimuth
    {
      get { return (AzDistInfo.Azimuth); }
      set { AzDistInfo.Azimuth = value; }
    }

    public double BAzimuth
    {
      get { return (AzDistInfo.AzimuthB); }
      set { AzDistInfo.AzimuthB = value; }
    }

    public azimuthUnit AzimuthUnit
    {
      get { return (AzDistInfo.AzimuthUnit); }
      set { AzDistInfo.AzimuthUnit = value; }
    }

    public double Distance
    {
      get { return (AzDistInfo.Distance); }
      set { AzDistInfo.Distance = value; }
    }

    public distanceUnit DistanceUnit
    {
      get { return (AzDistInfo.DistanceUnit); }
      set { AzDistInfo.DistanceUnit = value; }
    }

    public double Difference
    {
      get { return (AzDistInfo.Difference); }
      set { AzDistInfo.Difference = value; }
    }

  }
}
