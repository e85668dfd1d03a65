using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PCXModules.ModuleData;
using PCXModules.ModuleView;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// PCXModules screens that compute without the batch path (NoLogCalculation): the vd object as the screen holds it,
    /// handed to the libraries with the arguments and array indices the screen uses (the screens are WPF controls).
    /// </summary>
    public class ProjectionScreensTests
    {
        private const string Etrs89 = "ETRS89;ETRS89;Europe";
        private const string Wgs84 = "WGS84;WGS84;World";

        private readonly TransformationParameters.TransformationParameters tp = new TransformationParameters.TransformationParameters();
        private readonly Proj4Transformation.Proj4Transformation p4 = new Proj4Transformation.Proj4Transformation();
        private readonly PCTransGeodetic.PCTransGeodetic geo = new PCTransGeodetic.PCTransGeodetic();

        /// <summary>Axis and flattening read from a CRS, as BaseScreen.GetAxisFlat does.</summary>
        private static double[] AxisFlat(string crs)
        {
            // Expects datum/ellipsoide with axis_a and flattening, and a missing element throws
            // NullReferenceException. Invariant culture keeps the decimal point parsing the same
            // on any machine locale.
            XElement ell = XElement.Parse(crs).Element("datum").Element("ellipsoide");
            return new[] { double.Parse(ell.Element("axis_a").Value, CultureInfo.InvariantCulture), double.Parse(ell.Element("flattening").Value, CultureInfo.InvariantCulture) };
        }

        /// <summary>
        /// UTM screen GeoToUTM on its own start point (52.95N 4.28E, zone 31 from ZoneCmAtGeoCoordinate through ZonePosition.cm):
        /// E/N, and MC/SF from the geographic point by PointHelper.YX and the easting by PointHelper.XY.
        /// Expected values from Krüger's series on GRS80.
        /// </summary>
        [Fact]
        public void UtmScreenGeoToUtmWithConvergenceAndScale()
        {
            vdUTMprojection vd = new vdUTMprojection(true);
            int[] zone = geo.ZoneCmAtGeoCoordinate(vd.SourceGeoPoint, false, 0);
            // The zone change has to come before UTMProjectionParamsForCRS_sa is read, so the
            // tmerc CRS gets zone 31's central meridian, 3.0 as asserted below.
            vd.ProjectionParameters.ZoneChanged((double)zone[(int)ZonePosition.cm]);

            string src = tp.CRSPCTrans(Wgs84, "longlat", new string[] { });
            string utmPoi = tp.CRSPCTrans(Wgs84, "longlat", new string[] { });
            string dst = tp.CRSPCTrans(Wgs84, "tmerc", vd.UTMProjectionParamsForCRS_sa());
            double[] dp = p4.Transform(src, vd.SourceGeoPoint, dst);
            double[] poi = p4.Transform(src, vd.SourceGeoPoint, utmPoi);
            double[] af = AxisFlat(utmPoi);
            // Convergence reads latitude and longitude through the YX indices, while the projected
            // point is read through XY indices, the orders the screen uses.
            double mc = geo.ConvergenceUTM(af[1], poi[(int)PointHelper.YX.north], poi[(int)PointHelper.YX.east], false, vd.ProjectionParameters.CePaMe.GeoLon, false);
            // The scale factor takes the distance from the central meridian, so the false easting
            // is subtracted from the projected easting.
            double sf = geo.ScaleFactorUTM(af[0], af[1], poi[(int)PointHelper.YX.north], false, vd.ProjectionParameters.ScaleFactor, dp[(int)PointHelper.XY.x] - vd.ProjectionParameters.FalseEasting);

            Assert.Equal(3.0, vd.ProjectionParameters.CePaMe.GeoLon);
            Assert.Equal(585998.526, dp[0], 0.001);
            Assert.Equal(5867475.193, dp[1], 0.001);
            Assert.Equal(1.021643, mc, 1e-6);
            Assert.Equal(0.9996908, sf, 1e-7);
        }

        /// <summary>
        /// Lambert screen GeoToLamB for Lambert 2008, the proj type from DistinguishDatumsByGeometry and MC/SF by ConvergenceLambert
        /// with the screen's arguments: at the false origin (50.797815N 4.359215833E = 649328, 665262) and at 51.2N 3.2E
        /// (hand-computed on GRS80: 568306.807, 710635.601, MC -0.894500 deg, SF 1.0000070).
        /// </summary>
        [Theory]
        [InlineData(4.359215833, 50.797815, 649328.0, 665262.0, 0.0, 0.9999458)]
        [InlineData(3.2, 51.2, 568306.807, 710635.601, -0.894500, 1.0000070)]
        public void LambertScreenGeoToLambert2008(double lon, double lat, double x, double y, double mc, double sf)
        {
            vdLambertProjection vd = new vdLambertProjection(true);
            vd.LambertParameters = vd.Lambert08Parameters();
            // The order is longitude, latitude, height, which is why the convergence call passes
            // [1] before [0].
            vd.SourceGeoPoint = new[] { lon, lat, 0.0 };
            string src = tp.CRSPCTrans(Etrs89, DistinguishDatumsByGeometry.longlat.ToString(), new string[0]);
            string dst = tp.CRSPCTrans(Etrs89, DistinguishDatumsByGeometry.lcc.ToString(), vd.LambertProjectionParamsForCRS_sa());
            double[] xy = p4.Transform(src, vd.SourceGeoPoint, dst);
            Assert.Equal(x, xy[0], 0.001);
            Assert.Equal(y, xy[1], 0.001);

            // Both CRSs are ETRS89, so the source CRS gives the ellipsoid the Lambert convergence
            // needs.
            double[] af = AxisFlat(src);
            double[] mcSf = geo.ConvergenceLambert(af[0], af[1], vd.SourceGeoPoint[1], vd.SourceGeoPoint[0],
                vd.LambertParameters.Origin.GeoLat, vd.LambertParameters.Origin.GeoLon, false, vd.LambertParameters.CePaMe.GeoLon, false);
            // [0] is the convergence in degrees and [1] the scale factor. The tolerances match the
            // decimals of the expected values.
            Assert.Equal(mc, mcSf[0], 1e-6);
            Assert.Equal(sf, mcSf[1], 1e-7);
        }
    }
}
