using System;

namespace GridService.Grids
{
    /// <summary>
    /// Work arrays are indexed from 1 and slot 0 stays 0.0. In Legendre, slot n of RLNN, Rleg and
    /// DLEG holds degree n-1.
    /// </summary>
    public class LegFDN
    {
        public double[] RLNN;
        public double[] DLEG;
        public double[] DRTS;
        public double[] DIRT;

        public LegFDN(int NMAX)
        {
            //LegFDN legendre.for
            int i1;
            int i2;
            int j;

            // Legendre writes up to index NMAX+1 here, so NMAX must not exceed 360.
            RLNN = new double[362];
            DLEG = new double[362];

            // Indices up to 2*NMAX+1 are filled and must fit below 1301.
            DRTS = new double[1301];
            DIRT = new double[1301];

            for (i1 = 0; i1 < 362; i1++)
            {
                RLNN[i1] = 0.0;
                DLEG[i1] = 0.0;
            }

            for (i2 = 0; i2 < 1301; i2++)
            {
                DRTS[i2] = 0.0;
                DIRT[i2] = 0.0;
            }

            // Square roots are tabulated once so the recursions only multiply. For example, NMAX=2
            // fills DRTS[1..5].
            j = 2 * NMAX + 1;
            for (i1 = 1; i1 <= j; i1++)
            {
                DRTS[i1] = Math.Sqrt((double)i1);
                DIRT[i1] = 1.0 / DRTS[i1];
            }
        } // Einde LegFDN

        public void Legendre(int M, int NMAX, int flag, double THETA, GeoideHeight GH)
        {
            int N = NMAX + 1;
            double cost = Math.Cos(THETA);
            double sint = Math.Sin(THETA);
            double dk = 0.0;

            // dk stays 0 when flag is 1 or THETA is 0. The derivative block below is skipped in
            // those cases.
            if ((flag != 1) && (THETA != 0.0))
                dk = 1.0 / sint;

            // Drie startwaarden zijn nodig voor iteratie
            int i = M + 1;
            int j = (M + 2);
            int k = (M + 3);
            RLNN[1] = 1.0;
            RLNN[2] = sint * DRTS[3];

            // Each step multiplies by sqrt((2m+1)/(2m))*sint. For example, RLNN[3] =
            // sqrt(5/4)*sint*RLNN[2].
            for (int l = 3; l <= i; l++)
            {
                int m = l - 1;
                int n = 2 * m;
                RLNN[l] = DRTS[n + 1] * DIRT[n] * sint * RLNN[l - 1];
            }

            /*
            De volgende stap is het vullen van RLEG. Voor sommige specifieke
            m-waarden, doen we dat hier. Om te beginnen, voor n=m (waarbij
            m > 1: anders begint de zaak bij n=0)
            */
            if (M <= 1)
            {
                if (M != 0) //  then
                {
                    GH.Rleg[2] = RLNN[2];
                    GH.Rleg[3] = DRTS[5] * cost * GH.Rleg[2];
                }
                else
                {
                    GH.Rleg[1] = 1.0;
                    GH.Rleg[2] = cost * DRTS[3];
                }
            } // end if (M <= 1)

            GH.Rleg[i] = RLNN[i];

            // Terwijl op andere plaatsen, bewegen we eerst omhoog langs n, waarbij n=m
            if (j <= N)
            {
                // Degree M+1 needs only degree M. From M+2 on, the recursion also uses slot n-2.
                GH.Rleg[j] = DRTS[2 * i + 1] * cost * GH.Rleg[i];
                if (k <= N)
                {
                    for (int n = k; n <= N; n++)
                    {
                        int ir = n - 1;
                        if (M != 0 || ir >= 2) // Geen null
                        {
                            if (M != 1 || ir >= 3) // Geen eerste orde
                            {
                                int m = 2 * ir;
                                GH.Rleg[n] = DRTS[m + 1] * DIRT[ir + M] * DIRT[ir - M] * (DRTS[m - 1] * cost * GH.Rleg[n - 1] - DRTS[ir + M - 1] * DRTS[ir - M - 1] * DIRT[m - 3] * GH.Rleg[n - 2]);
                            }
                        }
                    }
                } // if (k <= N)
            }// if (j <= N)

            /*
            Nu de derivaat, maar alleen als flag ongelijk aan 1 is.
            */
            if (sint != 0.0 && flag != 1)
            {
                // Starten met RLNN(0), RLNN(1), RLNN(2)
                RLNN[1] = 0.0;
                // RLNN is overwritten with derivatives by the product rule. dp keeps the old value
                // of the previous slot.
                double dp = RLNN[2];
                RLNN[2] = DRTS[3] * cost;

                for (int n = 3; n <= i; n++)
                {
                    int j3 = n - 1;
                    int k3 = 2 * j3;
                    double dpo = RLNN[n];
                    RLNN[n] = DRTS[(k3 + 1)] * DIRT[k3] * (sint * RLNN[j3] + cost * dp);
                    dp = dpo;
                }
                DLEG[i] = RLNN[i];
                if (j <= N)
                {
                    // Reads the Rleg values filled above, so it must run after them.
                    for (int n = j; n <= N; n++)
                    {
                        int l3 = n - 1;
                        int m3 = l3 * 2;
                        DLEG[n] = dk * ((l3 * GH.Rleg[n] * cost) - DRTS[l3 - M] * DRTS[(l3 + M)] * DRTS[(m3 + 1)] * DIRT[m3 - 1] * GH.Rleg[l3]);
                    }
                }
            }
        } // Einde Legendre
    } // Einde LegFDN
}// Einde GridService.Grids
