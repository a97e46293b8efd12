using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace CydaZo
{
    /// <summary>
    /// Every method here works on the static ButtonBox. So all of them act on the group box last
    /// passed to PopulateBlockList, and they fail with a null reference before the first call.
    /// </summary>
    public static class MagnumStoneRoutines
    {
        public static GroupBox ButtonBox;
    
        public static void SetEnables()                                                 // this method sets the enables for the check boxes, based on the radio buttons
        {
            // this method is similar to the GravixRoutines.SetEnables() method, but is much simpler because there is only one type of block
            bool topselected = false;
            bool Lselected = false;

            if (ButtonBox.Controls.Count > 0)                                           // if there are controls (it is not an empty list)
            {
                foreach (Control c in ButtonBox.Controls)                               // check to see if a radio button was checked
                {
                    if (c is RadioButton)
                    {
                        RadioButton r = c as RadioButton;
                        if (r.Text.Substring(0, 2) == "TB")              // one option for a radio button is "TB twxt"
                            if (r.Checked) topselected = true;                          // is it the current radio button
                        if (r.Text == "Top")                                       // Top is another option for radio button
                            if (r.Checked) Lselected = true;                            // is it the current radio button
                    }
                }
                // With nothing checked, the first control is checked only when it is a radio
                // button. topselected is set either way, so L boxes are enabled even when index 0
                // holds a check box.
                if ((!topselected) && (!Lselected))                                     // if no radio button was checked, check the first one
                {
                    RadioButton r = ButtonBox.Controls[0] as RadioButton;
                    if (r != null) r.Checked = true;                                    // a list with no radio buttons starts with a check box
                    topselected = true;
                }
            }
            foreach (Control c in ButtonBox.Controls)                                   // once a radio button was checked, then enable the appropriate check boxes
            {
                if (c is CheckBox)
                {
                    CheckBox cb = c as CheckBox;
                    // A checked TB radio enables L boxes and a checked Top radio enables T boxes.
                    // Boxes starting with any other letter keep their state. Check box captions
                    // must have at least one character and radio captions at least two, or
                    // Substring throws.
                    if (cb.Text.Substring(0, 1) == "L") cb.Enabled = topselected;            // Enable on top block seat
                    if (cb.Text.Substring(0, 1) == "T") cb.Enabled = Lselected;              // Enable on L block seat
                }
            }
        }

        public static void ClearRadios()                                                // clears all radio buttons
        {
            if (ButtonBox.Controls.Count > 0)                                           // If there are any controls
            {
                foreach (Control c in ButtonBox.Controls)                               // loop through all the controls
                {
                    if (c is RadioButton)                                               // if a control is a radio button
                    {
                        RadioButton r = c as RadioButton;                               // make a radio control
                        r.Checked = false;                                              // clear the radio button
                    }
                }
            }
        }

        /// <summary>
        /// Top is checked only when no TB radio is already checked. Checking it unchecks the other
        /// radios in the same group box. SetEnables runs even when the box is empty.
        /// </summary>
        public static void SetTopRadio()                                                // forces the top block radio button to be checked by default
        {
            bool topselected = false;                                                   // is a type of block (TB or TL) selected?
            RadioButton topRadio = null;                                                // which radio button is the top?
            if (ButtonBox.Controls.Count > 0)                                           // if there are buttons to process, loop through them
            {
                foreach (Control c in ButtonBox.Controls)                               // loop through all the buttons
                {
                    if (c is RadioButton)                                               // does it exist
                    {
                        RadioButton r = c as RadioButton;                               // make it into a radio button
                        if (r.Text.Substring(0, 2) == "TB")              // will be TB or TL for all blocks besides top block
                            if (r.Checked) topselected = true;                          // is it checked
                        if (r.Text == "Top")                                       // this is the Top Block button
                            topRadio = r;                                               // this will be the only checked button
                    }
                }
                if ((!topselected) && (topRadio != null)) topRadio.Checked = true;      // if there is no top block, then make it checked
            }
            SetEnables();                                                               // Finally, enable the appropriate radio buttons
        }

         // the following method is important to this whole class of gravix blocks
         // it is used to determine if the checkboxes are set up properly for gravix blocks    
        public static bool GravixValid()
        {
            bool rVal = false;
            foreach (Control c in ButtonBox.Controls)                                   // go through all of the controls in the enclosing panel
            {
                if (c is RadioButton)                                                   // if it is a radio button
                {
                    RadioButton r = c as RadioButton;                                   // convert the control to a radio button
                    if (r.Checked)                                                      // if this button is checked
                    {
                        if (r.Text == "Top")                                            // and it is a top block type
                        {
                            // check to make sure there is at least one top block checked
                            foreach (Control c1 in ButtonBox.Controls)                  // go through the controls again, looking for the check boxes
                            {
                                if (c1 is CheckBox)                                     // if it is a check box
                                {
                                    CheckBox cb = c1 as CheckBox;                       // convert it into a checkbox
                                    if ((cb.Text.Substring(0, 1) == "T") && (cb.Checked)) // if it is a top block and it is checked
                                        return true;                                    // this is valid
                                }
                            }
                            MessageBox.Show("One or more Top Blocks must be Checked", "Error"); // otherwise, it is not valied
                            return false;                                               // and return false
                        }
                        // if it is any other kind of block, make sure one L block is checked.
                        if (r.Text.Substring(0, 2) == "TB")              // the only other block type is TB
                        {
                            foreach (Control c1 in ButtonBox.Controls)                  // go through the controls
                            {
                                if (c1 is CheckBox)                                     // if it is a check box
                                {
                                    CheckBox cb = c1 as CheckBox;                       // convert it to a check box
                                    if (cb.Text.Substring(0, 1) == "L")                 // if it is an L block
                                    {
                                        if (!cb.Checked)                                   // if the block is not checked, then check it (this solves the 'concrete' problem)
                                            MessageBox.Show("L Block was not Checked (fixed)", "Warning");
                                        cb.Checked = true;
                                        return true; 

                                    }
                                }
                            }
                        }
                    } // end of a button is checked
                } // end of checking all radio buttons
            }
            MessageBox.Show("Invalid Gravix Block Selection");                          // if we get this far, none of the configurations are valid
            return rVal;                                                                // set a flag to indicate this result
        }


        /// <summary>
        /// Any radio other than Top enables the L boxes, not only TB ones. This runs on Click, as
        /// attached in MakeRadioButton.
        /// </summary>
        public static void BlockButton_Click(object sender, EventArgs e)                // this method is the click 
        {
            // this method is simple. It loops through the checkboxes and enables the appropriate ones
            if (sender is RadioButton)                                                  // if this is a RadioButton just Checked
            {   // if the sender is a RadioButton           
                RadioButton r = sender as RadioButton;                                  // create a radiobutton
                foreach (Control c in ButtonBox.Controls)                               // for all of the controls
                {
                    if (c is CheckBox)                                                  // if it is a CheckBox
                    {
                        CheckBox cb = c as CheckBox;                                    // convert it to a CheckBox
                        if (cb.Text.Substring(0, 1) == "L")                // if it is an L block
                            cb.Enabled = (r.Text != "Top");                          // enable it if the clicked radio button is not a Top, rather a TB
                        if (cb.Text.Substring(0, 1) == "T")                             // if it is a top block
                            cb.Enabled = (r.Text == "Top");                             // enable it if the clicked radio button is Top
                    }
                }
            }
        }

        /// <summary>
        /// name is used as the caption only when block is null, as for the Top button.
        /// </summary>
        private static void MakeRadioButton(WallBlocks block, string name, int index)   // this method makes one radio button on the groupbox panel
        {
            string caption = block == null ? name : block.LongName;

            // the button, since it involves radio buttons, must be done the 'long hard way'
            RadioButton radio = new RadioButton();                                      // create a radio button

            Graphics g = ButtonBox.CreateGraphics();                                    // create a graphics object for measurements
            // 495 is the wrap width given to MeasureString, so a long caption measures as several
            // lines and gets a taller row.
            SizeF labelSize = g.MeasureString(caption, radio.Font, 495);                // measure the size of the string
            radio.Text = caption;                                                       // set the text of the button to the block name
            radio.Height = (int)Math.Ceiling(labelSize.Height);                         // set the height of the button to the computed size
            // The graphics object holds a device context, so it is disposed as soon as measuring
            // ends.
            g.Dispose();                                                                // dispose of the graphics object

            radio.Text = caption;                                                       // set the block name to display
            radio.AutoSize = true;                                                      // automatically size this widget
            // Worked example: a height of 15 read here gives 19.5, which Convert.ToInt32 rounds to
            // even, 20. Index 2 then lands at x = 10, y = 60. Row 0 sits one pitch below the top
            // edge.
            int h = Convert.ToInt32(1.3 * radio.Height);                                // set the size for the height 1.3 times the y dimension of the text
            radio.Location = new Point(h / 2, h + index * h);                           // place the button in its row
            radio.Name = caption;                                                  // set the name of the radio button
            radio.Size = new Size(66, 17);                                              // set the size of the blocks
            radio.TabIndex = index;                                                     // the pass in the index for tab location order as the index
            radio.UseVisualStyleBackColor = true;                                       //
            // Nothing is checked at creation; PopulateBlockList calls SetTopRadio after all
            // controls exist.
            radio.Checked = false;                                                      // the top button will be checked in the PopulateBlockList method
            radio.Click += new System.EventHandler(BlockButton_Click);                  // attach a click handler that is wired to the BlockButton_Click method
            ButtonBox.Controls.Add(radio);                                              // add the button to the panel
        }

        private static void MakeCheckBox(WallBlocks block, int index, int offset)
        {
            CheckBox box = new CheckBox();                                             // create a check box

            Graphics g = ButtonBox.CreateGraphics();                                    // Graphics g;
            SizeF labelSize = g.MeasureString(block.LongName, box.Font, 495);
            box.Text = block.LongName;

            box.Height = (int)Math.Ceiling(labelSize.Height);
            g.Dispose();

            box.Text = block.LongName;                                                  // set the block name to display
            box.AutoSize = true;
            int h = Convert.ToInt32(1.3 * box.Height);                                  // set the size for the height 1.3 times the y dimension of the text
            // The offset moves the box to the right: 80 for the L, T and X columns, 0 for the
            // rest.
            box.Location = new Point(offset + h / 2, h + index * h);                    // shift the 2nd and 3rd columns to the left by offset passed in
            box.Name = block.LongName;                                                 // set the name of the checkbox
            box.Size = new Size(66, 17);                                                // set the size
            box.TabIndex = index;                                                       // the index served as the tab order location
            box.UseVisualStyleBackColor = true;
            box.Checked = false;                                                        // set to default unchecked

            ButtonBox.Controls.Add(box);                                                // add the control to the panel
        }

        // this is the main method that is used to setup the widget that is on the form under the Block Checkboxes page
        public static void PopulateBlockList(GroupBox grpbox, List<WallBlocks> blocks)
        {
            ButtonBox = grpbox;
            ButtonBox.Controls.Clear();                                                 // if the GroupBox already has controls, get rid of them

            int count = 0;                                                              // number of controls on the group box
            bool hasTop = false;

            // Column start rows: L and T boxes start at row 0 at x offset 80. Other types start at
            // row 6 at offset 0, under the radio buttons. X boxes start at row 7 at offset 80,
            // under the L and T boxes.
            int cols1 = 0;
            int cols2 = 6;
            int cols3 = 7;

            //count blocks that are TB or TL blocks
            foreach (WallBlocks block in blocks)
            {
                // A blank BlockName ends the list, and blocks after it are ignored in both passes.
                // Blktype must have at least one character or Substring throws.
                if (block.BlockName == "") break;
                if (block.Blktype.Substring(0, 1) == "C")                // TB or TL blocks
                {
                    // Radio buttons are created first, so they take the top rows and the lowest
                    // Controls indexes; SetEnables relies on index 0 being a radio.
                    MakeRadioButton(block, "", count);
                    count++;
                }
                if (block.Blktype.Substring(0, 1) == "T") hasTop = true;           // is there a top block?
            }
            if (hasTop)
            {
                // The Top radio is added after all C-type radios, and only when at least one
                // T-type block exists. It has no block, and its caption is the literal "Top",
                // which the other methods match exactly.
                MakeRadioButton(null, "Top", count);                            // the top block is a special case so it is made seperately
                count++;
            }
            foreach (WallBlocks block in blocks)                                        // loop through all blocks that are checkboxes
            {
                if (block.BlockName == "") break;
                if (block.Blktype.Substring(0, 1) != "C")                    // the C should have been taken care of in the previous, for loop
                {
                    if ((block.Blktype.Substring(0, 1) == "L") ||
                        (block.Blktype.Substring(0, 1) == "T"))       // L and top blocks
                    {
                         MakeCheckBox(block, cols1++, 80);
                    }
                    else if (block.Blktype.Substring(0, 1) == "X")
                    {
                        MakeCheckBox(block, cols3++, 80);
                    }
                    else
                    {
                          MakeCheckBox(block, cols2++, 0); // this is the column 2
                    }
                    count++;
                }
            }
            if (count > 0)
            {
                // Controls[0] is the first radio button when any exists, because radios are always
                // added before check boxes. Its height sets the row pitch for the whole box.
                int height = ButtonBox.Controls[0].Height;
                // Rows come from the tallest column. Because cols2 starts at 6 and cols3 at 7,
                // there are always at least 8 rows. Example: control height 17 with four
                // other-type boxes gives cols2 = 10, so the height is 11 * 1.3 * 17 = 243.1,
                // stored as 243.
                ButtonBox.Height = Convert.ToInt32(((Math.Max(cols1, Math.Max(cols2, cols3)) + 1) * 1.3 * height));   // rows are 1.3 heights apart, one row down
                ButtonBox.Width = 160;
            }
            // All controls are created unchecked, so this picks the initial radio and decides
            // which check boxes start enabled.
            SetTopRadio();
        }
    }
}
