/*
 * Keeps the input and output points, a distance and the parameter sets of four chart projections
 * (gnomonic, Lambert, Mercator, stereographic) in one object that a caller fills, reads back and
 * clears. The constructor creates every point and the McSf record, sets the McSf values to NaN,
 * loads default parameters for each projection and, on request, sample source points. Each
 * projection's parameters can be read three ways: as a Proj4params XML element, as an array of
 * "key, value" strings with a dot decimal separator, or as a three-number array for McSf. Getters
 * that return double[] build a new array on each call, while the Object and Parameters properties
 * hand out the stored instance itself.
 */
using System;
using System.Xml.Linq;
using PCXLibrary;
using PCXUserControls;
using PCXDataLayer;
using FeatureXML;

namespace PCXModules.ModuleData
{
  public class vdChartProjection
  {
    /// <summary>
    /// First source point, exposed as [lon, lat, height] through SourceGeoPoint; SetSelfies gives
    /// it sample values.
    /// </summary>
    private GeoCoordinate SrcGeoPoint;
    /// <summary>
    /// Second source point, held next to SrcGeoPoint so that two source positions are kept at once.
    /// </summary>
    private GeoCoordinate SrcGeoPointB;
    private GeoCoordinate DstGeoPoint;
    /// <summary>
    /// Starts as NaN, the same marker DistanceClean writes back, so DistanceAB reads NaN until a
    /// value is set.
    /// </summary>
    private double ABDistance = double.NaN;
    /// <summary>
    /// These four projection parameter sets are filled with defaults in the constructor; the
    /// ParamsFor methods read them through the public properties, so replacing one changes all
    /// later output.
    /// </summary>
    private GnomonicDO GnomonicProjectionInfo;
    private LambertDO LambertProjectionInfo;
    private MercatorDO MercatorProjectionInfo;
    private StereographicDO StereographicProjectionInfo;
    private XYZCoordinate SrcXYZPoint;
    private XYZCoordinate DstXYZPoint;
    /// <summary>
    /// Holds the Mc and Sf values; it must exist before McSfValuesClean runs, because that method
    /// writes into it rather than creating it.
    /// </summary>
    private MCSFPanelDO MCSFInfo;

    /// <summary>
    /// Order matters here: the points and MCSFInfo are created first because McSfValuesClean and
    /// SetSelfies write into them. With useSelfies false, the source points keep whatever
    /// GeoCoordinate's constructor gives them.
    /// </summary>
    public vdChartProjection(bool useSelfies)
    {
      SrcGeoPoint = new GeoCoordinate();
      SrcGeoPointB = new GeoCoordinate();
      DstGeoPoint = new GeoCoordinate();
      SrcXYZPoint = new XYZCoordinate();
      DstXYZPoint = new XYZCoordinate();
      MCSFInfo = new MCSFPanelDO();

      McSfValuesClean();
      GnomonicProjectionInfo = DefaultGnomonicDO(); 
      LambertProjectionInfo = DefaultLambertDO();  
      MercatorProjectionInfo = DefaultMercatorDO(); 
      StereographicProjectionInfo = DefaultStereographicDO(); 

      if (useSelfies)
      {
        SetSelfies();
      }
    }

    /// <summary>
    /// Overwrites both source geographic points and the source XYZ point with sample values and
    /// datums. DstGeoPoint, DstXYZPoint, the distance and the projection parameters are left as
    /// they are. Each datum string holds three parts separated by semicolons.
    /// </summary>
    public void SetSelfies()
    {
      SrcGeoPoint.GeoLat = 52.950000000; // 52.95
      SrcGeoPoint.GeoLon = 4.280000000; // 4.28
      SrcGeoPoint.GeoHeight = 0.0; // 0.0
      SrcGeoPoint.GeoDatum = "WGS84;WGS84;World";
      SrcGeoPointB.GeoLat = 52.383333333; // 52 23'00.0"N
      SrcGeoPointB.GeoLon = 4.575000000; // 4 34'30.0"E
      SrcGeoPointB.GeoHeight = 0.0; // 0.0
      SrcGeoPointB.GeoDatum = "WGS84;WGS84;World";
      SrcXYZPoint.X = 0.0;
      SrcXYZPoint.Y = 0.0;
      SrcXYZPoint.Z = 0.0;
      SrcXYZPoint.XYZDatum = "ETRS89;ETRS89;Europe";
    }


    /// <summary>
    /// Longitude comes first, then latitude, then height. Writing into the returned array leaves
    /// the point unchanged. The setter reads only indexes 0 to 2, so a shorter array throws
    /// IndexOutOfRangeException and extra items are ignored. GeoDatum is kept.
    /// </summary>
    public double[] SourceGeoPoint
    {
      get { return (new double[] { SrcGeoPoint.GeoLon, SrcGeoPoint.GeoLat, SrcGeoPoint.GeoHeight }); }
      set
      {
        SrcGeoPoint.GeoLon = value[0];
        SrcGeoPoint.GeoLat = value[1];
        SrcGeoPoint.GeoHeight = value[2];
      }
    }

    /// <summary>
    /// Returns the stored GeoCoordinate itself, so edits made through it change this object. The
    /// setter swaps in a new instance, and SourceGeoPoint and SourceGeoDatum then read that one. A
    /// value of another type throws InvalidCastException; null passes the cast but makes later
    /// reads throw.
    /// </summary>
    public object SourceGeoPointObject
    {
      get { return (SrcGeoPoint); }
      set
      {
        SrcGeoPoint = (GeoCoordinate)value;
      }
    }

    public string SourceGeoDatum
    {
      get { return (SrcGeoPoint.GeoDatum); }
      set
      {
        SrcGeoPoint.GeoDatum = value;
      }
    }


    /// <summary>
    /// Same layout and rules as SourceGeoPoint, for the second source point.
    /// </summary>
    public double[] SourceGeoPointB
    {
      get { return (new double[] { SrcGeoPointB.GeoLon, SrcGeoPointB.GeoLat, SrcGeoPointB.GeoHeight }); }
      set
      {
        SrcGeoPointB.GeoLon = value[0];
        SrcGeoPointB.GeoLat = value[1];
        SrcGeoPointB.GeoHeight = value[2];
      }
    }

    public object SourceGeoPointBObject
    {
      get { return (SrcGeoPointB); }
      set
      {
        SrcGeoPointB = (GeoCoordinate)value;
      }
    }

    public string SourceGeoBDatum
    {
      get { return (SrcGeoPointB.GeoDatum); }
      set
      {
        SrcGeoPointB.GeoDatum = value;
      }
    }


    /// <summary>
    /// Same [lon, lat, height] layout and rules as SourceGeoPoint, for the result point.
    /// </summary>
    public double[] DestinationGeoPoint
    {
      get { return (new double[] { DstGeoPoint.GeoLon, DstGeoPoint.GeoLat, DstGeoPoint.GeoHeight }); }
      set
      {
        DstGeoPoint.GeoLon = value[0];
        DstGeoPoint.GeoLat = value[1];
        DstGeoPoint.GeoHeight = value[2];
      }
    }

    /// <summary>
    /// Marks the result as absent by writing NaN into all three values; GeoDatum is kept, so the
    /// chosen target datum survives.
    /// </summary>
    public void DestinationGeoPointClean()
    {
      DstGeoPoint.GeoLon = double.NaN;
      DstGeoPoint.GeoLat = double.NaN;
      DstGeoPoint.GeoHeight = double.NaN;
    }

    public object DestinationGeoPointObject
    {
      get { return (DstGeoPoint); }
      set
      {
        DstGeoPoint = (GeoCoordinate)value;
      }
    }

    public string DestinationGeoDatum
    {
      get { return (DstGeoPoint.GeoDatum); }
      set
      {
        DstGeoPoint.GeoDatum = value;
      }
    }

    /// <summary>
    /// Exposes the source XYZ point as [X, Y, Z], with the same copying and length rules as
    /// SourceGeoPoint; XYZDatum is kept.
    /// </summary>
    public double[] SourceXYZPoint
    {
      get { return (new double[] { SrcXYZPoint.X, SrcXYZPoint.Y, SrcXYZPoint.Z }); }
      set
      {
        SrcXYZPoint.X = value[0];
        SrcXYZPoint.Y = value[1];
        SrcXYZPoint.Z = value[2];
      }
    }

    public object SourceXYZPointObject
    {
      get { return (SrcXYZPoint); }
      set
      {
        SrcXYZPoint = (XYZCoordinate)value;
      }
    }

    public string SourceXYZDatum
    {
      get { return (SrcXYZPoint.XYZDatum); }
      set
      {
        SrcXYZPoint.XYZDatum = value;
      }
    }

    /// <summary>
    /// Result XYZ point as [X, Y, Z], with the same rules as SourceXYZPoint.
    /// </summary>
    public double[] DestinationXYZPoint
    {
      get { return (new double[] { DstXYZPoint.X, DstXYZPoint.Y, DstXYZPoint.Z }); }
      set
      {
        DstXYZPoint.X = value[0];
        DstXYZPoint.Y = value[1];
        DstXYZPoint.Z = value[2];
      }
    }

    /// <summary>
    /// Writes NaN into X, Y and Z and leaves XYZDatum as it is.
    /// </summary>
    public void DestinationXYZPointClean()
    {
      DstXYZPoint.X = double.NaN;
      DstXYZPoint.Y = double.NaN;
      DstXYZPoint.Z = double.NaN;
    }

    public object DestinationXYZPointObject
    {
      get { return (DstXYZPoint); }
      set
      {
        DstXYZPoint = (XYZCoordinate)value;
      }
    }

    public string DestinationXYZDatum
    {
      get { return (DstXYZPoint.XYZDatum); }
      set
      {
        DstXYZPoint.XYZDatum = value;
      }
    }

    /// <summary>
    /// Plain store with no range check; DistanceClean puts NaN back.
    /// </summary>
    public double DistanceAB
    {
      get { return (ABDistance); }
      set { ABDistance = value; }
    }
    public void DistanceClean()
    {
      ABDistance = double.NaN;
    }

    /// <summary>
    /// Each of these four properties returns the stored parameter object itself, so a caller can
    /// change single fields and the next ParamsFor call emits them. Setting null makes those calls
    /// throw NullReferenceException.
    /// </summary>
    public GnomonicDO GnomonicParameters
    {
      get { return (GnomonicProjectionInfo); }
      set { GnomonicProjectionInfo = value; }
    }

    public LambertDO LambertParameters
    {
      get { return (LambertProjectionInfo); }
      set { LambertProjectionInfo = value; }
    }

    public MercatorDO MercatorParameters
    {
      get { return (MercatorProjectionInfo); }
      set { MercatorProjectionInfo = value; }
    }

    public StereographicDO StereographicParameters
    {
      get { return (StereographicProjectionInfo); }
      set { StereographicProjectionInfo = value; }
    }

    /// <summary>
    /// Builds a Proj4params element with lat_0, lon_0, x_0, y_0, to_meter and units, in that order.
    /// XElement writes each double in invariant form, so the defaults give lat_0 51, lon_0 3, x_0
    /// and y_0 0 and to_meter 1. units is always m.
    /// </summary>
    public XElement GnomonicProjectionParamsForCRS()
    {
      XElement proj4params = new XElement("Proj4params");
      XElement latelement = new XElement("lat_0", GnomonicParameters.Origin.GeoLat);
      proj4params.Add(latelement);
      XElement lonelement = new XElement("lon_0", GnomonicParameters.Origin.GeoLon);
      proj4params.Add(lonelement);
      XElement xelement = new XElement("x_0", GnomonicParameters.FalseEasting);
      proj4params.Add(xelement);
      XElement yelement = new XElement("y_0", GnomonicParameters.FalseNorthing);
      proj4params.Add(yelement);
      XElement toMeterelement = new XElement("to_meter", GnomonicParameters.Scale);
      proj4params.Add(toMeterelement);
      XElement unitselement = new XElement("units", "m");
      proj4params.Add(unitselement);

      return (proj4params);
    }

    /// <summary>
    /// Gives the same six keys as GnomonicProjectionParamsForCRS, as "key, value" strings. The
    /// NumberFormatInfo fixes the decimal separator to a dot whatever the current culture, so a
    /// latitude of 52.5 gives "lat_0, 52.5" and the defaults give "lat_0, 51".
    /// </summary>
    public string[] GnomonicProjectionParamsForCRS_sa()
    {
      string[] result = new string[6];

      System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
      nfi.NumberDecimalSeparator = ".";

      result[0] = String.Format("lat_0, {0}", GnomonicParameters.Origin.GeoLat.ToString(nfi));
      result[1] = String.Format("lon_0, {0}", GnomonicParameters.Origin.GeoLon.ToString(nfi));
      result[2] = String.Format("x_0, {0}", GnomonicParameters.FalseEasting.ToString(nfi));
      result[3] = String.Format("y_0, {0}", GnomonicParameters.FalseNorthing.ToString(nfi));
      result[4] = String.Format("to_meter, {0}", GnomonicParameters.Scale.ToString(nfi));
      result[5] = "units, m";

      return (result);
    }

    /// <summary>
    /// Returns [origin longitude, 1.0, false easting]; the middle item is always 1.0, so the
    /// defaults give [3, 1, 0].
    /// </summary>
    public double[] GnomonicProjectionParamsForMcSf()
    {
      double[] result = { GnomonicParameters.Origin.GeoLon, 1.0, GnomonicParameters.FalseEasting };

      return (result);
    }

    /// <summary>
    /// Origin.GeoLat is written as lat_1 and Origin.GeoLon as lat_2, with lat_2 placed first;
    /// CePaMe supplies lat_0 and lon_0. The defaults give lat_2 52, lat_1 50, lat_0 51, lon_0 3,
    /// x_0 500000, y_0 0 and to_meter 75000. k_0 is always 1.0.
    /// </summary>
    public XElement LambertProjectionParamsForCRS()
    {
      XElement proj4params = new XElement("Proj4params");
      XElement lat1element = new XElement("lat_2", LambertParameters.Origin.GeoLon);
      proj4params.Add(lat1element);
      XElement lat2element = new XElement("lat_1", LambertParameters.Origin.GeoLat);
      proj4params.Add(lat2element);
      XElement originlatelement = new XElement("lat_0", LambertParameters.CePaMe.GeoLat);
      proj4params.Add(originlatelement);
      XElement originlonelement = new XElement("lon_0", LambertParameters.CePaMe.GeoLon);
      proj4params.Add(originlonelement);
      XElement xelement = new XElement("x_0", LambertParameters.FalseEasting);
      proj4params.Add(xelement);
      XElement yelement = new XElement("y_0", LambertParameters.FalseNorthing);
      proj4params.Add(yelement);
      XElement toMeterelement = new XElement("to_meter", LambertParameters.Scale);
      proj4params.Add(toMeterelement);
      XElement k0element = new XElement("k_0", "1.0");
      proj4params.Add(k0element);
      XElement unitselement = new XElement("units", "m");
      proj4params.Add(unitselement);

      return (proj4params);
    }

    /// <summary>
    /// Same nine entries, in the same order, as LambertProjectionParamsForCRS, written as
    /// dot-separated strings; k_0 and units are constant text.
    /// </summary>
    public string[] LambertProjectionParamsForCRS_sa()
    {
      string[] result = new string[9];

      System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
      nfi.NumberDecimalSeparator = ".";

      result[0] = String.Format("lat_2, {0}", LambertParameters.Origin.GeoLon.ToString(nfi));
      result[1] = String.Format("lat_1, {0}", LambertParameters.Origin.GeoLat.ToString(nfi));
      result[2] = String.Format("lat_0, {0}", LambertParameters.CePaMe.GeoLat.ToString(nfi));
      result[3] = String.Format("lon_0, {0}", LambertParameters.CePaMe.GeoLon.ToString(nfi));
      result[4] = String.Format("x_0, {0}", LambertParameters.FalseEasting.ToString(nfi));
      result[5] = String.Format("y_0, {0}", LambertParameters.FalseNorthing.ToString(nfi));
      result[6] = String.Format("to_meter, {0}", LambertParameters.Scale.ToString(nfi));
      result[7] = String.Format("k_0, 1.0");
      result[8] = "units, m";

      return (result);
    }

    /// <summary>
    /// Returns [Origin.GeoLat, Origin.GeoLon, CePaMe.GeoLon], the values emitted as lat_1, lat_2
    /// and lon_0; the defaults give [50, 52, 3].
    /// </summary>
    public double[] LambertProjectionParamsForMcSf()
    {
      double[] result = { LambertParameters.Origin.GeoLat, LambertParameters.Origin.GeoLon, LambertParameters.CePaMe.GeoLon };

      return (result);
    }

    /// <summary>
    /// x_0 and y_0 are fixed at 0.0 and k_0 at 1.0, whatever the parameter object holds. lat_1
    /// comes from ScaPar.GeoLat, and ScaPar.GeoLon is not used. The defaults give lat_0
    /// 51.891666667, lon_0 3.95, lat_1 52 and to_meter 20000.
    /// </summary>
    public XElement MercatorProjectionParamsForCRS()
    {
      XElement proj4params = new XElement("Proj4params");
      XElement originlatelement = new XElement("lat_0", MercatorParameters.Origin.GeoLat);
      proj4params.Add(originlatelement);
      XElement originlonelement = new XElement("lon_0", MercatorParameters.Origin.GeoLon);
      proj4params.Add(originlonelement);
      XElement xelement = new XElement("x_0", "0.0");
      proj4params.Add(xelement);
      XElement yelement = new XElement("y_0", "0.0");
      proj4params.Add(yelement);
      XElement lat1element = new XElement("lat_1", MercatorParameters.ScaPar.GeoLat);
      proj4params.Add(lat1element);
      XElement toMeterelement = new XElement("to_meter", MercatorParameters.Scale);
      proj4params.Add(toMeterelement);
      XElement k0element = new XElement("k_0", "1.0");
      proj4params.Add(k0element);
      XElement unitselement = new XElement("units", "m");
      proj4params.Add(unitselement);

      return (proj4params);
    }

    /// <summary>
    /// String form of MercatorProjectionParamsForCRS: eight entries in the same order, with the
    /// fixed entries written as constant text.
    /// </summary>
    public string[] MercatorProjectionParamsForCRS_sa()
    {
      string[] result = new string[8];

      System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
      nfi.NumberDecimalSeparator = ".";

      result[0] = String.Format("lat_0, {0}", MercatorParameters.Origin.GeoLat.ToString(nfi));
      result[1] = String.Format("lon_0, {0}", MercatorParameters.Origin.GeoLon.ToString(nfi));
      result[2] = String.Format("x_0, 0.0");
      result[3] = String.Format("y_0, 0.0");
      result[4] = String.Format("lat_1, {0}", MercatorParameters.ScaPar.GeoLat.ToString(nfi));
      result[5] = String.Format("to_meter, {0}", MercatorParameters.Scale.ToString(nfi));
      result[6] = String.Format("k_0, 1.0");
      result[7] = "units, m";

      return (result);
    }

    /// <summary>
    /// Only the first item carries a value, ScaPar.GeoLat (52 with the defaults). The other two are
    /// NaN, which keeps the three-item shape of the other ParamsForMcSf methods.
    /// </summary>
    public double[] MercatorProjectionParamsForMcSf()
    {
      double[] result = { MercatorParameters.ScaPar.GeoLat, double.NaN, double.NaN };

      return (result);
    }

    /// <summary>
    /// Unlike the other projections, k_0 comes from ScaleFactor. The defaults give lat_0
    /// 52.15616055556, lon_0 5.387638888889, x_0 155000, y_0 463000, to_meter 1000 and k_0
    /// 0.9999079.
    /// </summary>
    public XElement StereoProjectionParamsForCRS()
    {
      XElement proj4params = new XElement("Proj4params");
      XElement originlatelement = new XElement("lat_0", StereographicParameters.Origin.GeoLat);
      proj4params.Add(originlatelement);
      XElement originlonelement = new XElement("lon_0", StereographicParameters.Origin.GeoLon);
      proj4params.Add(originlonelement);
      XElement xelement = new XElement("x_0", StereographicParameters.FalseEasting);
      proj4params.Add(xelement);
      XElement yelement = new XElement("y_0", StereographicParameters.FalseNorthing);
      proj4params.Add(yelement);
      XElement toMeterelement = new XElement("to_meter", StereographicParameters.Scale);
      proj4params.Add(toMeterelement);
      XElement k0element = new XElement("k_0", StereographicParameters.ScaleFactor);
      proj4params.Add(k0element);
      XElement unitselement = new XElement("units", "m");
      proj4params.Add(unitselement);

      return (proj4params);
    }

    /// <summary>
    /// Same seven entries as StereoProjectionParamsForCRS, as dot-separated "key, value" strings.
    /// </summary>
    public string[] StereoProjectionParamsForCRS_sa()
    {
      string[] result = new string[7];

      System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
      nfi.NumberDecimalSeparator = ".";

      result[0] = String.Format("lat_0, {0}", StereographicParameters.Origin.GeoLat.ToString(nfi));
      result[1] = String.Format("lon_0, {0}", StereographicParameters.Origin.GeoLon.ToString(nfi));
      result[2] = String.Format("x_0, {0}", StereographicParameters.FalseEasting.ToString(nfi));
      result[3] = String.Format("y_0, {0}", StereographicParameters.FalseNorthing.ToString(nfi));
      result[4] = String.Format("to_meter, {0}", StereographicParameters.Scale.ToString(nfi));
      result[5] = String.Format("k_0, {0}", StereographicParameters.ScaleFactor.ToString(nfi));
      result[6] = "units, m";

      return (result);
    }

    /// <summary>
    /// Returns [origin latitude, origin longitude, scale factor]; the defaults give
    /// [52.15616055556, 5.387638888889, 0.9999079].
    /// </summary>
    public double[] StereoProjectionParamsForMcSf()
    {
      double[] result = { StereographicParameters.Origin.GeoLat, StereographicParameters.Origin.GeoLon, StereographicParameters.ScaleFactor };

      return (result);
    }

    /// <summary>
    /// Hands out the stored MCSFPanelDO; setting null makes McSfValuesClean throw
    /// NullReferenceException.
    /// </summary>
    public MCSFPanelDO McSfValues
    {
      get { return (MCSFInfo); }
      set { MCSFInfo = value; }
    }

    /// <summary>
    /// Writes NaN into both Mc and Sf; the constructor calls this, so both start as NaN.
    /// </summary>
    public void McSfValuesClean()
    {
      MCSFInfo.Mc = double.NaN;
      MCSFInfo.Sf = double.NaN;
    }

    /// <summary>
    /// Each Default method builds fresh objects, so no two instances share parameter objects. The
    /// gnomonic origin is latitude 51, longitude 3, with scale 1 and no false offsets.
    /// </summary>
    private GnomonicDO DefaultGnomonicDO()
    {
      GnomonicDO result = new GnomonicDO();

      GeoCoordinate tposo = new GeoCoordinate();
      tposo.GeoLat = (double)51.0;
      tposo.GeoLon = (double)3.0;
      tposo.GeoHeight = 0.0;
      result.Origin = tposo;

      result.Scale = 1.0;
      result.FalseEasting = 0.0;
      result.FalseNorthing = 0.0;
      result.Proj4ProjectionID = "laea";

      return (result);
    }    

    /// <summary>
    /// Origin stores 50 in GeoLat and 52 in GeoLon, which the Lambert output methods emit as lat_1
    /// and lat_2. CePaMe, at latitude 51 and longitude 3, gives lat_0 and lon_0.
    /// </summary>
    private LambertDO DefaultLambertDO()
    {
      LambertDO result = new LambertDO();

      GeoCoordinate tposa = new GeoCoordinate();
      tposa.GeoLat = (double)50.0;
      tposa.GeoLon = (double)52.0;
      tposa.GeoHeight = 0.0;
      result.Origin = tposa;

      GeoCoordinate tposb = new GeoCoordinate();
      tposb.GeoLat = (double)51.0;
      tposb.GeoLon = (double)3.0;
      tposb.GeoHeight = 0.0;
      result.CePaMe = tposb;

      result.Scale = 75000.0;
      result.FalseEasting = 500000.0;
      result.FalseNorthing = 0.0;

      result.Proj4ProjectionID = "lcc";

      return (result);
    }

    /// <summary>
    /// Origin supplies lat_0 and lon_0, and ScaPar supplies lat_1 only; Scale is emitted as
    /// to_meter.
    /// </summary>
    private MercatorDO DefaultMercatorDO()
    {
      MercatorDO result = new MercatorDO();

      GeoCoordinate t_pos_a = new GeoCoordinate();
      t_pos_a.GeoLat = (double)51.8916666670;
      t_pos_a.GeoLon = (double)3.95;
      t_pos_a.GeoHeight = 0.0;
      result.Origin = t_pos_a;

      GeoCoordinate t_pos_b = new GeoCoordinate();
      t_pos_b.GeoLat = (double)52.0;
      t_pos_b.GeoLon = (double)3.0;
      t_pos_b.GeoHeight = 0.0;
      result.ScaPar = t_pos_b;

      result.Scale = 20000.0;
      result.Proj4ProjectionID = "mercsl";

      return (result);
    }

    /// <summary>
    /// Scale 1000 goes out as to_meter and ScaleFactor as k_0; FalseEasting and FalseNorthing
    /// become x_0 and y_0.
    /// </summary>
    private StereographicDO DefaultStereographicDO()
    {
      StereographicDO result = new StereographicDO();

      GeoCoordinate t_pos_a = new GeoCoordinate();
      //Amersfoort via proj4 http://spatialreference.org/ref/epsg/4326/proj4/  
      t_pos_a.GeoLat = (double)52.15616055556; //52 09'22.178'' NB
      t_pos_a.GeoLon = (double)5.387638888889; //5 23'15.500'' OL
      t_pos_a.GeoHeight = 0.0;
      result.Origin = t_pos_a;

      result.Scale = 1000.0;
      result.ScaleFactor = 0.9999079;
      result.FalseEasting = 155000.0;
      result.FalseNorthing = 463000.0;

      result.Proj4ProjectionID = "sterea";

      return (result);
    }
  }
}
