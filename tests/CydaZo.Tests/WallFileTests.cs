/*
 * Tests reading and writing wall files. Example finds a file in an examples folder by walking up
 * from the test binary's directory. One test opens an example wall and checks the loaded vendor,
 * height and results text. Another saves a calculated gravity wall and reopens it through the same
 * form. The last saves and reloads a cSaveItems store directly, covering non-finite numbers, a
 * fractional value read as an integer, nested objects and missing keys.
 */
using System;
using System.IO;
using CydaZo;
using Xunit;

namespace CydaZo.Tests
{
    public class WallFileTests
    {
        public static string Example(string name)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up one parent at a time; at the root Parent is null, so with no examples
            // folder above, the loop ends in an exception instead of a path.
            while (!Directory.Exists(Path.Combine(dir.FullName, "examples")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "examples", name);
        }

        [Fact]
        public void StartOpensTheExampleWallAndShowsItsData()
        {
            using (MainForm form = new MainForm(Example("srw-gravity.json")))
            {
                Assert.Equal("Stonecrest Units", GlobalVar.BlockVendor.CompanyName);
                Assert.Equal(TBlockID.SRW_Stacked, GlobalVar.VendorBlockID);
                Assert.Equal(1.2, form.Section.WallStructure.Geometry.Ht);
                Assert.Contains("NCMA_09_3rd_Ed", form.txtResults.Text);
                Assert.Contains("phi 30.0 deg", form.txtResults.Text);
            }
        }

        [Fact]
        public void DesignedWallSavedAndReopenedKeepsItsValues()
        {
            Section section = TestWalls.GravityWall(5, 0.6);
            section.WallStructure.Seismic.SeismicOn = true;
            section.WallStructure.Seismic.Acceleration = 0.2;
            // The wall is calculated before saving so that its computed factors of safety are in
            // the file and can be compared after reopening.
            new GravityNCMA97(section).Calculate(TCalcMode.cmNewCalc);
            string file = Path.Combine(Path.GetTempPath(), "cydazo-wall.json");
            // The form starts with no file, and the calculated section is given to it directly.
            using (MainForm form = new MainForm(null) { Section = section })
            {
                form.SaveFile(file);
                // OpenFile replaces form.Section, while section still holds the wall that was
                // saved.
                form.OpenFile(file);
                WallStructure before = section.WallStructure, after = form.Section.WallStructure;
                Assert.Equal(section.DesignMethod, form.Section.DesignMethod);
                Assert.Equal(before.Geometry.Ht, after.Geometry.Ht);
                Assert.Equal(before.ExternalSoil.Phi, after.ExternalSoil.Phi);
                Assert.Equal(before.Seismic.Acceleration, after.Seismic.Acceleration);
                Assert.Equal(before.WallRows.Count, after.WallRows.Count);
                // Row 4 is the last of the five rows, which GravityWall places at height (5 − 1 −
                // 4)·0.2 = 0, the bottom course.
                Assert.Equal(before.WallRows[4].BlockOrigin, after.WallRows[4].BlockOrigin);
                Assert.Equal(before.WallRows[4].Blocks[0].Depth_M, after.WallRows[4].Blocks[0].Depth_M);
                Assert.Equal(before.OFoS.Sliding, after.OFoS.Sliding);
                Assert.Equal(before.seisOFoS.Overturning, after.seisOFoS.Overturning);
                Assert.Equal(before.IFoS.Bearing, after.IFoS.Bearing);
            }
        }

        [Fact]
        public void SaveItemsKeepNonFiniteFactorsAndReadMissingKeysAsDefaults()
        {
            string file = Path.Combine(Path.GetTempPath(), "cydazo-items.json");
            cSaveItems items = new cSaveItems();
            items.AddValue("Inf", double.PositiveInfinity);
            items.AddValue("NaN", double.NaN);
            items.AddValue("Count", 2.6);
            items.AddObject("Child").AddValue("Name", "F00");
            items.Save(file);

            cSaveItems read = cSaveItems.Load(file);
            Assert.Equal(double.PositiveInfinity, read.GetValue("Inf", 0.0));
            Assert.True(double.IsNaN(read.GetValue("NaN", 0.0)));
            // 2.6 is read back through an integer default as 3, which shows the value is rounded
            // rather than cut off.
            Assert.Equal(3, read.GetValue("Count", 0));
            Assert.Equal("F00", read.GetObjectItems("Child").GetValue("Name", ""));
            // A missing value key returns the default, here 1.5, and a missing object key returns
            // null.
            Assert.Equal(1.5, read.GetValue("Missing", 1.5));
            Assert.Null(read.GetObjectItems("Missing"));
        }
    }
}
