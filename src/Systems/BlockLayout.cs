/*
 * Holds one placed block of a layout: its block type, drawing and layer names, insertion point,
 * side heights, rotation, cut width, label type, column and block indices, stack code, handle and
 * merge flag. It copies these to and from a cSaveItems store under fixed key names. The
 * constructors start any value they are not given at an empty string, zero or -1, and each
 * constructor that takes a block type also copies it into BlkTypeOutside. SaveBlockLayoutData and
 * LoadBlockLayoutData use the same key names, and LabelType is stored as its enum name.
 */
using System;
using CydaZo.Routines;
using System.Runtime.CompilerServices;

namespace CydaZo.Systems
{
    public class BlockLayout
    {
        public string BlkType { get; set; }
        public string BlkTypeOutside { get; set; }
        public string DrawingName { get; set; }
        public string LayerName { get; set; }
        public double LeftHeight { get; set; }
        public double RightHeight { get; set; }
        public double Rotation { get; set; }
        public PointD Location { get; set; }

        public double CutWidth { get; set; }
        public BlockLabelType LabelType { get; set; }
        /// <summary>
        /// ColumnIndex and BlockIndex use -1 for not assigned; PlaceBlock stores in BlockIndex the
        /// position in GlobalVar.BlocksAvailable of the block it resolved.
        /// </summary>
        public int ColumnIndex { get; set; }
        public int BlockIndex { get; set; }

        public string StackCode { get; set; }

        public long Handle { get; set; }
        public bool DoNotMerge { get; set; }

        public BlockLayout()
        {
            BlkType = "";
            BlkTypeOutside = "";
            DrawingName = "";
            LayerName = "";
            LeftHeight = 0;
            RightHeight = 0;
            Rotation = 0;
            // Location starts as a real point so that LoadBlockLayoutData, which writes into
            // Location.X and Location.Y instead of replacing the object, has something to fill.
            Location = new PointD(0, 0);
            LabelType = BlockLabelType.Normal;
            ColumnIndex = -1;
            BlockIndex = -1;
            StackCode = "";
            Handle = 0;
            DoNotMerge = false;
        }

        /// <summary>
        /// Builds a layout with no cut width and an unassigned block index; BlkTypeOutside starts
        /// equal to the given type.
        /// </summary>
        public BlockLayout(string btype, string dname, string lname, PointD location, BlockLabelType labeltype, string code)
        {
            BlkType = btype;
            BlkTypeOutside = btype;
            DrawingName = dname;
            LayerName = lname;
            Location = location;
            CutWidth = 0;
            LabelType = labeltype;
            LeftHeight = 0;
            RightHeight = 0;
            Rotation = 0;
            ColumnIndex = -1;
            BlockIndex = -1;
            StackCode = code;
            Handle = 0;
            DoNotMerge = false;
        }

        /// <summary>
        /// Same as the constructor above except that the block index is supplied, as PlaceBlock
        /// does with the catalog index it looked up.
        /// </summary>
        public BlockLayout(string btype, string dname, string lname, PointD location, BlockLabelType labeltype, string code, int blockindex)
        {
            BlkType = btype;
            BlkTypeOutside = btype;
            DrawingName = dname;
            LayerName = lname;
            Location = location;
            CutWidth = 0;
            LabelType = labeltype;
            LeftHeight = 0;
            RightHeight = 0;
            Rotation = 0;
            ColumnIndex = -1;
            BlockIndex = blockindex;
            StackCode = code;
            Handle = 0;
            DoNotMerge = false;
        }

        /// <summary>
        /// Variant that takes a cut width and leaves BlockIndex at -1.
        /// </summary>
        public BlockLayout(string btype, string dname, string lname, PointD location, double width, BlockLabelType labeltype, string code)
        {
            BlkType = btype;
            BlkTypeOutside = btype;
            DrawingName = dname;
            LayerName = lname;
            Location = location;
            CutWidth = width;
            LabelType = labeltype;
            LeftHeight = 0;
            RightHeight = 0;
            Rotation = 0;
            ColumnIndex = -1;
            BlockIndex = -1;
            StackCode = code;
            Handle = 0;
            DoNotMerge = false;
        }

        public void LoadBlockLayoutData(cSaveItems items)
        {
            // A null store leaves every property as it was.
            if (items != null)
            {
                // The ?? keeps the string properties non-null even when the store yields null.
                BlkType = items.GetValue("BlkType", "") ?? "";
                BlkTypeOutside = items.GetValue("BlkTypeOutside", "") ?? "";
                DrawingName = items.GetValue("DrawingName", "") ?? "";
                LayerName = items.GetValue("LayerName", "") ?? "";
                LeftHeight = items.GetValue("LeftHeight", 0);
                RightHeight = items.GetValue("RightHeight", 0);
                Rotation = items.GetValue("Rotation", 0);

                // These assign into the existing Location object, so they rely on Location being
                // non-null, which the parameterless constructor ensures.
                Location.X = items.GetValue("LocationX", 0.0);
                Location.Y = items.GetValue("LocationY", 0.0);

                // The cut width is kept under the key "Width", the same key SaveBlockLayoutData
                // writes.
                CutWidth = items.GetValue("Width", 0);

                // The label type is stored as its enum name; Enum.Parse throws ArgumentException
                // if the stored name is not a BlockLabelType member.
                string labeltype = items.GetEnumValue("LabelType", BlockLabelType.Normal.ToString());
                LabelType = (BlockLabelType)Enum.Parse(typeof(BlockLabelType), labeltype);

                ColumnIndex = items.GetValue("ColumnIndex", -1);
                BlockIndex = items.GetValue("BlockIndex", -1);

                StackCode = items.GetValue("StackCode", "") ?? "";
                Handle = items.GetValue("Handle", (long)0);
                DoNotMerge = items.GetValue("DoNotMerge", false);
            }
        }
        public void SaveBlockLayoutData(cSaveItems items)
        {
            items.AddValue("BlkType", BlkType);
            items.AddValue("BlkTypeOutside", BlkTypeOutside);
            items.AddValue("DrawingName", DrawingName);
            items.AddValue("LayerName", LayerName);
            items.AddValue("LeftHeight", LeftHeight);
            items.AddValue("RightHeight", RightHeight);
            items.AddValue("Rotation", Rotation);

            // Layouts built with a null Location, such as the dash placeholders in
            // TopBaseStackCodes, are saved without LocationX and LocationY, so loading them keeps
            // the 0,0 defaults.
            if (Location != null)
            {
                items.AddValue("LocationX", Location.X);
                items.AddValue("LocationY", Location.Y);
            }

            items.AddValue("Width", CutWidth);
            items.AddEnumValue("LabelType", LabelType.ToString());
            items.AddValue("ColumnIndex", ColumnIndex);
            items.AddValue("BlockIndex", BlockIndex);
            items.AddValue("StackCode", StackCode);
            items.AddValue("Handle", Handle);
            items.AddValue("DoNotMerge", DoNotMerge);
        }
    }
}
