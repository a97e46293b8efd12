/*
 * Checks the gravity design classes against hand calculations. Walls come from
 * TestWalls.GravityWall, a design object runs Calculate with cmNewCalc, and the asserts read what
 * it leaves on the WallStructure: OFoS, seisOFoS, ExternalEP and ResultData. These are compared
 * with IFoS minimums or with formulas built here from Phi, Delta and Gamma. Some tests go through
 * MainForm instead, ticking units by reflection and then designing or recalculating as the form
 * does.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using CydaZo;
using Xunit;

namespace CydaZo.Tests
{
    public class GravityDesignTests
    {
        /// <summary>
        /// 30° and 20° in radians, so Delta is two thirds of Phi.
        /// </summary>
        private const double Phi = Math.PI / 6, Delta = Math.PI / 9, Gamma = 18;

        /// <summary>
        /// Coulomb Ka for a vertical back and level backfill.
        /// </summary>
        private static double CoulombKa(double phi, double delta)
        {
            // Worked value: with φ 30° and δ 20°, the root is √(0.766 × 0.5 / 0.940) ≈ 0.638, so
            // Ka ≈ 0.75 / (0.940 × 1.638²) ≈ 0.297.
            double root = Math.Sqrt(Math.Sin(phi + delta) * Math.Sin(phi) / Math.Cos(delta));
            return Math.Pow(Math.Cos(phi), 2) / (Math.Cos(delta) * Math.Pow(1 + root, 2));
        }

        private static WallStructure Design(Section section)
        {
            // The constructor is expected to set the section's method to NCMA_09_3rd_Ed. The
            // result comes from WallStructureRef, the structure the design worked on, and
            // Calculate's pass or fail is ignored.
            GravityNCMA97 design = new GravityNCMA97(section);
            Assert.Equal(TDesignMethod.NCMA_09_3rd_Ed, section.DesignMethod);
            design.Calculate(TCalcMode.cmNewCalc);
            return design.WallStructureRef;
        }

        [Fact]
        public void DeepUnitsPassWithHandCalculatedFactors()
        {
            Section section = TestWalls.GravityWall(5, 0.6);
            Assert.True(new GravityNCMA97(section).Calculate(TCalcMode.cmNewCalc));
            WallStructure ws = section.WallStructure;

            // 1.0 m of 0.6 m units at 22 kN/m3; thrust at H/3 inclined at delta = 2/3 phi.
            double w = 22 * 0.6 * 1.0, pa = 0.5 * Gamma * CoulombKa(Phi, Delta);
            double pah = pa * Math.Cos(Delta), pav = pa * Math.Sin(Delta);
            Assert.Equal(CoulombKa(Phi, Delta), ws.ExternalEP.FKa, 4);
            Assert.Equal((w + pav) * 0.7 * Math.Tan(Phi) / pah, ws.OFoS.Sliding, 3);
            Assert.Equal((w * 0.3 + pav * 0.6) / (pah / 3), ws.OFoS.Overturning, 3);
            Assert.Equal((pah / 3 - pav * 0.3) / (w + pav) / 0.6, ws.OFoS.Eccentricity, 3);
            Assert.True(ws.OFoS.Bearing >= ws.IFoS.Bearing);
        }

        [Fact]
        public void ShallowUnitsFailOverturningAndSliding()
        {
            Section section = TestWalls.GravityWall(5, 0.3);
            // At 0.3 m deep the units fail both overturning, against Gr_Overturning, and sliding.
            Assert.False(new GravityNCMA97(section).Calculate(TCalcMode.cmNewCalc));
            WallStructure ws = section.WallStructure;
            Assert.True(ws.OFoS.Overturning < ws.IFoS.Gr_Overturning);
            Assert.True(ws.OFoS.Sliding < ws.IFoS.Sliding);
        }

        [Fact]
        public void TrialWedgeSearchAgreesWithCoulomb()
        {
            double closedForm = Design(TestWalls.GravityWall(5, 0.6)).ExternalEP.FKa;
            Section section = TestWalls.GravityWall(5, 0.6);
            section.TrialWedge = true;
            double wedge = Design(section).ExternalEP.FKa;
            // The search steps through wedge angles, so it lands near, not on, the closed form.
            Assert.NotEqual(closedForm, wedge);
            // The wedge search lands within 0.001 of the closed-form Ka of about 0.297.
            Assert.Equal(CoulombKa(Phi, Delta), wedge, 3);
        }

        [Fact]
        public void PartialWallAboveTheBaseUsesCourseFrictionAndInternalOverturning()
        {
            Section section = TestWalls.GravityWall(5, 0.3);
            WallStructure part = new WallStructure(section.WallStructure, section.DesignMethod);
            // Keeps rows 0 to 2. Row 2's slope has tangent 2.0, which is the factor applied to
            // sliding on that course below.
            part.WallRows.RemoveRange(3, 2);
            part.WallRows[2].Slope = Math.Atan(2.0);
            // The internal overturning minimum of 4.0 fails the roughly 3.8 result; lowering it to
            // 3.0 then passes. This shows the internal minimum governs here, not Gr_Overturning.
            part.IFoS.Gr_Overturning = 1.0;
            part.IFoS.Gr_Overturning_Internal = 4.0;
            section.WallStructure = part;
            // Rows 0..2 stand on the course at 0.4 m: design height 0.6 m, overturning about 3.8.
            part.Geometry.DesignHt = part.Geometry.Ht - part.WallRows[2].BlockOrigin.Y;
            GravityNCMA97 design = new GravityNCMA97(section);
            Assert.False(design.Calculate(TCalcMode.cmNewCalc));
            Results rd = part.ResultData;
            Assert.Equal((rd.Vert[0] + rd.Vert[1] + rd.Vert[9]) * 2.0 / rd.Horiz[9], part.OFoS.Sliding, 3);
            part.IFoS.Gr_Overturning_Internal = 3.0;
            Assert.True(design.Calculate(TCalcMode.cmNewCalc));
        }

        [Fact]
        public void SeismicLoadingLowersTheFactorsAgainstTheSeismicMinimums()
        {
            Section section = TestWalls.GravityWall(5, 0.6);
            WallStructure ws = section.WallStructure;
            ws.Seismic.SeismicOn = true;
            ws.Seismic.Acceleration = 0.2;
            ws.Seismic.Displacement = 3.0;
            Design(section);
            // kmax = (1.45 − 0.2) × 0.2 = 0.25, so kh = 0.74 × 0.25 × (0.25 / 3.0)^0.25 ≈ 0.0994.
            double kmax = (1.45 - 0.2) * 0.2;
            Assert.Equal(0.74 * kmax * Math.Pow(kmax / 3.0, 0.25), ws.Seismic.fKh_d, 6);
            Assert.True(ws.seisOFoS.Sliding < ws.OFoS.Sliding);
            Assert.True(ws.seisOFoS.Overturning < ws.OFoS.Overturning);
            // The closed-form seismic coefficient agrees with the one taking kh.
            Assert.Equal(ws.ExternalEP.CalcKae(ws.Seismic.fKh_d), ws.ExternalEP.CalcKae(), 6);
        }

        [Fact]
        public void AashtoGravityWallIsCheckedWithTheAashtoEarthPressure()
        {
            Section section = TestWalls.GravityWall(5, 0.6);
            section.DesignMethod = TDesignMethod.AASHTO_2002;
            // The structure is rebuilt after the method changes, which gives ExternalEP the
            // EarthPressureAASHTO type.
            section.WallStructure = new WallStructure(section.WallStructure, section.DesignMethod);
            GravityAASHTO96 design = new GravityAASHTO96(section);
            Assert.True(design.Calculate(TCalcMode.cmNewCalc));
            WallStructure ws = section.WallStructure;
            Assert.IsType<EarthPressureAASHTO>(ws.ExternalEP);
        }

        [Fact]
        public void EveryMethodKeepsItsOwnDesignMethod()
        {
            Section section = TestWalls.GravityWall(5, 0.6);
            // Each design class is built on the same section, and each assert reads DesignMethod
            // straight after its constructor.
            Assert.Equal(TDesignMethod.AASHTO_2002, new GravityAASHTO96(section).Section.DesignMethod);
            Assert.Equal(TDesignMethod.AASHTO_LRFD, new GravityAASHTOLRFDDesign(section).Section.DesignMethod);
            Assert.Equal(TDesignMethod.AASHTO_LRFD_2012, new GravityLRFD2012Design(section).Section.DesignMethod);
            Assert.Equal(TDesignMethod.AASHTO_LRFD_2014, new GravityLrfd2014Design(section).Section.DesignMethod);
            Assert.Equal(TDesignMethod.AASHTO_LRFD_2020, new GravityLrfd2020Design(section).Section.DesignMethod);
            Assert.Equal(TDesignMethod.CAN_CSA_S6, new GravityCsa2012Design(section).Section.DesignMethod);
        }

        [Theory]
        [InlineData(false, 5.0, 0.0)]
        [InlineData(true, 5.0, 0.0)]
        [InlineData(false, 0.0, 5.0)]
        public void CohesionWithWaterReducesTheThrustsOfTheDesignedWall(bool boussinesq, double live, double uniform)
        {
            using (MainForm form = new MainForm(WallFileTests.Example("srw-gravity.json")))
            {
                // Same reflection tick as the block panel tests use, running the form's click
                // handlers.
                foreach (string name in new[] { "Cap unit 300", "Face unit 300" })
                    typeof(System.Windows.Forms.CheckBox).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(form.grpBlocks.Controls[name], new object[] { EventArgs.Empty });
                Geometry g = form.Section.WallStructure.Geometry;
                g.Water = true;
                g.ElevFront = 0.6;
                g.LiveLoad = live;
                g.LiveLoadBoussinesq = boussinesq;
                g.UniformLoad = uniform;
                form.Section.WallStructure.ExternalSoil.Coh = form.Section.WallStructure.InternalSoil.Coh = 2;
                form.DesignWall();

                // The cohesion takes the same share k off the water and live load thrusts.
                EarthPressure ep = form.Section.WallStructure.ExternalEP;
                Results rd = form.Section.WallStructure.ResultData;
                double water = ep.FPaw1 + ep.FPaw2 + ep.FPaw3, cos = Math.Cos(ep.ResultAngle), sin = Math.Sin(ep.ResultAngle);
                // k is the share of water and live load thrust left after cohesion, taken from the
                // total with the uniform surcharge removed.
                double k = (ep.FPaT - ep.FPaSUniform) / (water + ep.FPqLL);
                Assert.True(ep.FPaC > 0 && k < 1);
                Assert.Equal(k * water * cos, rd.Horiz[9], 6);
                Assert.Equal(k * water * sin, rd.Vert[9], 6);
                // With Boussinesq the live load thrust is wholly horizontal and adds nothing
                // vertical; otherwise it is resolved by the thrust angle like water.
                Assert.Equal(k * ep.FPqLL * (boussinesq ? 1 : cos), rd.Horiz[10], 6);
                Assert.Equal(boussinesq ? 0 : k * ep.FPqLL * sin, rd.Vert[10], 6);
                Assert.Equal(ep.FPaSUniform * sin, rd.Vert[19], 6);
            }
        }

        [Fact]
        public void UniformSurchargeCountsWholeOnlyWithoutLiveLoads()
        {
            using (MainForm form = new MainForm(WallFileTests.Example("srw-gravity.json")))
            {
                foreach (string name in new[] { "Cap unit 300", "Face unit 300" })
                    typeof(CheckBox).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(form.grpBlocks.Controls[name], new object[] { EventArgs.Empty });
                form.DesignWall();
                // The surcharge is not prorated by the dead load's offset.
                form.Section.WallStructure.Geometry.UniformLoad = 10;
                form.Section.WallStructure.Geometry.DeadOffset = 0.5;
                form.Recalculate();
                // The example's live load is still in place, so the surcharge adds nothing even
                // with a dead load offset.
                Assert.Equal(0, form.Section.WallStructure.ExternalEP.FPaSUniform);
                form.Section.WallStructure.Geometry.LiveLoad = 0;
                form.Recalculate();
                WallStructure ws = form.Section.WallStructure;
                // Once LiveLoad is zero, the whole surcharge counts: 10 × Ka × DesignHtExt.
                Assert.Equal(10 * ws.ExternalEP.FKa * ws.Geometry.DesignHtExt, ws.ExternalEP.FPaSUniform, 6);
            }
        }

        [Fact]
        public void CopyFromALongerWallTakesEveryRow()
        {
            WallStructure target = TestWalls.GravityWall(3, 0.3).WallStructure;
            WallStructure source = TestWalls.GravityWall(5, 0.6).WallStructure;
            target.Copy(source);
            // The target's three rows give way to all five source rows, and Assert.Same shows the
            // row objects are shared, not cloned.
            Assert.Equal(5, target.WallRows.Count);
            Assert.Same(source.WallRows[4], target.WallRows[4]);
        }

        [Fact]
        public void AashtoTrialWedgeKeepsTheSelectedWedgesLoads()
        {
            Section section = TestWalls.GravityWall(5, 0.6);
            section.DesignMethod = TDesignMethod.AASHTO_2002;
            section.WallStructure = new WallStructure(section.WallStructure, section.DesignMethod);
            section.TrialWedge = true;
            WallStructure ws = section.WallStructure;
            // Two equal dead loads of 10 over widths of 20 let the selected wedge be checked for
            // equal FPqDL and FPqDL2.
            ws.Geometry.DeadLoad = ws.Geometry.DeadLoad2 = 10;
            ws.Geometry.DeadWidth = ws.Geometry.Dead2Width = 20;
            new GravityAASHTO96(section).Calculate(TCalcMode.cmNewCalc);
            // Two like dead loads give the selected wedge like thrusts.
            EarthPressure ep = section.WallStructure.ExternalEP;
            Assert.True(ep.FPqDL > 0);
            Assert.Equal(ep.FPqDL, ep.FPqDL2, 6);
        }
    }
}
