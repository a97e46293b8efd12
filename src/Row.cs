using System.Collections.Generic;
using System.Drawing;

namespace CydaZo
{
    /// <summary>
    /// One course of the wall: its units (Blocks, front to back) and the unit properties the
    /// design reads on the course. Lengths in m, unit weights in kN/m3, volumes in m3 per m.
    /// </summary>
    public class Row
    {
        public List<BlockRec> Blocks;
        /// <summary>
        /// Front bottom corner of the course, Y up from the base of the wall.
        /// </summary>
        public PointF BlockOrigin;
        /// <summary>
        /// Front-to-back length of the course, the depths of its units added up.
        /// </summary>
        public double Length;
        public double Height_M;
        public double Depth_M;
        public double Density_M;
        /// <summary>
        /// Distance of the centre of gravity back from the face (m); 0 means half the length.
        /// </summary>
        public double CenterOfGravity_M;
        /// <summary>
        /// Centre of the concrete of the unit from its front bottom corner; X 0 means unset.
        /// </summary>
        public PointF Concrete_CG;
        public bool DesignedByUnitMass;
        public double Concrete_Vol;
        public double Concrete_Density;
        /// <summary>
        /// Volume (m3 per m) and unit weight of the granular fill in and between the units.
        /// </summary>
        public double Granular_V;
        public double Granular_M;
        /// <summary>
        /// The units are left unfilled.
        /// </summary>
        public bool HollowUnit;
        /// <summary>
        /// Friction angle and intercept (kN/m) of the base course on the leveling pad.
        /// </summary>
        public double StoneSlope;
        public double StoneIntercept_M;
        /// <summary>
        /// Friction angle and intercept (kN/m) between this course and the one below.
        /// </summary>
        public double Slope;
        public double Intercept_M;
        /// <summary>
        /// Names and vendor of the course's unit.
        /// </summary>
        public string BlockName, LongName, MetricName;
        public Vendor Vendor;

        public Row()
        {
            Blocks = new List<BlockRec>();
        }//End Create

        /// <summary>
        /// A new course with the same values; the units are the same objects in a new list.
        /// </summary>
        public Row(Row source)
        {
            Blocks = new List<BlockRec>(source.Blocks);
            CopyRow(source);
            BlockName = source.BlockName;
            LongName = source.LongName;
            MetricName = source.MetricName;
            Vendor = source.Vendor;
        }//End Create

        /// <summary>
        /// Takes the values of source; the units stay the ones this course holds.
        /// </summary>
        public void CopyRow(Row source)
        {
            BlockOrigin = source.BlockOrigin;
            Length = source.Length;
            Height_M = source.Height_M;
            Depth_M = source.Depth_M;
            Density_M = source.Density_M;
            CenterOfGravity_M = source.CenterOfGravity_M;
            Concrete_CG = source.Concrete_CG;
            DesignedByUnitMass = source.DesignedByUnitMass;
            Concrete_Vol = source.Concrete_Vol;
            Concrete_Density = source.Concrete_Density;
            Granular_V = source.Granular_V;
            Granular_M = source.Granular_M;
            HollowUnit = source.HollowUnit;
            StoneSlope = source.StoneSlope;
            StoneIntercept_M = source.StoneIntercept_M;
            Slope = source.Slope;
            Intercept_M = source.Intercept_M;
        }//End CopyRow

        /// <summary>
        /// A course of the one unit; the caller gives it its units and origin.
        /// </summary>
        public Row(BlockRec block) : this()
        {
            CopyBlock(block);
            Granular_V = block.Granular_V;
        }//End Create

        /// <summary>
        /// Makes the course one of unit: its origin, height, depth (the course length), weight,
        /// friction and name values (not Granular_V); the concrete centre is unset again, for the
        /// design to find for this unit.
        /// </summary>
        public void CopyBlock(BlockRec unit)
        {
            BlockOrigin = unit.BlockOrigin;
            Concrete_CG = PointF.Empty;
            Height_M = unit.Height_M;
            Depth_M = unit.Depth_M;
            Length = unit.Depth_M;
            Density_M = unit.Density_M;
            CenterOfGravity_M = unit.CenterOfGravity_M;
            DesignedByUnitMass = unit.DesignedByUnitMass;
            Concrete_Vol = unit.Concrete_Vol;
            Concrete_Density = unit.Concrete_Density;
            Granular_M = unit.Granular_M;
            Slope = unit.Slope;
            Intercept_M = unit.Intercept_M;
            StoneSlope = unit.StoneSlope;
            StoneIntercept_M = unit.StoneIntercept_M;
            BlockName = unit.BlockName;
            LongName = unit.LongName;
            MetricName = unit.MetricName;
            Vendor = unit.Vendor;
        }//End CopyBlock

        public Row(cSaveItems items) : this()
        {
            if (items == null) return;
            BlockOrigin = new PointF((float)items.GetValue("BlockOriginX", 0.0), (float)items.GetValue("BlockOriginY", 0.0));
            Length = items.GetValue("Length", 0.0);
            Height_M = items.GetValue("Height_M", 0.0);
            Depth_M = items.GetValue("Depth_M", 0.0);
            Density_M = items.GetValue("Density_M", 0.0);
            CenterOfGravity_M = items.GetValue("CenterOfGravity_M", 0.0);
            Concrete_CG = new PointF((float)items.GetValue("Concrete_CGX", 0.0), (float)items.GetValue("Concrete_CGY", 0.0));
            DesignedByUnitMass = items.GetValue("DesignedByUnitMass", false);
            Concrete_Vol = items.GetValue("Concrete_Vol", 0.0);
            Concrete_Density = items.GetValue("Concrete_Density", 0.0);
            Granular_V = items.GetValue("Granular_V", 0.0);
            Granular_M = items.GetValue("Granular_M", 0.0);
            HollowUnit = items.GetValue("HollowUnit", false);
            StoneSlope = items.GetValue("StoneSlope", 0.0);
            StoneIntercept_M = items.GetValue("StoneIntercept_M", 0.0);
            Slope = items.GetValue("Slope", 0.0);
            Intercept_M = items.GetValue("Intercept_M", 0.0);
            BlockName = items.GetValue("BlockName", "");
            LongName = items.GetValue("LongName", "");
            MetricName = items.GetValue("MetricName", "");
            for (int iBlkIndex = 0; iBlkIndex < items.GetValue("Blocks", 0); iBlkIndex++)
                Blocks.Add(new WallBlocks(items.GetObjectItems("Blocks_" + iBlkIndex.ToString())));
        }//End Create

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            items.AddValue("BlockOriginX", (double)BlockOrigin.X);
            items.AddValue("BlockOriginY", (double)BlockOrigin.Y);
            items.AddValue("Length", Length);
            items.AddValue("Height_M", Height_M);
            items.AddValue("Depth_M", Depth_M);
            items.AddValue("Density_M", Density_M);
            items.AddValue("CenterOfGravity_M", CenterOfGravity_M);
            items.AddValue("Concrete_CGX", (double)Concrete_CG.X);
            items.AddValue("Concrete_CGY", (double)Concrete_CG.Y);
            items.AddValue("DesignedByUnitMass", DesignedByUnitMass);
            items.AddValue("Concrete_Vol", Concrete_Vol);
            items.AddValue("Concrete_Density", Concrete_Density);
            items.AddValue("Granular_V", Granular_V);
            items.AddValue("Granular_M", Granular_M);
            items.AddValue("HollowUnit", HollowUnit);
            items.AddValue("StoneSlope", StoneSlope);
            items.AddValue("StoneIntercept_M", StoneIntercept_M);
            items.AddValue("Slope", Slope);
            items.AddValue("Intercept_M", Intercept_M);
            items.AddValue("BlockName", BlockName);
            items.AddValue("LongName", LongName);
            items.AddValue("MetricName", MetricName);
            items.AddValue("Blocks", Blocks.Count);
            for (int iBlkIndex = 0; iBlkIndex < Blocks.Count; iBlkIndex++)
                Blocks[iBlkIndex].SaveObjectData(items.AddObject("Blocks_" + iBlkIndex.ToString()));
        }//End save object data
    }
}
