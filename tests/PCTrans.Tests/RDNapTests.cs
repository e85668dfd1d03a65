/*
 * Both RD/NAP libraries are driven through their interfaces: the Amersfoort reference point goes
 * from ETRS89 to RD/NAP and back, and the tests read fixed positions of the returned string lists.
 * Unparseable input, including empty or malformed heights, must give a one-element list holding
 * the error XML. Points off the grids must still give a result, with the string "NaN" as the
 * height. Every returned number is read with the invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// RDNAPTRANS 2018 (RDNap18Projection) and 2008 (RDNapProjection) routes over the shipped stand-in grids and datum data.
    /// Reference point: Amersfoort, ETRS89 52.155172897 N 5.387203658 E h 43.2551 = RD 155000 463000 NAP 0.
    /// The stand-in x/y grids are not the real ones (x, y within 0.15 m); their heights N are exact there
    /// (NLGEO2018 43.2551, NLGEO2004 43.2639, NZ97 43.5702 at the south-west node).
    /// </summary>
    public class RDNapTests
    {
        /// <summary>
        /// Both libraries reply with exactly this one-element list on bad input, so the tests
        /// compare whole lists against it.
        /// </summary>
        private const string Error = "<Error><message>Error wrong input Data</message></Error>";

        /// <summary>
        /// The invariant culture makes '.' the decimal sign, so returned strings parse the same
        /// under any machine culture.
        /// </summary>
        private static double D(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rounds a returned coordinate to four decimals (0.1 mm) before it is fed back, e.g.
        /// "155000.08123" becomes "155000.0812".
        /// </summary>
        private static string F4(string s)
        {
            return D(s).ToString("F4", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Rd2018FromEtrs89AndBack()
        {
            RDNap18Projection.IRDNap18Projection rd18 = new RDNap18Projection.RDNap18Projection();
            List<string> rd = rd18.FromETRS89ToRDNap18("52.155172897", "5.387203658", "43.2551");
            // The forward list has 14 entries: 7 and 8 are RD x and y, 9 is the NAP height and 11
            // is the flag string.
            Assert.Equal(14, rd.Count);
            Assert.Equal(155000, D(rd[7]), 0.15);
            Assert.Equal(463000, D(rd[8]), 0.15);
            Assert.Equal(0, D(rd[9]), 0.001);
            Assert.Equal("10", rd[11]);

            // The inverse starts from the rounded RD result with NAP 0. A tolerance of 1e-7
            // degrees is about 1 cm in latitude.
            List<string> etrs = rd18.FromRDNap18ToETRS89(F4(rd[7]), F4(rd[8]), "0");
            // The inverse list has 11 entries: 6 is the ellipsoidal height h, 7 the latitude and 8
            // the longitude.
            Assert.Equal(11, etrs.Count);
            Assert.Equal(43.2551, D(etrs[6]), 0.001);
            Assert.Equal(52.155172897, D(etrs[7]), 0.0000001);
            Assert.Equal(5.387203658, D(etrs[8]), 0.0000001);
        }

        [Fact]
        public void Rd2018InputChecks()
        {
            RDNap18Projection.IRDNap18Projection rd18 = new RDNap18Projection.RDNap18Projection();
            Assert.Equal(new List<string> { Error }, rd18.FromETRS89ToRDNap18("52.1x", "5.3", "43"));
            Assert.Equal(new List<string> { Error }, rd18.FromRDNap18ToETRS89("155000", "y", "0"));
            // outside the NLGEO2018 grid there is no NAP height
            Assert.Equal("NaN", rd18.FromRDNap18ToETRS89("155000", "-400000", "0")[6]);
        }

        [Fact]
        public void Rd2018HeightThatIsNoNumberGivesTheError()
        {
            RDNap18Projection.IRDNap18Projection rd18 = new RDNap18Projection.RDNap18Projection();
            // An empty height is rejected as a whole, not taken as zero.
            Assert.Equal(new List<string> { Error }, rd18.FromETRS89ToRDNap18("52.155172897", "5.387203658", ""));
            Assert.Equal(new List<string> { Error }, rd18.FromRDNap18ToETRS89("155000", "463000", ""));
        }

        [Fact]
        public void Rd2008FromEtrs89AndBack()
        {
            RDNapProjection.IRDNapProjection rd08 = new RDNapProjection.RDNapProjection();
            List<string> rd = rd08.FromETRS89ToRDNap("52.155172897", "5.387203658", "43.2551");
            Assert.Equal(14, rd.Count);
            Assert.Equal(155000, D(rd[7]), 0.15);
            Assert.Equal(463000, D(rd[8]), 0.15);
            // Worked: 43.2551 - 43.2639 + 0.0088 = 0.0000.
            Assert.Equal(0, D(rd[9]), 0.001);            // NAP = h - N(NLGEO2004) + 0.0088
            // Worked: 43.2551 - 43.5702 = -0.3151.
            Assert.Equal(-0.3151, D(rd[10]), 0.001);     // h - N(NZ97)
            // 1 + 10 + 100 = 111, so all three corrections were applied at this point.
            Assert.Equal("111", rd[11]);                 // grid + 10 NLGEO2004 + 100 NZ97

            List<string> etrs = rd08.FromRDNapToETRS89(F4(rd[7]), F4(rd[8]), "0");
            Assert.Equal(11, etrs.Count);
            Assert.Equal(43.2551, D(etrs[6]), 0.001);
            Assert.Equal(52.155172897, D(etrs[7]), 0.0000001);
            Assert.Equal(5.387203658, D(etrs[8]), 0.0000001);
        }

        [Fact]
        public void Rd2008InputChecks()
        {
            RDNapProjection.IRDNapProjection rd08 = new RDNapProjection.RDNapProjection();
            Assert.Equal(new List<string> { Error }, rd08.FromETRS89ToRDNap("52.1", "5.3x", "43"));
            Assert.Equal(new List<string> { Error }, rd08.FromRDNapToETRS89("abc", "463000", "0"));
            // outside every grid: no correction, no heights, all flags 0
            List<string> rd = rd08.FromETRS89ToRDNap("48.0", "5.0", "43");
            Assert.Equal("NaN", rd[9]);
            Assert.Equal("0", rd[11]);
        }

        [Fact]
        public void Rd2008HeightThatIsNoNumberGivesTheError()
        {
            RDNapProjection.IRDNapProjection rd08 = new RDNapProjection.RDNapProjection();
            // "1.2.3" has two decimal points, so the number parse fails for both directions.
            Assert.Equal(new List<string> { Error }, rd08.FromETRS89ToRDNap("52.155172897", "5.387203658", "1.2.3"));
            Assert.Equal(new List<string> { Error }, rd08.FromRDNapToETRS89("155000", "463000", "1.2.3"));
        }
    }
}
