using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CydaZo;
using Xunit;

// The program keeps its state in GlobalVar, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CydaZo.Tests
{
    /// <summary>
    /// Walls laid out the way the block systems lay them: rows from the top course down, each
    /// partial wall checked at its own design height.
    /// </summary>
    public static class TestWalls
    {
        public static string Catalogue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.json");

        /// <summary>
        /// A vertical NCMA gravity wall of `rows` courses of 0.2 m units `depth` deep (22 kN/m3)
        /// on a gravel pad, level backfill of phi 30 degrees, 18 kN/m3, no surcharge.
        /// </summary>
        public static Section GravityWall(int rows, double depth)
        {
            MainForm.LoadCatalogue(Catalogue);
            GlobalVar.Gravity = true;
            GlobalVar.BlockVendor = GlobalVar.AllVendors[0];
            GlobalVar.BlocksAvailable = new List<WallBlocks>(GlobalVar.AllBlocksAvailable);
            Section section = new Section { DesignMethod = TDesignMethod.NCMA_09_3rd_Ed };
            WallStructure ws = section.WallStructure;
            ws.Geometry.Ht = rows * 0.2;
            ws.Geometry.DesignHt = ws.Geometry.Ht;
            foreach (Soils soil in new[] { ws.InternalSoil, ws.ExternalSoil, ws.FoundationSoil, ws.LevelingPadSoil })
            {
                soil.Phi = Math.PI / 6;
                soil.Gamma = 18;
                soil.GammaSat = 18;
            }
            for (int i = 0; i < rows; i++)
            {
                WallBlocks block = new WallBlocks { Blktype = "F00", Height_M = 0.2, Depth_M = depth, Concrete_Density = 22 };
                Row row = new Row { Length = depth, Height_M = 0.2, Density_M = 22, CenterOfGravity_M = depth / 2, Slope = Math.PI / 6 };
                row.BlockOrigin = new PointF(0, (float)((rows - 1 - i) * 0.2));
                block.BlockOrigin = row.BlockOrigin;
                row.Blocks.Add(block);
                ws.WallRows.Add(row);
            }
            return section;
        }
    }
}
