using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Xunit;

namespace ZenveRix.Tests
{
    public class FontAndSectorTests
    {
        [Fact]
        public void ShippedFontGivesDigitStrokesScaledAndPlaced()
        {
            VFont font = new VFont(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "symbols.shp"));

            double width;
            // '1' in the 6-unit cell: flag (1,5)-(2,6), stem (2,6)-(2,0), base (1,0)-(3,0); pen ends at x 6.
            List<UV> lines = font.GetSymbolLines('1', 3.0, new UV(10, 20), out width);

            double[,] expected = { { 10.5, 22.5 }, { 11, 23 }, { 11, 23 }, { 11, 20 }, { 10.5, 20 }, { 11.5, 20 } };
            Assert.Equal(expected.GetLength(0), lines.Count);
            for (int i = 0; i < lines.Count; i++)
            {
                Assert.Equal(expected[i, 0], lines[i].U, 9);
                Assert.Equal(expected[i, 1], lines[i].V, 9);
            }
            Assert.Equal(3.0, width, 9);
        }

        [Fact]
        public void OctantArcsTurnTheirWayCoverTheirSpanAndEndOnTheStopAngle()
        {
            VFont font = LoadFont(
                "*65,6,cw\n2,8,(1,0),1,10,(1,-002),0\n" +
                "*66,6,three\n2,8,(1,0),1,10,(1,003),0\n" +
                "*67,6,circle\n2,8,(1,0),1,10,(1,000),0\n");
            double width;

            // Clockwise two octants about (0,0) from 0 degrees stay below the X axis and end at (0,-1).
            List<UV> cw = font.GetSymbolLines('A', 8.0, new UV(0, 0), out width);
            Assert.All(cw, p => Assert.True(p.V < 1e-9));
            AssertPoint(0, -1, cw[cw.Count - 1]);

            // Three octants stop at 135 degrees, with no stroke past it, and the pen stays there.
            List<UV> three = font.GetSymbolLines('B', 8.0, new UV(0, 0), out width);
            Assert.All(three, p => Assert.True(Math.Atan2(p.V, p.U) < 0.75 * Math.PI + 1e-9));
            AssertPoint(Math.Cos(0.75 * Math.PI), Math.Sin(0.75 * Math.PI), three[three.Count - 1]);
            Assert.Equal(Math.Cos(0.75 * Math.PI), width, 9);

            // Span 0 is the full circle: it passes (-1,0) and closes at (1,0).
            List<UV> circle = font.GetSymbolLines('C', 8.0, new UV(0, 0), out width);
            Assert.Contains(circle, p => Math.Abs(p.U + 1) < 1e-9 && Math.Abs(p.V) < 1e-9);
            AssertPoint(1, 0, circle[circle.Count - 1]);
        }

        [Fact]
        public void BulgeArcIsScaledOnceAndScaleCodesEndWithTheirSymbol()
        {
            VFont font = LoadFont(
                "*65,6,bulge\n1,4,2,12,(2,0,127),0\n" +
                "*66,4,dash\n1,8,(1,0),0\n");
            double width;

            // Doubled, the half circle runs from (0,0) to (4,0): every point lies 2 from (2,0).
            List<UV> bulge = font.GetSymbolLines('A', 8.0, new UV(0, 0), out width);
            Assert.All(bulge, p => Assert.Equal(2.0, Math.Sqrt((p.U - 2) * (p.U - 2) + p.V * p.V), 9));

            // The scale set in 'A' is not carried into 'B'.
            List<UV> dash = font.GetSymbolLines('B', 8.0, new UV(0, 0), out width);
            AssertPoint(0, 0, dash[0]);
            AssertPoint(1, 0, dash[1]);
        }

        [Fact]
        public async Task LoaderReadsHexCodesSkipsUnknownSubshapesAndStopsAtTheEndOfTheFile()
        {
            Task<VFont> load = Task.Run(() => LoadFont(
                "*65,5,hex\n1,7,66,0A0,0\n" +
                "*66,6,split\n2,08,(1,0),1,8,(0,1),\n0"));
            // The load must stop at the end of the file.
            Assert.Same(load, await Task.WhenAny(load, Task.Delay(TimeSpan.FromSeconds(10))));
            VFont font = await load;
            double width;

            // 7,66 names a symbol not read yet and draws nothing; 0A0 goes 10 (hex A) along +X.
            List<UV> hex = font.GetSymbolLines('A', 8.0, new UV(0, 0), out width);
            Assert.Equal(2, hex.Count);
            AssertPoint(10, 0, hex[1]);

            // 08 is code 8, a move with the pen up; the end code stands alone on the last line.
            List<UV> split = font.GetSymbolLines('B', 8.0, new UV(0, 0), out width);
            Assert.Equal(2, split.Count);
            AssertPoint(1, 0, split[0]);
            AssertPoint(1, 1, split[1]);
        }

        // The symbol 'I' is 8 high and the tallest, so a size of 8 gives the font's own units.
        private static VFont LoadFont(string symbols)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "*0,4,test\n6,0,0,0\n*73,3,ruler\n1,8,(0,8),0\n" + symbols);
            return new VFont(path);
        }

        private static void AssertPoint(double u, double v, UV point)
        {
            Assert.Equal(u, point.U, 9);
            Assert.Equal(v, point.V, 9);
        }

        [Fact]
        public void SectorKeepsArcPointEachHalfHourAndReportsLengthWhenEnded()
        {
            DateTime start = new DateTime(2020, 4, 22, 9, 0, 0);
            Sector sector = new Sector(start, new XYZ(0, 0, 0), SectorType.Sun);
            for (int i = 1; i <= 90; i++)
                sector.Add(new XYZ(i, 0, 0), 60);
            // First point plus one every 30 minutes: minutes 30, 60, 90.
            Assert.Equal(4, sector.sectorArc.Count);
            Assert.Equal(60.0, sector.sectorArc[2].X);

            XYZ last = new XYZ(91, 0, 0);
            sector.End(start.AddMinutes(91), last);
            Assert.Equal(5, sector.sectorArc.Count);
            Assert.Same(last, sector.sectorArc[4]);
            Assert.Equal(TimeSpan.FromMinutes(91), sector.GetLength());
        }
    }
}
