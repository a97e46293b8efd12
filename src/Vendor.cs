using System;

namespace CydaZo
{
    /// <summary>
    /// A block or grid vendor of the catalogue.
    /// </summary>
    public class Vendor
    {
        public string CompanyName;
        /// <summary>
        /// The vendor's block type; its StackMethod says how the units stack.
        /// </summary>
        public cBlockType BlockType;
        /// <summary>
        /// Block system the vendor's units are laid out with; the start copies it to
        /// GlobalVar.VendorBlockID.
        /// </summary>
        public TBlockID BlockID;

        public Vendor()
        {
            CompanyName = "";
            BlockType = new cBlockType();
        }//End Create

        public Vendor(cSaveItems items) : this()
        {
            if (items == null) return;
            CompanyName = items.GetValue("CompanyName", "");
            BlockType = new cBlockType(items.GetObjectItems("BlockType"));
            BlockID = (TBlockID)Enum.Parse(typeof(TBlockID), items.GetEnumValue("BlockID", TBlockID.None.ToString()));
        }//End Create
    }
}
