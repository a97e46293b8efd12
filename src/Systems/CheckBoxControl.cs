/*
 * Holds a pair of check boxes together with a key type, a name and an enabled flag; the
 * constructor only stores its five arguments.
 */
using System.Windows.Forms;

namespace CydaZo.Systems
{
  public class CheckBoxControl
  {
    public string KeyType { get; set; }
    public string Name { get; set; }
    public bool Enable { get; set; }
    public CheckBox SelectCheckBox { get; set; }
    public CheckBox FollowCheckBox { get; set; }

    public CheckBoxControl(string keytype, string name, bool enable, CheckBox selectcheckbox, CheckBox followcheckbox)
    {
      KeyType = keytype;
      Name = name;
      Enable = enable;
      SelectCheckBox = selectcheckbox;
      FollowCheckBox = followcheckbox;
    }
  }
}
