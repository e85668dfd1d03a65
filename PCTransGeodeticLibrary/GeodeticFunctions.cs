/*
 * Provides ellipsoidal computations for geodesic and loxodrome (rhumb) lines, with X as longitude
 * and Y as latitude in radians and distances in axis units. Four primitives do most of the work:
 * inverse and direct solutions for the geodesic and for the loxodrome. The composite routines
 * (perpendicular foot, line crossing, line–circle, circle–circle and tangent constructions)
 * repeatedly solve an inverse problem, move a point with a direct problem, and stop at a tolerance
 * or an iteration cap. Many routines overwrite points, azimuths and Distance on the GeoLine and
 * GeoPoint objects they are given. Array results use NaN for absent values, and several put an
 * error code in slot 1 with NaN in slot 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCTransGeodeticLibrary
{
    /// <summary>
    /// Has only static members and no fields, so all working state lives in the line, point and
    /// circle objects passed in or created locally; callers that need their inputs unchanged must
    /// pass copies.
    /// </summary>
    public class GeodeticFunctions
    {
        /// <summary>
        /// Densifies a closed ring of vertices in radians and returns vertices plus intermediate
        /// points, spaced at most about stepsize/flag along each edge. Equator and pole edges are
        /// stepped linearly in longitude, meridian edges get no extra points, and geodesic or
        /// loxodrome edges are sampled with the direct routines. If a loxodrome step runs into a
        /// pole, the list is cleared and returned empty.
        /// </summary>
        public static List<PCTransGeodeticLibrary.PLC.GeoPoint> interpol(PCTransGeodeticLibrary.PLC.ellipsoid dc, double stepsize, int flag, List<PCTransGeodeticLibrary.PLC.GeoPoint> LinePointsInRad)
        {
            List<PCTransGeodeticLibrary.PLC.GeoPoint> points = new List<PCTransGeodeticLibrary.PLC.GeoPoint>();
            // The copy keeps the caller's list unchanged when the closing vertex is appended; an
            // empty input makes ElementAt(0) throw ArgumentOutOfRangeException.
            LinePointsInRad = new List<PCTransGeodeticLibrary.PLC.GeoPoint>(LinePointsInRad);
            // Appending the first vertex makes the last edge run back to the start, which is why
            // the loop stops at Count - 1 edges.
            LinePointsInRad.Add(LinePointsInRad.ElementAt(0));

            PCTransGeodeticLibrary.PLC.GeoLine Line;
            double distance = Double.NaN, residu = Double.NaN, L = Double.NaN;
            // forever ends the outer loop after the closing edge or after a failed direct
            // solution; j is the edge index and advances only once an edge has been fully emitted.
            bool forever = true;
            int j = 0;

            do
            {
                
                Line = new PCTransGeodeticLibrary.PLC.GeoLine(LinePointsInRad.ElementAt(j), LinePointsInRad.ElementAt(j + 1));
                Line.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic;
                // An end point whose Z is exactly 10.0000 makes its edge a loxodrome; every other
                // edge stays geodetic.
                if (Line.PointB().Z == 10.0000)
                    Line.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

                // Only the first vertex is added here; every later vertex enters as the end point
                // of the edge before it.
                if (j == 0)
                    points.Add(Line.PointA().Copy());

                if (Line.LineOnEquatorNSpole())//line lengte along circle on equator or circle on pool
                {
                    // sign is +1 for an eastward edge and -1 for a westward one, so the angular
                    // step below moves toward LamB.
                    double sign = (Line.LamB() - Line.LamA()) / Math.Abs(Line.LamB() - Line.LamA());
                    distance = Math.Abs(Line.LamA() - Line.LamB()) * dc.axis;
                    // The edge is cut into equal parts no longer than stepsize, and flag halves
                    // them again. Example: 25000 m at stepsize 10000 gives (int)2.5 + 1 = 3 parts
                    // of 8333.3 m, or 4166.7 m with flag 2.
                    residu = distance / ((int)(distance / stepsize) + 1) / flag;
                    // Dividing by the axis turns the metre step back into a signed longitude step
                    // in radians.
                    residu = sign * residu / dc.axis;

                    // Starting one step before LamA makes the first pass of the loop land exactly
                    // on LamA.
                    L = Line.LamA() - residu;
                    do
                    {
                        L += residu;
                        // Each generated point copies PointB, so it keeps PointB's latitude,
                        // height and datum, and only X is replaced.
                        PCTransGeodeticLibrary.PLC.GeoPoint a = Line.PointB().Copy();
                        a.X = L;
                        points.Add(a);
                    } while (Math.Abs(L - Line.LamB()) > Math.Abs(residu));
                                    
                    // Once L is within one step of LamB, the exact end point is appended rather
                    // than a computed one.
                    points.Add(Line.PointB().Copy());
                    j = j + 1;
                }
                else if (Line.LineOnMeridian())//line lengte along circle on meridian
                {
                    // Meridian edges contribute only their end point, with no intermediate points.
                    points.Add(Line.PointB().Copy());
                    j = j + 1;
                }
                else
                {
                    double oldStepsize = stepsize;
                    // The step shrinks with the edge's longitude span in degrees. Example: 10000 m
                    // over 4° gives 10000/5 = 2000 m; over 30° it gives 322.6 m, which the floor
                    // below raises to 500 m. oldStepsize is restored when the edge is finished.
                    stepsize = stepsize / (RtD(Math.Abs(Line.LamA() - Line.LamB())) + 1);
                    if (stepsize < 500.0)
                        stepsize = 500.0; // not smaller than 500m

                    // Index 2 of the AzimuthDistance result is used as the edge length.
                    distance = Line.AzimuthDistance(true)[2];
                    // Same split as on the equator branch, but applied to the ellipsoidal edge
                    // length; L is the running distance from PointA.
                    residu = distance / ((int)(distance / stepsize) + 1) / flag;
                    L = residu;
                    // When flag is 1 and the edge is shorter than one step, the edge is passed
                    // over without adding any points.
                    if (distance < residu && flag == 1)
                    {
                        j = j + 1;
                        stepsize = oldStepsize;
                    }
                    else
                    {
                        // When flag is 2 and the edge is shorter than one step, sampling starts at
                        // the midpoint of the edge.
                        if (distance < residu && flag == 2)
                            L = distance / 2.0;

                        // Trace: distance 3000 m and residu 1000 m give samples at L = 1000 and
                        // 2000, which are kept. The sample at 3000 pushes L to 4000, which is not
                        // below 4000, so the exact PointB is added instead of that computed point.
                        while (L < distance + residu)
                        {
                            // Setting Distance tells the direct routine how far from PointA to go;
                            // the direction comes from Line.AzimuthAB.
                            Line.Distance = L;
                            int retcode;
                            double AZimuthBA;

                            // B starts as a copy of PointB so it carries height and datum; the
                            // direct routine overwrites only its Y and X.
                            PCTransGeodeticLibrary.PLC.GeoPoint B = Line.PointB().Copy();

                            if (Line.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic)
                                retcode = GeodeticFunctions.GeolineGeodesicToGeopoint(Line, B, out AZimuthBA); //get's next point on line
                            else
                                retcode = GeodeticFunctions.GeolineLoxodromeToGeopoint(Line, B, out AZimuthBA); //get's next point on line

                            if (retcode == 0)
                            {
                                L = L + residu;
                                if (L < distance + residu)
                                    points.Add(B);
                                else
                                {
                                    points.Add(Line.PointB().Copy());
                                    stepsize = oldStepsize;
                                    j = j + 1;
                                }
                            }
                            else
                            {
                                // A nonzero code (48 from the loxodrome routine at a pole)
                                // discards all points and ends both loops.
                                points.Clear();
                                forever = false;
                                break;
                            }
                        }
                    }
                }
                // The closing edge is the last one; after it, the ring is complete.
                if (j == (LinePointsInRad.Count - 1))
                    forever = false;
            } while (forever);
            return points;
        }

        /// <summary>
        /// Computes the area of the ring `points` by mapping each vertex to polar coordinates: a
        /// radius from its SinReeks value and an angle proportional to its longitude. RefA and RefB
        /// fix the mapping constants. The ring is densified twice, at a 10 km base step and at half
        /// that spacing, and the two areas are combined by extrapolation.
        /// </summary>
        public static double AreaSize(PCTransGeodeticLibrary.PLC.GeoPoint RefA, PCTransGeodeticLibrary.PLC.GeoPoint RefB, PCTransGeodeticLibrary.PLC.ellipsoid dc, List<PCTransGeodeticLibrary.PLC.GeoPoint> points)
        {
            double AF0 = RefA.SinReeks();
            double AF1 = RefB.SinReeks();

            // noemer combines cos²φ/(1 − e2·sin²φ) at both reference latitudes with the SinReeks
            // difference. It scales longitude into the polar angle and divides a1 and a2, so RefA
            // and RefB must give different SinReeks values.
            double noemer = (Math.Pow(Math.Cos(RefA.Y), 2.0) / (1.0 - dc.e2 * Math.Pow(Math.Sin(RefA.Y), 2.0)) - Math.Pow(Math.Cos(RefB.Y), 2.0) / (1.0 - dc.e2 * Math.Pow(Math.Sin(RefB.Y), 2.0))) / (2.0 * (AF1 - AF0) * (1.0 - dc.e2));
            
            // a1 and a2 are chosen so that sqrt(a2² + a1·(AF0 − AF)) is the polar radius of a
            // vertex; at RefA, where AF equals AF0, the radius reduces to |a2|.
            double a1 = 2.0 * dc.axis * dc.axis * (1.0 - dc.e2) / noemer;
            double a2 = dc.axis * Math.Cos(RefA.Y) / (noemer * Math.Sqrt(1.0 - dc.e2 * Math.Pow(Math.Sin(RefA.Y), 2.0)));

            double[] area = new double[2] { 0, 0 };

            // Base spacing in metres before interpol shrinks it for wide longitude spans; pass n
            // uses flag n+1, so the second pass halves the spacing.
            double step = 10000;
            // oldX stays 0, so each polar angle is simply noemer times the vertex's longitude.
            double oldX = 0;
            for (int n=0; n <= 1; n++)
            {
                List<PCTransGeodeticLibrary.PLC.GeoPoint> p1 = interpol(dc, step, (n+1), points);

                // A pass with fewer than three points, including the empty list from a pole
                // failure, leaves its area at 0.
                if (p1.Count() > 2)
                {
                    double AF_M = p1.ElementAt(0).SinReeks();
                    // Despite the name, latM holds X, the longitude of the vertex.
                    double latM = p1.ElementAt(0).X;

                    double dX = latM - oldX;

                    double dY = Math.Sqrt(a2 * a2 + a1 * (AF0 - AF_M));
                    double xxa = noemer * dX;

                    // The first vertex's radius and angle are kept as yy0 and xxa so the ring can
                    // be closed after the loop.
                    double yy0 = dY;
                    double xx0 = xxa;
                    double yy1 = double.NaN;
                    double xx1 = double.NaN;
                    
                    for (int i = 1; i < p1.Count; i++)
                    {   
                        double oldlat = latM;
                        latM = p1.ElementAt(i).X;
                        // A jump of more than 2.8 rad between neighbours is taken as a crossing of
                        // ±π and is unwrapped. Example: oldlat 3.1 and latM −3.1 give latM = 2π −
                        // 3.1 ≈ 3.183, a small step instead of −6.2.
                        if (Math.Abs(latM - oldlat) > 2.8)
                        {
                            if (oldlat < 0)
                                latM = -(Math.PI - latM) - Math.PI;
                            else if (oldlat >= 0)
                                latM = (Math.PI * 2.0) + latM;
                        }

                        dX = latM - oldX;

                        AF_M = p1.ElementAt(i).SinReeks();
                        yy1 = Math.Sqrt(a2 * a2 + a1 * (AF0 - AF_M));
                        xx1 = noemer * dX;

                        // r_i·r_(i+1)·sin(θ_(i+1) − θ_i) is twice the signed area of the triangle
                        // between the origin and one edge; summed around the ring, it gives twice
                        // the polygon area whatever the origin.
                        area[n] = area[n] + (dY * yy1 * Math.Sin(xx1 - xx0));

                        xx0 = xx1;
                        dY = yy1;
                    }
                    // Adds the edge from the last vertex back to the first and takes Abs so the
                    // orientation of the ring does not matter. The division halves the sum and
                    // scales by 10^6, which turns square metres into square kilometres.
                    area[n] = Math.Abs(area[n] + (yy1 * yy0 * Math.Sin(xxa - xx1))) / 2000000.0;
                }
            }
            // Extrapolates the two passes as A2 + (A2 − A1)/3. Example: 100.0 with the coarse step
            // and 100.3 with the half step give 100.4.
            return area[1] + ((area[1] - area[0]) / 3.0);
        }

        /// <summary>
        /// This method calculates the azimuth(s) and distance of a geodetic line.<br></br>
        /// </summary>
        /// <param name="LineAB">
        /// Function containing properties of requested geodesic-line.
        /// </param>
        public static void GeolineGeodesicToAzimuthDistance(PCTransGeodeticLibrary.PLC.GeoLine LineAB)
        {
            // Solves the inverse geodesic problem iteratively on the auxiliary sphere and writes
            // AzimuthAB, AzimuthBA and Distance into LineAB. Nothing is returned.
            PCTransGeodeticLibrary.PLC.ellipsoid dc = LineAB.PointA().datumconstants;
            // ea, eb and ef are used as semi-major axis, semi-minor axis and flattening of the
            // datum of PointA.
            double ea = LineAB.PointA().datumconstants.ea,
                   eb = LineAB.PointA().datumconstants.eb,
                   ef = LineAB.PointA().datumconstants.ef,
                   PhiA = LineAB.PhiA(),
                   LamA = LineAB.LamA(),
                   PhiB = LineAB.PhiB(),
                   LamB = LineAB.LamB();
            // Brings the longitude difference into [−π, π]. Example: LamA 3.0 and LamB −3.0 differ
            // by 6.0, so LamB becomes 3.283 and DL is 0.283.
            if (Math.Abs(LamB - LamA) > Math.PI)
            {
                if (LamB > LamA)
                    LamA += (2.0 * Math.PI);
                else
                    LamB += (2.0 * Math.PI);
            }

            // TP and TQ are tangents of the reduced latitudes (1 − f)·tan φ; U1 and U2 are those
            // latitudes on the auxiliary sphere.
            double TP = (1.00 - ef) * Math.Tan(PhiA),
                   TQ = (1.00 - ef) * Math.Tan(PhiB);
            double U1 = Math.Atan(TP);
            double U2 = Math.Atan(TQ);
            double SU1 = Math.Sin(U1);
            double SU2 = Math.Sin(U2);
            double CU1 = Math.Cos(U1);
            double CU2 = Math.Cos(U2);
            double DL = LamB - LamA;
            double DLL = DL;
            double CSIG, SINSIG, SIG, CA, COSSQ, CS2M, CV, SV, SF, CF;
            do
            {
                // SF keeps the previous longitude estimate so the loop condition can measure how
                // far the new one moved.
                SF = DL;
                double SDL = Math.Sin(SF);
                double CDL = Math.Cos(SF);
                CSIG = SU1 * SU2 + CU1 * CU2 * CDL;
                SINSIG = Math.Sqrt((CU2 * SDL  * CU2 * SDL)+ (CU1 * SU2 - SU1 * CU2 * CDL)*(CU1 * SU2 - SU1 * CU2 * CDL));
                SIG = Math.Atan2(SINSIG, CSIG);

                // SINSIG is zero for coincident or antipodal points; the tiny replacement keeps
                // the division for CA finite.
                if (SINSIG == 0.0)
                    SINSIG = 0.000000000015;

                CA = CU1 * CU2 * SDL / SINSIG;
                // COSSQ is the squared cosine of the azimuth at the equator; it is zero for a line
                // along the equator, where the division below is skipped.
                COSSQ = (1.00 - CA * CA);
                if (COSSQ == 0.0)
                    CS2M = CSIG;
                else
                    CS2M = CSIG - (2.00 * SU1 * SU2) / COSSQ;

                CF = ef / 16.0 * COSSQ * (4.00 + ef * (4.00 - 3.00 * COSSQ));  //f
                // Updates the auxiliary-sphere longitude from the ellipsoidal one; the loop
                // repeats until it changes by no more than 1e-10 rad.
                DL = DLL + (1.00 - CF) * ef * CA * (SIG + CF * SINSIG * (CS2M + CF * CSIG * (-1.0 + 2.0 * (CS2M * CS2M))));
            } while (Math.Abs(DL - SF) > 0.0000000001);

            // B is the second eccentricity term scaled by COSSQ; A and BB are the series
            // coefficients, DISIG is the arc correction, and S12 = b·A·(σ − Δσ) is the length in
            // axis units.
            double B = COSSQ * (ea * ea - eb * eb) / (eb * eb);
            double A = 1.00 + B / 16384.0 * (4096.00 + B * (-768.0 + B * (320.0 - 175.00 * B)));
            double BB = B / 1024.00 * (256.00 + B * (-128.0 + B * (74.00 - 47.0 * B)));
            double DISIG = BB * SINSIG * (CS2M + 0.25 * BB * CSIG * (-1.00 + 2.0 * (CS2M * CS2M))); //DELTA SIGMA
            double S12 = eb * A * (SIG - DISIG); //afstand PointA_PointB

            double SDL2 = Math.Sin(DL);
            double CDL2 = Math.Cos(DL);

            // Both atan2 arguments are zero for coincident points, and the azimuth is then set to
            // 0. Otherwise Atan2 returns a value in (−π, π] and a single 2π shift puts it in [0,
            // 2π].
            if ((SDL2 * CU2 == 0) && (CU1 * SU2 - SU1 * CU2 * CDL2 == 0))
            {
                CV = 0;
            }
            else
            {
                CV = Math.Atan2(SDL2 * CU2, CU1 * SU2 - SU1 * CU2 * CDL2);
                while (CV < 0.00)
                {
                    CV = CV + (2.0 * Math.PI);
                }
                while (CV > (2.0 * Math.PI))
                {
                    CV = CV - (2.0 * Math.PI);
                }
            }

            if (-CU1 * SDL2 == 0 && SU1 * CU2 - CU1 * SU2 * CDL2 == 0)
            {
                SV = 0;
            }
            else
            {
                // Both arguments are negated relative to the forward azimuth at B, so SV points
                // from B back toward A.
                SV = Math.Atan2(-CU1 * SDL2, SU1 * CU2 - CU1 * SU2 * CDL2);
                while (SV < 0.00)
                    SV = SV + (2.0 * Math.PI);
                while (SV > (2.0 * Math.PI))
                    SV = SV - (2.0 * Math.PI);
            }

            LineAB.AzimuthAB = CV;
            LineAB.AzimuthBA = SV;
            LineAB.Distance = S12;
        }

        /// <summary>
        /// This method calculates the azimuth and distance for a loxodrome.<br></br>
        /// </summary>
        /// <param name="LineAB">
        /// Function containing properties of requested loxodrome line.
        /// </param>
        public static void GeolineLoxodromeToAzimuthDistance(PCTransGeodeticLibrary.PLC.GeoLine LineAB)
        {
            // Solves the inverse loxodrome: the azimuth comes from Mercator coordinates, and the
            // length comes from a numerical integral over latitude divided by the cosine of the
            // azimuth. Results are written into LineAB.
            PCTransGeodeticLibrary.PLC.ellipsoid PC = LineAB.PointA().datumconstants;
            double e = Math.Sqrt(PC.e2);

            double PhiPoint1 = LineAB.PhiA();
            double LamPoint1 = LineAB.LamA();
            double PhiPoint2 = LineAB.PhiB();
            double LamPoint2 = LineAB.LamB();

            // Coincident points are pushed apart by 5e-10 rad on both axes so the azimuth and the
            // integral stay defined.
            if (Math.Abs(PhiPoint1 - PhiPoint2) < 0.0000000005 && Math.Abs(LamPoint1 - LamPoint2) < 0.0000000005)
            {
                PhiPoint2 += 0.0000000005;
                LamPoint2 += 0.0000000005;
            }

            double dPhi = PhiPoint2 - PhiPoint1;
            double dLam = Math.Abs(LamPoint2 - LamPoint1);

            // Brings the longitude difference into [−π, π] by moving the first longitude. Example:
            // 3.0 and −3.0 make LamPoint1 −3.283, so dLam becomes 0.283.
            if (dLam > Math.PI)//longitude changed from negative to positive
            {
                if (LamPoint1 < 0.00)
                    LamPoint1 += (2.0 * Math.PI);
                else
                    LamPoint1 -= (2.0 * Math.PI);
                dLam = Math.Abs(LamPoint2 - LamPoint1);
            }
            // −1 means the azimuth is not yet fixed by a special case.
            double V = -1;
            if (PhiPoint2 > 0.00)
            {
                // An end point at the north pole gets azimuth 0 directly, since its Mercator
                // ordinate is unbounded there.
                if (Math.Abs(PhiPoint2 - (Math.PI / 2.0)) < 0.0000000000005)
                    V = 0;
                else if (Math.Abs(PhiPoint2 + (Math.PI / 2.0)) < 0.0000000000005)
                    V = Math.PI;
            }

            if (V != 0 && V != Math.PI)
            {
                // Mercator northings: axis times the isometric latitude ln(tan(π/4 + φ/2)·((1 −
                // e·sin φ)/(1 + e·sin φ))^(e/2)).
                double mercPhi1 = PC.axis * Math.Log(Math.Tan((Math.PI / 4.0) + (PhiPoint1 / 2.0)) * Math.Pow(((1.0 - e * Math.Sin(PhiPoint1)) / (1.0 + e * Math.Sin(PhiPoint1))), (e / 2.0)));
                double mercLam1 = PC.axis * (LamPoint1);
                double mercPhi2 = PC.axis * Math.Log(Math.Tan((Math.PI / 4.0) + (PhiPoint2 / 2.0)) * Math.Pow(((1.0 - e * Math.Sin(PhiPoint2)) / (1.0 + e * Math.Sin(PhiPoint2))), (e / 2.0)));
                // Atan2(easting difference, northing difference) is the constant course, clockwise
                // from north, in (−π, π]; it is brought into [0, 2π) when stored.
                V = Math.Atan2((PC.axis * LamPoint2 - mercLam1), (mercPhi2 - mercPhi1));
            }

            double hulp = double.NaN;
            // Latlatitude carries the ellipsoid and the start latitude; distanceOnParallel and
            // Simpson are evaluated on it and on its copies.
            PCTransGeodeticLibrary.PLC.GeoPoint Latlatitude = new PCTransGeodeticLibrary.PLC.GeoPoint();
            Latlatitude.setEllips(PC.axis, PC.flat);
            Latlatitude.Y = PhiPoint1;
            // On a single parallel the course is east–west and cos V is near zero, so the length
            // comes from the parallel instead.
            if (Math.Abs(PhiPoint1 - PhiPoint2) < 0.000000000001)
            {
                hulp = Latlatitude.distanceOnParallel(dLam);
            }
            else
            {
                // Composite Simpson rule over dPhi with 40 intervals: each pass adds one node with
                // weight 4 and one with weight 2. The final node wrongly gets 2, so one copy is
                // subtracted afterwards, and o0 supplies the first node with weight 1.
                int ns = 40; double som, som1, h0, h1, delta;//number of intervals = 2*ns
                double o0 = 1.0 / Latlatitude.Simpson();
                PCTransGeodeticLibrary.PLC.GeoPoint Lat1 = Latlatitude.Copy();
                som = 0.0;
                h0 = dPhi / (double)ns;

                for (int i = 0; i < ns / 2; i++)
                {
                    Lat1.Y += h0; som += 4.0 / Lat1.Simpson();
                    Lat1.Y += h0; som += 2.0 / Lat1.Simpson();
                } som -= (1.0 / Lat1.Simpson());
                som1 = h0 / 3.0 * (o0 + som);

                // Repeats the integral with 80 intervals for the extrapolation below.
                ns = ns * 2;
                Lat1 = Latlatitude.Copy();
                som = 0.0;
                h0 = dPhi / (double)ns;

                for (int i = 0; i < ns / 2; i++)
                {
                    Lat1.Y += h0; som += 4.0 / Lat1.Simpson();
                    Lat1.Y += h0; som += 2.0 / Lat1.Simpson();
                } som -= (1.0 / Lat1.Simpson());
                h1 = h0 / 3.0 * (o0 + som);

                // Simpson's error scales with h⁴, so (fine − coarse)/15 is added. Example: 0.1000
                // and 0.1015 give 0.1015 + 0.0001 = 0.1016.
                delta = (h1 - som1) / 15.00;
                hulp = h1 + delta;
                // The integral is scaled by axis·(1 − e2) and divided by cos V. Heading south
                // makes dPhi and cos V both negative, so for a positive integrand the length stays
                // positive.
                hulp = hulp * PC.axis * (1.0 - PC.e2) / Math.Cos(V);
            }

            // A loxodrome keeps its course, so the back azimuth is the course plus π.
            double BAV = V + Math.PI;
            if (BAV > (Math.PI * 2.0))
                BAV = Math.IEEERemainder(BAV, (Math.PI * 2.0));
            LineAB.AzimuthAB = Azimuth0_2Pi(V);
            LineAB.AzimuthBA = Azimuth0_2Pi(BAV);
            LineAB.Distance = hulp;
        }

        /// <summary>
        /// This method calculates a points location on a geodetic line.
        /// </summary>
        /// <remarks>
        /// input: Requested geodesic-line (GeoLine) containing PointA, AzimuthAB and Distance.
        /// output: tussenpunt containing the calculated latitude (Y) and longitude (X).
        /// </remarks>
        /// <param name="Line">
        /// Parameter containing start point, azimuth and distance of the geodesic-line.
        /// </param>
        /// <param name="tussenpunt">
        /// Parameter containing PointB coordinates of geodesic-line on function-exit.
        /// </param>
        /// <param name="AZimuthBA">
        /// Exit value containing azimuth from PointB to PointA.
        /// </param>
        /// <returns>
        /// Return value 0.
        /// </returns>
        public static int GeolineGeodesicToGeopoint(PCTransGeodeticLibrary.PLC.GeoLine Line, PCTransGeodeticLibrary.PLC.GeoPoint tussenpunt, out double AZimuthBA)
        {
            // Solves the direct geodesic problem from PointA, AzimuthAB and Distance of Line,
            // using the same auxiliary-sphere series as the inverse routine. The shown code always
            // returns 0.
            int retcode = 0;
            double PH1 = Line.PhiA(), LA1 = Line.LamA(); // PH1 phi; LA1 lambda
            PCTransGeodeticLibrary.PLC.ellipsoid dc = Line.PointA().datumconstants;
            double a = dc.ea, b = dc.eb, flattening = dc.ef;
            double AzimuthAB = Azimuth0_2Pi(Line.AzimuthAB);
            double S12 = Line.Distance;

            // TU is the tangent of the reduced latitude at PointA; SSU1 and SSU2 are the sine and
            // cosine of that latitude.
            double TU = (1.0 - flattening) * Math.Tan(PH1);
            double SU = Math.Atan(TU);
            double SSU1 = Math.Sin(SU);
            double SSU2 = Math.Cos(SU);

            double A1 = Math.Cos(AzimuthAB);
            // SSLE is the angular distance on the auxiliary sphere from the equator crossing to
            // PointA.
            double SSLE = Math.Atan(TU / A1);
            double A2 = Math.Sin(AzimuthAB);
            // A3 is the sine of the azimuth at the equator and B2 is the square of its cosine;
            // they set the series coefficients A and B.
            double A3 = SSU2 * A2;
            double B2 = 1.0 - A3 * A3;

            double A4 = B2 * ((a * a - b * b) / (b * b));
            double A = 1.0 + A4 / 16384.0 * (4096.0 + A4 * (-768.0 + A4 * (320.0 - 175.0 * A4)));
            double B = A4 / 1024.0 * (256.0 + A4 * (-128.0 + A4 * (74.0 - 47.0 * A4)));

            double DSIG = double.NaN;
            double W = double.NaN, Z = double.NaN;
            double CSIG = double.NaN;
            double SINSIG = double.NaN;
            // The first estimate of the arc is distance/(b·A). Each pass adds the correction CSIG,
            // using Z = cos(2σ1 + σ), until the arc changes by no more than 1e-10 rad.
            double second = S12 / (b * A);
            do
            {
                DSIG = second;
                Z = Math.Cos(2.0 * SSLE + DSIG);
                W = Math.Cos(DSIG);
                SINSIG = Math.Sin(DSIG);
                CSIG = B * SINSIG * (Z + 0.25 * B * W * (-1 + 2 * (Z * Z)));
                second = S12 / (b * A) + CSIG;
            } while (Math.Abs(second - DSIG) > 0.0000000001);

            W = Math.Cos(second);
            SINSIG = Math.Sin(second);

            double A5 = SSU1 * SINSIG - (SSU2 * W * A1);
            // The (1 − f) factor turns the reduced latitude at the end point back into a geodetic
            // latitude.
            double A6 = Math.Atan2((SSU1 * W) + (SSU2 * SINSIG * A1), (1 - flattening) * Math.Sqrt((A3 * A3) + (A5 * A5)));

            double A7 = Math.Atan2((SINSIG * A2), (SSU2 * W - SSU1 * SINSIG * A1));
            double K = flattening / 16.0 * B2 * (4.0 + flattening * (4.0 - 3.0 * B2));
            // A7 is the longitude difference on the auxiliary sphere; K and the series turn it
            // into the ellipsoidal difference DL.
            double DL = A7 - ((1.0 - K) * flattening * A3 * (second + K * SINSIG * (Z + K * W * (-1 + 2 * (Z * Z)))));
            double LA2 = LA1 + DL;
            // Brings the result into [−π, π].
            while (LA2 < -Math.PI)
                LA2 = LA2 + (2 * Math.PI);
            while (LA2 > Math.PI)
                LA2 = LA2 - (2 * Math.PI);

            // The negated numerator gives the azimuth at the end point that looks back toward
            // PointA, brought into [0, 2π].
            double BA = Math.Atan2((-1.0 * A3), (SSU1 * SINSIG - SSU2 * W * A1));
            while (BA < 0.00)
                BA = BA + (2.0 * Math.PI);
            while (BA > (2.0 * Math.PI))
                BA = BA - (2.0 * Math.PI);

            // Only Y and X of the output point are written; its height and datum stay as the
            // caller set them.
            tussenpunt.Y = A6;
            tussenpunt.X = LA2;
            AZimuthBA = BA;

            return retcode;
        }

        /// <summary>
        /// This method calculates a points location on a loxodrome.<br></br>
        /// </summary>
        /// <param name="Line">
        /// input: Requested loxodrome line (GeoLine) containing PointA, azimuth AB, distance and ellipsoidal data.
        /// </param>
        /// <param name="tussenpunt">
        /// output: Requested GeoPoint containing X and Y.
        /// </param>
        /// <param name="AZimuthBA">
        /// Azimuth BA (back-azimuth).
        /// </param>
        /// <returns>
        /// Return value 0, or 48 when the end point reaches a pole.
        /// </returns>
        public static int GeolineLoxodromeToGeopoint(PCTransGeodeticLibrary.PLC.GeoLine Line, PCTransGeodeticLibrary.PLC.GeoPoint tussenpunt, out double AZimuthBA)
        {   
            // Integrates the loxodrome's latitude and longitude equations along its length with
            // Heun's predictor–corrector. It does a coarse run and a run with double the steps,
            // then extrapolates. It returns 48 if the coarse run reaches a pole.
            int retcode = 0;

            PCTransGeodeticLibrary.PLC.ellipsoid PC = Line.PointA().datumconstants;

            double Point1_B = Line.PhiA();
            double Point1_L = Line.LamA(); 
            double AzimuthAB = Azimuth0_2Pi(Line.AzimuthAB);
            double Dist = Line.Distance;

            // Aims at about one step per 70 km, with at least 4 steps. Example: 100 km gives
            // max(4, 2) = 4, doubled to 8 and halved to 4; 350 km gives 10, halved to 5. The
            // halving continues until n is no more than 16384.
            double n = 2 * Math.Max(4, (int)Math.Ceiling(Dist / 70000.00));
            do
            {
                n = n / 2.0;//need to check more often than once every 70 km
            } while (n > 16384);

            double tmpB = Point1_B;
            double tmpL = Point1_L;
            // alpha·W³ is the rate of latitude change per metre along the course, and beta·W/cos φ
            // is the rate of longitude change.
            double alpha = Math.Cos(AzimuthAB) / (PC.axis * (1.0 - PC.e2));
            double beta = Math.Sin(AzimuthAB) / (PC.axis);

            double pas = Dist / n;
            for (int i = 1; i <= n; i++)
            {
                double Sphi = Math.Sin(tmpB);
                double W = Math.Sqrt(1.0 - (PC.e2 * Sphi * Sphi));
                // Euler predictor for the latitude at the end of the step.
                double B1 = tmpB + (pas * alpha * Math.Pow(W, 3.0));
                // The predictor reaching ±π/2 ends with code 48. Assigning null changes only the
                // local parameter; the caller's point keeps its earlier coordinates.
                if (B1 >= Math.PI/2.00 || B1 <= -Math.PI/2.00)
                {
                    tussenpunt = null; AZimuthBA = double.NaN;
                    return 48;
                }
                double Sphi1 = Math.Sin(B1);
                double W1 = Math.Sqrt(1.0 - (PC.e2 * Sphi1 * Sphi1));
                B1 = tmpB; 
                // Trapezoidal corrector: the latitude step uses the mean of W³ at the start and at
                // the predicted end.
                tmpB = tmpB + (pas / 2.0) * (alpha * (Math.Pow(W, 3.0) + Math.Pow(W1, 3.0)));
                Sphi = Math.Sin(tmpB);
                W = Math.Sqrt(1.0 - (PC.e2 * Sphi * Sphi));
                Sphi1 = Math.Sin(B1);
                W1 = Math.Sqrt(1.0 - (PC.e2 * Sphi1 * Sphi1));
                // The longitude step averages W/cos φ at the old and new latitude.
                tmpL = tmpL + ((pas / 2.0) * beta * ((W / Math.Cos(tmpB)) + (W1 / Math.Cos(B1))));
            }

            double B2b = tmpB;
            double L2b = tmpL;

            tmpB = Point1_B;
            tmpL = Point1_L;

            // The second run halves the step and doubles the count; it has no pole check.
            pas = pas / 2.0; n = 2.0 * n;
            for (int i = 1; i <= n; i++)
            {
                double Sphi = Math.Sin(tmpB);
                double W = Math.Sqrt(1.0 - (PC.e2 * Sphi * Sphi));
                double B1 = tmpB + (pas * alpha * Math.Pow(W, 3.0));
                double Sphi1 = Math.Sin(B1);
                double W1 = Math.Sqrt(1.0 - (PC.e2 * Sphi1 * Sphi1));
                B1 = tmpB;
                tmpB = tmpB + (pas / 2.0) * (alpha * (Math.Pow(W, 3.0) + Math.Pow(W1, 3.0)));
                Sphi = Math.Sin(tmpB);
                W = Math.Sqrt(1.0 - (PC.e2 * Sphi * Sphi));
                Sphi1 = Math.Sin(B1);
                W1 = Math.Sqrt(1.0 - (PC.e2 * Sphi1 * Sphi1));
                tmpL = tmpL + ((pas / 2.0) * beta * ((W / Math.Cos(tmpB)) + (W1 / Math.Cos(B1))));

            }
            // Heun's method is second order, so one third of the difference between the runs is
            // added. Example: 0.9000 and 0.9003 give 0.9004.
            double k1b = (tmpB - B2b) / 3.0;
            double k2b = (tmpL - L2b) / 3.0;
            double eindPhi = tmpB + k1b;
            double eindLam = tmpL + k2b;

            // The back azimuth is the course plus π, brought into [0, 2π) below.
            double BAV = AzimuthAB + Math.PI;
            if (BAV > (Math.PI * 2.0))
                BAV = Math.IEEERemainder(BAV, (Math.PI * 2.0));

            tussenpunt.Y = eindPhi;
            tussenpunt.X = eindLam;
            AZimuthBA = Azimuth0_2Pi(BAV);
            return retcode;
        }

        /// <summary>
        /// This method calculates the perpendicular of a geodesic-line. 
        /// </summary>
        /// <param name="BaseLine">
        ///    Parameter containing geodesic-line PointA and PointB coordinates as reference.
        /// </param>
        /// <param name="perpendicular">
        ///    Parameter containing geodesic-line azimuth(s) and distance as reference and perpendicular point as PointA coordinates on function-exit.
        /// </param>
        /// <returns>
        ///    Return value 0, or 34 when the iteration does not converge.
        /// </returns>
        public static int PerpendicularLine(PCTransGeodeticLibrary.PLC.GeoLine BaseLine, PCTransGeodeticLibrary.PLC.GeoLine perpendicular)
        {
            // Works on a copy of the base line so BaseLine keeps its points. perpendicular.PointB
            // is the external point, and perpendicular.PointA is moved along the base line until
            // it is the foot of the perpendicular. Returns 0, or 34 after 500 passes.
            PCTransGeodeticLibrary.PLC.GeoLine BaseLineC = new PCTransGeodeticLibrary.PLC.GeoLine(BaseLine.PointA().Copy(), BaseLine.PointB().Copy());
            BaseLineC.TypeOfLine = BaseLine.TypeOfLine;
            // disttemp starts at 100, so the first convergence test compares against 100 m.
            double diff, disttemp1, disttemp = 100;

            int count = 0;
            do
            {
                count++;
                if (count > 500)
                    return 34;

                if (BaseLineC.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic)
                {
                    // Both lines are measured again from the current foot on every pass.
                    GeolineGeodesicToAzimuthDistance(BaseLineC);
                    GeolineGeodesicToAzimuthDistance(perpendicular);
                }
                else
                {
                    GeolineLoxodromeToAzimuthDistance(BaseLineC);
                    GeolineLoxodromeToAzimuthDistance(perpendicular);
                }
                // Brings negative azimuths into [0, 2π) so their difference is consistent.
                while (BaseLineC.AzimuthAB < 0.00)
                {
                    BaseLineC.AzimuthAB = Math.IEEERemainder(BaseLineC.AzimuthAB, (Math.PI * 2.0)) + (Math.PI * 2.0);
                }
                while (perpendicular.AzimuthAB < 0.00)
                {
                    perpendicular.AzimuthAB = Math.IEEERemainder(perpendicular.AzimuthAB, (Math.PI * 2.0)) + (Math.PI * 2.0);
                }
                diff = BaseLineC.AzimuthAB - perpendicular.AzimuthAB;
                disttemp1 = disttemp;
                // Projects the distance to the external point onto the base direction. Example:
                // 1000 m at 60° moves the foot 500 m.
                disttemp = perpendicular.Distance * Math.Cos(diff);
                // A negative projection means the foot lies past the point, so the step goes the
                // other way along the base.
                if (disttemp < 0.00)
                {
                    disttemp = -disttemp;
                    double valpuntE = Math.IEEERemainder((BaseLineC.AzimuthAB + Math.PI), (Math.PI * 2.0));
                    BaseLineC.AzimuthAB = Azimuth0_2Pi(valpuntE);
                }
                BaseLineC.Distance = disttemp;
                double tmpAzBA;
                // The direct routine writes the new foot into BaseLineC.PointB.
                if (BaseLineC.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic)
                    GeodeticFunctions.GeolineGeodesicToGeopoint(BaseLineC, BaseLineC.PointB(), out tmpAzBA); //get's next point on line
                else
                    GeodeticFunctions.GeolineLoxodromeToGeopoint(BaseLineC, BaseLineC.PointB(), out tmpAzBA); //get's next point on line
                // The foot becomes PointA, and PointB is reset to the original end, so the next
                // azimuth runs from the foot toward B.
                BaseLineC.PointA().X = BaseLineC.PointB().X;
                BaseLineC.PointA().Y = BaseLineC.PointB().Y;

                BaseLineC.PointB().X = BaseLine.PointB().X;
                BaseLineC.PointB().Y = BaseLine.PointB().Y;

                // The perpendicular now starts at the new foot.
                perpendicular.PointA().X = BaseLineC.PointA().X;
                perpendicular.PointA().Y = BaseLineC.PointA().Y;

            } while (Math.Abs(disttemp1 - disttemp) > 0.01);//1 centimeter
            perpendicular.Distance = Math.Abs(perpendicular.Distance);
            return 0;
        }

        /// <summary>
        /// This method calculates the intersection of two geodetic lines.<br></br>
        /// </summary>
        /// <param name="Line1">
        /// Parameter containing the first geodesic-line of function.
        /// </param>
        /// <param name="Line2">
        /// Parameter containing the second geodesic-line of function.
        /// </param>
        /// <returns>
        /// Function containing coordinates of crossing point and other information.
        /// </returns>
        public static double[] CrossLine(PCTransGeodeticLibrary.PLC.GeoLine Line1, PCTransGeodeticLibrary.PLC.GeoLine Line2)
        {
            // Finds where two lines cross by walking along Line2: it drops a perpendicular onto
            // Line1, steps along Line2 by the length that would close the gap, and repeats. Slot 0
            // is longitude and slot 1 latitude; on failure slot 0 is NaN and slot 1 holds 40 or
            // 50.
            double[] CrossLineG = new double[3];
            // Moves PointA of the caller's lines east by 1e-9 rad until neither line counts as
            // meridional.
            while (Line1.LineOnMeridian())
            {
                Line1.PointA().X += 0.000000001;
            }
            while (Line2.LineOnMeridian())
            {
                Line2.PointA().X += 0.000000001;
            }
            // perpendi starts at Line1.PointA, and its PointB follows the current point on Line2.
            PCTransGeodeticLibrary.PLC.GeoLine perpendi = new PCTransGeodeticLibrary.PLC.GeoLine(Line1.PointA().Copy(), Line2.PointA().Copy());


            // Shared end points, within 2e-9 rad, are returned at once with no iteration.
            if (Math.Abs(Line1.PhiA() - Line2.PhiA()) <= 0.000000002 && Math.Abs(Line1.LamA() - Line2.LamA()) <= 0.000000002)//coordinates of begin-points
            {
                CrossLineG[0] = Line1.LamA();
                CrossLineG[1] = Line1.PhiA();
            }
            else if (Math.Abs(Line1.PhiA() - Line2.PhiB()) <= 0.000000002 && Math.Abs(Line1.LamA() - Line2.LamB()) <= 0.000000002)//coordinates outof begin point1 and end point2
            {
                CrossLineG[0] = Line1.LamA();
                CrossLineG[1] = Line1.PhiA();
            }
            else if (Math.Abs(Line1.PhiB() - Line2.PhiA()) <= 0.000000002 && Math.Abs(Line1.LamB() - Line2.LamA()) <= 0.000000002)//coordinates outof begin point2 and end point1
            {
                CrossLineG[0] = Line1.LamB();
                CrossLineG[1] = Line1.PhiB();
            }
            else if (Math.Abs(Line1.PhiB() - Line2.PhiB()) <= 0.000000002 && Math.Abs(Line1.LamB() - Line2.LamB()) <= 0.000000002)//coordinates outof end-points
            {
                CrossLineG[0] = Line1.LamB();
                CrossLineG[1] = Line1.PhiB();
            }
            else if (Math.Abs(Line1.PhiA() - Line1.PhiB()) <= 0.000000002 && Math.Abs(Line2.PhiA() - Line2.PhiB()) <= 0.000000002
                     && Math.Abs(Line1.PhiA() - Line2.PhiA()) <= 0.000000002
                     && Line1.TypeOfLine == Line2.TypeOfLine
                     && Line1.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome)
            {
                CrossLineG[0] = Line1.LamA();
                CrossLineG[1] = Line1.PhiA();
            }
            else if (Math.Abs(Line1.LamA() - Line1.LamB()) <= 0.000000002 && Math.Abs(Line2.LamA() - Line2.LamB()) <= 0.000000002
                    && Math.Abs(Line1.LamA() - Line2.LamA()) <= 0.000000002)
            {
                CrossLineG[0] = Line1.LamA();
                CrossLineG[1] = Line1.PhiA();
            }
            else
            {

                // diff starts at 10 so the loop runs; it stops at 50 passes or when the gap is
                // below 0.005.
                double diff = 10.0;
                int count = 0;
                double diffaz;
                do
                {
                    count++;
                    // Drops a perpendicular from the current point on Line2 onto Line1;
                    // perpendi.PointA becomes the foot.
                    if (PerpendicularLine(Line1, perpendi) == 0)
                    {
                        if (Line1.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic)
                            GeolineGeodesicToAzimuthDistance(perpendi);
                        else
                            GeolineLoxodromeToAzimuthDistance(perpendi);

                        if (Line2.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic)
                            GeolineGeodesicToAzimuthDistance(Line2);
                        else
                            GeolineLoxodromeToAzimuthDistance(Line2);

                        // diff is the current gap between the lines.
                        diff = perpendi.Distance;
                        while (perpendi.AzimuthBA < 0.0)
                        {
                            perpendi.AzimuthBA = Math.IEEERemainder(perpendi.AzimuthBA, (Math.PI * 2.0)) + (Math.PI * 2.0);
                        }
                        while (Line2.AzimuthAB < 0)
                        {
                            Line2.AzimuthAB = Math.IEEERemainder(Line2.AzimuthAB, (Math.PI * 2.0)) + (Math.PI * 2.0);
                        }
                        // The angle between the gap and Line2 is folded into [0, π]; above π/2,
                        // Line2 is reversed so the step heads toward Line1.
                        diffaz = Math.Abs(perpendi.AzimuthBA - Line2.AzimuthAB);

                        if (diffaz > Math.PI)
                            diffaz = (Math.PI * 2.0) - diffaz;
                        if (diffaz > (Math.PI / 2.0))
                        {
                            Line2.AzimuthAB = Math.IEEERemainder(Line2.AzimuthAB + Math.PI, Math.PI * 2.0);
                        }
                        // A cosine near zero means Line2 runs parallel to Line1; slot 1 then gets
                        // 40 and setting count to 50 ends the loop.
                        double dummy = Math.Abs(Math.Cos(diffaz));
                        if (dummy < 0.000000002) // assume to avoid near 90 degree angle between lines
                        {
                            count = 50;
                            CrossLineG[0] = double.NaN;
                            CrossLineG[1] = 40;
                        }
                        else
                        {
                            // Hypotenuse of the right triangle. Example: a 1000 m gap at 60° gives
                            // a 2000 m step.
                            Line2.Distance = perpendi.Distance / dummy;
                        }
                        if (count < 50)
                        {
                            // One step is capped at 500 km.
                            if (Line2.Distance > 500000.0)
                                Line2.Distance = 500000.0;

                            Line2.AzimuthAB = Azimuth0_2Pi(Line2.AzimuthAB);
                            PCTransGeodeticLibrary.PLC.GeoPoint punt = new PCTransGeodeticLibrary.PLC.GeoPoint();
                            double tmpAzBA = double.NaN;
                            if (Line2.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome)
                                GeodeticFunctions.GeolineLoxodromeToGeopoint(Line2, punt, out tmpAzBA);
                            else
                                GeodeticFunctions.GeolineGeodesicToGeopoint(Line2, punt, out tmpAzBA);

                            // The caller's Line2.PointA advances to the new point, and
                            // perpendi.PointB follows it for the next pass.
                            Line2.PointA().X = punt.X;
                            Line2.PointA().Y = punt.Y;
                            perpendi.PointB().X = Line2.PointA().X;
                            perpendi.PointB().Y = Line2.PointA().Y;

                            CrossLineG[0] = Line2.PointA().X;
                            CrossLineG[1] = Line2.PointA().Y;
                        }
                    }
                    else
                    {
                        // A failed perpendicular is reported as NaN with 50 in slot 1.
                        count = 50;
                        CrossLineG[0] = double.NaN;
                        CrossLineG[1] = count;
                    }
                } while ((count < 50) && (diff > 0.005));
            }
            CrossLineG[2] = double.NaN;
            return CrossLineG;
        }

        /// <summary>
        /// This method calculates the intersection points of a geodetic line and a parallel of latitude.
        /// </summary>
        /// <param name="LineOfIntrest">
        /// Line of intrest GeoLine object.
        /// </param> 
        /// <param name="latitudeline">
        /// Latitude line GeoPoint object.
        /// </param> 
        /// <returns>
        /// Function containing Latitude (Y) and Longitude (X) coordinates of intersection point.
        /// </returns>
        public static double[] IntersectLatLine(PCTransGeodeticLibrary.PLC.GeoLine LineOfIntrest, PCTransGeodeticLibrary.PLC.GeoPoint latitudeline)
        {
            // Intersects a line with the parallel at latitudeline.Y. A spherical estimate of the
            // crossing longitude is refined by Newton steps on the ellipsoid. Slot 2 is −1 when
            // the line does not reach the parallel.
            double[] inter = new double[3];
            for (int i = 0; i < 3; i++)
                inter[i] = double.NaN;

            double breedte = latitudeline.Y;
            double LamA = LineOfIntrest.PointA().X, BreA = LineOfIntrest.PointA().Y,
                   LamB = LineOfIntrest.PointB().X,
                   ABpos, sinbreA, cosbreA, sinbreB, cosbreB, sinAB, cosAB, term, sterm, mterm, met1, met2;
            PCTransGeodeticLibrary.PLC.GeoPoint punt;



            // Across ±π, negative longitudes are shifted by 2π so the two ends are comparable;
            // this changes only the local copies.
            if (Math.Abs(LamA - LamB) > Math.PI)
            {
                if (LamA < 0)
                    LamA = LamA + (2.0 * Math.PI);
                if (LamB < 0)
                    LamB = LamB + (2.0 * Math.PI);

            }
            // The azimuth taken next comes from the unit-sphere solution.
            LineOfIntrest.InverseProblemOnUnitSphere();
            ABpos = LineOfIntrest.AzimuthAB;

            // If the parallel lies on the side of A away from B, only a parallel exactly at A's
            // latitude yields a result, and that result is A.
            if (((BreA <= LineOfIntrest.PointB().Y) && (breedte <= BreA))
                || ((BreA >= LineOfIntrest.PointB().Y) && (breedte >= BreA)))
            {
                if (breedte == BreA)
                {
                    inter[0] = LamA;
                    inter[1] = BreA;
                    inter[2] = double.NaN;
                    return inter;
                }
                else
                {
                    inter[2] = -1.0;
                    return inter;
                }

            }

            sinbreA = Math.Sin(BreA);
            cosbreA = Math.Cos(BreA);
            sinbreB = Math.Sin(breedte);
            cosbreB = Math.Cos(breedte);

            // A westward line is mirrored (2π − azimuth) so the crossing formulas see an eastward
            // course.
            if (LamB < LamA)
                ABpos = (2.0 * Math.PI) - ABpos;

            sinAB = Math.Sin(ABpos);
            cosAB = Math.Cos(ABpos);
            // By Clairaut's relation, term is the sine of the course where the great circle
            // reaches the target latitude.
            term = sinAB * cosbreA / cosbreB;

            // A value of 1 or more means the great circle never reaches that latitude.
            if ((1.0 - (term * term)) <= 0.0)
            {
                inter[2] = -1;
                return inter;
            }
            else
            {
                // ±sterm are the two possible cosines of the course at the crossing; met1 and met2
                // are the matching longitude differences, and a near-zero divisor gives 0.
                sterm = Math.Sqrt(1.0 - (term * term));
                mterm = -sterm;
                if ((Math.Abs(cosAB * term * sinbreB - sinAB * sterm * sinbreA) < 0.000000000001))
                    met1 = 0.0;
                else
                    met1 = Math.Acos((sinAB * cosAB * sinbreA - (term * sterm * sinbreB)) / ((cosAB * term * sinbreB) - (sinAB * sterm * sinbreA)));

                if ((Math.Abs(cosAB * term * sinbreB - sinAB * mterm * sinbreA) < 0.000000000001))
                    met2 = 0.0;
                else
                    met2 = Math.Acos((sinAB * cosAB * sinbreA - (term * mterm * sinbreB)) / ((cosAB * term * sinbreB) - (sinAB * mterm * sinbreA)));


                // The nearer of the two crossings is used, applied east or west to match the
                // line's direction.
                if (LamB > LamA)
                {
                    if (met1 < met2)
                        LamB = LamA + met1;
                    else
                        LamB = LamA + met2;
                }
                else
                {
                    if (met1 < met2)
                        LamB = LamA - met1;
                    else
                        LamB = LamA - met2;
                }

                // The constructor takes latitude first; punt is the start of each trial line.
                punt = new PCTransGeodeticLibrary.PLC.GeoPoint(BreA, LamA, 0, true);
                punt.datumconstants = LineOfIntrest.PointA().datumconstants;
                bool loxo = LineOfIntrest.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                PCTransGeodeticLibrary.PLC.GeoPoint endpunt;
                int count = 0;
                double dL2;
                do
                {
                    // The trial end point stays on the parallel; only its longitude is refined.
                    endpunt = new PCTransGeodeticLibrary.PLC.GeoPoint(latitudeline.Y, LamB, 0, true);
                    endpunt.datumconstants = LineOfIntrest.PointA().datumconstants;
                    PCTransGeodeticLibrary.PLC.GeoLine linecomp = new PCTransGeodeticLibrary.PLC.GeoLine(punt, endpunt);
                    linecomp.TypeOfLine = LineOfIntrest.TypeOfLine;
                    LineOfIntrest.AzimuthDistance(true, loxo);
                    linecomp.AzimuthDistance(true, loxo);

                    double[] ri = LineOfIntrest.PointA().radcurv();
                    double az1 = LineOfIntrest.AzimuthAB, az2 = linecomp.AzimuthAB, az21 = linecomp.AzimuthBA, g2 = linecomp.Distance;
                    // Newton step: the mismatch between the azimuths at A is converted into a
                    // longitude correction with the first radius from radcurv and cos of the
                    // target latitude.
                    dL2 = -(az1 - az2) * g2 / (Math.Cos(az21) * ri[0] * Math.Cos(latitudeline.Y));
                    LamB = LamB + dL2;
                    count++;
                } while ((Math.Abs(dL2) > 0.0000000001) && (count < 10));

                // Brings the longitude back into [−π, π].
                while (LamB > Math.PI)
                    LamB = LamB - (2.0 * Math.PI);
                while (LamB < -Math.PI)
                    LamB = LamB + (2.0 * Math.PI);
                inter[0] = LamB;
                inter[1] = latitudeline.Y;
                inter[2] = double.NaN;
                return inter;
            }
        }

        /// <summary>
        /// This method calculates the intersection point of a geodetic line and a meridian.
        /// </summary>
        /// <param name="LineOfIntrest">
        /// Requested line of intrest GeoLine object.
        /// </param> 
        /// <param name="longitudeline">
        /// Longitude line GeoPoint object.
        /// </param> 
        /// <returns>
        /// Function containing Latitude (Y) and Longitude (X) coordinates of intersection point.
        /// </returns>
        public static double[] IntersectLonLine(PCTransGeodeticLibrary.PLC.GeoLine LineOfIntrest, PCTransGeodeticLibrary.PLC.GeoPoint longitudeline)
        {
            // Intersects a line with the meridian at longitudeline.X. A spherical latitude
            // estimate is refined by Newton steps; slot 2 is −1 when the meridian is not ahead of
            // A.
            double[] inter = new double[3];
            for (int i = 0; i < 3; i++)
                inter[i] = double.NaN;

            double lam = longitudeline.X;
            double LamA = LineOfIntrest.PointA().X, BreA = LineOfIntrest.PointA().Y,
                   LamB = LineOfIntrest.PointB().X, BreB = LineOfIntrest.PointB().Y;
            bool loxo = LineOfIntrest.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            // Across ±π, negative longitudes, including the target, are shifted by 2π.
            if (Math.Abs(LamA - LamB) > Math.PI)
            {
                if (lam < 0)
                    lam = lam + (2.0 * Math.PI);
                if (LamA < 0)
                    LamA = LamA + (2.0 * Math.PI);
                if (LamB < 0)
                    LamB = LamB + (2.0 * Math.PI);
            }

            // If the meridian lies at A or on the side of A away from B, only a meridian exactly
            // through A yields a result, which is A.
            if (((LamA >= lam) && (LamA <= LamB)) || ((LamA <= lam) && (LamA >= LamB)))
            {
                if (LamA == lam)
                {
                    inter[0] = LamA;
                    inter[1] = BreA;
                    inter[2] = double.NaN;
                    return inter;
                }
                else
                {
                    inter[2] = -1.0;
                    return inter;
                }
            }
            LineOfIntrest.InverseProblemOnUnitSphere();
            double ABpos = LineOfIntrest.AzimuthAB;

            double sinbreA = Math.Sin(BreA);
            double cosbreA = Math.Cos(BreA);


            // L is the longitude difference from A to the target meridian.
            double L = lam - LamA;

            double sinL = Math.Sin(L);
            double cosL = Math.Cos(L);
            double tanAZ = Math.Tan(ABpos);

            // From the spherical four-part formula: tan φ = (sin L·cot α + sin φA·cos L)/cos φA.
            double nieuwA = Math.Atan2((sinL / tanAZ) + (sinbreA * cosL), cosbreA);

            PCTransGeodeticLibrary.PLC.GeoPoint punt;
            PCTransGeodeticLibrary.PLC.GeoPoint endpunt;

            punt = new PCTransGeodeticLibrary.PLC.GeoPoint(BreA, LamA, 0, true);
            punt.datumconstants = LineOfIntrest.PointA().datumconstants;
            int count = 0;
            double dL;
            do
            {
                endpunt = new PCTransGeodeticLibrary.PLC.GeoPoint(nieuwA, lam, 0, true);
                endpunt.datumconstants = LineOfIntrest.PointA().datumconstants;
                PCTransGeodeticLibrary.PLC.GeoLine linecomp = new PCTransGeodeticLibrary.PLC.GeoLine(punt, endpunt);
                linecomp.TypeOfLine = LineOfIntrest.TypeOfLine;
                LineOfIntrest.AzimuthDistance(true, loxo);
                linecomp.AzimuthDistance(true, loxo);

                double[] ri = LineOfIntrest.PointA().radcurv();
                double az1 = LineOfIntrest.AzimuthAB, az2 = linecomp.AzimuthAB, az21 = linecomp.AzimuthBA, g2 = linecomp.Distance;
                // The azimuth mismatch at A, times the trial length, over sin of the back azimuth
                // and the second radius from radcurv, gives the latitude correction.
                dL = (az1 - az2) * g2 / (Math.Sin(az21) * ri[1]);

                nieuwA = nieuwA + dL;
                count++;
            } while ((Math.Abs(dL) > 0.0000000001) && (count < 10));

            inter[0] = lam;
            inter[1] = nieuwA;
            inter[2] = double.NaN;
            return inter;
        }

        /// <summary>
        /// This method calculates the intersection of a circle and a geodetic line.
        /// </summary>
        /// <remarks>
        /// input: Requested line of intrest GeoLine object.<br></br>
        /// input: Requested circle GeoCircle object.<br></br>
        /// </remarks>
        /// <param name="Line1">Requested line of intrest GeoLine object</param>
        /// <param name="Circle">Requested circle GeoCircle object</param>
        /// <returns>Function containing coordinates of two points of the circle</returns>        
        public static double[] CircleIntersection(PCTransGeodeticLibrary.PLC.GeoLine Line1, PCTransGeodeticLibrary.PLC.GeoCircle Circle)
        {
            // Intersects Line1 with Circle: it drops the perpendicular from the centre, then
            // bisects along the line on each side of the foot for the points at radius distance.
            // Slots 0–1 and 3–4 are longitude and latitude, and 6–8 are azimuths and distance from
            // the second point to the centre. On failure slot 0 is NaN and slot 1 holds a code.
            double[] cicl = new double[9];

            PCTransGeodeticLibrary.PLC.GeoLine perpendi = new PCTransGeodeticLibrary.PLC.GeoLine(Line1.PointA().Copy(), Circle.CentrePoint().Copy());

            // Moves the start points east by 1e-9 rad until neither line counts as meridional;
            // Line1 is the caller's line.
            while (Line1.LineOnMeridian())
            {
                Line1.PointA().X += 0.000000001;
            }
            while (perpendi.LineOnMeridian())
            {
                perpendi.PointA().X += 0.000000001;
            }
            // When the centre is Line1's start, the ends of perpendi are exchanged.
            if (Circle.CentrePoint().Equals(Line1.PointA()))
                perpendi.ExchangeA_B();

            // A radius line type of 0 means geodetic; any other value means loxodrome.
            if ((int)Circle.linetypeOfRadius == 0)
                perpendi.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic;
            else
                perpendi.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            perpendi.Distance = Circle.Radius();

            // perpendi.PointB is the centre; after this call its PointA is the foot on Line1 and
            // its Distance is the centre's distance from the line.
            int check = PerpendicularLine(Line1, perpendi);
            if (check == 0)
            {
                // A line farther than the radius plus 0.01 misses the circle, reported as NaN with
                // 50.
                if ((perpendi.Distance) > Circle.Radius() + 0.01)
                {
                    cicl[0] = double.NaN;
                    cicl[1] = 50.00;
                }
                else
                {
                    // CroAz runs from the foot toward Line1's start and supplies the search
                    // direction.
                    PCTransGeodeticLibrary.PLC.GeoLine CroAz = new PCTransGeodeticLibrary.PLC.GeoLine(perpendi.PointA().Copy(), Line1.PointA().Copy());
                    if (Line1.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome)
                        GeolineLoxodromeToAzimuthDistance(CroAz);
                    else
                        GeolineGeodesicToAzimuthDistance(CroAz);

                    CroAz.Distance = Circle.Radius();

                    // Crod2 leaves the foot in the opposite direction, with the same starting
                    // length as CroAz.
                    PCTransGeodeticLibrary.PLC.GeoLine Crod2 = new PCTransGeodeticLibrary.PLC.GeoLine(perpendi.PointA().Copy(),
                                                               CroAz.AzimuthAB + Math.PI, CroAz.Distance, true);

                    int count = 0;
                    double oldL = 0.00;
                    // Bisection on the distance from the foot. Example with radius 1000: a test at
                    // 1000 lies outside, so the next is 500; if 500 is inside, the lower bound
                    // becomes 500 and the next test is 750.
                    do
                    {
                        count++;

                        double tmpAzBA = double.NaN;
                        if (Line1.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome)
                            GeolineLoxodromeToGeopoint(CroAz, CroAz.PointB(), out tmpAzBA);
                        else
                            GeolineGeodesicToGeopoint(CroAz, CroAz.PointB(), out tmpAzBA);

                        perpendi.PointA().X = CroAz.PointB().X;
                        perpendi.PointA().Y = CroAz.PointB().Y;

                        if (perpendi.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome)
                            GeolineLoxodromeToAzimuthDistance(perpendi);
                        else
                            GeolineGeodesicToAzimuthDistance(perpendi);

                        // An inside point raises the lower bound oldL to the length just tested.
                        if (perpendi.Distance < Circle.Radius())
                            oldL = CroAz.Distance;

                        // Each pass halves the increment: radius/2, radius/4 and so on, added to
                        // the lower bound.
                        CroAz.Distance = oldL + (Circle.Radius() / Math.Pow(2, count));

                    } while ((count < 1000) && (Math.Abs(Circle.Radius() - perpendi.Distance) > 0.0005));

                    // The first intersection is copied now because perpendi.PointA is reused for
                    // the second search.
                    PCTransGeodeticLibrary.PLC.GeoPoint punt1 = perpendi.PointA().Copy();

                    count = 0;
                    oldL = 0.00;
                    PCTransGeodeticLibrary.PLC.GeoPoint punt2 = new PCTransGeodeticLibrary.PLC.GeoPoint();
                    do
                    {
                        count++;

                        double tmpAzBA = double.NaN;
                        if (Line1.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome)
                            GeolineLoxodromeToGeopoint(Crod2, punt2, out tmpAzBA);
                        else
                            GeolineGeodesicToGeopoint(Crod2, punt2, out tmpAzBA);

                        perpendi.PointA().X = punt2.X;
                        perpendi.PointA().Y = punt2.Y;

                        if (perpendi.TypeOfLine == PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome)
                            GeolineLoxodromeToAzimuthDistance(perpendi);
                        else
                            GeolineGeodesicToAzimuthDistance(perpendi);

                        if (perpendi.Distance < Circle.Radius())
                            oldL = Crod2.Distance;

                        Crod2.Distance = oldL + (Circle.Radius() / Math.Pow(2, count));

                    } while ((count < 1000) && (Math.Abs(Circle.Radius() - perpendi.Distance) > 0.0005));

                    cicl[0] = punt1.X;
                    cicl[1] = punt1.Y;
                    cicl[2] = double.NaN;

                    // perpendi.PointA ends at the second intersection, so slots 6–8 describe the
                    // line from that point to the centre.
                    cicl[3] = perpendi.PointA().X;
                    cicl[4] = perpendi.PointA().Y;
                    cicl[5] = double.NaN;
                    cicl[6] = perpendi.AzimuthAB;
                    cicl[7] = perpendi.AzimuthBA;
                    cicl[8] = perpendi.Distance;
                }

            }
            else
            {
                // The code from PerpendicularLine (34) is passed on in slot 1.
                cicl[0] = double.NaN;
                cicl[1] = check;
            }

            return cicl;
        }

        /// <summary>
        /// This method calculates the gemetric locations (coordinates) of two circles in 
        /// a horizontal plane with as a line of intrest the line that connects the two circle-centers. 
        /// </summary>
        /// <param name="Circle1">
        /// Requested first GeoCircle circle object.
        /// </param> 
        /// <param name="Circle2">
        /// Requested second GeoCircle circle object.
        /// </param> 
        /// <returns>
        /// Function containing coordinates of two possible points of circle intersection.
        /// </returns>
        public static double[] TwoCircleIntersect(PCTransGeodeticLibrary.PLC.GeoCircle Circle1, PCTransGeodeticLibrary.PLC.GeoCircle Circle2)
        {
            // Finds the intersection points of two circles: law-of-cosines guesses are refined by
            // alternately projecting onto each circle with CircleIntersection. Each point fills
            // longitude and latitude, with the third slot NaN.
            double[] intersections = new double[6];

            for (int i = 0; i < 6; i++)
            {
                intersections[i] = double.NaN;
            }

            // Identical circles have no distinct intersections and return all NaN.
            if ((Circle1.CentrePoint().Equals(Circle2.CentrePoint()))
                && Circle1.Radius() == Circle2.Radius()
                && Circle1.linetypeOfRadius == Circle2.linetypeOfRadius
                && Circle1.unit == Circle2.unit)
            {
                return intersections;
            }

            // The centre distance is measured with circle 1's line type; AzimuthAB points from
            // centre 2 toward centre 1.
            PCTransGeodeticLibrary.PLC.GeoLine perpendi = new PCTransGeodeticLibrary.PLC.GeoLine(Circle2.CentrePoint().Copy(), Circle1.CentrePoint().Copy());
            if (Circle1.LoxoDrome())
                GeolineLoxodromeToAzimuthDistance(perpendi);
            else
                GeolineGeodesicToAzimuthDistance(perpendi);

            // Centres farther apart than the sum of the radii give no intersection.
            if (perpendi.Distance > (Circle1.Radius() + Circle2.Radius()))
            {
                return intersections;
            }
            else if (Math.Abs(perpendi.Distance - (Circle1.Radius() + Circle2.Radius())) <= 0.1)
            {
                PCTransGeodeticLibrary.PLC.GeoPoint raakpunt = Circle2.CentrePoint().Copy();
                perpendi.Distance = Circle2.Radius();
                double tmpAzBA = double.NaN;
                if (Circle1.LoxoDrome())
                    GeolineLoxodromeToGeopoint(perpendi, raakpunt, out tmpAzBA);
                else
                    GeolineGeodesicToGeopoint(perpendi, raakpunt, out tmpAzBA);

                intersections[0] = raakpunt.X;
                intersections[1] = raakpunt.Y;

                return intersections;
            }
            // Pass 0 and pass 1 handle the two intersections, one on each side of the centre line.
            for (int u = 0; u < 2; u++)
            {
                double A = perpendi.Distance;
                double B = Circle1.Radius();
                double C = Circle2.Radius();
                // Planar law of cosines at centre 1. Example: centre distance 10, radii 6 and 8
                // give (100 + 36 − 64)/120 = 0.6, so alpha is 53.13°; beta below is (100 + 64 −
                // 36)/160 = 0.8, or 36.87°.
                double alpha = Math.Acos(((A * A) + (B * B) - (C * C)) / (2.0 * A * B));

                PCTransGeodeticLibrary.PLC.GeoLine CrAi = null;
                // The first guess is struck from centre 1, turned by alpha from the azimuth toward
                // centre 2.
                if (u == 0)
                    CrAi = new PCTransGeodeticLibrary.PLC.GeoLine(Circle1.CentrePoint().Copy(), (perpendi.AzimuthBA - alpha), (B), true);
                else
                    CrAi = new PCTransGeodeticLibrary.PLC.GeoLine(Circle1.CentrePoint().Copy(), (perpendi.AzimuthBA + alpha), (B), true);
                PCTransGeodeticLibrary.PLC.GeoPoint Xa = Circle1.CentrePoint().Copy();

                double tmpAzBA = double.NaN;
                if (Circle1.LoxoDrome())
                    GeolineLoxodromeToGeopoint(CrAi, Xa, out tmpAzBA);
                else
                    GeolineGeodesicToGeopoint(CrAi, Xa, out tmpAzBA);

                double a = B;
                double b = C;
                double beta = Math.Acos(((A * A) + (b * b) - (a * a)) / (2.0 * A * b));

                PCTransGeodeticLibrary.PLC.GeoLine CrAi2 = null;
                // The second guess is struck from centre 2, turned by beta the opposite way so
                // both guesses sit on the same side.
                if (u == 0)
                    CrAi2 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle2.CentrePoint().Copy(), (perpendi.AzimuthAB + beta), (b), true);
                else
                    CrAi2 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle2.CentrePoint().Copy(), (perpendi.AzimuthAB - beta), (b), true);
                PCTransGeodeticLibrary.PLC.GeoPoint Xb = Circle2.CentrePoint().Copy();

                if (Circle2.LoxoDrome())
                    GeolineLoxodromeToGeopoint(CrAi2, Xb, out tmpAzBA);
                else
                    GeolineGeodesicToGeopoint(CrAi2, Xb, out tmpAzBA);

                int count1 = 0;
                double[] Xa1 = null, Xb1 = null;
                do
                {
                    // Projects the current guess onto circle 1 along the line to its centre, then
                    // that point onto circle 2; Xb is replaced each pass.
                    Xa1 = CircleIntersection(new PCTransGeodeticLibrary.PLC.GeoLine(Xb.Copy(), Circle1.CentrePoint().Copy())
                                            { TypeOfLine = perpendi.TypeOfLine, unit = perpendi.unit }, Circle1);
                    PCTransGeodeticLibrary.PLC.GeoPoint tmppunt = new PCTransGeodeticLibrary.PLC.GeoPoint(Xa1[1], Xa1[0], 0, true);
                    tmppunt.datumconstants = Circle1.CentrePoint().datumconstants;

                    Xb1 = CircleIntersection(new PCTransGeodeticLibrary.PLC.GeoLine(tmppunt.Copy(), Circle2.CentrePoint().Copy())
                                            { TypeOfLine = perpendi.TypeOfLine, unit = perpendi.unit }, Circle2);


                    Xb = new PCTransGeodeticLibrary.PLC.GeoPoint(Xb1[1], Xb1[0], 0, true);
                    Xb.datumconstants = Circle2.CentrePoint().datumconstants;
                } while (count1++ < 100 && (Math.Abs(Xa1[0] - Xb1[0]) > 0.0000000001
                                           || Math.Abs(Xa1[1] - Xb1[1]) > 0.0000000001));
                // Pass 0 fills slots 0–2 and pass 1 fills slots 3–5.
                if (u == 0)
                {
                    intersections[0] = Xb.X;
                    intersections[1] = Xb.Y;
                    intersections[2] = double.NaN;
                }
                else
                {
                    intersections[3] = Xb.X;
                    intersections[4] = Xb.Y;
                    intersections[5] = double.NaN;
                }
            }

            return intersections;
        }

        /// <summary>
        /// This method calculates the two points where lines from a start point touch a circle.<br></br> 
        /// </summary>
        /// <param name="Circle">
        /// Parameter containing circle dimensions and circle centre.
        /// </param>
        /// <param name="StartPoint">
        /// Parameter containing the start point of the tangent lines.
        /// </param>
        /// <param name="LineTypeIsLoxodrome">
        /// Boolean indicating if the line-type is a loxodrome linetype.
        /// </param>
        /// <returns>
        /// Function containing coordinates of two tangent points and azimuths and distance from the start point.
        /// </returns>
        public static double[] TangentCirclePCTrans4(PCTransGeodeticLibrary.PLC.GeoCircle Circle, PCTransGeodeticLibrary.PLC.GeoPoint StartPoint, bool LineTypeIsLoxodrome)
        {
            // Finds the two points where lines from StartPoint touch Circle. A guess on the circle
            // is refined by dropping a perpendicular from the centre, and the second point is
            // mirrored across the centre line. Slots 0–1 and 5–6 are points; 2–4 and 7–9 are
            // azimuths and distance from StartPoint.
            double[] raakpunt = new double[10];
            for (int i = 0; i < 10; i++)
                raakpunt[i] = double.NaN;

            if (Math.Abs(StartPoint.X - Circle.CentrePoint().X) > Math.PI)
            {
                if (Circle.CentrePoint().X < 0)
                    Circle.CentrePoint().X = Circle.CentrePoint().X + (2.0 * Math.PI);
                // Across ±π, StartPoint.X is shifted by 2π on the caller's object.
                if (StartPoint.X < 0)
                    StartPoint.X = StartPoint.X + (2.0 * Math.PI);
            }

            PCTransGeodeticLibrary.PLC.GeoLine lijn = new PCTransGeodeticLibrary.PLC.GeoLine(StartPoint.Copy(), Circle.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                lijn.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            // result[1] is the azimuth used as the axis: the first guess is struck at a right
            // angle to it, and the second point is mirrored across it.
            double[] result = lijn.AzimuthDistance(true, LineTypeIsLoxodrome);
            double AB = result[1];
            // A start point inside the circle, or within 1e-6 of its edge, has no tangents and
            // returns all NaN.
            if (!(result[2] - Circle.Radius() > 0.000001))
            {
                return raakpunt;
            }
            PCTransGeodeticLibrary.PLC.GeoLine st1 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle.CentrePoint().Copy(), AB + (Math.PI / 2.0), Circle.Radius(), true);
            if (LineTypeIsLoxodrome)
                st1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            double[] result1 = st1.DirectGeodeticProblem(true);


            // Koppel is the point on the circle at the guessed azimuth.
            PCTransGeodeticLibrary.PLC.GeoPoint Koppel = new PCTransGeodeticLibrary.PLC.GeoPoint(result1, true);
            Koppel.datumconstants = StartPoint.datumconstants;

            PCTransGeodeticLibrary.PLC.GeoLine hoek1 = new PCTransGeodeticLibrary.PLC.GeoLine(StartPoint.Copy(), Koppel.Copy());
            if (LineTypeIsLoxodrome)
                hoek1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            PCTransGeodeticLibrary.PLC.GeoLine hoek2 = new PCTransGeodeticLibrary.PLC.GeoLine(Koppel.Copy(), Circle.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                hoek2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            // Drops the perpendicular from the centre onto the line from StartPoint through
            // Koppel; hoek2.PointA becomes the foot.
            PerpendicularLine(hoek1, hoek2);
            PCTransGeodeticLibrary.PLC.GeoPoint snijp = new PCTransGeodeticLibrary.PLC.GeoPoint(hoek2.PointA().Y, hoek2.PointA().X, 0, true);
            snijp.datumconstants = StartPoint.datumconstants;


            double hulp = double.NaN;
            PCTransGeodeticLibrary.PLC.GeoPoint newpunt = null;
            int count = 0;
            do
            {

                newpunt = snijp.Copy();
                lijn = new PCTransGeodeticLibrary.PLC.GeoLine(Circle.CentrePoint().Copy(), newpunt.Copy());
                if (LineTypeIsLoxodrome)
                    lijn.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                // The azimuth from the centre to the foot fixes the next point on the circle.
                hulp = lijn.AzimuthDistance(true, LineTypeIsLoxodrome)[0];
                st1 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle.CentrePoint().Copy(), hulp, Circle.Radius(), true);
                if (LineTypeIsLoxodrome)
                    st1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                result1 = st1.DirectGeodeticProblem(true);
                Koppel = new PCTransGeodeticLibrary.PLC.GeoPoint(result1, true);
                Koppel.datumconstants = StartPoint.datumconstants;

                hoek1 = new PCTransGeodeticLibrary.PLC.GeoLine(StartPoint.Copy(), Koppel.Copy());
                if (LineTypeIsLoxodrome)
                    hoek1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                hoek2 = new PCTransGeodeticLibrary.PLC.GeoLine(Koppel.Copy(), Circle.CentrePoint().Copy());
                if (LineTypeIsLoxodrome)
                    hoek2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

                PerpendicularLine(hoek1, hoek2);
                snijp = new PCTransGeodeticLibrary.PLC.GeoPoint(hoek2.PointA().Y, hoek2.PointA().X, 0, true);
                snijp.datumconstants = StartPoint.datumconstants;
                // The line is tangent when the foot's distance from the centre matches the radius
                // within 1e-6; at most 10 passes are made.
                count++;
            } while ((Math.Abs(Circle.Radius() - hoek2.Distance) > 0.000001) && (count < 10));

            raakpunt[0] = result1[0];
            raakpunt[1] = result1[1];
            // Mirrors the tangent azimuth across AB. Example: AB 100° and hulp 130° give verschil
            // 30° and AN 70°.
            double verschil = hulp - AB, AN = AB - verschil;

            PCTransGeodeticLibrary.PLC.GeoLine st2 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle.CentrePoint().Copy(), AN, Circle.Radius(), true);
            double[] result2 = st2.DirectGeodeticProblem(true);

            raakpunt[5] = result2[0];
            raakpunt[6] = result2[1];

            // Azimuths and distance from StartPoint to each tangent point.
            double[] vd = AzimuthAndDist(StartPoint.Copy(), raakpunt[0], raakpunt[1], LineTypeIsLoxodrome);
            raakpunt[2] = vd[0];
            raakpunt[3] = vd[1];
            raakpunt[4] = vd[2];

            vd = AzimuthAndDist(StartPoint.Copy(), raakpunt[5], raakpunt[6], LineTypeIsLoxodrome);
            raakpunt[7] = vd[0];
            raakpunt[8] = vd[1];
            raakpunt[9] = vd[2];

            return raakpunt;
        }

        /// <summary>
        /// This method calculates two points of intersection of a geodetic line and a circle, including two new azimuths going from PointA to Intersection point I. 
        /// </summary>
        /// <remarks>
        /// The Newton-Raphson method is used for the iterations, using the local curvature of the intersection circle and both lines used in the iteration.
        /// </remarks>
        /// <param name="Circle">
        /// Requested Circle geocircle object.
        /// </param>
        /// <param name="StartPoint">
        /// Requested arbitrary but equal to Line.PointA Geopoint object.
        /// </param>
        /// <param name="LineTypeIsLoxodrome">
        /// Requested Boolean indicating the type of line.
        /// </param>
        /// <returns>
        /// Function containing coordinates of two points and two new azimuths going from start point to intersection points I.
        /// </returns>
        public static double[] TangentCircleRadcurv(PCTransGeodeticLibrary.PLC.GeoCircle Circle, PCTransGeodeticLibrary.PLC.GeoPoint StartPoint, bool LineTypeIsLoxodrome)
        {
            // Finds the two tangent points from StartPoint to Circle: spherical right-triangle
            // formulas give start guesses, and DoEquations refines them. Slots 0–1 and 4–5 are
            // points; 2–3 and 6–7 are the first two AzimuthDistance values of each line from
            // StartPoint.
            double[] result = new double[8];

            for (int i = 0; i < 8; i++)
                result[i] = double.NaN;

            // Across ±π, StartPoint.X is shifted by 2π on the caller's object.
            if (Math.Abs(StartPoint.X - Circle.CentrePoint().X) > Math.PI)
            {
                if (Circle.CentrePoint().X < 0)
                    Circle.CentrePoint().X = Circle.CentrePoint().X + (2.0 * Math.PI);
                if (StartPoint.X < 0)
                    StartPoint.X = StartPoint.X + (2.0 * Math.PI);
            }
            // conversion of the radius to an angle on the unit sphere
            double[] rtc1 = Circle.CentrePoint().radcurv(); //curvature important
            // Turns the radius into an angle using the geometric mean of the two radii from
            // radcurv. Example: 10 km over 6,371 km gives about 0.00157 rad.
            double udelta_v1 = Circle.Radius() / Math.Sqrt(rtc1[0] * rtc1[1]);
            PCTransGeodeticLibrary.PLC.GeoLine geoline = new PCTransGeodeticLibrary.PLC.GeoLine(StartPoint.Copy(), Circle.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                geoline.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            // The unit-sphere solution supplies the angular distance and azimuth from the start to
            // the centre.
            geoline.InverseProblemOnUnitSphere(); // only for locating theta
            double gdelta_sig = geoline.Distance; // distance for just calculating thetas's
            double AZ = geoline.AzimuthAB; // just calculating thetas's

            // A start inside the angular radius has no tangents.
            if (gdelta_sig <= udelta_v1)
                return result;

            // In the right spherical triangle start–centre–tangent point, sin θ = sin r / sin σ
            // gives the angle at the start.
            double theta = Math.Asin(Math.Sin(udelta_v1) / Math.Sin(gdelta_sig));
            double AZ1 = AZ - theta, AZ2 = AZ + theta;
            while (AZ1 < 0)
                AZ1 = AZ1 + (Math.PI * 2.0);
            while (AZ2 >= (Math.PI * 2.0))
                AZ2 = AZ2 - (Math.PI * 2.0);


            // Spherical Pythagoras, cos σ = cos r·cos t, gives the tangent length t.
            double delta_sig = Math.Acos(Math.Cos(gdelta_sig) / Math.Cos(udelta_v1));
            double deltaSig0 = delta_sig, deltaSig1 = delta_sig;
            PCTransGeodeticLibrary.PLC.GeoLine line1 = new PCTransGeodeticLibrary.PLC.GeoLine(geoline.PointA().Copy(), AZ1, deltaSig0, true);
            PCTransGeodeticLibrary.PLC.GeoLine line2 = new PCTransGeodeticLibrary.PLC.GeoLine(geoline.PointA().Copy(), AZ2, deltaSig1, true);

            line1.DirectProblemOnUnitSphere();
            line2.DirectProblemOnUnitSphere();

            PCTransGeodeticLibrary.PLC.GeoLine NaarX1 = new PCTransGeodeticLibrary.PLC.GeoLine(geoline.PointB().Copy(), line1.PointB().Copy());
            PCTransGeodeticLibrary.PLC.GeoLine NaarX2 = new PCTransGeodeticLibrary.PLC.GeoLine(geoline.PointB().Copy(), line2.PointB().Copy());
            // A return of 69 means SystemOfEquations failed, and all NaN are returned.
            if (DoEquations(NaarX1, line1, Circle.Radius(), 0.0000000001, LineTypeIsLoxodrome) == 69)
                return result;
            if (DoEquations(NaarX2, line2, Circle.Radius(), 0.0000000001, LineTypeIsLoxodrome) == 69)
                return result;

            double[] tempy1, tempy2;
            tempy1 = line1.AzimuthDistance(true, LineTypeIsLoxodrome);
            tempy2 = line2.AzimuthDistance(true, LineTypeIsLoxodrome);

            result[0] = line1.PointB().X;
            result[1] = line1.PointB().Y;
            result[2] = tempy1[0];
            result[3] = tempy1[1];

            result[4] = line2.PointB().X;
            result[5] = line2.PointB().Y;
            result[6] = tempy2[0];
            result[7] = tempy2[1];

            return result;
        }

        /// <summary>
        /// Refines the shared end point of LineA and LineB with SystemOfEquations until the
        /// correction is no more than eps. Returns the pass count, capped at 10, or 69 on failure.
        /// </summary>
        private static int DoEquations(PCTransGeodeticLibrary.PLC.GeoLine LineA, PCTransGeodeticLibrary.PLC.GeoLine LineB, double CircleRadius, double eps, bool LineTypeIsLoxodrome)
        {
            double delta_psi2 = double.NaN;
            int count = 0;

            double[] result = new double[2];
            do
            {
                result = LineA.AzimuthDistance(true, LineTypeIsLoxodrome);
                result = LineB.AzimuthDistance(true, LineTypeIsLoxodrome);

                // Relative radius error. Example: radius 1000 and distance 990 give 0.0101.
                double delta_EQ1 = (CircleRadius - LineA.Distance) / LineA.Distance;
                // AlphaTemp is the angle between the two lines at their shared end point, kept in
                // [−π, π].
                double AlphaTemp = LineA.AzimuthBA - LineB.AzimuthBA;
                while (AlphaTemp < -Math.PI)
                    AlphaTemp = AlphaTemp + Math.PI;
                while (AlphaTemp > Math.PI)
                    AlphaTemp = AlphaTemp - Math.PI;
                double Alpha = 0.00;
                // Alpha is the deviation from a right angle, taking the sign of AlphaTemp; an
                // AlphaTemp of exactly 0 leaves it 0.
                if (AlphaTemp < 0.00) //switch this if line2 is swapped in enclosing function
                    Alpha = (-Math.PI / 2.0 - AlphaTemp);
                if (AlphaTemp > 0.00)
                    Alpha = ((Math.PI / 2.0) - AlphaTemp);

                // Failure sets 69, which also ends the loop because 69 exceeds the cap of 10.
                if (!LineA.SystemOfEquations(LineB, delta_EQ1, Alpha, out delta_psi2))
                    count = 69;
                else
                    count++;
            } while (Math.Abs(delta_psi2) > eps && count < 10);

            return count;
        }

        /// <summary>
        /// Same refinement as DoEquations, but for two circles that share LineB; both corrections
        /// must fall to eps. Returns 69 if either system fails.
        /// </summary>
        private static int DoDoubleEquations(PCTransGeodeticLibrary.PLC.GeoLine CircA, PCTransGeodeticLibrary.PLC.GeoLine CircB,
                   PCTransGeodeticLibrary.PLC.GeoLine LineB, double CircleRadiusA, double CircleRadiusB, double eps, bool LineTypeIsLoxodrome)
        {
            double delta_psi21 = double.NaN, delta_psi22 = double.NaN;
            int count = 0;

            do
            {
                LineB.AzimuthDistance(true, LineTypeIsLoxodrome);
                CircA.AzimuthDistance(true, LineTypeIsLoxodrome);
                CircB.AzimuthDistance(true, LineTypeIsLoxodrome);

                double g2 = CircA.Distance;
                double delta_EQ1 = (CircleRadiusA - g2) / g2;
                double AlphaTemp1 = CircA.AzimuthBA - LineB.AzimuthBA;
                while (AlphaTemp1 < -Math.PI)
                    AlphaTemp1 = AlphaTemp1 + Math.PI;
                while (AlphaTemp1 > Math.PI)
                    AlphaTemp1 = AlphaTemp1 - Math.PI;
                double Alpha1 = 0.00;
                if (AlphaTemp1 < 0.00)
                    Alpha1 = (-Math.PI / 2.00 - AlphaTemp1);
                if (AlphaTemp1 > 0.00)
                    Alpha1 = ((Math.PI / 2.0) - AlphaTemp1);

                double g3 = CircB.Distance;
                double delta_EQ2 = (CircleRadiusB - g3) / g3;
                double AlphaTemp2 = CircB.AzimuthBA - LineB.AzimuthBA;
                while (AlphaTemp2 < -Math.PI)
                    AlphaTemp2 = AlphaTemp2 + Math.PI;
                while (AlphaTemp2 > Math.PI)
                    AlphaTemp2 = AlphaTemp2 - Math.PI;
                double Alpha2 = 0.00;
                if (AlphaTemp2 < 0.00)
                    Alpha2 = (-Math.PI / 2.00 - AlphaTemp2);
                if (AlphaTemp2 > 0.00)
                    Alpha2 = ((Math.PI / 2.0) - AlphaTemp2);
                // Failure of either system sets 69 and ends the loop.
                if (!CircA.SystemOfEquations(LineB, delta_EQ1, Alpha1, out delta_psi21) ||
                    !CircB.SystemOfEquations(LineB, delta_EQ2, Alpha2, out delta_psi22))
                    count = 69;
                else
                    count++;
            } while ((Math.Abs(delta_psi21) > eps || Math.Abs(delta_psi22) > eps) && count < 10);
            return count;
        }

        /// <summary>
        /// This method calculates two points of intersection of a geodetic line and two circles, including four new azimuths going from PointA to points of intersection. 
        /// </summary>
        /// <remarks>
        /// The Newton-Raphson method is used for the iterations, using the local curvature of the intersection circles and the line used during the iterationprocess.
        /// </remarks>
        /// <param name="CircleA">
        /// Requested first CircleA geocircle object.
        /// </param>
        /// <param name="CircleB">
        /// Requested second CircleB geocircle object.
        /// </param>
        /// <param name="LineTypeIsLoxodrome">
        /// Requested boolean indicating the type of line.
        /// </param>
        /// <returns>
        /// Function containing coordinates of four points and four (back)azimuths going from PointA of the line to the points of intersection.
        /// </returns>
        public static double[] TangentAtTwoCircles(PCTransGeodeticLibrary.PLC.GeoCircle CircleA, PCTransGeodeticLibrary.PLC.GeoCircle CircleB, bool LineTypeIsLoxodrome)
        {
            // Finds a line touching two circles. Spherical start guesses are refined with
            // DoDoubleEquations; slots 0–11 are filled and 12–15 stay NaN. Slots 0–3 are the
            // refined end points, 4–5 their line's azimuths, 6–9 points struck from each centre,
            // and 10–11 the azimuth differences.
            double[] result = new double[16];

            for (int i = 0; i < 16; i++)
                result[i] = double.NaN;

            if (Math.Abs(CircleA.CentrePoint().X - CircleB.CentrePoint().X) > Math.PI)
            {
                if (CircleA.CentrePoint().X < 0)
                    CircleA.CentrePoint().X = CircleA.CentrePoint().X + (2.0 * Math.PI);

                if (CircleB.CentrePoint().X < 0)
                    CircleB.CentrePoint().X = CircleB.CentrePoint().X + (2.0 * Math.PI);
            }
            // conversion of the radius to an angle on the unit sphere
            double[] rtc1 = CircleA.CentrePoint().radcurv(); //curvature important
            // Each radius becomes an angle using the geometric mean of the two radii from radcurv
            // at its centre.
            double udelta_v1 = CircleA.Radius() / Math.Sqrt(rtc1[0] * rtc1[1]);

            double[] rtc2 = CircleB.CentrePoint().radcurv(); //curvature important
            double udelta_v2 = CircleB.Radius() / Math.Sqrt(rtc2[0] * rtc2[1]);

            PCTransGeodeticLibrary.PLC.GeoLine geoline1 = new PCTransGeodeticLibrary.PLC.GeoLine(CircleA.CentrePoint().Copy(), CircleB.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                geoline1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            PCTransGeodeticLibrary.PLC.GeoLine geoline2 = new PCTransGeodeticLibrary.PLC.GeoLine(CircleB.CentrePoint().Copy(), CircleA.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                geoline2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            // Both centre lines are solved on the unit sphere only to obtain angular distances and
            // back azimuths.
            geoline1.InverseProblemOnUnitSphere(); // only for locating theta
            geoline2.InverseProblemOnUnitSphere(); // only for locating theta
            double g1_delta_sig = geoline1.Distance; // first line distance for just calculating thetas's
            double AZ1 = geoline1.AzimuthBA; // first background azimuth just calculating thetas's
            double g2_delta_sig = geoline2.Distance; // second line distance for just calculating thetas's
            double AZ2 = geoline2.AzimuthBA; // second background azimuth just calculating thetas's

            // A centre lying inside the other circle's angular radius gives no result.
            if (g1_delta_sig <= udelta_v1 || g2_delta_sig <= udelta_v2)
                return result;

            // Each θ comes from the right spherical triangle sin θ = sin r / sin σ.
            double theta1 = Math.Asin(Math.Sin(udelta_v1) / Math.Sin(g1_delta_sig));
            double theta2 = Math.Asin(Math.Sin(udelta_v2) / Math.Sin(g2_delta_sig));

            // Opposite signs put the two guesses at offsets on opposite sides; each angle is
            // brought back into [0, 2π).
            double theta1uit = AZ1 + theta1, theta2uit = AZ2 - theta2;
            // swapped +-
            while (theta1uit >= (Math.PI * 2.0))
                theta1uit = theta1uit - (Math.PI * 2.0);
            while (theta2uit < 0)
                theta2uit = theta2uit + (Math.PI * 2.0);


            // Spherical Pythagoras gives the angular length from each centre to its guess.
            double delta_sig1 = Math.Acos(Math.Cos(g1_delta_sig) / Math.Cos(udelta_v1));
            double delta_sig2 = Math.Acos(Math.Cos(g2_delta_sig) / Math.Cos(udelta_v2));
            double deltaSig0 = delta_sig1, deltaSig1 = delta_sig1, deltaSig3 = delta_sig2;

            PCTransGeodeticLibrary.PLC.GeoLine line1 = new PCTransGeodeticLibrary.PLC.GeoLine(geoline1.PointA().Copy(), theta1uit, deltaSig0, true);
            PCTransGeodeticLibrary.PLC.GeoLine line2 = new PCTransGeodeticLibrary.PLC.GeoLine(geoline2.PointA().Copy(), theta2uit, deltaSig3, true);

            line1.DirectProblemOnUnitSphere();
            line2.DirectProblemOnUnitSphere();

            // NaarX1 and NaarX2 run from each centre to its guess, and Xi joins the two guesses;
            // all three are refined together.
            PCTransGeodeticLibrary.PLC.GeoLine NaarX1 = new PCTransGeodeticLibrary.PLC.GeoLine(geoline1.PointA().Copy(), line1.PointB().Copy());
            PCTransGeodeticLibrary.PLC.GeoLine NaarX2 = new PCTransGeodeticLibrary.PLC.GeoLine(geoline1.PointB().Copy(), line2.PointB().Copy());
            PCTransGeodeticLibrary.PLC.GeoLine Xi = new PCTransGeodeticLibrary.PLC.GeoLine(line1.PointB().Copy(), line2.PointB().Copy());

            if (DoDoubleEquations(NaarX1, NaarX2, Xi, CircleA.Radius(), CircleB.Radius(), 0.0000000001, LineTypeIsLoxodrome) == 69)
                return result;

            // tempy holds Xi's azimuths; tempy1 is each stored back azimuth minus those values.
            double[] tempy = Xi.AzimuthDistance(true, LineTypeIsLoxodrome);
            double[] tempy1 = new double[2] { AZ1 - tempy[0], AZ2 - tempy[1] };
            double[] tempy2 = new double[2] { AZ1 - tempy1[0], AZ2 - tempy1[1] };
            result[0] = Xi.PointA().X;
            result[1] = Xi.PointA().Y;
            result[2] = Xi.PointB().X;
            result[3] = Xi.PointB().Y;
            result[4] = tempy[0];
            result[5] = tempy[1];

            // T1
            PCTransGeodeticLibrary.PLC.GeoLine AiT1 = new PCTransGeodeticLibrary.PLC.GeoLine(CircleA.CentrePoint().Copy(), tempy2[0], CircleA.Radius(), true);
            // The type is set to geodetic first, then switched to loxodrome when requested.
            AiT1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic;
            if (LineTypeIsLoxodrome)
                AiT1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            // The unit-sphere direct solution strikes the point from centre A at azimuth
            // tempy2[0].
            AiT1.DirectProblemOnUnitSphere();
            result[6] = AiT1.PointB().X;
            result[7] = AiT1.PointB().Y;

            // T2
            PCTransGeodeticLibrary.PLC.GeoLine AiT2 = new PCTransGeodeticLibrary.PLC.GeoLine(CircleB.CentrePoint().Copy(), tempy2[1], CircleB.Radius(), true);
            AiT2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.geodetic;
            if (LineTypeIsLoxodrome)
                AiT2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            AiT2.DirectProblemOnUnitSphere();

            // Slots 8–9 take the point struck from centre B.
            result[8] = AiT2.PointB().X;
            result[9] = AiT2.PointB().Y;
            result[10] = tempy1[0];
            result[11] = tempy1[1];

            return result;
        }

        /// <summary>
        /// This method calculates two points of intersection for two circles, including two new azimuths going from PointA of the line intersecting 
        /// two circles, to points of intersection I.
        /// </summary>
        /// <remarks>
        /// The geocircle object only has a centre, a radius and a line type. 
        /// </remarks>
        /// <param name="Circle1">
        /// Requested first circle GeoCircle object.
        /// </param>
        /// <param name="Circle2">
        /// Requested second circle GeoCircle object.
        /// </param>
        /// <param name="LineTypeIsLoxodrome">
        /// Requested bollean indicating the type of line.
        /// </param>
        /// <returns>
        /// Function containing coordinates of the two points of intersection and the involved (back)azimuths going from one start point to intersection points I.
        /// </returns>
        public static double[] TangentTwoCircles(PCTransGeodeticLibrary.PLC.GeoCircle Circle1, PCTransGeodeticLibrary.PLC.GeoCircle Circle2, bool LineTypeIsLoxodrome)
        {
            // Finds tangent points on two circles. Points struck at right angles to the centre
            // line are refined by dropping perpendiculars from both centres, and a second pair is
            // mirrored. All 14 slots are filled: four points and two azimuth-and-distance triples.
            double[] result = new double[14];

            for (int i = 0; i < 14; i++)
                result[i] = double.NaN;

            if (Math.Abs(Circle1.CentrePoint().X - Circle2.CentrePoint().X) > Math.PI)
            {

                if (Circle1.CentrePoint().X < 0)
                    Circle1.CentrePoint().X = Circle1.CentrePoint().X + (2.0 * Math.PI);

                if (Circle2.CentrePoint().X < 0)
                    Circle2.CentrePoint().X = Circle2.CentrePoint().X + (2.0 * Math.PI);
            }

            PCTransGeodeticLibrary.PLC.GeoLine line = new PCTransGeodeticLibrary.PLC.GeoLine(Circle1.CentrePoint().Copy(), Circle2.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                line.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            // AB and AB2 are the azimuths in slot 1 of the two directions between the centres;
            // they set the first guesses and the mirror axes.
            double AB = line.AzimuthDistance(true, LineTypeIsLoxodrome)[1];

            PCTransGeodeticLibrary.PLC.GeoLine line2 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle2.CentrePoint().Copy(), Circle1.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                line2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            double AB2 = line2.AzimuthDistance(true, LineTypeIsLoxodrome)[1];

            // The first guesses lie at +90° from AB on circle 1 and −90° from AB2 on circle 2.
            PCTransGeodeticLibrary.PLC.GeoLine Cirst1 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle1.CentrePoint().Copy(), AB + (Math.PI / 2.0), Circle1.Radius(), true);
            if (LineTypeIsLoxodrome)
                Cirst1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            double[] result1 = Cirst1.DirectGeodeticProblem(true);

            PCTransGeodeticLibrary.PLC.GeoLine Cirst2 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle2.CentrePoint().Copy(), AB2 - (Math.PI / 2.0), Circle2.Radius(), true);
            if (LineTypeIsLoxodrome)
                Cirst2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            double[] result2 = Cirst2.DirectGeodeticProblem(true);

            PCTransGeodeticLibrary.PLC.GeoPoint t1 = new PCTransGeodeticLibrary.PLC.GeoPoint(result1, true);
            t1.datumconstants = Circle1.CentrePoint().datumconstants;
            PCTransGeodeticLibrary.PLC.GeoPoint t2 = new PCTransGeodeticLibrary.PLC.GeoPoint(result2, true);
            t2.datumconstants = Circle2.CentrePoint().datumconstants;

            PCTransGeodeticLibrary.PLC.GeoLine st2 = new PCTransGeodeticLibrary.PLC.GeoLine(t1.Copy(), t2.Copy());
            if (LineTypeIsLoxodrome)
                st2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            PCTransGeodeticLibrary.PLC.GeoLine hoek1 = new PCTransGeodeticLibrary.PLC.GeoLine(t1.Copy(), Circle1.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                hoek1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            // The foot from centre 1 onto the line t1–t2 ends in hoek1.PointA, with hoek1.Distance
            // its distance from centre 1.
            PerpendicularLine(st2, hoek1);

            PCTransGeodeticLibrary.PLC.GeoLine hoek2 = new PCTransGeodeticLibrary.PLC.GeoLine(t1.Copy(), t2.Copy());
            if (LineTypeIsLoxodrome)
                hoek2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            PCTransGeodeticLibrary.PLC.GeoLine hoek3 = new PCTransGeodeticLibrary.PLC.GeoLine(t2.Copy(), Circle2.CentrePoint().Copy());
            if (LineTypeIsLoxodrome)
                hoek3.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
            // The same is done for centre 2 against a second copy of the line t1–t2.
            PerpendicularLine(hoek2, hoek3);

            PCTransGeodeticLibrary.PLC.GeoPoint punt2 = new PCTransGeodeticLibrary.PLC.GeoPoint(hoek1.PointA().Y, hoek1.PointA().X, 0, true);
            punt2.datumconstants = Circle1.CentrePoint().datumconstants;

            PCTransGeodeticLibrary.PLC.GeoPoint punt3 = new PCTransGeodeticLibrary.PLC.GeoPoint(hoek3.PointA().Y, hoek3.PointA().X, 0, true);
            punt3.datumconstants = Circle2.CentrePoint().datumconstants;

            double azi1 = double.NaN, azi2 = double.NaN;
            PCTransGeodeticLibrary.PLC.GeoPoint newpunt1 = null, newpunt2 = null;
            int count = 0;
            do
            {
                newpunt1 = punt2.Copy();
                newpunt2 = punt3.Copy();

                line = new PCTransGeodeticLibrary.PLC.GeoLine(Circle1.CentrePoint().Copy(), newpunt1.Copy());
                if (LineTypeIsLoxodrome)
                    line.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                // The azimuth from each centre to its foot places the next tangent point on that
                // circle.
                azi1 = line.AzimuthDistance(true, LineTypeIsLoxodrome)[0];

                line2 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle2.CentrePoint().Copy(), newpunt2.Copy());
                if (LineTypeIsLoxodrome)
                    line2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                azi2 = line2.AzimuthDistance(true, LineTypeIsLoxodrome)[0];

                Cirst1 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle1.CentrePoint().Copy(), azi1, Circle1.Radius(), true);
                if (LineTypeIsLoxodrome)
                    Cirst1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                result1 = Cirst1.DirectGeodeticProblem(true);
                t1 = new PCTransGeodeticLibrary.PLC.GeoPoint(result1, true);
                t1.datumconstants = Circle1.CentrePoint().datumconstants;

                Cirst2 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle2.CentrePoint().Copy(), azi2, Circle2.Radius(), true);
                if (LineTypeIsLoxodrome)
                    Cirst2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                result2 = Cirst2.DirectGeodeticProblem(true);

                t2 = new PCTransGeodeticLibrary.PLC.GeoPoint(result2, true);
                t2.datumconstants = Circle2.CentrePoint().datumconstants;

                st2 = new PCTransGeodeticLibrary.PLC.GeoLine(t1.Copy(), t2.Copy());
                if (LineTypeIsLoxodrome)
                    st2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                hoek1 = new PCTransGeodeticLibrary.PLC.GeoLine(t1.Copy(), Circle1.CentrePoint().Copy());
                if (LineTypeIsLoxodrome)
                    hoek1.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                PerpendicularLine(st2, hoek1);

                hoek2 = new PCTransGeodeticLibrary.PLC.GeoLine(t1.Copy(), t2.Copy());
                if (LineTypeIsLoxodrome)
                    hoek2.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                hoek3 = new PCTransGeodeticLibrary.PLC.GeoLine(t2.Copy(), Circle2.CentrePoint().Copy());
                if (LineTypeIsLoxodrome)
                    hoek3.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;
                PerpendicularLine(hoek2, hoek3);

                punt2 = new PCTransGeodeticLibrary.PLC.GeoPoint(hoek1.PointA().Y, hoek1.PointA().X, 0, true);
                punt2.datumconstants = Circle1.CentrePoint().datumconstants;

                punt3 = new PCTransGeodeticLibrary.PLC.GeoPoint(hoek3.PointA().Y, hoek3.PointA().X, 0, true);
                punt3.datumconstants = Circle2.CentrePoint().datumconstants;

                count++;
            } while (((Math.Abs(Circle1.Radius() - hoek1.Distance) > 0.000001) || (Math.Abs(Circle2.Radius() - hoek3.Distance) > 0.000001)) && count < 10);
            result[0] = result1[0];
            result[1] = result1[1];

            result[2] = result2[0];
            result[3] = result2[1];

            // Mirrors azimuth azi1 across AB2. Example: AB2 100° and azi1 130° give hulp 30° and
            // AN 70°; the same is done for circle 2 across AB.
            double hulp = azi1 - AB2, AN = AB2 - hulp;
            PCTransGeodeticLibrary.PLC.GeoLine Cir1 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle1.CentrePoint().Copy(), AN, Circle1.Radius(), true);
            double[] result3 = Cir1.DirectGeodeticProblem(true);

            result[7] = result3[0];
            result[8] = result3[1];

            double hulp1 = azi2 - AB, AN1 = AB - hulp1;
            PCTransGeodeticLibrary.PLC.GeoLine Cir2 = new PCTransGeodeticLibrary.PLC.GeoLine(Circle2.CentrePoint().Copy(), AN1, Circle2.Radius(), true);
            double[] result4 = Cir2.DirectGeodeticProblem(true);

            result[9] = result4[0];
            result[10] = result4[1];

            // The GeoPoint constructor takes latitude first, hence the swapped order.
            double[] point1 = new double[2] { result[1], result[0] };
            PCTransGeodeticLibrary.PLC.GeoPoint startpuntje = new PCTransGeodeticLibrary.PLC.GeoPoint(point1[0], point1[1], 0, true);
            startpuntje.datumconstants = Circle1.CentrePoint().datumconstants;
            // Slots 4–6 measure from the first tangent point to the second, and slots 11–13 do the
            // same for the mirrored pair.
            double[] vd = AzimuthAndDist(startpuntje.Copy(), result[2], result[3], LineTypeIsLoxodrome);
            result[4] = vd[0];
            result[5] = vd[1];
            result[6] = vd[2];

            double[] point2 = new double[2] { result[8], result[7] };
            PCTransGeodeticLibrary.PLC.GeoPoint startpuntje1 = new PCTransGeodeticLibrary.PLC.GeoPoint(point2[0], point2[1], 0, true);
            startpuntje1.datumconstants = Circle2.CentrePoint().datumconstants;
            vd = AzimuthAndDist(startpuntje1.Copy(), result[9], result[10], LineTypeIsLoxodrome);
            result[11] = vd[0];
            result[12] = vd[1];
            result[13] = vd[2];

            return result;
        }

        /// <summary>
        /// This method calculates degrees to radians.
        /// </summary>
        /// <param name="degIn">
        /// Incoming degrees.
        /// </param>
        /// <returns>
        /// Outgoing radians.
        /// </returns>
        public static double DtR(double degIn)
        {
            // Example: 180 becomes π.
            return degIn * (Math.PI / 180.0);
        }

        /// <summary>
        /// This method it converts an array of decimals degrees to a function with radian equivelants.<br></br>
        /// With test for correct input: either value count in Array[n] of 3*n or 4*n otherwise an array holding NaN.
        /// </summary>
        /// <param name="degIn">
        /// Array of degrees.
        /// </param> 
        /// <returns>
        /// Function containing radians.
        /// </returns>
        public static double[] DtR(double[] degIn)
        {
            // Converts the first two values of each 3- or 4-value record and copies the rest
            // unchanged; a length fitting neither returns the single value {NaN}.
            double[] result = { double.NaN };
            int length = degIn.Length;

            int stride = int.MinValue;
            // Divisibility by 3 wins, so a length of 12 uses stride 3. An empty array passes this
            // check and returns an empty array.
            if (length % 3 == 0)
                stride = 3;
            if (stride == int.MinValue)
            {
                if (length % 4 == 0)
                    stride = 4;
            }

            if (stride != int.MinValue)
            {
                result = new double[length];
                int i = 0;
                while (i < length)
                {
                    // Example: with length 8 and stride 4, slots 0, 1, 4 and 5 are converted and
                    // slots 2, 3, 6 and 7 are copied.
                    result[i] = DtR(degIn[i]);
                    result[i + 1] = DtR(degIn[i + 1]);
                    result[i + 2] = degIn[i + 2];
                    if (stride == 4)
                    {
                        result[i + 3] = degIn[i + 3];
                    }

                    i += stride;
                }
            }

            return result;
        }

        /// <summary>
        /// This method calculates radians to decimal degrees.
        /// </summary>
        /// <param name="radIn">
        /// Incoming radians.
        /// </param>
        /// <returns>
        /// Outgoing degrees.
        /// </returns>
        public static double RtD(double radIn)
        {
            // Example: π becomes 180.
            return radIn * (180.0 / Math.PI);
        }

        /// <summary>
        /// This method it converts an array of decimals radians to degrees.<br></br>
        /// With test for correct input: either value count in Array[n] of 3*n or 4*n otherwise an array starting with NaN.
        /// </summary>
        /// <param name="radIn">
        /// Array of radians.
        /// </param> 
        /// <returns>
        /// Function containing degrees.
        /// </returns>
        public static double[] RtD(double[] radIn)
        {
            // An invalid length returns {NaN, 0, 0}; otherwise the same record rules as
            // DtR(double[]) apply.
            double[] result = new double[3] { double.NaN, 0, 0 };
            int length = radIn.Length;
            int stride = int.MinValue;
            if (length % 3 == 0)
                stride = 3;
            if (stride == int.MinValue)
            {
                if (length % 4 == 0)
                    stride = 4;
            }

            if (stride != int.MinValue)
            {
                result = new double[length];
                int i = 0;
                while (i < length)
                {
                    result[i] = RtD(radIn[i]);
                    result[i + 1] = RtD(radIn[i + 1]);
                    result[i + 2] = radIn[i + 2];
                    if (stride == 4)
                    {
                        result[i + 3] = radIn[i + 3];
                    }

                    i += stride;
                }
            }
            return result;
        }

        /// <summary>
        /// This method converts radians to a string with sexagecimal degree positions.
        /// </summary>
        /// <param name="radIn">
        /// Incoming radians.
        /// </param>
        /// <returns>
        /// String containing degrees_minutes_seconds.
        /// </returns>
        public static string RtDS(double radIn)
        {
            double[] result = new double[3];
            double h = RtD(radIn);
            // Each part is truncated toward zero. Example: 0.5 rad is 28.6479°, which gives 28, 38
            // and 52.40; a negative angle makes all three parts negative.
            int index = 0; result[index] = (int)h; result[index + 1] = (int)((h - result[0]) * 60); result[index + 2] = ((h - result[0]) * 60 - result[1]) * 60;
            // Seconds below 0.0001 in size are written as 0.
            if (Math.Abs(result[2]) < 0.0001)
                result[2] = 0;
            // string.Format uses the current culture, so the decimal separator of the seconds can
            // vary.
            return string.Format("{0}_{1}_{2}", result[0], result[1], result[2]);
        }

        /// <summary>
        /// Rounds a half to the nearest even integer: 2.5 gives 2 and 3.5 gives 4. For negative
        /// input the fraction is negative, so the value is truncated toward zero: −2.7 gives −2.
        /// </summary>
        public static double Round_MGRS(double value)
        {
            double dummy0 = Math.Truncate(value);
            double dummy1 = value - dummy0;
            long intg0 = (long)dummy0;
            if ((dummy1 > 0.5) || ((dummy1 == 0.5) && (intg0 % 2 == 1)))
                intg0++;
            return intg0;
        }

        /// <summary>
        /// This method calculates the azimuth in the range 0...2PI.
        /// </summary>
        /// <param name="value">
        /// Requested azimuth to be evaluated (input value).
        /// </param> 
        /// <returns>
        /// Function containing azimuth value witin 0...2PI.
        /// </returns>
        public static double Azimuth0_2Pi(double value)
        {
            // Examples: −0.5 becomes 5.783, and 10 becomes 10 − 4π + 2π ≈ 3.717. Exactly 2π is
            // returned unchanged, and NaN passes through because both comparisons are false.
            double result = value;
            if (result > 2.0 * Math.PI)
            {
                // IEEERemainder returns a value in [−π, π], so a negative remainder needs one more
                // 2π.
                result = Math.IEEERemainder(result, (2.0 * Math.PI));
                if (result < 0)
                    result += (2.0 * Math.PI);
            }
            else if (result < 0)
            {
                result = Math.IEEERemainder(result, (2.0 * Math.PI)) + (2.0 * Math.PI);
                if (result < 0)
                    result += (2.0 * Math.PI);
            }
            return result;
        }

        /// <summary>
        /// This method checks the validity of the flattening of the reference surface
        /// If flattening is below 1E-8 a default value of 1/297 is given
        /// </summary>
        /// <param name="flattening">
        /// ellipsoid flattening</param>
        /// <returns></returns>
        public static double FlatteningCheck(double flattening)
        {
            // Values above 1 are taken as inverse flattening, so 298.257 becomes 1/298.257. A
            // result below 1e-8, including zero or a negative value, becomes 1/297.
            double result = (flattening > 1.0) ? (1.0 / flattening) : flattening;
            if (result < 1.0E-8)
                result = 1.0 / 297.0;
            return result;
        }
        /// <summary>
        /// Builds a line from startPoint to (X, Y) with the requested type and returns its
        /// AzimuthDistance array; the GeoPoint constructor takes Y first.
        /// </summary>
        private static double[] AzimuthAndDist(PCTransGeodeticLibrary.PLC.GeoPoint startPoint, double X, double Y, bool LT)
        {
            PCTransGeodeticLibrary.PLC.GeoPoint Temppunt = new PCTransGeodeticLibrary.PLC.GeoPoint(Y, X, 0, true);
            PCTransGeodeticLibrary.PLC.GeoLine geolijn = new PCTransGeodeticLibrary.PLC.GeoLine(startPoint.Copy(), Temppunt.Copy());
            if (LT)
                geolijn.TypeOfLine = PCTransGeodeticLibrary.PLC.GeoLine.LineType.loxodrome;

            return geolijn.AzimuthDistance(true, LT);
        }
    }
}
