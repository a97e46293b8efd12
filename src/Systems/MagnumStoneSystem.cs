/*
 * Lays out a gravity retaining wall one course at a time, from the top down, by turning a
 * comma-separated stack code into rows of catalogue blocks from the shared
 * GlobalVar.BlocksAvailable list. Each course found is appended to a fresh WallStructure snapshot
 * holding copies of all rows above it, so snapshot j carries rows 0..j. The active design object
 * is then recalculated for that partial height. The F, X and T courses may be swapped for deeper
 * blocks of the same type, either to meet the minimum length-to-height preference or until the
 * calculation passes. After a new layout, the last snapshot's rows and geometry points become the
 * section's main wall, and soil blocks are copied. A recalculation instead re-runs every stored
 * snapshot in order.
 */
using CydaZo.Routines;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CydaZo.Systems
{
    /// <summary>
    /// Block system for one wall type; every public and private entry point returns early when the
    /// constructor picked no design.
    /// </summary>
    public class MagnumStoneSystem : BlockSystem
    {
        public MagnumStoneSystem(Section section)
        {
            // Sets a process-wide flag, so it affects any other code that reads GlobalVar.Gravity
            // after this object is built.
            GlobalVar.Gravity = true;

            // A design method other than the two tested leaves Design null, which turns every
            // method below into a no-op.
            if (section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
                Design = new GravityNCMA97(section);
            else if (section.DesignMethod == TDesignMethod.AASHTO_LRFD_2020)
                Design = new GravityLrfd2020Design(section);
        }


        /// <summary>
        /// Returns a new single-block row built from the first catalogue entry, in list order,
        /// whose type letter equals code and whose depth is at least depth; returns null when
        /// nothing qualifies. The depth floor keeps each lower course at least as deep as the one
        /// above it.
        /// </summary>
        private Row FindBlock(string code, double depth)
        {
            Row row = null;
            foreach (var block in GlobalVar.BlocksAvailable)
            {
                if (code == block.Blktype.Substring(0, 1) && block.Depth_M >= depth)
                {
                    row = new Row(block);
                    row.Blocks = new List<BlockRec>();
                    row.Blocks.Add(new WallBlocks(block));
                    //Must use depth of the actual block not the depth of the Wall passed into this parameter
                    row.Depth_M = block.Depth_M;
                    return row;
                }
            }

            return null;
        }

        /// <summary>
        /// Rewrites the geometry of every T-type entry in the shared catalogue for the given course
        /// height, so later copies of those entries carry the new volumes and centres of gravity.
        /// </summary>
        private void UpdateTBlocks(double height)
        {
            for (int i = 0; i < GlobalVar.BlocksAvailable.Count; i++)
            {
                var block = GlobalVar.BlocksAvailable[i];
                if (block.Blktype.Substring(0, 1) == "T")
                {
                    double depth = block.Depth_M;
                    // Gross soil volume is a fixed plan width times block depth times course
                    // height.
                    double soilVol = Util.ft_mt(8.0625) * depth * height;
                    // Concrete volume has two parts: one that scales with depth and one that
                    // scales with height.
                    double cVol = Util.ft2_mt2(1.875) * depth + Util.ft2_mt2(4.069f) * height;
                    // Each part's moment is its volume times its lever arm, taken at half the
                    // depth for the depth-scaled part and at a fixed arm for the height-scaled
                    // part.
                    double cx = Util.ft2_mt2(1.875) * depth * Util.ft_mt((depth / 2));
                    double cy = Util.ft2_mt2(4.069f) * height * Util.ft_mt(0.5);
                    double mass = cVol * block.Density_M;
                    // The centre of gravity is the sum of the two moment terms divided by the mass
                    // above.
                    double cg = (cx + cy) / mass;

                    block.Height_M = height;
                    block.Concrete_Vol = cVol;
                    block.Concrete_CG = new PointF((float)cg, 0);
                    // Granular volume is what remains of the gross soil volume after the concrete
                    // is removed; its centroid sits at mid-depth.
                    block.Granular_V = soilVol - cVol;
                    block.Granular_CG = new PointF((float)Util.ft_mt(depth / 2), 0);
                }
            }
        }

        /// <summary>
        /// Chooses a block index for course k of snapshot k and swaps that course's only block for
        /// the catalogue entry at that index. The index is returned so NewCalcMethod can continue
        /// stepping from it.
        /// </summary>
        private int AdjustForMinLH(string prefix, int k, Row newRow, double designHt, double mindepth)
        {
            if (Design == null) return 0;
            // Captures the current origin because the replacement block comes fresh from the
            // catalogue and would otherwise lose the course position.
            PointF origin = Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].BlockOrigin;
            int blocki = 0;
            // Starts at the first entry of this type whose depth is at least mindepth; if no such
            // entry exists, blocki stays 0.
            for (int j = 0; j < GlobalVar.BlocksAvailable.Count; j++)
            {
                if (GlobalVar.BlocksAvailable[j].Blktype.Substring(0, 1) == prefix)
                {
                    if (GlobalVar.BlocksAvailable[j].Depth_M >= mindepth)
                    {
                        blocki = j;
                        break;
                    }
                }
            }

            // Worked case: a row length of 1.0 over a design height of 2.0 gives an L/H of 0.5, so
            // with MinLh 0.6 the search below runs.
            if (newRow.Length / designHt < GlobalVar.Preferences.MinLh)
            {
                for (; blocki < GlobalVar.BlocksAvailable.Count - 1; blocki++)
                {
                    var block = GlobalVar.BlocksAvailable[blocki];
                    if (block.Blktype.Substring(0, 1) != prefix)
                    {
                        break; //block type different than prefix passed into this method
                    }

                    // Only an entry whose depth equals the course's current length starts the L/H
                    // walk. Other entries are passed over until the type letter changes or the
                    // list ends.
                    if (block.Depth_M == Design.Section.WallStructures[k].WallBlocks[k].Length)
                    {
                        block = GlobalVar.BlocksAvailable[blocki];
                        if (block.Blktype.Substring(0, 1) != prefix)
                        {
                            break; //block type different than prefix passed into this method
                        }

                        if (block.Depth_M / designHt <
                            GlobalVar.Preferences.MinLh) // if the L/H of the block is not to the project requirements
                        {
                            // Advances through the following entries while they keep the same type
                            // letter and still fall short. In the case above, an entry of depth
                            // 1.5 gives 0.75 and stops the walk. The walk also stops on the first
                            // entry with another letter, or at the last entry.
                            while (block.Blktype.Substring(0, 1) == prefix &&
                                   block.Depth_M / designHt < GlobalVar.Preferences.MinLh)
                            {
                                if (blocki < GlobalVar.BlocksAvailable.Count - 1)
                                {
                                    blocki++;
                                    block = GlobalVar.BlocksAvailable[blocki];
                                }
                                else break;
                            }

                            break; //got the minimum LH block, get out of the loop
                        }
                    }

                    // Guards against stepping past the end of the catalogue in the outer for loop.
                    if (blocki >= GlobalVar.BlocksAvailable.Count - 1) break;
                }
            }

            //Adjust
            Design.Section.WallStructures[k].WallBlocks[k].Length -=
                Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Depth_M;
            // Length and Density_M are treated as running totals over the row's blocks: the old
            // block's share is subtracted, and the new block's share is added after the swap.
            Design.Section.WallStructures[k].WallBlocks[k].Density_M -=
                Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Density_M;
            // The swap runs whether or not the L/H search ran, so the course always ends up
            // holding the entry at blocki.
            Design.Section.WallStructures[k].WallBlocks[k].Blocks
                .Remove(Design.Section.WallStructures[k].WallBlocks[k].Blocks[0]);
            Design.Section.WallStructures[k].WallBlocks[k].Blocks.Add(new WallBlocks(GlobalVar.BlocksAvailable[blocki]));
            Design.Section.WallStructures[k].WallBlocks[k].Name = GlobalVar.BlocksAvailable[blocki].Name;
            Design.Section.WallStructures[k].WallBlocks[k].Length +=
                Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Depth_M;
            Design.Section.WallStructures[k].WallBlocks[k].Density_M +=
                Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Density_M;

            // The origin is restored before CopyBlock, so the row's copied fields reflect the
            // original course position.
            Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].BlockOrigin = origin;
            Design.Section.WallStructures[k].WallBlocks[k]
                .CopyBlock(Design.Section.WallStructures[k].WallBlocks[k].Blocks[0]);
            Design.Section.WallStructures[k].WallBlocks[k].Granular_V =
                Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Granular_V;
            return blocki;
        }

        public override void DrawWallBlocks(bool drawBlocks, double textHt, bool drawAll)
        {
            if (Design == null) return;
        }

        /// <summary>
        /// Builds a new layout or recalculates an existing one, depending on calc, and always
        /// finishes with FinishLayout.
        /// </summary>
        public override void SystemLayout(TCalcMode calc)
        {
            if (Design == null) return;

            // The wall is rebuilt first on any recalculation, and also when the section has no
            // wall yet.
            if (calc == TCalcMode.cmReCalc || Design.Section.WallStructure == null)
            {
                ((GravityDesign)Design).ReBuildWall(Design.Section.WallStructure);
            }

            if (calc == TCalcMode.cmNewCalc)
            {
                // y starts at the full wall height and drops by each course height, so courses are
                // placed from the top down.
                double origin = Design.WallStructure.Geometry.BaseBlockOffset;
                double y = Design.WallStructure.Geometry.Ht;
                string stackCode = Design.Section.BlockStackCode;
                // Each token's first character is a block type letter; for T and L tokens, the
                // rest is parsed as a height.
                string[] sc = stackCode.Split(',');

                int blocki = 0;
                int j = 0; // block number of the block (vertical course)
                // depth carries the deepest requirement so far into FindBlock, so no course is
                // shallower than the one above it.
                double depth = 0;
                foreach (string s in sc)
                {
                    string blockType = s.Substring(0, 1);
                    Row row = FindBlock(blockType, depth);
                    if (row != null)
                    {
                        // A cap as the first course has a fixed four-foot height and goes straight
                        // to a full calculation without any block swapping.
                        if (j == 0 && blockType == "C")
                        {
                            y -= Util.ft_mt(4); //Cap Unit
                            row.Origin = new PointF(0, (float)y);
                            row.Blocks[0].BlockOrigin = row.Origin;
                            row.Blocks[0].Height_M = Util.ft_mt(4);
                            row.Slope = row.Blocks[0].Slope;
                            row.Intercept_M = row.Blocks[0].Intercept_M;
                            row.StoneSlope = row.Blocks[0].StoneSlope;
                            row.StoneIntercept_M = row.Blocks[0].StoneIntercept_M;
                            row.Concrete_Density = row.Blocks[0].Concrete_Density;
                            row.Granular_M = row.Blocks[0].Granular_M;
                            // Snapshot 0 is created here and holds only this top row.
                            Design.Section.WallStructures.Add(new WallStructure(Design.Section, Design.WallStructure,
                                Design.WallStructure.Geometry));
                            Design.Section.WallStructures[0].WallBlocks.Add(row);
                            Design.Section.WallStructures[0].WallBlocks[0].Blocks[0].Vendor =
                                GlobalVar.AllVendors[Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            Design.Section.WallStructures[0].WallBlocks[0].CopyBlock(row.Blocks[0]);

                            ((GravityDesign)Design).AddToMainWallStructures(Design.WallStructure);
                            // The design height for this pass is measured from the top of the wall
                            // to the bottom of this course. For example, a wall height of 3.0 with
                            // a first course of height h gives Ht − (3.0 − h) = h.
                            Design.WallStructure.Geometry.DesignHt = Design.WallStructure.Geometry.Ht -
                                                                     row.Origin.Y; // for this call to NewCalcMethod
                            Design.Calculate(TCalcMode.cmNewCalc);
                            // Becomes the minimum depth for the next course.
                            depth = row.Depth_M;
                        }
                        else if (j == 0 && blockType == "T")
                        {
                            double ht = Convert.ToDouble(s.Substring(1));
                            ht = Util.ConvertUnits_inxxft(ht);
                            y -= ht;
                            row.Blocks[0].BlockOrigin = new PointF(0, (float)y);
                            row.Blocks[0].Height_M = ht;
                            row.Origin = row.Blocks[0].BlockOrigin;
                            row.Height_M = ht;
                            row.Length = row.Blocks[0].Depth_M;
                            row.Intercept_M = row.Blocks[0].Intercept_M;
                            row.StoneSlope = row.Blocks[0].StoneSlope;
                            row.StoneIntercept_M = row.Blocks[0].StoneIntercept_M;
                            // This call updates the catalogue entries after the row already holds
                            // its block, so only later lookups and swaps see the recalculated T
                            // geometry.
                            UpdateTBlocks(ht);
                            row.Concrete_Density = row.Blocks[0].Concrete_Density;
                            row.Granular_M = row.Blocks[0].Granular_M;
                            Design.Section.WallStructures.Add(new WallStructure(Design.Section, Design.WallStructure,
                                Design.WallStructure.Geometry));
                            Design.Section.WallStructures[0].WallBlocks.Add(row);
                            Design.Section.WallStructures[0].WallBlocks[0].Blocks[0].Vendor =
                                GlobalVar.AllVendors[Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            Design.Section.WallStructures[0].WallBlocks[0].CopyBlock(row.Blocks[0]);

                            ((GravityDesign)Design).AddToMainWallStructures(Design.WallStructure);
                            Design.WallStructure.Geometry.DesignHt = Design.WallStructure.Geometry.Ht -
                                                                     row.Origin.Y; //for this call to NewCalcMethod
                            // The L/H adjustment runs before the first calculation. The resulting
                            // index seeds NewCalcMethod's retry loop on course 0 of snapshot 0.
                            blocki = AdjustForMinLH("T", j, row, Design.WallStructure.Geometry.DesignHt, depth);
                            NewCalcMethod("T", blocki, 0, 0);
                            depth = row.Depth_M;
                        }
                        else
                        {
                            //Trough
                            if (j == 1 && blockType == "L")
                            {
                                // An L token handled here is only the second course; an L token in
                                // any other position falls to the generic branch below.
                                double dens = 0;
                                double ht = Convert.ToDouble(s.Substring(1));
                                ht = Util.ConvertUnits_inxxft(ht);
                                y -= ht;
                                row.Blocks[0].BlockOrigin = new PointF(0, (float)y);
                                row.Blocks[0].Height_M = ht;
                                row.Origin = row.Blocks[0].BlockOrigin;
                                row.Height_M = ht;
                                row.Length = row.Blocks[0].Depth_M;
                                dens = row.Blocks[0].Density_M * row.Blocks[0].Depth_M * row.Blocks[0].Height_M;
                                row.Slope = GlobalVar.FaceBlocks[0].Slope;
                                row.Intercept_M = GlobalVar.FaceBlocks[0].Intercept_M;
                                row.StoneSlope = Math.Atan(GlobalVar.Preferences.LevelingPadInteraction);
                                row.StoneIntercept_M = GlobalVar.FaceBlocks[0].StoneIntercept_M;
                                row.Density_M = dens / (row.Length * row.Height_M);
                                row.CenterOfGravity_M = row.Blocks[0].CenterOfGravity_M;

                                // The L course models concrete as three parts: one that scales
                                // with height, one of fixed volume, and one whose height is
                                // reduced by a fixed offset. Each part takes its moment about a
                                // fixed arm, and the centre of gravity is the summed moment
                                // divided by the mass.
                                double soilVol = Util.ft_mt(8.0625) * Util.ft_mt(8) * ht;
                                double volc1 = Util.ft2_mt2(4.069f) * ht;
                                double volc2 = Util.ft3_mt3(13.75);
                                double volc3 = Util.ft2_mt2(3.055f) * (ht - Util.ft_mt(1.167f));
                                double c1 = volc1 * Util.ft_mt(0.5);
                                double c2 = volc2 * Util.ft_mt(4);
                                double c3 = volc3 * Util.ft_mt(4);
                                double mass = (volc1 + volc2 + volc3) * row.Density_M;
                                double cg = (c1 + c2 + c3) / mass;

                                row.Concrete_Vol = volc1 + volc2 + volc3;
                                row.Concrete_Density = row.Blocks[0].Concrete_Density;
                                row.Concrete_CG = new PointF((float)cg, 0);
                                // Granular volume is the gross soil volume net of the first two
                                // concrete parts.
                                row.Granular_V = soilVol - (volc1 + volc2);
                                row.Granular_CG = new PointF((float)Util.ft_mt(4), 0);
                                row.Granular_M = row.Blocks[0].Granular_M;
                            }
                            else
                            {
                                // Generic course: the block's catalogue height and depth are used
                                // unchanged, and y moves down by that height.
                                double dens = 0;
                                double depth1 = 0;
                                y -= row.Blocks[0].Height_M;
                                row.Origin = new PointF(0, (float)y);
                                row.Blocks[0].BlockOrigin = row.Origin;
                                row.Height_M = row.Blocks[0].Height_M;
                                depth1 += row.Blocks[0].Depth_M;
                                row.Granular_V = row.Blocks[0].Granular_V;
                                dens += row.Blocks[0].Density_M * row.Blocks[0].Depth_M * row.Blocks[0].Height_M;
                                row.CenterOfGravity_M = row.Blocks[0].CenterOfGravity_M;
                                row.Concrete_Vol = row.Blocks[0].Concrete_Vol;
                                row.Concrete_Density = row.Blocks[0].Concrete_Density;
                                row.Granular_M = row.Blocks[0].Granular_M;
                                row.Slope = GlobalVar.FaceBlocks[0].Slope;
                                row.Intercept_M = GlobalVar.FaceBlocks[0].Intercept_M;
                                row.StoneSlope = Math.Atan(GlobalVar.Preferences.LevelingPadInteraction);
                                row.StoneIntercept_M = GlobalVar.FaceBlocks[0].StoneIntercept_M;
                                // With one block, depth1 is that block's depth, so Density_M works
                                // out to the block's density. For example, density 2000, depth 1.2
                                // and height 0.6 give 1440 / 0.72 = 2000.
                                row.Density_M = dens / (depth1 * row.Height_M);
                                row.Length = depth1;
                            }

                            // These assignments give every non-first course its final name, slope
                            // and intercept values from its block, replacing those set in the
                            // branches above.
                            row.Name = row.Blocks[0].Name;
                            row.LongName = row.Blocks[0].LongName;
                            row.MetricName = row.Blocks[0].MetricName;
                            row.Slope = row.Blocks[0].Slope;
                            row.Intercept_M = row.Blocks[0].Intercept_M;
                            row.StoneSlope = row.Blocks[0].StoneSlope;
                            row.StoneIntercept_M = row.Blocks[0].StoneIntercept_M;
                            // Snapshot j copies the rows of snapshot j−1 and then gains this row,
                            // so its row j is the course just placed.
                            Design.Section.WallStructures.Add(new WallStructure(Design.Section, Design.WallStructure,
                                Design.WallStructure.Geometry));
                            Design.Section.WallStructures[j].WallBlocks =
                                Routines.Routines.CopyRows(Design.Section.WallStructures[j - 1].WallBlocks);
                            row.Vendor = GlobalVar.AllVendors[Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                            Design.Section.WallStructures[j].WallBlocks.Add(row);

                            // The design height runs from the wall top down to this course's
                            // origin, matching the top-course calculation.
                            double designHt = Design.WallStructure.Geometry.Ht -
                                              Design.Section.WallStructures[j].WallBlocks[j].Origin.Y;
                            // L courses take no L/H adjustment.
                            if (s.Substring(0, 1) == "L")
                            {
                            }
                            else if (s.Substring(0, 1) == "F")
                            {
                                blocki = AdjustForMinLH("F", j, row, designHt, depth);
                            }
                            else if (s.Substring(0, 1) == "X")
                            {
                                blocki = AdjustForMinLH("X", j, row, designHt, depth);
                            }

                            // inum starts the retry counter in NewCalcMethod at zero for this
                            // course.
                            int inum = 0;

                            ((GravityDesign)Design).CopyWallStructures(j, inum);
                            // L courses are calculated once; other letters retry with deeper
                            // blocks on failure.
                            if (s.Substring(0, 1) == "L") Design.Calculate(TCalcMode.cmNewCalc);
                            else NewCalcMethod(s.Substring(0, 1), blocki, j, inum);
                        }

                        // Reads the length after any swaps, so the next course must be at least as
                        // deep as the block this one finally holds.
                        depth = Design.Section.WallStructures[j].WallBlocks[j].Length;
                        // j advances only when a block was found, so tokens with no matching
                        // catalogue entry are skipped without consuming a course index.
                        j++;
                    }
                }

                // The last snapshot holds every course, so it supplies the final geometry points
                // and rows.
                int last = Design.Section.WallStructures.Count - 1;
                Design.Section.WallStructure.GeoPts.Copy(Design.Section.WallStructures[last].GeoPts);

                if (Design.Section.WallStructure.WallBlocks == null)
                {
                    Design.Section.WallStructure.WallBlocks = new List<Row>();
                }
                else
                {
                    Design.Section.WallStructure.WallBlocks.Clear();
                }

                // The snapshot count equals the number of rows in the last snapshot, so row i of
                // that snapshot becomes course i of the main wall.
                for (int i = 0; i < Design.Section.WallStructures.Count; i++)
                {
                    Design.Section.WallStructure.WallBlocks.Add(Design.Section.WallStructures[last].WallBlocks[i]);
                }


                // The leveling-pad setting decides which soil-block copy routine runs.
                if (Routines.Routines.GetCalcLevelingPad(Design.WallStructure))
                {
                    ((GravityDesign)Design).CopySoilBlocksLevelingPad();
                }
                else
                {
                    ((GravityDesign)Design).CopySoilBlocks();
                }
            }
            else
            {
                // Recalculation re-runs each snapshot in placement order at its own partial
                // height. Design.WallStructure is left pointing at the last snapshot.
                for (int j = 0; j < Design.Section.WallStructures.Count; j++)
                {
                    Design.WallStructure = Design.Section.WallStructures[j];
                    // The design height runs from the section's wall top to the bottom of row j,
                    // the course that snapshot j added.
                    Design.WallStructure.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht -
                                                             Design.WallStructure.WallBlocks[j].Origin.Y;
                    Design.Calculate(TCalcMode.cmReCalc);
                }
            }

            ((GravityDesign)Design).FinishLayout();
        }

        /// <summary>
        /// Retries the calculation for course k of snapshot k, swapping the course's block after
        /// each failure; j is the retry counter.
        /// </summary>
        private void NewCalcMethod(string prefix, int blocki, int k, int j)
        {
            if (Design == null) return;
            // Calculate runs in the loop test, before j is checked. Starting from j = 0, a run of
            // failures makes five calculations and four swaps.
            for (; !Design.Calculate(TCalcMode.cmNewCalc) && j < 4; j++)
            {
                PointF origin = Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].BlockOrigin;
                // Steps to the next catalogue entry only while it has the same type letter.
                // Otherwise the else branch puts a fresh copy of the current entry back in place.
                if (blocki < GlobalVar.BlocksAvailable.Count - 1 &&
                    GlobalVar.BlocksAvailable[(blocki + 1)].Blktype.Substring(0, 1) == prefix)
                {
                    blocki++;
                    Design.Section.WallStructures[k].WallBlocks[k].Length -=
                        Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Depth_M;
                    Design.Section.WallStructures[k].WallBlocks[k].Density_M -=
                        Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Density_M;
                    Design.Section.WallStructures[k].WallBlocks[k].Blocks
                        .Remove(Design.Section.WallStructures[k].WallBlocks[k].Blocks[0]);
                    Design.Section.WallStructures[k].WallBlocks[k].Blocks
                        .Add(new WallBlocks(GlobalVar.BlocksAvailable[blocki]));
                    Design.Section.WallStructures[k].WallBlocks[k].Name = GlobalVar.BlocksAvailable[blocki].Name;
                    Design.Section.WallStructures[k].WallBlocks[k].Length +=
                        Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Depth_M;
                    Design.Section.WallStructures[k].WallBlocks[k].Density_M +=
                        Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Density_M;
                }
                else
                {
                    Design.Section.WallStructures[k].WallBlocks[k].Length -=
                        Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Depth_M;
                    Design.Section.WallStructures[k].WallBlocks[k].Density_M -=
                        Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Density_M;
                    Design.Section.WallStructures[k].WallBlocks[k].Blocks
                        .Remove(Design.Section.WallStructures[k].WallBlocks[k].Blocks[0]);
                    Design.Section.WallStructures[k].WallBlocks[k].Blocks
                        .Add(new WallBlocks(GlobalVar.BlocksAvailable[blocki]));
                    Design.Section.WallStructures[k].WallBlocks[k].Length +=
                        Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Depth_M;
                    Design.Section.WallStructures[k].WallBlocks[k].Density_M +=
                        Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Density_M;
                }

                // The origin is restored before CopyBlock, as in AdjustForMinLH, so the copied
                // fields keep the course position.
                Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].BlockOrigin = origin;
                Design.Section.WallStructures[k].WallBlocks[k]
                    .CopyBlock(Design.Section.WallStructures[k].WallBlocks[k].Blocks[0]);
                Design.Section.WallStructures[k].WallBlocks[k].Granular_V =
                    Design.Section.WallStructures[k].WallBlocks[k].Blocks[0].Granular_V;
            }
        }
    }
}
