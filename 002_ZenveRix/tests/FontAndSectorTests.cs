using System;
using System.Collections.Generic;
using System.IO;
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
