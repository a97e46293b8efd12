/*
 * Builds the main window with no file and checks that each named control is found exactly once
 * among its nested controls, and that the results box is read-only.
 */
using System.Windows.Forms;
using CydaZo;
using Xunit;

namespace CydaZo.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void MainWindowHoldsItsControls()
        {
            using (MainForm form = new MainForm(null))
            {
                foreach (string name in new[] { "btnOpen", "btnSave", "btnDesign", "btnRecalculate", "grpBlocks", "grpCaps", "txtResults" })
                    Assert.Single(form.Controls.Find(name, true));
                Assert.True(((TextBox)form.Controls.Find("txtResults", true)[0]).ReadOnly);
            }
        }
    }
}
