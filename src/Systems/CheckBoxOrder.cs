/*
 * Pairs a check box with a block-type string and a sort-order string, all three set once by the
 * constructor.
 */
using System.Windows.Forms;

namespace CydaZo.Systems
{
  public class CheckBoxOrder
  {
    public CheckBox CheckBox { get; set; }
    public string BlkType { get; set; }
    public string SortOrder { get; set; }
    public CheckBoxOrder(CheckBox checkbox, string blktype, string sortorder)
    {
      CheckBox = checkbox;
      BlkType = blktype;
      SortOrder = sortorder;
    }
  }
}
