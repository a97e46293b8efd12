namespace CydaZo
{
    /// <summary>
    /// A catalogue unit offered to the layout (GlobalVar.AllBlocksAvailable, BlocksAvailable) and
    /// the units the layout puts in a course.
    /// </summary>
    public class WallBlocks : BlockRec
    {
        public WallBlocks()
        {
        }//End Create

        public WallBlocks(cSaveItems items) : base(items)
        {
        }//End Create

        public WallBlocks(BlockRec source)
        {
            Copy(source);
        }//End Create
    }
}
