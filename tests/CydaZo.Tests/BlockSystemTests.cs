/*
 * Tests the block panel of MainForm from tick to finished design with xUnit. The Open helper
 * copies an example wall into a new temporary folder, builds a MainForm on the copy and ticks
 * units by calling CheckBox.OnClick through reflection, so the form's own click handlers run. The
 * tests then call SetBlocksAvailable, DesignWall, SaveFile or Recalculate. They check both the
 * form and the static state those calls leave behind: GlobalVar.BlocksAvailable, the Tags of each
 * stacked-routines class, StackData.Tags and StackSystem.TopOption. Because that state is static,
 * it reflects the most recent call, so every read follows the call that sets it on the same form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CydaZo;
using CydaZo.Systems;
using Xunit;

namespace CydaZo.Tests
{
    public class BlockSystemTests
    {
        /// <summary>
        /// Goes five folders up from the test binaries. With the usual
        /// tests/CydaZo.Tests/bin/&lt;configuration&gt;/&lt;framework&gt; output layout, this
        /// reaches the folder that holds tests, where examples sits beside it.
        /// </summary>
        private static readonly string Examples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples");

        /// <summary>
        /// Opens a copy of an example wall in a folder of its own (StackCodes.txt goes there) and
        /// ticks the named units as a user's clicks would.
        /// </summary>
        private static MainForm Open(string example, params string[] ticks)
        {
            // A GUID-named folder per call keeps files written beside the wall, such as
            // StackCodes.txt and designed.json, apart from test to test.
            string dir = Path.Combine(Path.GetTempPath(), "cydazo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The form opens the copy, so anything written next to the wall lands in the temporary
            // folder, not in examples.
            File.Copy(Path.Combine(Examples, example), Path.Combine(dir, example));
            MainForm form = new MainForm(Path.Combine(dir, example));
            // Ticks run in the given order, so a later tick can clear an earlier one; in the
            // basket tests, "Basket 1.0 m x 1.0 m" clears "Basket 0.5 m x 1.0 m".
            foreach (string name in ticks)
                Click(Box(form, name));
            return form;
        }

        private static CheckBox Box(MainForm form, string name)
        {
            // Boxes are found by control name, which these tests expect to match the unit's long
            // name. An unknown name yields null, and the reflection call in Click then throws.
            return (CheckBox)form.grpBlocks.Controls[name];
        }

        private static void Click(CheckBox box)
        {
            // OnClick is protected, hence reflection. Raising it, rather than setting Checked,
            // toggles a box with AutoCheck and runs the same Click handlers a mouse click would.
            typeof(CheckBox).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
        }

        private static RadioButton Cap(MainForm form, string name)
        {
            // Cap options are radio buttons in grpCaps, keyed by their rbn control names rather
            // than by unit names.
            return (RadioButton)form.grpCaps.Controls[name];
        }

        private static string[] Available()
        {
            return GlobalVar.BlocksAvailable.Select(b => b.LongName).ToArray();
        }

        private static string[] Courses(Section section)
        {
            // Reads the type code of each row's first block. Row 0 is the top course: in the SRW
            // design test it has origin 1.2 m, while row 6 sits at 0.
            return section.WallStructure.WallRows.Select(r => r.Blocks[0].Blktype).ToArray();
        }

        private static void AssertPasses(WallStructure ws)
        {
            // Each computed OFoS value must reach its IFoS minimum, except eccentricity, which
            // must stay at or below it. Overturning is held to Gr_Overturning. The messages name
            // the check that failed.
            Assert.True(ws.OFoS.Sliding >= ws.IFoS.Sliding, "sliding");
            Assert.True(ws.OFoS.Gr_Overturning >= ws.IFoS.Gr_Overturning, "overturning");
            Assert.True(ws.OFoS.Eccentricity <= ws.IFoS.Eccentricity, "eccentricity");
            Assert.True(ws.OFoS.Bearing >= ws.IFoS.Bearing, "bearing");
        }

        #region Panels: ticks to BlocksAvailable and Tags

        [Fact]
        public void SrwPanelTicksSetBlocksAvailableAndTags()
        {
            using (MainForm form = Open("srw-gravity.json", "Cap unit 300", "Face unit 300"))
            {
                Assert.True(form.SetBlocksAvailable());
                // Ticking "Face unit 300" also brings in 450, 600 and 900, so five units are
                // listed, in panel order.
                Assert.Equal(new[] { "Cap unit 300", "Face unit 300", "Face unit 450", "Face unit 600", "Face unit 900" }, Available());
                // Index trace: the cap is at 0 and the face unit at 1, which is where C00, F00 and
                // the B4 slot point. With only these two units ticked, C0D stays -1.
                Assert.Equal(0, SRWStackedRoutines.Tags.C00);
                Assert.Equal(-1, SRWStackedRoutines.Tags.C0D);
                Assert.Equal(1, SRWStackedRoutines.Tags.F00);
                Assert.Equal(1, StackData.Tags[(int)TagEnum.B4].BlockIndex);
                Assert.Equal("Face unit 300", GlobalVar.FaceBlocks[0].LongName);
                Assert.Equal(0.2, GlobalVar.FaceBlockHeight);
                Assert.Equal(new[] { "Cap unit 300" }, GlobalVar.CapBlocks.Select(b => b.LongName));
            }
            // The face unit of the lowest type number is the face unit, whatever sits before it.
            using (MainForm form = Open("srw-gravity.json", "Cap unit 300", "Stepped cap unit", "Face unit 300"))
            {
                Assert.True(form.SetBlocksAvailable());
                // With "Stepped cap unit" ticked between them, the face unit moves to index 2, so
                // F00 follows it while FaceBlocks[0] still names the same unit.
                Assert.Equal(2, SRWStackedRoutines.Tags.F00);
                Assert.Equal("Face unit 300", GlobalVar.FaceBlocks[0].LongName);
            }
        }

        [Fact]
        public void VelnonorPanelTicksSetBlocksAvailableAndTags()
        {
            using (MainForm form = Open("velnonor-reinforced.json", "Cap 150", "Face unit 500", "Base unit 1000"))
            {
                Assert.True(form.SetBlocksAvailable());
                // Index trace: Cap 150 is 0, the three face units are 1 to 3 and the base unit is
                // 4. No top unit is ticked, so T00 is -1.
                Assert.Equal(new[] { "Cap 150", "Face unit 500", "Face unit 750", "Face unit 1000", "Base unit 1000" }, Available());
                Assert.Equal(0, VELNONORStackedRoutines.Tags.C00);
                Assert.Equal(1, VELNONORStackedRoutines.Tags.F00);
                Assert.Equal(4, VELNONORStackedRoutines.Tags.B00);
                Assert.Equal(-1, VELNONORStackedRoutines.Tags.T00);
                // The base unit takes the base slot the face unit filled first.
                Assert.Equal(4, StackData.Tags[(int)TagEnum.B4T5].BlockIndex);
                // Ticking the cap alone sets this top option; no radio button is touched.
                Assert.Equal(StackedTopOptionType.HalfOpenCap, StackSystem.TopOption);
                Assert.Equal(0.3, GlobalVar.FaceBlockHeight);
            }
        }

        [Fact]
        public void BskPanelTicksSetBlocksAvailableAndTags()
        {
            using (MainForm form = Open("bsk-gravity.json", "Basket 1.0 m x 1.0 m"))
            {
                Assert.True(form.SetBlocksAvailable());
                // The ticked basket brings in the 1.0 m x 1.5 m basket as well. With no cap in
                // front it sits at index 0, and its 1.0 m height becomes the face height.
                Assert.Equal(new[] { "Basket 1.0 m x 1.0 m", "Basket 1.0 m x 1.5 m" }, Available());
                Assert.Equal(0, BSKStackedRoutines.Tags.F00);
                Assert.Equal(1.0, GlobalVar.FaceBlockHeight);
            }
        }

        [Fact]
        public void DesignWithoutAFaceUnitAsksForOne()
        {
            using (MainForm form = Open("srw-gravity.json", "Cap unit 300"))
            {
                // With a cap but no face unit, DesignWall lays out no rows and reports the problem
                // in txtResults.
                form.DesignWall();
                Assert.Empty(form.Section.WallStructure.WallRows);
                Assert.Contains("face unit", form.txtResults.Text);
            }
        }

        #endregion

        #region Panel rules

        [Fact]
        public void FollowerBoxesFollowTheirUnitAndStayDisabled()
        {
            using (MainForm form = Open("srw-gravity.json", "Face unit 300"))
            {
                // Ticking a face unit checks its followers and disables them; clicking the face
                // unit again clears them.
                foreach (string follower in new[] { "Face unit 450", "Face unit 600", "Face unit 900" })
                {
                    Assert.True(Box(form, follower).Checked);
                    Assert.False(Box(form, follower).Enabled);
                }
                Click(Box(form, "Face unit 300"));
                Assert.False(Box(form, "Face unit 600").Checked);
            }
            // A follower marked *E is enabled while it follows.
            using (MainForm form = Open("velnonor-reinforced.json", "Face unit 500"))
            {
                // In this wall only "Face unit 1000" stays enabled while it follows.
                Assert.False(Box(form, "Face unit 750").Enabled);
                Assert.True(Box(form, "Face unit 1000").Enabled);
                Assert.True(Box(form, "Face unit 1000").Checked);
            }
        }

        [Fact]
        public void BskSelectionsAreExclusiveOthersAreByKeyType()
        {
            using (MainForm form = Open("bsk-gravity.json", "Basket 0.5 m x 1.0 m", "Basket 1.0 m x 1.0 m"))
            {
                // Basket ticks exclude each other: the second tick clears the first basket and its
                // 0.5 m x 2.0 m partner, keeping the new basket and its 1.5 m partner.
                Assert.False(Box(form, "Basket 0.5 m x 1.0 m").Checked);
                Assert.False(Box(form, "Basket 0.5 m x 2.0 m").Checked);
                Assert.True(Box(form, "Basket 1.0 m x 1.0 m").Checked);
                Assert.True(Box(form, "Basket 1.0 m x 1.5 m").Checked);
            }
            // Other systems clear only boxes of the same type: a cap and a face unit stay together.
            using (MainForm form = Open("srw-gravity.json", "Cap unit 300", "Face unit 300", "Half cap unit"))
            {
                Assert.True(Box(form, "Cap unit 300").Checked);
                Assert.True(Box(form, "Face unit 300").Checked);
                Assert.True(Box(form, "Half cap unit").Checked);
            }
        }

        [Fact]
        public void VelnonorCapAndTopsExcludeEachOther()
        {
            using (MainForm form = Open("velnonor-reinforced.json", "Cap 150", "Top unit"))
            {
                // Trace: opening leaves "Top unit" ticked and "Cap 150" cleared. The next clicks
                // untick the top unit, tick the cap, then tick "Half step top unit", which clears
                // the cap and brings back the top unit. Unticking the top unit finally clears the
                // half step top as well.
                Assert.False(Box(form, "Cap 150").Checked);
                Click(Box(form, "Top unit"));
                Click(Box(form, "Cap 150"));
                Click(Box(form, "Half step top unit"));
                Assert.False(Box(form, "Cap 150").Checked);
                Assert.True(Box(form, "Top unit").Checked);
                Click(Box(form, "Top unit"));
                Assert.False(Box(form, "Half step top unit").Checked);
            }
        }

        [Fact]
        public void SrwCapOptionsFollowTheTickedCaps()
        {
            using (MainForm form = Open("srw-gravity.json", "Cap unit 300", "Face unit 300"))
            {
                // With only "Cap unit 300" and the face unit, the half open option is disabled.
                Assert.False(Cap(form, "rbnHalfOpenCap").Enabled);
                // The double cap needs a cap as wide as the face unit and half as high.
                form.SetBlocksAvailable();
                Click(Box(form, "Half cap unit"));
                // Ticking "Half cap unit" enables the double and half cap options but not the dual
                // stepped one, which also needs "Stepped cap unit".
                Assert.True(Cap(form, "rbnDoubleCap").Enabled);
                Assert.True(Cap(form, "rbnHalfOpenCap").Enabled);
                Assert.True(Cap(form, "rbnHalfClosedCap").Enabled);
                Assert.False(Cap(form, "rbnDualSteppedCap").Enabled);
                Click(Box(form, "Stepped cap unit"));
                Assert.True(Cap(form, "rbnVELNONORSteppedCap").Enabled);
                Assert.True(Cap(form, "rbnDualSteppedCap").Enabled);
                // If a chosen option loses its unit, the selection falls back to rbnNoneCap, so a
                // disabled option never stays chosen.
                Cap(form, "rbnHalfOpenCap").Checked = true;
                Click(Box(form, "Half cap unit"));
                Assert.False(Cap(form, "rbnHalfOpenCap").Enabled);
                Assert.True(Cap(form, "rbnNoneCap").Checked);
            }
        }

        #endregion

        #region Stack codes

        /// <summary>
        /// Each row gives the height and ticks, and the stack code expected from a gravity design.
        /// The code reads from the bottom up and ends with the top piece: the SRW row's six F
        /// entries and C00 match the seven top-first courses laid out at 1.2 m.
        /// </summary>
        [Theory]
        [InlineData("srw-gravity.json", 1.2, "F,F,F,F,F,F,C00", "Cap unit 300", "Face unit 300")]
        [InlineData("velnonor-reinforced.json", 1.0, "0.00,F,F,F,C00", "Cap 150", "Face unit 500")]
        [InlineData("bsk-gravity.json", 1.8, "0.00,-,F,-,F", "Basket 0.5 m x 1.0 m")]
        public void CreateLayoutBlocksWritesTheStackCode(string example, double height, string code, params string[] ticks)
        {
            using (MainForm form = Open(example, ticks))
            {
                form.Section.WallStructure.Geometry.Ht = height;
                form.Section.Gravity = true;
                form.DesignWall();
                Assert.Equal(code, form.Section.BlockStackCode);
                // Expects the file under GlobalVar.DefaultPath, that is, in the folder Open made,
                // holding a "Stack Codes" header line and then the code.
                Assert.Equal(new[] { "Stack Codes", code }, File.ReadAllLines(Path.Combine(GlobalVar.DefaultPath, "StackCodes.txt")));
                Assert.Contains("Stack code: " + code, form.txtResults.Text);
            }
        }

        /// <summary>
        /// Only the layout is run here, so the code depends on height and on which caps are ticked.
        /// At 0.95 m with both caps it ends in C0D; with only "Cap unit 300" it adds a fifth F and
        /// ends in C00. With no cap, 0.9 m ends in T and 0.8 m ends with bare faces.
        /// </summary>
        [Theory]
        [InlineData(0.85, new[] { "Cap unit 300", "Stepped cap unit" }, "F,F,F,F,C00")]
        [InlineData(0.95, new[] { "Cap unit 300", "Stepped cap unit" }, "F,F,F,F,C0D")]
        [InlineData(0.88, new[] { "Cap unit 300", "Stepped cap unit" }, "F,F,F,F,C0D")]
        [InlineData(0.95, new[] { "Cap unit 300" }, "F,F,F,F,F,C00")]
        [InlineData(0.85, new[] { "Cap unit 300" }, "F,F,F,F,C00")]
        [InlineData(0.8, new[] { "Stepped cap unit" }, "F,F,F,C0D")]
        [InlineData(0.9, new[] { "Stepped cap unit" }, "F,F,F,F,C0D")]
        [InlineData(0.9, new string[0], "F,F,F,F,T")]
        [InlineData(0.8, new string[0], "F,F,F,F")]
        public void SrwStackCodeEndsByTheTickedCaps(double height, string[] caps, string code)
        {
            using (MainForm form = Open("srw-gravity.json", caps.Concat(new[] { "Face unit 300" }).ToArray()))
            {
                form.Section.WallStructure.Geometry.Ht = height;
                // Called here because this test skips DesignWall and builds the layout directly on
                // a new SRWStackedSystem.
                form.SetBlocksAvailable();
                form.Section.BlockSystem = new SRWStackedSystem(form.Section, true);
                form.Section.BlockSystem.CreateLayoutBlocks(form.Section, 0, false);
                Assert.Equal(code, form.Section.BlockStackCode);
            }
        }

        #endregion

        #region Layout and design

        [Fact]
        public void SrwDesignLaysOutCoursesDeepeningWhereTheGravityChecksFail()
        {
            using (MainForm form = Open("srw-gravity.json", "Cap unit 300", "Face unit 300"))
            {
                form.DesignWall();
                // The courses deepen from F00 to F03 towards the base, where the design failed the
                // gravity checks with shallower units.
                Assert.Equal(new[] { "C00", "F00", "F00", "F01", "F02", "F03", "F03" }, Courses(form.Section));
                Assert.Equal(0.0, form.Section.WallStructure.WallRows[6].BlockOrigin.Y, 6);
                Assert.Equal(1.2, form.Section.WallStructure.WallRows[0].BlockOrigin.Y, 6);
                AssertPasses(form.Section.WallStructure);
                Assert.Contains("Courses, from the top:", form.txtResults.Text);
                Assert.Contains("Face unit 900", form.txtResults.Text);
                Assert.DoesNotContain("FAILS", form.txtResults.Text);
            }
            // A course shorter than MinLh of the height above it takes the first deeper unit long enough.
            using (MainForm form = Open("srw-gravity.json", "Cap unit 300", "Face unit 300"))
            {
                GlobalVar.Preferences.MinLh = 1.0;
                form.DesignWall();
                // With MinLh raised to 1.0, the first deeper unit starts one row higher, in row 2
                // instead of row 3.
                Assert.Equal(new[] { "C00", "F00", "F01", "F02", "F03", "F03", "F03" }, Courses(form.Section));
            }
        }

        [Fact]
        public void VelnonorDesignLaysOutCapFacesAndBase()
        {
            using (MainForm form = Open("velnonor-reinforced.json", "Cap 150", "Face unit 500", "Base unit 1000"))
            {
                form.Section.Gravity = true;
                form.Section.WallStructure.Geometry.Ht = 1.0;
                form.DesignWall();
                // At 1.0 m as a gravity wall, the cap, two face courses and the base unit fill
                // four rows.
                Assert.Equal(new[] { "C00", "F00", "F00", "B00" }, Courses(form.Section));
                AssertPasses(form.Section.WallStructure);
            }
            // A half step top ends the stack with its own code.
            using (MainForm form = Open("velnonor-reinforced.json", "Half step top unit", "Face unit 500", "Base unit 1000"))
            {
                form.Section.Gravity = true;
                form.Section.WallStructure.Geometry.Ht = 1.0;
                form.DesignWall();
                Assert.Equal(new[] { "T0H", "F00", "F00", "B00" }, Courses(form.Section));
            }
        }

        [Fact]
        public void BskDesignLaysOutBaskets()
        {
            using (MainForm form = Open("bsk-gravity.json", "Basket 0.5 m x 1.0 m"))
            {
                form.DesignWall();
                // Four rows of the same basket, with the top row's origin at 1.5 m.
                Assert.Equal(new[] { "F00", "F00", "F00", "F00" }, Courses(form.Section));
                Assert.Equal(1.5, form.Section.WallStructure.WallRows[0].BlockOrigin.Y, 6);
                AssertPasses(form.Section.WallStructure);
            }
        }

        [Fact]
        public void SaveOpenAndRecalculateKeepTheDesignedWall()
        {
            string file;
            double sliding;
            using (MainForm form = Open("srw-gravity.json", "Cap unit 300", "Face unit 300"))
            {
                form.DesignWall();
                sliding = form.Section.WallStructure.OFoS.Sliding;
                // The file goes into the first form's temporary folder, which outlives that form,
                // so the second form can open it.
                file = Path.Combine(GlobalVar.DefaultPath, "designed.json");
                form.SaveFile(file);
            }
            using (MainForm form = new MainForm(file))
            {
                // Reopening restores the rows, the stack code, the sliding result to nine places,
                // the ticks and the results text.
                Assert.Equal(new[] { "C00", "F00", "F00", "F01", "F02", "F03", "F03" }, Courses(form.Section));
                Assert.Equal("F,F,F,F,F,F,C00", form.Section.BlockStackCode);
                Assert.Equal(sliding, form.Section.WallStructure.OFoS.Sliding, 9);
                Assert.True(Box(form, "Face unit 300").Checked);
                Assert.Contains("Stack code: F,F,F,F,F,F,C00", form.txtResults.Text);

                form.Section.WallStructure.Geometry.LiveLoad = 20;
                form.Recalculate();
                // After the live load is raised, Recalculate keeps the seven saved rows and only
                // lowers the sliding result.
                Assert.Equal(7, form.Section.WallStructure.WallRows.Count);
                Assert.True(form.Section.WallStructure.OFoS.Sliding < sliding);
            }
        }

        [Fact]
        public void AWallFailingAsGravityIsDesignedReinforced()
        {
            string file;
            using (MainForm form = Open("velnonor-reinforced.json", "Cap 150", "Face unit 500", "Base unit 1000"))
            {
                form.DesignWall();
                WallStructure ws = form.Section.WallStructure;
                // At this wall's saved height the gravity checks fail, so DesignWall clears
                // GlobalVar.Gravity and lays out 12 rows with between 3 and 10 grid layers.
                Assert.False(GlobalVar.Gravity);
                Assert.Equal(12, ws.WallRows.Count);
                Assert.InRange(ws.Reinforcing.Count, 3, 10);
                Assert.Contains("Grid layers", form.txtResults.Text);
                Assert.Contains("grid pullout", form.txtResults.Text);
                // A gravity design run afresh on the final section confirms it does not stand
                // unreinforced.
                Assert.False(new GravityDesign(form.Section).Calculate(TCalcMode.cmNewCalc));
                file = Path.Combine(GlobalVar.DefaultPath, "designed.json");
                form.SaveFile(file);
            }
            using (MainForm form = new MainForm(file))
            {
                int layers = form.Section.WallStructure.Reinforcing.Count;
                Assert.Contains("Grid layers", form.txtResults.Text);
                form.Recalculate();
                Assert.False(GlobalVar.Gravity);
                // The reopened wall keeps its layer count through Recalculate and stays
                // reinforced.
                Assert.Equal(layers, form.Section.WallStructure.Reinforcing.Count);
                Assert.Contains("Reinforced design", form.txtResults.Text);
            }
        }

        [Fact]
        public void AReinforcedWallThatStandsAsGravityStaysGravity()
        {
            using (MainForm form = Open("velnonor-reinforced.json", "Cap 150", "Face unit 500", "Base unit 1000"))
            {
                form.Section.WallStructure.Geometry.Ht = 1.0;
                form.DesignWall();
                // At 1.0 m the same units stand as a gravity wall, so no layers are added and
                // Gravity stays true.
                Assert.True(GlobalVar.Gravity);
                Assert.Empty(form.Section.WallStructure.Reinforcing);
                AssertPasses(form.Section.WallStructure);
            }
        }

        #endregion
    }
}
