/*
 * Drives reinforced-wall design end to end through the main window and checks the results.
 * Designed fills a JSON wall template with a method, safety factors, height, seismic acceleration
 * and slope, writes it to a temp file, opens it in MainForm, clicks two block check boxes and
 * designs the wall. The tests then read the WallStructure and design objects for layer counts,
 * spacing, per-layer factors of safety and grid choice, and for whether Recalculate reproduces or
 * rechecks a layout. Several tests change shared GlobalVar settings or the wall directly and call
 * single steps such as CalcBending, CalcSeismicExt or CheckTopOfWall. Factors lists the global and
 * per-layer factors in a fixed order, so two runs can be compared element by element with the
 * tolerance in Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CydaZo;
using Xunit;
using R = CydaZo.Routines.Routines;

namespace CydaZo.Tests
{
    public class ReinforcedDesignTests
    {
        /// <summary>
        /// This text goes inside the template's FactorsOfSafety object, so only the keys it lists
        /// are set in the wall file.
        /// </summary>
        private const string NcmaFos = @"""Sliding"": 1.5";
        /// <summary>
        /// Sets pullout, peak connection and reinforced sliding minimums to 1.0 for the LRFD cases.
        /// </summary>
        private const string LrfdFos = @"""Pullout"": 1.0, ""ConnPeak"": 1.0, ""SlidingRein"": 1.0";

        /// <summary>
        /// METHOD, HEIGHT, SLOPE, FOS, ACC and SEISMIC are filled by case-sensitive string
        /// replacement in Designed. None of those upper-case words occurs anywhere else in the
        /// text, so only the placeholders change.
        /// </summary>
        private const string Wall = @"{
  ""DesignMethod"": ""METHOD"",
  ""Gravity"": false,
  ""WallStructure"": {
    ""BlkVendor"": ""Stonecrest Units"",
    ""GridVendor"": ""Gridline Geo"",
    ""Geom"": { ""Ht"": HEIGHT, ""Embed"": 0.15, ""LiveLoad"": 5.0, ""LiveOffset"": 0.5, ""LiveWidth"": 3.0, ""LpThickness"": 0.15, ""MaxGridSpacing"": 0.6, ""SlopeAngle"": SLOPE, ""SlopeLength"": 3.0 },
    ""IntSoil"": { ""Phi"": 0.5236, ""Gamma"": 19.0 },
    ""ExtSoil"": { ""Phi"": 0.5236, ""Gamma"": 19.0 },
    ""FndSoil"": { ""Phi"": 0.5236, ""Gamma"": 19.0 },
    ""LevelingPadSoil"": { ""Phi"": 0.6981, ""Gamma"": 20.0 },
    ""FactorsOfSafety"": { FOS },
    ""Seismic"": { ""Acc"": ACC, ""SeismicOn"": SEISMIC }
  }
}";

        /// <summary>
        /// Opens a wall file through the main window, ticks the SRW cap and face units as a user's
        /// clicks would, and presses Design.
        /// </summary>
        private static MainForm Designed(string method, string fos, double height, double acceleration, double slope = 0)
        {
            // The name depends only on the method, so runs with the same method reuse one temp
            // file, which is rewritten before each open.
            string file = Path.Combine(Path.GetTempPath(), "cydazo-reinforced-" + method + ".json");
            // SEISMIC follows from the acceleration: 0.2 writes "SeismicOn": true, and 0.0 writes
            // false, which leaves the ACC value unused.
            File.WriteAllText(file, Wall.Replace("METHOD", method).Replace("FOS", fos).Replace("HEIGHT", height.ToString())
                .Replace("ACC", acceleration.ToString()).Replace("SLOPE", slope.ToString()).Replace("SEISMIC", acceleration > 0 ? "true" : "false"));
            // Passing a path to the constructor opens that wall while the form is built.
            MainForm form = new MainForm(file);
            // CheckBox.OnClick is protected, so it is invoked by reflection to run the click
            // handling a user would trigger. The boxes are looked up by name in grpBlocks, so a
            // missing name makes Invoke fail.
            foreach (string name in new[] { "Cap unit 300", "Face unit 300" })
                typeof(CheckBox).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form.grpBlocks.Controls[name], new object[] { EventArgs.Empty });
            // The form is returned undisposed; each caller owns it and disposes of it with using.
            form.DesignWall();
            return form;
        }

        /// <summary>
        /// Six global values come first (static, then seismic), followed by four per layer. A wall
        /// with 5 layers gives 26 values, so walls with different layer counts give arrays of
        /// different lengths.
        /// </summary>
        private static double[] Factors(WallStructure ws) =>
            new[] { ws.OFoS.Sliding, ws.OFoS.Overturning, ws.OFoS.SlidingRein, ws.seisOFoS.Sliding, ws.seisOFoS.Overturning, ws.seisOFoS.SlidingRein }
                .Concat(ws.Reinforcing.SelectMany(r => new[] { r.OFoS.Uncertainty, r.OFoS.Pullout, r.OFoS.ConnPeak, r.OFoS.SlidingRein })).ToArray();

        /// <summary>
        /// Expects layers ordered from the top down, with Origin.Y falling. A gap of 0.19 or less,
        /// or a repeated or out-of-order layer, fails the check.
        /// </summary>
        private static void AssertSpacedWithin(WallStructure ws, double spacing)
        {
            // Each gap must lie between 0.19 and the spacing plus 1 mm. Layers at 2.4 and 1.8 with
            // a spacing of 0.6 give a gap of 0.6, which is within 0.601.
            for (int i = 1; i < ws.Reinforcing.Count; i++)
                Assert.InRange(ws.Reinforcing[i - 1].Origin.Y - ws.Reinforcing[i].Origin.Y, 0.19, spacing + 1e-3);
        }

        /// <summary>
        /// Cases: a static NCMA wall, a seismic LRFD wall 2.4 m high, a seismic NCMA wall and a
        /// static NCMA wall with a backslope.
        /// </summary>
        [Theory]
        [InlineData("NCMA_09_3rd_Ed", NcmaFos, 3.0, 0.0, 0.0)]
        [InlineData("AASHTO_LRFD_2012", LrfdFos, 2.4, 0.2, 0.0)]
        [InlineData("NCMA_09_3rd_Ed", NcmaFos, 3.0, 0.2, 0.0)]
        [InlineData("NCMA_09_3rd_Ed", NcmaFos, 3.0, 0.0, 0.314)]
        public void DesignLaysOutLayersWithinTheSpacingThatMeetTheirMinimums(string method, string fos, double height, double acceleration, double slope)
        {
            using (MainForm form = Designed(method, fos, height, acceleration, slope))
            {
                // Design can be pressed again.
                form.DesignWall();
                WallStructure ws = form.Section.WallStructure;
                // IFoS holds the required minimums and OFoS holds the computed factors compared
                // against them.
                FactorsOfSafety min = ws.IFoS;
                Assert.False(GlobalVar.Gravity);
                Assert.Equal(method, form.Section.DesignMethod.ToString());
                // A wall 3.0 or 2.4 m high must get between 4 and 8 layers.
                Assert.InRange(ws.Reinforcing.Count, 4, 8);
                // The maximum spacing comes from the design object, which must be a WallDesign for
                // the cast to succeed.
                AssertSpacedWithin(ws, ((WallDesign)form.Section.Design).WMaxSpacing);
                foreach (Reinforcing layer in ws.Reinforcing)
                {
                    Assert.True(layer.OFoS.Uncertainty >= min.Uncertainty, "tension at " + layer.Origin.Y);
                    Assert.True(layer.OFoS.Pullout >= min.Pullout, "pullout at " + layer.Origin.Y);
                    Assert.True(layer.OFoS.ConnPeak >= min.ConnPeak, "connection at " + layer.Origin.Y);
                    // Each layer may be at most twice the wall height long, for example 6.0 m on
                    // the 3.0 m wall.
                    Assert.True(layer.Lngth <= 2 * height, "length at " + layer.Origin.Y);
                }
                Assert.True(ws.OFoS.Sliding >= min.Sliding, "external sliding " + ws.OFoS.Sliding);
                // A stronger grid takes over where the weakest one is overstressed.
                Assert.Equal("GG-20", ws.Reinforcing[0].Name);
                Assert.NotEqual("GG-20", ws.Reinforcing.Last().Name);
                if (acceleration > 0)
                {
                    // The seismic sliding is computed and checked; the wall file
                    // without seismic minimums takes the seismic defaults, and the results box
                    // shows no seismic grid factor that nothing computes.
                    Assert.InRange(ws.seisOFoS.Sliding, 1.0, 100);
                    // The template has no seismic minimums, so the required seismic sliding must
                    // equal the Sliding of a FactorsOfSafety built with true.
                    Assert.Equal(new FactorsOfSafety(true).Sliding, ws.seisIFoS.Sliding);
                    Assert.Contains("seismic sliding", form.txtResults.Text);
                    Assert.DoesNotContain("seismic grid", form.txtResults.Text);
                    Assert.DoesNotContain("FAILS", form.txtResults.Text);
                }

                // Recalculate rechecks the designed wall to the same factors.
                double[] designed = Factors(ws);
                form.Recalculate();
                ws = form.Section.WallStructure;
                // Close compares element by element with a relative tolerance, so rounding
                // differences between the two calculation paths pass.
                Assert.Equal(designed, Factors(ws), new Close());

                // A recalculation keeps the layout: the top layer made too short fails pullout alone.
                int count = ws.Reinforcing.Count;
                // Shortening only the top layer to 0.6 m should lower that layer's pullout factor
                // while Recalculate keeps the same number of layers.
                ws.Reinforcing[0].Lngth = 0.6;
                form.Recalculate();
                ws = form.Section.WallStructure;
                Assert.Equal(count, ws.Reinforcing.Count);
                Assert.True(ws.Reinforcing[0].OFoS.Pullout < ws.Reinforcing[1].OFoS.Pullout);
                // The wall's reported pullout factor equals the top layer's value, which is the
                // lowest after the shortening.
                Assert.Equal(ws.Reinforcing[0].OFoS.Pullout, ws.OFoS.Pullout);
            }
        }

        [Fact]
        public void OpeningAWallGivesTheGridVendorsGridsWithRankAndRecords()
        {
            // Opening the example file fills GlobalVar.GridsAvailable as a side effect. The form
            // is disposed at once because only that global state is checked.
            using (new MainForm(WallFileTests.Example("velnonor-reinforced.json")))
            {
                // The names are sorted so the check does not depend on the order in which the
                // grids were loaded.
                Assert.Equal(new[] { "GG-20", "GG-35", "GG-55" }, GlobalVar.GridsAvailable.Select(g => g.Name).OrderBy(n => n));
                Assert.Equal(TReinTypes.rfprimary, GlobalVar.GridsAvailable.Find(g => g.Name == "GG-55").Reintype);
                Assert.Equal(TReinTypes.rfthird, GlobalVar.GridsAvailable.Find(g => g.Name == "GG-20").Reintype);
                // Each grid's connection and shear records must be keyed to that grid's own name.
                Assert.All(GlobalVar.GridsAvailable, g => Assert.Equal(g.Name, g.ConnRec.Grid));
                Assert.All(GlobalVar.GridsAvailable, g => Assert.Equal(g.Name, g.ShearRec.Grid));
            }
        }

        [Fact]
        public void SavedLayersReopenWithTheirRecordsAndRecalculateAlike()
        {
            string file = Path.Combine(Path.GetTempPath(), "cydazo-reinforced-saved.json");
            double[] pullout;
            using (MainForm form = Designed("NCMA_09_3rd_Ed", NcmaFos, 3.0, 0.0))
            {
                // Recalculating before capturing the pullout factors means the reopened wall,
                // which is also recalculated, is compared after the same step.
                form.Recalculate();
                pullout = form.Section.WallStructure.Reinforcing.Select(r => r.OFoS.Pullout).ToArray();
                // The file is saved before the eccentricity minimum is changed below, so the file
                // keeps the original minimum.
                form.SaveFile(file);
                // The eccentricity check holds e / L to the wall's limit.
                ReinforcedDesign design = (ReinforcedDesign)form.Section.Design;
                Assert.True(design.CalcEccentricity());
                // A limit of 0.01 on e / L is small enough that the designed wall fails the check.
                design.WallStructure.IFoS.Eccentricity = 0.01;
                Assert.False(design.CalcEccentricity());
            }
            using (MainForm form = new MainForm(file))
            {
                // The primary grid name is expected to come back from the saved file.
                Assert.Equal("GG-55", form.Section.PrimaryGrid);
                Assert.All(form.Section.WallStructure.Reinforcing, r => Assert.NotNull(r.ConnRec));
                form.Recalculate();
                // Matching pullout factors show that the reopened layers carry the same lengths,
                // positions and records into the calculation.
                Assert.Equal(pullout, form.Section.WallStructure.Reinforcing.Select(r => r.OFoS.Pullout).ToArray(), new Close());
            }
        }

        [Fact]
        public void ConnectionCapacityFollowsTheBilinearEnvelopeUpToItsLastNormalLoad()
        {
            using (MainForm form = Designed("AASHTO_LRFD_2012", LrfdFos, 2.4, 0.2))
            {
                ReinforcedDesign design = (ReinforcedDesign)form.Section.Design;
                WallStructure ws = design.WallStructure;
                // GetConnection uses the layer at design.Idx, so that index is set to the layer
                // with the named grid before any capacity is asked for.
                design.Idx = ws.Reinforcing.FindIndex(r => r.Name == "GG-55");
                ConnectionRec c = ws.Reinforcing[design.Idx].ConnRec;
                // The chained assignment sets the required peak connection factor to 1.25 and
                // keeps the same value as the divisor for the expected capacities.
                double peak = ws.IFoS.ConnPeak = 1.25;
                // At a normal load of 20 the expected capacity is (20·tan(PeakSlope1) +
                // PeakIntercept1_M) / 1.25, which is the first line of the envelope. At 40 the
                // second line applies.
                Assert.Equal((20 * Math.Tan(c.PeakSlope1) + c.PeakIntercept1_M) / peak, design.GetConnection(20), 6);
                Assert.Equal((40 * Math.Tan(c.PeakSlope2) + c.PeakIntercept2_M) / peak, design.GetConnection(40), 6);
                // Above MaxNormal_M the capacity stays at its value at MaxNormal_M, so adding 20
                // changes nothing.
                Assert.Equal(design.GetConnection(c.MaxNormal_M), design.GetConnection(c.MaxNormal_M + 20), 6);
            }
        }

        [Fact]
        public void AnUnstableTopGetsLayersACourseAboveWithinTheSpacing()
        {
            using (MainForm form = Designed("NCMA_09_3rd_Ed", NcmaFos, 3.0, 0.0))
            {
                WallStructure ws = form.Section.WallStructure;
                // Without its two top layers the top 1.6 m above the layer at 1.4 m overturns.
                ws.Reinforcing.RemoveRange(0, 2);
                float[] below = ws.Reinforcing.Select(r => r.Origin.Y).ToArray();

                // CheckTopOfWall adds new layers to the front of the list. The checks below
                // require the new top layer to lie between 1.5 and 2.41, and the old layers to
                // stay at the end in their order.
                R.CheckTopOfWall(form.Section, ws);
                Assert.InRange(ws.Reinforcing[0].Origin.Y, 1.5, 2.41);
                // Skip(count − below.Length) picks the old layers from the end of the list, and
                // their heights must be unchanged.
                Assert.Equal(below, ws.Reinforcing.Skip(ws.Reinforcing.Count - below.Length).Select(r => r.Origin.Y));
                AssertSpacedWithin(ws, ((WallDesign)form.Section.Design).WMaxSpacing);
                // Each layer must sit at the base of a block row, with heights compared through
                // R.EQ.
                Assert.All(ws.Reinforcing, r => Assert.True(ws.WallRows.Exists(row => R.EQ(row.BlockOrigin.Y, r.Origin.Y))));
                Assert.True(ws.OFoS.Overturning >= ws.IFoS.Gr_Overturning_Internal);
                // Both the global and the per-wall top-check flags must be cleared after the
                // check.
                Assert.False(GlobalVar.CheckTopOfWall || ws.TopDesignCheck);
            }
        }

        [Fact]
        public void ASlopedLrfdWallWeighsItsSurchargesAndSoilInTheReinforcedZone()
        {
            using (MainForm form = Designed("AASHTO_LRFD_2020", LrfdFos, 3.0, 0.0, 0.314))
            {
                WallStructure ws = form.Section.WallStructure;
                // The wall is listed once, and the uniform thrust acts where the earth thrust does.
                Assert.Single(form.Section.WallStructures);
                Assert.Equal(ws.ResultData.LenXC[9], ws.ResultData.LenXC[19], 6);
                // On a vertical face each live load weighs its load over its width in the zone.
                Assert.Equal(5 * (ws.ResultData.FreinLength - 0.5), ws.ResultData.Weight[7], 5);
                // A second live load of 4 at offset 1 should likewise add 4·(FreinLength − 1),
                // stored at index 11.
                ws.Geometry.LiveLoad2 = 4;
                ws.Geometry.LiveLoad2Offset = 1;
                ws.Geometry.LiveLoad2Width = 3;
                form.Recalculate();
                ws = form.Section.WallStructure;
                Assert.Equal(4 * (ws.ResultData.FreinLength - 1), ws.ResultData.Weight[11], 5);
                // Water below the base leaves the reinforced soil as heavy as in the dry wall.
                ws.Geometry.Batter = 0.2;
                form.Recalculate();
                double dry = form.Section.WallStructure.ResultData.Weight[2];
                form.Section.WallStructure.Geometry.Water = true;
                // The water level is set 0.5 below the base, so the reinforced soil should keep
                // its dry weight.
                form.Section.WallStructure.Geometry.ElevFront = -0.5;
                form.Recalculate();
                Assert.Equal(dry, form.Section.WallStructure.ResultData.Weight[2], 6);
            }
        }

        [Fact]
        public void ABaseShortOfMinLhFailsTheBaseToHeightCheck()
        {
            // 15 rows of 0.2 m give a wall 3.0 m high on a base 0.6 m deep, a ratio of 0.2. That
            // ratio passes a minimum of 0.15 and fails one of 0.25.
            WallStructure ws = TestWalls.GravityWall(15, 0.6).WallStructure;
            GlobalVar.Preferences.MinLh = 0.15;
            Assert.True(R.CheckBaseToHeight(ws));
            GlobalVar.Preferences.MinLh = 0.25;
            Assert.False(R.CheckBaseToHeight(ws));
            // MinLh is shared through GlobalVar, so it is reset for the tests that follow.
            GlobalVar.Preferences.MinLh = 0;
        }

        [Fact]
        public void AnAashtoWallTakesItsInternalPlaneFromTheInfill()
        {
            using (MainForm form = Designed("AASHTO_LRFD_2020", LrfdFos, 3.0, 0.0))
            {
                // Retained soil weaker than the infill: the internal plane stays at 45° + phi / 2 of the infill.
                form.Section.WallStructure.ExternalSoil.Phi = 0.45;
                form.Recalculate();
                WallStructure ws = form.Section.WallStructure;
                // The internal failure plane must use π/4 + phi/2 of the infill, the InternalSoil,
                // rather than the retained soil.
                Assert.Equal(ws.InternalEP.FindSlopeIntercept(ws, Math.PI / 4 + ws.InternalSoil.Phi / 2, true), ws.GeoPts.FPLinesInt);
            }
        }

        [Theory]
        [InlineData("NCMA_09_3rd_Ed", NcmaFos, 3.0)]
        [InlineData("AASHTO_LRFD_2012", LrfdFos, 2.4)]
        public void ATrialWedgeLayerTakesTheWedgesPulloutDemandInBothPasses(string method, string fos, double height)
        {
            using (MainForm form = Designed(method, fos, height, 0.2))
            {
                // Turning on the trial wedge and recalculating reruns both the static and the
                // seismic pass with the wedge method.
                form.Section.TrialWedge = true;
                form.Recalculate();
                WallStructure ws = form.Section.WallStructure;
                // With one live load and no dead load, the pullout demand is the wedge's earth
                // pressure alone, the seismic pass's the same before the band scaling.
                foreach (Reinforcing r in ws.Reinforcing)
                {
                    Assert.Equal(r.Tmax_Pa, r.Tmax_po, 6);
                    // The pullout demand must equal the seismic stress Srs_po times the layer's
                    // vertical section, divided by Rc.
                    Assert.Equal(r.Tmax_po, r.Srs_po * r.VertSection / r.Rc, 6);
                }
            }
        }

        [Fact]
        public void BendingAndSeismicSlidingTakeTheWeakestLayerAndSoil()
        {
            using (MainForm form = Designed("NCMA_09_3rd_Ed", NcmaFos, 3.0, 0.2))
            {
                // The NCMA case is cast to ReinforcedDesignLRFD, so the cast only succeeds if that
                // type is the NCMA wall's design object or one of its bases.
                ReinforcedDesignLRFD design = (ReinforcedDesignLRFD)form.Section.Design;
                WallStructure ws = design.WallStructure;
                List<Reinforcing> layers = ws.Reinforcing;
                // For k = 1 to the layer count, the wall keeps only its top k layers and the
                // bending ratio is recomputed, so upTo[k − 1] is the ratio for k layers.
                double[] upTo = Enumerable.Range(1, layers.Count).Select(k =>
                {
                    // Take and ToList copy the list, so the original layers list stays whole while
                    // ws.Reinforcing is replaced each time.
                    ws.Reinforcing = layers.Take(k).ToList();
                    design.CalcBending();
                    return ws.OFoS.Bending;
                }).ToArray();
                // The ratio with all layers equals the smallest of the partial ratios, so the
                // result follows the weakest layer.
                Assert.Equal(upTo.Min(), upTo.Last());
                // A layer at the base adds no bending ratio.
                ws.Reinforcing.Add(new Reinforcing(layers.Last()) { Origin = new System.Drawing.PointF(layers.Last().Origin.X, 0) });
                design.CalcBending();
                Assert.Equal(upTo.Last(), ws.OFoS.Bending);

                // Making the foundation phi larger than the infill phi means seismic sliding must
                // use tan of the infill phi, the weaker of the two.
                ws.FoundationSoil.Phi = ws.InternalSoil.Phi + 0.1;
                design.CalcSeismicExt();
                Assert.Equal(ws.ResultData.SumVs * Math.Tan(ws.InternalSoil.Phi) / ws.ResultData.SumForcesDrS, ws.seisOFoS.Sliding, 6);
            }
        }

        [Fact]
        public void AThirdGridStepsUpToThePrimaryWhenNoSecondaryIsSet()
        {
            using (MainForm form = Designed("NCMA_09_3rd_Ed", NcmaFos, 3.0, 0.0))
            {
                // Removing every secondary grid from the shared list leaves the design only third
                // and primary grids to choose from.
                GlobalVar.GridsAvailable.RemoveAll(g => g.Reintype == TReinTypes.rfsecondary);
                form.DesignWall();
                WallStructure ws = form.Section.WallStructure;
                Assert.All(ws.Reinforcing, r => Assert.Contains(r.Name, new[] { "GG-20", "GG-55" }));
                Assert.Equal("GG-55", ws.Reinforcing.Last().Name);
                // Even without a secondary grid, each layer must still meet the required tension
                // factor.
                Assert.All(ws.Reinforcing, r => Assert.True(r.OFoS.Uncertainty >= ws.IFoS.Uncertainty, "tension at " + r.Origin.Y));
            }
        }

        [Fact]
        public void WaterAboveTheFootingLoadsTheGridsAndLengthensThemForPullout()
        {
            // A pullout minimum of 8.0 is added to the NCMA factors, large enough that pullout
            // decides the layer lengths.
            using (MainForm form = Designed("NCMA_09_3rd_Ed", NcmaFos + @", ""Pullout"": 8.0", 3.0, 0.0))
            {
                Geometry g = form.Section.WallStructure.Geometry;
                // The water level of 1.0 is above the footing, and both water flags are set so the
                // grids take water pressure.
                g.Water = g.waterAboveFooting = true;
                g.ElevFront = 1.0;
                form.DesignWall();
                WallStructure ws = form.Section.WallStructure;
                foreach (Reinforcing r in ws.Reinforcing)
                {
                    // Each layer's pullout demand must include both water terms, and the first of
                    // them must be positive.
                    Assert.True(r.Tmax_po >= r.Tmax_Paw1 + r.Tmax_Paw3 && r.Tmax_Paw1 > 0, "water at " + r.Origin.Y);
                    // The pullout capacity, divided by Alpha, must reach the smaller of 8 times
                    // the demand and Ltds. With a demand of 2 and an Ltds of 12, the target is
                    // min(16, 12) = 12.
                    Assert.True(r.Pullout / r.Alpha >= Math.Min(ws.IFoS.Pullout * r.Tmax_po, r.Ltds) - 1e-6, "pullout at " + r.Origin.Y);
                }
            }
        }

        [Fact]
        public void ADeadLoadStripOnABackslopeLoadsTheBottomGridByItsWidth()
        {
            using (MainForm form = Designed("NCMA_09_3rd_Ed", NcmaFos, 3.0, 0.0, 0.314))
            {
                Geometry g = form.Section.WallStructure.Geometry;
                g.DeadLoad = 5.0;
                g.DeadOffset = g.DeadWidth = 0.5;
                // The equivalent slope takes the grid pressures without the trial wedge.
                GlobalVar.Preferences.UseEquivalentSlope = true;
                form.Recalculate();
                // Tmax_Pasdl of the bottom layer is the dead-load share to compare as the strip is
                // narrowed.
                double wide = form.Section.WallStructure.Reinforcing.Last().Tmax_Pasdl;
                // Halving the strip from 0.5 to 0.25 must lower that share to between 10% and 99%
                // of the wide value.
                form.Section.WallStructure.Geometry.DeadWidth = 0.25;
                form.Recalculate();
                GlobalVar.Preferences.UseEquivalentSlope = false;
                Assert.InRange(form.Section.WallStructure.Reinforcing.Last().Tmax_Pasdl, 0.1 * wide, 0.99 * wide);
            }
        }

        [Fact]
        public void SeismicDeadLoadPastHalfTheHeightAddsItsInertia()
        {
            using (MainForm form = Designed("AASHTO_LRFD_2012", LrfdFos, 2.4, 0.2))
            {
                WallStructure ws = form.Section.WallStructure;
                // A dead load of 10 starting 0.3 from the wall and 3.0 wide covers the region
                // counted in the check.
                ws.Geometry.DeadLoad = 10;
                ws.Geometry.DeadOffset = 0.3;
                ws.Geometry.DeadWidth = 3.0;
                form.Recalculate();
                ws = form.Section.WallStructure;
                // The inertia equals 10·(H/2 − 0.3)·fKhint. With a mechanical height of 2.4 that
                // is 10·0.9·fKhint = 9·fKhint.
                Assert.Equal(10 * (ws.GetMechanicalHt() / 2 - 0.3) * ws.Seismic.fKhint, ws.ExternalEP.FPidl, 6);
            }
        }

        /// <summary>
        /// Equal when the difference is under 1e-6 times the larger of 1 and |a|. For a = 1000 that
        /// allows 0.001, and for values below 1 it allows 1e-6.
        /// </summary>
        private class Close : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-6 * Math.Max(1, Math.Abs(a));
            /// <summary>
            /// The hash code is the same for every value, so any hashing comparison falls back to
            /// Equals and near-equal values are never split into different buckets.
            /// </summary>
            public int GetHashCode(double a) => 0;
        }
    }
}
