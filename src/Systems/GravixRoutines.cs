/*
 * Builds a block-selection panel of radio buttons and check boxes inside a WinForms GroupBox and
 * keeps their enabled states consistent. PopulateBlockList stores the GroupBox in the shared
 * static ButtonBox, which every other method reads, so it must run first. Blocks whose type starts
 * with C become radios, a Top radio is added when any type starts with T, and the rest become
 * check boxes in three columns. SetTopRadio picks a default radio, SetEnables and the click
 * handler enable L or T boxes from the chosen radio, and GravixValid checks the final selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace CydaZo.Systems
{
    public static class GravixRoutines
    {
        public static GroupBox ButtonBox;
        /// <summary>
        /// Radios whose caption starts with TB or PP count as a block choice, and a checked Top
        /// radio counts as the top choice; L check boxes follow the first, T check boxes the
        /// second.
        /// </summary>
        public static void SetEnables()                 // this method sets the enables for the check boxes, based on the radio buttons
        {
            bool topselected = false;
            bool Lselected = false;
            if (ButtonBox.Controls.Count > 0)
            {
                foreach (Control c in ButtonBox.Controls)
                {
                    if (c is RadioButton)
                    {
                        RadioButton r = c as RadioButton;
                        if ((r.Text.Substring(0, 2) == "TB") || (r.Text.Substring(0, 2) == "PP"))
                            if (r.Checked) topselected = true;
                        if (r.Text == "Top")
                            if (r.Checked) Lselected = true;
                    }
                }
                // With no recognised radio checked, the first control is checked if it is a radio
                // and topselected is forced true, so on this path L boxes are enabled and T boxes
                // disabled even when that first control is the Top radio.
                if ((!topselected) && (!Lselected))
                {
                    RadioButton r = ButtonBox.Controls[0] as RadioButton;
                    if (r != null) r.Checked = true;
                    topselected = true;
                }
            }
            // Check boxes whose text starts with neither L nor T keep whatever enabled state they
            // had.
            foreach (Control c in ButtonBox.Controls)
            {
                if (c is CheckBox)
                {
                    CheckBox cb = c as CheckBox;
                    if (cb.Text.Substring(0, 1) == "L") cb.Enabled = topselected;
                    if (cb.Text.Substring(0, 1) == "T") cb.Enabled = Lselected;
                }
            }
            return;
        }
        public static void ClearRadios()
        {
            if (ButtonBox.Controls.Count > 0)
            {
                foreach (Control c in ButtonBox.Controls)
                {
                    if (c is RadioButton)
                    {
                        RadioButton r = c as RadioButton;
                        r.Checked = false;
                    }
                }
            }
        }
        /// <summary>
        /// Checks Top only when no TB or PP radio is checked and a Top radio exists; because
        /// PopulateBlockList creates every radio unchecked, this makes Top the default whenever a
        /// top block is present.
        /// </summary>
        public static void SetTopRadio()
        {
            bool topselected = false;
            RadioButton topRadio = null;
            if (ButtonBox.Controls.Count > 0)
            {
                foreach (Control c in ButtonBox.Controls)
                {
                    if (c is RadioButton)
                    {
                        RadioButton r = c as RadioButton;
                        if ((r.Text.Substring(0, 2) == "TB") || (r.Text.Substring(0, 2) == "PP"))
                            if (r.Checked) topselected = true;
                        if (r.Text == "Top")
                            topRadio = r;
                    }
                }
                if ((!topselected) && (topRadio != null)) topRadio.Checked = true;
            }
            SetEnables();
        }

        /// <summary>
        /// Shows a message box on every path except a passing Top selection or an L box that was
        /// already checked.
        /// </summary>
        public static bool GravixValid()
        {
            bool rVal = false;
            foreach (Control c in ButtonBox.Controls)
            {
                if (c is RadioButton)
                {
                    RadioButton r = c as RadioButton;
                    if (r.Checked)
                    {
                        // With Top chosen, the result is true as soon as any check box starting
                        // with T is checked; with none, the error is shown and false returned
                        // without looking at other radios.
                        if (r.Text == "Top")
                        {
                            foreach (Control c1 in ButtonBox.Controls)
                            {
                                if (c1 is CheckBox)
                                {
                                    CheckBox cb = c1 as CheckBox;
                                    if ((cb.Text.Substring(0, 1) == "T") && (cb.Checked))
                                        return true;
                                }
                            }
                            MessageBox.Show("One or more Top Blocks must be Checked", "Error");
                            return false;
                        }
                        // With TB or PP chosen, only the first L check box is examined: boxes L1
                        // unchecked and L2 checked give the warning, L1 becomes checked, and the
                        // result is true.
                        if ((r.Text.Substring(0, 2) == "TB") || (r.Text.Substring(0, 2) == "PP"))
                        {
                            foreach (Control c1 in ButtonBox.Controls)
                            {
                                if (c1 is CheckBox)
                                {
                                    CheckBox cb = c1 as CheckBox;
                                    if (cb.Text.Substring(0, 1) == "L")
                                    {
                                        if (!cb.Checked)
                                            MessageBox.Show("L Block was not Checked (fixed)", "Warning");
                                        cb.Checked = true;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no radio is checked, the checked radio is neither Top nor TB/PP, or no
            // L check box exists.
            MessageBox.Show("Invalid Gravix Block Selection");
            return rVal;
        }


        /// <summary>
        /// Unlike SetEnables, any radio other than Top enables the L boxes here, not only TB or PP
        /// ones; clicks from other controls are ignored.
        /// </summary>
        public static void BlockButton_Click(object sender, EventArgs e)
        {
            if (sender is RadioButton)
            {   // if the sender is a RadioButton
                RadioButton r = sender as RadioButton;
                foreach (Control c in ButtonBox.Controls)
                {
                    if (c is CheckBox)
                    {
                        CheckBox cb = c as CheckBox;
                        if (cb.Text.Substring(0, 1) == "L") cb.Enabled = (r.Text != "Top");
                        if (cb.Text.Substring(0, 1) == "T") cb.Enabled = (r.Text == "Top");
                    }
                }
            }
        }
        /// <summary>
        /// A null block takes its caption from name, which is how the Top radio is made. Row pitch
        /// h is 1.3 times Height as read at that point: a Height of 16 gives h = 21, so row 2 lands
        /// at (10, 63).
        /// </summary>
        private static void MakeRadioButton(WallBlocks block, string name, int index)
        {
            string caption = (block == null) ? name : block.LongName;
            RadioButton radio = new RadioButton();
            Graphics g = ButtonBox.CreateGraphics();
            SizeF labelSize = g.MeasureString(caption, radio.Font, 495);
            radio.Text = caption;
            radio.Height = (int)Math.Ceiling(labelSize.Height);
            g.Dispose();
            radio.Text = caption;
            radio.AutoSize = true;
            int h = Convert.ToInt32(1.3 * radio.Height);
            radio.Location = new Point(h / 2, h + index * h);
            radio.Name = caption;
            radio.Size = new Size(66, 17);
            radio.TabIndex = index;
            radio.UseVisualStyleBackColor = true;

            radio.Checked = false;
            radio.Click += new System.EventHandler(BlockButton_Click);
            ButtonBox.Controls.Add(radio);
        }

        /// <summary>
        /// Same sizing and row pitch as MakeRadioButton, shifted right by offset pixels; block must
        /// be non-null, and no click handler is attached, so ticking a box changes no enables.
        /// </summary>
        private static void MakeCheckBox(WallBlocks block, int index, int offset)
        {
            CheckBox box = new CheckBox();
            Graphics g = ButtonBox.CreateGraphics();
            SizeF labelSize = g.MeasureString(block.LongName, box.Font, 495);
            box.Text = block.LongName;
            box.Height = (int)Math.Ceiling(labelSize.Height);
            g.Dispose();
            box.Text = block.LongName;
            box.AutoSize = true;
            int h = Convert.ToInt32(1.3 * box.Height);
            box.Location = new Point(offset + h / 2, h + index * h);
            box.Name = block.LongName;
            box.Size = new Size(66, 17);
            box.TabIndex = index;
            box.UseVisualStyleBackColor = true;
            box.Checked = false;
            ButtonBox.Controls.Add(box);
        }

        /// <summary>
        /// Both passes stop at the first block with an empty BlockName, so any entries after it are
        /// ignored.
        /// </summary>
        public static void PopulateBlockList(GroupBox grpbox, List<WallBlocks> blocks)
        {
            ButtonBox = grpbox;
            ButtonBox.Controls.Clear();

            int count = 0;                 // number of controls on the group box
            bool hasTop = false;

            // L and T boxes go at offset 90 from row 0, X boxes at offset 90 from row 7, and all
            // other non-C boxes at offset 0 from row 6, below the radios.
            int cols1 = 0;
            int cols2 = 6;
            int cols3 = 7;

            //count blocks that are TB or TL blocks
            foreach (WallBlocks block in blocks)
            {
                if (block.BlockName == "") break;
                if (block.Blktype.Substring(0, 1) == "C")
                {
                    MakeRadioButton(block, "", count);
                    count++;
                }
                // A T-type block both sets hasTop here and becomes a check box in the next loop;
                // the Top radio has no block behind it.
                if (block.Blktype.Substring(0, 1) == "T") hasTop = true;           // is there a top block?
            }
            if (hasTop)
            {
                MakeRadioButton(null, "Top", count);
                count++;
            }
            foreach (WallBlocks block in blocks)
            {
                if (block.BlockName == "") break;
                if (block.Blktype.Substring(0, 1) != "C")
                {
                    if ((block.Blktype.Substring(0, 1) == "L") ||
                        (block.Blktype.Substring(0, 1) == "T"))
                    {
                        MakeCheckBox(block, cols1++, 90);
                    }
                    else if (block.Blktype.Substring(0, 1) == "X")
                    {
                        MakeCheckBox(block, cols3++, 90);
                    }
                    else
                    {
                        MakeCheckBox(block, cols2++, 0);
                    }
                    count++;
                }
            }
            if (count > 0)
            {
                int height = ButtonBox.Controls[0].Height;
                // The first control's height is the row unit: with cols1 = 3, cols2 = 8, cols3 = 8
                // and a height of 16, (8 + 1) * 1.3 * 16 = 187.2 gives 187. Since cols2 and cols3
                // start at 6 and 7, the panel is at least eight rows tall once any control exists.
                ButtonBox.Height = Convert.ToInt32(((Math.Max(cols1, Math.Max(cols2, cols3)) + 1) * 1.3 * height));
                ButtonBox.Width = 200;
            }
            SetTopRadio();
        }
    }
}
