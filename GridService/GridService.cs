/*
 * Converts and corrects coordinate and height values by interpolating in grid files whose
 * locations come from configuration settings read through AppConfigControl. Most conversions come
 * in two forms. A method ending in GL uses a grid that LoadGrid has already placed in a static
 * field. The matching method without GL reads its setting and builds a new grid object on every
 * call. Callers must run LoadGrid before any GL method, because those methods return null or an
 * empty array while their field is still null. The static fields are shared by every GridService
 * instance, so a later LoadGrid call replaces the grids that all instances use. Magnetic model
 * lookups, station velocity lookups and reference frame selection also read files named by
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralControls.ConfigurationControl;
namespace GridService
{
    /// <summary>
    /// Summary description for GridService.
    /// </summary>
    public class GridService:IGridService
    {
        /// <summary>
        /// These strings are used both as the codes that LoadGrid recognises and as the setting
        /// keys passed to GetAbsoluteSetting, so renaming one changes which configuration entry is
        /// read.
        /// </summary>
        public static string RDXYGrid = "RDXYGrid";
        public static string RDG04Grid = "RDG04Grid";
        public static string RDG97Grid = "RDG97Grid";
        public static string RD18XY_V1 = "RD18XY_V1";
        public static string RD18NAP_V1 = "RD18NAP_V1";
        public static string EGM96_15 = "EGM96";
        public static string LAT2018GES = "LAT2018GES";

        /// <summary>
        /// Grids loaded by LoadGrid and shared through static fields by every instance and thread;
        /// each stays null until LoadGrid handles its code, and the GL methods test for that null.
        /// </summary>
        public static global::GridService.Grids.RDGrid executiveRD = null;
        public static global::GridService.Grids.NLGeo2004 executiveG4 = null;
        public static global::GridService.Grids.NZ97GeoGrid executiveNZ = null;
        public static global::GridService.Grids.RD2018XY_Var1 executiveRD18XYv1 = null;
        public static global::GridService.Grids.RD2018NAP_Var1 executiveRD18NAPv1 = null;
        public static global::GridService.Grids.EGMmatrix executiveEGM = null;
        public static global::GridService.Grids.LAT2018GESGrid excecutiveLAT2018 = null;

        /// <summary>
        /// Turns a code into a list of setting keys, then builds and loads one grid per key into
        /// the static fields. It returns true if at least one key matched a known grid. An unknown
        /// code still has its setting looked up but sets no field, so the result is false.
        /// </summary>
        public bool LoadGrid(string gridcode)
        {
            bool success = false;
            List<string> checkCodes = new List<string>();
            
            AppConfigControl cCtrl = new AppConfigControl(this);
            // "RDNAP" and "RDNAP18v1" are group codes that each load three grids at once. Any
            // other code is taken as a single setting key.
            if (gridcode.CompareTo("RDNAP") == 0)
            {
                checkCodes.Add(GridService.RDXYGrid);
                checkCodes.Add(GridService.RDG04Grid);
                checkCodes.Add(GridService.RDG97Grid);
            }
            else if (gridcode.CompareTo("RDNAP18v1") == 0)
            {
                checkCodes.Add(GridService.RD18XY_V1);
                checkCodes.Add(GridService.RD18NAP_V1);
                checkCodes.Add(GridService.EGM96_15);
            }
            else
            {
                checkCodes.Add(gridcode);
            }
            // Keys are handled in list order. A grid loaded earlier for the same key is replaced
            // by a new object.
            foreach (string setting in checkCodes)
            {
                // The path is read before the key is matched, so an unrecognised key is still
                // looked up in the configuration.
                string dataPath = cCtrl.GetAbsoluteSetting(setting);
                
                if (setting.Equals(GridService.RDXYGrid))
                {
                    executiveRD = new global::GridService.Grids.RDGrid();
                    // The preloaded grids here get true as the second argument, while the per-call
                    // methods GetRDXY, GetNLGeo2004 and GetNZ97Geo pass false for the same grid
                    // types.
                    executiveRD.SetDataPath(dataPath, true);
                    success = true;
                }
                else if (setting.Equals(GridService.RDG04Grid))
                {
                    executiveG4 = new global::GridService.Grids.NLGeo2004();
                    executiveG4.SetDataPath(dataPath, true);
                    success = true;
                }
                else if (setting.Equals(GridService.RDG97Grid))
                {
                    executiveNZ = new global::GridService.Grids.NZ97GeoGrid();
                    executiveNZ.SetDataPath(dataPath, true);
                    success = true;
                }
                else if (setting.Equals(GridService.RD18XY_V1))
                {
                    executiveRD18XYv1 = new global::GridService.Grids.RD2018XY_Var1();
                    executiveRD18XYv1.SetDataPath(dataPath);
                    success = true;
                }
                else if (setting.Equals(GridService.RD18NAP_V1))
                {
                    executiveRD18NAPv1 = new global::GridService.Grids.RD2018NAP_Var1();
                    executiveRD18NAPv1.SetDataPath(dataPath, false);
                    success = true;
                }
                else if (setting.Equals(GridService.EGM96_15))
                {
                    executiveEGM = new global::GridService.Grids.EGMmatrix();
                    executiveEGM.SetDataPath(dataPath);
                    success = true;
                }
                else if (setting.Equals(GridService.LAT2018GES))
                {
                    excecutiveLAT2018 = new global::GridService.Grids.LAT2018GESGrid();
                    excecutiveLAT2018.SetDataPath(dataPath);
                    success = true;
                }
            }
            // This is only true if some key matched. It does not show whether SetDataPath found
            // usable data.
            return success;
        }

        /// <summary>
        /// Applies the preloaded executiveRD grid to packed points, using the same layout and rules
        /// as GetRDXY. If LoadGrid has not set the grid, it returns null before any output is
        /// built, even when the input length is invalid.
        /// </summary>
        public double[] GetRDXYGL(double[] RDpoints, bool fixit)
        {
            // The record width is found from the array length alone, and 3 is tried first. For
            // example, 9 values give width 3 (three points), 10 values give width 5 (two points)
            // and 15 values give width 3. A length of 7 gives -1. An empty array passes as width 3
            // and yields an empty result.
            int ntgrref = RDpoints.Length % 3 == 0 ? 3 : -1;
            if (ntgrref != 3)
                ntgrref = RDpoints.Length % 5 == 0 ? 5 : -1;
            double[] refxyh = null;
            if (executiveRD == null)
                return refxyh;
            if(ntgrref != -1)
            {
                // Each record gains one slot in the output. For example, 9 input values give 9/3*4
                // = 12 outputs, and 10 input values give 10/5*6 = 12 outputs.
                refxyh = new double[RDpoints.Length / ntgrref * (ntgrref + 1)];
                for (int nr = 0; nr < RDpoints.Length; nr += ntgrref)
                {
                    double[] dxyh = executiveRD.Interpolate(RDpoints[nr], RDpoints[nr + 1]);
                    // The start of this record in the output. For example, with width 3, the
                    // record at nr = 6 is point 2, so nrout = 2*4 = 8.
                    int nrout = nr / ntgrref * (ntgrref + 1);
                    // When fixit is true, the interpolated shifts are subtracted from the input x
                    // and y. This only happens when the shift is a number and the third
                    // interpolated value equals exactly 1, so that value acts as a flag. Otherwise
                    // the input coordinate passes through unchanged.
                    if (fixit)
                    {
                        refxyh[nrout] = RDpoints[nr];
                        if ((!Double.IsNaN(dxyh[0])) && (dxyh[2] == 1))
                            refxyh[nrout] -= dxyh[0];
                        refxyh[nrout + 1] = RDpoints[nr + 1];
                        if ((!Double.IsNaN(dxyh[1])) && (dxyh[2] == 1))
                            refxyh[nrout + 1] -= dxyh[1];
                        refxyh[nrout + 2] = RDpoints[nr + 2];
                        // For width 3, the flag goes in the fourth slot. For width 5, the block
                        // below fills slots 3 to 5 instead.
                        if(ntgrref == 3)
                            refxyh[nrout + 3] = dxyh[2];
                    }
                    else
                    {
                        // When fixit is false, the raw interpolation results replace the
                        // coordinates instead of correcting them.
                        refxyh[nrout] = dxyh[0];
                        refxyh[nrout + 1] = dxyh[1];
                        refxyh[nrout + 2] = dxyh[2];
                    }
                    // For width 5, the two extra input values are copied through and the flag is
                    // placed last. This gives six values per point.
                    if (ntgrref == 5)
                    {
                        refxyh[nrout + 3] = RDpoints[nr + 3];
                        refxyh[nrout + 4] = RDpoints[nr + 4];
                        refxyh[nrout + 5] = dxyh[2];
                    }
                }
            }
            else
            {
                // If the length fits neither width, a three-value marker is returned: -1 followed
                // by two NaN values. Callers cannot tell it apart from one record by length alone.
                refxyh = new double[3];
                refxyh[0] = -1;
                refxyh[1] = Double.NaN;
                refxyh[2] = Double.NaN;
            }
            return refxyh;
        }

        /// <summary>
        /// Works like GetRDXYGL but does not need LoadGrid. It reads the RDXYGrid setting and
        /// builds a fresh RDGrid on each call with valid input, so every call pays the grid load
        /// cost. Invalid lengths return the -1/NaN/NaN marker without touching the configuration.
        /// </summary>
        public double[] GetRDXY(double[] RDpoints, bool fixit)
        {
            double[] refxyh = null;
            int ntgrref = RDpoints.Length % 3 == 0 ? 3 : -1;
            if (ntgrref != 3)
                ntgrref = RDpoints.Length % 5 == 0 ? 5 : -1;
            if (ntgrref != -1)
            {
                int nrcoords = RDpoints.Length / ntgrref * (ntgrref + 1);
                AppConfigControl cCtrl = new AppConfigControl(this);
                string gridPath = cCtrl.GetAbsoluteSetting(GridService.RDXYGrid);
                global::GridService.Grids.RDGrid dGrid = new Grids.RDGrid();
                dGrid.SetDataPath(gridPath, false);
                refxyh = new double[nrcoords];
                for (int nr = 0; nr < RDpoints.Length; nr += ntgrref)
                {
                    double[] dxyh = dGrid.Interpolate(RDpoints[nr], RDpoints[nr + 1]);
                    int nrout = nr / ntgrref * (ntgrref + 1);
                    if (fixit)
                    {
                        refxyh[nrout] = RDpoints[nr];
                        if ((!Double.IsNaN(dxyh[0])) && (dxyh[2] == 1))
                            refxyh[nrout] -= dxyh[0];
                        refxyh[nrout + 1] = RDpoints[nr + 1];
                        if ((!Double.IsNaN(dxyh[1])) && (dxyh[2] == 1))
                            refxyh[nrout + 1] -= dxyh[1];
                        refxyh[nrout + 2] = RDpoints[nr + 2];
                        if (ntgrref == 3)
                            refxyh[nrout + 3] = dxyh[2];
                    }
                    else
                    {
                        refxyh[nrout] = dxyh[0];
                        refxyh[nrout + 1] = dxyh[1];
                        refxyh[nrout + 2] = dxyh[2];
                    }
                    if (ntgrref == 5)
                    {
                        refxyh[nrout + 3] = RDpoints[nr + 3];
                        refxyh[nrout + 4] = RDpoints[nr + 4];
                        refxyh[nrout + 5] = dxyh[2];
                    }
                }
            }
            else
            {
                refxyh = new double[3];
                refxyh[0] = -1;
                refxyh[1] = Double.NaN;
                refxyh[2] = Double.NaN;
            }
            return refxyh;
        }

        /// <summary>
        /// Returns two interpolated values for each point from the preloaded executiveG4 grid. The
        /// input is read in steps of three and only the first two of each group are used. For
        /// example, 9 inputs give 6 outputs. If the grid is not loaded, the result is empty.
        /// </summary>
        public double[] GetNLGeo2004GL(double[] EtrsPoints)
        {
            List<double> listEtrsDegPoints = new List<double>();
            if (executiveG4 != null)
            {
                for (int nr = 0; nr < EtrsPoints.Length; nr += 3)
                {
                    double[] refxyh = executiveG4.Interpolate(EtrsPoints[nr], EtrsPoints[nr + 1]);
                    listEtrsDegPoints.Add(refxyh[0]);
                    listEtrsDegPoints.Add(refxyh[1]);
                }
            }
            return listEtrsDegPoints.ToArray();
        }

        /// <summary>
        /// Per-call counterpart of GetNLGeo2004GL. It reads RDG04Grid and loads a new NLGeo2004
        /// grid on each call. The input length is expected to be a multiple of three, since nr + 1
        /// is read for each group.
        /// </summary>
        public double[] GetNLGeo2004(double[] EtrsPoints)
        {
            List<double> listEtrsDegPoints = new List<double>();
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting(GridService.RDG04Grid);
            global::GridService.Grids.NLGeo2004 dGeo = new global::GridService.Grids.NLGeo2004();
            dGeo.SetDataPath(gridPath,false);
            for (int nr = 0; nr < EtrsPoints.Length; nr += 3)
            {
                double[] refxyh = dGeo.Interpolate(EtrsPoints[nr], EtrsPoints[nr + 1]);
                listEtrsDegPoints.Add(refxyh[0]);
                listEtrsDegPoints.Add(refxyh[1]);
            }
            return listEtrsDegPoints.ToArray();
        }

        /// <summary>
        /// Like GetNLGeo2004GL but with the executiveNZ grid, and it copies four interpolated
        /// values per point. For example, 9 inputs give 12 outputs. If the grid is not loaded, the
        /// result is empty.
        /// </summary>
        public double[] GetNZ97GeoGL(double[] EtrsPoints)
        {
            List<double> listEtrsDegPoints = new List<double>();
            if (executiveNZ != null)
            {
                for (int nr = 0; nr < EtrsPoints.Length; nr += 3)
                {
                    double[] refxyh = executiveNZ.Interpolate(EtrsPoints[nr], EtrsPoints[nr + 1]);
                    listEtrsDegPoints.Add(refxyh[0]);
                    listEtrsDegPoints.Add(refxyh[1]);
                    listEtrsDegPoints.Add(refxyh[2]);
                    listEtrsDegPoints.Add(refxyh[3]);
                }
            }
            return listEtrsDegPoints.ToArray();
        }

        /// <summary>
        /// Per-call counterpart of GetNZ97GeoGL. It loads the RDG97Grid setting into a new
        /// NZ97GeoGrid on every call and returns four values per input triple.
        /// </summary>
        public double[] GetNZ97Geo(double[] EtrsPoints)
        {
            List<double> listEtrsDegPoints = new List<double>();
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting(GridService.RDG97Grid);
            global::GridService.Grids.NZ97GeoGrid dGeo = new global::GridService.Grids.NZ97GeoGrid();
            dGeo.SetDataPath(gridPath, false);
            for (int nr = 0; nr < EtrsPoints.Length; nr += 3)
            {
                double[] refxyh = dGeo.Interpolate(EtrsPoints[nr], EtrsPoints[nr + 1]);
                listEtrsDegPoints.Add(refxyh[0]);
                listEtrsDegPoints.Add(refxyh[1]);
                listEtrsDegPoints.Add(refxyh[2]);
                listEtrsDegPoints.Add(refxyh[3]);

            }
            return listEtrsDegPoints.ToArray();
        }

        /// <summary>
        /// Applies the preloaded executiveRD18XYv1 grid in the direction chosen by ToRDNAP. The
        /// width rules and output sizing match GetRDXYGL. With fixit true, the interpolated values
        /// become the output coordinates, and the input is kept when either of them is NaN. With
        /// fixit false, the interpolated values are subtracted from the input. The input height is
        /// always passed through in slot 2.
        /// </summary>
        public double[] GetRD18XY_var1GL(double[] DecDegPoints, bool ToRDNAP, bool fixit)
        {
            double[] refxyh = null;
            int ntgrref = DecDegPoints.Length % 3 == 0 ? 3 : -1;
            if (ntgrref != 3)
                ntgrref = DecDegPoints.Length % 5 == 0 ? 5 : -1;
            // The null check comes after the width test. An unloaded grid returns null, and an
            // invalid length with a loaded grid also returns null, not the -1/NaN/NaN marker used
            // by GetRDXY.
            if (executiveRD18XYv1 == null)
                return refxyh;
            if (ntgrref != -1)
            {
                refxyh = new double[DecDegPoints.Length / ntgrref * (ntgrref + 1)];
                for (int nr = 0; nr < DecDegPoints.Length; nr += ntgrref)
                {
                    double[] dxyh = new double[3];

                    dxyh = executiveRD18XYv1.Interpolate(DecDegPoints[nr], DecDegPoints[nr + 1],ToRDNAP);
                    int nrout = nr / ntgrref * (ntgrref + 1);
                    // For example, for width 3 and input (x, y, h), a valid result (a, b, c) gives
                    // the output (a, b, h, c). If a or b is NaN, the output is (x, y, h, c).
                    if (fixit)
                    {
                        if ((!Double.IsNaN(dxyh[0])) && (!Double.IsNaN(dxyh[1])))
                        {
                            refxyh[nrout] = dxyh[0];
                            refxyh[nrout + 1] = dxyh[1];
                            refxyh[nrout + 2] = DecDegPoints[nr + 2];
                            refxyh[nrout + 3] = dxyh[2];
                        }
                        else
                        {
                            refxyh[nrout] = DecDegPoints[nr];
                            refxyh[nrout + 1] = DecDegPoints[nr + 1];
                            refxyh[nrout + 2] = DecDegPoints[nr + 2];
                            refxyh[nrout + 3] = dxyh[2];
                        }
                    }
                    else
                    {
                        // NaN values are not checked here, so a NaN shift makes that output
                        // coordinate NaN.
                        refxyh[nrout] = DecDegPoints[nr] - dxyh[0];
                        refxyh[nrout + 1] = DecDegPoints[nr + 1] - dxyh[1];
                        refxyh[nrout + 2] = DecDegPoints[nr + 2];
                        refxyh[nrout + 3] = dxyh[2];
                    }
                    // For width 5, slot 3 written above is replaced by the fourth input value, and
                    // the third interpolated value moves to slot 5.
                    if (ntgrref == 5)
                    {
                        refxyh[nrout + 3] = DecDegPoints[nr + 3];
                        refxyh[nrout + 4] = DecDegPoints[nr + 4];
                        refxyh[nrout + 5] = dxyh[2];
                    }
                }
            }
            return refxyh;
        }

        /// <summary>
        /// Per-call counterpart of GetRD18XY_var1GL. It reads RD18XY_V1 and builds a new
        /// RD2018XY_Var1 grid. Invalid lengths return null. The output layout and fixit rules are
        /// the same as in the GL form.
        /// </summary>
        public double[] GetRD18XY_var1(double[] DecDegPoints, bool ToRDNAP, bool fixit)
        {
            double[] refxyh = null;
            int ntgrref = DecDegPoints.Length % 3 == 0 ? 3 : -1;
            if (ntgrref != 3)
                ntgrref = DecDegPoints.Length % 5 == 0 ? 5 : -1;
            if (ntgrref != -1)
            {
                int nrcoords = DecDegPoints.Length / ntgrref * (ntgrref + 1);
                AppConfigControl cCtrl = new AppConfigControl(this);
                string gridPath = cCtrl.GetAbsoluteSetting(GridService.RD18XY_V1);
                global::GridService.Grids.RD2018XY_Var1 dGeo = new global::GridService.Grids.RD2018XY_Var1();
                refxyh = new double[nrcoords];
                for (int nr = 0; nr < DecDegPoints.Length; nr += ntgrref)
                {
                    double[] dxyh = new double[3];
                    // The data path is set on the same grid object again for every point before it
                    // interpolates.
                    dGeo.SetDataPath(gridPath);
                    dxyh = dGeo.Interpolate(DecDegPoints[nr], DecDegPoints[nr + 1], ToRDNAP);
                    int nrout = nr / ntgrref * (ntgrref + 1);
                    if (fixit)
                    {
                        if ((!Double.IsNaN(dxyh[0])) && (!Double.IsNaN(dxyh[1])))
                        {
                            refxyh[nrout] = dxyh[0];
                            refxyh[nrout + 1] = dxyh[1];
                            refxyh[nrout + 2] = DecDegPoints[nr + 2];
                            refxyh[nrout + 3] = dxyh[2];
                        }
                        else
                        {
                            refxyh[nrout] = DecDegPoints[nr];
                            refxyh[nrout + 1] = DecDegPoints[nr + 1];
                            refxyh[nrout + 2] = DecDegPoints[nr + 2];
                            refxyh[nrout + 3] = dxyh[2];
                        }
                    }
                    else
                    {
                        refxyh[nrout] = DecDegPoints[nr] - dxyh[0];
                        refxyh[nrout + 1] = DecDegPoints[nr + 1] - dxyh[1];
                        refxyh[nrout + 2] = DecDegPoints[nr + 2];
                        refxyh[nrout + 3] = dxyh[2];
                    }
                    if (ntgrref == 5)
                    {
                        refxyh[nrout + 3] = DecDegPoints[nr + 3];
                        refxyh[nrout + 4] = DecDegPoints[nr + 4];
                        refxyh[nrout + 5] = dxyh[2];
                    }
                }
            }
            return refxyh;
        }

        /// <summary>
        /// Returns the first two values of Interpolate2 on the preloaded executiveRD18NAPv1 grid
        /// for each input triple. For example, 6 inputs give 4 outputs. If the grid is not loaded,
        /// the result is empty.
        /// </summary>
        public double[] GetRD18NAP_var1GL(double[] DecDegPoints)
        {
            List<double> listDecDegPoints = new List<double>();
            if( executiveRD18NAPv1 != null)
            {
                for (int nr = 0; nr < DecDegPoints.Length; nr += 3)
                {
                    double[] refxyh = executiveRD18NAPv1.Interpolate2(DecDegPoints[nr], DecDegPoints[nr + 1]);
                    listDecDegPoints.Add(refxyh[0]);
                    listDecDegPoints.Add(refxyh[1]);
                }
            }
            return listDecDegPoints.ToArray();
        }

        /// <summary>
        /// Per-call counterpart of GetRD18NAP_var1GL. It loads the RD18NAP_V1 setting with false as
        /// the second argument, as LoadGrid also does, and calls Interpolate2.
        /// </summary>
        public double[] GetRD18NAP_var1(double[] DecDegPoints)
        {
            List<double> listDecDegPoints = new List<double>();
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting(GridService.RD18NAP_V1);
            global::GridService.Grids.RD2018NAP_Var1 dGeo = new global::GridService.Grids.RD2018NAP_Var1();
            dGeo.SetDataPath(gridPath,false);
            for (int nr = 0; nr < DecDegPoints.Length; nr += 3)
            {
                double[] refxyh = dGeo.Interpolate2(DecDegPoints[nr], DecDegPoints[nr + 1]);
                listDecDegPoints.Add(refxyh[0]);
                listDecDegPoints.Add(refxyh[1]);
            }
            return listDecDegPoints.ToArray();
        }

        /// <summary>
        /// Shifts each x,y pair with a grid loaded from the "BeTA2007" setting. FromGeoToGK chooses
        /// the direction. The output has the same length as the input, and the third value of each
        /// triple is copied unchanged. The input length must be a multiple of three, or the indexes
        /// run past the array.
        /// </summary>
        public double[] GetBeta2007(double[] XYpoints, bool FromGeoToGK)
        {
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting("BeTA2007");
            Grids.Beta2007Grid Gb = new Grids.Beta2007Grid();
            Gb.SetDataPath(gridPath);
            double[] XYApoints = new double[XYpoints.Length];
            for (int nr = 0; nr < XYpoints.Length; nr += 3)
            {
                double[] dxyh = Gb.Interpolate(XYpoints[nr], XYpoints[nr + 1], FromGeoToGK);
                // If either interpolated value is NaN, the point is treated as outside the grid
                // and the input triple is returned as it was. A partial result is never mixed in.
                if ((Double.IsNaN(dxyh[0])) || (Double.IsNaN(dxyh[1])))
                {
                    XYApoints[nr] = XYpoints[nr];
                    XYApoints[nr + 1] = XYpoints[nr + 1];
                    XYApoints[nr + 2] = XYpoints[nr + 2];
                }
                else
                {
                    XYApoints[nr] = dxyh[0];
                    XYApoints[nr + 1] = dxyh[1];
                    XYApoints[nr + 2] = XYpoints[nr + 2];
                }
            }
            return XYApoints;
        }

        /// <summary>
        /// Returns four interpolated values per input triple from the preloaded excecutiveLAT2018
        /// grid. For example, 3 inputs give 4 outputs. If LoadGrid has not been called with the
        /// LAT2018GES code, the result is empty. None of the group codes load this grid.
        /// </summary>
        public double[] GetLAT2018GESGL(double[] DecDegPoints)
        {
            List<double> refxyh = new List<double>();
            if (excecutiveLAT2018 == null)
            {
                return refxyh.ToArray();
            }
            for (int nr = 0; nr < DecDegPoints.Length; nr += 3)
            {
                double[] vals = excecutiveLAT2018.Interpolate(DecDegPoints[nr], DecDegPoints[nr + 1]);
                refxyh.Add(vals[0]);
                refxyh.Add(vals[1]);
                refxyh.Add(vals[2]);
                refxyh.Add(vals[3]);
            }
            return refxyh.ToArray();
        }

        /// <summary>
        /// Per-call counterpart of GetLAT2018GESGL. It reads the LAT2018GES setting and builds a
        /// new grid, then returns four values per point.
        /// </summary>
        public double[] GetLAT2018GES(double[] DecDegPoints)
        {
            List<double> refxyh = new List<double>();
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting(GridService.LAT2018GES);
            global::GridService.Grids.LAT2018GESGrid latGrid = new global::GridService.Grids.LAT2018GESGrid();
            latGrid.SetDataPath(gridPath);
            for (int nr = 0; nr < DecDegPoints.Length; nr += 3)
            {
                double[] refxyh2018 = latGrid.Interpolate(DecDegPoints[nr], DecDegPoints[nr + 1]);
                refxyh.Add(refxyh2018[0]);
                refxyh.Add(refxyh2018[1]);
                refxyh.Add(refxyh2018[2]);
                refxyh.Add(refxyh2018[3]);
            }
            return refxyh.ToArray();
        }

        /// <summary>
        /// Loads the "LAT2006" setting on every call and returns only the first interpolated value
        /// per input triple. For example, 9 inputs give 3 outputs.
        /// </summary>
        public double[] GetLAT2006(double[] DecDegPoints)
        {
            List<double> refxyh = new List<double>();
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting("LAT2006");
            global::GridService.Grids.LAT2006Grid latGrid = new global::GridService.Grids.LAT2006Grid();
            latGrid.SetDataPath(gridPath);
            for (int nr = 0; nr < DecDegPoints.Length; nr += 3)
            {
                double[] refxyh2006 = latGrid.Interpolate(DecDegPoints[nr], DecDegPoints[nr + 1]);
                refxyh.Add(refxyh2006[0]);
            }
            return refxyh.ToArray();
        }

        /// <summary>
        /// Loads the "RK88" setting on every call and returns one value per input triple, taken
        /// from the first interpolated value.
        /// </summary>
        public double[] GetRK88(double[] UTMPoints)
        {
            List<double> refh = new List<double>();
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting("RK88");
            global::GridService.Grids.RK88Grid rk88Grid = new global::GridService.Grids.RK88Grid();
            rk88Grid.SetDataPath(gridPath);
            for (int nr = 0; nr < UTMPoints.Length; nr += 3)
            {
                double[] refxyh88 = rk88Grid.Interpolate(UTMPoints[nr], UTMPoints[nr + 1]);
                refh.Add(refxyh88[0]);
            }
            return refh.ToArray();
        }

        /// <summary>
        /// Appends every value returned by the preloaded EGM matrix for each point, so the output
        /// length is the point count times the length of each returned array. If the grid is not
        /// loaded, the result is empty.
        /// </summary>
        public double[] GetEGM96GL(double[] geoPoints)
        {
            List<double> refh = new List<double>();
            if (executiveEGM == null)
                return refh.ToArray();

            // This method passes true to Interpolate, while GetEGM96Coef passes false to the same
            // grid type. That flag is the only difference between the two lookups.
            bool isgeoid = true;
            for (int i = 0; i < geoPoints.Length; i += 3)
            {
                double[] vals = executiveEGM.Interpolate(geoPoints[i], geoPoints[i + 1],isgeoid);
                refh.AddRange(vals);
            }
            return refh.ToArray();
        }

        /// <summary>
        /// Per-call form that loads the EGM96 setting and interpolates with the flag false. Like
        /// GetEGM96GL, it concatenates whole result arrays per input triple.
        /// </summary>
        public double[] GetEGM96Coef(double[] geoPoints)
        {
            List<double> dlg = new List<double>();
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting(GridService.EGM96_15);
            global::GridService.Grids.EGMmatrix egm = new global::GridService.Grids.EGMmatrix();
            egm.SetDataPath(gridPath);
            for (int nr = 0; nr < geoPoints.Length; nr += 3)
            {
                double[] vals = egm.Interpolate(geoPoints[nr], geoPoints[nr + 1],false);
                dlg.AddRange(vals);
            }
            return dlg.ToArray();
        }

        /// <summary>
        /// Searches the directory named by the "WMM" setting for WMM*.xml files. It picks the file
        /// whose period covers the given date and returns its path, its grid name and its epoch.
        /// Element 0 holds an error text in angle-bracket tags when nothing matches.
        /// </summary>
        public string[] GetWMMInfo(DateTime Year)
        {
            string[] MainInfo = new string[3];
            AppConfigControl cCtrl = new AppConfigControl(this);
            string SthToRead = cCtrl.GetAbsoluteSetting("WMM");
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(SthToRead);
            // Files are checked in the order returned by GetFiles. Later files can overwrite
            // values set by earlier ones, so when periods overlap the last matching file wins.
            System.IO.FileInfo[] wmmFiles = di.GetFiles("WMM*.xml");
            foreach (System.IO.FileInfo fileinfo in wmmFiles)
            {
                string WMMFile = fileinfo.FullName;
                System.Xml.Linq.XDocument wmmXML = System.Xml.Linq.XDocument.Load(WMMFile);
                System.Xml.Linq.XElement infotag = wmmXML.Element("matrix").Element("info");
                GridInfo wmmDiy = new GridInfo(infotag);
                if (wmmDiy.XAdditionalInfo != null)
                {
                    System.Xml.Linq.XElement wmmAddInfo = wmmDiy.XAdditionalInfo;
                    // Missing period, start or end elements cause a null reference exception here.
                    // Only the length check below guards the values.
                    string startDate = wmmAddInfo.Element("period").Element("start").Value;
                    string endDate = wmmAddInfo.Element("period").Element("end").Value;
                    // Dates are read as yyyyMMdd from the first eight characters. For example,
                    // "20191231" gives year 2019, month 12, day 31. Shorter strings are skipped
                    // silently, and non-digit text throws in Convert.ToInt32.
                    if ((startDate.Length >= 8) && (endDate.Length >= 8))
                    {
                        DateTime dtStart = new DateTime(Convert.ToInt32(startDate.Substring(0, 4)), Convert.ToInt32(startDate.Substring(4, 2)), Convert.ToInt32(startDate.Substring(6, 2)));
                        DateTime dtEnd = new DateTime(Convert.ToInt32(endDate.Substring(0, 4)), Convert.ToInt32(endDate.Substring(4, 2)), Convert.ToInt32(endDate.Substring(6, 2)));
                        // The start date is inclusive and the end date exclusive. A date exactly
                        // on the end belongs to the next file's period.
                        if ((Year >= dtStart) && (Year < dtEnd))
                        {
                            MainInfo[0] = fileinfo.FullName;
                            MainInfo[1] = wmmDiy.GridName;
                            MainInfo[2] = wmmAddInfo.Element("epoch").Value;
                        }
                    }
                }
                else
                {
                    // A file without additional info writes this error into slot 0. A later file
                    // that matches will replace it, and a later match also prevents the "No data
                    // found" text below.
                    MainInfo[0] = "<error>no proper period definition in " + fileinfo.FullName + "</error>";
                }
            }
            // Only slot 0 is tested. When it is filled with an error, slots 1 and 2 stay null.
            if (String.IsNullOrEmpty(MainInfo[0]))
                MainInfo[0] = "<error>No data found for this " + Year.ToString() + "</error>";
            return MainInfo;
        }

        /// <summary>
        /// Maps a model year to a coefficient file setting and reads the coefficients from it. Only
        /// 2010, 2015 and 2019 have settings. With 0 the method returns an empty array without
        /// reading anything.
        /// </summary>
        public double[] GetWMMCOF(int model)
        {
            List<double> cof = new List<double>();
            string WMMFilePath = string.Empty;
            AppConfigControl cCtrl  = new AppConfigControl(this);
            if (model != 0)
            {
                switch (model)
                {
                    case 2010:
                        WMMFilePath = cCtrl.GetAbsoluteSetting("WMM2010");
                        break;
                    case 2015:
                        WMMFilePath = cCtrl.GetAbsoluteSetting("WMM2015");
                        break;
                    case 2019:
                        WMMFilePath = cCtrl.GetAbsoluteSetting("WMM2019");
                        break;
                    default:
                        break;  
                }
                // Any other non-zero year leaves WMMFilePath at its initial value, and GetData is
                // still called with it.
                Grids.WMMCOFmatrix wmmCOF = new Grids.WMMCOFmatrix();
                cof = wmmCOF.GetData(WMMFilePath);
            }

            return cof.ToArray();
        }

        /// <summary>
        /// Reads coefficients from a path chosen by the caller, without going through
        /// configuration.
        /// </summary>
        public double[] GetWMMCOF(string WMMFilePath)
        {
            List<double> cof = new List<double>();
            global::GridService.Grids.WMMCOFmatrix wmmCOF = new global::GridService.Grids.WMMCOFmatrix();
            cof = wmmCOF.GetData(WMMFilePath);
            return cof.ToArray();
        }

        /// <summary>
        /// Uses a grid built from the "Lambert72XYBelgie" setting to shift each x,y pair. The sign
        /// of fixit picks the mode: negative subtracts the shift, positive adds it, and zero
        /// returns the raw interpolation values. The output has the same length as the input.
        /// </summary>
        public double[] GetLamBelXYZ(double[] XYZLamPoints,int fixit)
        {
            AppConfigControl cCtrl = new AppConfigControl(this);
            string SthToRead = cCtrl.GetAbsoluteSetting("Lambert72XYBelgie");
            Grids.Lam72Grid lamBelgie = new Grids.Lam72Grid(SthToRead);
            double[] newValues = new double[XYZLamPoints.Length];
            for (int i = 0; i < XYZLamPoints.Length; i += 3)
            {
                double[] vals = lamBelgie.Interpolate(XYZLamPoints[i], XYZLamPoints[i + 1]);
                // Shifts are applied only when they are numbers and the third interpolated value
                // equals 1. For example, with input x = 100 and shift 0.5, the result is 99.5 when
                // fixit is below zero and 100.5 when it is above.
                if (fixit < 0)
                {
                    newValues[i] = XYZLamPoints[i];
                    if ((!Double.IsNaN(vals[0])) && (vals[2] == 1))
                        newValues[i] -= vals[0];
                    newValues[i + 1] = XYZLamPoints[i + 1];
                    if ((!Double.IsNaN(vals[1])) && (vals[2] == 1))
                        newValues[i + 1] -= vals[1];
                    newValues[i + 2] = XYZLamPoints[i + 2];
                }
                else if (fixit > 0)
                {
                    // This is the reverse of the branch above, so a point shifted one way and then
                    // the other returns to its input, as long as the grid gives the same shift
                    // both times.
                    newValues[i] = XYZLamPoints[i];
                    if ((!Double.IsNaN(vals[0])) && (vals[2] == 1))
                        newValues[i] += vals[0];
                    newValues[i + 1] = XYZLamPoints[i + 1];
                    if ((!Double.IsNaN(vals[1])) && (vals[2] == 1))
                        newValues[i + 1] += vals[1];
                    newValues[i + 2] = XYZLamPoints[i + 2];
                }
                else
                {
                    // Zero mode writes the interpolation result over the whole triple, and the
                    // input height is lost.
                    newValues[i] = vals[0];
                    newValues[i + 1] = vals[1];
                    newValues[i + 2] = vals[2];
                }
            }
            return newValues;
        }

        /// <summary>
        /// Looks up a height value from the "HeightBelgie" grid at each point's first two values.
        /// Negative fixit subtracts it from the third value, positive adds it, and zero replaces
        /// the third value with it. The first two values are always copied through.
        /// </summary>
        public double[] GetBelgiumH(double[] GeoEtrs89Points,int fixit)
        {
            AppConfigControl cCtrl = new AppConfigControl(this);
            string geoidPath = cCtrl.GetAbsoluteSetting("HeightBelgie");
            Grids.BelgiumHGrid belgiumHeights = new Grids.BelgiumHGrid(geoidPath);
            double[] newValues = new double[GeoEtrs89Points.Length];
            for (int i = 0; i < GeoEtrs89Points.Length; i += 3)
            {
                double vals = belgiumHeights.GetHeight(GeoEtrs89Points[i], GeoEtrs89Points[i + 1]);
                // A NaN lookup leaves the height unchanged in both signed modes.
                if (fixit < 0)
                {
                    newValues[i] = GeoEtrs89Points[i];
                    newValues[i + 1] = GeoEtrs89Points[i + 1];
                    newValues[i + 2] = GeoEtrs89Points[i + 2];
                    if (!Double.IsNaN(vals))
                        newValues[i + 2] -= vals;
                }
                else if (fixit > 0)
                {
                    newValues[i] = GeoEtrs89Points[i];
                    newValues[i + 1] = GeoEtrs89Points[i + 1];
                    newValues[i + 2] = GeoEtrs89Points[i + 2];
                    if (!Double.IsNaN(vals))
                        newValues[i + 2] += vals;
                }
                else
                {
                    newValues[i] = GeoEtrs89Points[i];
                    newValues[i + 1] = GeoEtrs89Points[i + 1];
                    // In zero mode, a NaN lookup is written as is, so points outside the grid come
                    // back with a NaN height.
                    newValues[i + 2] = vals;
                }
            }
            return newValues;
        }

        /// <summary>
        /// Undoes a grid correction on one point. It gets raw shifts from GetRDXY with fixit false,
        /// then adds them back to x and y, which is the reverse of the subtraction GetRDXY does
        /// with fixit true. The height is chosen from the optional extra values when they are
        /// present.
        /// </summary>
        public double[] GridCorrectedRDToEtrsGeo(double[] CorrectedRDpoint)
        {
            double[] etrsPoint = new double[3];
            // GetRDXY sizes its work from this array's length. For a 3- or 5-value point,
            // corrections[2] holds the flag from the grid. Any other length returns the -1/NaN/NaN
            // marker, whose NaN flag blocks the correction below.
            double[] corrections = GetRDXY(CorrectedRDpoint, false);
            etrsPoint[0] = CorrectedRDpoint[0];
            etrsPoint[1] = CorrectedRDpoint[1];
            etrsPoint[2] = CorrectedRDpoint[2];
            // With more than three values, slot 3 replaces the height when it is a number. If the
            // height is still NaN, slot 4 is tried. When slot 3 is used, the height in slot 2 is
            // ignored.
            if (CorrectedRDpoint.Count() > 3)
            {
                if (!Double.IsNaN(CorrectedRDpoint[3]))
                    etrsPoint[2] = CorrectedRDpoint[3];
                if ((Double.IsNaN(etrsPoint[2])) && (!Double.IsNaN(CorrectedRDpoint[4])))
                    etrsPoint[2] = CorrectedRDpoint[4];
            }
            // The correction is applied only when the grid flags the point with exactly 1.
            // Otherwise the input x and y are returned unchanged.
            if (corrections[2] == 1)
            {
                etrsPoint[0] += corrections[0];
                etrsPoint[1] += corrections[1];
            }
            return etrsPoint;
        }

        /// <summary>
        /// Finds the single EUREF station nearest to a point and returns six values. These are the
        /// station's two stored coordinates, the tree's Distance value, and its Vx, Vy and Vz
        /// velocity for the frame chosen by CheckOnFrameToUse. Any value that cannot be found stays
        /// 0.
        /// </summary>
        public double[] GetNearestEurefStationVelocity(double[] GeoPoints,string Frame)
        {
            AppConfigControl cCtrl = new AppConfigControl(this);
            string gridPath = cCtrl.GetAbsoluteSetting("EUREFstations");
            // A fixed "." decimal separator makes the velocity text parse the same way whatever
            // the current culture is.
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            double[] nearestVelocities = new double[6];
            Grids.EurefStations eurefStations = new Grids.EurefStations(gridPath);
            // The input is read as longitude first, but the tree is searched with latitude first.
            // The station point copied into slots 0 and 1 follows the tree's order.
            double dLat = GeoPoints[1];
            double dLon = GeoPoints[0];
            // Asking for one neighbour gives at most one node. An empty tree returns an empty
            // array, and then every output stays 0.
            KdTree.KdTreeNode<double, string>[] stations = eurefStations.StationTree.GetNearestNeighbours(new double[] { dLat, dLon }, 1);
            if (stations.Count() > 0)
            {
                KdTree.KdTreeNode<double, string> station = stations[0];
                nearestVelocities[0] = station.Point[0];
                nearestVelocities[1] = station.Point[1];
                // Distance is read from the tree object after the search, not from the node. This
                // only works if the tree stores the last search distance there.
                nearestVelocities[2] = eurefStations.StationTree.Distance;
                System.Xml.Linq.XElement vel = eurefStations.GetStationVelocity(station.Value);
                if (vel.Nodes().Count() > 0)
                {
                    // Only the first frame element whose ID equals the mapped frame name is used.
                    // If no ID matches, the velocities stay 0.
                    IEnumerable<System.Xml.Linq.XElement> isCurrentDateVel = vel.Elements("frame").Where(node => node.Element("ID").Value.CompareTo(CheckOnFrameToUse(Frame)) == 0);
                    if (isCurrentDateVel.Count() > 0)
                    {
                        System.Xml.Linq.XElement theRightVel = isCurrentDateVel.ElementAt(0);
                        nearestVelocities[3] = Convert.ToDouble(theRightVel.Element("Vx").Value, nfi);
                        nearestVelocities[4] = Convert.ToDouble(theRightVel.Element("Vy").Value, nfi);
                        nearestVelocities[5] = Convert.ToDouble(theRightVel.Element("Vz").Value, nfi);
                    }
                }
            }
            return nearestVelocities;
        }

        /// <summary>
        /// Maps the frame named in an XML string to the velocity frame ID used in the station file.
        /// Any ITRF frame maps to "IGb14". ETRF frames from 2008 onward map to "ETRF2014", and
        /// older ones map to "ETRF2000". Any other type gives an empty string.
        /// </summary>
        string CheckOnFrameToUse(string Frame)
        {
            string useThisFrame = string.Empty;
            // Frame must be XML whose root has a child "frame" element, for example a root holding
            // <frame>ETRF2010</frame>. Otherwise Parse or Value throws.
            string frameString = System.Xml.Linq.XElement.Parse(Frame).Element("frame").Value;
            // The first four characters are compared case-insensitively after ToUpper. Everything
            // after them must be an integer year, so "ETRF2010" gives "ETRF" and 2010. Text
            // shorter than four characters or with a non-numeric remainder throws.
            string type = frameString.Substring(0, 4).ToUpper();
            int year = Convert.ToInt32(frameString.Substring(4));
            if (type.Equals("ITRF"))
            {
                useThisFrame = "IGb14";
            }
            else if (type.Equals("ETRF"))
            {
                // For example, ETRF2010 has year 2010, which is at least 2008, so it maps to
                // "ETRF2014". ETRF2000 has year 2000 and maps to "ETRF2000".
                if (year >= 2008)
                    useThisFrame = "ETRF2014";
                else
                    useThisFrame = "ETRF2000";
            }
            return useThisFrame;
        }
    }
	#region unused, right-hand-side enembled grid info.
	/// <summary>
	/// Reads a grid's info element into point counts, corner coordinates and text fields. The
	/// numbers are parsed once in the constructor, and the text is read from the stored elements
	/// each time a property is used.
	/// </summary>
	public class GridInfo_B20191101
	{
		#region private properties
		private System.Xml.Linq.XElement basis;
		private System.Xml.Linq.XElement comment;
		private double[] info = new double[6];
		#endregion
		public GridInfo_B20191101(System.Xml.Linq.XElement infotag)
		{
			// en-US number format, so the corner and count values are parsed with "." as the
			// decimal separator whatever the machine culture is.
			System.Globalization.NumberFormatInfo nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
			nfi.NumberDecimalDigits = 20;
			basis = infotag.Element("base");
			System.Xml.Linq.XElement lowerleftcorner = infotag.Element("lowerleftcorner");
			System.Xml.Linq.XElement upperrightcorner = infotag.Element("upperrightcorner");
			comment = infotag.Element("comment");
			// The layout of info is fixed: 0 and 1 are the point counts, 2 and 3 the lower-left X
			// and Y, and 4 and 5 the upper-right X and Y. The min and max properties below depend
			// on this order. Any missing element throws here.
			info[0] = Convert.ToDouble(basis.Element("metric").Element("nrXpoint").Value, nfi);
			info[1] = Convert.ToDouble(basis.Element("metric").Element("nrYpoint").Value, nfi);
			info[2] = Convert.ToDouble(lowerleftcorner.Element("X").Value, nfi);
			info[3] = Convert.ToDouble(lowerleftcorner.Element("Y").Value, nfi);
			info[4] = Convert.ToDouble(upperrightcorner.Element("X").Value, nfi);
			info[5] = Convert.ToDouble(upperrightcorner.Element("Y").Value, nfi);
		}
		/// <summary>
		/// These text properties go back to the XML on each read, so a missing child element throws
		/// when the property is read, not in the constructor.
		/// </summary>
		public string MatrixUnit { get { return basis.Element("metric").Element("stepunit").Value; } }
		public string NrPointsInFile { get { return basis.Element("metric").Element("nrpitf").Value; } }
		public string BaseCRS { get { return basis.Element("crs").Value; } }
		public string Version { get { return comment.Element("name").Value; } }
		public string Description { get { return comment.Element("description").Value; } }
		public string AdditionalInfo { get { return comment.Element("annex").Value; } }
		/// <summary>
		/// maxX reads slot 4 and minY reads slot 3, matching the upper-right and lower-left
		/// positions set in the constructor.
		/// </summary>
		public double sizeX { get { return info[0]; } }
		public double sizeY { get { return info[1]; } }
		public double minX { get { return info[2]; } }
		public double maxX { get { return info[4]; } }
		public double minY { get { return info[3]; } }
		public double maxY { get { return info[5]; } }
	}
	#endregion
}
