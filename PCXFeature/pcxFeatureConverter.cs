/*
 * Converts text names of coordinate systems and units into the PcxFeature enumerations, matching
 * case-insensitively and falling back to a default when no name matches.
 */
using System;

namespace PCXFeature
{
    /// <summary>
    /// Holds no state, so one instance can serve any number of conversions.
    /// </summary>
    public class pcxFeatureConverter
    {


        public PcxFeature.SpecialType StringToType(String input)
        {
            // Default result: any name not listed below, such as "wgs84", returns geo, and a null
            // input throws at ToUpper before any case is tried.
            PcxFeature.SpecialType sp = PcxFeature.SpecialType.geo;
            // Upper-casing lets "Rdnap", "rdnap" and "RDNAP" all reach the RDNAP case.
            switch (input.ToUpper())
            {
                case "GEO":
                    sp = PcxFeature.SpecialType.geo;
                    break;
                case "RDNAP":
                    sp = PcxFeature.SpecialType.rdnap;
                    break;
                case "UTM":
                    sp = PcxFeature.SpecialType.utm;
                    break;
                case "GKTM":
                    sp = PcxFeature.SpecialType.gktm;
                    break;
                case "XYZ":
                    sp = PcxFeature.SpecialType.xyz;
                    break;
                case "ECEF":
                    sp = PcxFeature.SpecialType.ecef;
                    break;
                case "NA":
                    sp = PcxFeature.SpecialType.na;
                    break;
                case "DEFINITION":
                    sp = PcxFeature.SpecialType.definition;
                    break;
            }
            return sp;
        }

        public PcxFeature.metricUnit StringToMU(String input)
        {
            // Unmatched names such as "ft" return deg, while "Km2" upper-cases to "KM2" and yields
            // km2.
            PcxFeature.metricUnit mu = PcxFeature.metricUnit.deg;
            switch (input.ToUpper())
            {
                case "DEG":
                    mu = PcxFeature.metricUnit.deg;
                    break;
                case "M":
                    mu = PcxFeature.metricUnit.m;
                    break;
                case "NM":
                    mu = PcxFeature.metricUnit.NM;
                    break;
                case "RAD":
                    mu = PcxFeature.metricUnit.rad;
                    break;
                case "KM2":
                    mu = PcxFeature.metricUnit.km2;
                    break;
            }
            return mu;
        }
    }
}
