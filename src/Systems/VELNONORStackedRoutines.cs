/*
 * Builds a panel of block checkboxes from a list of wall blocks, links three top-related boxes so
 * they behave like radio buttons, and turns the checked choices into the block set the stacking
 * code uses. PopulateBlockList clears and refills ButtonBox1 through MakeCheckBox, then sorts the
 * visible boxes into two columns; each box's Tag is its index in the block list.
 * SetVELNONORStackedBlockAvailable later reads the checked boxes, looks those indices up in
 * GlobalVar.AllBlocksAvailable, copies the blocks into GlobalVar.BlocksAvailable and stores their
 * positions in Tags and in StackData tag slots. FindBlockName reads those positions back by short
 * code. All state is static and shared by these calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CydaZo.Systems
{
	public static class VELNONORStackedRoutines
	{
		/// <summary>
		/// ButtonBox1 is the panel that every routine here reads and fills. It stays null until
		/// PopulateBlockList runs, so SetEnables, ClearBlockSelects and MakeCheckBox need that call
		/// first.
		/// </summary>
		public static GroupBox ButtonBox1 = null;
		/// <summary>
		/// ButtonBox2 is only stored, cleared and hidden by PopulateBlockList; no checkbox is
		/// placed in it.
		/// </summary>
		public static GroupBox ButtonBox2 = null;
		/// <summary>
		/// TopOption is changed only by SetEnables, from whichever radio button in ButtonBox1 is
		/// checked.
		/// </summary>
		public static VELNONORStackedTopOptionType TopOption = VELNONORStackedTopOptionType.None;
		/// <summary>
		/// Holds the visible checkboxes with their block type and sort key, so PopulateBlockList
		/// can sort and stack them; hidden boxes are left out.
		/// </summary>
		public static List<CheckBoxOrder> CheckBoxOrders = new List<CheckBoxOrder>();
		/// <summary>
		/// These are the checkboxes for block types C00, T00 and T0H, kept so BlockCheckRadio_Click
		/// can make them act like linked radio buttons. They are reset to null on each repopulate.
		/// </summary>
		private static CheckBox cbCap = null;
		private static CheckBox cbTop = null;
		private static CheckBox cbTopHS = null;
		/// <summary>
		/// Counts hidden checkboxes so each one gets its own row in the column at x 140.
		/// </summary>
		private static int hidespacing = 0;
		/// <summary>
		/// For each block type, holds the position of the chosen block in
		/// GlobalVar.BlocksAvailable, or -1 when none was chosen.
		/// </summary>
		public static VELNONORTagRecord Tags;

		/// <summary>
		/// Walks the radio buttons in ButtonBox1. The button whose text is "Top Cap" decides
		/// whether checkboxes with text starting "F" are enabled. A checked button sets TopOption
		/// from its name, and the last checked one in control order wins. With no radio button
		/// checked, TopOption keeps its earlier value and the F checkboxes are disabled.
		/// </summary>
		public static void SetEnables()
		{
			bool topCapSelected = false;
			bool blockTopSelected = false;
			if (ButtonBox1.Controls.Count > 0)
			{
				foreach (Control ctl in ButtonBox1.Controls)
				{
					if (ctl is RadioButton rb)
					{
						if (rb.Text == "Top Cap") topCapSelected = rb.Checked;
						if (rb.Text == "Top Block") blockTopSelected = rb.Checked;
						if (rb.Checked)
						{
							if (rb.Name == "TCBtn") TopOption = VELNONORStackedTopOptionType.TopCap;
							else if (rb.Name == "TB24Btn") TopOption = VELNONORStackedTopOptionType.TopBlock24;
							else if (rb.Name == "TB2412Btn") TopOption = VELNONORStackedTopOptionType.TopBlock2412;
							else TopOption = VELNONORStackedTopOptionType.None;
						}
					}
				}
			}
			foreach (Control ctl in ButtonBox1.Controls)
			{
				if (ctl is CheckBox cb)
				{
					if (!string.IsNullOrEmpty(cb.Text))
					{
						if (cb.Text.Substring(0, 1) == "F")
						{
							cb.Enabled = topCapSelected;
						}
					}
				}
			}
		}

		/// <summary>
		/// Unchecks only radio buttons; checkboxes in the box keep their state.
		/// </summary>
		public static void ClearBlockSelects()
		{
			if (ButtonBox1.Controls.Count > 0)
			{
				foreach (Control ctl in ButtonBox1.Controls)
				{
					if (ctl is RadioButton rb)
					{
						rb.Checked = false;
					}
				}
			}
		}

		public static void SetTopRadio()
		{
		}

		public static bool MagnumValid() => true;

		/// <summary>
		/// Runs the shared click handler first, then keeps the three top checkboxes consistent.
		/// Checking the cap box clears both top boxes, and unchecking the top box also clears the
		/// T0H box. Checking the T0H box forces the top box on. Setting Checked in code raises no
		/// Click event, so each box changed here is passed to StackedSystemRoutines.UpdateFollowers
		/// by hand.
		/// </summary>
		public static void BlockCheckRadio_Click(object sender, EventArgs e)
		{
			StackedSystemRoutines.BlockCheck_Click(sender, e);
			if(sender is CheckBox)
			{
				// Nothing is enforced unless PopulateBlockList created all three boxes.
				if(cbCap == null) return;
				if(cbTop == null) return;
				if(cbTopHS == null) return;
				CheckBox cb = sender as CheckBox;
				if(cb == cbCap)
				{
					if(cb.Checked)
					{
						cbTop.Checked = false;
						StackedSystemRoutines.UpdateFollowers(cbTop);
						cbTopHS.Checked = false;
						StackedSystemRoutines.UpdateFollowers(cbTopHS);
					}
				}
				else if(cb == cbTop)
				{
					if(cb.Checked)
					{
						cbCap.Checked = false;
						StackedSystemRoutines.UpdateFollowers(cbCap);
					}
					else
					{
						cbTopHS.Checked = false;
						StackedSystemRoutines.UpdateFollowers(cbTopHS);
					}
				}
				else if(cb == cbTopHS)
				{
					if(cb.Checked)
					{
						cbCap.Checked = false;
						StackedSystemRoutines.UpdateFollowers(cbCap);
						cbTop.Checked = true;
						StackedSystemRoutines.UpdateFollowers(cbTop);

					}
				}
			}
		}

		public static void BlockCheck_CheckChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Builds one checkbox for a block, adds it to ButtonBox1 and registers it in
		/// StackedSystemRoutines.CheckBoxControls. The tag is the block's position in the list
		/// given to PopulateBlockList.
		/// </summary>
		private static CheckBox MakeCheckBox(string name, string order, int tag, int offset, string btype, string select, 
			string follow, bool hide, bool radioish)
		{
			CheckBox cb = new CheckBox();
			using (var graphics = ButtonBox1.CreateGraphics())
			{
				// The text is measured wrapped at 495 pixels so the row height follows the label.
				var sz = graphics.MeasureString(name, cb.Font, 495);
				cb.Text = name;
				cb.Height = (int)Math.Ceiling(sz.Height);
			}
			cb.Text = name;
			cb.AutoSize = true;
			// th is one row pitch, a third more than the box height; for a height of 17, 1.33 * 17
			// = 22.61, which rounds to 23.
			int th = Convert.ToInt32(1.33 * cb.Height);
			cb.Name = name;
			cb.Size = new System.Drawing.Size(66, 17);
			// Hidden boxes get a fixed column at x 140 and a row from hidespacing. They stay out
			// of CheckBoxOrders, so the later layout pass does not move them, and they show only
			// when GlobalVar.ShowAllBlockChecks is set.
			if (hide)
			{
				cb.Location = new System.Drawing.Point(140, (++hidespacing) * th);
				cb.Visible = GlobalVar.ShowAllBlockChecks;
			}
			else
			{
				// The y here is just the row pitch; PopulateBlockList multiplies it by the box's
				// row number after sorting.
				cb.Location = new System.Drawing.Point(offset, th);
				CheckBoxOrders.Add(new CheckBoxOrder(cb, btype, order));
			}
			cb.UseVisualStyleBackColor = true;
			cb.Checked = false;
			cb.Tag = tag;
			// Radio-like boxes go through BlockCheckRadio_Click, which still calls the shared
			// handler first.
			if (radioish) cb.Click += new EventHandler(BlockCheckRadio_Click);
			else cb.Click += new EventHandler(StackedSystemRoutines.BlockCheck_Click);
			ButtonBox1.Controls.Add(cb);
			// A non-empty select key registers this box as the one that selects that key.
			if (!string.IsNullOrEmpty(select))
			{
				CheckBoxControl cbc = new CheckBoxControl(select, name, false, cb, null);
				StackedSystemRoutines.CheckBoxControls.Add(cbc);
			}
			// With no follow rule the box is enabled unless its name ends with "NF}".
			if (string.IsNullOrEmpty(follow))
			{
				cb.Enabled= name.EndsWith("NF}") ? false:true;
			}
			else
			{
				cb.Enabled = false;
				// The follow rule is "key" or "key*E"; for "X*E" the key is "X" and the ending
				// flag is true. The box starts disabled and is registered as a follower of that
				// key.
				string[] parts = follow.Split(new char[] { '*' });
				bool ending = parts.Length >= 2 && parts[1] == "E";
				CheckBoxControl cbc = new CheckBoxControl(parts[0], name, ending, null, cb);
				StackedSystemRoutines.CheckBoxControls.Add(cbc);
				cb.CheckedChanged += new EventHandler(BlockCheck_CheckChanged);
			}
			return cb;
		}

		/// <summary>
		/// Rebuilds the checkbox panel from blocks. Every list and the three tracked boxes are
		/// cleared first, so nothing from an earlier call survives.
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
			cbCap = cbTop = cbTopHS = null;
			int row2 = 0, row3 = 0;
			hidespacing = 0;
			for (int x = 0; x < blocks.Count; ++x)
			{
				WallBlocks wb = blocks[x];
				// The first block with an empty BlockName ends the list; later entries are
				// ignored.
				if (wb.BlockName == "") break;
				// Blktype needs at least three characters, or Substring throws.
				string fld = wb.Blktype.Substring(0, 3);
				string name = wb.LongName.Trim();
				string sort = wb.SortOrder;
				// Names wrapped in braces produce hidden checkboxes.
				bool special = name.StartsWith("{") && name.EndsWith("}");
				string[] parts = wb.BlockKey.Split(new char[] { '_' });
				string select = "";
				// A select key exists only when BlockKey has exactly one underscore and a
				// four-character second part; "AB_WXYZ" gives "WXY".
				if (parts.Length == 2)
				{
					if (parts[1].Length == 4) select = parts[1].Substring(0, 3);
				}
				// C00, T00 and T0H become the linked boxes. Other C, T and F types sit at x 0, and
				// B and H types at x 80. Any other first letter gets no checkbox.
				if (fld == "C00") cbCap = MakeCheckBox(name, sort, x, 0, fld, select, wb.BlkTypeFollow, special, true);
				else if (fld == "T00") cbTop = MakeCheckBox(name, sort, x, 0, fld, select, wb.BlkTypeFollow, special, true);
				else if (fld == "T0H") cbTopHS = MakeCheckBox(name, sort, x, 0, fld, select, wb.BlkTypeFollow, special, true);
				else if (fld[0] == 'C') MakeCheckBox(name, sort, x, 0, fld, select, wb.BlkTypeFollow, special, false);
				else if (fld[0] == 'T') MakeCheckBox(name, sort, x, 0, fld, select, wb.BlkTypeFollow, special, false);
				else if (fld[0] == 'F') MakeCheckBox(name, sort, x, 0, fld, select, wb.BlkTypeFollow, special, false);
				else if (fld[0] == 'B') MakeCheckBox(name, sort, x, 80, fld, select, wb.BlkTypeFollow, special, false);
				else if (fld[0] == 'H') MakeCheckBox(name, sort, x, 80, fld, select, wb.BlkTypeFollow, special, false);
			}
			// Sorts by SortOrder as strings, so "10" comes before "9".
			CheckBoxOrders.Sort(delegate (CheckBoxOrder p1, CheckBoxOrder p2)
			{
				return p1.SortOrder.CompareTo(p2.SortOrder);
			});
			// row2 numbers the left column and row3 the B column. An F00 entry bumps row2 and
			// copies it to row3, so the first B box after it shares the F00 row. With a pitch of
			// 23 and three boxes before F00, F00 lands at row 5 (y 115), and the next B box also
			// lands at row 5, at x 140.
			foreach (CheckBoxOrder cbo in CheckBoxOrders)
			{
				int x = cbo.CheckBox.Location.X;
				int y = cbo.CheckBox.Location.Y;
				if (cbo.BlkType == "F00") row2 = row3 = ++row2;
				if (cbo.BlkType[0] == 'B') cbo.CheckBox.Location = new System.Drawing.Point(x + 60, (++row3) * y);
				else cbo.CheckBox.Location = new System.Drawing.Point(x, (++row2) * y);
			}
		}

		/// <summary>
		/// Appends the block, even if it is already listed, and returns its index in
		/// GlobalVar.BlocksAvailable.
		/// </summary>
		private static int AssignBlock(WallBlocks wb)
		{
			GlobalVar.BlocksAvailable.Add(wb);
			return GlobalVar.BlocksAvailable.Count - 1;
		}

		/// <summary>
		/// For each checked control in group, looks its tag up in GlobalVar.AllBlocksAvailable and
		/// appends the block to GlobalVar.BlocksAvailable. The resulting index is recorded in Tags
		/// and in the StackData slots that use it. The list is appended to here, not cleared.
		/// </summary>
		public static void SetVELNONORStackedBlockAvailable(GroupBox group)
		{
			// CreateTags runs before any StackData.Tags slot is written below.
			StackData.CreateTags();
			StackSystem.TopOption = StackedTopOptionType.NoneCap;
			// Every tag starts at -1, so FindBlockName can tell that a type was not chosen.
			Tags.C00 = -1; Tags.CH0 = -1; Tags.C0D = -1;
			Tags.CLR = -1; Tags.CLC = -1; Tags.CRC = -1;
			Tags.F00 = -1; Tags.F0H = -1; Tags.FH0 = -1; Tags.FHH = -1;
			Tags.FLC = -1; Tags.FRC = -1; Tags.FLR = -1; Tags.FOC = -1;
			Tags.B00 = -1; Tags.B0H = -1; Tags.BH0 = -1; Tags.BHH = -1;
			Tags.HCB = -1;
			Tags.T00 = -1; Tags.T0H = -1; Tags.TH0 = -1; Tags.THH = -1;
			Tags.TLC = -1; Tags.TLH = -1; Tags.TRC = -1; Tags.TRH = -1; Tags.TLR = -1; Tags.TRX = -1; Tags.TLX = -1;
			Tags.S00 = -1; Tags.SH0 = -1;
			StackData.LeftTopCornerTag = -1; StackData.RightTopCornerTag = -1;
			StackData.LeftFaceCornerTag = -1; StackData.RightFaceCornerTag = -1;
			int max = GlobalVar.AllBlocksAvailable.Count;
			// A tag from a checked radio button or checkbox is used only when it lies in 0..max-1;
			// unchecked controls leave it at -1 and are skipped.
			for (int x = 0; x < group.Controls.Count; ++x)
			{
				int tag = -1;
				if (group.Controls[x] is RadioButton)
				{
					RadioButton rb = group.Controls[x] as RadioButton;
					if (rb.Checked && rb.Tag != null) tag = (int)rb.Tag;
				}
				if (group.Controls[x] is CheckBox)
				{
					CheckBox cb = group.Controls[x] as CheckBox;
					if (cb.Checked && cb.Tag != null) tag = (int)cb.Tag;
				}
				if (tag >= 0 && tag < max)
				{
					WallBlocks wb = GlobalVar.AllBlocksAvailable[tag];
					string fld = wb.Blktype.Substring(0, 3);
					// A block's TopOptions code overrides TopOption; when several chosen blocks
					// carry one, the last in control order wins.
					switch (wb.TopOptions)
					{
						case "HO": StackSystem.TopOption = StackedTopOptionType.HalfOpenCap; break;
						case "FC": StackSystem.TopOption = StackedTopOptionType.FullCap; break;
						case "FT": StackSystem.TopOption = StackedTopOptionType.FullTop; break;
						case "HE": StackSystem.TopOption = StackedTopOptionType.HalfEndTop; break;
					}
					if (fld[0] == 'C')
					{
						// A cap block with no explicit option sets HalfOpenCap.
						if (StackSystem.TopOption == StackedTopOptionType.NoneCap) StackSystem.TopOption = StackedTopOptionType.HalfOpenCap;
						switch (fld)
						{
							case "C00": Tags.C00 = AssignBlock(wb); StackData.Tags[(int)TagEnum.C00].BlockIndex = Tags.C00; StackData.Tags[(int)TagEnum.CU].BlockIndex = Tags.C00;
								StackData.Tags[(int)TagEnum.BlockCaps].BlockIndex = Tags.C00; StackData.Tags[(int)TagEnum.BlockCaps].BlockIndexU = Tags.C00;
								StackData.Tags[(int)TagEnum.CDL].BlockIndex = Tags.C00; StackData.Tags[(int)TagEnum.CDR].BlockIndex = Tags.C00; break;
							case "CH0": Tags.CH0 = AssignBlock(wb); StackData.Tags[(int)TagEnum.BlockCapsEnd].BlockIndex = Tags.CH0; StackData.Tags[(int)TagEnum.CHr].BlockIndex = Tags.CH0;
								StackData.Tags[(int)TagEnum.CHl].BlockIndex = Tags.CH0; StackData.Tags[(int)TagEnum.CDL].BlockIndexU = Tags.CH0; StackData.Tags[(int)TagEnum.CDR].BlockIndexU = Tags.CH0; break;
							case "C0D": Tags.C0D = AssignBlock(wb); StackData.Tags[(int)TagEnum.CDC].BlockIndex = Tags.C0D; break;
							// COL is handled as CLC here, and COR as CRC below.
							case "CLC":
							case "COL": Tags.CLC = AssignBlock(wb); StackData.Tags[(int)TagEnum.CLC].BlockIndex = Tags.CLC; break;
							case "CRC":
							case "COR": Tags.CRC = AssignBlock(wb); StackData.Tags[(int)TagEnum.CRC].BlockIndex = Tags.CRC; break;
							// CLR gets a tag but fills no StackData slot. Cap types not listed in
							// this switch are not added at all.
							case "CLR": Tags.CLR = AssignBlock(wb); break;
						}
					}
					if (fld[0] == 'T')
					{
						// Without an explicit option, the top mode comes from the linked boxes,
						// checked in the order cap box, T0H box, top box.
						if (StackSystem.TopOption == StackedTopOptionType.NoneCap)
						{
							if (cbCap != null && cbCap.Checked) StackSystem.TopOption = StackedTopOptionType.HalfOpenCap;
							else if (cbTopHS != null && cbTopHS.Checked) StackSystem.TopOption = StackedTopOptionType.DualSteppedCap;
							else if (cbTop != null && cbTop.Checked) StackSystem.TopOption = StackedTopOptionType.FullTop;
						}
						switch (fld)
						{
							case "T00": Tags.T00 = AssignBlock(wb);
								StackData.Tags[(int)TagEnum.HEndT0].BlockIndex = Tags.T00; StackData.Tags[(int)TagEnum.T2].BlockIndex = Tags.T00; break;
							case "TH0":
							case "Tw0": Tags.TH0 = AssignBlock(wb);
								StackData.Tags[(int)TagEnum.TH0].BlockIndex = Tags.TH0; StackData.Tags[(int)TagEnum.HEndT0End].BlockIndex = Tags.TH0; break;
							case "T0H": Tags.T0H = AssignBlock(wb); StackData.Tags[(int)TagEnum.TH8].BlockIndex = Tags.T0H; break;
							case "THH": Tags.THH = AssignBlock(wb); StackData.Tags[(int)TagEnum.TH7].BlockIndex = Tags.THH; break;
							case "TLH": Tags.TLH = AssignBlock(wb); break;
							case "TRH": Tags.TRH = AssignBlock(wb); break;
							case "TLC":
							case "TOL": Tags.TLC = AssignBlock(wb); StackData.LeftTopCornerTag = Tags.TLC; break;
							case "TRC":
							case "TOR": Tags.TRC = AssignBlock(wb); StackData.RightTopCornerTag = Tags.TRC; break;
							// TLR fills both top corner tags.
							case "TLR": Tags.TLR = AssignBlock(wb);
								StackData.LeftTopCornerTag = Tags.TLR; StackData.RightTopCornerTag = Tags.TLR; break;
							case "TRX": Tags.TRX = AssignBlock(wb); break;
							case "TLX": Tags.TLX = AssignBlock(wb); break;
						}
					}
					if (fld[0] == 'F')
					{
						switch (fld)
						{
							case "F00": Tags.F00 = AssignBlock(wb);
								StackData.Tags[(int)TagEnum.B4].BlockIndex = Tags.F00;
								// A face block fills the B4T5 slot only while it is still -1, so a B00
								// assigned later overwrites it, while one assigned earlier is
								// kept. The result depends on the order of the controls in the
								// group.
								if (StackData.Tags[(int)TagEnum.B4T5].BlockIndex == -1)
									StackData.Tags[(int)TagEnum.B4T5].BlockIndex = Tags.F00;
								break;
							case "FH0":
							case "Fw0": Tags.FH0 = AssignBlock(wb);
								StackData.Tags[(int)TagEnum.B4e].BlockIndex = Tags.FH0;
								if (StackData.Tags[(int)TagEnum.B4T5e].BlockIndex == -1)
									StackData.Tags[(int)TagEnum.B4T5e].BlockIndex = Tags.FH0;
								break;
							case "F0H": Tags.F0H = AssignBlock(wb); break;
							case "FHH": Tags.FHH = AssignBlock(wb); break;
							case "FLC":
							case "FOL": Tags.FLC = AssignBlock(wb); StackData.LeftFaceCornerTag = Tags.FLC; break;
							case "FRC":
							case "FOR": Tags.FRC = AssignBlock(wb); StackData.RightFaceCornerTag = Tags.FRC; break;
							case "FLR": Tags.FLR = AssignBlock(wb); StackData.LeftFaceCornerTag = Tags.FLR; StackData.RightFaceCornerTag = Tags.FLR; break;
							case "FOC": Tags.FOC = AssignBlock(wb); break;
							// Unlisted face types are added, except an extender whose BlockName
							// ends in "nf" when Routines.Routines.UseNoFinesBlock returns false.
							default:
								bool extender = StackedSystemRoutines.CheckForExtender(fld, 'F');
								if (extender && wb.BlockName.EndsWith("nf"))
								{
									if (Routines.Routines.UseNoFinesBlock(wb) == false) break;
								}
								AssignBlock(wb);
								break;
						}
					}
					if (fld[0] == 'B')
					{
						switch (fld)
						{
							case "B00":
								Tags.B00 = AssignBlock(wb);
								// B00 always takes the B4T5 slot, replacing any face block placed there
								// as a fallback.
								StackData.Tags[(int)TagEnum.B4T5].BlockIndex = Tags.B00;
								break;
							case "BH0":
								Tags.BH0 = AssignBlock(wb);
								StackData.Tags[(int)TagEnum.B4T5e].BlockIndex = Tags.BH0;
								break;
							case "B0H": Tags.B0H = AssignBlock(wb); break;
							case "BHH": Tags.BHH = AssignBlock(wb); break;
							// Same rule as for face blocks, with 'B' passed to the extender check.
							default:
								bool extender = StackedSystemRoutines.CheckForExtender(fld, 'B');
								if (extender && wb.BlockName.EndsWith("nf"))
								{
									if (Routines.Routines.UseNoFinesBlock(wb) == false) break;
								}
								AssignBlock(wb);
								break;
						}
					}
					if (fld[0] == 'H')
					{

						switch (fld)
						{
							case "HCB": Tags.HCB = AssignBlock(wb); break;
							// Unlisted H types are added only when they are extenders.
							default:
								bool extender = StackedSystemRoutines.CheckForExtender(fld, 'H');
								if (extender) AssignBlock(wb);
								break;
						}
					}
				}
			}

		}

		/// <summary>
		/// Maps a short code to the chosen block in GlobalVar.BlocksAvailable. T1 reads the T0H tag
		/// and T2 the T00 tag; TH1 reads THH and TH2 reads TH0. Returns null for an unknown code or
		/// for a type whose tag is -1.
		/// </summary>
		public static BlockRec FindBlockName(string code)
		{
			BlockRec wb = null;
			switch (code)
			{
				case "C": wb = Tags.C00 >= 0 ? GlobalVar.BlocksAvailable[Tags.C00] : null; break;
				case "CH": case "CHl": case "CHr": wb = Tags.CH0 >= 0 ? GlobalVar.BlocksAvailable[Tags.CH0] : null; break;
				case "T1": wb = Tags.T0H >= 0 ? GlobalVar.BlocksAvailable[Tags.T0H] : null; break;
				case "T2": wb = Tags.T00 >= 0 ? GlobalVar.BlocksAvailable[Tags.T00] : null; break;
				case "TH1": wb = Tags.THH >= 0 ? GlobalVar.BlocksAvailable[Tags.THH] : null; break;
				case "TH2": wb = Tags.TH0 >= 0 ? GlobalVar.BlocksAvailable[Tags.TH0] : null; break;
				case "F": wb = Tags.F00 >= 0 ? GlobalVar.BlocksAvailable[Tags.F00] : null; break;
				case "B": wb = Tags.B00 >= 0 ? GlobalVar.BlocksAvailable[Tags.B00] : null; break;
				case "FH": wb = Tags.FH0 >= 0 ? GlobalVar.BlocksAvailable[Tags.FH0] : null; break;
				case "BH": wb = Tags.BH0 >= 0 ? GlobalVar.BlocksAvailable[Tags.BH0] : null; break;
			}
			return wb;
		}
	}
}
