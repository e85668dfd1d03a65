/*
 * Maps the coordinate and unit kinds of PCX features to the library's own CoordinateType,
 * azimuthUnit and distanceUnit enums, and back again. ConvertPcxHydroType turns a feature's
 * special type, or a type name, into a CoordinateType. It also converts azimuth and distance units
 * to and from PCXFeature.PcxFeature.metricUnit. Its only state is the GausKruger flag, which both
 * GetHydroType overloads set as a side effect, so IsGausKruger reports the flag left by the last
 * gktm or utm input.
 */
using System;


namespace PCXLibrary
{
  public enum CoordinateType
  {
    geo,
    utm,
    xyz,
    rd,
    mgrs,
    ecef    

  }

  public enum areaUnit
  {
     km2,
     m2
  }
  public enum azimuthUnit
  {
    deg,
    rad
  }


  public enum distanceUnit
  {
     m,
     NM
  }
}

namespace PCXLibrary.Converters
{
  public class ConvertPcxHydroType
  {



    /// <summary>
    /// Starts false, is set true by a gktm input and false by a utm input, and is left unchanged by
    /// every other input.
    /// </summary>
    bool GausKruger = false;
    public ConvertPcxHydroType()
    {
      
    }

    public bool IsGausKruger()
    {
      return GausKruger;
    }
    #region cast PLC to hydrotype



    public CoordinateType GetHydroType(PCXFeature.Feature plcFeature)
    {
      // Special types without a case fall back to geo; unlike the string overload, this one has no
      // ecef branch.
      CoordinateType cty = CoordinateType.geo;

      switch (plcFeature.FeatureSpecial)
      {
        case PCXFeature.PcxFeature.SpecialType.geo:
          cty = CoordinateType.geo;
          break;
        case PCXFeature.PcxFeature.SpecialType.gktm:
          cty = CoordinateType.utm;
          GausKruger = true;
          break;
        case PCXFeature.PcxFeature.SpecialType.utm:
          cty = CoordinateType.utm;
          GausKruger = false;
          break;

        case PCXFeature.PcxFeature.SpecialType.xyz:
          cty = CoordinateType.xyz;
          break;
        case PCXFeature.PcxFeature.SpecialType.rdnap:
          cty = CoordinateType.rd;
          break;


        default:
          break;
      }

      return cty;
    }

    public CoordinateType GetHydroType(string plcFeature)
    {
      CoordinateType cty = CoordinateType.geo;

      // Matching ignores case through ToUpper, so "gktm" selects utm and sets GausKruger. Both
      // "RD" and "RDNAP" map to rd, unknown names return geo, and a null name throws.
      switch (plcFeature.ToUpper())
      {
        case "GEO":
          cty = CoordinateType.geo;
          break;
        case "GKTM":
          cty = CoordinateType.utm;
          GausKruger = true;
          break;

        case "UTM":
          cty = CoordinateType.utm;
          GausKruger = false;
          break;

        case "ECEF":
          cty = CoordinateType.ecef;
          break;

        case "XYZ":
          cty = CoordinateType.xyz;
          break;
        case "RD":
        case "RDNAP":
          cty = CoordinateType.rd;
          break;


        default:
          break;
      }

      return cty;
    }

    #endregion

    #region cast HydroType to PLC


    public PCXFeature.PcxFeature.metricUnit GetPcxMetric(azimuthUnit azu)
    {
      PCXFeature.PcxFeature.metricUnit mu = PCXFeature.PcxFeature.metricUnit.deg;
      // Only rad maps to rad; every other azimuth unit gives deg.
      if (azu.Equals(azimuthUnit.rad))
        mu = PCXFeature.PcxFeature.metricUnit.rad;
      return mu;
    }
    public PCXFeature.PcxFeature.metricUnit GetPcxMetric(distanceUnit disu)
    {
      PCXFeature.PcxFeature.metricUnit mu = PCXFeature.PcxFeature.metricUnit.m;
      // Only NM maps to NM; every other distance unit gives m.
      if (disu.Equals(distanceUnit.NM))
        mu = PCXFeature.PcxFeature.metricUnit.NM;
      return mu;
    }

    #endregion

    #region cast PLC metrics to global hydrotype


    public azimuthUnit GetHydroAzimuthMetric(PCXFeature.PcxFeature.metricUnit mu)
    {

      azimuthUnit au = azimuthUnit.deg;
      // Every metricUnit other than rad is taken as degrees, so a distance unit such as m passed
      // here comes back as deg.
      if (mu.Equals(PCXFeature.PcxFeature.metricUnit.rad))
        au = azimuthUnit.rad;

      return au;
    }
    public distanceUnit GetHydroDistanceMetric(PCXFeature.PcxFeature.metricUnit mu)
    {
      distanceUnit du = distanceUnit.m;
      // Every metricUnit other than NM, including deg or rad, comes back as metres.
      if (mu.Equals(PCXFeature.PcxFeature.metricUnit.NM))
        du = distanceUnit.NM;

      return du;
    }


    #endregion





  }
}
