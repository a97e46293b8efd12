/*
 * Builds the vertical block stack of one column and records it as BlockLayout entries and a
 * comma-separated stack code. TopBaseStackCodes sets the base tag, climbs from the bottom one
 * block height at a time while flipping a dash flag, and picks a provisional top tag. One Convert
 * method, chosen by StackedSystemRoutines.TopOption, may then retag the top, move its elevation
 * index by one and set scr.CapTop. A final pass walks every elevation from base to top, picking a
 * tag per level, and calls PlaceBlock to resolve it to a catalog block. Static fields such as
 * eindex carry state between these steps.
 */
using System;

namespace CydaZo.Systems
{
    public static class StackSystem
    {
        /// <summary>
        /// Read by ConvertFullCap to choose between cap height and top height and to pick the top
        /// tag; it is a separate field from StackedSystemRoutines.TopOption, which
        /// TopBaseStackCodes switches on.
        /// </summary>
        public static StackedTopOptionType TopOption;

        /// <summary>
        /// Working values set by TopBaseStackCodes during its climb: eindex is the elevation index
        /// reached, which ConvertHalfOpenCap and ConvertHalfClosedCap pass to topcode.Set; thisy is
        /// the current level's bottom y; lefty, righty, lefty2 and righty2 are the top corners
        /// lowered by one block height.
        /// </summary>
        public static int eindex = 0;
        public static bool dash = false;
        public static double thisy = 0;
        public static double thisy2 = 0;
        public static double lefty = 0;  // top extremities in this comparison
        public static double righty = 0;
        public static double lefty2 = 0;  // top extremities in this comparison
        public static double righty2 = 0;
        /// <summary>
        /// Higher of lefty and righty; the climb stops once thisy reaches it.
        /// </summary>
        public static double maxtop;

        /// <summary>
        /// Tags that ConvertSteppedCap uses for its full and half cap tops, with End variants at
        /// wall ends. Nothing in these routines assigns them, so that method uses whatever values
        /// they hold.
        /// </summary>
        public static TagEnum TagCapTopFull;
        public static TagEnum TagCapTopFullEnd;
        public static TagEnum TagCapTopHalf;
        public static TagEnum TagCapTopHalfEnd;

        /// <summary>
        /// Maps a layer kind to a fixed layer name. End and Corner share the cap layer name, and
        /// any kind not listed, such as SRWLayer.Default, returns the given name unchanged.
        /// </summary>
        public static string GetLayerName(SRWLayer layer, string given)
        {
            string result = given;

            switch (layer)
            {
                case SRWLayer.Cap: result = "_BlockCap"; break;
                case SRWLayer.Top: result = "_BlockTop"; break;
                case SRWLayer.Wall: result = "_BlockWall"; break;
                case SRWLayer.Base: result = "_BlockBase"; break;
                case SRWLayer.Half: result = "_BlockHalf"; break;
                case SRWLayer.End: result = "_BlockCap"; break;
                case SRWLayer.Corner: result = "_BlockCap"; break;
            }

            return result;
        }

        /// <summary>
        /// for brick systems that place blocks on blocks
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="tag"></param>
        /// <param name="thisy"></param>
        /// <param name="layer"></param>
        /// <param name="eindex"></param>
        /// <param name="upper"></param>
        public static void PlaceBlock(StackCodeRecord scr, TagRecord tag, double thisy, SRWLayer layer, int eindex, bool upper)
        {
            // These defaults are replaced below by the outside-corner labels sought on each side.
            BlockLabelType lct = BlockLabelType.Normal;     // left corner type
            BlockLabelType rct = BlockLabelType.Normal;     // right corner type

            int blockIndex = tag.BlockIndex;
            bool xoff = tag.BlockXOffset;
            // For the upper block of a two-high tag (the second PlaceBlock call in
            // TopBaseStackCodes), the tag's U index and U offset are used.
            if (upper)
            {
                blockIndex = tag.BlockIndexU;
                xoff = tag.BlockXOffsetU;
            }

            // A negative index means the tag has no block at this position, so nothing is added.
            if (blockIndex < 0)
                return;

            BlockRec br = GlobalVar.BlocksAvailable[blockIndex];
            if (br == null)
                return;

            // With an x offset, the block is shifted right by half a block width from the column's
            // left edge; otherwise it starts at LeftX.
            double dx = xoff ? scr.BlkWidth / 2 : 0.0;
            PointD location = new PointD((float)scr.LeftX + dx, (float)thisy);

            string bname = br.DrawingName;
            string lname = br.LayerName;
            BlockLabelType labeltype = BlockLabelType.Normal;
            // TopBaseStackCodes always passes SRWLayer.Default, so there layername equals the
            // block's own layer and the alternate-layer match in the loop below does not fire.
            string layername = GetLayerName(layer, lname);


            // Default corner regiopn
            if (!GlobalVar.SwapCorners)
            {
                rct = BlockLabelType.SpecialOutsideCornerRight;
                lct = BlockLabelType.SpecialOutsideCornerLeft;
            }
            else
            {
                rct = BlockLabelType.SpecialOutsideCornerLeft;
                lct = BlockLabelType.SpecialOutsideCornerRight;
            }

            // The first label option that matches wins. Each option is checked in this order:
            // inside-left, inside-right, outside-left, outside-right, then alternate layer. With
            // no match, the catalog block's own drawing and layer stay.
            foreach (LabelOption lo in br.LabelOptions)
            {
                if (scr.InsideCornerLeft)
                {
                    if (lo.LabelType == BlockLabelType.InsideCornerLeft || lo.LabelType == BlockLabelType.InsideCornerLeftSB)
                    {
                        bname = lo.DrawingName;
                        lname = lo.LayerName;
                        labeltype = lo.LabelType;

                        break;
                    }
                }
                if (scr.InsideCornerRight)
                {
                    if (lo.LabelType == BlockLabelType.InsideCornerRight || lo.LabelType == BlockLabelType.InsideCornerRightSB)
                    {
                        bname = lo.DrawingName;
                        lname = lo.LayerName;
                        labeltype = lo.LabelType;
                        break;
                    }
                }

                // Outside-corner matches record the label as Special rather than the option's own
                // label type, unlike the inside-corner matches.
                if (scr.OutsideCornerLeft)
                {
                    if (lo.LabelType == lct)
                    {
                        bname = lo.DrawingName;
                        lname = lo.LayerName;
                        labeltype = BlockLabelType.Special;
                        break;
                    }
                }
                if (scr.OutsideCornerRight)
                {
                    if (lo.LabelType == rct)
                    {
                        bname = lo.DrawingName;
                        lname = lo.LayerName;
                        labeltype = BlockLabelType.Special;
                        break;
                    }
                }

                // to change to an alternate layer for example
                if (lname != layername && layername == lo.LayerName)
                {
                    // Only a Normal option on the requested layer replaces the block, and only
                    // when the block's own layer differs from it.
                    if (lo.LabelType == BlockLabelType.Normal)
                    {
                        bname = lo.DrawingName;
                        lname = lo.LayerName;
                        labeltype = lo.LabelType;

                        break;
                    }
                }
            }

            // With no BlockLayouts list, the block is resolved but not recorded.
            if (scr.BlockLayouts != null)
            {
                BlockLayout bl = new BlockLayout(br.Blktype, bname, lname, location, labeltype, tag.StackCode, blockIndex);

                scr.BlockLayouts.Add(bl);
            }
        }

        /// <summary>
        /// Forms 'H' and HEMW and variants
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="topcode"></param>
        /// <param name="wallend"></param>
        public static void ConvertHalfOpenCap(ref StackCodeRecord scr, ref StackBlock topcode, bool wallend)
        {
            // Every path of this method leaves a single cap height as the column's cap top.
            scr.CapTop = scr.CapHeight;

            // capsY is one cap height above the top level's base and fullY one block height above
            // it; for BlockY 10, CapHeight 4 and BlkHeight 8 they are 14 and 18.
            double capsY = topcode.BlockY + scr.CapHeight;
            double fullY = topcode.BlockY + scr.BlkHeight;

            if (topcode.TagIndex == TagEnum.Dash)
            {
                bool leftLessCaps = (topcode.LeftY2 < capsY);       // no dash
                bool rightLessCaps = (topcode.RightY2 < capsY);     // no dash
                bool leftGreatFull = (topcode.LeftY2 > fullY);
                bool rightGreatFull = (topcode.RightY2 > fullY);
                bool centerGreatCaps = (topcode.CenterY > capsY);

                // A dash top moves up one level to a cap when its tops straddle the cap line. For
                // example, with the numbers above, LeftY2 12, CenterY 15 and RightY2 20 meet the
                // first test and give BlockCaps, or BlockCapsEnd at a wall end.
                if ((leftLessCaps && centerGreatCaps && rightGreatFull) || (leftGreatFull && centerGreatCaps && rightLessCaps))
                {
                    topcode.ElevationIndex++;

                    topcode.TagIndex = wallend ? TagEnum.BlockCapsEnd : TagEnum.BlockCaps;

                    return;
                }

                // The flags are recomputed against capsY only, now requiring the centre below it:
                // a low left with a high right gives CHr, and the mirror case gives CHl.
                centerGreatCaps = (topcode.CenterY < capsY);       // no dash
                leftLessCaps = (topcode.LeftY2 < capsY);       // no dash
                rightGreatFull = (topcode.RightY2 > capsY);     // no dash
                bool leftGreatCaps = (topcode.LeftY2 > capsY);
                rightLessCaps = (topcode.RightY2 < capsY);

                if ((leftLessCaps && centerGreatCaps && rightGreatFull))
                {
                    topcode.ElevationIndex++;

                    topcode.TagIndex = TagEnum.CHr;

                    return;
                }

                if ((leftGreatCaps && centerGreatCaps && rightLessCaps))
                {
                    topcode.ElevationIndex++;

                    topcode.TagIndex = TagEnum.CHl;

                    return;
                }

                // Failing those tests, either plain corner above capsY still promotes the top to a
                // cap; if none holds, the dash is left as it is.
                bool leftGtFull = (topcode.LeftY > capsY);       // no dash
                bool rightGtFull = (topcode.RightY > capsY);     // no dash

                if (leftGtFull || rightGtFull)
                {
                    topcode.ElevationIndex++;

                    topcode.TagIndex = wallend ? TagEnum.BlockCapsEnd : TagEnum.BlockCaps;

                    return;
                }
            }
            else
            {
                // A non-dash top with both corners below capsY becomes a cap at the elevation held
                // in the static eindex, which TopBaseStackCodes set to this top's level.
                bool leftLessCaps = (topcode.LeftY < capsY);
                bool rightLessCaps = (topcode.RightY < capsY);

                if (leftLessCaps && rightLessCaps)
                {
                    topcode.Set(eindex, wallend ? TagEnum.BlockCapsEnd : TagEnum.BlockCaps);
                }
            }
        }

        /// <summary>
        /// Forms 'R' and W and variants
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="topcode"></param>
        /// <param name="wallend"></param>
        public static void ConvertHalfClosedCap(ref StackCodeRecord scr, ref StackBlock topcode, bool wallend)
        {
            scr.CapTop = scr.CapHeight;

            double capsY = topcode.BlockY + scr.CapHeight;
            double fullY = topcode.BlockY + scr.BlkHeight;

            // A dash top moves up one level to a cap when LeftY or RightY rises above capsY;
            // otherwise the dash stays, and the branch returns either way.
            if (topcode.TagIndex == TagEnum.Dash)
            {
                bool leftGtFull = (topcode.LeftY > capsY);
                bool rightGtFull = (topcode.RightY > capsY);
                bool leftLessCaps = (topcode.LeftY2 < capsY);       // no dash
                bool leftLessFull = (topcode.LeftY < capsY);       // no dash
                bool rightGtFull2 = (topcode.RightY > capsY);       //hopefully concrete dash here

                bool rightLessCaps = (topcode.RightY2 < capsY);     // no dash
                bool rightLessFull = (topcode.RightY < capsY);     // no dash
                bool leftGtFull2 = (topcode.LeftY > capsY);       //hopefully concrete dash here

                if ((leftGtFull || rightGtFull) || (leftLessCaps && leftLessFull && rightGtFull2) ||
                    (rightLessCaps && rightLessFull && leftGtFull2))
                {
                    topcode.ElevationIndex++;

                    topcode.TagIndex = wallend ? TagEnum.BlockCapsEnd : TagEnum.BlockCaps;
                }

                return;
            }
            else
            {
                bool leftLessCaps = (topcode.LeftY < capsY);        // down
                bool rightLessCaps = (topcode.RightY < capsY);      // down
                bool rightGreaterCaps = (topcode.RightY2 > capsY);  // up
                bool leftGreaterCaps = (topcode.LeftY2 > capsY);    // up
                bool centerLessCaps = (topcode.CenterY < capsY);    // center down

                // Non-dash tops keep their elevation. A low left corner and centre with a high
                // right second top give CDR, the mirror gives CDL, and both corners below capsY
                // give C00 at the static eindex; anything else is left unchanged.
                if (leftLessCaps && centerLessCaps && rightGreaterCaps)
                    topcode.TagIndex = TagEnum.CDR;
                else if (leftGreaterCaps && centerLessCaps && rightLessCaps)
                    topcode.TagIndex = TagEnum.CDL;
                else if (leftLessCaps && rightLessCaps)
                    topcode.Set(eindex, TagEnum.C00);

                return;
            }
        }

        /// <summary>
        /// Forms 'V, V7, C and C2 variants
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="topcode"></param>
        /// <param name="wallend"></param>
        public static void ConvertDoubleCap(ref StackCodeRecord scr, ref StackBlock topcode, bool wallend)
        {
            double capsY = topcode.BlockY + scr.CapHeight;
            double fullY = topcode.BlockY + scr.BlkHeight;

            scr.CapTop = scr.CapHeight;

            // A corner counts as full when its y plus CapOffset equals fullY under Routines.EQ;
            // these flags are only consulted for dash tops.
            bool leftCornerFull = Routines.Routines.EQ(topcode.LeftY + scr.CapOffset, fullY);
            bool rightCornerFull = Routines.Routines.EQ(topcode.RightY + scr.CapOffset, fullY);

            if (topcode.TagIndex == TagEnum.Dash)
            {
                bool leftLessFull = Routines.Routines.LTE(topcode.LeftY2, fullY);
                bool centerLessFull = Routines.Routines.LTE(topcode.CenterY, fullY);
                bool rightLessFull = Routines.Routines.LTE(topcode.RightY2, fullY);
                bool centerGreaterCaps = Routines.Routines.GTE(topcode.CenterY, capsY);

                // A dash top becomes a cap one level up when either corner is full or the centre
                // reaches capsY.
                if (leftCornerFull || rightCornerFull || centerGreaterCaps)         // concrete dash here
                {
                    topcode.ElevationIndex++;

                    topcode.TagIndex = wallend ? TagEnum.BlockCapsEnd : TagEnum.BlockCaps;

                    return;
                }

                // It also moves up when exactly one side's second top is above fullY while the
                // centre is at or below it; otherwise the dash stays.
                if ((leftLessFull && centerLessFull && !rightLessFull) || (!leftLessFull && centerLessFull && rightLessFull))
                {
                    topcode.ElevationIndex++;

                    topcode.TagIndex = wallend ? TagEnum.BlockCapsEnd : TagEnum.BlockCaps;

                    return;
                }

                return;
            }

            bool leftLessCaps = Routines.Routines.LTE(topcode.LeftY, capsY);
            bool rightLessCaps = Routines.Routines.LTE(topcode.RightY, capsY);

            // For other tops, both corners at or below capsY give a single cap, and exactly one
            // gives CDC with the cap top doubled. Both above leave the tag unchanged.
            if (leftLessCaps && rightLessCaps)
            {
                topcode.TagIndex = wallend ? TagEnum.BlockCapsEnd : TagEnum.BlockCaps;         // B0 + B0
            }
            else if (!leftLessCaps && rightLessCaps || (leftLessCaps && !rightLessCaps))
            {
                topcode.TagIndex = TagEnum.CDC;         // B0 + B0
                scr.CapTop = scr.CapHeight * 2;
            }
            else
            {
                //skip (x = x)
            }
        }

        /// <summary>
        /// Forms D' and D variations (no dashes) , and '"' for D" block til var with B1C4 dash
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="topcode"></param>
        /// <param name="wallend"></param>
        public static void ConvertFullCap(ref StackCodeRecord scr, ref StackBlock topcode, bool wallend)
        {
            // Reads StackSystem.TopOption: FullCap uses the cap height as the cap top, and any
            // other value uses the top height.
            scr.CapTop = TopOption == StackedTopOptionType.FullCap ? scr.CapHeight : scr.TopHeight;

            if (topcode.TagIndex == TagEnum.Dash)
            {
                bool left = (topcode.LeftY < topcode.BlockY);
                bool center = (topcode.CenterY < topcode.BlockY);
                bool right = (topcode.RightY < topcode.BlockY);

                // A dash whose centre and exactly one corner lie below its base drops one level to
                // a cap or half-end top; for example, LeftY 9, CenterY 8 and RightY 12 with BlockY
                // 10 match.
                if ((left && center && !right) || (!left && center && right))
                {
                    topcode.ElevationIndex -= 1;
                    if (wallend)
                        topcode.TagIndex = TopOption == StackedTopOptionType.FullCap ? TagEnum.BlockCapsEnd : TagEnum.HEndT0End;
                    else
                        topcode.TagIndex = TopOption == StackedTopOptionType.FullCap ? TagEnum.BlockCaps : TagEnum.HEndT0;
                }

                return;
            }
            else
            {
                double fullY = topcode.BlockY + scr.BlkHeight;
                bool leftLessFull = (topcode.LeftY < fullY);
                bool rightLessFull = (topcode.RightY < fullY);

                // When both corners are below one block height above the base, a wall end changes
                // its tag only under FullTop, to TH0. Elsewhere FullCap gives BlockCaps and any
                // other option HEndT0, and the elevation stays.
                if (leftLessFull && rightLessFull)
                {
                    if (wallend)
                        topcode.TagIndex = TopOption == StackedTopOptionType.FullTop ? TagEnum.TH0 : topcode.TagIndex;
                    else
                        topcode.TagIndex = TopOption == StackedTopOptionType.FullCap ? TagEnum.BlockCaps : TagEnum.HEndT0;
                }

                return;
            }
        }

        /// <summary>
        ///  Forms '^', 'C^' D'' , and D'B0 variations
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="topcode"></param>
        /// <param name="wallend"></param>
        public static void ConvertSteppedCap(ref StackCodeRecord scr, ref StackBlock topcode, bool wallend)
        {
            scr.CapTop = scr.CapHeight;

            if (topcode.TagIndex == TagEnum.Dash)
            {
                bool left = (topcode.LeftY < topcode.BlockY);
                bool center = (topcode.CenterY < topcode.BlockY);
                bool right = (topcode.RightY < topcode.BlockY);

                // Same dash test as ConvertFullCap; a match drops one level, takes TagCapTopFull
                // and doubles the cap top.
                if ((left && center && !right) || (!left && center && right))
                {
                    topcode.ElevationIndex -= 1;
                    topcode.TagIndex = TagCapTopFull;
                    scr.CapTop = scr.CapHeight * 2;
                }

                return;
            }

            double capsY = topcode.BlockY + scr.CapHeight;
            double fullY = topcode.BlockY + scr.BlkHeight;

            bool leftLessHalf = (topcode.LeftY < capsY);
            bool leftLessFull = (topcode.LeftY < fullY);

            bool rightLessHalf = (topcode.RightY < capsY);
            bool rightLessFull = (topcode.RightY < fullY);

            // Corners under capsY give the half cap. Corners under fullY at a column that is
            // neither LeftEnd nor RightEnd give the full cap with a doubled cap top; otherwise the
            // tag stays.
            if (leftLessHalf && rightLessHalf)              // Form ^
            {
                topcode.TagIndex = wallend ? TagCapTopHalfEnd : TagCapTopHalf;
            }
            else if (leftLessFull && rightLessFull && !scr.LeftEnd && !scr.RightEnd)    // Form D' or D"
            {
                topcode.TagIndex = wallend ? TagCapTopFullEnd : TagCapTopFull;
                scr.CapTop = scr.CapHeight * 2;
            }

            return;
        }

        /// <summary>
        ///  Forms ends for 'H' and HEMW blocks (no tag on row 9)
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="topcode"></param>
        /// <param name="wallend"></param>
        public static void ConvertHalfEndTop(ref StackCodeRecord scr, ref StackBlock topcode, bool wallend)
        {
            scr.CapTop = scr.CapHeight;

            double fullY = topcode.BlockY + scr.BlkHeight;

            if (topcode.TagIndex == TagEnum.Dash)
            {
                // mLessFull and nLessFull test the left and right second tops, and the other two
                // flags test the plain corners, all against fullY with Routines.LTE.
                bool mLessFull = Routines.Routines.LTE(topcode.LeftY2, fullY);
                bool leftLessFull = Routines.Routines.LTE(topcode.LeftY, fullY);      // no dash
                bool rightLessFull = Routines.Routines.LTE(topcode.RightY, fullY);    // no dash
                bool nLessFull = Routines.Routines.LTE(topcode.RightY2, fullY);

                // Plain corners at or below fullY, with the right second top above it, move the
                // top up one level to TH7 on a left end or TH8 otherwise.
                if ((leftLessFull && rightLessFull && !nLessFull))
                {
                    topcode.ElevationIndex++;
                    topcode.TagIndex = scr.LeftEnd ? TagEnum.TH7 : TagEnum.TH8;
                }

                // This test is independent of the one above, so when both hold the top rises two
                // levels and ends as CHl.
                if ((!mLessFull && leftLessFull && rightLessFull))
                {
                    topcode.ElevationIndex++;
                    topcode.TagIndex = TagEnum.CHl;
                }

                return;
            }

            bool leftLessBase = Routines.Routines.LTE(topcode.LeftY, fullY);       // down
            bool leftLessBase2 = Routines.Routines.LTE(topcode.LeftY, topcode.BlockY);
            bool rightLessBase2 = Routines.Routines.LTE(topcode.RightY, topcode.BlockY);

            bool centerLessCenter = Routines.Routines.LTE(topcode.CenterY, topcode.BlockY);

            bool rightGreaterFull = Routines.Routines.LTE(topcode.RightY, fullY);

            // Non-dash tops keep their elevation. Left corner and centre at or below the base with
            // the right corner above give TH7 at a wall end or TH8 otherwise, and the mirror gives
            // CHl. Both corners at or below fullY give TH7 at a wall end or BlockCaps otherwise.
            if (leftLessBase2 && centerLessCenter && !rightLessBase2)
            {
                topcode.TagIndex = wallend ? TagEnum.TH7 : TagEnum.TH8;     // B4T8' right
            }
            else if (!leftLessBase2 && centerLessCenter && rightLessBase2)
                topcode.TagIndex = TagEnum.CHl;
            else if (leftLessBase && rightGreaterFull)
            {
                topcode.TagIndex = wallend ? TagEnum.TH7 : TagEnum.BlockCaps;
            }
        }

        /// <summary>
        /// Get Top, base, and C or C2 (one level down) if the top is broken-edge.  Check for single dashes in between
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="topcode"></param>
        /// <param name="basecode"></param>
        public static void TopBaseStackCodes(ref StackCodeRecord scr, ref StackBlock topcode, ref StackBlock basecode)
        {
            // A column counts as a wall end when it is either the left or the right end; the
            // Convert methods receive this flag.
            bool wallend = scr.LeftEnd || scr.RightEnd;

            // A spacer column starts with a dash, and any other column with B4T5, or B4T5e at a
            // wall end; the base sits at scr.ElevIndex.
            TagEnum basetag = scr.Spacer ? TagEnum.Dash : (scr.LeftEnd || scr.RightEnd ? TagEnum.B4T5e : TagEnum.B4T5);   // B4T5e or B4T5

            basecode.Set(scr.ElevIndex, basetag);

            // The climb starts at the bottom with dash equal to Spacer, so levels alternate
            // between block and dash from there.
            dash = scr.Spacer;
            thisy = scr.Bottom;
            // Subtracting one block height gives the lowest level whose block would reach each top
            // corner.
            lefty = scr.TopYL - scr.BlkHeight;
            righty = scr.TopYR - scr.BlkHeight;
            lefty2 = scr.TopYL2 - scr.BlkHeight;        //ex
            righty2 = scr.TopYR2 - scr.BlkHeight;       //ex
            maxtop = Math.Max(lefty, righty);
            eindex = scr.ElevIndex;

            // Worked example: Bottom 0, BlkHeight 8, TopYL 30 and TopYR 26 give lefty 22, righty
            // 18 and maxtop 22. thisy climbs 0, 8, 16, 24, eindex rises by 3 and dash flips three
            // times, so a non-spacer column ends on a dash.
            while (thisy < maxtop)
            {
                thisy += scr.BlkHeight;           // next caps layer
                dash = !dash;
                eindex++;
            }

            // now get the top block based on the dimensions relative to the
            // C or C2, left and right and their break

            // if no dash needed, use 'B', Form B or B4 or B4e
            if (!dash)
            {
                // For a non-dash top, a full block from thisy that overtops a corner and the
                // centre takes B4 or B4e; otherwise it takes plain B4.
                double fullY = thisy + scr.BlkHeight;
                bool leftLessFull = fullY > scr.TopYL || fullY > scr.TopYR;
                bool centerLessFull = (fullY > scr.TopYC);
                if (leftLessFull && centerLessFull)
                    topcode.Set(eindex, scr.LeftEnd || scr.RightEnd ? TagEnum.B4e : TagEnum.B4, thisy, scr.TopYL, scr.TopYR, scr.TopYL2, scr.TopYR2, scr.TopYC);    // B4 or B4e
                else
                    topcode.Set(eindex, TagEnum.B4, thisy, scr.TopYL, scr.TopYR, scr.TopYL2, scr.TopYR2, scr.TopYC);    // B0
            }
            else if (thisy >= lefty && thisy >= righty)
                topcode.Set(eindex, TagEnum.Dash, thisy, scr.TopYL, scr.TopYR, scr.TopYL2, scr.TopYR2, scr.TopYC);      // form B4T-
            else
                topcode.Set(eindex, scr.LeftEnd || scr.RightEnd ? TagEnum.B4e : TagEnum.B4, thisy, scr.TopYL, scr.TopYR, scr.TopYL2, scr.TopYR2, scr.TopYC);    // B4 or B4e

            // Option values without a case here, such as NoneCap, leave the provisional top as it
            // is.
            switch (StackedSystemRoutines.TopOption)
            {
                case StackedTopOptionType.FullCap: ConvertFullCap(ref scr, ref topcode, wallend); break;
                case StackedTopOptionType.HalfOpenCap: ConvertHalfOpenCap(ref scr, ref topcode, wallend); break;
                case StackedTopOptionType.HalfClosedCap: ConvertHalfClosedCap(ref scr, ref topcode, wallend); break;
                case StackedTopOptionType.DoubleCap: ConvertDoubleCap(ref scr, ref topcode, wallend); break;
                case StackedTopOptionType.DualSteppedCap: ConvertSteppedCap(ref scr, ref topcode, wallend); break;
                case StackedTopOptionType.FullTop: ConvertFullCap(ref scr, ref topcode, wallend); break;
                case StackedTopOptionType.HalfEndTop: ConvertHalfEndTop(ref scr, ref topcode, wallend); break;
            }

            #region form stackcode and blockoptions

            // tag carries over between iterations: each middle level looks at the previous level's
            // tag, starting from the dash tag.
            TagRecord tag = StackData.Tags[(int)TagEnum.Dash];

            // The range uses the elevation indices after conversion, so a Convert step that moved
            // the top up or down changes how many levels are emitted.
            int elevmax = topcode.ElevationIndex;
            int elevmin = basecode.ElevationIndex;

            thisy = scr.Bottom;

            for (int eleveval = elevmin; eleveval <= elevmax; ++eleveval)
            {
                // The base level always counts toward StackCount; the top level counts only when
                // its stack code starts with F.
                if (eleveval == elevmin)
                {
                    scr.StackCount++;
                    tag = StackData.Tags[(int)basecode.TagIndex];
                }
                else if (eleveval == elevmax)
                {
                    tag = StackData.Tags[(int)topcode.TagIndex];

                    if (tag.StackCode.StartsWith("F"))
                        scr.StackCount++;
                }
                else
                {
                    // Middle levels alternate: a non-dash level is followed by a dash, and a dash
                    // by a B4 or B4e block; both kinds count toward StackCount.
                    if (tag.StackCode != "-")
                    {
                        scr.StackCount++;
                        tag = StackData.Tags[(int)TagEnum.Dash];
                    }
                    else
                    {
                        scr.StackCount++;
                        int b4 = (int)TagEnum.B4;
                        int b4e = (int)TagEnum.B4e;

                        // On the level just above the base, a base with exactly one side below
                        // this level and its midpoint not below switches to the B4T5 variant. For
                        // BaseYL 5, BaseYR 20 and thisy 8, the midpoint 12.5 is not below 8, so
                        // B4T5 is used.
                        if (eleveval == elevmin + 1)       // T6/F6 at the base
                        {
                            bool baseL = scr.BaseYL < thisy;
                            bool baseR = scr.BaseYR < thisy;
                            bool baseC = (scr.BaseYL + scr.BaseYR) / 2.0 < thisy;

                            if ((baseL && !baseC && !baseR) || (!baseL && !baseC && baseR))
                            {
                                b4 = (int)TagEnum.B4T5;
                                b4e = (int)TagEnum.B4T5e;
                            }
                        }

                        if (scr.LeftEnd || scr.RightEnd)
                        {
                            tag = StackData.Tags[b4e];
                        }
                        else
                        {
                            tag = StackData.Tags[b4];
                        }
                    }
                }

                // Dash levels add a placeholder layout with no location, so the list keeps one
                // entry per level.
                if (tag.StackCode == "-")
                {
                    var bl = new BlockLayout("-", "", "", null, BlockLabelType.Normal, "-", -1);

                    scr.BlockLayouts.Add(bl);
                }
                else
                {
                    PlaceBlock(scr, tag, thisy, SRWLayer.Default, eleveval, false);

                    // Two-high tags place a second block one cap height up, using the tag's upper
                    // block index and offset.
                    if (tag.StackCode == "C,C")
                        PlaceBlock(scr, tag, thisy + scr.CapHeight, SRWLayer.Default, eleveval, true);
                    if (tag.StackCode == "C,CHl")
                        PlaceBlock(scr, tag, thisy + scr.CapHeight, SRWLayer.Default, eleveval, true);
                    if (tag.StackCode == "C,CHr")
                        PlaceBlock(scr, tag, thisy + scr.CapHeight, SRWLayer.Default, eleveval, true);
                }

                // Codes are appended with a leading comma onto whatever StackCode already held;
                // starting empty, three levels coded X, - and Y give ",X,-,Y".
                scr.StackCode += "," + tag.StackCode;

                thisy += scr.BlkHeight;
            }

            // A single trailing dash level is dropped from the code, though its placeholder layout
            // stays in BlockLayouts.
            if (scr.StackCode.EndsWith(",-"))
            {
                scr.StackCode = scr.StackCode.Substring(0, scr.StackCode.Length - 2);
            }
        }
        #endregion form stackcode and blockoptions
    }
}
