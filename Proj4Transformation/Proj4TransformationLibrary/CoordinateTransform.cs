/*
 * Converts one coordinate between two coordinate reference systems by chaining per-CRS conversions
 * through geographic (lon, lat in degrees, height) or geocentric X, Y, Z values. The factory hands
 * out a BasicCoordinateTransform, whose constructor builds a CrsSide for each CRS and decides once
 * whether a datum shift is needed. Transform then picks one of three paths: the rdnap18V1
 * similarity step, a shift through WGS84 geocentric coordinates, or a direct pass through
 * geographic coordinates. Each CrsSide classifies its projection name into a Kind; tmerc, lcc,
 * merc and laea go to ProjNET transforms built in its constructor, while the remaining kinds are
 * computed in place.
 */
using System;
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Proj4TransformationLibrary
{
    /// <summary>
    /// Transforms a coordinate from one CRS into another.
    /// </summary>
    public interface ICoordinateTransform
    {
        /// <summary>
        /// BasicCoordinateTransform reads src.X, Y and Z, writes the result into tgt (creating one
        /// when tgt is null) and returns that object; failures come back as NaN instead of an
        /// exception.
        /// </summary>
        Coordinate Transform(Coordinate src, Coordinate tgt);
    }

    /// <summary>
    /// Creates the transformation between two CRSs.
    /// </summary>
    public class CoordinateTransformFactory
    {
        public ICoordinateTransform CreateTransform(CoordinateReferenceSystem src, CoordinateReferenceSystem tgt)
        {
            // Every call builds two CrsSide objects, including any ProjNET transforms, so one
            // returned transform should be reused for many points.
            return new BasicCoordinateTransform(src, tgt);
        }
    }

    /// <summary>
    /// The chain source CRS -> geographic (source datum) -> [datum shift over ECEF] -> geographic (target datum) -> target CRS.
    /// A "rdnap18V1" side is geocentric and applies its own datum's parameters (rigorous 3D similarity
    /// transformation of RDNAPTRANS 2018) instead of the datum shift.
    /// Geographic coordinates are lon, lat in degrees and ellipsoidal height; heights are carried through.
    /// </summary>
    public class BasicCoordinateTransform : ICoordinateTransform
    {
        private readonly CrsSide _src;
        private readonly CrsSide _tgt;
        /// <summary>
        /// True only when neither side is rdnap18V1 and the ellipsoids or any of the seven ToWgs84
        /// values differ.
        /// </summary>
        private readonly bool _datumShift;

        public BasicCoordinateTransform(CoordinateReferenceSystem src, CoordinateReferenceSystem tgt)
        {
            _src = new CrsSide(src);
            _tgt = new CrsSide(tgt);
            // SameDatum compares doubles exactly, so two CRSs with different DatumName but
            // identical ellipsoid and parameters take the direct path.
            _datumShift = !_src.IsHelmert && !_tgt.IsHelmert && !CrsSide.SameDatum(src, tgt);
        }

        public Coordinate Transform(Coordinate src, Coordinate tgt)
        {
            if (tgt == null)
            {
                tgt = new Coordinate();
            }
            // The CrsSide methods take and return three-element arrays in X, Y, Z order; index 2
            // is the height, or Z for geocentric sides.
            double[] p = { src.X, src.Y, src.Z };
            try
            {
                // The ToWgs84 values of the non-rdnap18V1 side are not used on this path.
                if (_src.IsHelmert || _tgt.IsHelmert)
                {
                    // geocentric on the source side, the similarity transformation, geocentric on the target side
                    p = _src.ToGeocentric(p);
                    // The similarity step always runs forward. When both sides are rdnap18V1, only
                    // the source's parameters are applied.
                    p = _src.IsHelmert ? _src.Helmert(p, false) : _tgt.Helmert(p, false);
                    p = _tgt.FromGeocentric(p);
                }
                else if (_datumShift)
                {
                    // over WGS84: source datum parameters forward, target datum parameters inverse
                    p = _tgt.FromGeocentric(_tgt.Helmert(_src.Helmert(_src.ToGeocentric(p), false), true));
                }
                else
                {
                    // On a shared datum no geocentric round trip is needed, so heights pass
                    // through untouched for projected and geographic kinds.
                    p = _tgt.FromGeographic(_src.ToGeographic(p));
                }
            }
            catch (Exception)
            {
                // NotSupportedException for an Unsupported kind and any error thrown by ProjNET
                // both end here. The gnomonic forward step signals points it cannot map with NaN
                // rather than by throwing.
                p = new double[] { double.NaN, double.NaN, double.NaN };
            }
            tgt.X = p[0];
            tgt.Y = p[1];
            tgt.Z = p[2];
            return tgt;
        }
    }

    /// <summary>
    /// One side of a transformation: converts between the CRS's own coordinates, geographic and geocentric
    /// coordinates on its datum. ProjNET does the map projections it has; geocentric conversion, datum shifts,
    /// polar stereographic, gnomonic and the
    /// rdnap18V1 step are computed here.
    /// </summary>
    internal class CrsSide
    {
        /// <summary>
        /// Converts degrees to radians. Latitudes and longitudes in the parameters are read as
        /// degrees.
        /// </summary>
        private const double Rad = Math.PI / 180.0;
        /// <summary>
        /// Arc-seconds to radians, used for the ToWgs84 rotations.
        /// </summary>
        private const double SecToRad = Math.PI / (180.0 * 3600.0);
        /// <summary>
        /// Set once from the projection name. Unsupported makes ToGeographic and FromGeographic
        /// throw.
        /// </summary>
        private enum Kind { Geographic, Geocentric, ProjNet, ObliqueStereographic, PolarStereographic, Gnomonic, Helmert, Unsupported }

        private readonly CoordinateReferenceSystem _crs;
        private readonly Kind _kind;
        private readonly double _a;
        /// <summary>
        /// First eccentricity derived from the flattening, e = sqrt(f(2 − f)). For an inverse
        /// flattening of 298.257223563, f ≈ 0.0033528 and e ≈ 0.0818192; a sphere gives 0.
        /// </summary>
        private readonly double _e;
        /// <summary>
        /// Scales easting and northing only, never the height. It stays 1 unless a non-zero
        /// to_meter is given, so the divisions by it never divide by zero.
        /// </summary>
        private readonly double _toMeter = 1.0;
        private readonly GeographicCoordinateSystem _geographic;
        /// <summary>
        /// Set only for Kind.ProjNet; the other kinds leave both transforms null.
        /// </summary>
        private readonly MathTransform _projForward;
        private readonly MathTransform _projInverse;

        public CrsSide(CoordinateReferenceSystem crs)
        {
            _crs = crs;
            Ellipsoid ell = crs.Projection.Ellipsoid;
            _a = ell.A;
            // An infinite inverse flattening marks a sphere, so f and e become 0.
            double f = double.IsInfinity(ell.InverseFlattening) ? 0.0 : 1.0 / ell.InverseFlattening;
            _e = Math.Sqrt(f * (2 - f));
            double toMeter;
            if (crs.Projection.Parameters.TryGetValue("to_meter", out toMeter) && toMeter != 0)
            {
                _toMeter = toMeter;
            }

            CoordinateSystemFactory csf = new CoordinateSystemFactory();
            // A sphere is built with its semi-minor axis equal to a, because a flattened sphere
            // cannot take an infinite inverse flattening.
            ProjNet.CoordinateSystems.Ellipsoid pnEll = f == 0
                ? csf.CreateEllipsoid(ell.Name, _a, _a, LinearUnit.Metre)
                : csf.CreateFlattenedSphere(ell.Name, _a, ell.InverseFlattening, LinearUnit.Metre);
            // Indices 0 to 6 are read, so ToWgs84 needs at least seven entries; otherwise the
            // constructor throws before Transform's catch can apply.
            double[] w = crs.ToWgs84;
            Wgs84ConversionInfo toWgs = new Wgs84ConversionInfo(w[0], w[1], w[2], w[3], w[4], w[5], w[6]);
            HorizontalDatum datum = csf.CreateHorizontalDatum(crs.DatumName, DatumType.HD_Geocentric, pnEll, toWgs);
            _geographic = csf.CreateGeographicCoordinateSystem(crs.Name, AngularUnit.Degrees, datum, PrimeMeridian.Greenwich,
                new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
            CoordinateTransformationFactory ctf = new CoordinateTransformationFactory();

            // Lower-casing makes matching case-insensitive. For example, "TMerc" reaches the
            // ProjNET transverse Mercator, while "utm" matches no case, gets null from
            // CreateProjNetProjection and becomes Unsupported.
            string projection = crs.Projection.Name.ToLowerInvariant();
            switch (projection)
            {
                case "longlat":
                case "latlong":
                case "lonlat":
                case "latlon":
                    _kind = Kind.Geographic;
                    break;
                case "ecef":
                case "geocent":
                    _kind = Kind.Geocentric;
                    break;
                // An rdnap18V1 side takes and returns geocentric X, Y, Z, so ToGeographic and
                // FromGeographic convert between geocentric and geographic on its ellipsoid.
                case "rdnap18v1":
                    _kind = Kind.Helmert;
                    break;
                case "sterea":
                case "rdnap":
                    // ProjNET's inverse returns the origin for points within metres of it
                    _kind = Kind.ObliqueStereographic;
                    break;
                case "stere":
                case "ups":
                    _kind = Kind.PolarStereographic;
                    break;
                case "gnom":
                    _kind = Kind.Gnomonic;
                    break;
                default:
                    IProjection proj = CreateProjNetProjection(csf, projection);
                    if (proj == null)
                    {
                        _kind = Kind.Unsupported;
                    }
                    else
                    {
                        // The projected system is in metres; to_meter scaling happens outside
                        // ProjNET in ToGeographic and FromGeographic.
                        ProjectedCoordinateSystem pcs = csf.CreateProjectedCoordinateSystem(crs.Name, _geographic, proj, LinearUnit.Metre,
                            new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
                        // Both directions run between this side's geographic system and a
                        // projected system built on it, so they only project. Any datum change is
                        // handled by Helmert.
                        _projForward = ctf.CreateFromCoordinateSystems(_geographic, pcs).MathTransform;
                        _projInverse = ctf.CreateFromCoordinateSystems(pcs, _geographic).MathTransform;
                        _kind = Kind.ProjNet;
                    }
                    break;
            }
        }

        public bool IsHelmert { get { return _kind == Kind.Helmert; } }

        /// <summary>
        /// Same datum: same ellipsoid and the same parameters towards WGS84.
        /// </summary>
        public static bool SameDatum(CoordinateReferenceSystem a, CoordinateReferenceSystem b)
        {
            if (a.Projection.Ellipsoid.A != b.Projection.Ellipsoid.A
                || a.Projection.Ellipsoid.InverseFlattening != b.Projection.Ellipsoid.InverseFlattening)
            {
                return false;
            }
            // Only the first seven entries are compared.
            for (int i = 0; i < 7; i++)
            {
                if (a.ToWgs84[i] != b.ToWgs84[i])
                {
                    return false;
                }
            }
            return true;
        }

        private double Param(string key, double dflt)
        {
            double v;
            // Values are returned as stored, with no unit conversion; a missing key yields dflt.
            return _crs.Projection.Parameters.TryGetValue(key, out v) ? v : dflt;
        }

        private double ScaleFactor()
        {
            // "k" takes precedence over "k_0"; with neither present the scale is 1.
            return Param("k", Param("k_0", 1.0));
        }

        private IProjection CreateProjNetProjection(CoordinateSystemFactory csf, string projection)
        {
            // Maps the four supported names to ProjNET class names and parameter lists; any other
            // name returns null. False easting and northing are added to each list.
            List<ProjectionParameter> pars = new List<ProjectionParameter>();
            string className;
            switch (projection)
            {
                case "tmerc":
                    className = "transverse_mercator";
                    pars.Add(new ProjectionParameter("latitude_of_origin", Param("lat_0", 0)));
                    pars.Add(new ProjectionParameter("central_meridian", Param("lon_0", 0)));
                    pars.Add(new ProjectionParameter("scale_factor", ScaleFactor()));
                    break;
                case "lcc":
                    className = "lambert_conformal_conic_2sp";
                    pars.Add(new ProjectionParameter("latitude_of_origin", Param("lat_0", 0)));
                    pars.Add(new ProjectionParameter("central_meridian", Param("lon_0", 0)));
                    // Missing lat_1 falls back to lat_0, and missing lat_2 falls back to lat_1 and
                    // then lat_0. For example, lat_0 = 52 and lat_1 = 50 with no lat_2 give
                    // standard parallels 50 and 50.
                    pars.Add(new ProjectionParameter("standard_parallel_1", Param("lat_1", Param("lat_0", 0))));
                    pars.Add(new ProjectionParameter("standard_parallel_2", Param("lat_2", Param("lat_1", Param("lat_0", 0)))));
                    break;
                case "merc":
                case "mercsl":
                    if (_crs.Projection.Parameters.ContainsKey("lat_1") || _crs.Projection.Parameters.ContainsKey("lat_ts"))
                    {
                        // ProjNET takes the standard parallel of the 2SP form from latitude_of_origin
                        className = "mercator_2sp";
                        // lat_1 is preferred over lat_ts. The 2SP form passes no scale factor.
                        pars.Add(new ProjectionParameter("latitude_of_origin", Param("lat_1", Param("lat_ts", 0))));
                    }
                    else
                    {
                        className = "mercator_1sp";
                        pars.Add(new ProjectionParameter("latitude_of_origin", 0));
                        pars.Add(new ProjectionParameter("scale_factor", ScaleFactor()));
                    }
                    pars.Add(new ProjectionParameter("central_meridian", Param("lon_0", 0)));
                    break;
                case "laea":
                    className = "lambert_azimuthal_equal_area";
                    pars.Add(new ProjectionParameter("latitude_of_center", Param("lat_0", 0)));
                    pars.Add(new ProjectionParameter("longitude_of_center", Param("lon_0", 0)));
                    break;
                default:
                    return null;
            }
            pars.Add(new ProjectionParameter("false_easting", Param("x_0", 0)));
            pars.Add(new ProjectionParameter("false_northing", Param("y_0", 0)));
            return csf.CreateProjection(_crs.Name, className, pars);
        }

        /// <summary>CRS coordinates to lon, lat (degrees), h on this datum.</summary>
        public double[] ToGeographic(double[] p)
        {
            switch (_kind)
            {
                case Kind.Geographic:
                    // The same array instance is returned, not a copy.
                    return p;
                case Kind.Geocentric:
                case Kind.Helmert:
                    return GeocentricToGeographic(p);
                case Kind.ProjNet:
                    // Easting and northing are converted to metres before the inverse. With
                    // to_meter = 0.3048, an easting of 1000 becomes 304.8 m.
                    return Apply(_projInverse, new double[] { p[0] * _toMeter, p[1] * _toMeter, p[2] });
                case Kind.ObliqueStereographic:
                    return ObliqueStereographicInverse(p);
                case Kind.PolarStereographic:
                    return PolarStereographicInverse(p);
                case Kind.Gnomonic:
                    return GnomonicInverse(p);
                default:
                    throw new NotSupportedException(_crs.Projection.Name);
            }
        }

        /// <summary>lon, lat (degrees), h on this datum to CRS coordinates.</summary>
        public double[] FromGeographic(double[] g)
        {
            switch (_kind)
            {
                case Kind.Geographic:
                    return g;
                case Kind.Geocentric:
                case Kind.Helmert:
                    return GeographicToGeocentric(g);
                case Kind.ProjNet:
                    double[] p = Apply(_projForward, g);
                    // Converts ProjNET's metres back into the CRS unit; the height is left alone.
                    return new double[] { p[0] / _toMeter, p[1] / _toMeter, p[2] };
                case Kind.ObliqueStereographic:
                    return ObliqueStereographicForward(g);
                case Kind.PolarStereographic:
                    return PolarStereographicForward(g);
                case Kind.Gnomonic:
                    return GnomonicForward(g);
                default:
                    throw new NotSupportedException(_crs.Projection.Name);
            }
        }

        public double[] ToGeocentric(double[] p)
        {
            // Geocentric and rdnap18V1 sides already hold X, Y, Z; every other kind goes through
            // geographic coordinates first.
            if (_kind == Kind.Geocentric || _kind == Kind.Helmert)
            {
                return p;
            }
            return GeographicToGeocentric(ToGeographic(p));
        }

        public double[] FromGeocentric(double[] p)
        {
            if (_kind == Kind.Geocentric || _kind == Kind.Helmert)
            {
                return p;
            }
            return FromGeographic(GeocentricToGeographic(p));
        }

        /// <summary>lon, lat (degrees), h to X, Y, Z on this ellipsoid.</summary>
        private double[] GeographicToGeocentric(double[] g)
        {
            double phi = g[1] * Rad;
            double lam = g[0] * Rad;
            // A NaN height, as from 2D input, is treated as 0. For lat 0, lon 0 and h 0 on an
            // ellipsoid with semi-major axis a, n = a, which gives (a, 0, 0).
            double h = double.IsNaN(g[2]) ? 0.0 : g[2];
            double e2 = _e * _e;
            double sp = Math.Sin(phi);
            double n = _a / Math.Sqrt(1 - e2 * sp * sp);
            return new double[]
            {
                (n + h) * Math.Cos(phi) * Math.Cos(lam),
                (n + h) * Math.Cos(phi) * Math.Sin(lam),
                (n * (1 - e2) + h) * sp
            };
        }

        /// <summary>X, Y, Z to lon, lat (degrees), h on this ellipsoid (iterated to 1e-12 rad).</summary>
        private double[] GeocentricToGeographic(double[] p)
        {
            double e2 = _e * _e;
            double r = Math.Sqrt(p[0] * p[0] + p[1] * p[1]);
            double lam = Math.Atan2(p[1], p[0]);
            // The starting latitude ignores the height. Each pass recomputes the prime-vertical
            // radius n and sets phi = atan2(Z + e²·n·sin phi, r), stopping after a change below
            // 1e-12 or after 30 passes.
            double phi = Math.Atan2(p[2], r * (1 - e2));
            double n = _a;
            double h = 0;
            for (int i = 0; i < 30; i++)
            {
                double sp = Math.Sin(phi);
                n = _a / Math.Sqrt(1 - e2 * sp * sp);
                double next = Math.Atan2(p[2] + e2 * n * sp, r);
                bool done = Math.Abs(next - phi) < 1e-12;
                phi = next;
                if (done)
                {
                    break;
                }
            }
            double s = Math.Sin(phi);
            n = _a / Math.Sqrt(1 - e2 * s * s);
            // Below 45° of latitude the height is taken from r / cos phi, and above it from Z /
            // sin phi, so the formula never divides by a cosine or sine near zero. For example,
            // (a, 0, 0) gives phi = 0 and h = a − a = 0.
            h = Math.Abs(phi) < Math.PI / 4 ? r / Math.Cos(phi) - n : p[2] / s - n * (1 - e2);
            // On the polar axis r and Y are 0, and Atan2(0, 0) yields longitude 0.
            return new double[] { lam / Rad, phi / Rad, h };
        }

        private static double[] Apply(MathTransform mt, double[] p)
        {
            var r = mt.Transform(p[0], p[1], p[2]);
            return new double[] { r.o1, r.o2, r.o3 };
        }

        /// <summary>
        /// 3D similarity transformation with this datum's parameters (m, arc-seconds, ppm), position-vector
        /// convention, with the rigorous rotation matrix as RDNAPTRANS 2018 prescribes; or its exact inverse.
        /// </summary>
        public double[] Helmert(double[] p, bool inverse)
        {
            double[] w = _crs.ToWgs84;
            double a = w[3] * SecToRad, b = w[4] * SecToRad, c = w[5] * SecToRad;
            // The scale is given in ppm: 4.0773 ppm gives s = 1.0000040773. Indices 0 to 2 are
            // translations in metres and 3 to 5 are rotations in arc-seconds.
            double s = 1.0 + w[6] * 1e-6;
            double ca = Math.Cos(a), sa = Math.Sin(a), cb = Math.Cos(b), sb = Math.Sin(b), cc = Math.Cos(c), sc = Math.Sin(c);
            // R = (R3(c) R2(b) R1(a))^T
            double r11 = cb * cc, r12 = -cb * sc, r13 = sb;
            double r21 = ca * sc + sa * sb * cc, r22 = ca * cc - sa * sb * sc, r23 = -sa * cb;
            double r31 = sa * sc - ca * sb * cc, r32 = sa * cc + ca * sb * sc, r33 = ca * cb;
            if (inverse)
            {
                // The inverse removes the translation, divides by the scale and multiplies by the
                // transposed matrix, which undoes a rotation matrix.
                double x = (p[0] - w[0]) / s, y = (p[1] - w[1]) / s, z = (p[2] - w[2]) / s;
                return new double[]
                {
                    r11 * x + r21 * y + r31 * z,
                    r12 * x + r22 * y + r32 * z,
                    r13 * x + r23 * y + r33 * z
                };
            }
            return new double[]
            {
                w[0] + s * (r11 * p[0] + r12 * p[1] + r13 * p[2]),
                w[1] + s * (r21 * p[0] + r22 * p[1] + r23 * p[2]),
                w[2] + s * (r31 * p[0] + r32 * p[1] + r33 * p[2])
            };
        }

        #region oblique stereographic (EPSG method 9809, Guidance Note 7-2)
        /// <summary>
        /// Shared between the oblique stereographic forward and inverse steps. They are recomputed
        /// at the start of every call from lat_0 and the ellipsoid, so they always match this CRS.
        /// </summary>
        private double _n, _c, _chi0, _r;

        private void ObliqueStereographicConstants()
        {
            double phi0 = Param("lat_0", 0) * Rad;
            double e2 = _e * _e;
            double s0 = Math.Sin(phi0);
            double rho0 = _a * (1 - e2) / Math.Pow(1 - e2 * s0 * s0, 1.5);
            double nu0 = _a / Math.Sqrt(1 - e2 * s0 * s0);
            // _r is the radius of the conformal sphere, and _chi0 is the conformal latitude of the
            // origin. For lat_0 = 0 on a sphere this gives _r = a, _n = 1, _c = 1 and _chi0 = 0.
            _r = Math.Sqrt(rho0 * nu0);
            _n = Math.Sqrt(1 + e2 * Math.Pow(Math.Cos(phi0), 4) / (1 - e2));
            double w1 = Math.Pow((1 + s0) / (1 - s0) * Math.Pow((1 - _e * s0) / (1 + _e * s0), _e), _n);
            double sinChi0 = (w1 - 1) / (w1 + 1);
            _c = (_n + s0) * (1 - sinChi0) / ((_n - s0) * (1 + sinChi0));
            double w2 = _c * w1;
            _chi0 = Math.Asin((w2 - 1) / (w2 + 1));
        }

        private double[] ObliqueStereographicForward(double[] g)
        {
            ObliqueStereographicConstants();
            double phi = g[1] * Rad;
            double dl = _n * (g[0] - Param("lon_0", 0)) * Rad;
            double s = Math.Sin(phi);
            // Maps the geodetic latitude to a conformal latitude chi on the sphere. The longitude
            // difference is scaled by _n.
            double w = _c * Math.Pow((1 + s) / (1 - s) * Math.Pow((1 - _e * s) / (1 + _e * s), _e), _n);
            double chi = Math.Asin((w - 1) / (w + 1));
            double b = 1 + Math.Sin(chi) * Math.Sin(_chi0) + Math.Cos(chi) * Math.Cos(_chi0) * Math.Cos(dl);
            double k2r = 2 * _r * ScaleFactor();
            double x = k2r * Math.Cos(chi) * Math.Sin(dl) / b;
            double y = k2r * (Math.Sin(chi) * Math.Cos(_chi0) - Math.Cos(chi) * Math.Sin(_chi0) * Math.Cos(dl)) / b;
            // False easting and northing are in metres and are added before dividing by _toMeter.
            return new double[] { (Param("x_0", 0) + x) / _toMeter, (Param("y_0", 0) + y) / _toMeter, g[2] };
        }

        private double[] ObliqueStereographicInverse(double[] p)
        {
            ObliqueStereographicConstants();
            double x = p[0] * _toMeter - Param("x_0", 0);
            double y = p[1] * _toMeter - Param("y_0", 0);
            double rk = _r * ScaleFactor();
            double g = 2 * rk * Math.Tan(Math.PI / 4 - _chi0 / 2);
            double h = 4 * rk * Math.Tan(_chi0) + g;
            double i = Math.Atan(x / (h + y));
            double j = Math.Atan(x / (g - y)) - i;
            // Closed-form inverse on the sphere. The longitude is not wrapped into ±180 here,
            // unlike the polar and gnomonic inverses.
            double chi = _chi0 + 2 * Math.Atan((y - x * Math.Tan(j / 2)) / (2 * rk));
            double lon = Param("lon_0", 0) + (j + 2 * i) / _n / Rad;
            double psi = 0.5 * Math.Log((1 + Math.Sin(chi)) / (_c * (1 - Math.Sin(chi)))) / _n;
            double phi = 2 * Math.Atan(Math.Exp(psi)) - Math.PI / 2;
            // Newton-style refinement of the geodetic latitude from the isometric latitude psi, up
            // to 30 passes or until the change falls below 1e-14 rad.
            for (int k = 0; k < 30; k++)
            {
                double s = Math.Sin(phi);
                double psiI = Math.Log(Math.Tan(phi / 2 + Math.PI / 4) * Math.Pow((1 - _e * s) / (1 + _e * s), _e / 2));
                double next = phi - (psiI - psi) * Math.Cos(phi) * (1 - _e * _e * s * s) / (1 - _e * _e);
                bool done = Math.Abs(next - phi) < 1e-14;
                phi = next;
                if (done)
                {
                    break;
                }
            }
            return new double[] { lon, phi / Rad, p[2] };
        }
        #endregion

        #region polar stereographic (Snyder 1987, 21-33 .. 21-41)
        private double TFunc(double phi)
        {
            double es = _e * Math.Sin(phi);
            return Math.Tan(Math.PI / 4 - phi / 2) / Math.Pow((1 - es) / (1 + es), _e / 2);
        }

        /// <summary>rho = factor * t</summary>
        private double RhoFactor()
        {
            double latTs = Param("lat_ts", double.NaN);
            if (!double.IsNaN(latTs) && Math.Abs(Math.Abs(latTs) - 90.0) > 1e-10)
            {
                double phic = Math.Abs(latTs) * Rad;
                double sc = Math.Sin(phic);
                double mc = Math.Cos(phic) / Math.Sqrt(1 - _e * _e * sc * sc);
                // A given lat_ts that is not ±90 fixes the scale at that parallel, and k is then
                // ignored. The sign of lat_ts is dropped.
                return _a * mc / TFunc(phic);
            }
            // Scale at the pole from k. On a sphere (e = 0) with k = 1 the factor is 2a; at the
            // equator t = tan 45° = 1, so rho = 2a.
            return 2 * _a * ScaleFactor() / Math.Sqrt(Math.Pow(1 + _e, 1 + _e) * Math.Pow(1 - _e, 1 - _e));
        }

        private bool South()
        {
            // Without lat_0 the projection is northern; any negative lat_0 selects the south pole.
            return Param("lat_0", 90) < 0;
        }

        private double[] PolarStereographicForward(double[] g)
        {
            bool south = South();
            double phi = g[1] * Rad;
            double dl = (g[0] - Param("lon_0", 0)) * Rad;
            // For the south pole the latitude is negated so the same t function applies, and the
            // sign of y flips below.
            double rho = RhoFactor() * TFunc(south ? -phi : phi);
            double x = rho * Math.Sin(dl);
            double y = south ? rho * Math.Cos(dl) : -rho * Math.Cos(dl);
            return new double[] { (Param("x_0", 0) + x) / _toMeter, (Param("y_0", 0) + y) / _toMeter, g[2] };
        }

        private double[] PolarStereographicInverse(double[] p)
        {
            bool south = South();
            double x = p[0] * _toMeter - Param("x_0", 0);
            double y = p[1] * _toMeter - Param("y_0", 0);
            double rho = Math.Sqrt(x * x + y * y);
            double t = rho / RhoFactor();
            double phi = Math.PI / 2 - 2 * Math.Atan(t);
            for (int i = 0; i < 20; i++)
            {
                double es = _e * Math.Sin(phi);
                double next = Math.PI / 2 - 2 * Math.Atan(t * Math.Pow((1 - es) / (1 + es), _e / 2));
                // Iterates up to 20 passes, or until the latitude changes by less than 1e-14 rad.
                if (Math.Abs(next - phi) < 1e-14)
                {
                    phi = next;
                    break;
                }
                phi = next;
            }
            double lon = Param("lon_0", 0) + (south ? Math.Atan2(x, y) : Math.Atan2(x, -y)) / Rad;
            // One wrap keeps the longitude in ±180: lon_0 = 170 plus an angle of 30 gives 200,
            // which becomes −160.
            lon = lon > 180 ? lon - 360 : (lon < -180 ? lon + 360 : lon);
            return new double[] { lon, (south ? -phi : phi) / Rad, p[2] };
        }
        #endregion

        #region gnomonic (spherical, radius a; Snyder 1987, 22-4 .. 22-16)
        private double[] GnomonicForward(double[] g)
        {
            double phi = g[1] * Rad;
            double phi0 = Param("lat_0", 0) * Rad;
            double dl = (g[0] - Param("lon_0", 0)) * Rad;
            double cosc = Math.Sin(phi0) * Math.Sin(phi) + Math.Cos(phi0) * Math.Cos(phi) * Math.Cos(dl);
            // A cosine of c at or below 0 means the point is 90° or more from the centre and has
            // no gnomonic image. For example, lat_0 = lon_0 = 0 and lon = 120 give −0.5, so NaN is
            // returned.
            if (cosc <= 0)
            {
                return new double[] { double.NaN, double.NaN, g[2] };
            }
            double r = _a * ScaleFactor() / cosc;
            double x = r * Math.Cos(phi) * Math.Sin(dl);
            double y = r * (Math.Cos(phi0) * Math.Sin(phi) - Math.Sin(phi0) * Math.Cos(phi) * Math.Cos(dl));
            return new double[] { (Param("x_0", 0) + x) / _toMeter, (Param("y_0", 0) + y) / _toMeter, g[2] };
        }

        private double[] GnomonicInverse(double[] p)
        {
            double phi0 = Param("lat_0", 0) * Rad;
            double lam0 = Param("lon_0", 0);
            double x = p[0] * _toMeter - Param("x_0", 0);
            double y = p[1] * _toMeter - Param("y_0", 0);
            double rho = Math.Sqrt(x * x + y * y);
            // At the centre rho is 0 and would divide by zero below, so the centre is returned
            // directly.
            if (rho == 0)
            {
                return new double[] { lam0, phi0 / Rad, p[2] };
            }
            double c = Math.Atan(rho / (_a * ScaleFactor()));
            // Example with lat_0 = 0, k = 1, x = 0 and y = a: rho = a, c = 45°, and phi = asin(sin
            // 45°) = 45° at longitude lon_0.
            double phi = Math.Asin(Math.Cos(c) * Math.Sin(phi0) + y * Math.Sin(c) * Math.Cos(phi0) / rho);
            double lam = Math.Atan2(x * Math.Sin(c), rho * Math.Cos(phi0) * Math.Cos(c) - y * Math.Sin(phi0) * Math.Sin(c));
            double lon = lam0 + lam / Rad;
            lon = lon > 180 ? lon - 360 : (lon < -180 ? lon + 360 : lon);
            return new double[] { lon, phi / Rad, p[2] };
        }
        #endregion
    }
}
