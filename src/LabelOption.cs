namespace CydaZo
{
    /// <summary>
    /// An alternative drawing of a catalogue unit (a corner, an end cap or another layer), picked
    /// by the block systems when a layout calls for it.
    /// </summary>
    public class LabelOption
    {
        public BlockLabelType LabelType;
        public string DrawingName;
        public string LayerName;

        public LabelOption(cSaveItems items)
        {
            LabelType = (BlockLabelType)System.Enum.Parse(typeof(BlockLabelType), items.GetEnumValue("LabelType", BlockLabelType.Normal.ToString()));
            DrawingName = items.GetValue("DrawingName", "");
            LayerName = items.GetValue("LayerName", "");
        }//End Create
    }
}
