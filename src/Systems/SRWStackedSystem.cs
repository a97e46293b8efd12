/*
 * Turns a section's design height into a stacked block wall, with one row for each entry of a
 * comma-separated stack code. SingleColumnStackCode writes F rows and then a C00, C0D or T cap,
 * chosen by which cap tags are non-negative and by the leftover height. SystemLayout reverses that
 * code to place rows from the cap downward, forces the last row to B, and adds a WallStructure for
 * each row placed. In gravity mode, AdjustForMinLH and NewCalcMethod may swap the block in row k
 * of structure k for a longer one of the same family. The finished wall is then recalculated,
 * possibly as a reinforced design.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CydaZo.Routines;

namespace CydaZo.Systems
{
    public class SRWStackedSystem : BlockSystem
    {
        #region Attributes
        /// <summary>
        /// Set from the face block size, after Util.ConvertUnits_ft_in, on each
        /// SingleColumnStackCode call; the quarter and half heights are the leftover-height
        /// thresholds that choose the cap code.
        /// </summary>
        private double halfBlockWidth, blockHeight, halfBlockHeight, quarterBlockHeight;
        #endregion

        #region Constructor
        /// <summary>
        /// Passes the section and gravity flag to BlockSystem; the block size fields stay zero
        /// until SingleColumnStackCode runs.
        /// </summary>
        public SRWStackedSystem(Section section, bool gravity) : base(section, gravity)
        {
        }
        #endregion

        #region Finding Layout Functions

        // Finds the first block by code and above the minimum depth provided
        private Row FindBlock(string code, double depth, List<WallBlocks> blocks)
        {
            Row newRow = null;
            int len = code.Length;

            foreach (WallBlocks block in blocks)
            {
                // A block matches when its Blktype begins with code and its Depth_M is at least
                // depth, and list order decides among matches: with code "F" and depth 0.5, an F1
                // of depth 0.4 is passed over for a later F2 of depth 0.6. The Row returned holds
                // one new WallBlocks built from the match, and null means no block matched.
                if (block.Blktype.Length >= len && code == block.Blktype.Substring(0, len) && block.Depth_M >= depth)
                {
                    newRow = new Row(block);
                    newRow.Blocks = new List<BlockRec>();
                    newRow.Blocks.Add(new WallBlocks(block));
                    newRow.Depth_M = block.Depth_M;
                    return newRow;
                }
            }
            return null;
        }

        // checks if the block code is the given prefix followed by one or two digits,
        // e.g. F1 or F12
        private bool BlockTypeValid(string code, string prefix)
        {
            // Only the first three characters are examined: "F1" and "F12" pass for prefix "F",
            // "F" and "FA" fail, and "C0D" fails for prefix "C" because its third character is not
            // a digit.
            if (code.Length < 2) return false;
            if (code.Substring(0, 1) != prefix) return false;
            if (code.Length > 1 && !char.IsDigit(code[1])) return false;
            if (code.Length > 2 && !char.IsDigit(code[2])) return false;

            return true;
        }

        // done after finding the preliminary layout.
        // if the minlh is smaller than minlh setting, go to a larger block length if possible
        // needs to keep the same height though. e.g F1 to F2
        private int AdjustForMinLH(string prefix, int k, Row newRow, double designHt, double mindepth, List<WallBlocks> blocks)
        {
            // Returns 0 without touching any row when there is no design.
            if (Design == null)
                return 0;

            // The row's current origin is saved so that the replacement block can be put back at
            // the same spot further down.
            PointF origin = Design.Section.WallStructures[k].WallRows[k].Blocks[0].BlockOrigin;
            int blocki = 0;
            // The search starts at the first block of the prefix family that is at least mindepth
            // deep; if no block qualifies, blocki stays 0, the first entry of the whole list.
            for (int i = 0; i < blocks.Count; i++)
            {
                if (blocks[i].Blktype.Substring(0, 1) == prefix)
                {
                    if (blocks[i].Depth_M >= mindepth)
                    {
                        blocki = i;
                        break;
                    }
                }
            }

            // Row length over design height is the stability ratio. For example, a length of 0.5
            // over a height of 2.0 gives 0.25, which fails a MinLh of 0.3 and starts the walk
            // through the following blocks.
            if (newRow.Length / designHt < GlobalVar.Preferences.MinLh)
            {
                // get a block with larger length by:
                //   1. searching other F, T, and B blocks
                //   2. increase the length to meet minlh, any longer than that gets to the next block.
                for (int i = blocki + 1; i < blocks.Count; i++)
                {
                    WallBlocks block = blocks[i];
                    // The walk stops at the first entry outside the family, so only blocks listed
                    // directly after the start point are tried.
                    if (!BlockTypeValid(block.Blktype, prefix))
                    {
                        break;
                    }

                    // The ratio uses the candidate's Depth_M against the design height; for
                    // example, with a 0.6 m depth, a 2.0 m height gives 0.3. The first block that
                    // meets it is taken, or the last of the family when none does.
                    blocki = i;
                    if (block.Depth_M / designHt >= GlobalVar.Preferences.MinLh)
                    {
                        break;
                    }
                }
            }

            // update row with new block and recheck
            Design.Section.WallStructures[k].WallRows[k].Length -= Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
            Design.Section.WallStructures[k].WallRows[k].Density_M -= Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
            Design.Section.WallStructures[k].WallRows[k].Blocks.Remove(Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
            Design.Section.WallStructures[k].WallRows[k].Blocks.Add(new WallBlocks(blocks[blocki]));  //find a block of larger length
            Design.Section.WallStructures[k].WallRows[k].BlockName = blocks[blocki].BlockName;
            Design.Section.WallStructures[k].WallRows[k].Length += Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
            Design.Section.WallStructures[k].WallRows[k].Density_M += Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
            Design.Section.WallStructures[k].WallRows[k].Blocks[0].BlockOrigin = origin;
            Design.Section.WallStructures[k].WallRows[k].CopyBlock(Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
            Design.Section.WallStructures[k].WallRows[k].Granular_V = Design.Section.WallStructures[k].WallRows[k].Blocks[0].Granular_V; //CopyBlock doesn't copy this.

            // The returned index is where NewCalcMethod resumes its own search for a longer block.
            return blocki;
        }
        #endregion

        #region Public Overrides
        //used for stk files only to add the stack code to the statements.
        public override string SectionStackCode(double designht)
        {
            // This system adds no stack code to statements; its code is stored by
            // CreateLayoutBlocks instead.
            return "";
        }

        public override void CreateLayoutBlocks(Section section, double textHt, bool drawAll)
        {
            // Both values go through Util.ConvertUnits_ft_in before the subtraction, so the code
            // is built for the height below the cap offset, in the same units as the face block
            // size.
            double voffset = Util.ConvertUnits_ft_in(section.WallStructure.Geometry.CapOffset);
            double design_height = Util.ConvertUnits_ft_in(section.WallStructure.Geometry.Ht) - voffset;
            string code = SingleColumnStackCode(design_height);

            //store code in Design
            section.BlockSystem.Design.Section.BlockStackCode = code;
            GlobalVar.StackCode = code;

            //write code to StackCodes.txt in output folder for debugging purposes.
            System.IO.StreamWriter file = new System.IO.StreamWriter(GlobalVar.DefaultPath + @"\StackCodes.txt");
            file.WriteLine("Stack Codes");
            file.WriteLine(code);
            file.Flush();
            file.Close();
        }

        private string SingleColumnStackCode(double height)
        {
            string code = "";
            double bh = Util.ConvertUnits_ft_in(GlobalVar.FaceBlockHeight);
            double bw = Util.ConvertUnits_ft_in(GlobalVar.FaceBlockWidth);

            // Storing the size on the instance also sets the thresholds used below; for example, a
            // block height of 8 gives 4 for half and 2 for quarter.
            halfBlockWidth = bw / 2;
            blockHeight = bh;
            halfBlockHeight = bh / 2;
            quarterBlockHeight = bh / 4;

            // Counts the whole face blocks that fit, and the height left over drives the cap
            // choice. For example, a height of 26 with bh 8 gives count 3, total 24 and 2 left
            // over.
            int count = (int)Math.Truncate(height / bh);
            double total = 0;
            for (int i = 0; i < count; ++i)
            {
                // Codes are listed bottom row first; the ternary only keeps a comma from leading
                // the string.
                code += code == "" ? "F" : ",F";
                total += blockHeight;
            }

            // With both cap tags non-negative, the 26/8 example leaves 2, which is not more than
            // the quarter height 2, and gives "F,F,F,C00"; a height of 29 leaves 5 and gives
            // "F,F,F,C0D".
            if (SRWStackedRoutines.Tags.C00 >= 0 && SRWStackedRoutines.Tags.C0D >= 0)
            {
                // use C0D for last row if the height is greater than base block plus 1/4 height of capping block
                // otherwise there is 1/2 of a F capping and that can't be built.
                if (height - total > quarterBlockHeight)
                    code += code == "" ? "C0D" : ",C0D";
                else
                    code += code == "" ? "C00" : ",C00";
            }
            else if (SRWStackedRoutines.Tags.C00 >= 0 && SRWStackedRoutines.Tags.C0D < 0)
            {
                // With only C00, a leftover above half a block adds one more F under the cap:
                // height 29 with bh 8 leaves 5, which is more than 4, and gives "F,F,F,F,C00".
                // Because an F was just written, the next line always adds ",C00".
                if (height - total > halfBlockHeight)
                {
                    code += code == "" ? "F" : ",F";
                    code += code == "" ? "C00" : ",C00";
                    total += blockHeight;
                }
                else
                    code += code == "" ? "C00" : ",C00";
            }
            else if (SRWStackedRoutines.Tags.C00 < 0 && SRWStackedRoutines.Tags.C0D >= 0)
            {
                // With only C0D, an exact fit turns the top F into the cap, so height 24 with bh 8
                // goes from "F,F,F" to "F,F,C0D". With no F rows the code is just "C0D"; otherwise
                // C0D is added on top.
                if (Routines.Routines.EQ(height, count * bh))
                {
                    if (code.EndsWith("F"))
                        code = code.Remove(code.Length - 1, 1) + "C0D";
                    else
                        code += code == "" ? "C0D" : ",C0D";
                }
                else
                    code += code == "" ? "C0D" : ",C0D";
            }
            else if (Routines.Routines.GT(height, count * bh))
            {
                //this could cause problems if the height is not exactly divisible by bh
                code += code == "" ? "T" : ",T";
            }
            // With neither cap tag non-negative, an exact fit returns F rows only and a height
            // under one block gives just "T"; only this last case can leave the code empty.
            return code;
        }

        public override void SystemLayout(TCalcMode calc)
        {
            // Nothing is laid out without a design, and the FinishLayout call at the end is
            // skipped as well.
            if (Design == null)
                return;

            // A recalc, or a section with no current wall structure, first rebuilds the wall,
            // which needs Design to be a GravityDesign.
            if (calc == TCalcMode.cmReCalc || Design.Section.WallStructure == null)
            {
                (Design as GravityDesign).ReBuildWall(Design.Section.WallStructure);
            }

            if (calc == TCalcMode.cmNewCalc)
            {
                List<WallBlocks> blocks = null;
                // With full anchors, the list without AT blocks is used. A null list is shown to
                // the user and ends the layout with no rows placed.
                if (GlobalVar.Preferences.DesignWithFullAnchors)
                    blocks = GlobalVar.BlocksAvailableNoAT;
                else
                    blocks = GlobalVar.BlocksAvailable;

                if (blocks == null)
                {
                    MessageBox.Show("Block List null");
                    return;
                }
                
                double ht = Design.Section.WallStructure.Geometry.Ht;
                double tangent = Math.Tan(Design.WallStructureRef.Geometry.Batter);
                double offset = Design.Section.WallStructure.Geometry.CapOffset;
                // Here the cap offset is subtracted before the unit conversion, and the same
                // single-column rules as in CreateLayoutBlocks build the code.
                string code = SingleColumnStackCode(Util.ConvertUnits_ft_in(ht - offset));

                string[] codes = code.Split(',');
                // Reversing puts the cap first and the lowest row last, so the loop places rows
                // from the cap downward.
                Array.Reverse(codes);

                // With four codes and a face block height of 8, y begins at 24; each row after the
                // first lowers it by that row's block height.
                double y = (codes.Length - 1) * GlobalVar.FaceBlockHeight; //start at bottom and work up
                // wsi counts the rows actually placed and indexes the WallStructure made for each
                // one; minDepth is the depth the next row's block must reach.
                int wsi = 0;
                double minDepth = 0;
                string row_code = "";
                for (int i = 0; i < codes.Length; ++i)
                {
                    row_code = codes[i];
                    if (String.IsNullOrEmpty(row_code))
                        continue;

                    Row newRow = null;
                    // The lowest row is always taken from the B family, whatever code was
                    // generated for it.
                    if (i == codes.Length - 1) // B row
                        row_code = "B";

                    string prefix = row_code.Substring(0, 1);

                    if (prefix == "C")  // C is the cap: C00, C0I, C0D, etc., no minLH. C00
                    {
                        // A cap is matched on its whole code with no depth limit, while other rows
                        // match by family letter and must reach minDepth.
                        newRow = FindBlock(row_code, 0, blocks);
                    }
                    else
                    {
                        newRow = FindBlock(prefix, minDepth, blocks);

                        if (newRow == null) // no code, use F
                        {
                            row_code = "F";
                            prefix = "F";
                            newRow = FindBlock(prefix, minDepth, blocks);
                        }
                    }

                    // If even F has no block that deep, newRow stays null and this code is skipped
                    // without advancing wsi.
                    if (newRow != null)
                    {
                        if (wsi == 0 && prefix == "C") // handle the C row first
                        {
                            // x is y less one face block height, times the batter tangent, and y
                            // stays y; for example, y 24, height 8 and tangent 0.1 give (1.6, 24).
                            newRow.BlockOrigin = new PointF((float)((y - GlobalVar.FaceBlockHeight) * tangent), (float)y); //move to top of stack
                            newRow.Blocks[0].BlockOrigin = newRow.BlockOrigin;
                            newRow.Slope = newRow.Blocks[0].Slope;
                            newRow.Intercept_M = newRow.Blocks[0].Intercept_M;
                            newRow.StoneSlope = newRow.Blocks[0].StoneSlope;
                            newRow.StoneIntercept_M = newRow.Blocks[0].StoneIntercept_M;
                            newRow.Concrete_Density = newRow.Blocks[0].Concrete_Density;
                            newRow.Granular_M = newRow.Blocks[0].Granular_M;
                            // Each placed row gets its own new WallStructure, built from the
                            // section's current one; structure 0 holds just this row.
                            Design.Section.WallStructures.Add(new WallStructure(Design.Section.WallStructure, Design.Section.DesignMethod));
                            Design.Section.WallStructures[0].WallRows.Add(newRow); //For C blocks, there is no concrete filter so no special change.  Just add.
                            Design.Section.WallStructures[0].WallRows[0].Blocks[0].Vendor = GlobalVar.AllVendors[Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            Design.Section.WallStructures[0].WallRows[0].CopyBlock(newRow.Blocks[0]); //used for non-block layouts
                            // From here, the section's current wall structure is structure 0, and
                            // DesignHt is measured from this row's origin.
                            Design.Section.WallStructure = Design.Section.WallStructures[Design.Section.WallStructures.Count - 1];
                            Design.WallStructureRef = Design.Section.WallStructure;
                            Design.WallStructureRef.Geometry.DesignHt = Design.WallStructureRef.Geometry.Ht - newRow.BlockOrigin.Y;

                            // The design is calculated here only in gravity mode; a minDepth of 0
                            // lets the next row use a block of any depth.
                            if (GlobalVar.Gravity)
                                Design.Calculate(TCalcMode.cmNewCalc);
                            minDepth = 0;
                        }
                        else if (wsi == 0 && (prefix == "T" || prefix == "F")) // first row is F or T
                        {
                            // A first row without a cap is placed at y with no downward step.
                            // Unlike the cap branch, Section.WallStructure is left as it was and
                            // only WallStructureRef moves to the new structure.
                            newRow.Blocks[0].BlockOrigin = new PointF((float)(y * tangent), (float)y); //move to top of stack
                            newRow.BlockOrigin = newRow.Blocks[0].BlockOrigin;
                            newRow.Height_M = newRow.Blocks[0].Height_M;
                            newRow.Length = newRow.Blocks[0].Depth_M;
                            newRow.Intercept_M = newRow.Blocks[0].Intercept_M;
                            newRow.StoneSlope = newRow.Blocks[0].StoneSlope;
                            newRow.StoneIntercept_M = newRow.Blocks[0].StoneIntercept_M;
                            newRow.Concrete_Density = newRow.Blocks[0].Concrete_Density;
                            newRow.Granular_M = newRow.Blocks[0].Granular_M;
                            Design.Section.WallStructures.Add(new WallStructure(Design.Section.WallStructure, Design.Section.DesignMethod));
                            Design.Section.WallStructures[0].WallRows.Add(newRow);

                            //once for default positioning
                            Design.Section.WallStructures[0].WallRows[0].Blocks[0].Vendor = GlobalVar.AllVendors[Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            Design.Section.WallStructures[0].WallRows[0].CopyBlock(newRow.Blocks[0]);
                            Design.WallStructureRef = Design.Section.WallStructures[Design.Section.WallStructures.Count - 1];
                            Design.WallStructureRef.Geometry.DesignHt = Design.WallStructureRef.Geometry.Ht - newRow.BlockOrigin.Y;

                            if (GlobalVar.Gravity)
                                Design.Calculate(TCalcMode.cmNewCalc);
                            minDepth = newRow.Depth_M;
                        }
                        else  // start the rest of the rows
                        {
                            double len = 0;
                            double density = 0;
                            // Each later row lowers y by its own block height before its origin is
                            // set, and keeps the batter offset y * tangent.
                            y -= newRow.Blocks[0].Height_M;
                            newRow.BlockOrigin = new PointF((float)(y * tangent), (float)y); //move up
                            newRow.Blocks[0].BlockOrigin = newRow.BlockOrigin;

                            len += newRow.Blocks[0].Depth_M;
                            newRow.Granular_V = newRow.Blocks[0].Granular_V;
                            // Weight is summed as density × depth × height and divided back by
                            // length × height further down. With one block this returns the
                            // block's own Density_M: 20 × 0.6 × 0.2 = 2.4, and 2.4 / (0.6 × 0.2) =
                            // 20.
                            density += newRow.Blocks[0].Density_M * newRow.Blocks[0].Depth_M * newRow.Blocks[0].Height_M;
                            newRow.CenterOfGravity_M = newRow.Blocks[0].CenterOfGravity_M;
                            newRow.Concrete_Vol = newRow.Blocks[0].Concrete_Vol;
                            newRow.Concrete_Density = newRow.Blocks[0].Concrete_Density;
                            newRow.Granular_M = newRow.Blocks[0].Granular_M;

                            // defaults for calculations
                            newRow.Slope = GlobalVar.FaceBlocks[0].Slope;
                            newRow.Intercept_M = GlobalVar.FaceBlocks[0].Intercept_M;
                            newRow.StoneSlope = Math.Atan(GlobalVar.Preferences.LevelingPadInteraction);
                            newRow.StoneIntercept_M = GlobalVar.FaceBlocks[0].StoneIntercept_M;

                            // Update Row with current state of partial wall
                            newRow.Density_M = density / (len * newRow.Height_M); //calc block weight / square meter;
                            newRow.Length = len;

                            //more defaults
                            newRow.BlockName = newRow.Blocks[0].BlockName;
                            newRow.LongName = newRow.Blocks[0].LongName;
                            newRow.MetricName = newRow.Blocks[0].MetricName;
                            newRow.Slope = newRow.Blocks[0].Slope;
                            newRow.Intercept_M = newRow.Blocks[0].Intercept_M;
                            newRow.StoneSlope = newRow.Blocks[0].StoneSlope;
                            newRow.StoneIntercept_M = newRow.Blocks[0].StoneIntercept_M;
                            Design.Section.WallStructures.Add(new WallStructure(Design.Section.WallStructure, Design.Section.DesignMethod));
                            Design.WallStructureRef = Design.Section.WallStructures[Design.Section.WallStructures.Count - 1];
                            // Structure wsi takes the rows CopyRows returns for structure wsi - 1,
                            // with the new row appended, so it models the wall from the top row
                            // down to this one.
                            Design.Section.WallStructures[wsi].WallRows = Routines.Routines.CopyRows(Design.Section.WallStructures[wsi - 1].WallRows);
                            newRow.Vendor = GlobalVar.AllVendors[Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            Design.Section.WallStructures[wsi].WallRows.Add(newRow);
                            Design.WallStructureRef.Geometry.DesignHt = Design.WallStructureRef.Geometry.Ht -
                                Design.Section.WallStructures[wsi].WallRows[wsi].BlockOrigin.Y;

                            int fi = 0;
                            // In gravity mode, F and B rows are first given a block long enough
                            // for MinLh; fi is the block index found, and it stays 0 for T rows.
                            if (GlobalVar.Gravity)
                            {
                                if (row_code.Substring(0, 1) == "F")
                                {
                                    fi = AdjustForMinLH("F", wsi, newRow, Design.WallStructureRef.Geometry.DesignHt, minDepth, blocks);
                                }
                                else if (row_code.Substring(0, 1) == "B")
                                {
                                    fi = AdjustForMinLH("B", wsi, newRow, Design.WallStructureRef.Geometry.DesignHt, minDepth, blocks);
                                }
                            }

                            // j starts at 0 and is passed to both CopyWallStructures and
                            // NewCalcMethod, whose loop then allows up to four block changes.
                            int j = 0;
                            (Design as GravityDesign).CopyWallStructures(wsi, j);

                            // during first attempt at layout, check if two rows together don't have an
                            // adequate stability ratio.  If they don't, change block to higher length
                            if (GlobalVar.Gravity && row_code.Substring(0, 1) == "F")
                                NewCalcMethod(row_code.Substring(0, 1), fi, wsi, j, blocks);
                        }
                        // After every non-cap row, the next row's block is searched at this row's
                        // length or more; a cap row leaves minDepth as it was.
                        if (prefix != "C")
                            minDepth = Design.Section.WallStructures[wsi].WallRows[wsi].Length;

                        ++wsi;
                    }
                }
                // The section's current structure takes the geometry points of the last structure,
                // the full wall. Its row list is then refilled from it, one row for each
                // structure.
                int index = Design.Section.WallStructures.Count - 1;
                Design.Section.WallStructure.GeoPts.Copy(Design.Section.WallStructures[index].GeoPts);

                if (Design.Section.WallStructure.WallRows == null)
                {
                    Design.Section.WallStructure.WallRows = new List<Row>();
                }
                else
                {
                    Design.Section.WallStructure.WallRows.Clear();
                }

                for (int i = 0; i < Design.Section.WallStructures.Count; ++i)
                {
                    Design.Section.WallStructure.WallRows.Add(Design.Section.WallStructures[index].WallRows[i]);
                }

                // Soil blocks are copied with or without a leveling pad, as
                // Routines.GetCalcLevelingPad decides for the current reference structure.
                if (Routines.Routines.GetCalcLevelingPad(Design.WallStructureRef))
                {
                    (Design as GravityDesign).CopySoilBlocksLevelingPad();
                }
                else
                {
                    (Design as GravityDesign).CopySoilBlocks();
                }
                // The full-wall structure becomes current, and its DesignHt is measured from the
                // lowest row's origin.
                Design.Section.WallStructure = Design.Section.WallStructures[Design.Section.WallStructures.Count - 1];
                Design.Section.WallStructure.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht -
                    Design.WallStructureRef.WallRows[Design.WallStructureRef.WallRows.Count - 1].BlockOrigin.Y;

                // A non-gravity section is first tried as gravity. If that check passes,
                // reinforcing is not forced and the base-to-height check holds, the method returns
                // here without calling FinishLayout below.
                if (!GlobalVar.Gravity)
                {
                    Design gravityDesign = new GravityDesign(Design.Section);
                    bool gravityOk = gravityDesign.Calculate(TCalcMode.cmNewCalc);

                    if (Design.Section.ForceReinforcing || !Routines.Routines.CheckBaseToHeight(Design.Section.WallStructure))
                        gravityOk = false;

                    if (gravityOk)
                        return;

                    // Otherwise the wall is designed as reinforced: each reinforcing entry is
                    // updated, a new calculation runs, the top of wall is checked, and then a
                    // recalc and a geometry pass use the full wall height.
                    GlobalVar.Gravity = false;

                    Design.WallStructureRef = Design.Section.WallStructure;
                    foreach (Reinforcing r in Design.WallStructureRef.Reinforcing)
                        Routines.Routines.UpdateReinforcing(r);
                    Design.WallStructureRef.CalcMode = TCalcMode.cmNewCalc;
                    Design.Calculate(TCalcMode.cmNewCalc, Design.WallStructureRef.Reinforcing);
                    Routines.Routines.CheckTopOfWall(Design.Section, Design.WallStructureRef);
                    Design.WallStructureRef.CalcMode = TCalcMode.cmReCalc;
                    Design.WallStructureRef.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht;
                    Design.Calculate(TCalcMode.cmReCalc, Design.WallStructureRef.Reinforcing);
                    Design.CalcGeometry(Design.Section.WallStructure.Geometry.Ht);
                }
            }
            else
            {
                if (!GlobalVar.Gravity)
                {
                    // A recalc of a reinforced wall repeats the later steps of the new-calc path,
                    // using the full height as the design height.
                    Design.WallStructureRef.CalcMode = TCalcMode.cmReCalc;
                    Routines.Routines.CheckTopOfWall(Design.Section, Design.WallStructureRef);
                    Design.WallStructureRef.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht;
                    Design.Calculate(TCalcMode.cmReCalc, Design.WallStructureRef.Reinforcing);
                    Design.CalcGeometry(Design.Section.WallStructure.Geometry.Ht);
                }
                else
                {
                    // A gravity recalc visits the structures in order, making each one current
                    // with DesignHt taken from its row i; the last one visited, the full wall,
                    // stays current.
                    for (int i = 0; i < Design.Section.WallStructures.Count; ++i)
                    {
                        Design.Section.WallStructure = Design.Section.WallStructures[i];
                        Design.WallStructureRef = Design.Section.WallStructures[i];
                        Design.WallStructureRef.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht -
                            Design.WallStructureRef.WallRows[i].BlockOrigin.Y;
                        Design.Calculate(TCalcMode.cmReCalc);
                    }
                }
            }

            // Make sure structures are consistant
            if (GlobalVar.Gravity)
                (Design as GravityDesign).FinishLayout();
            else
                (Design as ReinforcedDesign).FinishLayout();
        }

        // Calculates stability ratio using a limited area.  helps stack a partial wall from top down.
        private void NewCalcMethod(string prefix, int blocki, int k, int j, List<WallBlocks> blocks)
        {
            // Without a design, nothing changes.
            if (Design == null)
                return;

            // Calculate runs before the j test, so from j 0 there are at most four block changes
            // and five calculations; the loop ends at the first calculation that succeeds.
            for (; !Design.Calculate(TCalcMode.cmNewCalc) && j < 4; ++j)
            {
                PointF origin = Design.Section.WallStructures[k].WallRows[k].Blocks[0].BlockOrigin;
                // The row moves to the next list entry only while that entry stays in the prefix
                // family. Otherwise it gets a new WallBlocks from the same entry, so its block
                // type and BlockName stay as they were.
                if (blocki < blocks.Count - 1 && BlockTypeValid(blocks[blocki + 1].Blktype, prefix))
                {
                    ++blocki;
                    Design.Section.WallStructures[k].WallRows[k].Length -= Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
                    Design.Section.WallStructures[k].WallRows[k].Density_M -= Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
                    Design.Section.WallStructures[k].WallRows[k].Blocks.Remove(Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
                    Design.Section.WallStructures[k].WallRows[k].Blocks.Add(new WallBlocks(blocks[blocki]));
                    Design.Section.WallStructures[k].WallRows[k].BlockName = blocks[blocki].BlockName;
                    Design.Section.WallStructures[k].WallRows[k].Length += Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
                    Design.Section.WallStructures[k].WallRows[k].Density_M += Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
                }
                else
                {
                    Design.Section.WallStructures[k].WallRows[k].Length -= Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
                    Design.Section.WallStructures[k].WallRows[k].Density_M -= Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
                    Design.Section.WallStructures[k].WallRows[k].Blocks.Remove(Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
                    Design.Section.WallStructures[k].WallRows[k].Blocks.Add(new WallBlocks(blocks[blocki]));
                    Design.Section.WallStructures[k].WallRows[k].Length += Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
                    Design.Section.WallStructures[k].WallRows[k].Density_M += Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
                }
                // Each pass puts the saved origin back and refreshes the row from its block, as
                // AdjustForMinLH does, before the next Calculate in the loop test.
                Design.Section.WallStructures[k].WallRows[k].Blocks[0].BlockOrigin = origin;
                Design.Section.WallStructures[k].WallRows[k].CopyBlock(Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
                Design.Section.WallStructures[k].WallRows[k].Granular_V = Design.Section.WallStructures[k].WallRows[k].Blocks[0].Granular_V; //CopyBlock doesn't copy this.
            }
        }
        #endregion
    }
}
