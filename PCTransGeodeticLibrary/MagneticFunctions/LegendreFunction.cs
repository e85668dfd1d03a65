using System;

namespace PCTransGeodeticLibrary.MagneticFunctions
{
    /// <summary>
    /// Get the legendrefunctions for single and double derivated functions
    /// </summary>
    public class LegendreFunction
    {
        /// <summary>
        /// Both arrays are stored in triangular order: degree n and order m sit at n(n+1)/2 + m, so
        /// n = 2, m = 1 is index 4. They stay null when nMax is 0 or less.
        /// </summary>
        private double[] _Pcup;
        private double[] _dPcup;

        /// <summary>
        /// Get the Pcup values
        /// </summary>
        /// <returns>Pcup Results in an double array</returns>
        public double[] Pcup() { return _Pcup; }

        /// <summary>
        /// Get the dPcup values
        /// </summary>
        /// <returns>dPcup Results in an double array</returns>
        public double[] dPcup() { return _dPcup; }

        /// <summary>
        /// Geomagnetic schmidt semi-normalized associated Legendre functions
        /// and first derivatives.
        /// </summary>
        /// <param name="PhiInRad">Latitude in radians with a range from 
        /// -Math.PI/2 to Math.PI/2</param>
        /// <param name="nMax">Maximum internal degree of 
        /// the geomagnetic model</param>
        /// <param name="nTerms">Number of terms 
        /// in the geomagnetic model</param>
        public LegendreFunction(double PhiInRad,int nMax, int nTerms)
        {
            double x = Math.Sin(PhiInRad);

            // PcupHigh divides by z, the cosine of latitude. Points within 1e-10 of a pole
            // therefore always use PcupLow, whatever nMax is.
            if (nMax <= 16 || (1.0 - Math.Abs(x) < 1.0e-10))
            {
                if (nMax > 0)
                {
                    PcupLow(x, nMax, nTerms);
                }
            }
            else
            {
                if (nMax > 0)
                {
                    PcupHigh(x, nMax, nTerms);
                }
            }
        }

        /// <summary>
        /// Medium Latitude Algorithm to solve the schmidt semi-normalized
        /// associated legendre functions and first derivatives.
        /// </summary>
        /// <param name="x">Sinus of latitude which is already calculated</param>
        /// <param name="nMax">Maximum degree of spherical harmonics</param>
        /// <param name="nTerms">Number of terms in arrays</param>
        private void PcupLow(double x, int nMax, int nTerms)
        {
            // nTerms must be at least nMax(nMax+3)/2, the index of the last term; for nMax = 12
            // that is 90.
            _Pcup = new double[nTerms+1];
            _dPcup = new double[nTerms+1];

            int i, j, ll, lk, l;
            _Pcup[0] = 1.0;
            _dPcup[0] = 0.0;
            double z = Math.Sqrt((1.0 - x) * (1.0 + x));
            for (i = 1; i <= nMax; i++)
            {
                for (j = 0; j <= i; j++)
                {
                    ll = i * (i + 1) / 2 + j;
                    if (i == j)
                    {
                        lk = (i - 1) * i / 2 + j - 1;
                        _Pcup[ll] = z * _Pcup[lk];
                        _dPcup[ll] = z * _dPcup[lk] + x * _Pcup[lk];
                    }
                    else if (i == 1 && j == 0)
                    {
                        lk = (i - 1) * i / 2 + j;
                        _Pcup[ll] = x * _Pcup[lk];
                        _dPcup[ll] = x * _dPcup[lk] - z * _Pcup[lk];
                    }
                    else if (i > 1 && i != j)
                    {
                        lk = (i - 2) * (i - 1) / 2 + j;
                        l = (i - 1) * i / 2 + j;
                        // When j is i - 1 there is no degree i - 2 term of order j, so the
                        // recursion drops its second term.
                        if (j > i - 2)
                        {
                            _Pcup[ll] = x * _Pcup[l];
                            _dPcup[ll] = x * _dPcup[l] - z * _Pcup[l];
                        }
                        else
                        {
                            // k = ((i-1)² - j²) / ((2i-1)(2i-3)); for i = 2, j = 0 this is 1/3.
                            double k = (double)((double)(i - 1) *
                                (double)(i - 1) - 
                                (double)j * 
                                (double)j) / (double)((double)(2 * i - 1) * 
                                  (double)( 2 * i - 3));
                            _Pcup[ll] = x * _Pcup[l] - k * _Pcup[lk];
                            _dPcup[ll] = x * _dPcup[l] - z * 
                            _Pcup[l] - k * _dPcup[lk];

                        }
                    }
                }
            }
            // Turns the Gauss-normalized recursion values into Schmidt semi-normalized ones; order
            // 1 gets the extra factor 2 under the root. Example: index 3 (n = 2, m = 0) gets 1.5
            // and index 4 (n = 2, m = 1) gets 1.5·√(4/3) = √3.
            double[] factorial = new double[nTerms+1];
            factorial[0] = 1.0;
            for (i = 1; i <= nMax; i++)
            {
                ll = i * (i + 1) / 2;
                lk = (i - 1) * i / 2;
                factorial[ll] = factorial[lk] * (2 * i - 1) / i;
                for (j = 1; j <= i; j++)
                {
                    ll = i * (i + 1) / 2 + j;
                    lk = i * (i + 1) / 2 + j - 1;
                    factorial[ll] = factorial[lk] * Math.Sqrt((double)((i - j + 1) * (j == 1 ? 2 : 1)) / (double)(i + j));
                }
            }
            for (i = 1; i <= nMax; i++)
            {
                for (j = 0; j <= i; j++)
                {
                    ll = i * (i + 1) / 2 + j;
                    _Pcup[ll] = _Pcup[ll] * factorial[ll];
                    // The recursion gives derivatives with respect to colatitude; negating them
                    // gives derivatives with respect to latitude.
                    _dPcup[ll] = -_dPcup[ll] * factorial[ll];
                }
            }
        }

        /// <summary>
        /// High Latitude Algorithm to solve the schmidt semi-normalized
        /// associated legendre functions and first derivatives.
        /// 
        /// Uses arrays of square roots and recursion coefficients to avoid
        /// repeated function references. It is called for NMax above 16
        /// when the latitude is not within 1.0E-10 of the poles.
        /// </summary>
        /// <param name="x">value of the latitude  (the sine)</param>
        /// <param name="nMax">the maximum degree</param>
        /// <param name="nTerms">Number of terms in arrays</param>
        private void PcupHigh(double x, int nMax, int nTerms)
        {
            _Pcup = new double[nTerms + 1];
            _dPcup = new double[nTerms + 1];

            double[] zSqr = new double[nTerms + 1];
            double[] rootN = new double[nTerms + 1];
            double[] rootC = new double[nTerms + 1];
            // The running values are carried scaled by 1e-280 while rescalem holds 1e280 times
            // z^j. Multiplying the two restores each term, so the z^j factor of high orders does
            // not underflow during the recursion.
            double sqRt5 = 1.0E-280;  // Initial value for numerical stability
            // initialize rootN, rootC and zSqr arrays
            int i;
            for (i = 0; i <= 2 * nMax + 1; i++)
            {
                rootN[i] = Math.Sqrt((double)i);
            }
            int idx;
            // Fills rootC and zSqr at the same triangular index as the terms. The skip of 2 leaves
            // orders j-1 and j unset, and the recursion never reads them.
            idx = 2;
            for (int j = 2; j <= nMax; j++)
            {
                idx = idx + 1;
                rootC[idx] = ((double)(2 * j - 1)) / ((double)j);
                zSqr[idx] = ((double)(j - 1)) / ((double)j);
                for (int k = 1; k <= j - 2; k++)
                {
                    idx = idx + 1;
                    rootC[idx] = (2 * j - 1) / rootN[j + k] / rootN[j - k];
                    zSqr[idx] = (rootN[j - k - 1] * rootN[j + k - 1]) / rootN[j + k] / rootN[j - k];
                }
                idx = idx + 2;
            }
            double z = Math.Sqrt((1.0 - x) * (1.0 + x));
            double PcupI = 1;        // Initialize corner 
            _Pcup[0] = 1.0;            // Initialize 
            _dPcup[0] = 0.0;            // Initialize first colum

            double PcupLower = x;
            _Pcup[1] = PcupLower;
            _dPcup[1] = z;

            idx = 1;
            double PcupUpper;
            for (int j = 2; j <= nMax; j++)
            {
                idx = idx + j;
                PcupUpper = rootC[idx] * x * PcupLower - zSqr[idx] * PcupI;
                _Pcup[idx] = PcupUpper;
                // Zonal derivatives divide by z, which is why poles are excluded from this method.
                _dPcup[idx] = j * (PcupLower - x * PcupUpper) / z;
                PcupI = PcupLower;
                PcupLower = PcupUpper;
            }

            double P00 = rootN[2] * sqRt5;
            double rescalem = 1.0 / sqRt5;
            int model = 0;
            for (int j = 1; j <= nMax - 1; j++)
            {
                rescalem = rescalem * z;
                model = model + j + 1;
                P00 = P00 * rootN[2 * j + 1] / rootN[2 * j];
                _Pcup[model] = P00 * rescalem / rootN[2 * j + 1]; // PcupII
                _dPcup[model] = -j * x * _Pcup[model] / z;

                PcupI = P00 / rootN[2 * j + 1];

                idx = model + j + 1;
                PcupLower = x * rootN[2 * j + 1] * PcupI; // PcupIII
                _Pcup[idx] = PcupLower * rescalem;
                _dPcup[idx] = (PcupI * rescalem * rootN[2 * j + 1] - x * (j + 1) * _Pcup[idx]) / z;

                for (int k = j + 2; k <= nMax; k++)
                {
                    idx = idx + k;
                    PcupUpper = x * rootC[idx] * PcupLower - zSqr[idx] * PcupI;
                    _Pcup[idx] = PcupUpper*rescalem;
                    _dPcup[idx] = (rootN[k + j]*rootN[k - j] * 
                        (PcupLower*rescalem) - 
                        k * x * _Pcup[idx]) / z;
                    PcupI = PcupLower;
                    PcupLower = PcupUpper;
                }
            }
            rescalem = rescalem * z;
            // The last sectoral term, n = m = nMax, is done outside the loop because it has no
            // higher degree to recurse into.
            model = model + nMax + 1;
            P00 = P00 / rootN[2 * nMax];   // PcupIV last colum
            _Pcup[model] = P00*rescalem;
            _dPcup[model] = (-(double)nMax * x * _Pcup[model]) / z;
        }
    }
}
