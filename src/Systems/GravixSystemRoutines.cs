/*
 * Builds and reads back a WinForms block-selection screen. PopulateBlockList fills a group box
 * with one radio per barrier-type block, a synthetic "Top" radio, and leveling/top check boxes,
 * and fills a panel with check boxes for the other block types. Radio clicks go through SetEnables
 * and SetTopEnables to show only the check boxes that fit the chosen radio. Panel check boxes
 * support Alt (whole column) and Ctrl (range) toggling and push their state to follower boxes.
 * SetGravixBlockAvailable turns the checked controls' tags back into blocks appended to
 * GlobalVar.BlocksAvailable and records per-category indexes in Tags. InitLines sets the shared
 * stem points that AddStem then draws from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.Json;
using System.Windows.Forms;

namespace CydaZo.Systems
{
    public static class GravixSystemRoutines
    {
        /// <summary>
        /// Set by PopulateBlockList. Only SetEnables tolerates null; every other routine here reads
        /// it directly, so PopulateBlockList has to run first.
        /// </summary>
        public static GroupBox ButtonBox = null;
        public static Panel ButtonPanel = null;
        public static List<CheckBoxOrder> CheckBoxOrders = new List<CheckBoxOrder>();
        /// <summary>
        /// While set, CheckButton_Click returns at once; it is raised during bulk Alt/Ctrl updates
        /// and cleared in the handler's finally block.
        /// </summary>
        static bool CheckUpdating = false;
        /// <summary>
        /// Ctrl-click range anchor: whether an anchor is stored, plus its checked state, its x
        /// position (column) and its tag, captured on the first Ctrl-click and used on the second.
        /// </summary>
        static bool CheckControlOn = false;
        static bool CheckChecked = false;
        static int CheckLeft = 0;
        static int CheckTag = 0;
        static List<WallBlocks> HalfBlocks = new List<WallBlocks>();

        /// <summary>
        /// Each field holds the BlocksAvailable index of the first chosen block of its category, or
        /// -1 when none was chosen; SetGravixBlockAvailable resets and fills them.
        /// </summary>
        public static GravixTagRecord Tags;

        /// <summary>
        /// @brief Retrieves the height of a block based on its type code.
        /// 
        /// Compares the beginning of each block's type string with the provided code
        /// to find a match and return the corresponding height. If no block matches,
        /// defaults to returning 1.
        /// </summary>
        /// <param name="code">The string code identifying the block type.</param>
        /// <returns>The height of the matching block, or 1 if not found.</returns>
        public static double GetBlockHeight(string code)
        {
            // An empty code gives n = 0, which matches every Blktype, so the first block's height
            // is returned.
            int n = code.Length;
            foreach (BlockRec b in GlobalVar.BlocksAvailable)
            {
                // This is a prefix match against the first n characters; a Blktype shorter than
                // the code does not match. The first match in list order wins.
                if (b.Blktype.Length >= n && b.Blktype.Substring(0, n) == code) return b.Height_M;
            }
            // Also reached when BlocksAvailable is empty.
            return 1.0;
        }

        /// <summary>
        //       GetBlockWidth - obtain the width of a block, given the blktype string code
        /// </summary>
        /// <param name="code"> string blktype</param>
        /// <returns>width</returns>

        public static double GetBlockWidth(string code)
        {
            int n = code.Length;
            foreach (BlockRec b in GlobalVar.BlocksAvailable)
            {
                // Same prefix rule as GetBlockHeight; with code "E9", a block typed "E90" matches,
                // while a block typed "E" does not because it is shorter than the code.
                if (b.Blktype.Length >= n && b.Blktype.Substring(0, n) == code) return b.Width_M;
            }
            return 1.0;
        }
        /// <summary>
        /// Visual Block Layout Routines
        /// </summary>
        /// <param name="btype"></param>
        /// <returns></returns>
        public static bool IsBarrier(String btype)
        {
            // Only the first two characters count: "E90" gives "E9" and is a barrier, while "T01"
            // gives "T0" and is not. Substring throws ArgumentOutOfRangeException for a type
            // shorter than two characters.
            String b2 = btype.Substring(0, 2);
            return (b2 == "TB" || b2 == "PP" || b2 == "E9");
        }

        public static void SetTopEnables(RadioButton rb)
        {
            // Only controls in ButtonBox are touched; the panel check boxes keep their visibility
            // and enabled state whatever radio is chosen.
            foreach (Control c in ButtonBox.Controls)
            {
                if (c is CheckBox)
                {
                    // These tests read the first letter of the label, which is the block's
                    // LongName, whereas PopulateBlockList sorts boxes into columns by the first
                    // letter of Blktype.
                    CheckBox checkb = c as CheckBox;
                    // Leveling boxes are shown and enabled only when Top is not the chosen radio,
                    // and top boxes only when it is, so hidden boxes add no blocks. The E90 combo
                    // follows the E90 radio.
                    if (checkb.Text[0] == 'L')
                    {
                        checkb.Visible = checkb.Enabled = (rb.Text != "Top");
                    }
                    if (checkb.Text[0] == 'T')
                    {
                        checkb.Visible = checkb.Enabled = (rb.Text == "Top");
                    }
                }
                else
                   if (c is ComboBox)
                {
                    ComboBox comb = c as ComboBox;
                    // Only visibility changes; the combo stays enabled, and
                    // SetGravixBlockAvailable reads it whether or not it is shown.
                    comb.Visible = (rb.Text == "E90");
                }
            }
        }

        public static void SetEnables(RadioButton rbx)
        {
            bool barriercheck = false;
            bool topcheck = false;
            RadioButton rb = null;
            RadioButton rbtop = null;

            // Lets callers invoke this before any list has been built.
            if (ButtonBox == null) return;

            if (ButtonBox.Controls.Count > 0)
            {
                foreach (Control c in ButtonBox.Controls)
                {
                    if (c is RadioButton)
                    {
                        // When rbx is given, every radio pass examines rbx itself, so the loop
                        // only decides whether rbx is a checked barrier or a checked Top radio.
                        // With null, each radio is examined in turn and the last checked barrier
                        // or Top radio wins.
                        RadioButton lrb = (rbx == null) ? c as RadioButton : rbx;
                        if (IsBarrier(lrb.Text))
                        {
                            if (lrb.Checked)
                            {
                                barriercheck = true;
                                rb = lrb;
                            }
                        }
                        if (lrb.Text == "Top")
                        {
                            if (lrb.Checked)
                            {
                                topcheck = true;
                                rb = rbtop = lrb;
                            }
                        }
                    }
                }
                if (!barriercheck && !topcheck && (rbtop != null))
                {
                    rbtop.Checked = true;
                    rb = rbtop;
                    barriercheck = true;
                }
            }
            // If no checked barrier or Top radio was found, visibility stays as it was.
            if (rb != null) SetTopEnables(rb);
        }

        /// <summary>
        /// Visual and Control Routines
        /// </summary>
        //  TAKE CARE TO SELECT A TOP BLOCK
        public static void CheckForTopRadio()
        {
            bool barriercheck = false;
            RadioButton rbtop = null;

            // Called at the end of PopulateBlockList, after every radio has been created
            // unchecked.
            if (ButtonBox.Controls.Count > 0)
            {
                foreach (Control c in ButtonBox.Controls)
                {
                    if (c is RadioButton)
                    {
                        RadioButton rb = c as RadioButton;
                        if (IsBarrier(rb.Text)) if (rb.Checked) barriercheck = true;
                        if (rb.Text == "Top") rbtop = rb;
                    }
                }
                // With no barrier chosen, for example on first build, Top becomes the selection.
                // Because radios in one container are mutually exclusive, this also unchecks any
                // other radio; SetEnables(null) then applies the matching visibility.
                if (!barriercheck && (rbtop != null)) rbtop.Checked = true;
            }
            SetEnables(null);
        }

        /// <summary>
        /// Routine to determine valid config for one leveling block
        //  check for one top block for an exit barrier type
        /// </summary>
        public static bool GravixValid()
        {
            // Only the first checked radio in control order decides. Top needs at least one
            // checked box labelled with 'T', and a barrier needs one labelled with 'L'. Only the
            // checked state is looked at, not visibility.
            bool nonbottomcheck = false;
            foreach (Control c in ButtonBox.Controls)
            {
                if (c is RadioButton)
                {
                    RadioButton rb = c as RadioButton;
                    if (rb.Checked)
                    {
                        if (rb.Text=="Top")
                        {
                            foreach (Control c1 in ButtonBox.Controls)
                            {
                                if (c1 is CheckBox)
                                {
                                    CheckBox cb = (c1 as CheckBox);
                                    if (cb.Text[0]=='T' && cb.Checked)
                                    {
                                        nonbottomcheck = true;
                                        return (nonbottomcheck);
                                    }
                                }
                            }
                            MessageBox.Show("One or more Top Blocks must be Checked", "Error");
                            return (nonbottomcheck);
                        }
                        if (IsBarrier(rb.Text))
                        {
                            foreach (Control c1 in ButtonBox.Controls)
                            {
                                if (c1 is CheckBox)
                                {
                                    CheckBox cb = (c1 as CheckBox);
                                    if (cb.Text[0] == 'L' && cb.Checked)
                                    {
                                        nonbottomcheck = true;
                                        return (nonbottomcheck);
                                    }
                                }
                            }
                            MessageBox.Show("One or more Leveling Blocks must be Checked", "Error");
                            return (nonbottomcheck);
                        }
                    }
                }
            }
            // Reached when no radio is checked, or when the checked radio is neither Top nor a
            // barrier. This message box uses the default caption.
            MessageBox.Show("Invalid Gravix Block Selection");
            return (nonbottomcheck);
        }
        /// <summary>
        /// Attached to every radio in MakeRadioButton; passing the clicked radio makes SetEnables
        /// judge only that one.
        /// </summary>
        public static void RadioButton_Click(object sender, EventArgs e)
        {
            if (sender is RadioButton)
            {
                RadioButton rb = sender as RadioButton;
                SetEnables(rb);
            }
        }

        /// <summary>
        /// updated twinning gates
        /// </summary>
        /// <param name="check">the check box being updated</param>

        private static void UpdatedFollowers(CheckBox check)
        {
            // Tag has to be a boxed int, as MakeCheckBox sets it, or the cast below throws.
            if (check == null) return;

            // The tag is the block's position in the list given to PopulateBlockList and is looked
            // up here in GlobalVar.AllBlocksAvailable, so both lists need the same order.
            int tag = (int)check.Tag;
            if (tag >= 0 && tag < GlobalVar.AllBlocksAvailable.Count)
            {
                BlockRec b0 = GlobalVar.AllBlocksAvailable[tag];
                String keyb0 = b0.BlockKey;
                String type = b0.Blktype;

                // MakeCheckBox adds entries to this list whenever a follow value is given.
                foreach (CheckBoxControl tgt in StackedSystemRoutines.CheckBoxControls)
                {
                    if (tgt.FollowCheckBox == null) continue;

                    String ch0 = tgt.KeyType;  // switch
                    if (!string.IsNullOrEmpty(ch0))
                    {
                        // A key longer than three characters is compared with BlockKey, a shorter
                        // one with Blktype, and both tests need exact equality. For example, a key
                        // "X1" follows only blocks whose Blktype is exactly "X1".
                        if (ch0.Length > 3)
                        {
                            if (ch0 == keyb0) tgt.FollowCheckBox.Checked = check.Checked;
                        }
                        else
                        {
                            if (ch0 == type) tgt.FollowCheckBox.Checked = check.Checked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Three modes depend on the modifier keys. Alt copies the clicked state to its whole
        /// column. Ctrl sets an anchor on the first click and fills a range on the second. A plain
        /// click clears the highlight.
        /// </summary>
        public static void CheckButton_Click(object sender, EventArgs e)
        {
            if (CheckUpdating) return;
            try
            {
                if (sender is CheckBox)
                {
                    CheckBox cbx = sender as CheckBox;
                    int tagno = (int)cbx.Tag;
                    if (Control.ModifierKeys.HasFlag(Keys.Alt))
                    {
                        //  press alt key to allow individual to affect column
                        CheckUpdating = true;
                        foreach (Control c in ButtonPanel.Controls)
                        {
                            if (c is CheckBox)
                            {
                                CheckBox cbx1 = c as CheckBox;
                                // A column is any set of boxes with equal Left. PopulateBlockList
                                // gives each panel category its own x offset (0, 50 or 110, plus
                                // half a row), so a column is one category. Followers are updated
                                // for every box, changed or not.
                                if (cbx1.Left == cbx.Left) cbx1.Checked = cbx.Checked;
                                UpdatedFollowers(cbx1);
                            }
                        }
                    }
                    else
                    if (Control.ModifierKeys.HasFlag(Keys.Control))
                    {
                        if (CheckControlOn)
                        {
                            CheckUpdating = true;
                            foreach (Control c in ButtonPanel.Controls)
                            {
                                if (c is CheckBox)
                                {
                                    CheckBox cbx1 = c as CheckBox;
                                    // Both clicks must fall in the anchor's column; otherwise
                                    // nothing changes, although highlights are still cleared and
                                    // the anchor dropped.
                                    if (cbx.Left == CheckLeft && cbx1.Left == CheckLeft)
                                    {
                                        int tagno1 = (int)cbx1.Tag;
                                        // Tags rise with position in the block list, and within
                                        // one column with row order. For example, an anchor at tag
                                        // 3 left checked, followed by a Ctrl-click on tag 7 in the
                                        // same column, sets tags 3 to 7 to checked; 305 handles
                                        // the reverse direction.
                                        if (tagno > CheckTag && tagno1 >= CheckTag && tagno1 <= tagno) cbx1.Checked = CheckChecked;
                                        if (tagno < CheckTag && tagno1 <= CheckTag && tagno1 >= tagno) cbx1.Checked = CheckChecked;
                                    }
                                    cbx1.BackColor = Color.Transparent;
                                    UpdatedFollowers(cbx1);
                                }
                            }
                            CheckControlOn = false;
                        }
                        else
                        {
                            cbx.BackColor = Color.LightGray;
                            // The stored state is the one after this click toggled the box, and it
                            // becomes the state the range receives.
                            CheckChecked = cbx.Checked;
                            CheckLeft = cbx.Left;
                            CheckTag = (int)cbx.Tag;
                            CheckControlOn = true;
                        }
                    }
                    else

                    {
                        // A plain click clears the gray highlight but leaves CheckControlOn set,
                        // so the next Ctrl-click still completes a range from the stored anchor.
                        foreach (Control c in ButtonPanel.Controls)
                        {
                            if (c is CheckBox)
                            {
                                CheckBox cbx1 = c as CheckBox;
                                cbx1.BackColor = Color.Transparent;
                            }
                        }
                    }
                    // Runs in every mode, including a plain click, so the clicked box's followers
                    // always match it.
                    UpdatedFollowers(cbx);
                }
            }
            finally
            {
                // Runs even if a Tag cast throws, so the guard never stays stuck.
                CheckUpdating = false;
            }
        }

        public static void MakeComboBox(WallBlocks block, string prefix, int locationy, int offset)
        {
            ComboBox cb = new ComboBox();

            // TopExposed holds a comma list, optionally followed by '|' and the stored choice. For
            // example, "6,8,10|8" lists three items and selects "Top Exposed: 8". A stored value
            // not in the list leaves nothing selected.
            string[] parts = block.TopExposed.Split(new char[]{'|'});
            string s1 = (parts.Length == 2) ? parts[1] : "";

            string[] strs = parts[0].Split(new char[] { ',' });
            foreach (var e in strs)
            {
                // SetGravixBlockAvailable later splits the item on ':' to recover the value, so a
                // value containing ':' is not read back.
                int index = cb.Items.Add(prefix + ": "+ e);
                if (e == s1) cb.SelectedIndex = index;
            }
            // With no stored selection, the second item is picked, or the only one when there
            // is a single value.
            if (s1 == "" && strs.Length > 0)  cb.SelectedIndex = Math.Min(1, strs.Length - 1);

            // Placed at x 70 on the same row as its E90 radio.
            cb.Location = new Point(offset, locationy);
            cb.Width = 130;

            ButtonBox.Controls.Add(cb);
        }

        static void MakeRadioButton(WallBlocks block, string name, int index, int tag)
        {
            // The synthetic Top radio passes a null block and takes its label from name.
            String strname = (block == null) ? name : block.LongName;
            RadioButton rb = new RadioButton();

            using (Graphics graphics = ButtonBox.CreateGraphics())
            {
                SizeF size = graphics.MeasureString(strname, rb.Font, 495);
                rb.Text = strname;
                rb.Height = (int)Math.Ceiling(size.Height);
            }

            rb.Text = strname;
            rb.AutoSize = true;
            // Row pitch is 1.3 times the measured text height. With height 13 it is
            // Convert.ToInt32(16.9) = 17, so index 2 lands at x 8, y 17 + 34 = 51.
            int offset = Convert.ToInt32(1.3 * rb.Height);     
            rb.Location = new Point(offset / 2, offset + index * offset);
            rb.Name = strname;
            rb.Size = new Size(66, 17);
            rb.TabIndex = index;
            rb.UseVisualStyleBackColor = true;
            rb.Checked = false;
            // The tag is the block's list position, or -1 for Top. SetGravixBlockAvailable ignores
            // negative tags, so choosing Top adds no block by itself.
            rb.Tag = tag;
            rb.Click += new EventHandler(RadioButton_Click);

            ButtonBox.Controls.Add(rb);

            if (block?.Blktype == "E90") MakeComboBox(block, "Top Exposed", rb.Location.Y, 70);
        }

        //  Stacked Block Buttons
        //
        static void MakeCheckBox(WallBlocks block, string name, int index, int offset, int tag, bool usepanel, string follow)
        {
            String strname = (block == null) ? name : block.LongName;
            CheckBox cb = new CheckBox();

            using (Graphics graphics = ButtonBox.CreateGraphics())
            {
                SizeF size = graphics.MeasureString(strname, cb.Font, 495);
                cb.Text = strname;
                cb.Height = (int)Math.Ceiling(size.Height);
            }

            cb.Text = strname;
            cb.AutoSize = true;
            // With height 13, rows is 17. Panel boxes start at y = index*17, while group-box boxes
            // sit one row lower to clear the box caption; an L box with index 2 goes to x 108, y
            // 51.
            int rows = Convert.ToInt32(1.3 * cb.Height);
            if (usepanel)
                cb.Location = new Point(offset + rows / 2, (index) * rows);
             else    
                cb.Location = new Point(offset + rows / 2, (1) * rows + index * rows);
            cb.Name = strname;
            cb.Size = new Size(66, 17);
            cb.TabIndex = index;
            cb.UseVisualStyleBackColor = true;
            cb.Checked = false;
            cb.Tag = tag;

            if (!string.IsNullOrEmpty(follow))
            {
                // Registers this box with UpdatedFollowers; only the X column passes a follow
                // value.
                CheckBoxControl ck = new CheckBoxControl(follow, name, false, null, cb);
                StackedSystemRoutines.CheckBoxControls.Add(ck);
            }

            if (usepanel)
            {
                // Only panel boxes get the Alt/Ctrl handler; group-box boxes are driven through
                // the radios.
                cb.Click += new EventHandler(CheckButton_Click);
                ButtonPanel.Controls.Add(cb);
            }
            else
                ButtonBox.Controls.Add(cb);

        }

        /// <summary>
        /// Visual Block Layout Routine
        /// </summary>
        /// <param name="grpbox"></param>

        public static void PopulateBlockList(GroupBox grpbox, Panel panel, List<WallBlocks> allblocks)
        {
            // Both containers are cleared and rebuilt on each call, and the static references are
            // replaced.
            ButtonBox = grpbox;
            ButtonBox.Controls.Clear();
            ButtonPanel = panel;
            ButtonPanel.Controls.Clear();

            int offset1 = 0;
            // L and T boxes both start at row 2 in the same x column, 100, so they overlap;
            // SetTopEnables shows only one set at a time. X, H and other panel types use x 50, 110
            // and 0.
            int index11 = 2;
            int index12 = 2;
            int index13 = 0;
            int index14 = 0;
            int index15 = 0;
            int index16 = 0;
            int offset12 = 50;
            int offset11 = 100;
            int offset13 = 100;
            int offset14 = 110;

            int ktop = -1;
            CheckBoxOrders.Clear();
            
            for (int bnum = 0; bnum < allblocks.Count; bnum++)
            {
                WallBlocks wb = allblocks[bnum];
                // Both passes stop at the first block with an empty BlockName, so later entries
                // are never listed.
                if (String.IsNullOrEmpty(wb.BlockName)) break;
                if (IsBarrier(wb.Blktype))  {
                    MakeRadioButton(wb, "", offset1++, bnum);
                }
                // A barrier whose type starts with "TB" also counts here, so it alone is enough to
                // create the Top radio.
                if (wb.Blktype[0] == 'T')
                {
                    if (ktop < 0) ktop = bnum;
                }
            }
            // The Top radio sits on the row after the last barrier radio.
            if (ktop >= 0) MakeRadioButton(null, "Top", offset1, -1);
            offset1++;

            for (int bnum = 0; bnum < allblocks.Count; bnum++)
            {
                WallBlocks wb = allblocks[bnum];
                if (String.IsNullOrEmpty(wb.BlockName)) break;
                if (!IsBarrier(wb.Blktype))
                {
                    if (wb.Blktype[0] == 'L') MakeCheckBox(wb, "", index11++, offset11, bnum, false, "");
                    else if (wb.Blktype[0] == 'T') MakeCheckBox(wb, "", index12++, offset13, bnum, false, "");
                    else if (wb.Blktype[0] == 'X') MakeCheckBox(wb, "", index14++, offset12, bnum, true, wb.BlkTypeFollow);
                    else if (wb.Blktype[0] == 'H') MakeCheckBox(wb, "", index15++, offset14, bnum, true, "");
                    else MakeCheckBox(wb, "", index13++, index16, bnum, true, "");
                    offset1++;
                }
            }

            if (offset1 > 0)
            {
                ButtonBox.Width = 200;
            }

            // Last, so that every radio and box exists before the default selection and visibility
            // are applied.
            CheckForTopRadio();
        }

        private static void AssignBlock(WallBlocks wb, ref int tag)
        {
            // Appends every call; the tag is set only while it is still -1, so it keeps the index
            // of the category's first block. Starting from an empty list, two L blocks leave L00
            // at 0.
            GlobalVar.BlocksAvailable.Add(wb);
            if (tag < 0) tag = GlobalVar.BlocksAvailable.Count - 1;
        }
     
        public static void SetGravixBlockAvailable(GroupBox group, Panel panel)
        {
            // Reset so AssignBlock records fresh first indexes for this selection.
            Tags.C00 = Tags.L00 = Tags.T00 = Tags.P00 = Tags.F00 = Tags.X00 = Tags.H00 = -1;

            int ktag = -1;
            HalfBlocks.Clear();
            bool topcheck = false;
            bool e90check = false;
            string toppart = "";
            // Bounds the tags read below, so the Top radio's -1 and any out-of-range tag are
            // skipped.
            int lbnum = GlobalVar.AllBlocksAvailable.Count;

            // Controls are visited in the order they were added: barrier radios (each E90 followed
            // by its combo), Top, then check boxes, and blocks are appended in that same order. A
            // combo seen later overwrites toppart.
            for (int i = 0; i < group.Controls.Count; i++)
            {
                ktag = -1;
                if (group.Controls[i] is ComboBox)
                {
                    ComboBox cb = group.Controls[i] as ComboBox;
                    string s = cb.SelectedItem.ToString();
                    string[] strs = s.Split(new char[] { ':' });
                    if (strs.Length == 2) toppart = strs[1];
                }
                if (group.Controls[i] is RadioButton)
                {
                    RadioButton rb = group.Controls[i] as RadioButton;
                    // Only enabled and checked controls count; SetTopEnables disables the hidden
                    // set, so for example L boxes add nothing while Top is chosen.
                    if (rb.Enabled && rb.Checked)  if (rb.Tag != null) ktag = (int)rb.Tag;
                }
                if (group.Controls[i] is CheckBox)
                {
                    CheckBox cbx = group.Controls[i] as CheckBox;
                    if (cbx.Enabled && cbx.Checked)  if (cbx.Tag!= null) ktag = (int)cbx.Tag;
                }
                if (ktag >= 0 && ktag < lbnum)
                {
                    WallBlocks wb = GlobalVar.AllBlocksAvailable[ktag];
                    if (IsBarrier(wb.Blktype))
                    {
                        AssignBlock(wb, ref Tags.C00);
                        topcheck = true;
                        if (wb.Blktype== "E90") e90check = true;
                    }
                    else
                    {
                        switch (wb.Blktype[0])
                        {
                            case 'L':
                                AssignBlock(wb, ref Tags.L00);
                                break;
                            case 'T':
                                AssignBlock(wb, ref Tags.T00);
                                break;
                        }
                    }
                }
            }
            // Set only when a barrier radio was chosen, so C00 is valid here.
            if (topcheck)
            {
                var wb1 = GlobalVar.BlocksAvailable[Tags.C00];
                if (e90check)
                {
                    // The combo entry after the ':' is read in inches, converted to feet and then
                    // to metres. The same text is stored back after the '|' so that the selection
                    // is restored next time. The leading space of "prefix: value" is trimmed so
                    // that it matches the listed value.
                    wb1.TopExpose = Util.ft_mt(Util.in_ft(Convert.ToDouble(toppart)));
                    string[] strs = wb1.TopExposed.Split(new char[] { '|' });
                    wb1.TopExposed = strs[0] + "|" + toppart.Trim();
                }
                else
                {
                    // A non-E90 barrier keeps a single inch value in TopExposed, and an empty
                    // value gives 0.
                    if (!String.IsNullOrEmpty(wb1.TopExposed)) wb1.TopExpose = Util.ft_mt(Util.in_ft(Convert.ToDouble(wb1.TopExposed)));
                    else wb1.TopExpose = 0;
                }
            }
            // for panel buttons
            for (int i = 0; i < panel.Controls.Count; i++)
            {
                ktag = -1;
                if (panel.Controls[i] is CheckBox)
                {
                    CheckBox cbx = panel.Controls[i] as CheckBox;
                    if (cbx.Enabled && cbx.Checked) if (cbx.Tag != null) ktag = (int)cbx.Tag;
                }
                if (ktag >= 0 && ktag < lbnum)
                {
                    WallBlocks wb = GlobalVar.AllBlocksAvailable[ktag];
                    switch (wb.Blktype[0])
                    {
                        case 'F':
                            AssignBlock(wb, ref Tags.F00);
                            break;
                        case 'X':
                            AssignBlock(wb, ref Tags.X00);
                            break;
                        case 'H':
                            AssignBlock(wb, ref Tags.H00);
                            break;
                    }
                }
            }
        }
        //  Side Elevation Config Routines
        //
        static double ptx1, pty1, ptx2, pty2, ptx3, pty3, ptx4, pty4;

        /// <summary>
        /// Picks one of two coordinate sets by Util.EngUnits and runs each through
        /// Util.ConvertUnits_ft_in. Points 1 and 3 sit at y 0, and points 2 and 4 share one height.
        /// AddStem reads these fields, so this must run first.
        /// </summary>
        public static void InitLines()
        {
            if (Util.EngUnits)
            {
                ptx1 = Util.ConvertUnits_ft_in(2.958333333333333);
                pty1 = Util.ConvertUnits_ft_in(0);
                ptx2 = Util.ConvertUnits_ft_in(3.7916666666666665);
                pty2 = Util.ConvertUnits_ft_in(1.5);
                ptx3 = Util.ConvertUnits_ft_in(5.041666666666666);
                pty3 = Util.ConvertUnits_ft_in(0);
                ptx4 = Util.ConvertUnits_ft_in(4.208333333333333);
                pty4 = Util.ConvertUnits_ft_in(1.5);
            }
            else
            {
                ptx1 = Util.ConvertUnits_ft_in(0.901930894308943);
                pty1 = Util.ConvertUnits_ft_in(0);
                ptx2 = Util.ConvertUnits_ft_in(1.1559959349593496);
                pty2 = Util.ConvertUnits_ft_in(0.4573170731707317);
                ptx3 = Util.ConvertUnits_ft_in(1.5370934959349594);
                pty3 = Util.ConvertUnits_ft_in(0);
                ptx4 = Util.ConvertUnits_ft_in(1.2830284552845528);
                pty4 = Util.ConvertUnits_ft_in(0.4573170731707317);
            }
        }
        /// <summary>
        /// Rebuilds the list from the InitLines points. The segments 1 to 2 and 3 to 4 are always
        /// drawn. With upperstem, vertical stems rise from points 2 and 4 to the interpolated
        /// heights when those are positive; otherwise a segment joins points 2 and 4. A null list
        /// is left untouched.
        /// </summary>
        public static void AddStem(ref List<LineD> lines, double width, double height1, double height2, bool upperstem)
        {
            if (lines != null)
            {
                lines.Clear();
                double ydiff = height2 - height1;
                double yleft = height1;
                double yright = height2;
                if (yleft != yright)
                {
                    // Linear interpolation along the width, evaluated at the stems' x. For
                    // example, width 10, heights 2 and 4, ptx2 1 and ptx4 1.5 give k 0.2, yleft
                    // 2.2 and yright 2.3; equal heights skip this and keep height1.
                    double k = ydiff / width;
                    yleft = height1 + k * ptx2;
                    yright = height1 + k * ptx4;
                }
                lines.Add(new LineD(ptx1, pty1, ptx2, pty2, true));
                if (upperstem && yleft > 0) lines.Add(new LineD(ptx2, pty2, ptx2, yleft, true));
                if (!upperstem) lines.Add(new LineD(ptx2, pty2, ptx4, pty4, true));
                lines.Add(new LineD(ptx3, pty3, ptx4, pty4));
                if (upperstem && yright > 0) lines.Add(new LineD(ptx4, pty4, ptx4, yright, true));
            }
        }
    }
}
