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
        Coordinate Transform(Coordinate src, Coordinate tgt);
    }

    /// <summary>
    /// Creates the transformation between two CRSs.
    /// </summary>
    public class CoordinateTransformFactory
    {
        public ICoordinateTransform CreateTransform(CoordinateReferenceSystem src, CoordinateReferenceSystem tgt)
        {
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
        private readonly MathTransform _datumShift;

        public BasicCoordinateTransform(CoordinateReferenceSystem src, CoordinateReferenceSystem tgt)
        {
            _src = new CrsSide(src);
            _tgt = new CrsSide(tgt);
            if (!_src.IsHelmert && !_tgt.IsHelmert && !CrsSide.SameDatum(src, tgt))
            {
                _datumShift = new CoordinateTransformationFactory().CreateFromCoordinateSystems(_src.Geocentric, _tgt.Geocentric).MathTransform;
            }
        }

        public Coordinate Transform(Coordinate src, Coordinate tgt)
        {
            if (tgt == null)
            {
                tgt = new Coordinate();
            }
            double[] p = { src.X, src.Y, src.Z };
            try
            {
                if (_src.IsHelmert || _tgt.IsHelmert)
                {
                    // geocentric on the source side, the similarity transformation, geocentric on the target side
                    p = _src.ToGeocentric(p);
                    p = _src.IsHelmert ? _src.Helmert(p) : _tgt.Helmert(p);
                    p = _tgt.FromGeocentric(p);
                }
                else if (_datumShift != null)
                {
                    p = _src.ToGeocentric(p);
                    var r = _datumShift.Transform(p[0], p[1], p[2]);
                    p = _tgt.FromGeocentric(new double[] { r.o1, r.o2, r.o3 });
                }
                else
                {
                    p = _tgt.FromGeographic(_src.ToGeographic(p));
                }
            }
            catch (Exception)
            {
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
    /// coordinates on its datum. ProjNET does the conversions it has; polar stereographic, gnomonic and the
    /// rdnap18V1 step are computed here.
    /// </summary>
    internal class CrsSide
    {
        private const double Rad = Math.PI / 180.0;
        private const double SecToRad = Math.PI / (180.0 * 3600.0);
        private enum Kind { Geographic, Geocentric, ProjNet, PolarStereographic, Gnomonic, Helmert, Unsupported }

        private readonly CoordinateReferenceSystem _crs;
        private readonly Kind _kind;
        private readonly double _a;
        private readonly double _e;
        private readonly double _toMeter = 1.0;
        private readonly GeographicCoordinateSystem _geographic;
        private readonly GeocentricCoordinateSystem _geocentric;
        private readonly MathTransform _geoToGeoc;
        private readonly MathTransform _geocToGeo;
        private readonly MathTransform _projForward;
        private readonly MathTransform _projInverse;

        public CrsSide(CoordinateReferenceSystem crs)
        {
            _crs = crs;
            Ellipsoid ell = crs.Projection.Ellipsoid;
            _a = ell.A;
            double f = double.IsInfinity(ell.InverseFlattening) ? 0.0 : 1.0 / ell.InverseFlattening;
            _e = Math.Sqrt(f * (2 - f));
            double toMeter;
            if (crs.Projection.Parameters.TryGetValue("to_meter", out toMeter) && toMeter != 0)
            {
                _toMeter = toMeter;
            }

            CoordinateSystemFactory csf = new CoordinateSystemFactory();
            ProjNet.CoordinateSystems.Ellipsoid pnEll = f == 0
                ? csf.CreateEllipsoid(ell.Name, _a, _a, LinearUnit.Metre)
                : csf.CreateFlattenedSphere(ell.Name, _a, ell.InverseFlattening, LinearUnit.Metre);
            double[] w = crs.ToWgs84;
            Wgs84ConversionInfo toWgs = new Wgs84ConversionInfo(w[0], w[1], w[2], w[3], w[4], w[5], w[6]);
            HorizontalDatum datum = csf.CreateHorizontalDatum(crs.DatumName, DatumType.HD_Geocentric, pnEll, toWgs);
            _geographic = csf.CreateGeographicCoordinateSystem(crs.Name, AngularUnit.Degrees, datum, PrimeMeridian.Greenwich,
                new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
            _geocentric = csf.CreateGeocentricCoordinateSystem(crs.Name, datum, LinearUnit.Metre, PrimeMeridian.Greenwich);
            CoordinateTransformationFactory ctf = new CoordinateTransformationFactory();
            _geoToGeoc = ctf.CreateFromCoordinateSystems(_geographic, _geocentric).MathTransform;
            _geocToGeo = ctf.CreateFromCoordinateSystems(_geocentric, _geographic).MathTransform;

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
                case "rdnap18v1":
                    _kind = Kind.Helmert;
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
                        ProjectedCoordinateSystem pcs = csf.CreateProjectedCoordinateSystem(crs.Name, _geographic, proj, LinearUnit.Metre,
                            new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
                        _projForward = ctf.CreateFromCoordinateSystems(_geographic, pcs).MathTransform;
                        _projInverse = ctf.CreateFromCoordinateSystems(pcs, _geographic).MathTransform;
                        _kind = Kind.ProjNet;
                    }
                    break;
            }
        }

        public bool IsHelmert { get { return _kind == Kind.Helmert; } }

        public GeocentricCoordinateSystem Geocentric { get { return _geocentric; } }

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
            return _crs.Projection.Parameters.TryGetValue(key, out v) ? v : dflt;
        }

        private double ScaleFactor()
        {
            return Param("k", Param("k_0", 1.0));
        }

        private IProjection CreateProjNetProjection(CoordinateSystemFactory csf, string projection)
        {
            List<ProjectionParameter> pars = new List<ProjectionParameter>();
            string className;
            switch (projection)
            {
                case "tmerc":
                case "utm":
                    className = "transverse_mercator";
                    pars.Add(new ProjectionParameter("latitude_of_origin", Param("lat_0", 0)));
                    pars.Add(new ProjectionParameter("central_meridian", Param("lon_0", 0)));
                    pars.Add(new ProjectionParameter("scale_factor", ScaleFactor()));
                    break;
                case "sterea":
                case "rdnap":
                    className = "oblique_stereographic";
                    pars.Add(new ProjectionParameter("latitude_of_origin", Param("lat_0", 0)));
                    pars.Add(new ProjectionParameter("central_meridian", Param("lon_0", 0)));
                    pars.Add(new ProjectionParameter("scale_factor", ScaleFactor()));
                    break;
                case "lcc":
                    className = "lambert_conformal_conic_2sp";
                    pars.Add(new ProjectionParameter("latitude_of_origin", Param("lat_0", 0)));
                    pars.Add(new ProjectionParameter("central_meridian", Param("lon_0", 0)));
                    pars.Add(new ProjectionParameter("standard_parallel_1", Param("lat_1", Param("lat_0", 0))));
                    pars.Add(new ProjectionParameter("standard_parallel_2", Param("lat_2", Param("lat_1", Param("lat_0", 0)))));
                    break;
                case "merc":
                case "mercsl":
                    if (_crs.Projection.Parameters.ContainsKey("lat_1") || _crs.Projection.Parameters.ContainsKey("lat_ts"))
                    {
                        className = "mercator_2sp";
                        pars.Add(new ProjectionParameter("standard_parallel_1", Param("lat_1", Param("lat_ts", 0))));
                    }
                    else
                    {
                        className = "mercator_1sp";
                        pars.Add(new ProjectionParameter("scale_factor", ScaleFactor()));
                    }
                    pars.Add(new ProjectionParameter("latitude_of_origin", 0));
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
                    return p;
                case Kind.Geocentric:
                case Kind.Helmert:
                    return Apply(_geocToGeo, p);
                case Kind.ProjNet:
                    return Apply(_projInverse, new double[] { p[0] * _toMeter, p[1] * _toMeter, p[2] });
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
                    return Apply(_geoToGeoc, g);
                case Kind.ProjNet:
                    double[] p = Apply(_projForward, g);
                    return new double[] { p[0] / _toMeter, p[1] / _toMeter, p[2] };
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
            if (_kind == Kind.Geocentric || _kind == Kind.Helmert)
            {
                return p;
            }
            return Apply(_geoToGeoc, ToGeographic(p));
        }

        public double[] FromGeocentric(double[] p)
        {
            if (_kind == Kind.Geocentric || _kind == Kind.Helmert)
            {
                return p;
            }
            return FromGeographic(Apply(_geocToGeo, p));
        }

        private static double[] Apply(MathTransform mt, double[] p)
        {
            var r = mt.Transform(p[0], p[1], p[2]);
            return new double[] { r.o1, r.o2, r.o3 };
        }

        /// <summary>
        /// 3D similarity transformation with this datum's parameters (m, arc-seconds, ppm), position-vector
        /// convention, with the rigorous rotation matrix as RDNAPTRANS 2018 prescribes.
        /// </summary>
        public double[] Helmert(double[] p)
        {
            double[] w = _crs.ToWgs84;
            double a = w[3] * SecToRad, b = w[4] * SecToRad, c = w[5] * SecToRad;
            double s = 1.0 + w[6] * 1e-6;
            double ca = Math.Cos(a), sa = Math.Sin(a), cb = Math.Cos(b), sb = Math.Sin(b), cc = Math.Cos(c), sc = Math.Sin(c);
            // R = (R3(c) R2(b) R1(a))^T
            double r11 = cb * cc, r12 = -cb * sc, r13 = sb;
            double r21 = ca * sc + sa * sb * cc, r22 = ca * cc - sa * sb * sc, r23 = -sa * cb;
            double r31 = sa * sc - ca * sb * cc, r32 = sa * cc + ca * sb * sc, r33 = ca * cb;
            return new double[]
            {
                w[0] + s * (r11 * p[0] + r12 * p[1] + r13 * p[2]),
                w[1] + s * (r21 * p[0] + r22 * p[1] + r23 * p[2]),
                w[2] + s * (r31 * p[0] + r32 * p[1] + r33 * p[2])
            };
        }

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
                return _a * mc / TFunc(phic);
            }
            return 2 * _a * ScaleFactor() / Math.Sqrt(Math.Pow(1 + _e, 1 + _e) * Math.Pow(1 - _e, 1 - _e));
        }

        private bool South()
        {
            return Param("lat_0", 90) < 0;
        }

        private double[] PolarStereographicForward(double[] g)
        {
            bool south = South();
            double phi = g[1] * Rad;
            double dl = (g[0] - Param("lon_0", 0)) * Rad;
            double rho = RhoFactor() * TFunc(south ? -phi : phi);
            double x = rho * Math.Sin(dl);
            double y = south ? rho * Math.Cos(dl) : -rho * Math.Cos(dl);
            return new double[] { Param("x_0", 0) + x / _toMeter, Param("y_0", 0) + y / _toMeter, g[2] };
        }

        private double[] PolarStereographicInverse(double[] p)
        {
            bool south = South();
            double x = (p[0] - Param("x_0", 0)) * _toMeter;
            double y = (p[1] - Param("y_0", 0)) * _toMeter;
            double rho = Math.Sqrt(x * x + y * y);
            double t = rho / RhoFactor();
            double phi = Math.PI / 2 - 2 * Math.Atan(t);
            for (int i = 0; i < 20; i++)
            {
                double es = _e * Math.Sin(phi);
                double next = Math.PI / 2 - 2 * Math.Atan(t * Math.Pow((1 - es) / (1 + es), _e / 2));
                if (Math.Abs(next - phi) < 1e-14)
                {
                    phi = next;
                    break;
                }
                phi = next;
            }
            double lon = Param("lon_0", 0) + (south ? Math.Atan2(x, y) : Math.Atan2(x, -y)) / Rad;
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
            if (cosc <= 0)
            {
                return new double[] { double.NaN, double.NaN, g[2] };
            }
            double r = _a * ScaleFactor() / cosc;
            double x = r * Math.Cos(phi) * Math.Sin(dl);
            double y = r * (Math.Cos(phi0) * Math.Sin(phi) - Math.Sin(phi0) * Math.Cos(phi) * Math.Cos(dl));
            return new double[] { Param("x_0", 0) + x / _toMeter, Param("y_0", 0) + y / _toMeter, g[2] };
        }

        private double[] GnomonicInverse(double[] p)
        {
            double phi0 = Param("lat_0", 0) * Rad;
            double lam0 = Param("lon_0", 0);
            double x = (p[0] - Param("x_0", 0)) * _toMeter;
            double y = (p[1] - Param("y_0", 0)) * _toMeter;
            double rho = Math.Sqrt(x * x + y * y);
            if (rho == 0)
            {
                return new double[] { lam0, phi0 / Rad, p[2] };
            }
            double c = Math.Atan(rho / (_a * ScaleFactor()));
            double phi = Math.Asin(Math.Cos(c) * Math.Sin(phi0) + y * Math.Sin(c) * Math.Cos(phi0) / rho);
            double lam = Math.Atan2(x * Math.Sin(c), rho * Math.Cos(phi0) * Math.Cos(c) - y * Math.Sin(phi0) * Math.Sin(c));
            return new double[] { lam0 + lam / Rad, phi / Rad, p[2] };
        }
        #endregion
    }
}
