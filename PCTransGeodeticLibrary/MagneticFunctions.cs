/*
 * Computes a set of geomagnetic values for one date and point from a spherical-harmonic
 * coefficient grid. The constructor builds the reference model once. Each GetWMMValues call then
 * runs these steps in order: derive a date-adjusted model with SetToDate; build the point's
 * spherical variables and Legendre functions; sum the main-field terms and the secular-variation
 * terms; rotate both vectors by the same angle; and pass them to GeoMagneticElements. The per-call
 * results are kept in instance fields that each call overwrites, so two calls on one instance
 * share that state.
 */
using System;

namespace PCTransGeodeticLibrary
{
    public class WMMmodel
    {
        /// <summary>
        /// Reference-epoch model built once in the constructor; every GetWMMValues call derives
        /// TxMagneticModel from it, so it is only read after construction.
        /// </summary>
        private MagneticFunctions.MagneticModel T0MagneticModel;
        private MagneticFunctions.MagneticModel TxMagneticModel;
        private MagneticFunctions.SphericalGeo SphVariables;
        private MagneticFunctions.LegendreFunction Legendre;

        /// <summary>
        /// modelSettings must hold at least four entries: [0] epoch, [1] the value handed to
        /// SetCoefficients with CoeffGrid, [2] nMax for the main field, [3] nMaxSecVar for the
        /// secular variation.
        /// </summary>
        public WMMmodel(double[] CoeffGrid, int[] modelSettings)
        {
            T0MagneticModel = new PCTransGeodeticLibrary.MagneticFunctions.MagneticModel();
            T0MagneticModel.SetCoefficients(CoeffGrid, modelSettings[1]);
            T0MagneticModel.Epoch = modelSettings[0];
            T0MagneticModel.nMax = modelSettings[2];
            T0MagneticModel.nMaxSecVar = modelSettings[3];
        }

        public double[] GetWMMValues(DateTime Tx, double[] Point)
        {
            TxMagneticModel = T0MagneticModel.SetToDate(Tx);

            SphVariables = new PCTransGeodeticLibrary.MagneticFunctions.SphericalGeo(Point, TxMagneticModel.nMax);

            // The spherical coordinate phig is passed through DtR before the Legendre functions
            // are built, sized by the dated model's nMax and nTerms; the secular sums below reuse
            // these same values.
            double dlambda = GeodeticFunctions.DtR(SphVariables.coordSpherical.phig);
            Legendre = new PCTransGeodeticLibrary.MagneticFunctions.LegendreFunction(dlambda, TxMagneticModel.nMax, TxMagneticModel.nTerms);

            // Main-field sums come back as [Bx, By, Bz] in the spherical frame and are rotated
            // before use.
            double[] MagneticSummations = DoSummations(Legendre, TxMagneticModel, SphVariables);
            double[] Mtemp = RotateMagneticVector(SphVariables, MagneticSummations);


            // Secular-variation sums use the same Legendre and spherical values;
            // DoSummationsSecVar also sets UseSecularVariation on TxMagneticModel.
            double[] MagneticSummationsS = DoSummationsSecVar(Legendre, TxMagneticModel, SphVariables);
            double[] Mtemp2 = RotateMagneticVector(SphVariables, MagneticSummationsS);

            // Elements are built from the rotated main-field vector first; SecVarElements then
            // adds the rotated secular vector, and GetValues runs after both.
            MagneticFunctions.GeoMagneticElements GeomagneticElements = new MagneticFunctions.GeoMagneticElements(Mtemp);
            GeomagneticElements.SecVarElements(Mtemp2);

            return GeomagneticElements.GetValues();
        }

        /// <summary>
        /// For each degree n and order m, every term is scaled by RelativeRadiusPower[n] and
        /// combines the G and H coefficients with cos/sin of m·lambda. Bz weights the term by
        /// (n+1)·P, By by m·P and Bx by dP, all accumulated by subtraction or addition as shown.
        /// </summary>
        private double[] DoSummations(MagneticFunctions.LegendreFunction legendre, MagneticFunctions.MagneticModel TxMagModel, MagneticFunctions.SphericalGeo Sph)
        {
            double[] MagneticSummations = new double[3];
            double Bx = 0.0;
            double By = 0.0;
            double Bz = 0.0;
            // n starts at 1, so the degree-0 slot (index 0) of the coefficient arrays is never
            // read.
            for (int n = 1; n <= TxMagModel.nMax; n++)
            {
                for (int m = 0; m <= n; m++)
                {
                    // Packs (n, m) into a flat triangular array: n=1,m=0 gives 1; n=1,m=1 gives 2;
                    // n=2,m=1 gives 4.
                    int index = (((n) * (n + 1)) / 2) + m;
                    Bz -= Sph.SphVariables.RelativeRadiusPower[n] *
                             (TxMagModel.MainFieldG()[index] * Sph.SphVariables.cos_mlambda[m] +
                             TxMagModel.MainFieldH()[index] * Sph.SphVariables.sin_mlambda[m]) *
                            (n + 1) * ((legendre.Pcup()[index]));

                    By += Sph.SphVariables.RelativeRadiusPower[n] *
                             (TxMagModel.MainFieldG()[index] * Sph.SphVariables.sin_mlambda[m] -
                             TxMagModel.MainFieldH()[index] * Sph.SphVariables.cos_mlambda[m]) *
                             (m) * ((legendre.Pcup()[index]));

                    Bx -= Sph.SphVariables.RelativeRadiusPower[n] *
                             (TxMagModel.MainFieldG()[index] * Sph.SphVariables.cos_mlambda[m] +
                             TxMagModel.MainFieldH()[index] * Sph.SphVariables.sin_mlambda[m]) *
                             (legendre.dPcup()[index]);
                }
            }

            //special case for By, if latitude is at the poles.

            double theta = GeodeticFunctions.DtR(Sph.coordSpherical.phig);
            double costheta = Math.Cos(theta);
            // By holds m·P terms that still need dividing by cos(theta); when |cos| is 1e-10 or
            // less (a pole), the division is skipped and By is rebuilt from a recurrence instead.
            if (Math.Abs(costheta) > 1.0E-10)
            {
                By = By / costheta;
            }
            else
            {
                //Special Calulation for Y-Component Earth Magnetic Vector
                double[] schmidtQuasiNorm1 = new double[TxMagModel.nMax + 1];
                // schmidtQuasiNorm1[n] holds a recurrence value per degree; only element [0] of
                // schmidtQuasiNorm2 is used, as a running scalar.
                schmidtQuasiNorm1[0] = 1.0;

                double[] schmidtQuasiNorm2 = new double[TxMagModel.nMax + 1];
                schmidtQuasiNorm2[0] = 1.0;

                By = 0.0;
                double sinLambda2 = Math.Sin(theta);
                for (int n = 1; n <= TxMagModel.nMax; n++)
                {
                    // Selects the m=1 coefficient of each degree: n=1 gives 2, n=2 gives 4, n=3
                    // gives 7.
                    int index = (n) * (n + 1) / 2 + 1;
                    // Running factor k1_n = k1_{n-1}·(2n−1)/n: n=1 gives 1, n=2 gives 1.5, n=3
                    // gives 2.5.
                    double k1 = (double)(schmidtQuasiNorm2[0] * (2 * n - 1) / n);
                    // Scales k1 by sqrt(2n/(n+1)): n=1 gives 1·1 = 1; n=2 gives 1.5·sqrt(4/3) ≈
                    // 1.732.
                    double schmidtQuasiNorm3 =
                      (double)(k1 * Math.Sqrt((double)(n * 2) / (double)(n + 1)));
                    schmidtQuasiNorm2[0] = k1;

                    if (n == 1)
                    {
                        schmidtQuasiNorm1[n] = schmidtQuasiNorm1[n - 1];
                    }
                    else
                    {
                        // The second-order recurrence term is zero at n=2 ((1−1)/(3·1)), so
                        // schmidtQuasiNorm1[2] = sin·schmidtQuasiNorm1[1]; at n=3 it is 3/15 =
                        // 0.2.
                        double Schmidttemp = (double)(((n - 1) * (n - 1)) - 1) / (double)((2 * n - 1) * (2 * n - 3));
                        schmidtQuasiNorm1[n] =
                          ((sinLambda2 * schmidtQuasiNorm1[n - 1]) - (Schmidttemp * schmidtQuasiNorm1[n - 2]));
                    }

                    // Only the m=1 term of each degree contributes to By at the pole, with no
                    // division by cos(theta).
                    By = By + Sph.SphVariables.RelativeRadiusPower[n] * (((TxMagModel.MainFieldG()[index] * Sph.SphVariables.sin_mlambda[1]) - (TxMagModel.MainFieldH()[index] * Sph.SphVariables.cos_mlambda[1]))) * (schmidtQuasiNorm1[n]) *
                         (schmidtQuasiNorm3);
                }
            }

            // Output order is [Bx, By, Bz]; RotateMagneticVector relies on this order.
            MagneticSummations[0] = Bx;
            MagneticSummations[1] = By;
            MagneticSummations[2] = Bz;
            return MagneticSummations;
        }

        /// <summary>
        /// Same summation as DoSummations but with SecularVarG/H, and its main loop runs to
        /// nMaxSecVar. The pole branch below still loops to nMax.
        /// </summary>
        private double[] DoSummationsSecVar(MagneticFunctions.LegendreFunction legendre, MagneticFunctions.MagneticModel TxMagModel, MagneticFunctions.SphericalGeo Sph)
        {
            double[] MagneticSummationsSecVar = new double[3];
            // Mutates the model passed in, which is the caller's TxMagneticModel.
            TxMagModel.UseSecularVariation = true;

            double Bx = 0.0;
            double By = 0.0;
            double Bz = 0.0;
            for (int n = 1; n <= TxMagModel.nMaxSecVar; n++)
            {
                for (int m = 0; m <= n; m++)
                {
                    int index = (((n) * (n + 1)) / 2) + m;
                    Bz -= Sph.SphVariables.RelativeRadiusPower[n] *
                             (TxMagModel.SecularVarG()[index] * Sph.SphVariables.cos_mlambda[m] +
                             TxMagModel.SecularVarH()[index] * Sph.SphVariables.sin_mlambda[m]) *
                            (n + 1) * ((legendre.Pcup()[index]));

                    By += Sph.SphVariables.RelativeRadiusPower[n] *
                             (TxMagModel.SecularVarG()[index] * Sph.SphVariables.sin_mlambda[m] -
                             TxMagModel.SecularVarH()[index] * Sph.SphVariables.cos_mlambda[m]) *
                             (m) * ((legendre.Pcup()[index]));

                    Bx -= Sph.SphVariables.RelativeRadiusPower[n] *
                             (TxMagModel.SecularVarG()[index] * Sph.SphVariables.cos_mlambda[m] +
                             TxMagModel.SecularVarH()[index] * Sph.SphVariables.sin_mlambda[m]) *
                             (legendre.dPcup()[index]);
                }
            }

            //special case for By, if latitude is at the poles.

            double theta = GeodeticFunctions.DtR(Sph.coordSpherical.phig);
            double costheta = Math.Cos(theta);
            if (Math.Abs(costheta) > 1.0E-10)
            {
                By = By / costheta;
            }
            else
            {
                //Special Calulation for Y-Component Earth Magnetic Vector
                double[] schmidtQuasiNorm1 = new double[TxMagModel.nMax + 1];
                schmidtQuasiNorm1[0] = 1.0;

                double[] schmidtQuasiNorm2 = new double[TxMagModel.nMax + 1];
                schmidtQuasiNorm2[0] = 1.0;

                By = 0.0;
                double sinLambda2 = Math.Sin(theta);
                for (int n = 1; n <= TxMagModel.nMax; n++)
                {
                    int index = (n) * (n + 1) / 2 + 1;
                    double k1 = (double)(schmidtQuasiNorm2[0] * (2 * n - 1) / n);
                    double schmidtQuasiNorm3 =
                      (double)(k1 * Math.Sqrt((double)(n * 2) / (double)(n + 1)));
                    schmidtQuasiNorm2[0] = k1;

                    if (n == 1)
                    {
                        schmidtQuasiNorm1[n] = schmidtQuasiNorm1[n - 1];
                    }
                    else
                    {
                        double Schmidttemp = (double)(((n - 1) * (n - 1)) - 1) / (double)((2 * n - 1) * (2 * n - 3));
                        schmidtQuasiNorm1[n] =
                          ((sinLambda2 * schmidtQuasiNorm1[n - 1]) - (Schmidttemp * schmidtQuasiNorm1[n - 2]));
                    }

                    By = By + Sph.SphVariables.RelativeRadiusPower[n] * (((TxMagModel.SecularVarG()[index] * Sph.SphVariables.sin_mlambda[1]) - (TxMagModel.SecularVarH()[index] * Sph.SphVariables.cos_mlambda[1]))) * (schmidtQuasiNorm1[n]) *
                         (schmidtQuasiNorm3);
                }
            }

            MagneticSummationsSecVar[0] = Bx;
            MagneticSummationsSecVar[1] = By;
            MagneticSummationsSecVar[2] = Bz;
            return MagneticSummationsSecVar;
        }

        /// <summary>
        /// Rotates X and Z about the Y axis by psi, the difference between the spherical phig and
        /// the geodetic phi passed through DtR; Y is copied unchanged. When psi is 0, the output
        /// equals the input.
        /// </summary>
        private double[] RotateMagneticVector(MagneticFunctions.SphericalGeo Sph, double[] MagneticSummations)
        {
            double[] Brtn = new double[3];
            double psi = GeodeticFunctions.DtR(Sph.coordSpherical.phig - Sph.coordGeodetic.phi);
            Brtn[2] = MagneticSummations[0] * Math.Sin(psi) + MagneticSummations[2] * Math.Cos(psi);
            Brtn[0] = MagneticSummations[0] * Math.Cos(psi) - MagneticSummations[2] * Math.Sin(psi);
            Brtn[1] = MagneticSummations[1];

            return Brtn;
        }

    }
}
