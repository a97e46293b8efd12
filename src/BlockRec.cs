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
        /// <summary>
        /// Catalogue name of the unit.
        /// </summary>
        public string LongName = "";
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

        public BlockRec()
        {
            Blktype = "";
        }//End Create

        public BlockRec(cSaveItems items) : this()
        {
            LoadObjectData(items);
        }//End Create

        /// <summary>
        /// Takes every value of source; the vendor is shared.
        /// </summary>
        public void Copy(BlockRec source)
        {
            Blktype = source.Blktype;
            LongName = source.LongName;
            Vendor = source.Vendor;
            Height_M = source.Height_M;
            Depth_M = source.Depth_M;
            TopExpose = source.TopExpose;
            MultiDepth = source.MultiDepth;
            DesignedByUnitMass = source.DesignedByUnitMass;
            Concrete_Vol = source.Concrete_Vol;
            Concrete_Density = source.Concrete_Density;
            BlockOrigin = source.BlockOrigin;
        }//End Copy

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
        }//End save object data
    }
}
