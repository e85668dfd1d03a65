/*
 * Holds the Gauss coefficients of a spherical harmonic magnetic field model (main field G and H
 * plus their secular variation) and can build a copy of the model moved to a given date. It also
 * turns a geodetic point on the WGS84 ellipsoid into geocentric spherical coordinates and
 * precomputes the radius powers and longitude harmonics that a field evaluation needs. For a
 * model, set nMax, call SetCoefficients, then SetToDate. SphericalGeo builds its parts in order,
 * because each part needs the ones built before it.
 */
using System;

namespace PCTransGeodeticLibrary.MagneticFunctions
{
    public class MagneticModel
    {
        /// <summary>
        /// NaN means no date has been set; DecimalYear then falls back to Epoch.
        /// </summary>
        private double decimalYear = double.NaN;

        // Grid of maximum spherical harmonic degree nMax. Number of terms, nTerms = (nMax + 1)(nMax + 2)/2.

        private int _nMax; // Maximum degree of spherical harmonic model
        public DateTime EditionDate { get; set; }
        public DateTime CoeffGridEndDate { get; set; }
        public int Epoch { get; set; }

        public int nMax
        {
            // Maximum degree of spherical harmonic model

            get { return _nMax; }
            set
            {
                _nMax = value;
                // For example, nMax 12 gives 13*14/2 = 91 coefficients, counting degree n = 0.
                nTerms = ((_nMax + 1)*(_nMax + 2)/2);
            }
        }

        private double[] Main_field_G;
        private double[] Main_field_H;
        public int nMaxSecVar { get; set; } // Maximum degree of spherical harmonic_secvar model
        public string ModelName { get; set; }

        private double[] SecularVar_G;
        private double[] SecularVar_H;
        public bool UseSecularVariation { get; set; }
        public int nTerms { get; set; } // Total number of coefficients

        public MagneticModel()
        {
        }

        /// <summary>
        /// Grid must hold at least 4*nterms values, stored as four blocks: main G, main H, secular
        /// G, secular H. With nterms 91, H starts at 91, secular G at 182 and secular H at 273. A
        /// shorter grid throws IndexOutOfRangeException.
        /// </summary>
        public void SetCoefficients(double[] Grid, int nterms)
        {
            // Number of terms, nTerms = (nMax + 1)(nMax + 2)/2.

            Main_field_G = new double[nterms];
            Main_field_H = new double[nterms];
            SecularVar_G = new double[nterms];
            SecularVar_H = new double[nterms];

            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < nterms; j++)
                {
                    if (i == 0)
                    {
                        Main_field_G[j] = Grid[j];
                        continue;
                    }
                    if (i == 1)
                    {
                        Main_field_H[j] = Grid[j + i*nterms];
                        continue;
                    }
                    if (i == 2)
                    {
                        SecularVar_G[j] = Grid[j + i*nterms];
                        continue;
                    }
                    if (i == 3)
                    {
                        SecularVar_H[j] = Grid[j + i*nterms];
                    }
                }
            }
            // This replaces any nTerms that the nMax setter derived, so nterms decides the array
            // sizes used later.
            nTerms = nterms;
        }

        /// <summary>
        /// Returns a new model and leaves this one unchanged. Only nMax, nMaxSecVar,
        /// UseSecularVariation and nTerms are copied; the coefficients are rebuilt below.
        /// </summary>
        public MagneticModel SetToDate(DateTime tx)
        {
            var e1 = new MagneticModel();
            var eod = new DateTime(tx.Year, 12, 31);
            // Fraction of the year elapsed before this day. DayOfYear 183 in a 366-day year gives
            // Year + 182/366, about Year + 0.497.
            e1.decimalYear = (tx.Year + (double) (tx.DayOfYear - 1)/eod.DayOfYear);

            // Inisalise New Model
            e1.nMax = nMax;
            e1.nMaxSecVar = nMaxSecVar;
            e1.UseSecularVariation = UseSecularVariation;
            e1.nTerms = nTerms;

            // The new arrays start at zero, so index 0 (degree 0) is never written and stays 0.
            e1.Main_field_G = new double[nTerms];
            e1.Main_field_H = new double[nTerms];
            e1.SecularVar_G = new double[nTerms];
            e1.SecularVar_H = new double[nTerms];

            var NumSecVarTerms = e1.nMaxSecVar;
            // This is the index of the last term of degree nMaxSecVar (n = m = k): k(k+1)/2 + k.
            // For k = 12 that is 78 + 12 = 90.
            var SecTerms = (NumSecVarTerms*(NumSecVarTerms + 1)/2) + NumSecVarTerms;
            for (var n = 1; n <= nMax; n++)
            {
                for (var m = 0; m <= n; m++)
                {
                    // Packed index of degree n and order m. For example, n = 2 and m = 1 give 3 +
                    // 1 = 4. This needs nTerms of at least (nMax+1)(nMax+2)/2.
                    var index = (n*(n + 1)/2 + m);
                    if (index <= SecTerms)
                    {
                        // Linear propagation, G(t) = G + (t - Epoch)*SV, using this model's Epoch.
                        // UseSecularVariation is not checked here.
                        e1.Main_field_H[index] = Main_field_H[index] + ((e1.DecimalYear() - Epoch)*SecularVar_H[index]);
                        e1.Main_field_G[index] = Main_field_G[index] + ((e1.DecimalYear() - Epoch)*SecularVar_G[index]);
                        e1.SecularVar_H[index] = SecularVar_H[index];
                        e1.SecularVar_G[index] = SecularVar_G[index];
                    }
                    else
                    {
                        // Degrees above nMaxSecVar keep their epoch values, and their secular
                        // terms stay zero in the copy.
                        e1.Main_field_H[index] = Main_field_H[index];
                        e1.Main_field_G[index] = Main_field_G[index];
                    }
                }
            }
            return e1;
        }

        /// <summary>
        /// Gives the date set by SetToDate, or Epoch on a model that was never moved to a date.
        /// </summary>
        public double DecimalYear()
        {
            if (double.IsNaN(decimalYear)) return Epoch;
            return decimalYear;
        }

        /// <summary>
        /// Returns the internal array itself, so a caller's changes alter the model.
        /// </summary>
        public double[] MainFieldG()
        {
            return Main_field_G;
        }

        public double[] MainFieldH()
        {
            return Main_field_H;
        }

        public double[] SecularVarG()
        {
            return SecularVar_G;
        }

        public double[] SecularVarH()
        {
            return SecularVar_H;
        }
    }

    public class SphericalGeo
    {
        public readonly Ellipsoid WGS84Ellips;
        public readonly CoordSpherical coordSpherical;
        public readonly SphericalHarmonicVariables SphVariables;
        public readonly CoordGeodetic coordGeodetic;

        /// <summary>
        /// point is {longitude, latitude, height above ellipsoid}, with angles in degrees and
        /// height in km to match the ellipsoid axes. nMax sizes the precomputed harmonic arrays.
        /// </summary>
        public SphericalGeo(double[] point, int nMax)
        {
            WGS84Ellips = new Ellipsoid();
            coordGeodetic = new CoordGeodetic(point);
            coordSpherical = new CoordSpherical(this.coordGeodetic, this.WGS84Ellips);
            SphVariables = new SphericalHarmonicVariables(this.WGS84Ellips, this.coordSpherical, nMax);
        }
    }

    public class Ellipsoid
    {
        public readonly double a; // semi-major axis of the ellipsoid in km
        public readonly double b; // semi-minor axis of the ellipsoid in km
        public readonly double fla; // flattening
        public readonly double epssq; // first eccentricity squared
        public readonly double eps; // first eccentricity
        public readonly double re; // mean radius of  ellipsoid

        public Ellipsoid()
        {
            // The WGS84 axes are in km. re is the reference radius used in the re/r ratio, not
            // derived from the axes.
            a = 6378.137;
            b = 6356.7523142;
            fla = 1/298.257223563;
            // The eccentricity is computed from the two axes, not from the flattening.
            eps = Math.Sqrt(1 - (b*b)/(a*a));
            epssq = (eps*eps);
            re = 6371.2;
        }
    }

    public class CoordSpherical
    {
        public readonly double phig;
        public readonly double lambda;
        public readonly double r;

        public CoordSpherical(CoordGeodetic Coordinate, Ellipsoid ellips)
        {
            double cos0 = Math.Cos(GeodeticFunctions.DtR(Coordinate.phi));
            double sin0 = Math.Sin(GeodeticFunctions.DtR(Coordinate.phi));
            // sl0 is the prime vertical radius of curvature. x and z are the point's distance from
            // the polar axis and from the equatorial plane.
            var sl0 = ellips.a/Math.Sqrt(1.0 - ellips.epssq*sin0*sin0);
            var x = ((sl0) + Coordinate.HeightAboveEllipsoid)*cos0;
            var z = ((sl0)*(1 - ellips.epssq) + Coordinate.HeightAboveEllipsoid)*sin0;
            r = Math.Sqrt(x*x + z*z);
            var sinpsi = z/r;
            // Geocentric latitude in degrees. On the equator sin0 is 0, so phig is 0 and r = a +
            // height.
            phig = GeodeticFunctions.RtD(Math.Asin(sinpsi));
            lambda = Coordinate.lambda;
        }
    }

    public class CoordGeodetic
    {
        public readonly double phi;
        public readonly double lambda;
        public readonly double HeightAboveEllipsoid;
        public readonly double HeightAboveGeoid;

        public CoordGeodetic(double[] inputCoordinate)
        {
            // The input order is longitude first, then latitude, then height.
            phi = inputCoordinate[1];
            lambda = inputCoordinate[0];
            HeightAboveEllipsoid = inputCoordinate[2];
            HeightAboveGeoid = 0;
        }
    }

    /** @class SphericalHarmonicVariables
     * @brief Computes variables of interest that will be used later        *
     *                                                                      *
     * This function computes the variables:                                *
     * - RelativeRadiusPower[n]= (_re/r)^(n+2) for n = 0 to nMax            *
     * - cos_mlambda[m] = cos(m*lambda) for m = 0 to nMax                   *
     * - sin_mlambda[m] = sin(m*lambda) for m = 0 to nMax                   */

    public class SphericalHarmonicVariables
    {
        public readonly double[] RelativeRadiusPower;
        public readonly double[] cos_mlambda;
        public readonly double[] sin_mlambda;

        public SphericalHarmonicVariables(Ellipsoid ellipsoid, CoordSpherical coordSpherical, int nMax)
        {
            // Index 1 is written below, so nMax must be at least 1.
            RelativeRadiusPower = new double[nMax + 1];
            cos_mlambda = new double[nMax + 1];
            sin_mlambda = new double[nMax + 1];

            cos_mlambda[0] = 1.0;
            sin_mlambda[0] = 0.0;

            cos_mlambda[1] = Math.Cos(GeodeticFunctions.DtR(coordSpherical.lambda));
            sin_mlambda[1] = Math.Sin(GeodeticFunctions.DtR(coordSpherical.lambda));

            // Starting from (re/r)^2, each loop step below multiplies by re/r once more. When r
            // equals re, every entry is 1.
            RelativeRadiusPower[0] = (ellipsoid.re/coordSpherical.r)*(ellipsoid.re/coordSpherical.r);

            // Compute relative radius powers
            for (var m = 1; m <= nMax; m++)
            {
                RelativeRadiusPower[m] = RelativeRadiusPower[m - 1]*(ellipsoid.re/coordSpherical.r);
            }

            // Compute Cos and Sin multiples of lambda
            for (var m = 2; m <= nMax; m++)
            {
                // Angle-addition recurrence: cos and sin of (m-1)λ + λ come from the previous
                // order and order 1, so no further trig calls are needed.
                cos_mlambda[m] = cos_mlambda[m - 1]*cos_mlambda[1] - sin_mlambda[m - 1]*sin_mlambda[1];
                sin_mlambda[m] = cos_mlambda[m - 1]*sin_mlambda[1] + sin_mlambda[m - 1]*cos_mlambda[1];
            }
        }

    }
}
