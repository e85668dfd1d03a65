/*
 * Holds the per-point tables used by the geoid series: sin and cos of m times longitude, and
 * Legendre values. Each table has 363 slots filled with NaN, so any slot that neither DSCML nor
 * the Legendre routine writes stays NaN.
 */
using System;

namespace GridService.Grids
{
    public class GeoideHeight
    {
        public double[] Sinml; // SIN(M*LON)
        public double[] Cosml; // COS(M*LON)
        public double[] Rleg; // legendre functions
        public GeoideHeight()
        {
            Sinml = new double[363];
            Cosml = new double[363];
            Rleg = new double[363];
            for (int i = 0; i < 363; i++)
            {
                Sinml[i] = Double.NaN;
                Cosml[i] = Double.NaN;
                Rleg[i] = Double.NaN;
            }
        }
        public void DSCML(double Lon, int NMAX)
        {   //*******************PURPOSE*************************************************
            // TO COMPUTE THE TABLES OF SIN(M*LON) AND COS(M*LON) BASED ON THE
            //  GIVEN LONGITUDE.
            //  INPUT:LON(LONGITUDE),NMAX(COEFFICIENTS LIMIT)
            //  FILES WITH I/O UNIT NO. : NONE
            //**************************************************************************
            double SL = Math.Sin(Lon);
            double CL = Math.Cos(Lon);
            // m = 1 and 2 are seeded directly. The loop then applies sin(mλ) = 2cosλ·sin((m−1)λ) −
            // sin((m−2)λ), and the same form for cos, so NMAX must stay below 363. Index 0 stays
            // NaN.
            Sinml[1] = SL;
            Cosml[1] = CL;
            Sinml[2] = 2 * CL * SL;
            Cosml[2] = 2 * CL * CL - 1;
            for (int m = 3; m <= NMAX; m++)
            {
                Sinml[m] = 2 * CL * Sinml[m - 1] - Sinml[m - 2];
                Cosml[m] = 2 * CL * Cosml[m - 1] - Cosml[m - 2];
            }
            return;
        }
    }
}
