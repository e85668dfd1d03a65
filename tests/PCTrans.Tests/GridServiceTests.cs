/*
 * Exercises the grid-based corrections of IGridService on one service instance per test, since
 * xUnit builds the class anew for each test method. The calls pass [lon, lat, h] or [x, y, h]
 * arrays and check the returned arrays by index. Several methods end their result with a flag: the
 * tests expect 1 inside the grid, 10 for GetRD18XY_var1, and 0 outside. The expected numbers are
 * worked by hand from the linear grid values. The last test records what each method returns for a
 * point off its grid.
 */
using System;
using GridService;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// The IGridService jobs over the small grids shipped in GridService/Grids (named in GridService.dll.config).
    /// The grid values there are linear in position, so the expected numbers follow by hand from their formulas.
    /// </summary>
    public class GridServiceTests
    {
        /// <summary>
        /// Shared test point in decimal degrees, longitude first, matching the [lon, lat, h] order
        /// of the geographic calls below.
        /// </summary>
        private const double AmersfoortLon = 5.387203658;
        private const double AmersfoortLat = 52.155172897;

        private readonly IGridService gs = new GridService.GridService();

        [Fact]
        public void LoadGridPreloadsTheRdNapGrids()
        {
            // After LoadGrid("RDNAP") returns true, GetNLGeo2004GL answers at Amersfoort. It puts
            // the interpolated value in [0] and the inside flag 1 in [1].
            Assert.True(gs.LoadGrid("RDNAP"));
            double[] n = gs.GetNLGeo2004GL(new[] { AmersfoortLon, AmersfoortLat, 0 });
            Assert.Equal(43.2639, n[0], 4);
            Assert.Equal(1, n[1]);
        }

        /// <summary>
        /// Only the success result of LoadGrid is checked here; no value is read from these grids
        /// afterwards.
        /// </summary>
        [Theory]
        [InlineData("EGM96")]
        [InlineData("LAT2018GES")]
        public void LoadGridReportsSuccessForEveryGrid(string code)
        {
            Assert.True(gs.LoadGrid(code));
        }

        [Fact]
        public void RdXyCorrectionAndItsInverse()
        {
            // dx = 4e-7(x-155000) - 2e-7(y-463000), dy = 3e-7(x-155000) + 5e-7(y-463000)
            double[] rd = gs.GetRDXY(new double[] { 110000, 455000, 0 }, true);
            // Traced: x-155000 = -45000 and y-463000 = -8000. So dx = -0.018 + 0.0016 = -0.0164
            // and dy = -0.0135 - 0.004 = -0.0175. GetRDXY(…, true) subtracts them, giving
            // 110000.0164 and 455000.0175, with the flag 1 appended.
            Assert.Equal(new[] { 110000.0164, 455000.0175, 0, 1 }, Round(rd, 4));
            // Five values go in and three come out. The 0 and 3.0 do not appear. x and y get dx
            // and dy added back, landing on 109999.9836 and 454999.9825, and the fourth input
            // value 2.5 takes the third place.
            double[] pseudo = gs.GridCorrectedRDToEtrsGeo(new double[] { 110000, 455000, 0, 2.5, 3.0 });
            Assert.Equal(new[] { 109999.9836, 454999.9825, 2.5 }, Round(pseudo, 4));
        }

        [Fact]
        public void Nz97GivesTheSouthWestNode()
        {
            // Unlike GetNLGeo2004GL, this result carries its inside flag in [3] rather than [1].
            double[] n = gs.GetNZ97Geo(new[] { AmersfoortLon, AmersfoortLat, 0 });
            Assert.Equal(43.5702, n[0], 4);
            Assert.Equal(1, n[3]);
        }

        [Fact]
        public void Rd2018XyShiftBothWays()
        {
            // Xc = 0.001" (positive west), Yc = -0.002" at Amersfoort
            double[] rd = gs.GetRD18XY_var1(new[] { AmersfoortLon, AmersfoortLat, 43.0 }, false, true);
            // Forward (first bool false) moves the longitude by -Xc, because Xc counts positive
            // west. It moves the latitude by +Yc. Both shifts are in arc seconds, so each is
            // divided by 3600 to get degrees.
            Assert.Equal(AmersfoortLon - 0.001 / 3600, rd[0], 9);
            Assert.Equal(AmersfoortLat - 0.002 / 3600, rd[1], 9);
            // The inside flag of this method is 10, not 1.
            Assert.Equal(10, rd[3]);
            // The inverse (true) applied to the shifted point returns Amersfoort to 10 decimals,
            // so it undoes the forward shift here.
            double[] back = gs.GetRD18XY_var1(new[] { rd[0], rd[1], rd[2] }, true, true);
            Assert.Equal(AmersfoortLon, back[0], 10);
            Assert.Equal(AmersfoortLat, back[1], 10);
        }

        [Fact]
        public void Nlgeo2018HeightAndASeaNodeLeftOut()
        {
            Assert.Equal(43.2551, gs.GetRD18NAP_var1(new[] { AmersfoortLon, AmersfoortLat, 0 })[0], 4);
            // the cell 7.5-8E 55.5-56N has its north-east node NaN: the mean of the other three nodes
            double[] n = gs.GetRD18NAP_var1(new[] { 7.75, 55.75, 0 });
            // 35.5114 is the mean of the three defined nodes. The flag stays 1, so a single NaN
            // node does not mark the point as outside.
            Assert.Equal(new[] { 35.5114, 1 }, Round(n, 4));
        }

        [Fact]
        public void Beta2007ShiftBothWays()
        {
            // Xc = -1.215" (positive west), Yc = 0.14" at 10.5E 51.5N
            double[] etrs = gs.GetBeta2007(new[] { 10.5, 51.5, 100 }, false);
            // Forward (false) adds 1.215"/3600 to the longitude, because the negative
            // positive-west Xc moves the point east. It adds 0.14"/3600 to the latitude and leaves
            // the height 100 unchanged.
            Assert.Equal(10.5 + 1.215 / 3600, etrs[0], 10);
            Assert.Equal(51.5 + 0.14 / 3600, etrs[1], 10);
            Assert.Equal(100, etrs[2]);
            // Feeding the forward result back with true returns the start point to 10 decimals.
            double[] dhdn = gs.GetBeta2007(etrs, true);
            Assert.Equal(10.5, dhdn[0], 10);
            Assert.Equal(51.5, dhdn[1], 10);
        }

        [Theory]
        [InlineData(-1, 155000 - 0.0995, 165000 + 0.1935, 12)]
        [InlineData(1, 155000 + 0.0995, 165000 - 0.1935, 12)]
        [InlineData(0, 0.0995, -0.1935, 1)]
        public void Lambert72Correction(int fixit, double x, double y, double third)
        {
            // fixit -1 subtracts the correction (0.0995, -0.1935) from x and y, and fixit 1 adds
            // it; both keep the third value 12. fixit 0 returns the correction itself, with flag 1
            // in place of the height.
            double[] lam = gs.GetLamBelXYZ(new double[] { 155000, 165000, 12 }, fixit);
            Assert.Equal(new[] { x, y, third }, Round(lam, 4));
        }

        /// <summary>
        /// Two x values on the same top row give different corrections, so the edge values are
        /// taken per x rather than fixed for the row.
        /// </summary>
        [Theory]
        [InlineData(155000, 0.0805, -0.1555)]
        [InlineData(300000, 0.153, -0.141)]
        public void Lambert72CorrectionOnTheNorthEdgeOfTheGrid(double x, double dx, double dy)
        {
            // the grid's upper row (y 260000) and its north-east corner are inside the grid
            double[] lam = gs.GetLamBelXYZ(new double[] { x, 260000, 12 }, 0);
            Assert.Equal(new[] { dx, dy, 1 }, Round(lam, 4));
        }

        [Theory]
        [InlineData(-1, 100 - 43.5)]
        [InlineData(1, 100 + 43.5)]
        [InlineData(0, 43.5)]
        public void BelgianGeoidHeight(int fixit, double h)
        {
            // With N = 43.5 at this point, fixit -1 puts h - N in [2], fixit 1 puts h + N, and
            // fixit 0 puts N alone.
            double[] bel = gs.GetBelgiumH(new[] { 4.35, 50.85, 100 }, fixit);
            Assert.Equal(h, bel[2], 4);
        }

        [Fact]
        public void Lat2018GivesTheSouthWestNode()
        {
            double[] lat = gs.GetLAT2018GES(new[] { 4.3, 52.2, 0 });
            // The comparison is exact, with no rounding. The first three values keep [1] - [2] =
            // [0]: 42.2114 - 43.2114 = -1. The flag 1 comes last.
            Assert.Equal(new[] { -1.0, 42.2114, 43.2114, 1 }, lat);
        }

        [Fact]
        public void WmmModelForADateAndItsCoefficients()
        {
            // A 2022 date selects the model file ending WMM2020.xml, with name and epoch in [1]
            // and [2]. A 2031 date gets an "<error>" string in [0] instead of an exception.
            string[] info = gs.GetWMMInfo(new DateTime(2022, 6, 1));
            Assert.EndsWith("WMM2020.xml", info[0]);
            Assert.Equal("WMM2020", info[1]);
            Assert.Equal("2020", info[2]);
            Assert.StartsWith("<error>", gs.GetWMMInfo(new DateTime(2031, 1, 1))[0]);

            // g, h, gdot, hdot of 91 terms each, index n(n+1)/2+m
            double[] cof = gs.GetWMMCOF(info[0]);
            // 364 = 4 × 91, and 91 = 13·14/2 terms. Worked indices: h(1,1) is at 91 + 1 + 1 = 93,
            // and hdot(4,4) is at 273 + 10 + 4 = 287.
            Assert.Equal(364, cof.Length);
            Assert.Equal(-29404.5, cof[1]);      // g(1,0)
            Assert.Equal(4652.9, cof[91 + 2]);   // h(1,1)
            Assert.Equal(6.7, cof[182 + 1]);     // gdot(1,0)
            Assert.Equal(-5.6, cof[273 + 14]);   // hdot(4,4)
        }

        [Theory]
        [InlineData("ETRF2000", 0.0002, 0.0001, -0.0006)]
        [InlineData("ETRF2014", 0.0003, -0.0001, -0.0004)]
        [InlineData("ITRF2014", -0.0145, 0.0168, 0.0093)]
        public void NearestEurefStationVelocity(string frame, double vx, double vy, double vz)
        {
            // The frame goes in as the <frame> element of an XML string. The first three result
            // values are the same for every frame; only the last three change with it.
            double[] st = gs.GetNearestEurefStationVelocity(new[] { 4.5, 52.0, 0 }, "<x><frame>" + frame + "</frame></x>");
            Assert.Equal(new[] { 51.986, 4.3876, 7.8518, vx, vy, vz }, Round(st, 4));
        }

        [Fact]
        public void EGM96UndulationAndItsFourNeighbours()
        {
            // the shipped stand-in (EGM96 to degree 4, less the normal field's even zonals to degree 10), summed by hand:
            // N = GM/(g r) sum (a/r)^n Pnm (dCnm cos ml + Snm sin ml) - 0.53
            double[] n = gs.GetEGM96Coef(new[] { 4.89, 52.37, 0 });
            Assert.Equal(new[] { 57.1768, 57.1775, 57.1760, 57.1771, 57.1764 }, Round(n, 4));
            // GetEGM96Coef answered above without any LoadGrid call, whereas GetEGM96GL is called
            // after LoadGrid("EGM96") succeeds.
            Assert.True(gs.LoadGrid("EGM96"));
            Assert.Equal(10.0196, gs.GetEGM96GL(new double[] { 0, 0, 0 })[0], 4);
        }

        [Fact]
        public void PointOutsideAGridGivesTheOutsideFlag()
        {
            // Outside a grid, GetRDXY sets [2] to 0 and GetNLGeo2004 and GetRD18NAP_var1 give
            // [NaN, 0]. GetRD18XY_var1 returns the input unchanged plus flag 0, GetLAT2018GES
            // gives three NaNs plus 0, and GetBelgiumH puts NaN in [2].
            Assert.Equal(0, gs.GetRDXY(new double[] { 400000, 455000, 0 }, false)[2]);
            Assert.Equal(new[] { double.NaN, 0 }, gs.GetNLGeo2004(new[] { 3.1, 52.0, 0 }));
            Assert.Equal(0, gs.GetNZ97Geo(new[] { 9.0, 52.0, 0 })[3]);
            Assert.Equal(new[] { 9.0, 52.0, 0, 0 }, gs.GetRD18XY_var1(new[] { 9.0, 52.0, 0 }, true, true));
            Assert.Equal(new[] { double.NaN, 0 }, gs.GetRD18NAP_var1(new[] { 9.0, 52.0, 0 }));
            Assert.Equal(new[] { double.NaN, double.NaN, double.NaN, 0 }, gs.GetLAT2018GES(new[] { 2.2, 52.0, 0 }));
            Assert.True(double.IsNaN(gs.GetBelgiumH(new[] { 5.0, 50.85, 100 }, 0)[2]));
        }

        /// <summary>
        /// Rounds every element so that whole arrays compare exactly. Math.Round defaults to
        /// rounding exact midpoints to even.
        /// </summary>
        private static double[] Round(double[] values, int digits)
        {
            return Array.ConvertAll(values, v => Math.Round(v, digits));
        }
    }
}
