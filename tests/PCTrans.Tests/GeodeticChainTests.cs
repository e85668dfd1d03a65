/*
 * Checks the coordinate chain from end to end. TransformationParameters turns a
 * semicolon-separated datum identifier, a projection type and "name, value" parameters into CRS
 * XML. Proj4Transformation or Antilles then transforms points between two such CRS strings.
 * Geographic points are given as longitude, latitude, height and other points as x, y, z, and Near
 * compares results component by component within an absolute tolerance. Most cases transform a
 * point forward and back against published or hand-worked values, so the inverse is checked as
 * well, and malformed input is expected to give an empty array.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using AntillesTransformation;
using Proj4Transformation;
using TransformationParameters;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// TransformationParameters (CRS XML, datum repository, proj4 list, EUREF tables),
    /// Proj4Transformation over Proj4TransformationLibrary, and AntillesTransformation Antilles.
    /// </summary>
    public class GeodeticChainTests
    {
        /// <summary>
        /// Used where a CRS needs no projection parameters, since CRSPCTrans takes them as params.
        /// </summary>
        private static readonly string[] NoParams = new string[] { };
        /// <summary>
        /// Each entry is "name, value", and the space after the comma stays in the value, as the "
        /// 0.9999079" assertion shows. no_defs stands alone without a value.
        /// </summary>
        private static readonly string[] RdParams =
        {
            "lat_0, 52.15616055555", "lon_0, 5.38763888888", "x_0, 155000", "y_0, 463000", "k, 0.9999079", "no_defs"
        };

        private readonly ITransformationParameters _tp = new TransformationParameters.TransformationParameters();
        private readonly IProj4Transformation _p4 = new Proj4Transformation.Proj4Transformation();

        private string Crs(string datum, string type, params string[] prms)
        {
            return _tp.CRSPCTrans(datum, type, prms);
        }

        /// <summary>
        /// Lengths must match, so a result with an extra or a missing component fails. Each
        /// component is held to the same absolute tolerance, in that component's unit: degrees,
        /// metres or chart units.
        /// </summary>
        private static void Near(double[] expected, double[] actual, double tol)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                // The message names the failing index and both values, because a single assertion
                // covers every component.
                Assert.True(Math.Abs(expected[i] - actual[i]) <= tol, $"[{i}] expected {expected[i]} got {actual[i]}");
            }
        }

        [Fact]
        public void CRSPCTransBuildsTheDatumFromTheRepositoryAndNullForAnUnknownId()
        {
            // An identifier the repository knows fills in the datum from it: the ellipsoid name
            // and the shift parameters appear under datum.
            XElement crs = XElement.Parse(Crs("PCTrans;RDNAP;RDNAP 2008;Netherlands", "sterea", RdParams));
            Assert.Equal("sterea", crs.Element("Proj4type").Value);
            Assert.Equal(" 0.9999079", crs.Element("Proj4params").Element("k").Value);
            Assert.Equal("Bessel 1841", crs.Element("datum").Element("ellipsoide").Element("name").Value);
            Assert.Equal("565.417", crs.Element("datum").Element("realization").Element("parameters").Element("DX").Value);
            // An unknown identifier yields null instead of XML.
            Assert.Null(Crs("XX;Nowhere;Mars", "longlat", NoParams));
        }

        [Fact]
        public void RepositoryListsEveryRealizationAndTheProj4AndEurefFiles()
        {
            string[] datums = _tp.PCTransDatumParameters();
            Assert.Equal(22, datums.Length);
            // Each of the 22 entries is an XML string; one carries the acronym St. Maarten
            // together with the area Antilles Windwards.
            Assert.Contains(datums, d => d.Contains("<acronym>St. Maarten</acronym>") && d.Contains("Antilles Windwards"));

            // Every Proj4 entry parses as XML. Single fails if code 28992 appears twice or not at
            // all.
            XElement rd = _tp.Proj4TransformParameters().Select(XElement.Parse).Single(p => p.Element("Proj4EpsgCode").Value == "28992");
            Assert.Equal("Amersfoort / RD New", rd.Element("Proj4Comment").Value);
            Assert.Equal("sterea", rd.Element("Proj4type").Value);
            Assert.Equal("6377397.155", rd.Element("datum").Element("ellipsoide").Element("axis_a").Value);
            Assert.Equal("4.0725", rd.Element("datum").Element("realization").Element("parameters").Element("ScaleFactor").Value);

            string[] euref = _tp.Euref2018TRSParameters();
            // The EUREF list mixes table and frame strings, which are told apart by their first
            // element: six tables and seven frames.
            Assert.Equal(6, euref.Count(s => s.StartsWith("<table>")));
            Assert.Equal(7, euref.Count(s => s.StartsWith("<frame>")));
        }

        [Fact]
        public void Wgs84ToUtmAndBack()
        {
            // CN Tower, Toronto: 43°38'33.24"N 79°23'13.7"W = UTM 17N 630084 E, 4833438 N
            string geo = Crs("WGS84;WGS84;World", "longlat", NoParams);
            // UTM zone 17 written as an explicit tmerc: central meridian -81, scale 0.9996, false
            // easting 500000, false northing 0.
            string utm = Crs("WGS84;WGS84;World", "tmerc", "lat_0, 0", "lon_0, -81", "k, 0.9996", "x_0, 500000", "y_0, 0");
            // 79 + 23/60 + 13.7/3600 is about 79.387139 degrees, negated for west and placed first
            // as the longitude.
            double[] pt = { -(79 + 23 / 60.0 + 13.7 / 3600), 43 + 38 / 60.0 + 33.24 / 3600, 10 };
            double[] en = _p4.Transform(geo, pt, utm);
            Near(new[] { 630084.0, 4833438.0, 10 }, en, 1.0);
            // The inverse must come back to 1e-9 degree, roughly 0.1 mm on the ground.
            Near(pt, _p4.Transform(utm, en, geo), 1e-9);
        }

        [Fact]
        public void Etrs89ToRdWithDatumShiftAndBack()
        {
            // RD origin Amersfoort (155000, 463000) = ETRS89 52.15517440N 5.38720621E; without the correction grid within 0.5 m
            string etrs = Crs("ETRS89;ETRS89;Europe", "longlat", NoParams);
            string rd2018 = Crs("RDNAP18V1;RDNAP 2018V1;Netherlands", "sterea", RdParams);
            // Two definitions of RD with the same projection parameters: 2018V1 through sterea,
            // and 2008 through its own rdnap type.
            string rd2008 = Crs("RDNAP;RDNAP 2008;Netherlands", "rdnap", RdParams);
            double[] pt = { 5.38720621, 52.15517440, 43.0 };
            foreach (string rd in new[] { rd2018, rd2008 })
            {
                double[] xy = _p4.Transform(etrs, pt, rd);
                // Forward, only x and y are compared; the return trip must match all three input
                // values to 1e-8 degree.
                Near(new[] { 155000.0, 463000.0 }, xy.Take(2).ToArray(), 0.5);
                Near(pt, _p4.Transform(rd, xy, etrs), 1e-8);
            }
            // EPSG Guidance Note 7-2 oblique stereographic example (Amersfoort / RD New): 53°N 6°E = 196105.283, 557057.739
            string bessel = Crs("RDNAP;RDNAP 2008;Netherlands", "longlat", NoParams);
            Near(new[] { 196105.283, 557057.739, 0 }, _p4.Transform(bessel, new[] { 6.0, 53.0, 0 }, rd2008), 0.001);
        }

        [Fact]
        public void Rdnap18V1StepRunsTheRdnaptrans2018Chain()
        {
            // RDNap18Projection HDToRD18: ETRS89 ecef -> "RDNAP18 rdnap18V1" (ETRS89 to RD Bessel) -> RDNAP18 longlat -> RD; and back over RDNAP18INV
            string etrsGeo = Crs("ETRS89;ETRS89;Europe", "longlat", NoParams);
            string etrsEcef = Crs("ETRS89;ETRS89;Europe", "ecef", NoParams);
            string step = Crs("RDNAP18;RDNAP 2018;Netherlands", "rdnap18V1", NoParams);
            string stepInv = Crs("RDNAP18INV;RDNAP 2018INV;Netherlands", "rdnap18V1", NoParams);
            string rdEcef = Crs("RDNAP18;RDNAP 2018;Netherlands", "ecef", NoParams);
            string rdGeo = Crs("RDNAP18;RDNAP 2018;Netherlands", "longlat", NoParams);
            string rdGeoV1 = Crs("RDNAP18V1;RDNAP 2018V1;Netherlands", "longlat", NoParams);
            string rd = Crs("RDNAP18V1;RDNAP 2018V1;Netherlands", "sterea", RdParams);

            // The step takes ECEF input, so the point is first converted to ETRS89 ECEF.
            double[] ecef = _p4.Transform(etrsGeo, new[] { 5.38720621, 52.15517440, 43.0 }, etrsEcef);
            // The step's output is read as RDNAP18 ECEF and converted to Bessel geographic, which
            // is then projected to RD through the V1 longlat definition.
            double[] bessel = _p4.Transform(rdEcef, _p4.Transform(etrsEcef, ecef, step), rdGeo);
            double[] xy = _p4.Transform(rdGeoV1, bessel, rd);
            Near(new[] { 155000.0, 463000.0 }, xy.Take(2).ToArray(), 0.5);

            // The way back runs Bessel geographic to RDNAP18 ECEF, then the RDNAP18INV step to
            // ETRS89 ECEF, and must land within 2 mm on each axis.
            double[] back = _p4.Transform(stepInv, _p4.Transform(rdGeo, bessel, rdEcef), etrsEcef);
            Near(ecef, back, 0.002);
        }

        [Fact]
        public void GeographicToEcef()
        {
            // EPSG Guidance Note 7-2, geographic/geocentric example (WGS 84)
            string geo = Crs("WGS84;WGS84;World", "longlat", NoParams);
            string ecef = Crs("WGS84;WGS84;World", "ecef", NoParams);
            // Longitude first: 2 + 7/60 + 46.38/3600 is about 2.129550 degrees, the latitude is
            // about 53.809394, and the height is 73 m.
            double[] pt = { 2 + 7 / 60.0 + 46.38 / 3600, 53 + 48 / 60.0 + 33.82 / 3600, 73.0 };
            double[] xyz = _p4.Transform(geo, pt, ecef);
            Near(new[] { 3771793.968, 140253.342, 5124304.349 }, xyz, 0.002);
            Near(pt, _p4.Transform(ecef, xyz, geo), 1e-8);
        }

        [Fact]
        public void LambertConformalConicInUsSurveyFeet()
        {
            // EPSG Guidance Note 7-2 example: NAD27 / Texas South Central (Clarke 1866), 28°30'N 96°W = 2963503.91, 254759.80 ftUS
            string geo = Clarke("longlat", "");
            // to_meter is the US survey foot, 1200/3937 m, so the output is in feet. x_0 is
            // 2000000 US feet expressed in metres.
            string lcc = Clarke("lcc", "<lat_1>28.383333333333</lat_1><lat_2>30.283333333333</lat_2><lat_0>27.833333333333</lat_0>"
                + "<lon_0>-99</lon_0><x_0>609601.2192024384</x_0><y_0>0</y_0><to_meter>0.30480060960121924</to_meter>");
            double[] en = _p4.Transform(geo, new[] { -96.0, 28.5, 0 }, lcc);
            // Only easting and northing are compared, within 0.05 ft.
            Near(new[] { 2963503.91, 254759.80 }, en.Take(2).ToArray(), 0.05);
        }

        [Fact]
        public void MercatorWithScaleParallelInChartUnits()
        {
            // chart projection (mercsl): true scale at 52°N, to_meter = chart scale 1:50000; by hand:
            // x = a k1 dlon / 50000, y = a k1 ln(tan(pi/4 + phi/2) ((1 - e sin phi) / (1 + e sin phi))^(e/2)) / 50000
            string geo = Crs("WGS84;WGS84;World", "longlat", NoParams);
            // With to_meter 50000, one output unit stands for 50 km on the ground.
            string merc = Crs("WGS84;WGS84;World", "mercsl", "lat_1, 52", "lon_0, 0", "x_0, 0", "y_0, 0", "to_meter, 50000", "k_0, 1");
            double[] xy = _p4.Transform(geo, new[] { 5.0, 52.0, 0 }, merc);
            // A tolerance of 1e-6 chart units corresponds to 5 cm on the ground at this scale.
            Near(new[] { 6.8678016, 83.4903495, 0 }, xy, 1e-6);
        }

        private static string Clarke(string type, string prms)
        {
            // Builds the CRS XML by hand instead of through the repository. prms is inserted raw,
            // so it must consist of well-formed elements, and no_defs is always appended. Both
            // CRSs of the Lambert test come from here, so they share datum and shift, and only the
            // projection differs between them.
            return "<projection><Proj4type>" + type + "</Proj4type><Proj4params>" + prms + "<no_defs/></Proj4params><datum><name>NAD27</name>"
                + "<ellipsoide><name>Clarke 1866</name><axis_a>6378206.4</axis_a><axis_b>0.0</axis_b><flattening>294.9786982</flattening></ellipsoide>"
                + "<realization><parameters><DX>-8</DX><DY>160</DY><DZ>176</DZ></parameters></realization></datum></projection>";
        }

        [Fact]
        public void PolarStereographic()
        {
            // Snyder (1987) p.315 example: International ellipsoid, true scale at 71°S, lon_0 100°W: 75°S 150°E = -1540033.6, -560526.4
            string geo = Crs("ED50;ED50;Europe", "longlat", NoParams);
            // lat_0 -90 selects the south-polar aspect, and lat_ts -71 is the parallel of true
            // scale.
            string south = Crs("ED50;ED50;Europe", "stere", "lat_0, -90", "lat_ts, -71", "lon_0, -100", "x_0, 0", "y_0, 0");
            double[] xy = _p4.Transform(geo, new[] { 150.0, -75.0, 0 }, south);
            Near(new[] { -1540033.6, -560526.4 }, xy.Take(2).ToArray(), 0.1);
            // The inverse must return the input longitude and latitude to 1e-9 degree.
            Near(new[] { 150.0, -75.0 }, _p4.Transform(south, xy, geo).Take(2).ToArray(), 1e-9);

            // UPS North (k 0.994) has true scale at 81°06'52.3"N (UPS definition): both forms give the same grid
            string wgs = Crs("WGS84;WGS84;World", "longlat", NoParams);
            string upsK = Crs("WGS84;WGS84;World", "stere", "lat_0, 90", "lon_0, 0", "k, 0.994", "x_0, 2000000", "y_0, 2000000");
            // The same UPS grid defined twice, once by the scale factor at the pole and once by
            // the latitude of true scale. The two definitions must agree within 5 cm.
            string upsTs = Crs("WGS84;WGS84;World", "stere", "lat_0, 90", "lat_ts, 81.114528", "lon_0, 0", "x_0, 2000000", "y_0, 2000000");
            double[] pt = { 30.0, 85.0, 0 };
            double[] ups = _p4.Transform(wgs, pt, upsK);
            Near(_p4.Transform(wgs, pt, upsTs), ups, 0.05);
            // In the north-polar form, x = x0 + ρ·sin(lon − lon_0) and y = y0 − ρ·cos(lon −
            // lon_0), so longitude 30° lies east of 2000000 in x and below it in y.
            Assert.True(ups[0] > 2000000 && ups[1] < 2000000);
        }

        [Fact]
        public void Gnomonic()
        {
            // Sphere of radius a: 45° from the centre along the equator or the meridian lies at a * tan 45° = a
            string geo = Crs("WGS84;WGS84;World", "longlat", NoParams);
            string gnom = Crs("WGS84;WGS84;World", "gnom", "lat_0, 0", "lon_0, 0");
            Near(new[] { 6378137.0, 0, 0 }, _p4.Transform(geo, new[] { 45.0, 0, 0 }, gnom), 1e-6);
            Near(new[] { 0, 6378137.0, 0 }, _p4.Transform(geo, new[] { 0, 45.0, 0 }, gnom), 1e-6);
            // A round trip through the gnomonic away from both axes, which must return within 1e-9
            // degree.
            Near(new[] { 20.0, 30.0, 0 }, _p4.Transform(gnom, _p4.Transform(geo, new[] { 20.0, 30.0, 0 }, gnom), geo), 1e-9);
        }

        [Fact]
        public void Itrf2014AtEpoch2020ToEtrf2000()
        {
            // EUREF TN-1 ITRF2014 -> ETRF2000 (epoch 2010.0 table) evaluated at 2020.0 by hand
            double[] p = { 3924687.0, 301132.0, 5001910.0, -0.0145, 0.0171, 0.0098 };
            // TransformECEF takes six values, the position followed by the velocity, plus a
            // frame-and-epoch XML for each side, and returns its result in the same layout.
            double[] r = _p4.TransformECEF("<CRSecef><frame>ITRF2014</frame><epoch>2020.0</epoch></CRSecef>", p,
                "<CRSecef><frame>ETRF2000</frame><epoch>2020.0</epoch></CRSecef>");
            // The position is checked to 0.0002 and the velocity to 0.000002, in the units of the
            // input.
            Near(new[] { 3924687.4725, 301131.5261, 5001909.6376 }, r.Take(3).ToArray(), 0.0002);
            Near(new[] { -0.000930, 0.000199, -0.000755 }, r.Skip(3).ToArray(), 0.000002);
        }

        [Fact]
        public void Itrf2014SameFrameMovesAlongTheVelocity()
        {
            double[] p = { 3924687.0, 301132.0, 5001910.0, -0.0145, 0.0171, 0.0098 };
            double[] r = _p4.TransformECEF("<CRSecef><frame>ITRF2014</frame><epoch>2020.0</epoch></CRSecef>", p,
                "<CRSecef><frame>ITRF2014</frame><epoch>2030.0</epoch></CRSecef>");
            // Same frame, epoch 2020 to 2030: the position moves by ten years of velocity, for
            // example x = 3924687 + 10 × -0.0145 = 3924686.855. The velocity comes back unchanged.
            Near(new[] { 3924686.855, 301132.171, 5001910.098, -0.0145, 0.0171, 0.0098 }, r, 1e-6);
        }

        [Theory]
        [InlineData("Aruba;Antilles;Antilles Leewards", "arubalr", "Aruba", 63970.212, 11768.431, 446051.147, 1380850.875)]
        [InlineData("Bonaire;Antilles;Antilles Leewards", "bonairelr", "Bonaire", -17712.784, 21008.53, 540696.464, 1346469.725)]
        [InlineData("Curacao;Antilles;Antilles Leewards", "curacaolr", "Curacao", 46617.696, 60043.662, 503556.878, 1348628.379)]
        [InlineData("Saba;Antilles;Antilles Windwards", "sabalr", "Saba", 4714.87, 1967.19, 474740.94, 1949893.13)]
        [InlineData("St. Eustatius;Antilles;Antilles Windwards", "steustatiuslr", "St. Eustatius", 4782.15, 1831.37, 504203.6, 1932227.63)]
        [InlineData("St. Maarten;Antilles;Antilles Windwards", "stmaartenlr", "St. Maarten", 12598.47, 3999.18, 496596.36, 1994494.07)]
        public void AntillesLandRegisterToWgs84AndBack(string datum, string lr, string area, double x, double y, double e, double n)
        {
            // the island's base point lies at its published UTM (International) position; LR -> WGS84 -> LR returns to the cm
            IAntilles antilles = new Antilles();
            // Each row gives the datum identifier, the island's land-register projection type, the
            // area name handed to Antilles, the base point in register coordinates and its
            // expected UTM easting and northing.
            string src = Crs(datum, lr, NoParams);
            string utmIe = Crs(datum, "tmerc", NoParams);
            string wgs = Crs("WGS84;WGS84;World", "longlat", NoParams);
            // tmerc on the island's own datum with no parameters passed. The base point must land
            // within 1 mm of the expected position.
            Near(new[] { e, n }, antilles.Transform(src, new[] { x, y, 0.0 }, utmIe, area).Take(2).ToArray(), 0.001);
            // Offset by 1000 on each axis, so the round trip is tested away from the base point.
            double[] pt = { x + 1000, y + 1000, 10.0 };
            double[] geo = antilles.Transform(src, pt, wgs, area);
            // A coarse check that the result is geographic and inside the latitude band of the
            // island rows before the way back.
            Assert.InRange(geo[1], 12.0, 18.2);
            double[] back = antilles.Transform(wgs, geo, src, area);
            Near(new[] { pt[0], pt[1] }, back.Take(2).ToArray(), 0.01);
            // The height must come back within 5 cm.
            Assert.Equal(10.0, back[2], 0.05);
        }

        [Theory]
        [InlineData("Curacao", -69.0, 12.2144190)]
        [InlineData("St. Maarten", -63.0, 18.04)]
        public void AntillesUtmWgs84ToGeographicMatchesTheProjection(string area, double cm, double lat)
        {
            // UTM-WGS84 input (Antilles.cs InputIsUTMwgs) must invert the forward UTM to the mm (it was 6-9 cm north)
            IAntilles antilles = new Antilles();
            string wgs = Crs("WGS84;WGS84;World", "longlat", NoParams);
            string utm = Crs("WGS84;WGS84;World", "tmerc", "lat_0, 0", "lon_0, " + cm, "k, 0.9996", "x_0, 500000", "y_0, 0");
            // A point 0.1° east of the central meridian, at the area's latitude.
            double[] pt = { cm + 0.1, lat, 0 };
            double[] en = _p4.Transform(wgs, pt, utm);
            double[] geo = antilles.Transform(utm, en, wgs, area);
            // The inverse through Antilles must reproduce the longitude and latitude to 1e-8
            // degree, about 1 mm.
            Near(new[] { pt[0], pt[1] }, geo.Take(2).ToArray(), 1e-8);
        }

        [Theory]
        [InlineData("<projection><Proj4type>", 3)]
        [InlineData(null, 4)]
        public void BadCrsXmlOrPointCountGivesAnEmptyResult(string badXml, int n)
        {
            string geo = Crs("WGS84;WGS84;World", "longlat", NoParams);
            double[] pts = new double[n];
            // A truncated CRS string, or four values instead of a point's three, makes Transform
            // return an empty array rather than throw.
            Assert.Empty(_p4.Transform(badXml ?? geo, pts, geo));
            // In the null case Antilles is handed an empty source string, and it must still return
            // an empty array for the same inputs.
            Assert.Empty(new Antilles().Transform(badXml ?? "", pts, geo, "Aruba"));
        }
    }
}
