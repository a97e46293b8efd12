using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CydaZo.Systems
{
    /// <summary>
    /// Block panel of the BSK basket system: one box per unit, deeper units as follower boxes of
    /// the unit they follow (BlkTypeFollow). Ticking a unit clears every other selection
    /// (StackedSystemRoutines.BlockCheck_Click), so one basket is chosen at a time.
    /// </summary>
    public static class BSKStackedRoutines
    {
        public static GroupBox ButtonBox1 = null;
        public static GroupBox ButtonBox2 = null;
        public static BSKTagRecord Tags;
        public static List<CheckBoxOrder> CheckBoxOrders = new List<CheckBoxOrder>();
        static int hidespacing;

        private static CheckBox MakeCheckBox(WallBlocks block, int tag, bool hide)
        {
            string name = block.LongName;
            string btype = block.Blktype.Substring(0, 3);
            CheckBox result = new CheckBox();

            using (Graphics g = ButtonBox1.CreateGraphics())
                result.Height = (int)Math.Ceiling(g.MeasureString(name, result.Font, 495).Height);

            result.Text = name;
            result.Name = name;
            result.AutoSize = true;
            int skip = Convert.ToInt32(1.3 * result.Height);

            // Hidden boxes go in their own column; visible ones are placed in SortOrder below.
            if (hide)
            {
                result.Location = new Point(180, (hidespacing += 1) * skip);
                result.Visible = GlobalVar.ShowAllBlockChecks;
            }
            else
            {
                result.Location = new Point(skip / 2, skip);
                CheckBoxOrders.Add(new CheckBoxOrder(result, btype, block.SortOrder));
            }

            result.UseVisualStyleBackColor = true;
            result.Checked = false;
            result.Tag = tag;
            StackedSystemRoutines.CheckBoxControls.Add(new CheckBoxControl(btype, name, false, result, null));

            if (string.IsNullOrEmpty(block.BlkTypeFollow))
                result.Click += StackedSystemRoutines.BlockCheck_Click;
            else
            {
                // Follower boxes are ticked and cleared with the boxes they follow.
                result.Enabled = false;
                foreach (string s in block.BlkTypeFollow.Split('|'))
                    StackedSystemRoutines.CheckBoxControls.Add(new CheckBoxControl(s, name, false, null, result));
            }

            ButtonBox1.Controls.Add(result);
            return result;
        }

        /// <summary>
        /// Fills grpbox1 with a box per unit (Tag = index in blocks, which must be
        /// GlobalVar.AllBlocksAvailable); the system has no cap options, so grpbox2 is emptied and
        /// hidden.
        /// </summary>
        public static void PopulateBlockList(GroupBox grpbox1, GroupBox grpbox2, List<WallBlocks> blocks)
        {
            StackedSystemRoutines.CheckBoxes = grpbox1;
            ButtonBox1 = grpbox1;
            ButtonBox2 = grpbox2;
            ButtonBox1.Controls.Clear();
            ButtonBox2.Controls.Clear();
            ButtonBox2.Visible = false;
            CheckBoxOrders.Clear();
            StackedSystemRoutines.CheckBoxControls.Clear();
            hidespacing = 0;

            for (int index = 0; index < blocks.Count; index++)
            {
                WallBlocks block = blocks[index];
                string name = block.LongName;
                MakeCheckBox(block, index, block.BlockName == "" || (name.StartsWith("{") && name.EndsWith("}")));
            }

            CheckBoxOrders.Sort((p1, p2) => p1.SortOrder.CompareTo(p2.SortOrder));
            int row = 0;
            foreach (CheckBoxOrder cb in CheckBoxOrders)
                cb.CheckBox.Location = new Point(cb.CheckBox.Location.X, (row += 1) * cb.CheckBox.Location.Y);
        }

        private static int AssignBlock(WallBlocks wb)
        {
            GlobalVar.BlocksAvailable.Add(wb);
            if (GlobalVar.Preferences.DesignWithFullAnchors && wb.Custom1 != "NoAT")
                GlobalVar.BlocksAvailableNoAT.Add(wb);
            return GlobalVar.BlocksAvailable.Count - 1;
        }

        /// <summary>
        /// Adds the ticked units of group to GlobalVar.BlocksAvailable in panel order; the first
        /// ticked face unit (F and two digits) is the basket, Tags.F00.
        /// </summary>
        public static void SetBSKStackedBlockAvailable(GroupBox group)
        {
            Tags.F00 = -1;
            foreach (Control control in group.Controls)
            {
                CheckBox cb = control as CheckBox;
                if (cb == null || !cb.Checked || cb.Tag == null)
                    continue;

                int i = (int)cb.Tag;
                if (i < 0 || i >= GlobalVar.AllBlocksAvailable.Count)
                    continue;

                WallBlocks wb = GlobalVar.AllBlocksAvailable[i];
                int index = AssignBlock(wb);
                if (Tags.F00 < 0 && StackedSystemRoutines.CheckForExtender(wb.Blktype, 'F'))
                    Tags.F00 = index;
            }
        }
    }
}
