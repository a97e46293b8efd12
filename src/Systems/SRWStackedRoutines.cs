/*
 * Builds the block-selection checkboxes for a stacked wall system and turns the checked ones into
 * the working block set. PopulateBlockList must run first. It fills ButtonBox1 with a checkbox for
 * each block, tagged with the block's list position, stacks the visible ones by sort order, and
 * binds the six cap radio buttons in ButtonBox2 by control name. Clicking a checkbox built without
 * a follow list goes through StackedSystemRoutines and then UpdateCapOptions, which enables only
 * the cap styles that the checked C00, CH0 and C0D blocks allow. SetSRWStackedBlockAvailable later
 * reads a group's checked controls, appends each block to GlobalVar.BlocksAvailable, and records
 * its index in Tags and StackData.Tags according to the block type prefix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CydaZo.Routines;

namespace CydaZo.Systems
{
	public static class SRWStackedRoutines
    {
        public static UserControl FaceForm = null;
        /// <summary>
        /// ButtonBox1 holds the block checkboxes and ButtonBox2 holds the cap radio buttons; both
        /// are assigned by PopulateBlockList.
        /// </summary>
        public static GroupBox ButtonBox1 = null;
        public static GroupBox ButtonBox2 = null;
        /// <summary>
        /// Set to the checkbox of the last block whose Blktype is exactly "C00" or "F00", as
        /// PopulateBlockList goes through the list.
        /// </summary>
        public static CheckBox cbC00 = null;
        public static CheckBox cbF00 = null;

        /// <summary>
        /// Found by control name in PopulateBlockList; UpdateCapOptions does nothing while any of
        /// them is null.
        /// </summary>
        public static RadioButton rbNoneCap = null;
        public static RadioButton rbVELNONORSteppedCap = null;
        public static RadioButton rbDoubleCap = null;
        public static RadioButton rbHalfOpenCap = null;
        public static RadioButton rbHalfClosedCap = null;
        public static RadioButton rbDualSteppedCap = null;

        /// <summary>
        /// Count of hidden checkboxes placed so far, reset to 0 by PopulateBlockList; the n-th
        /// hidden box gets y = n * skip.
        /// </summary>
        static int hidespacing;
        /// <summary>
        /// Indexes into GlobalVar.BlocksAvailable for each block type, or -1 when no block of that
        /// type is chosen.
        /// </summary>
        public static SRWTagRecord Tags;
        /// <summary>
        /// Visible checkboxes only, each with its sort order; PopulateBlockList uses the list to
        /// stack them into rows.
        /// </summary>
        public static List<CheckBoxOrder> CheckBoxOrders = new List<CheckBoxOrder>();

        /// <summary>
        /// Keeps at least one of the C00 and F00 boxes checked by checking both when neither is.
        /// Does nothing if either box was not found.
        /// </summary>
        public static void CheckC00F00()
        {
            if (cbC00 == null) return;
            if (cbF00 == null) return;

            if (!cbC00.Checked && !cbF00.Checked)
            {
                cbC00.Checked = true;
                cbF00.Checked = true;
            }
        }

        public static void BlockCheck_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Recomputes which cap styles can be chosen from the block checkboxes that are checked
        /// now. Any radio returns early while null, and all six are set in PopulateBlockList after
        /// ButtonBox1, so ButtonBox1 is set whenever this runs past the guards.
        /// </summary>
        public static void UpdateCapOptions(bool layoutMode)
        {
            if (rbNoneCap == null) return;
            if (rbVELNONORSteppedCap == null) return;
            if (rbDoubleCap == null) return;
            if (rbHalfOpenCap == null) return;
            if (rbHalfClosedCap == null) return;
            if (rbDualSteppedCap == null) return;

            // ButtonBox2 visibility is only ever turned on here; outside layout mode it is left as
            // it is.
            if (layoutMode)
            {
                ButtonBox2.Visible = true;
                rbNoneCap.Enabled = true;
            }

            // Every call starts with all five cap styles disabled, so the result depends only on
            // the current checks and not on an earlier call.
            rbVELNONORSteppedCap.Enabled = false;
            rbDoubleCap.Enabled = false;
            rbHalfOpenCap.Enabled = false;
            rbHalfClosedCap.Enabled = false;
            rbDualSteppedCap.Enabled = false;

            bool faceblock = false;
            bool pierblock = false;
            bool facestep = false;
            double width = 0.0;
            double height = 0.0;

            foreach (Control ctrl in ButtonBox1.Controls)
            {
                if (ctrl is CheckBox)
                {
                    CheckBox box = ctrl as CheckBox;
                    // The Tag is the block's position set by MakeCheckBox, and it is used here as
                    // an index into GlobalVar.AllBlocksAvailable; indexes out of range are
                    // skipped.
                    int index = (int)box.Tag;

                    if (index >= 0 && index < GlobalVar.AllBlocksAvailable.Count)
                    {
                        BlockRec rec = GlobalVar.AllBlocksAvailable[index];

                        if (rec.Blktype == "C00" && box.Checked)
                        {
                            faceblock = true;
                            // If several C00 boxes are checked, the size of the last one in
                            // control order is used.
                            width = rec.Width_M;
                            height = rec.Height_M;
                        }

                        if (rec.Blktype == "CH0" && box.Checked)
                            pierblock = true;

                        if (rec.Blktype == "C0D" && box.Checked)
                            facestep = true;
                    }
                }
            }

            if (faceblock)
            {
                // Exact double comparison. For example, FaceBlockWidth 1.2 and FaceBlockHeight 0.6
                // with a checked C00 of 1.2 by 0.3 enables the double cap; a height of 0.6 does
                // not.
                if (width == GlobalVar.FaceBlockWidth && height == GlobalVar.FaceBlockHeight / 2.0)
                    rbDoubleCap.Enabled = true;

                // Half-open needs a checked pier block (CH0); half-closed also needs the double
                // cap to be allowed.
                rbHalfOpenCap.Enabled = pierblock;
                rbHalfClosedCap.Enabled = pierblock && rbDoubleCap.Enabled;
            }

            if (facestep)
            {
                rbVELNONORSteppedCap.Enabled = true;
                // Dual stepped needs both a step block (C0D) and a face block (C00).
                rbDualSteppedCap.Enabled = faceblock;
            }

            // A checked style that has just been disabled falls back to None, so no disabled radio
            // stays selected.
            if (!rbVELNONORSteppedCap.Enabled && rbVELNONORSteppedCap.Checked) rbNoneCap.Checked = true;
            if (!rbDoubleCap.Enabled && rbDoubleCap.Checked) rbNoneCap.Checked = true;
            if (!rbHalfOpenCap.Enabled && rbHalfOpenCap.Checked) rbNoneCap.Checked = true;
            if (!rbHalfClosedCap.Enabled && rbHalfClosedCap.Checked) rbNoneCap.Checked = true;
            if (!rbDualSteppedCap.Enabled && rbDualSteppedCap.Checked) rbNoneCap.Checked = true;
        }

        public static void BlockCheck_Click(object sender, EventArgs e)
        {
            // The shared handler runs first, so cap availability is computed from the checkbox
            // states as they stand after that handler has run.
            StackedSystemRoutines.BlockCheck_Click(sender, e);
            UpdateCapOptions(GlobalVar.LayoutMode);
        }

        /// <summary>
        /// Creates one block checkbox in ButtonBox1. tag is the block's list position. A non-empty
        /// select registers the box as a slave CheckBoxControl, and a non-empty follow (split on
        /// '|') registers it as a master for each entry.
        /// </summary>
        private static CheckBox MakeCheckBox(string name, string order, int tag, int offset, string btype, string select, string follow, bool hide)
        {
            string text = name;
            CheckBox result = new CheckBox();

            using (Graphics g = ButtonBox1.CreateGraphics())
            {
                // Measures the label at a wrap width of 495 pixels so the box's height fits the
                // wrapped text.
                SizeF size = g.MeasureString(text, result.Font, (488 + 7));
                result.Text = text;
                result.Height = (int)Math.Ceiling(size.Height);
            }

            result.Text = text;
            result.AutoSize = true;

            // Row pitch is 1.3 times the box height, rounded. For example, a height of 17 gives
            // 22.1, which becomes 22.
            int skip = Convert.ToInt32(1.3 * result.Height);

            result.Name = text;
            result.Size = new Size(66, 17);

            if (hide)
            {
                // Hidden boxes form a separate column at x 180. hidespacing is incremented before
                // use, so the first hidden box sits at y = skip.
                result.Location = new Point(180, (hidespacing += 1) * skip);
                result.Visible = GlobalVar.ShowAllBlockChecks;
            }
            else
            {
                // Integer half of skip; with skip 22 and offset 0 the box goes to (11, 22). Its y
                // is later multiplied by its row number in PopulateBlockList.
                result.Location = new Point(offset + (skip / 2), skip);
                CheckBoxOrders.Add(new CheckBoxOrder(result, btype, order));
            }

            result.UseVisualStyleBackColor = true;
            result.Checked = false;
            result.Tag = tag;
            result.CheckedChanged += BlockCheck_CheckedChanged;

            if (!string.IsNullOrEmpty(select))
            {
                CheckBoxControl controlslave = new CheckBoxControl(select, name, false, result, null);
                StackedSystemRoutines.CheckBoxControls.Add(controlslave);
            }

            if (string.IsNullOrEmpty(follow))
            {
                // This comes out as Enabled = true unless the name ends with "NF}".
                result.Enabled = !name.EndsWith("NF}") ? result.Enabled = true : false;
                // Only boxes with no follow list get the click handler that refreshes the cap
                // options.
                result.Click += BlockCheck_Click;
            }
            else
            {
                // Boxes with a follow list start disabled and get no Click handler here.
                result.Enabled = false;
                string[] follows = follow.Split('|');

                foreach (string s in follows)
                {
                    CheckBoxControl controlmaster = new CheckBoxControl(s, name, false, null, result);
                    StackedSystemRoutines.CheckBoxControls.Add(controlmaster);
                }
            }

            ButtonBox1.Controls.Add(result);
            return result;
        }

        /// <summary>
        /// Rebuilds the block checkboxes from blocks and binds the cap radios. It throws if any of
        /// the six radios is missing from grpbox2.
        /// </summary>
        public static void PopulateBlockList(GroupBox grpbox1, GroupBox grpbox2, List<WallBlocks> blocks)
        {
            // pass in options for checkboxes
            StackedSystemRoutines.CheckBoxes = grpbox1;
            ButtonBox1 = grpbox1;
            ButtonBox2 = grpbox2;

            // The checkboxes, row order list and CheckBoxControls are all cleared so that repeated
            // calls do not pile up entries.
            ButtonBox1.Controls.Clear();

            int index = 0;
            hidespacing = 0;

            CheckBoxOrders.Clear();
            StackedSystemRoutines.CheckBoxControls.Clear();

            foreach (WallBlocks block in blocks)
            {
                // Blktype must have at least three characters, or Substring throws. The
                // three-letter prefix is passed both as the type and as the select key.
                string btype = block.Blktype.Substring(0, 3);
                string name = block.LongName;
                CheckBox cb = null;

                // A block with an empty BlockName or a LongName wrapped in braces gets a hidden
                // checkbox with no sort order.
                if (block.BlockName == "" || (name.StartsWith("{") && name.EndsWith("}")))
                    cb = MakeCheckBox(block.LongName, "", index, 0, btype, btype, block.BlkTypeFollow, true);
                else
                    cb = MakeCheckBox(block.LongName, block.SortOrder, index, 0, btype, btype, block.BlkTypeFollow, false);

                if (block.Blktype == "C00")
                    cbC00 = cb;

                if (block.Blktype == "F00")
                    cbF00 = cb;

                // index is the block's position in blocks. Later lookups use it as an index into
                // GlobalVar.AllBlocksAvailable, so both lists must be in the same order.
                index += 1;
            }

            // List.Sort is not stable, so boxes with equal sort orders may end up in any order
            // among themselves.
            CheckBoxOrders.Sort((p1, p2) => p1.SortOrder.CompareTo(p2.SortOrder));

            int row = 0;

            foreach (CheckBoxOrder cb in CheckBoxOrders)
            {
                int x = cb.CheckBox.Location.X;
                int y = cb.CheckBox.Location.Y;
                // Every visible box still has y = skip, so the n-th box in sort order lands at n *
                // skip. With skip 22 the rows fall at 22, 44, 66.
                cb.CheckBox.Location = new Point(x, (row += 1) * y);
            }

            foreach (Control ctrl in ButtonBox2.Controls)
            {
                if (ctrl is RadioButton)
                {
                    if (ctrl.Name == "rbnNoneCap") rbNoneCap = ctrl as RadioButton;
                    if (ctrl.Name == "rbnDoubleCap") rbDoubleCap = ctrl as RadioButton;
                    if (ctrl.Name == "rbnHalfOpenCap") rbHalfOpenCap = ctrl as RadioButton;
                    if (ctrl.Name == "rbnHalfClosedCap") rbHalfClosedCap = ctrl as RadioButton;
                    if (ctrl.Name == "rbnVELNONORSteppedCap") rbVELNONORSteppedCap = ctrl as RadioButton;
                    if (ctrl.Name == "rbnDualSteppedCap") rbDualSteppedCap = ctrl as RadioButton;
                }
            }

            // Stops here if any of the six cap radios cannot be found by name.
            if (rbNoneCap == null || rbDoubleCap == null || rbHalfOpenCap == null || rbHalfClosedCap == null || rbVELNONORSteppedCap == null || rbDualSteppedCap == null)
                throw new Exception();
        }

        /// <summary>
        /// Appends the block to GlobalVar.BlocksAvailable and returns its new index; if the list
        /// held 3 blocks, the result is 3. With DesignWithFullAnchors on, any block not marked
        /// "NoAT" in Custom1 is also added to BlocksAvailableNoAT.
        /// </summary>
        private static int AssignBlock(WallBlocks wb)
        {
            GlobalVar.BlocksAvailable.Add(wb);

            // add to secondary list, if applicable (no anchorages)
            if (GlobalVar.Preferences.DesignWithFullAnchors && wb.Custom1 != "NoAT")
                GlobalVar.BlocksAvailableNoAT.Add(wb);

            return GlobalVar.BlocksAvailable.Count - 1;
        }

        /// <summary>
        /// Builds the working block set from the checked controls of group. Tags are first reset to
        /// -1 so that a type with no checked block keeps -1. Each checked control's Tag indexes
        /// GlobalVar.AllBlocksAvailable.
        /// </summary>
        public static void SetSRWStackedBlockAvailable(GroupBox group)
        {
            StackData.CreateTags();
            GlobalVar.FirstFace = "";

            int face_block_index = -1;

            Tags.C00 = -1;
            Tags.C0D = -1;
            Tags.CH0 = -1;
            Tags.C0H = -1;
            Tags.CHH = -1;
            Tags.F00 = -1;
            Tags.FH0 = -1;
            Tags.FH01 = -1;
            Tags.FLC = -1;
            Tags.FLC1 = -1;
            Tags.FRC = -1;
            Tags.FRC1 = -1;
            Tags.FQ1 = -1;
            Tags.FQ2 = -1;
            Tags.FQ3 = -1;

            StackData.LeftTopCornerTag = -1;
            StackData.RightTopCornerTag = -1;
            StackData.LeftFaceCornerTag = -1;
            StackData.RightFaceCornerTag = -1;

            int tag = -1;
            int max = GlobalVar.AllBlocksAvailable.Count;

            for (int control = 0; control < group.Controls.Count; control += 1)
            {
                tag = -1;

                if (group.Controls[control] is RadioButton)
                {
                    RadioButton rb = group.Controls[control] as RadioButton;

                    // A radio or checkbox counts only when it is checked and has a Tag; otherwise
                    // tag stays -1 and the control is skipped.
                    if (rb.Checked && rb.Tag != null)
                        tag = (int)rb.Tag;
                }

                if (group.Controls[control] is CheckBox)
                {
                    CheckBox cb = group.Controls[control] as CheckBox;

                    if (cb.Checked && cb.Tag != null)
                        tag = (int)cb.Tag;
                }

                if (tag >= 0 && tag < max)
                {
                    WallBlocks wb = GlobalVar.AllBlocksAvailable[tag];

                    // The prefix tests run in order and the first match wins. A block type that
                    // matches none of them is not added at all.
                    if (wb.Blktype.StartsWith("C00"))
                    {
                        // A C00 block also becomes the base block for the CU, cap and CDL/CDR
                        // tags; if several are checked, the last one overwrites the earlier ones.
                        StackData.Tags[(int)TagEnum.C00].BlockIndex = Tags.C00 = AssignBlock(wb);
                        StackData.Tags[(int)TagEnum.CU].BlockIndex = Tags.C00;
                        StackData.Tags[(int)TagEnum.BlockCaps].BlockIndex = Tags.C00;
                        StackData.Tags[(int)TagEnum.BlockCaps].BlockIndexU = Tags.C00;
                        StackData.Tags[(int)TagEnum.CDL].BlockIndex = Tags.C00;
                        StackData.Tags[(int)TagEnum.CDR].BlockIndex = Tags.C00;
                    }
                    else if (wb.Blktype.StartsWith("C0D"))
                    {
                        Tags.C0D = AssignBlock(wb);
                        StackData.Tags[(int)TagEnum.CDC].BlockIndex = Tags.C0D;
                    }
                    else if (wb.Blktype.StartsWith("C-D"))
                    {
                        // A "C-D" block is stored under the type "C0D" and then treated like a C0D
                        // block.
                        wb.Blktype = "C0D";
                        Tags.C0D = AssignBlock(wb);
                        StackData.Tags[(int)TagEnum.CDC].BlockIndex = Tags.C0D;
                    }
                    else if (wb.Blktype.StartsWith("CH0"))
                    {
                        Tags.CH0 = AssignBlock(wb);

                        StackData.Tags[(int)TagEnum.BlockCapsEnd].BlockIndex = Tags.CH0;
                        StackData.Tags[(int)TagEnum.CHr].BlockIndex = Tags.CH0;
                        StackData.Tags[(int)TagEnum.CHl].BlockIndex = Tags.CH0;
                        StackData.Tags[(int)TagEnum.CDL].BlockIndexU = Tags.CH0;
                        StackData.Tags[(int)TagEnum.CDR].BlockIndexU = Tags.CH0;
                    }
                    else if (wb.Blktype.StartsWith("CH-"))
                    {
                        // Only Tags.CH0 is set here; the StackData tags that the CH0 branch fills
                        // are left as they are.
                        wb.Blktype = "CH0";
                        Tags.CH0 = AssignBlock(wb);
                    }
                    else if (wb.Blktype.StartsWith("C0H"))
                    {
                        Tags.C0H = AssignBlock(wb);
                    }
                    else if (wb.Blktype.StartsWith("CHH"))
                        Tags.CHH = AssignBlock(wb);
                    else if (StackedSystemRoutines.CheckForExtender(wb.Blktype, 'F'))
                    {
                        // This face-extender test runs before the FH0, FLC, FRC and FQ tests, so
                        // any type it accepts is handled here. A block whose name ends in "nf" is
                        // skipped entirely unless UseNoFinesBlock allows it.
                        if (wb.BlockName.EndsWith("nf") && !Routines.Routines.UseNoFinesBlock(wb))
                        {
                            continue;
                        }

                        // For example, if F02 is seen first and then F01 with a lower index, F01
                        // replaces F02 as FirstFace. With equal indexes the strict comparison
                        // keeps the first one.
                        int bindex = StackedSystemRoutines.GetBlockIndex(wb.Blktype);

                        // Only the block chosen here, the one with the lowest type number, becomes
                        // FirstFace and later F00. Other face blocks are still added to the set.
                        if (GlobalVar.FirstFace == "" || bindex < StackedSystemRoutines.GetBlockIndex(GlobalVar.FirstFace))
                        {
                            face_block_index = AssignBlock(wb);
                            GlobalVar.FirstFace = wb.Blktype;
                        }
                        else
                            AssignBlock(wb);
                    }
                    else if (wb.Blktype.StartsWith("FH0"))
                    {
                        // The first FH0 fills FH0 and the B4e/B4T5e tags. Each later FH0
                        // overwrites FH01, so the last one seen is kept there.
                        if (Tags.FH0 == -1)
                        {
                            Tags.FH0 = AssignBlock(wb);

                            StackData.Tags[(int)TagEnum.B4e].BlockIndex = Tags.FH0;
                            StackData.Tags[(int)TagEnum.B4T5e].BlockIndex = Tags.FH0;
                        }
                        else
                            Tags.FH01 = AssignBlock(wb);
                    }
                    else if (wb.Blktype.StartsWith("FH-"))
                    {
                        // An "FH-" block is stored as FH0 and always overwrites FH0 and its two
                        // tags, whether or not an FH0 was already chosen.
                        wb.Blktype = "FH0";
                        Tags.FH0 = AssignBlock(wb);

                        StackData.Tags[(int)TagEnum.B4e].BlockIndex = Tags.FH0;
                        StackData.Tags[(int)TagEnum.B4T5e].BlockIndex = Tags.FH0;
                    }
                    else if (wb.Blktype.StartsWith("FLC"))
                    {
                        // Same rule as FH0: the first block goes to FLC and the last later one to
                        // FLC1; FRC works the same way with FRC1.
                        if (Tags.FLC == -1)
                            Tags.FLC = AssignBlock(wb);
                        else
                            Tags.FLC1 = AssignBlock(wb);
                    }
                    else if (wb.Blktype.StartsWith("FRC"))
                    {
                        if (Tags.FRC == -1)
                            Tags.FRC = AssignBlock(wb);
                        else
                            Tags.FRC1 = AssignBlock(wb);
                    }
                    else if (wb.Blktype.StartsWith("FQ1"))
                        Tags.FQ1 = AssignBlock(wb);
                    else if (wb.Blktype.StartsWith("FQ2"))
                        Tags.FQ2 = AssignBlock(wb);
                    else if (wb.Blktype.StartsWith("FQ3"))
                        Tags.FQ3 = AssignBlock(wb);
                }
            }

            // assign the face block
            if (face_block_index >= 0)
            {
                // The face block is only known once every control has been seen, so F00 and the
                // B4/B4T5 tags are set after the loop. Without a face block, F00 stays -1.
                Tags.F00 = face_block_index;
                StackData.Tags[(int)TagEnum.B4].BlockIndex = Tags.F00;
                StackData.Tags[(int)TagEnum.B4T5].BlockIndex = Tags.F00;
            }
        }
    }
}
