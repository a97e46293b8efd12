using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CydaZo;
using Xunit;
using R = CydaZo.Routines.Routines;

// The designs work on GlobalVar, so tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CydaZo.Tests
{
    public class ReinforcedDesignTests
    {
        private const string NcmaFos = @"""Sliding"": 1.5";
        private const string LrfdFos = @"""Pullout"": 1.0, ""ConnPeak"": 1.0, ""SlidingRein"": 1.0";

        private const string Wall = @"{
  ""DesignMethod"": ""METHOD"",
  ""Gravity"": false,
  ""WallStructure"": {
    ""BlkVendor"": ""Stonecrest Units"",
    ""GridVendor"": ""Gridline Geo"",
    ""Geom"": { ""Ht"": 3.0, ""Embed"": 0.15, ""LiveLoad"": 5.0, ""LiveOffset"": 0.5, ""LiveWidth"": 3.0, ""LpThickness"": 0.15 },
    ""IntSoil"": { ""Phi"": 0.5934, ""Gamma"": 20.0 },
    ""ExtSoil"": { ""Phi"": 0.5236, ""Gamma"": 19.0 },
    ""FndSoil"": { ""Phi"": 0.5236, ""Gamma"": 19.0 },
    ""LevelingPadSoil"": { ""Phi"": 0.6981, ""Gamma"": 20.0 },
    ""FactorsOfSafety"": { FOS }
  }
}";

        /// <summary>
        /// Opens a 3 m wall through the main window, takes the vendor's F00 face unit and B00 base
        /// unit from the catalogue as the block panel would, and lays the courses out as the SRW
        /// system's SystemLayout does: from the top down, x on the batter, a base unit at the bottom.
        /// </summary>
        private static Section OpenWall(string method, string fos)
        {
            string file = Path.Combine(Path.GetTempPath(), "cydazo-reinforced-" + method + ".json");
            File.WriteAllText(file, Wall.Replace("METHOD", method).Replace("FOS", fos));
            Section section = Open(file);
            WallBlocks face = GlobalVar.BlocksAvailable.Find(b => b.Blktype == "F00");
            WallBlocks bottom = GlobalVar.BlocksAvailable.Find(b => b.Blktype == "B00");
            WallStructure ws = section.WallStructure;
            int courses = (int)Math.Round(ws.Geometry.Ht / face.Height_M);
            for (int i = 0; i < courses; i++)
            {
                Row row = new Row();
                row.Blocks.Add(new WallBlocks(i == courses - 1 ? bottom : face));
                float y = (float)((courses - 1 - i) * face.Height_M);
                row.Blocks[0].BlockOrigin = new PointF((float)(y * Math.Tan(ws.Geometry.Batter)), y);
                row.CopyBlock(row.Blocks[0]);
                row.Density_M = row.Blocks[0].Concrete_Density;
                ws.WallRows.Add(row);
            }
            ws.Geometry.DesignHt = ws.Geometry.Ht;
            return section;
        }

        private static Section Open(string file)
        {
            Section section;
            using (MainForm form = new MainForm(file))
                section = form.Section;
            GlobalVar.BlocksAvailable = GlobalVar.AllBlocksAvailable.FindAll(b => b.Vendor == GlobalVar.BlockVendor);
            GlobalVar.FaceBlocks = GlobalVar.BlocksAvailable.FindAll(b => b.Blktype == "F00");
            GlobalVar.CapBlocks = new List<WallBlocks>();
            GlobalVar.FaceBlockHeight = GlobalVar.FaceBlocks[0].Height_M;
            GlobalVar.FaceBlockWidth = GlobalVar.FaceBlocks[0].Depth_M;
            return section;
        }

        /// <summary>
        /// The system's reinforced path: the gravity check of the laid-out wall, the reinforced
        /// design of the section's method with a new calculation, then FinishLayout.
        /// </summary>
        private static ReinforcedDesign Design(Section section)
        {
            new GravityDesign(section).Calculate(TCalcMode.cmNewCalc);
            ReinforcedDesign design = section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed
                ? (ReinforcedDesign)new ReinDesignNCMA09(section) : new ReinDesignAASHTOLRFD2012(section);
            WallStructure ws = section.WallStructure;
            ws.CalcMode = TCalcMode.cmNewCalc;
            design.Calculate(TCalcMode.cmNewCalc, ws.Reinforcing);
            design.FinishLayout();
            return design;
        }

        private static void Recalculate(ReinforcedDesign design)
        {
            WallStructure ws = design.Section.WallStructure;
            ws.CalcMode = TCalcMode.cmReCalc;
            ws.Geometry.DesignHt = ws.Geometry.Ht;
            design.Calculate(TCalcMode.cmReCalc, ws.Reinforcing);
            design.FinishLayout();
        }

        [Theory]
        [InlineData("NCMA_09_3rd_Ed", NcmaFos)]
        [InlineData("AASHTO_LRFD_2012", LrfdFos)]
        public void NewCalculationLaysOutLayersThatMeetTheirMinimums(string method, string fos)
        {
            Section section = OpenWall(method, fos);
            ReinforcedDesign design = Design(section);
            WallStructure ws = section.WallStructure;
            FactorsOfSafety min = ws.IFoS;

            Assert.False(GlobalVar.Gravity);
            Assert.Equal((TDesignMethod)Enum.Parse(typeof(TDesignMethod), method), section.DesignMethod);
            Assert.InRange(ws.Reinforcing.Count, 4, 8);
            Assert.InRange(ws.Reinforcing[0].Origin.Y, 2.0, 2.8);
            Assert.InRange(ws.Reinforcing.Last().Origin.Y, 0.0, 0.4);
            for (int i = 0; i < ws.Reinforcing.Count; i++)
            {
                Reinforcing layer = ws.Reinforcing[i];
                if (i > 0)
                    Assert.InRange(ws.Reinforcing[i - 1].Origin.Y - layer.Origin.Y, 0.19, ws.Geometry.MaxGridSpacing);
                Assert.True(layer.Lngth >= ws.Geometry.MinLh * ws.Geometry.Ht, "length of layer " + i);
                Assert.True(layer.OFoS.Uncertainty >= min.Uncertainty, "tension of layer " + i);
                Assert.True(layer.OFoS.Pullout >= min.Pullout, "pullout of layer " + i);
                Assert.True(layer.OFoS.ConnPeak >= min.ConnPeak, "connection of layer " + i);
                Assert.True(layer.OFoS.SlidingRein >= min.SlidingRein, "sliding of layer " + i);
            }
            // A stronger grid takes over where the weakest one is overstressed.
            Assert.Equal("GG-20", ws.Reinforcing[0].Name);
            Assert.NotEqual("GG-20", ws.Reinforcing.Last().Name);
            Assert.Equal(ws.Reinforcing.Min(r => r.OFoS.Pullout), ws.OFoS.Pullout);
            Assert.Equal(ws.Reinforcing.Sum(r => r.Pullout), ws.TotalPullout, 6);

            // A recalculation keeps the layout: the top layer made too short fails pullout alone.
            int count = ws.Reinforcing.Count;
            ws.Reinforcing[0].Lngth = 0.6;
            Recalculate(design);
            Assert.Equal(count, ws.Reinforcing.Count);
            Assert.Equal(0.6, ws.Reinforcing[0].Lngth, 6);
            Assert.True(ws.Reinforcing[0].OFoS.Pullout < min.Pullout);
            Assert.Equal(ws.Reinforcing[0].OFoS.Pullout, ws.OFoS.Pullout);
            Assert.All(ws.Reinforcing.Skip(1), r => Assert.True(r.OFoS.Pullout >= min.Pullout));
        }

        [Fact]
        public void OpeningAWallGivesTheGridVendorsGridsWithRankAndRecords()
        {
            Section section = OpenWall("NCMA_09_3rd_Ed", NcmaFos);
            Assert.Equal(new[] { "GG-20", "GG-35", "GG-55" }, GlobalVar.GridsAvailable.Select(g => g.Name).OrderBy(n => n));
            Assert.Equal(TReinTypes.rfprimary, GlobalVar.GridsAvailable.Find(g => g.Name == "GG-55").Reintype);
            Assert.Equal(TReinTypes.rfthird, GlobalVar.GridsAvailable.Find(g => g.Name == "GG-20").Reintype);
            Assert.All(GlobalVar.GridsAvailable, g => Assert.Equal(g.Name, g.ConnRec.Grid));
            Assert.All(GlobalVar.GridsAvailable, g => Assert.Equal(g.Name, g.ShearRec.Grid));
        }

        [Fact]
        public void SavedLayersReopenWithTheirRecordsAndRecalculateAlike()
        {
            Section section = OpenWall("NCMA_09_3rd_Ed", NcmaFos);
            Design(section);
            Recalculate((ReinforcedDesign)section.Design);
            double[] pullout = section.WallStructure.Reinforcing.Select(r => r.OFoS.Pullout).ToArray();
            string file = Path.Combine(Path.GetTempPath(), "cydazo-reinforced-saved.json");
            cSaveItems items = new cSaveItems();
            section.SaveObjectData(items);
            items.Save(file);

            Section reopened = Open(file);
            Assert.Equal("GG-55", reopened.PrimaryGrid);
            Assert.All(reopened.WallStructure.Reinforcing, r => Assert.NotNull(r.ConnRec));
            Recalculate(new ReinDesignNCMA09(reopened));
            Assert.Equal(pullout, reopened.WallStructure.Reinforcing.Select(r => r.OFoS.Pullout).ToArray(), new Close());
        }

        [Fact]
        public void ConnectionCapacityFollowsTheBilinearEnvelopeUpToItsLastNormalLoad()
        {
            Section section = OpenWall("AASHTO_LRFD_2012", LrfdFos);
            ReinforcedDesign design = Design(section);
            WallStructure ws = section.WallStructure;
            design.Idx = ws.Reinforcing.FindIndex(r => r.Name == "GG-55");
            ConnectionRec c = ws.Reinforcing[design.Idx].ConnRec;
            double peak = ws.IFoS.ConnPeak = 1.25;
            Assert.Equal((20 * Math.Tan(c.PeakSlope1) + c.PeakIntercept1_M) / peak, design.GetConnection(20), 6);
            Assert.Equal((40 * Math.Tan(c.PeakSlope2) + c.PeakIntercept2_M) / peak, design.GetConnection(40), 6);
            Assert.Equal(design.GetConnection(c.MaxNormal_M), design.GetConnection(c.MaxNormal_M + 20), 6);
        }

        [Fact]
        public void AnUnstableTopMovesTheTopLayerUpACourseAtATime()
        {
            Section section = OpenWall("NCMA_09_3rd_Ed", NcmaFos);
            ReinforcedDesign design = Design(section);
            WallStructure ws = section.WallStructure;
            // Without its two top layers the top 1.6 m above the layer at 1.4 m overturns.
            ws.Reinforcing.RemoveRange(0, 2);

            R.CheckTopOfWall(section, ws);
            Assert.InRange(ws.Reinforcing[0].Origin.Y, 1.5, 2.4);
            Assert.True(ws.WallRows.Exists(r => R.EQ(r.BlockOrigin.Y, ws.Reinforcing[0].Origin.Y)));
            Assert.True(ws.OFoS.Overturning >= ws.IFoS.Gr_Overturning_Internal);
            Assert.False(GlobalVar.CheckTopOfWall || ws.TopDesignCheck);
        }

        [Fact]
        public void ABaseShortOfMinLhFailsTheBaseToHeightCheck()
        {
            WallStructure ws = OpenWall("NCMA_09_3rd_Ed", NcmaFos).WallStructure;
            GlobalVar.Preferences.MinLh = 0.15;
            Assert.True(R.CheckBaseToHeight(ws));
            GlobalVar.Preferences.MinLh = 0.25;
            Assert.False(R.CheckBaseToHeight(ws));
            GlobalVar.Preferences.MinLh = 0;
        }

        private class Close : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-6 * Math.Max(1, Math.Abs(a));
            public int GetHashCode(double a) => 0;
        }
    }
}
