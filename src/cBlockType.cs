/*
 * Holds a block's type, version and vendor strings plus its stacking method, and can copy them or
 * persist them to a cSaveItems store under their property names.
 */
using System;

namespace CydaZo
{
    public class cBlockType
    {
        public string _BlockType { set; get; }
        public string _Version { set; get; }
        public string _vendor { set; get; }
        public TStackMethod StackMethod { set; get; }
     

        public cBlockType()
        {

        }
        
            public cBlockType(string blockType, string version, string vendor)
        {
            _BlockType = blockType;
            _Version = version;
            _vendor = vendor;
        }

        /// <summary>
        /// Copies all four properties; source must be non-null.
        /// </summary>
        public void Copy(cBlockType source)
        {
            _BlockType = source._BlockType;
            _Version = source._Version;
            _vendor = source._vendor;            
            StackMethod = source.StackMethod;
        }

        public cBlockType(cSaveItems items)
        {
            LoadObjectData(items);
        }

        public void LoadObjectData(cSaveItems items)
        {
            if (items != null)
            {
                _BlockType = items.GetValue("_BlockType", "");
                _Version = items.GetValue("_Version", "0.0.0.0");
                _vendor = items.GetValue("_vendor", "");
                StackMethod = (TStackMethod)Enum.Parse(typeof(TStackMethod), items.GetEnumValue("StackMethod", TStackMethod.SRW.ToString()));

            }
        }
        public void SaveObjectData(cSaveItems items)
        {
            if (items != null)
            {
                items.AddValue("_BlockType", _BlockType);
                items.AddValue("_Version", _Version);
                items.AddValue("_vendor", _vendor);
                items.AddEnumValue("StackMethod", StackMethod.ToString());

            }
        }
    }

}
