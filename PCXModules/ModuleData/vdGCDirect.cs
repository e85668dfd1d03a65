/*
 * Holds the data for finding a destination from a start point, an azimuth and a distance, together
 * with the back azimuth at the destination. The source and the destination each have a
 * GeoCoordinate and a DOAzDist. The src properties read and write the source DOAzDist, and the dst
 * properties read and write the destination one. Point arrays use the order longitude, latitude,
 * height. Units are degrees and metres unless InitSrcAziDis or InitDstAziDis swaps in another
 * DOAzDist.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using PCXLibrary;
using PCXUserControls;

namespace PCXModules.ModuleData
{
  public class vdGCDirect
  {
    //---------------------------------------
    //for module 'GeoDesic - Calculation - Direct'
    //---------------------------------------
    
    //--------
    //Source
    //--------
    private bool     _useSelfies;
    private GeoCoordinate SrcCoordinate;
    private DOAzDist srcAZDistInfo;

    private string lineType;

    //-------------
    //Destination
    //-------------
    private GeoCoordinate DstCoordinate;
    private DOAzDist dstAZDistInfo;

    //------------------------------------
    //Constructor
    //------------------------------------
    public vdGCDirect(bool useSelfies)
    {
      _useSelfies          = useSelfies;
      SrcCoordinate        = new GeoCoordinate();
      DstCoordinate        = new GeoCoordinate();
      srcAZDistInfo        = new DOAzDist();
      dstAZDistInfo        = new DOAzDist();
      lineType             = "Geodetic";

      // The units are set before SetSelfies runs, so its NM check sees metres.
      srcAZDistInfo.AzimuthUnit  = azimuthUnit.deg;
      srcAZDistInfo.DistanceUnit = distanceUnit.m;
      dstAZDistInfo.AzimuthUnit  = azimuthUnit.deg;
      dstAZDistInfo.DistanceUnit = distanceUnit.m;

      if (_useSelfies)
        SetSelfies();
    }

    //--------------------------------
    //VMD for Source & Destination 
    //Set some values, etc. 
    //--------------------------------
    public void SetSelfies()
    {
      SrcCoordinate.GeoLat    = 52.95;
      SrcCoordinate.GeoLon    = 4.28;
      SrcCoordinate.GeoHeight = 0.0000;
      SrcCoordinate.GeoDatum  = "WGS84;WGS84;World";

      // The sample has forward azimuth 0 and back azimuth 180, with zero distance and difference;
      // the NM branch writes the same 0 as the line above it.
      srcAZDistInfo.Azimuth   = 0.0000;
      srcAZDistInfo.AzimuthB  = 180.0000;

      srcAZDistInfo.Distance  = 0.0000;
      if (srcAZDistInfo.DistanceUnit == distanceUnit.NM)
        srcAZDistInfo.Distance = 0.0000;
      srcAZDistInfo.Difference = 0.0000;
    }

    public double[] SourcePoint
    {
        set
        {
            // Index 0 is longitude and index 1 latitude, the reverse of the order SetSelfies
            // writes them in; a short array throws IndexOutOfRangeException.
            SrcCoordinate.GeoLon    = value[0];
            SrcCoordinate.GeoLat    = value[1];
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
        get { return SrcCoordinate; }
    }

    public string LineType
    {
        get
        {
            return lineType;
        }
        set
        {
            lineType = value;
        }
    }

    public double[] DestinationPoint
    {
        set
        {
            DstCoordinate.GeoLon = value[0];
            DstCoordinate.GeoLat = value[1];
            DstCoordinate.GeoHeight = value[2];
        }
        get
        {
            return new double[3] { DstCoordinate.GeoLon, DstCoordinate.GeoLat, DstCoordinate.GeoHeight };
        }
    }

    public void DestinationPointClean()
    {
        // NaN marks a missing result and must be tested with double.IsNaN; GeoDatum is kept.
        DstCoordinate.GeoLon = double.NaN;
        DstCoordinate.GeoLat = double.NaN;
        DstCoordinate.GeoHeight = double.NaN;
    }

    public object DestinationPointObject
    {
        set
        {
            // Replaces the whole destination, datum included, and anything that is not a
            // GeoCoordinate throws InvalidCastException.
            DstCoordinate = (GeoCoordinate)value;
        }
        get { return DstCoordinate; }
    }

    public string SourceDatum
    {
      set { SrcCoordinate.GeoDatum = value; }
      get { return SrcCoordinate.GeoDatum; }
    }

    public string DestinationDatum
    {
      set { DstCoordinate.GeoDatum = value; }
      get { return DstCoordinate.GeoDatum; }
    }

    public void InitSrcAziDis(DOAzDist dad)
    {
      // Replaces the whole source DOAzDist, including the units set in the constructor. From then
      // on srcAzimuth, srcAzimuthUnit, srcDistance and srcDistanceUnit read and write dad.
      srcAZDistInfo = dad;
    }

    public void InitDstAziDis(DOAzDist dad)
    {
      // Does the same for the destination, so dstBAzimuth and dstAzimuthUnit then use dad.
      dstAZDistInfo = dad;
    }

    //-------------------------------------
    //DOAzDist info of Source: Az & Distance
    //-------------------------------------
    public double srcAzimuth
    {
        set { srcAZDistInfo.Azimuth = value; }
        get { return srcAZDistInfo.Azimuth; }
    }

    public azimuthUnit srcAzimuthUnit
    {
        set { srcAZDistInfo.AzimuthUnit = value; }
        get { return srcAZDistInfo.AzimuthUnit; }
    }

    public double srcDistance
    {
        set { srcAZDistInfo.Distance = value; }
        get { return srcAZDistInfo.Distance; }
    }

    public distanceUnit srcDistanceUnit
    {
      set { srcAZDistInfo.DistanceUnit = value; }
      get { return srcAZDistInfo.DistanceUnit; }
    }

    //----------------------------------------
    //Back Az of Destination
    //----------------------------------------
    public double dstBAzimuth
    {
        // Reads and writes AzimuthB on the destination info, whereas srcAzimuth uses Azimuth on
        // the source info.
        set { dstAZDistInfo.AzimuthB = value; }
        get { return dstAZDistInfo.AzimuthB; }
    }

    public azimuthUnit dstAzimuthUnit
    {
        set { dstAZDistInfo.AzimuthUnit = value; }
        get { return dstAZDistInfo.AzimuthUnit; }
    }
  }

}
