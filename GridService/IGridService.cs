/*
 * Declares the calls of GridService: loading a grid by code, point lookups in the correction,
 * height and geoid grids, WMM coefficients and model data, and the velocity of the nearest EUREF
 * station.
 */
using System;

namespace GridService
{
    /// <summary>
    /// The public surface of GridService: the correction grids, geoid models, WMM models and EUREF stations.
    /// </summary>
    public interface IGridService
    {
        /// <summary>
        /// Reports as a bool whether the grid for the code was loaded.
        /// </summary>
        bool LoadGrid(string gridcode);
        /// <summary>
        /// Most lookups come in pairs, with and without the GL suffix, taking the same points
        /// array.
        /// </summary>
        double[] GetRDXYGL(double[] RDpoints, bool fixit);
        double[] GetRDXY(double[] RDpoints, bool fixit);
        double[] GetNLGeo2004GL(double[] EtrsPoints);
        double[] GetNLGeo2004(double[] EtrsPoints);
        double[] GetNZ97GeoGL(double[] EtrsPoints);
        double[] GetNZ97Geo(double[] EtrsPoints);
        double[] GetRD18XY_var1GL(double[] DecDegPoints, bool ToRDNAP, bool fixit);
        double[] GetRD18XY_var1(double[] DecDegPoints, bool ToRDNAP, bool fixit);
        double[] GetRD18NAP_var1GL(double[] DecDegPoints);
        double[] GetRD18NAP_var1(double[] DecDegPoints);
        double[] GetBeta2007(double[] XYpoints, bool FromGeoToGK);
        double[] GetLAT2018GESGL(double[] DecDegPoints);
        double[] GetLAT2018GES(double[] DecDegPoints);
        double[] GetLAT2006(double[] DecDegPoints);
        double[] GetRK88(double[] UTMPoints);
        double[] GetEGM96GL(double[] geoPoints);
        double[] GetEGM96Coef(double[] geoPoints);
        string[] GetWMMInfo(DateTime Year);
        /// <summary>
        /// WMM coefficients are asked for either by model number or straight from a model file
        /// path.
        /// </summary>
        double[] GetWMMCOF(int model);
        double[] GetWMMCOF(string WMMFilePath);
        double[] GetLamBelXYZ(double[] XYZLamPoints, int fixit);
        double[] GetBelgiumH(double[] GeoEtrs89Points, int fixit);
        double[] GridCorrectedRDToEtrsGeo(double[] CorrectedRDpoint);
        /// <summary>
        /// Frame is passed as a string next to the geographic points.
        /// </summary>
        double[] GetNearestEurefStationVelocity(double[] GeoPoints, string Frame);
    }
}
