/*
 * Holds the data for a transformation between two Earth-centred Cartesian reference frames. Each
 * side has a point with X, Y, Z and velocities vX, vY, vZ, a frame name and an epoch. The
 * constructor fills one list of seven frame names, used for both sides, and picks the first as
 * source frame and the second as destination frame. Each side's frame and epoch can be read back
 * as a small CRSecef XML string.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using PCXLibrary;
using PCXUserControls;
using PCXDataLayer;
using FeatureXML;


namespace PCXModules.ModuleData
{
  public class vdECEFECEFTransformation
  {
    private ECEFCoordinate SrcECEFPoint;
    private ECEFCoordinate DstECEFPoint;

    /// <summary>
    /// Both points must exist before the frame properties are set, because SourceECEFFrame and
    /// DestinationECEFFrame write into them. Both frame-list properties receive the same List
    /// instance, so adding to one changes the other. The defaults are source ITRF2000, destination
    /// ITRF2005 and both epochs 0.
    /// </summary>
    public vdECEFECEFTransformation(bool useSelfies)
    {
      SrcECEFPoint = new ECEFCoordinate();
      DstECEFPoint = new ECEFCoordinate();
      List<string> ecefframes = new List<string>();
      ecefframes.Add("ITRF2000");
      ecefframes.Add("ITRF2005");
      ecefframes.Add("ITRF2008");
      ecefframes.Add("ITRF2014");
      ecefframes.Add("ETRF2000");
      ecefframes.Add("ETRF2005");
      ecefframes.Add("ETRF2014");
      SourceECEFFrames = ecefframes;
      DestinationECEFFrames = ecefframes;
      SourceECEFFrame = ecefframes[0];
      DestinationECEFFrame = ecefframes[1];
      if (useSelfies)
      {
        SetSelfies();
      }
    }

    /// <summary>
    /// Sets a sample position and velocity on the source point only; its frame and epoch stay as
    /// they were.
    /// </summary>
    public void SetSelfies()
    {
      SrcECEFPoint.X = 3840382.272;
      SrcECEFPoint.Y = 287411.704;
      SrcECEFPoint.Z = 5067192.892;
      SrcECEFPoint.vX = -0.01361;
      SrcECEFPoint.vY = 0.01676;
      SrcECEFPoint.vZ = 0.01044;
    }

    public string SourceECEFFrame
    {
      get { return (SrcECEFPoint.XYZFrame); }
      set
      {
        SrcECEFPoint.XYZFrame = value;
      }
    }

    /// <summary>
    /// Items run in the order X, Y, Z, vX, vY, vZ. The setter writes only when the array has
    /// exactly six items; any other length is ignored without an error, and null throws
    /// NullReferenceException.
    /// </summary>
    public double[] SourceECEFPoint
    {
      get { return (new double[] { SrcECEFPoint.X, SrcECEFPoint.Y, SrcECEFPoint.Z, SrcECEFPoint.vX, SrcECEFPoint.vY, SrcECEFPoint.vZ }); }
      set
      {
        if (value.Length == 6)
        {
          SrcECEFPoint.X = value[0];
          SrcECEFPoint.Y = value[1];
          SrcECEFPoint.Z = value[2];
          SrcECEFPoint.vX = value[3];
          SrcECEFPoint.vY = value[4];
          SrcECEFPoint.vZ = value[5];
        }
      }
    }

    public object SourceECEFPointObject
    {
      get { return (SrcECEFPoint); }
      set
      {
        SrcECEFPoint = (ECEFCoordinate)value;
      }
    }

    public double SourceEpoch { get; set; }

    /// <summary>
    /// Invariant culture keeps the epoch's decimal point a dot. With frame ITRF2000 and epoch 0
    /// this gives
    /// &lt;CRSecef&gt;&lt;frame&gt;ITRF2000&lt;/frame&gt;&lt;epoch&gt;0&lt;/epoch&gt;&lt;/CRSecef&gt;.
    /// </summary>
    public string SourceFE
    {
      get { return (string.Format(System.Globalization.CultureInfo.InvariantCulture, @"<CRSecef><frame>{0}</frame><epoch>{1}</epoch></CRSecef>", SrcECEFPoint.XYZFrame, SourceEpoch)); }
    }

    public List<string> SourceECEFFrames { get; set; }

    public string DestinationECEFFrame
    {
      get { return (DstECEFPoint.XYZFrame); }
      set
      {
        DstECEFPoint.XYZFrame = value;
      }
    }

    /// <summary>
    /// Same six-item order and exact-length rule as SourceECEFPoint.
    /// </summary>
    public double[] DestinationECEFPoint
    {
      get { return (new double[] { DstECEFPoint.X, DstECEFPoint.Y, DstECEFPoint.Z, DstECEFPoint.vX, DstECEFPoint.vY, DstECEFPoint.vZ }); }
      set
      {
        if (value.Length == 6)
        {
          DstECEFPoint.X = value[0];
          DstECEFPoint.Y = value[1];
          DstECEFPoint.Z = value[2];
          DstECEFPoint.vX = value[3];
          DstECEFPoint.vY = value[4];
          DstECEFPoint.vZ = value[5];
        }
      }
    }

    /// <summary>
    /// Position goes to NaN to mark no result, but the velocities go to 0.0, not NaN; the frame is
    /// kept.
    /// </summary>
    public void DestinationECEFPointClean()
    {
      DstECEFPoint.X = double.NaN;
      DstECEFPoint.Y = double.NaN;
      DstECEFPoint.Z = double.NaN;
      DstECEFPoint.vX = 0.0;
      DstECEFPoint.vY = 0.0;
      DstECEFPoint.vZ = 0.0;
    }

    public object DestinationECEFPointObject
    {
      get { return (DstECEFPoint); }
      set
      {
        DstECEFPoint = (ECEFCoordinate)value;
      }
    }

    /// <summary>
    /// Starts at 0.0 until set, and DestinationFE reads it.
    /// </summary>
    public double DestinationEpoch { get; set; }

    /// <summary>
    /// Same format as SourceFE, built from the destination frame and DestinationEpoch.
    /// </summary>
    public string DestinationFE
    {
      get { return (string.Format(System.Globalization.CultureInfo.InvariantCulture, @"<CRSecef><frame>{0}</frame><epoch>{1}</epoch></CRSecef>", DstECEFPoint.XYZFrame, DestinationEpoch)); }
    }

    public List<string> DestinationECEFFrames { get; set; }
  }
}
