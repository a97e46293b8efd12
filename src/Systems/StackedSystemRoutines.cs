/*
 * Supports the block-selection check boxes of a stacked system and parses three-character block
 * codes. Each check box's Tag holds an int index into GlobalVar.AllBlocksAvailable.
 * CheckBoxControls pairs names and key types with optional select and follower boxes inside the
 * shared CheckBoxes group. BlockCheck_Click handles a click: it warns about the no-fines length,
 * unchecks competing select boxes, then runs UpdateFollowers, which keeps a follower checked while
 * any box with its key type is checked.
 */
using CydaZo;
using CydaZo.Routines;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CydaZo.Systems
{
    public static class StackedSystemRoutines
    {
        public static List<CheckBoxControl> CheckBoxControls = new List<CheckBoxControl>();
        public static GroupBox CheckBoxes = null;

        /// <summary>
        /// Chooses which Convert method StackSystem.TopBaseStackCodes runs; NoneCap matches none of
        /// its cases.
        /// </summary>
        public static StackedTopOptionType TopOption = StackedTopOptionType.NoneCap;

        /// <summary>
        /// Parses the second and third characters of a three-character code as the index: F12 gives
        /// 12, a non-numeric pair gives 0, and any other length gives -1.
        /// </summary>
        public static short GetBlockIndex(string blktype)
        {
            short index = -1;

            if (blktype.Length == 3)            // B0e, B4e, etc. no 'F':   added 4/15/24   
            {
                if (!short.TryParse(blktype.Substring(1, 2), out index))
                    index = 0;
            }

            return index;
        }

        /// <summary>
        /// True only for exactly three characters: the given prefix followed by two digits. With
        /// prefix 'E', the code E05 passes and E5 fails.
        /// </summary>
        public static bool CheckForExtender(string code, char prefix)
        {
            if (code.Length != 3)
                return false;

            if (code[0] != prefix)
                return false;

            if (!char.IsDigit(code[1]))
                return false;

            if (!char.IsDigit(code[2]))
                return false;

            return true;
        }

        /// <summary>
        /// Same shape test, but the two characters are parsed with int.TryParse, which also yields
        /// the index; whenever the method returns false, index is 0.
        /// </summary>
        public static bool CheckForExtender(string code, char prefix, out int index)
        {
            index = 0;

            if (code.Length != 3)
                return false;

            if (code[0] != prefix)
                return false;

            if (!int.TryParse(code.Substring(1, 2), out index))
                return false;

            return true;
        }

        /// <summary>
        /// radiobox1 or radiobox2
        /// check
        /// </summary>
        /// <param name="check"></param>
        public static void UpdateFollowers(CheckBox check, CheckBoxControl cbc)
        {
            // The follower starts from this box's state and is switched on if any other box
            // sharing the control's key type is checked.
            bool checkOn = check.Checked;

            foreach (CheckBoxControl cbc0 in StackedSystemRoutines.CheckBoxControls)
            {
                // Only entries with the same name as cbc and a follower trigger the scan of the
                // CheckBoxes group, which must already be assigned.
                if (cbc0.Name != cbc.Name)
                    continue;

                if (cbc0.FollowCheckBox == null)
                    continue;

                // just need one check
                foreach (Control control in StackedSystemRoutines.CheckBoxes.Controls)
                {
                    if (!(control is CheckBox))
                        continue;

                    CheckBox box = control as CheckBox;

                    if (check == box)
                        continue;       // ignore this one, we knows it is 

                    // Tag is unboxed to int, so every check box in the group needs an int Tag;
                    // out-of-range indices are skipped.
                    int index = (int)box.Tag;

                    if (index < 0 || index >= GlobalVar.AllBlocksAvailable.Count)
                        continue;

                    var br = GlobalVar.AllBlocksAvailable[index];
                    string key = br.BlockKey;
                    string blktype = br.Blktype;

                    // Key types longer than three characters match a block's BlockKey, and shorter
                    // ones its Blktype.
                    if (cbc0.KeyType.Length > 3)
                    {
                        if (cbc0.KeyType == key)
                            if (box.Checked)
                                checkOn = true;

                    }
                    else
                    {
                        if (cbc0.KeyType == blktype)
                            if (box.Checked)
                                checkOn = true;
                    }
                }
            }

            // The follower is enabled only when the control allows it and the follower ends up
            // checked.
            cbc.FollowCheckBox.Checked = checkOn;
            cbc.FollowCheckBox.Enabled = cbc.Enable && checkOn;
        }

        public static void UpdateFollowers(CheckBox check)
        {
            if (check == null)
                return;

            int index = (int)check.Tag;

            // Each control whose key type matches the clicked block, by key or by type as above,
            // has its follower refreshed; empty key types and controls without followers are
            // skipped.
            if (index >= 0 && index < GlobalVar.AllBlocksAvailable.Count)
            {
                var br = GlobalVar.AllBlocksAvailable[index];
                string key = br.BlockKey;
                string blktype = br.Blktype;

                // now update any followers - special key can add check are two or more bocks are checked
                foreach (CheckBoxControl cbc in CheckBoxControls)
                {
                    if (cbc.FollowCheckBox == null)
                        continue;

                    string ktype = cbc.KeyType;

                    if (string.IsNullOrEmpty(ktype))
                        continue;

                    if (ktype.Length > 3)
                    {
                        if (ktype == key)
                            StackedSystemRoutines.UpdateFollowers(check, cbc);
                    }
                    else
                    {
                        if (ktype == blktype)
                            StackedSystemRoutines.UpdateFollowers(check, cbc);
                    }
                }
            }
        }

        // some use a tag to show in the Crossection

        /// <summary>
        ///  base checks put are not added to spacitif radioboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void BlockCheck_Click(object sender, EventArgs e)
        {
            // Clicks from anything other than a CheckBox are ignored.
            if (sender is CheckBox)
            {
                CheckBox check = sender as CheckBox;

                // Unchecking does nothing here beyond the follower refresh at the end.
                if (check.Checked)
                {
                    // With no-fines on, a block deeper than the no-fines length only raises a
                    // warning; the box stays checked.
                    if (GlobalVar.NoFines && GlobalVar.NoFinesLength > 0)
                    {
                        int index = (int)check.Tag;

                        if (index >= 0 && index < GlobalVar.AllBlocksAvailable.Count)
                        {
                            BlockRec br = GlobalVar.AllBlocksAvailable[index];

                            double bDepth = Util.ConvertUnits_ft_in(br.Depth_M);

                            if (GlobalVar.NoFinesLength < bDepth)
                                MessageBox.Show("Extended block depth is greater than No Fines Length");

                        }
                    }

                    string ktype = "";
                    string tname = "";


                    // The first control whose name equals the box text supplies the key type.
                    foreach (CheckBoxControl cbc in CheckBoxControls)
                    {
                        if (cbc.Name == check.Text)
                        {
                            ktype = cbc.KeyType;
                            tname = cbc.Name;
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(ktype))
                    {
                        foreach (CheckBoxControl cbc in CheckBoxControls)
                        {

                            if (cbc.SelectCheckBox != null)
                            {
                                if (cbc.Name != tname)
                                {
                                    // Every other control's select box is cleared when the vendor
                                    // is BSK_Stacked, otherwise only those with the same key type,
                                    // and each cleared box's followers are refreshed.
                                    if (GlobalVar.VendorBlockID == TBlockID.BSK_Stacked || cbc.KeyType == ktype)
                                    {
                                        cbc.SelectCheckBox.Checked = false;
                                        UpdateFollowers(cbc.SelectCheckBox);      // checks or (un)checks the selectcheckboxes
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // c or C2 for V4 and space for V4 may be added by some crossections - make these sections deal with this
                }

                UpdateFollowers(check);
            }
        }

        /// <summary>
        /// Only direct children of the group are visited; check boxes nested in inner containers
        /// are not refreshed.
        /// </summary>
        public static void UpdateCheckBoxes(GroupBox group)
        {
            foreach (Control control in group.Controls)
                if (control is CheckBox)
                    UpdateFollowers(control as CheckBox);
        }
    }

    /// <summary>
    /// Plain holder of a block type, drawing name and depth, with CrossCount starting at zero.
    /// </summary>
    public class BlockExtension
    {
        public string BlkType { get; set; }
        public string DrawingName { get; set; }
        public double Depth { get; set; }
        public int CrossCount { get; set; }

        public BlockExtension(string blktype, string drawingname, double depth)
        {
            BlkType = blktype;
            DrawingName = drawingname;
            Depth = depth;
            CrossCount = 0;
        }
    }
}
