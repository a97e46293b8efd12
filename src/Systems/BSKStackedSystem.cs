/*
 * Turns a wall outline into stack codes and block placements, and sizes the block rows of a
 * stacked wall for design. CreateStackCode loads the shared fields from a
 * BSKStackedStackCodeRecord and aligns the stack bottom to whole courses. It then hands off to the
 * first, last or basket routine, which climb the stack one course at a time, alternating spacer
 * entries with blocks placed through PlaceBlock. The record is passed by ref, so PrevY and Spacer
 * carry the course phase from one stack to the next. SystemLayout builds a single-column code and
 * turns it, top down, into rows taken from the available-block list, adding one wall structure per
 * row. AdjustForMinLH and NewCalcMethod then swap in deeper blocks until the design calculates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CydaZo;
using CydaZo.Routines;

namespace CydaZo.Systems
{
    /// <summary>
    /// The stack-code state lives in instance fields, so an instance lays out one stack at a time.
    /// CreateStackCode reloads the fields from the record at the start of each call.
    /// </summary>
    public class BSKStackedSystem : BlockSystem
    {
        #region Stack Code Variables
        double bwd2;    // block width / 2
        double bhd1;    // block height
        double bhd2;    // block height / 2
        double bhd4;    // block height / 4
        bool spacer;    // if true then skip stack code n,-,
        /// <summary>
        /// Set true at the start of every stack; the basket routine clears it after the first
        /// spacer course.
        /// </summary>
        bool bbase;
        /// <summary>
        /// cap, leftcap and rightcap are only ever reset to false, by CreateStackCode.
        /// </summary>
        bool cap;
        bool leftcap;
        bool rightcap;
        /// <summary>
        /// Set true by CreateStackCode; the first and last stack loops clear it as they advance.
        /// </summary>
        bool dobottom;

        double bottomv; // bottom of stack
        /// <summary>
        /// Highest of the left, right and centre tops. Every stack loop keeps adding courses while
        /// thisy is at or below it, so a course may start exactly at topy and rise above it.
        /// </summary>
        double topy;
        /// <summary>
        /// Only CreateFirstStack sets this.
        /// </summary>
        bool needcap;

        /// <summary>
        /// Bottom y of the course being placed, shared by the stack routines. It starts at the
        /// aligned stack bottom and rises by BlockHeight for every course, whether spacer or block.
        /// </summary>
        double thisy;
        double increment;   // 6 inch increment
        double overlap;

        double thisy1, thisy2, thisy1t;
        #endregion
        public BSKStackedSystem(Section section, bool gravity)
            : base(section, gravity)
        {
        }

        /// <summary>
        /// Returns a one-block Row for the first entry, in BlocksAvailable order, whose type starts
        /// with code and whose depth is at least depth, or null if no entry matches. The list order
        /// therefore decides which size wins: with code "F" and depth 1.0, an F of depth 0.8 is
        /// skipped and the next F of depth 1.2 is taken. Substring throws if a Blktype is shorter
        /// than code.
        /// </summary>
        Row FindBlock(string code, double depth)
        {
            Row blocker = null;

            int length = code.Length;
            foreach (BlockRec rec in GlobalVar.BlocksAvailable)
            {
                if (code == rec.Blktype.Substring(0, length) && rec.Depth_M >= depth)
                {
                    blocker = new Row(rec);
                    blocker.Blocks = new System.Collections.Generic.List<BlockRec>();
                    blocker.Blocks.Add(new WallBlocks(rec));
                    blocker.Depth_M = rec.Depth_M;
                    return blocker;
                }
            }
            return null;
        }
        /// <summary>
        /// Accepts a code only if it has at least two characters, starts with prefix, and has
        /// digits in its second and, when present, third place. "F10" and "F10r" pass; "F" and "FA"
        /// fail. Callers use it to stop stepping through the list once the entries leave the
        /// numbered run of one prefix.
        /// </summary>
        bool BlockTypeValid(string code, string prefix)
        {
            if (code.Length < 2) return false;
            if (code.Substring(0, 1) != prefix) return false;
            if (code.Length > 1 && !char.IsDigit(code[1])) return false;
            if (code.Length > 2 && !char.IsDigit(code[2])) return false;
            return true;
        }
        /// <summary>
        /// Swaps the block of row k in wall structure k for a list entry of the given prefix and
        /// returns that entry's index, which NewCalcMethod then continues from. The row is
        /// lengthened when its depth-to-height ratio is below the MinLh preference. mindepth is the
        /// previous row's length in SystemLayout, so the chosen entry is never shallower than the
        /// row above. It returns 0 with no change when there is no design.
        /// </summary>
        int AdjustForMinLH(string prefix, int k, Row newRow, double designHt, double mindepth)
        {
            int i, m;
            System.Drawing.PointF origin;
            if (this.Design == null) return 0;

            // In SystemLayout, structure k holds copies of rows 0 to k-1 plus the new row, so
            // WallRows[k] is the row just added. Its origin is saved because the swap below
            // replaces Blocks[0].
            origin = this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].BlockOrigin;
            i = 0;
            // Finds the first entry of this prefix that is deep enough. If none matches, i stays 0
            // and entry 0 of the list is used.
            for (int j = 0; j < GlobalVar.BlocksAvailable.Count; j++)
            {
                if (GlobalVar.BlocksAvailable[j].Blktype.Substring(0, 1) == prefix)
                {
                    if (GlobalVar.BlocksAvailable[j].Depth_M >= mindepth)
                    {
                        i = j;
                        break;
                    }
                }
            }

            // Example: MinLh 0.7, designHt 10 and a row length of 5 give a ratio of 0.5, so the
            // search runs. With consecutive valid entries of depth 5, 6 and 7, the inner loop
            // passes 5 (0.5) and 6 (0.6) and stops on 7 (0.7).
            if (newRow.Length / designHt < GlobalVar.Preferences.MinLh)
            {
                while (i < GlobalVar.BlocksAvailable.Count - 1)
                {
                    WallBlocks rec = GlobalVar.BlocksAvailable[i];
                    if (!BlockTypeValid(rec.Blktype, prefix)) break;

                    // Lengthening starts only from the entry whose depth equals the row's current
                    // length.
                    if (rec.Depth_M == this.Design.Section.WallStructures[k].WallRows[k].Length)
                    {
                        // Steps forward while the current entry's ratio is below MinLh. It stops
                        // at the end of the list or before an entry that is not a numbered code of
                        // this prefix.
                        while (rec.Depth_M / designHt < GlobalVar.Preferences.MinLh)
                        {
                            if (i >= GlobalVar.BlocksAvailable.Count - 1) break;
                            if (!BlockTypeValid(GlobalVar.BlocksAvailable[i + 1].Blktype, prefix)) break;
                            i++;
                            rec = GlobalVar.BlocksAvailable[i];
                        }
                        break;
                    }
                }
            }

            // The swap runs whether or not the ratio test fired, so the row always ends up holding
            // entry i. Length and Density_M are running sums over the row's blocks: the old
            // block's share is subtracted before removal and the new block's share added after.
            this.Design.Section.WallStructures[k].WallRows[k].Length -= this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
            this.Design.Section.WallStructures[k].WallRows[k].Density_M -= this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
            this.Design.Section.WallStructures[k].WallRows[k].Blocks.Remove(this.Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
            this.Design.Section.WallStructures[k].WallRows[k].Blocks.Add(new WallBlocks(GlobalVar.BlocksAvailable[i]));
            this.Design.Section.WallStructures[k].WallRows[k].BlockName = GlobalVar.BlocksAvailable[i].BlockName;
            this.Design.Section.WallStructures[k].WallRows[k].Length += this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
            this.Design.Section.WallStructures[k].WallRows[k].Density_M += this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
            // Puts the new block back at the old block's position, then copies its properties into
            // the row.
            this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].BlockOrigin = origin;
            this.Design.Section.WallStructures[k].WallRows[k].CopyBlock(this.Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
            this.Design.Section.WallStructures[k].WallRows[k].Granular_V = this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Granular_V;
            return i;
        }
        /// <summary>
        /// Maps a drawing layer to a fixed layer name. Cap, End and Corner all map to the cap name.
        /// Any layer not listed returns given unchanged.
        /// </summary>
        string GetLayerName(SRWLayer layer, string given)
        {
            string res = given;
            switch (layer)
            {
                case SRWLayer.Cap:
                    res = "_BlockCap";
                    break;
                case SRWLayer.Top:
                    res = "_BlockTop";
                    break;
                case SRWLayer.Wall:
                    res = "_BlockWall";
                    break;
                case SRWLayer.Base:
                    res = "_BlockBase";
                    break;
                case SRWLayer.Half:
                    res = "_BlockHalf";
                    break;
                case SRWLayer.End:
                    res = "_BlockCap";
                    break;
                case SRWLayer.Corner:
                    res = "_BlockCap";
                    break;
            }
            return res;
        }
        /// <summary>
        /// Records one stack-code entry and, when index names a list entry, positions that block at
        /// xoff from the stack's left edge and at height thisy. The thisy parameter hides the field
        /// of the same name. A layout entry is kept only when the record has a BlockLayouts list,
        /// and drawing happens only when a callback is given. This lets the same routine serve
        /// code-only runs such as CreateLayoutBlocks.
        /// </summary>
        void PlaceBlock(ref BSKStackedStackCodeRecord bscr, string code, DrawBSKStackedBlock drawcallback, double xoff, double thisy, int index, SRWLayer layer)
        {
            // The code is appended before the index check, so StackCode grows even when nothing is
            // recorded or drawn.
            bscr.StackCode += "," + code;

            // Four-character width codes carry an l or r suffix. The extender check sees them
            // without it, so "F07r" is checked as "F07".
            string extenderCode = code;
            if (extenderCode.Length == 4)
            {
                if (extenderCode.EndsWith("l") || extenderCode.EndsWith("r"))
                {
                    extenderCode = extenderCode.Substring(0, 3);    // remove l or r from width extension names
                }
            }
            // A negative index leaves only the stack-code entry.
            if (index < 0) return;

            PointD pt;
            // Horizontal position of the block: the stack's left edge plus the offset chosen by
            // the caller, such as the shift that lines up a narrowed r block.
            double X = bscr.LeftX + xoff;
            int extenderNumber;
            BlockRec blkrec = GlobalVar.BlocksAvailable[index];

            if (blkrec != null)
            {
                string blockName = blkrec.DrawingName;
                // For an F extender, the drawing name gets the extender number as two digits, e.g.
                // 7 gives "_07".
                if (StackedSystemRoutines.CheckForExtender(extenderCode, 'F', out extenderNumber))
                    blockName += "_" + extenderNumber.ToString("D2");

                string layername = blkrec.LayerName;
                string newLayerName = GetLayerName(layer, layername);
                if (newLayerName != layername) layername = newLayerName;

                // The point is built from values narrowed to float.
                pt = new PointD((float)X, (float)thisy);

                if (bscr.BlockLayouts != null)
                {
                    BlockLabelType labelType = BlockLabelType.Normal;
                    BlockLayout bl;
                    // The layout offset is the extender count times the same half-unit increment
                    // used when the extension was chosen. extenderNumber is whatever CheckForExtender
                    // set, and it is used even when that check fails.
                    double offset = extenderNumber * Util.ConvertUnits_ft_in(.5);

                    bl = new BlockLayout(blkrec.Blktype, blockName, layername, pt, offset, labelType, code);
                    bl.LeftHeight = thisy;
                    bl.RightHeight = thisy;
                    bscr.BlockLayouts.Add(bl);
                }
                // The callback gets the block's point, drawing name, layer name and a fixed 0.09
                // value, with zeros in the other two arguments.
                if (drawcallback != null)
                    drawcallback(pt, 0, blockName, layername, 0.09f, 0);
            }
        }
        /// <summary>
        /// Lays out the first stack of a run, using F10r blocks that alternate with spacer courses
        /// up to topy. It fixes the bottom from MinBase plus VerticalOffset, then aligns it. If a
        /// spacer course falls between a lower left top and a higher right top, the stack ends
        /// early.
        /// </summary>
        void CreateFirstStack(ref BSKStackedStackCodeRecord bscr, DrawBSKStackedBlock drawcallback)
        {

            // start bottom at minimum base or higher
            bscr.Bottom = bscr.MinBase + bscr.VerticalOffset;
            // The two loops leave Bottom at or below MinBase, less than one course under it,
            // keeping the offset's phase. Example: MinBase 0, offset 5, BlockHeight 8 give 5, then
            // -3. An offset of -5 goes up to 3, then back down to -5. BlockHeight must be positive
            // or these loops never end.
            while (bscr.Bottom < bscr.MinBase)       // To make sure it's on an increment of block heights
                bscr.Bottom += bscr.BlockHeight;
            while (bscr.Bottom > bscr.MinBase)       // To make sure it's on an increment of block heights
                bscr.Bottom -= bscr.BlockHeight;
            bottomv = bscr.Bottom;
            // Side heights are measured from the aligned bottom, not from MinBase.
            bscr.LeftSHeight = bscr.LeftYTop - bottomv;
            bscr.RightSHeight = bscr.RightYTop - bottomv;
            topy = Math.Max(Math.Max(bscr.LeftYTop, bscr.RightYTop), bscr.CenterYTop);
            thisy = bottomv;
            bscr.PrevY = thisy;
            bscr.TopStackY = thisy;
            bscr.BottomStackY = thisy;
            // Stores the opposite of this stack's starting phase; the next CreateStackCode call
            // reads it back as the neighbour's phase.
            bscr.Spacer = !spacer;
            // The code starts with the bottom y to two decimals; each course then appends ",-" or
            // ",code".
            bscr.StackCode = thisy.ToString("F2");
            bscr.DesignHeight = bscr.CenterYTop - bottomv;

            needcap = true;
            // Every pass adds one course height to TopStackY and SHeight, whether it places a
            // spacer or a block.
            while (thisy <= topy)
            {
                if (spacer)
                {
                    // Stops before a spacer course whose bottom is above the left top but below
                    // the right top.
                    if (thisy > bscr.LeftYTop && thisy < bscr.RightYTop)
                        return;
                    bscr.StackCode += ",-";
                    bscr.TopStackY += bhd1;
                    bscr.SHeight += bhd1;
                    spacer = false;
                }
                else
                {
                    // A block whose bottom is above both tops uses the Top layer; otherwise it
                    // uses the Half layer.
                    if (thisy > bscr.LeftYTop && thisy > bscr.RightYTop)
                    {
                        PlaceBlock(ref bscr, "F10r", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                    }
                    else
                    {
                        PlaceBlock(ref bscr, "F10r", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Half);
                    }
                    bscr.TopStackY += bhd1;
                    bscr.SHeight += bhd1;
                    spacer = true;
                }
                thisy += bscr.BlockHeight;
                dobottom = false;
            }
        }
        /// <summary>
        /// Sets TopStackY and SHeight to zero, then adds truncate(topy / BlockHeight) plain F
        /// blocks in the Wall layer, each at the current thisy. For example, topy 40 and
        /// BlockHeight 8 give five blocks.
        /// </summary>
        void CreateAnalysisCapStack(ref BSKStackedStackCodeRecord bscr, DrawBSKStackedBlock drawcallback)
        {
            int n = (int)Math.Truncate(topy / (bscr.BlockHeight));
            bscr.TopStackY = 0;
            bscr.SHeight = 0;
            for (int i = 0; i < n; i++)
            {
                PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Wall);
                bscr.TopStackY += bhd1;
                bscr.SHeight += bhd1;
            }
        }
        /// <summary>
        /// Lays out a middle stack from thisy up to topy, alternating spacer courses with block
        /// courses. When the top line or base line crosses a block course, the block is narrowed in
        /// half-foot steps so it follows that line. The top cases are tested before the base cases,
        /// so a course crossed by both follows the top. After the loop, TopStackY is the bottom of
        /// the last course.
        /// </summary>
        void CreateBasketStack(ref BSKStackedStackCodeRecord bscr, DrawBSKStackedBlock drawcallback)
        {
            while (thisy <= topy)
            {
                if (spacer)
                {
                    bscr.StackCode += ",-";
                    bscr.TopStackY += bhd1;
                    bscr.SHeight += bhd1;
                    spacer = false;
                    bbase = false;
                }
                else
                {
                    double X1 = bscr.LeftX;
                    double X2 = bscr.RightX;
                    double Y1 = bscr.LeftYTop;
                    double Y2 = bscr.RightYTop;
                    double Y3 = bscr.LeftYBase;
                    double Y4 = bscr.RightYBase;

                    // The top flags compare the course bottom with the left and right tops. The
                    // base flags compare the course top, thisy + bhd1, with the left and right
                    // bases.
                    bool t1gt = Routines.Routines.GT(thisy, Y1);
                    bool t2gt = Routines.Routines.GT(thisy, Y2);
                    bool b1gt = Routines.Routines.GT(thisy + bhd1, Y3);
                    bool b2gt = Routines.Routines.GT(thisy + bhd1, Y4);
                    double XL = 0.0;
                    double XR = 0.0;
                    double BW = 0.0;
                    double XSlope = 0.0;
                    // The course bottom is above the left top but not above the right top, so the
                    // top rises to the right and only the right part of the block stays under it.
                    if (t1gt == true && t2gt == false)
                    {       // ytop1 < thisy && ytop2 >= thisy
                        bool found = false;
                        // Scans TopPoints from the left. X1,Y1 trails as the last point passed,
                        // which starts as the left edge, and the first point not below thisy
                        // becomes X2,Y2.
                        foreach (PointD wpt in bscr.TopPoints)
                        {
                            if (Routines.Routines.GT(thisy, Y1) && !Routines.Routines.GT(thisy, wpt.Y))
                            {
                                X2 = wpt.X;
                                Y2 = wpt.Y;
                                found = true;
                                break;
                            }
                            X1 = wpt.X;
                            Y1 = wpt.Y;
                        }

                        // If no point reaches thisy, the right edge of the stack closes the
                        // bracket.
                        if (!found)
                        {
                            X2 = bscr.RightX;
                            Y2 = bscr.RightYTop;
                        }

                        // BW holds the vertical rise between the two bracket points. A zero rise
                        // cannot be interpolated, so a full block is placed.
                        BW = Y2 - Y1;
                        if (Routines.Routines.EQ(BW, 0))
                        {
                            PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                        }
                        else
                        {
                            // Linear interpolation: XL is the distance from the stack's left edge
                            // to where the top line crosses thisy.
                            XSlope = (thisy - Y1) / BW;
                            XR = (X2 - X1) * XSlope;
                            XL = X1 - bscr.LeftX + XR;

                            // e counts the half-foot steps left between the crossing and the right
                            // edge, plus one. Example: increment 6, BlockWidth 48, XL 20 give (28
                            // / 6) truncated to 4, so e = 5 and the block is "F05r". The block is
                            // then shifted to XL = 48 - 30 = 18, so it ends flush with the right
                            // edge.
                            int e = (int)Math.Truncate((bscr.BlockWidth - XL) / increment) + 1;
                            if (e > 0 && e < 20)
                            {
                                // When e is 1 or 2, no block or code is added, but the course is
                                // still counted and the spacer phase still flips. Values from 3 up
                                // are raised to at least 4.
                                if (e > 2)
                                {   // Ignore any overhang less than 6 inches
                                    if (e < 4) e = 4;
                                    if (e > 19) e = 19;
                                    string blkname = "F" + e.ToString("D2") + "r";

                                    XL = bscr.BlockWidth - e * increment;
                                    PlaceBlock(ref bscr, blkname, drawcallback, XL, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                                }
                            }
                            else
                                PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                        }
                    }
                    else if (t1gt == false && t2gt == true)
                    {                   // ytop1 >= thisy && ytop2 < thisy 
                        // The top falls to the right: the course is under the left top and above
                        // the right top. The scan runs from the last top point leftward, and the
                        // first point below thisy, with the previous bracket still at or above it,
                        // becomes X2,Y2.
                        for (int i = bscr.TopPoints.Count - 1; i >= 0; i--)
                        {
                            PointD pt = bscr.TopPoints[i];
                            if (!Routines.Routines.GT(thisy, Y1) && Routines.Routines.GT(thisy, pt.Y))
                            {
                                X2 = pt.X;
                                Y2 = pt.Y;
                                break;
                            }
                            X1 = pt.X;
                            Y1 = pt.Y;
                        }

                        // The rise here is measured from the higher left bracket down to the lower
                        // one.
                        BW = Y1 - Y2;
                        if (Routines.Routines.EQ(BW, 0))
                        {
                            PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                        }
                        else
                        {
                            // XR is interpolated from bracket 1 toward bracket 2, whatever their
                            // order, and then measured from the stack's left edge.
                            XSlope = (Y1 - thisy) / BW;
                            XR = (X2 - X1) * XSlope;
                            XR += X1 - bscr.LeftX;
                            // e counts half-foot steps from the left edge to the crossing. The l
                            // block is drawn at offset 0, so it keeps the left part of the course.
                            int e = (int)Math.Truncate(XR / increment) + 1;
                            if (e > 0 && e < 20)
                            {
                                if (e > 2)
                                {   // Ignore any overhang less than 6 inches
                                    if (e < 4) e = 4;
                                    if (e > 19) e = 19;
                                    string blkname = "F" + e.ToString("D2") + "l";
                                    PlaceBlock(ref bscr, blkname, drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                                }
                            }
                            else
                                PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                        }
                    }
                    else if (b1gt == false && b2gt == true)
                    {                   // ybase1 >= thisy && ybase2 < thisy
                        // The base falls to the right: the course top is at or below the left base
                        // but above the right base. The scan runs over BottomPoints from the left,
                        // bracketing where the base line meets the course top.
                        bool found = false;
                        foreach (PointD pt in bscr.BottomPoints)
                        {
                            if (!Routines.Routines.GT(thisy + bhd1, Y3) && Routines.Routines.GT(thisy + bhd1, pt.Y))
                            {
                                X2 = pt.X;
                                Y4 = pt.Y;
                                found = true;
                                break;
                            }
                            X1 = pt.X;
                            Y3 = pt.Y;
                        }

                        if (!found)
                        {
                            X2 = bscr.RightX;
                            Y4 = bscr.RightYBase;
                        }

                        // The rise between the base brackets, taken as higher left minus lower
                        // right.
                        BW = Y3 - Y4;
                        if (Routines.Routines.EQ(BW, 0))
                        {
                            PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Base);
                        }
                        else
                        {
                            // The interpolation uses the course top, not its bottom, because a
                            // base crossing concerns how the block sits on the base line.
                            XSlope = (Y3 - (thisy + bhd1)) / BW;
                            XR = (X2 - X1) * XSlope;
                            XL = X1 - bscr.LeftX + XR;

                            // e and the shift to the right edge work as in the first top case, but
                            // the block goes in the Base layer.
                            int e = (int)Math.Truncate((bscr.BlockWidth - XL) / increment) + 1;
                            if (e > 0 && e < 20)
                            {
                                if (e > 2)
                                {   // Ignore any overhang less than 6 inches
                                    if (e < 4) e = 4;
                                    if (e > 19) e = 19;
                                    string blkname = "F" + e.ToString("D2") + "r";
                                    XL = bscr.BlockWidth - e * increment;
                                    PlaceBlock(ref bscr, blkname, drawcallback, XL, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Base);
                                }
                            }
                            else
                                PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Base);
                        }
                    }
                    else if (b1gt == true && b2gt == false)
                    {                   // ybase1 < thisy && ybase2 >= thisy
                        // The base rises to the right. The scan runs backward through
                        // BottomPoints, mirroring the second top case, and places an l block at
                        // offset 0 in the Base layer.
                        for (int i = bscr.BottomPoints.Count - 1; i >= 0; i--)
                        {
                            PointD pt = bscr.BottomPoints[i];
                            if (Routines.Routines.GT(thisy + bhd1, Y3) && !Routines.Routines.GT(thisy + bhd1, pt.Y))
                            {
                                X2 = pt.X;
                                Y4 = pt.Y;
                                break;
                            }
                            // As in the top search above, the point passed becomes the other
                            // bracket of the interpolation.
                            X1 = pt.X;
                            Y3 = pt.Y;
                        }

                        // Rise from the lower left bracket up to the higher right one.
                        BW = Y4 - Y3;
                        if (Routines.Routines.EQ(BW, 0))
                        {
                            PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Base);
                        }
                        else
                        {
                            // The fraction of that rise reached by the course top sets how far the
                            // crossing lies from X1.
                            XSlope = (thisy + bhd1 - Y3) / BW;
                            XR = (X2 - X1) * XSlope;
                            XR += X1 - bscr.LeftX;
                            int e = (int)Math.Truncate(XR / increment) + 1;
                            if (e > 0 && e < 20)
                            {
                                if (e > 2)
                                {   // Ignore any overhang less than 6 inches
                                    if (e < 4) e = 4;
                                    if (e > 19) e = 19;
                                    string blkname = "F" + e.ToString("D2") + "l";
                                    PlaceBlock(ref bscr, blkname, drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Base);
                                }
                            }
                            else
                                PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Base);
                        }
                    }
                    else
                    {
                        // With no line crossing the course, a full block is placed; a column stack
                        // puts it in the Top layer and any other stack in the Wall layer.
                        if (bscr.Column)
                            PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                        else
                            PlaceBlock(ref bscr, "F", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Wall);
                    }
                    bscr.TopStackY += bhd1;
                    bscr.SHeight += bhd1;
                    spacer = true;
                }
                // Spacer and block courses both take a full BlockHeight, so the running pattern
                // alternates strictly.
                thisy += bscr.BlockHeight;
            }
            // TopStackY has been raised once per course. Taking one course off leaves it at the
            // bottom of the last course rather than its top.
            bscr.TopStackY -= bhd1;
        }
        /// <summary>
        /// Lays out the last stack of a run with F10l blocks, mirroring CreateFirstStack. It stops
        /// before a spacer course whose bottom lies between a higher left top and a lower right
        /// top, so this stack ends early where the top falls to the right.
        /// </summary>
        void CreateLastStack(ref BSKStackedStackCodeRecord bscr, DrawBSKStackedBlock drawcallback)
        {
            while (thisy <= topy)
            {
                if (spacer)
                {
                    if (thisy < bscr.LeftYTop && thisy > bscr.RightYTop)
                        return;
                    bscr.StackCode += ",-";
                    bscr.TopStackY += bhd1;
                    bscr.SHeight += bhd1;
                    spacer = false;
                    dobottom = false;
                }
                else
                {
                    if (thisy > bscr.LeftYTop && thisy > bscr.RightYTop)
                    {   // Block has to fit entirely
                        PlaceBlock(ref bscr, "F10l", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Top);
                    }
                    else
                        PlaceBlock(ref bscr, "F10l", drawcallback, 0, thisy, BSKStackedRoutines.Tags.F00, SRWLayer.Half);
                    bscr.TopStackY += bhd1;
                    bscr.SHeight += bhd1;
                    spacer = true;
                }
                thisy += bscr.BlockHeight;
                dobottom = false;
            }
        }
        /// <summary>
        /// The entry point for one stack. It loads block sizes and the spacer phase from the
        /// record, then runs the first-stack routine, or aligns the bottom and runs the last or
        /// basket routine. First takes priority over Last. On return, the record holds this stack's
        /// code, heights and PrevY, and Spacer has been flipped for the next stack. The shared
        /// fields mean calls must not overlap.
        /// </summary>
        public void CreateStackCode(ref BSKStackedStackCodeRecord bscr, DrawBSKStackedBlock drawcallback)
        {
            bwd2 = bscr.BlockWidth / 2.0;       // block width / 2
            bhd1 = bscr.BlockHeight;            // block height
            bhd2 = bscr.BlockHeight / 2.0;      // block height / 2
            bhd4 = bscr.BlockHeight / 4.0;      // block height / 4
            spacer = bscr.Spacer;               // if true then skip stack code n,-,
            // Half a foot in the current units; width extensions step by this amount.
            increment = Util.ConvertUnits_ft_in(.5F);
            bbase = true;
            cap = false;
            leftcap = false;
            rightcap = false;
            dobottom = true;            // 0308

            bottomv = 0.0F;
            bscr.SHeight = 0.0F;

            // Only the first stack recomputes Bottom from MinBase and VerticalOffset. Other stacks
            // align the Bottom already in the record.
            if (bscr.First)
            {
                CreateFirstStack(ref bscr, drawcallback);
            }
            else
            {
                while (bscr.Bottom < bscr.MinBase)       // To make sure it's on an increment of block heights
                    bscr.Bottom += bscr.BlockHeight;
                while (bscr.Bottom > bscr.MinBase)       // To make sure it's on an increment of block heights
                    bscr.Bottom -= bscr.BlockHeight;

                bottomv = bscr.Bottom;
                bscr.LeftSHeight = bscr.LeftYTop - bottomv;
                bscr.RightSHeight = bscr.RightYTop - bottomv;
                topy = Math.Max(Math.Max(bscr.LeftYTop, bscr.RightYTop), bscr.CenterYTop);
                // Matches this stack's phase to its neighbour's by counting whole courses between
                // the two bottoms. Example: the previous stack started with a block at 0, so it
                // stored Spacer true and PrevY 0. This stack's bottom is -8 with BlockHeight 8, so
                // dif is 8 and time2 is 1. The count is odd, so spacer becomes false: this stack
                // starts with a block at -8 and has a spacer at 0, where the neighbour has a
                // block.
                double dif = bscr.PrevY - bottomv;
                int time2 = (int)Math.Round(dif / bscr.BlockHeight);
                // Math.Abs is needed because C# gives -1 for an odd negative number mod 2.
                if (Math.Abs(time2 % 2) == 1)
                    spacer = !bscr.Spacer;
                else
                    spacer = bscr.Spacer;

                thisy = bottomv;
                bscr.PrevY = thisy;
                bscr.TopStackY = thisy;
                bscr.BottomStackY = thisy;
                // As in the first stack, the opposite phase is left for the next call, together
                // with this stack's bottom in PrevY.
                bscr.Spacer = !spacer;
                bscr.StackCode = thisy.ToString("F2");
                bscr.DesignHeight = bscr.CenterYTop - bottomv;

                dobottom = true;            // 0308
                // A stack that is both not first and last gets the F10l routine; everything else
                // in the middle is a basket stack.
                if (bscr.Last)
                {
                    CreateLastStack(ref bscr, drawcallback);
                }
                else
                {
                    CreateBasketStack(ref bscr, drawcallback);
                }
            }
        }
        /// <summary>
        /// Always returns an empty code for any height.
        /// </summary>
        public override string SectionStackCode(double designht)
        {
            return "";
        }

        // when no wall yet - fill in defaults
        public override void CreateLayoutBlocks(Section section, double textHt, bool drawAll)
        {
            // Builds a record for a single stack one face block wide, with a flat top at the wall
            // height less the cap offset and a base at zero. First and Last are false, so the
            // basket routine runs. With flat lines no course crosses them, so every block is a
            // full F in the Wall layer.
            BSKStackedStackCodeRecord bscr = new BSKStackedStackCodeRecord();

            double blockHeight = Util.ConvertUnits_ft_in(GlobalVar.FaceBlockHeight);
            double blockWidth = Util.ConvertUnits_ft_in(GlobalVar.FaceBlockWidth);

            bscr.Inches = (int)GlobalVar.Preferences.DrawingUnitsUS == 0 && Util.EngUnits;
            bscr.Millimeters = (int)GlobalVar.Preferences.DrawingUnitsSI == 0 && !Util.EngUnits;
            bscr.BlockHeight = blockHeight;
            bscr.BlockWidth = blockWidth;
            bscr.VerticalOffset = 0;
            // Both top-block values come from entry 0 of the available-block list.
            bscr.TopBlockOffset = Util.ConvertUnits_ft_in(GlobalVar.BlocksAvailable[0].Height_M - GlobalVar.BlocksAvailable[0].TopExpose);
            bscr.TopBlockHeight = Util.ft_mt(GlobalVar.BlocksAvailable[0].Height_M);
            // Starting with Spacer true makes the first course a spacer: PrevY and Bottom are both
            // 0, so the phase count in CreateStackCode is even and keeps this value.
            bscr.Spacer = true;
            bscr.Bottom = 0;

            bscr.PrevY = 0;
            bscr.SHeight = 0;
            bscr.DesignHeight = 0.0F;               // New design
            bscr.LeftSHeight = 0;
            bscr.RightSHeight = 0;

            bscr.First = false;
            bscr.Last = false;
            bscr.Column = false;
            bscr.StackCode = "";

            bscr.TopStackY = 0.0F;
            bscr.BottomStackY = 0.0F;

            bscr.LeftX = 0.0F;
            bscr.RightX = blockWidth;

            double offset = Util.ConvertUnits_ft_in(section.WallStructure.Geometry.CapOffset);
            bscr.LeftYTop = Util.ConvertUnits_ft_in(section.WallStructure.Geometry.Ht) - offset;
            bscr.RightYTop = bscr.LeftYTop;
            bscr.CenterYTop = bscr.LeftYTop;
            bscr.LeftYTop2 = bscr.LeftYTop;
            bscr.RightYTop2 = bscr.LeftYTop;
            bscr.LeftYBase = 0.0F;
            bscr.RightYBase = 0.0F;
            bscr.LeftYBase2 = 0.0F;
            bscr.RightYBase2 = 0.0F;
            bscr.MinBase = 0.0F;
            bscr.InsideCornerLeft = false;
            bscr.InsideCornerRight = false;
            bscr.OutsideCornerLeft = false;
            bscr.OutsideCornerRight = false;

            bscr.DesignHeight = 0.0F;
            bscr.Index = 0;
            // With no layout list and no callback, the run only builds StackCode and heights.
            bscr.BlockLayouts = null;
            bscr.TopPoints.Clear();
            bscr.BottomPoints.Clear();
            // Example: top 24 and BlockHeight 8 give a spacer at 0, F at 8, a spacer at 16 and F
            // at 24, so StackCode is "0.00,-,F,-,F".
            CreateStackCode(ref bscr, null);

            GlobalVar.StackCode = bscr.StackCode;
            section.BlockSystem.Design.Section.BlockStackCode = bscr.StackCode;
            // MinBase and Bottom are both zero, so DesignHeight equals LeftYTop. The height
            // written back is the converted wall height, less the cap offset and then plus it
            // again.
            section.BlockSystem.Design.Section.WallStructure.Geometry.Ht = Util.ConvertUnits_in_ft(bscr.DesignHeight + offset);
            PrintStackCode(bscr);
        }
        /// <summary>
        /// Overwrites StackCodes.txt in the default folder with a heading line and the record's
        /// stack code.
        /// </summary>
        void PrintStackCode(BSKStackedStackCodeRecord sscr)
        {
            System.IO.StreamWriter wtr = new System.IO.StreamWriter(GlobalVar.DefaultPath + "\\StackCodes.txt");  // 0308

            wtr.WriteLine("Stack Codes");
            wtr.WriteLine(sscr.StackCode);
            wtr.Flush();
            wtr.Close();
        }

        /// <summary>
        /// Returns one "F" per course needed to reach height, joined by commas. It also reloads the
        /// shared block-size fields. Example: height 20 and BlockHeight 8 give 2 + 1 = 3 courses,
        /// "F,F,F".
        /// </summary>
        string SingleColumnStackCode(double height)
        {
            string res = "";
            double BlockHeight = Util.ConvertUnits_ft_in(GlobalVar.FaceBlockHeight);
            double BlockWidth = Util.ConvertUnits_ft_in(GlobalVar.FaceBlockWidth);

            bwd2 = BlockWidth / 2.0;       // block width / 2
            bhd1 = BlockHeight;            // block height
            bhd2 = BlockHeight / 2.0;      // block height / 2
            bhd4 = BlockHeight / 4.0;      // block height / 4

            int n = (int)Math.Truncate(height / BlockHeight) + 1;
            double thisy = 0;
            for (int i = 0; i < n; i++)
            {
                res += (res == "" ? "F" : ",F");
                thisy += bhd1;
            }
            return res;
        }

        /// <summary>
        /// Lays out or recalculates the block rows of the design. A new calculation builds rows
        /// from the top course down, creates one wall structure per row, and runs gravity sizing or
        /// falls back to a reinforced design. A recalculation reruns each structure's design
        /// height. Except when a matching gravity design is found for a reinforced wall, it
        /// finishes through the design type chosen by GlobalVar.Gravity.
        /// </summary>
        public override void SystemLayout(TCalcMode calc)
        {
            int j, z;
            string stackCode;
            string[] fields;

            Row blocker;
            double depth, designHt;
            string blk;
            if (this.Design == null) return;


            // The wall is rebuilt on every recalculation, and also on a new calculation when there
            // is no wall structure yet.
            if (calc == TCalcMode.cmReCalc || this.Design.Section.WallStructure == null)                                                                            // 1211
            {
                ((GravityDesign)this.Design).ReBuildWall(this.Design.Section.WallStructure);
            }

            if (calc == TCalcMode.cmNewCalc)
            {
                double ht = this.Design.Section.WallStructure.Geometry.Ht;
                // The batter angle's tangent sets how far back each row's origin sits for its
                // height.
                double bat = Math.Tan(this.Design.WallStructureRef.Geometry.Batter);
                stackCode = SingleColumnStackCode(Util.ConvertUnits_ft_in(ht));
                fields = stackCode.Split(',');

                // The codes are reversed so the loop runs from the top course down. designht
                // starts at the top row's origin, (courses - 1) face block heights up.
                Array.Reverse(fields);
                double designht = (fields.Length - 1) * GlobalVar.FaceBlockHeight;

                int startI = 0;
                int k = 0;
                depth = 0;
                string blkname = "";
                for (int i = 0; i < fields.Length; i++)
                {
                    blkname = fields[i];

                    if (string.IsNullOrEmpty(blkname))
                    {
                        continue;
                    }

                    blocker = null;
                    // The bottom course is always treated as a B block; if the list has no B deep
                    // enough, it falls back to F below.
                    if (i == fields.Length - 1)
                        blkname = "B";

                    // Only a C code is looked up by its full name. Other codes match on their
                    // first letter and must be at least as deep as the row above.
                    blk = blkname.Substring(0, 1);
                    if (blk == "C")
                    {            // top block
                        blocker = FindBlock(blkname, 0);
                    }
                    else
                    {
                        blocker = FindBlock(blk, depth);
                        if (blocker == null)
                        {
                            blkname = "F";
                            blk = "F";
                            blocker = FindBlock(blk, depth);
                        }
                    }

                    if (blocker != null)
                    {
                        // The first row placed is the top of the wall; k counts the rows placed so
                        // far.
                        if (k == 0 && blk == "C")
                        {   // block cap
                            // A cap origin sits one face block below designht, set back by the
                            // batter.
                            blocker.BlockOrigin = new PointF((float)((designht - GlobalVar.FaceBlockHeight) * bat), (float)designht);
                            blocker.Blocks[0].BlockOrigin = blocker.BlockOrigin;

                            blocker.Slope = blocker.Blocks[0].Slope;
                            blocker.Intercept_M = blocker.Blocks[0].Intercept_M;
                            blocker.StoneSlope = blocker.Blocks[0].StoneSlope;
                            blocker.StoneIntercept_M = blocker.Blocks[0].StoneIntercept_M;

                            blocker.Concrete_Density = blocker.Blocks[0].Concrete_Density;
                            blocker.Granular_M = blocker.Blocks[0].Granular_M;
                            // The row goes into WallStructures[0], which is the structure just
                            // added only when the list started empty.
                            this.Design.Section.WallStructures.Add(new WallStructure(this.Design.Section.WallStructure, this.Design.Section.DesignMethod));

                            this.Design.Section.WallStructures[0].WallRows.Add(blocker);
                            this.Design.Section.WallStructures[0].WallRows[0].Blocks[0].Vendor = GlobalVar.AllVendors[CydaZo.Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            this.Design.Section.WallStructures[0].WallRows[0].CopyBlock(blocker.Blocks[0]);
                            // WallStructureRef points at the newest structure; its design height
                            // runs from the wall top down to this row's origin.
                            this.Design.WallStructureRef = this.Design.Section.WallStructures[this.Design.Section.WallStructures.Count - 1];
                            this.Design.WallStructureRef.Geometry.DesignHt = this.Design.WallStructureRef.Geometry.Ht - blocker.BlockOrigin.Y;
                            if (GlobalVar.Gravity)
                                this.Design.Calculate(TCalcMode.cmNewCalc);
                            depth = blocker.Depth_M;
                        }
                        else if (k == 0 && (blk == "T" || blk == "F"))
                        {   // tail or facing blocks
                            // A top T or F row sits at the full designht, set back by the batter.
                            blocker.Blocks[0].BlockOrigin = new PointF((float)(designht * bat), (float)designht);
                            blocker.BlockOrigin = blocker.Blocks[0].BlockOrigin;
                            blocker.Height_M = blocker.Blocks[0].Height_M;
                            blocker.Length = blocker.Blocks[0].Depth_M;
                            blocker.Intercept_M = blocker.Blocks[0].Intercept_M;
                            blocker.StoneSlope = blocker.Blocks[0].StoneSlope;
                            blocker.StoneIntercept_M = blocker.Blocks[0].StoneIntercept_M;
                            blocker.Concrete_Density = blocker.Blocks[0].Concrete_Density;
                            blocker.Granular_M = blocker.Blocks[0].Granular_M;
                            this.Design.Section.WallStructures.Add(new WallStructure(this.Design.Section.WallStructure, this.Design.Section.DesignMethod));

                            this.Design.Section.WallStructures[0].WallRows.Add(blocker);
                            this.Design.Section.WallStructures[0].WallRows[0].Blocks[0].Vendor = GlobalVar.AllVendors[CydaZo.Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            this.Design.Section.WallStructures[0].WallRows[0].CopyBlock(blocker.Blocks[0]);
                            this.Design.WallStructureRef = this.Design.Section.WallStructures[this.Design.Section.WallStructures.Count - 1];
                            this.Design.WallStructureRef.Geometry.DesignHt = this.Design.WallStructureRef.Geometry.Ht - blocker.BlockOrigin.Y;
                            if (GlobalVar.Gravity)
                                this.Design.Calculate(TCalcMode.cmNewCalc);
                            depth = blocker.Depth_M;
                        }
                        else
                        {                           // facing and tail blocks
                            double dens = 0;
                            double dsum = 0;
                            // Each lower row is placed one block height below the previous origin.
                            designht -= blocker.Blocks[0].Height_M;
                            blocker.BlockOrigin = new PointF((float)(designht * bat), (float)designht);
                            blocker.Blocks[0].BlockOrigin = blocker.BlockOrigin;
                            dsum += blocker.Blocks[0].Depth_M;

                            blocker.Granular_V = blocker.Blocks[0].Granular_V;
                            dens += blocker.Blocks[0].Density_M * blocker.Blocks[0].Depth_M * blocker.Blocks[0].Height_M;

                            blocker.CenterOfGravity_M = blocker.Blocks[0].CenterOfGravity_M;
                            blocker.Concrete_Vol = blocker.Blocks[0].Concrete_Vol;
                            blocker.Concrete_Density = blocker.Blocks[0].Concrete_Density;
                            blocker.Granular_M = blocker.Blocks[0].Granular_M;

                            blocker.Slope = GlobalVar.FaceBlocks[0].Slope;
                            blocker.Intercept_M = GlobalVar.FaceBlocks[0].Intercept_M;
                            blocker.StoneSlope = Math.Atan(GlobalVar.Preferences.LevelingPadInteraction);
                            blocker.StoneIntercept_M = GlobalVar.FaceBlocks[0].StoneIntercept_M;
                            // dens and dsum hold one block's weighted density and depth, so
                            // Density_M works out to the block's density times its height over the
                            // row height.
                            blocker.Density_M = dens / (dsum * blocker.Height_M);
                            blocker.Length = dsum;
                            blocker.BlockName = blocker.Blocks[0].BlockName;
                            blocker.LongName = blocker.Blocks[0].LongName;
                            blocker.MetricName = blocker.Blocks[0].MetricName;
                            blocker.Slope = blocker.Blocks[0].Slope;
                            blocker.Intercept_M = blocker.Blocks[0].Intercept_M;
                            blocker.StoneSlope = blocker.Blocks[0].StoneSlope;
                            blocker.StoneIntercept_M = blocker.Blocks[0].StoneIntercept_M;

                            // Each new structure gets a copy of the previous structure's rows plus
                            // this row. Structure k therefore holds rows 0 to k, the wall down to
                            // its k-th row.
                            this.Design.Section.WallStructures.Add(new WallStructure(this.Design.Section.WallStructure, this.Design.Section.DesignMethod));

                            this.Design.WallStructureRef = this.Design.Section.WallStructures[this.Design.Section.WallStructures.Count - 1];
                            this.Design.Section.WallStructures[k].WallRows = CydaZo.Routines.Routines.CopyRows(this.Design.Section.WallStructures[k - 1].WallRows);
                            blocker.Vendor = GlobalVar.AllVendors[CydaZo.Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            this.Design.Section.WallStructures[k].WallRows.Add(blocker);

                            // The design height for this structure runs from the wall top down to
                            // the new row's origin.
                            designHt = this.Design.WallStructureRef.Geometry.Ht - this.Design.Section.WallStructures[k].WallRows[k].BlockOrigin.Y;
                            if (GlobalVar.Gravity)
                            {
                                if (blkname.Substring(0, 1) == "F")
                                {
                                    // Only F and B rows are adjusted for MinLh; startI is where
                                    // NewCalcMethod resumes its search.
                                    startI = AdjustForMinLH("F", k, blocker, designHt, depth);
                                }
                                else if (blkname.Substring(0, 1) == "B")
                                {
                                    startI = AdjustForMinLH("B", k, blocker, designHt, depth);
                                }
                            }

                            // j is passed as 0, which gives NewCalcMethod its full four retries.
                            j = 0;                                          // j = number of additional wall structures created
                            ((GravityDesign)this.Design).CopyWallStructures(k, j);
                            // Only F rows get the retry loop that tries deeper blocks until the
                            // design calculates.
                            if (GlobalVar.Gravity && blkname.Substring(0, 1) == "F")
                                NewCalcMethod(blkname.Substring(0, 1), startI, k, j);
                        }
                        // The row's length becomes the minimum depth for the row below, so depth
                        // never decreases going down.
                        depth = this.Design.Section.WallStructures[k].WallRows[k].Length;            // length of the this row used as minimum for next row
                        k++;
                    }
                }
                // The last structure holds every row, and its geometry points are copied to the
                // section's wall structure.
                z = this.Design.Section.WallStructures.Count - 1;
                this.Design.Section.WallStructure.GeoPts.Copy(this.Design.Section.WallStructures[z].GeoPts);

                if (this.Design.Section.WallStructure.WallRows == null)
                {
                    this.Design.Section.WallStructure.WallRows = new System.Collections.Generic.List<Row>();
                }
                else
                {
                    this.Design.Section.WallStructure.WallRows.Clear();
                }

                // One row per structure is added, taken from the last structure, which holds them
                // all in top-down order.
                for (int m = 0; m < this.Design.Section.WallStructures.Count; m++)
                {
                    this.Design.Section.WallStructure.WallRows.Add(this.Design.Section.WallStructures[z].WallRows[m]);
                }

                // Soil blocks are copied with or without the leveling pad, depending on the
                // reference structure.
                if (CydaZo.Routines.Routines.GetCalcLevelingPad(this.Design.WallStructureRef))
                {
                    ((GravityDesign)this.Design).CopySoilBlocksLevelingPad();
                }
                else
                {
                    ((GravityDesign)this.Design).CopySoilBlocks();
                }

                // The section's wall structure becomes the last, complete structure; its design
                // height is measured to the lowest row's origin.
                z = this.Design.Section.WallStructures.Count - 1;
                this.Design.Section.WallStructure = this.Design.Section.WallStructures[z];

                this.Design.Section.WallStructure.Geometry.DesignHt = this.Design.Section.WallStructure.Geometry.Ht - this.Design.WallStructureRef.WallRows[this.Design.WallStructureRef.WallRows.Count - 1].BlockOrigin.Y;

                // For a reinforced wall, a gravity design of the same geometry is tried first.
                if (!GlobalVar.Gravity)                                     // try to build a gravity design that matches geometry
                {
                    Design gravityDesign = new GravityDesign(this.Design.Section);
                    bool gravityOk = gravityDesign.Calculate(TCalcMode.cmNewCalc);
                    // A gravity result is rejected when reinforcing is forced or the
                    // base-to-height check fails.
                    if (this.Design.Section.ForceReinforcing || !CydaZo.Routines.Routines.CheckBaseToHeight(this.Design.Section.WallStructure))
                        gravityOk = false;
                    // If the gravity design is accepted, the method returns here without running
                    // FinishLayout.
                    if (gravityOk)
                        return;

                    // The reinforced path recalculates with updated reinforcing in new-calc mode,
                    // checks the wall top, and then recalculates at the full wall height before
                    // rebuilding the geometry.
                    GlobalVar.Gravity = false;                                  // Not needed
                    this.Design.WallStructureRef = this.Design.Section.WallStructure;

                    foreach (Reinforcing reinf in this.Design.WallStructureRef.Reinforcing)
                        CydaZo.Routines.Routines.UpdateReinforcing(reinf);
                    this.Design.WallStructureRef.CalcMode = TCalcMode.cmNewCalc;
                    this.Design.Calculate(TCalcMode.cmNewCalc, this.Design.WallStructureRef.Reinforcing);
                    CydaZo.Routines.Routines.CheckTopOfWall(this.Design.Section, this.Design.WallStructureRef);
                    this.Design.WallStructureRef.CalcMode = TCalcMode.cmReCalc;
                    this.Design.WallStructureRef.Geometry.DesignHt = this.Design.Section.WallStructure.Geometry.Ht;
                    this.Design.Calculate(TCalcMode.cmReCalc, this.Design.WallStructureRef.Reinforcing);
                    this.Design.CalcGeometry(this.Design.Section.WallStructure.Geometry.Ht);
                }
            }
            else                                                                                                                                            // 0308 Re-Calc
            {
                // A reinforced recalculation uses the full wall height as its design height.
                if (!GlobalVar.Gravity)
                {
                    this.Design.WallStructureRef.CalcMode = TCalcMode.cmReCalc;
                    CydaZo.Routines.Routines.CheckTopOfWall(this.Design.Section, this.Design.WallStructureRef);
                    this.Design.WallStructureRef.Geometry.DesignHt = this.Design.Section.WallStructure.Geometry.Ht;
                    this.Design.Calculate(TCalcMode.cmReCalc, this.Design.WallStructureRef.Reinforcing);
                    this.Design.CalcGeometry(this.Design.Section.WallStructure.Geometry.Ht);
                }
                else
                    for (int i = 0; i < this.Design.Section.WallStructures.Count; i++)
                    {
                        // On a gravity recalculation, each structure i is checked at the depth of
                        // its own lowest row, i.
                        this.Design.WallStructureRef = this.Design.Section.WallStructures[i];
                        this.Design.WallStructureRef.Geometry.DesignHt = this.Design.Section.WallStructure.Geometry.Ht - this.Design.WallStructureRef.WallRows[i].BlockOrigin.Y;
                        this.Design.Calculate(TCalcMode.cmReCalc);
                    }
            }

            // The cast must match the design's actual type, or it throws.
            if (GlobalVar.Gravity)
                ((GravityDesign)this.Design).FinishLayout();
            else
                ((ReinforcedDesign)this.Design).FinishLayout();

            return;
        }

        /// <summary>
        /// Retries the design calculation for row k, moving block by block through the list. Each
        /// failed calculation swaps in the next entry if it is still a numbered code of prefix;
        /// otherwise it re-places the current entry. The loop stops on success or once j reaches 4.
        /// </summary>
        private void NewCalcMethod(string prefix, int blocki, int k, int j)
        {
            if (this.Design == null) return;

            // Calculate runs before j is tested. Starting from j = 0, it is called up to five
            // times with four swaps between the calls.
            while (!this.Design.Calculate(TCalcMode.cmNewCalc) && j < 4)
            {
                PointF origin = this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].BlockOrigin;
                if (blocki < GlobalVar.BlocksAvailable.Count - 1 && BlockTypeValid(GlobalVar.BlocksAvailable[blocki + 1].Blktype, prefix))
                {
                    blocki += 1;
                    // The row's Length and Density_M are kept as running sums: the old block's
                    // share is removed, and the new block's share is added after the swap.
                    this.Design.Section.WallStructures[k].WallRows[k].Length -= this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
                    this.Design.Section.WallStructures[k].WallRows[k].Density_M -= this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
                    this.Design.Section.WallStructures[k].WallRows[k].Blocks.Remove(this.Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
                    this.Design.Section.WallStructures[k].WallRows[k].Blocks.Add(new WallBlocks(GlobalVar.BlocksAvailable[blocki]));
                    this.Design.Section.WallStructures[k].WallRows[k].BlockName = GlobalVar.BlocksAvailable[blocki].BlockName;
                    this.Design.Section.WallStructures[k].WallRows[k].Length += this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
                    this.Design.Section.WallStructures[k].WallRows[k].Density_M += this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
                }
                else
                {
                    // With no next valid entry, the same entry replaces itself and the row totals
                    // stay the same.
                    this.Design.Section.WallStructures[k].WallRows[k].Length -= this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
                    this.Design.Section.WallStructures[k].WallRows[k].Density_M -= this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
                    this.Design.Section.WallStructures[k].WallRows[k].Blocks.Remove(this.Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
                    this.Design.Section.WallStructures[k].WallRows[k].Blocks.Add(new WallBlocks(GlobalVar.BlocksAvailable[blocki]));
                    this.Design.Section.WallStructures[k].WallRows[k].Length += this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Depth_M;
                    this.Design.Section.WallStructures[k].WallRows[k].Density_M += this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Density_M;
                }
                // The swapped block keeps the saved origin, and its properties are copied into the
                // row before the next Calculate call.
                this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].BlockOrigin = origin;
                this.Design.Section.WallStructures[k].WallRows[k].CopyBlock(this.Design.Section.WallStructures[k].WallRows[k].Blocks[0]);
                this.Design.Section.WallStructures[k].WallRows[k].Granular_V = this.Design.Section.WallStructures[k].WallRows[k].Blocks[0].Granular_V;
                j++;
            }
        }
    }
}
