using System.Collections.Generic;
using System.Drawing;

namespace CydaZo
{
    /// <summary>
    /// A unit of the block catalogue, or one placed in a course (BlockOrigin set). Lengths in m,
    /// volumes in m3 per m of wall, unit weights in kN/m3.
    /// </summary>
    public class BlockRec
    {
        /// <summary>
        /// Kind letter and two digits, e.g. C00 cap, F00 face unit, B00 base unit.
        /// </summary>
        public string Blktype;
        public Vendor Vendor;
        public double Height_M;
        /// <summary>
        /// Front-to-back depth of the unit.
        /// </summary>
        public double Depth_M;
        /// <summary>
        /// Exposed height of the unit when it tops the wall; 0 when all of it shows.
        /// </summary>
        public double TopExpose;
        /// <summary>
        /// The unit comes in several depths, so a deeper unit can replace it where a check fails.
        /// </summary>
        public bool MultiDepth;
        /// <summary>
        /// The weight is Concrete_Vol times Concrete_Density rather than height x depth x density.
        /// </summary>
        public bool DesignedByUnitMass;
        public double Concrete_Vol;
        public double Concrete_Density;
        /// <summary>
        /// Front bottom corner of the unit in the wall (m from the front of the base).
        /// </summary>
        public PointF BlockOrigin;
        /// <summary>
        /// Catalogue data: names, panel order and selection keys (BlockKey, and BlkTypeFollow, the
        /// key or type a follower box follows), drawing, top option and custom tag.
        /// </summary>
        public string BlockName, LongName, MetricName, SortOrder, BlockKey, BlkTypeFollow;
        public string DrawingName, LayerName, TopOptions, Custom1;
        public List<LabelOption> LabelOptions;
        public double Width_M;
        /// <summary>
        /// Unit weight of the filled unit; distance of its centre of gravity back from the face.
        /// </summary>
        public double Density_M, CenterOfGravity_M;
        public double Granular_V, Granular_M;
        /// <summary>
        /// Friction angle and intercept (kN/m) on the unit below, and on the leveling pad.
        /// </summary>
        public double Slope, Intercept_M, StoneSlope, StoneIntercept_M;

        public BlockRec()
        {
            Blktype = "";
            BlockName = LongName = MetricName = SortOrder = BlockKey = BlkTypeFollow = "";
            DrawingName = LayerName = TopOptions = Custom1 = "";
            LabelOptions = new List<LabelOption>();
        }//End Create

        /// <summary>
        /// Takes every value of source; the label options are shared.
        /// </summary>
        public void Copy(BlockRec source)
        {
            Blktype = source.Blktype;
            Vendor = source.Vendor;
            Height_M = source.Height_M;
            Depth_M = source.Depth_M;
            TopExpose = source.TopExpose;
            MultiDepth = source.MultiDepth;
            DesignedByUnitMass = source.DesignedByUnitMass;
            Concrete_Vol = source.Concrete_Vol;
            Concrete_Density = source.Concrete_Density;
            BlockOrigin = source.BlockOrigin;
            BlockName = source.BlockName;
            LongName = source.LongName;
            MetricName = source.MetricName;
            SortOrder = source.SortOrder;
            BlockKey = source.BlockKey;
            BlkTypeFollow = source.BlkTypeFollow;
            DrawingName = source.DrawingName;
            LayerName = source.LayerName;
            TopOptions = source.TopOptions;
            Custom1 = source.Custom1;
            LabelOptions = source.LabelOptions;
            Width_M = source.Width_M;
            Density_M = source.Density_M;
            CenterOfGravity_M = source.CenterOfGravity_M;
            Granular_V = source.Granular_V;
            Granular_M = source.Granular_M;
            Slope = source.Slope;
            Intercept_M = source.Intercept_M;
            StoneSlope = source.StoneSlope;
            StoneIntercept_M = source.StoneIntercept_M;
        }//End Copy

        public BlockRec(cSaveItems items) : this()
        {
            LoadObjectData(items);
        }//End Create

        /// <summary>
        /// The vendor is stored by company name and found again in GlobalVar.AllVendors, or made
        /// from the name when the catalogue does not hold it.
        /// </summary>
        public void LoadObjectData(cSaveItems items)
        {
            if (items == null) return;
            Blktype = items.GetValue("Blktype", "");
            LongName = items.GetValue("LongName", "");
            string vendor = items.GetValue("Vendor", "");
            Vendor = GlobalVar.AllVendors?.Find(v => v.CompanyName == vendor) ?? new Vendor { CompanyName = vendor };
            Height_M = items.GetValue("Height_M", 0.0);
            Depth_M = items.GetValue("Depth_M", 0.0);
            TopExpose = items.GetValue("TopExpose", 0.0);
            MultiDepth = items.GetValue("MultiDepth", false);
            DesignedByUnitMass = items.GetValue("DesignedByUnitMass", false);
            Concrete_Vol = items.GetValue("Concrete_Vol", 0.0);
            Concrete_Density = items.GetValue("Concrete_Density", 0.0);
            BlockOrigin = new PointF((float)items.GetValue("BlockOriginX", 0.0), (float)items.GetValue("BlockOriginY", 0.0));
            BlockName = items.GetValue("BlockName", "");
            MetricName = items.GetValue("MetricName", "");
            SortOrder = items.GetValue("SortOrder", "");
            BlockKey = items.GetValue("BlockKey", "");
            BlkTypeFollow = items.GetValue("BlkTypeFollow", "");
            DrawingName = items.GetValue("DrawingName", "");
            LayerName = items.GetValue("LayerName", "");
            TopOptions = items.GetValue("TopOptions", "");
            Custom1 = items.GetValue("Custom1", "");
            for (int i = 0; i < items.GetValue("LabelOptions", 0); i++)
                LabelOptions.Add(new LabelOption(items.GetObjectItems("LabelOptions_" + i.ToString())));
            Width_M = items.GetValue("Width_M", 0.0);
            Density_M = items.GetValue("Density_M", 0.0);
            CenterOfGravity_M = items.GetValue("CenterOfGravity_M", 0.0);
            Granular_V = items.GetValue("Granular_V", 0.0);
            Granular_M = items.GetValue("Granular_M", 0.0);
            Slope = items.GetValue("Slope", 0.0);
            Intercept_M = items.GetValue("Intercept_M", 0.0);
            StoneSlope = items.GetValue("StoneSlope", 0.0);
            StoneIntercept_M = items.GetValue("StoneIntercept_M", 0.0);
        }//End load object data

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            items.AddValue("Blktype", Blktype);
            items.AddValue("LongName", LongName);
            items.AddValue("Vendor", Vendor == null ? "" : Vendor.CompanyName);
            items.AddValue("Height_M", Height_M);
            items.AddValue("Depth_M", Depth_M);
            items.AddValue("TopExpose", TopExpose);
            items.AddValue("MultiDepth", MultiDepth);
            items.AddValue("DesignedByUnitMass", DesignedByUnitMass);
            items.AddValue("Concrete_Vol", Concrete_Vol);
            items.AddValue("Concrete_Density", Concrete_Density);
            items.AddValue("BlockOriginX", (double)BlockOrigin.X);
            items.AddValue("BlockOriginY", (double)BlockOrigin.Y);
            items.AddValue("BlockName", BlockName);
            items.AddValue("MetricName", MetricName);
            items.AddValue("Width_M", Width_M);
            items.AddValue("Density_M", Density_M);
            items.AddValue("CenterOfGravity_M", CenterOfGravity_M);
            items.AddValue("Granular_V", Granular_V);
            items.AddValue("Granular_M", Granular_M);
            items.AddValue("Slope", Slope);
            items.AddValue("Intercept_M", Intercept_M);
            items.AddValue("StoneSlope", StoneSlope);
            items.AddValue("StoneIntercept_M", StoneIntercept_M);
        }//End save object data
    }
}
