/*
 * Builds stack codes for a single column of stacked blocks and lays that column out as a gravity
 * or reinforced wall design. The layout path starts in SectionStackCode and CreateLayoutBlocks,
 * which fill a VELNONORStackedCodeRecord with flat tops and zero bases. SetTopOption chooses
 * between a cap and top blocks, and CreateStackCode then climbs row by row, alternating joint rows
 * and block rows, with PlaceBlock appending each code and optionally recording a BlockLayout.
 * SystemLayout takes a different path: it builds a plain code with SingleColumnStackCode, reverses
 * it so the top row comes first, and picks a block for each row with FindBlock. It adds one
 * WallStructure per placed row, and for gravity designs deepens the row's block through
 * AdjustForMinLH and NewCalcMethod. Shared state includes indices into GlobalVar.BlocksAvailable,
 * the VELNONORStackedRoutines.Tags and TopOption values, and Design.Section.WallStructures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CydaZo.Routines;
using CydaZo.Systems;

namespace CydaZo.Systems
{
   /// <summary>
   /// Holds no fields of its own: per-column state travels in the ref VELNONORStackedCodeRecord,
   /// and wall state lives in the inherited Design and in GlobalVar.
   /// </summary>
   public class VELNONORStackedSystem : BlockSystem
   {
      public VELNONORStackedSystem( Section section, bool gravity )
         : base( section, gravity )
      {
      }

      /// <summary>
      /// Scans GlobalVar.BlocksAvailable in list order and returns the first block whose Blktype
      /// starts with code and whose Depth_M is at least depth, wrapped in a new Row; returns null
      /// when nothing qualifies. Every Blktype must be at least as long as code for the Substring
      /// call. Example: code "C00" with depth 0 gives the first block whose type starts with "C00";
      /// code "F" with depth 0.3 gives the first block that passes the extender check for 'F' and
      /// is at least 0.3 deep.
      /// </summary>
      private Row FindBlock( string code, double depth )
      {
         Row findBlock = null;
         int length = code.Length;

         foreach ( BlockRec blk in GlobalVar.BlocksAvailable )
         {
            // Single-character codes such as "F" or "B" must also pass CheckForExtender for that
            // letter; longer codes such as "T00" or "C0D" match on their prefix alone.
            if ( length == 1 && !StackedSystemRoutines.CheckForExtender( blk.Blktype, code[ 0 ] ) )
               continue;

            if ( code == blk.Blktype.Substring( 0, length ) && blk.Depth_M >= depth )
            {
               findBlock = new Row( blk );
               // The row gets a fresh list holding exactly one WallBlocks built from blk, so
               // SystemLayout, AdjustForMinLH and NewCalcMethod can read and replace Blocks[0].
               findBlock.Blocks = new List<BlockRec>();
               findBlock.Blocks.Add( new WallBlocks( blk ) );
               findBlock.Depth_M = blk.Depth_M;
               return findBlock;
            }
         }

         return null;
      }

      // returns index for original extender block
      private int AdjustForMinLH( string prefix, int k, Row newRow, double designHt, double mindepth )
      {
         // With no design there is no row to change, so index 0 is returned; NewCalcMethod, which
         // receives this value, also returns at once when Design is null.
         if ( Design == null )
            return 0;

         // Row k of structure k is the row SystemLayout has just appended. Its origin is saved
         // because Blocks[0] is removed and replaced below, and the replacement must sit where the
         // old block did.
         PointF origin = Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].BlockOrigin;

         // The starting index is the first block in list order that passes the extender check for
         // prefix, has a type starting with prefix, and is at least mindepth deep. If none
         // qualifies, the index stays 0, and the row then receives BlocksAvailable[0].
         int originalIndex = 0;
         for ( int i = 0; i < GlobalVar.BlocksAvailable.Count; i++ )
         {
            BlockRec blk = GlobalVar.BlocksAvailable[ i ];

            // prefix must be non-empty; SystemLayout passes only "F" or "B".
            if ( !StackedSystemRoutines.CheckForExtender( blk.Blktype, prefix[ 0 ] ) )
               continue;

            if ( blk.Blktype.Substring( 0, 1 ) == prefix )
               if ( blk.Depth_M >= mindepth )
               {
                  originalIndex = i;
                  break;
               }
         }

         // The block depth is compared with the height of wall above the row. Example: Length 0.3
         // and designHt 1.2 give 0.25; with MinLh 0.6 the search runs. When designHt is 0, a
         // positive Length divides to infinity, the test fails, and the starting block is kept.
         if ( ( newRow.Length / designHt ) < GlobalVar.Preferences.MinLh ) // Is the height an issue?
         {
            // Walks forward from the starting block while types keep the prefix, stopping one
            // short of the list end so that the look-ahead below stays in range.
            for ( ; originalIndex < GlobalVar.BlocksAvailable.Count - 1; originalIndex++ )
            {
               WallBlocks wblk = GlobalVar.BlocksAvailable[ originalIndex ];

               if ( wblk.Blktype.Substring( 0, 1 ) != prefix )
                  break;

               // The inner search begins only at a block whose depth equals the row's current
               // Length, which for a single-block row is the depth of the block already in it.
               if ( wblk.Depth_M == Design.Section.WallStructures[ k ].WallRows[ k ].Length ) // We are searching within the stock depths for a long enough depth
               {
                  wblk = GlobalVar.BlocksAvailable[ originalIndex ];
                  if ( wblk.Blktype.Substring( 0, 1 ) != prefix )
                     break;

                  // A block at the current depth that is still too shallow for this height starts
                  // a step-up to deeper stock blocks of the same prefix.
                  if ( wblk.Depth_M / designHt < GlobalVar.Preferences.MinLh )
                  {
                     // Because the block height is small, we need the next stock block that is long enough
                     while ( wblk.Blktype.Substring( 0, 1 ) == prefix && wblk.Depth_M / designHt < GlobalVar.Preferences.MinLh )
                     {
                        // Stepping stops at the end of the list, so originalIndex + 1 is never
                        // read past the last element.
                        if ( !( originalIndex < GlobalVar.BlocksAvailable.Count - 1 ) )
                           break;

                        // Stepping also stops when the next block fails the extender check, which
                        // keeps the index inside the run of extender blocks. Example: F depths
                        // 0.3, 0.45 and 0.6 with designHt 1.0 and MinLh 0.5 step from 0.3 to 0.45
                        // to 0.6 and stop there.
                        if ( !StackedSystemRoutines.CheckForExtender( GlobalVar.BlocksAvailable[ originalIndex + 1 ].Blktype, prefix[ 0 ] ) )
                           break;

                        originalIndex++;
                        wblk = GlobalVar.BlocksAvailable[ originalIndex ];
                     }
                     // After one stepping pass the outer scan ends, and the index it stopped at is
                     // used whether or not that block met MinLh.
                     break;
                  }
               }

               // Guards the outer scan against running past the second-to-last block.
               if ( !( originalIndex < GlobalVar.BlocksAvailable.Count - 1 ) )
                  break;
            }
         }

         // adjust the row for this block value
         Design.Section.WallStructures[ k ].WallRows[ k ].Length -= Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Depth_M;
         // Length and Density_M are kept as running sums over the row's blocks, so the old block's
         // share is subtracted before it is removed and the new block's share is added after.
         Design.Section.WallStructures[ k ].WallRows[ k ].Density_M -= Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Density_M;
         Design.Section.WallStructures[ k ].WallRows[ k ].Blocks.Remove( Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ] );

         // The old block was the only one in the row, so the appended block becomes Blocks[0],
         // which the following lines read.
         Design.Section.WallStructures[ k ].WallRows[ k ].Blocks.Add( new WallBlocks( GlobalVar.BlocksAvailable[ originalIndex ] ) );
         Design.Section.WallStructures[ k ].WallRows[ k ].BlockName = GlobalVar.BlocksAvailable[ originalIndex ].BlockName;
         Design.Section.WallStructures[ k ].WallRows[ k ].Length += Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Depth_M;
         Design.Section.WallStructures[ k ].WallRows[ k ].Density_M += Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Density_M;
         // Restores the saved origin so that swapping depth does not move the row.
         Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].BlockOrigin = origin;
         // The row is refreshed from the new Blocks[0] through CopyBlock, and Granular_V is then
         // copied from the block separately.
         Design.Section.WallStructures[ k ].WallRows[ k ].CopyBlock( Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ] );
         Design.Section.WallStructures[ k ].WallRows[ k ].Granular_V = Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Granular_V;

         // The chosen index is the starting point from which NewCalcMethod steps to further
         // extender blocks when the design still fails.
         return originalIndex;
      }

      /// <summary>
      /// Reports whether the row elevation thisy lies between the base elevations of the two sides:
      /// some left base strictly above it together with some right base strictly below, or the
      /// reverse. Example: left bases 2.0, right bases 0 and thisy 1.0 give true. When every base
      /// equals thisy, or every base is below it, the result is false.
      /// </summary>
      private bool CheckHalfVisibleBase( double lefty2, double lefty, double righty, double righty2, double thisy )
      {
         bool foundL = lefty2 > thisy || lefty > thisy;
         bool missL = lefty2 < thisy || lefty < thisy;
         bool foundR = righty > thisy || righty2 > thisy;
         bool missR = righty2 < thisy || righty < thisy;

         // Because the comparisons are strict, a base exactly at thisy counts as neither found nor
         // missed.
         return ( foundL && missR ) || ( missL && foundR );
      }

      /// <summary>
      /// Maps a layer to the label-layer name that PlaceBlock matches against
      /// LabelOption.LayerName. End and Corner share the Cap name, and any other layer value
      /// returns given unchanged.
      /// </summary>
      private string GetLayerName( SRWLayer layer, string given )
      {
         string name = given;

         switch ( layer )
         {
            case SRWLayer.Cap:
               name = "_BlockCap";
               break;
            case SRWLayer.Top:
               name = "_BlockTop";
               break;
            case SRWLayer.Wall:
               name = "_BlockWall";
               break;
            case SRWLayer.Base:
               name = "_BlockBase";
               break;
            case SRWLayer.Half:
               name = "_BlockHalf";
               break;
            case SRWLayer.End:
               name = "_BlockCap";
               break;
            case SRWLayer.Corner:
               name = "_BlockCap";
               break;
         }

         return name;
      }

      /// <summary>
      /// Appends the code to the stack string. Then, when index points at an existing block,
      /// PlaceBlock chooses drawing and layer names from the block's label options, records a
      /// BlockLayout if a list is present, and calls the draw callback. index must be below
      /// BlocksAvailable.Count.
      /// </summary>
      private void PlaceBlock( ref VELNONORStackedCodeRecord pscr, string code, DrawVELNONORStackedBlock drawcallback, double xoff, double thisy, int index, SRWLayer layer )
      {
         // The code is appended before the index test. A tag of -1 therefore still leaves its code
         // in the string, for example ",FH" when Tags.FH0 is -1, but produces no layout.
         pscr.StackCode += "," + code;

         // set outside left/right based on global values
         BlockLabelType outsideLeft = BlockLabelType.Normal;
         // These defaults are replaced below only when a block exists at index.
         BlockLabelType outsideRight = BlockLabelType.Normal;

         if ( index >= 0 )
         {
            BlockRec blk = GlobalVar.BlocksAvailable[ index ];

            if ( blk != null )
            {
               PointD p = new PointD( (float) ( pscr.LeftX + xoff ), (float) thisy );
               string dname = blk.DrawingName;
               string lname = blk.LayerName;
               BlockLabelType lblType = BlockLabelType.Normal;
               string laylblname = GetLayerName( layer, lname );
               // SwapCorners exchanges which end-cap label counts as the outside right and outside
               // left. Without the swap, outsideRight is LeftEndCap and outsideLeft is
               // RightEndCap.
               outsideRight = GlobalVar.SwapCorners ? BlockLabelType.RightEndCap : BlockLabelType.LeftEndCap;
               outsideLeft = GlobalVar.SwapCorners ? BlockLabelType.LeftEndCap : BlockLabelType.RightEndCap;

               // The loop stops at the first option that matches any test. Precedence therefore
               // follows the order of the option list first, and then, within each option, the
               // order inside-left, inside-right, outside-left, outside-right, layer match.
               foreach ( LabelOption opt in blk.LabelOptions )
               {
                  if ( pscr.InsideCornerLeft && opt.LabelType == BlockLabelType.InsideCornerLeft )
                  {
                     dname = opt.DrawingName;
                     lname = opt.LayerName;
                     lblType = opt.LabelType;
                     break;
                  }

                  if ( pscr.InsideCornerRight && opt.LabelType == BlockLabelType.InsideCornerRight )
                  {
                     dname = opt.DrawingName;
                     lname = opt.LayerName;
                     lblType = opt.LabelType;
                     break;
                  }

                  // RightEndCap is accepted here whatever SwapCorners says, so with the swap both
                  // end-cap labels match an outside-left corner. The recorded label type becomes
                  // Special rather than the option's own type.
                  if ( pscr.OutsideCornerLeft && ( opt.LabelType == outsideLeft || opt.LabelType == BlockLabelType.RightEndCap ) )
                  {
                     dname = opt.DrawingName;
                     lname = opt.LayerName;
                     lblType = BlockLabelType.Special;
                     break;
                  }

                  if ( pscr.OutsideCornerRight && ( opt.LabelType == outsideRight || opt.LabelType == BlockLabelType.LeftEndCap ) )
                  {
                     dname = opt.DrawingName;
                     lname = opt.LayerName;
                     lblType = BlockLabelType.Special;
                     break;
                  }

                  // A layer match applies only when the block's own layer name differs from the
                  // mapped label name; lblType stays Normal in that case.
                  if ( lname != laylblname && laylblname == opt.LayerName )
                  {
                     dname = opt.DrawingName;
                     lname = opt.LayerName;
                     break;
                  }
               }

               // Layouts are collected only when the caller supplies a list; SectionStackCode and
               // CreateLayoutBlocks leave BlockLayouts null, so they build only the string.
               if ( pscr.BlockLayouts != null )
               {
                  BlockLayout bl = new BlockLayout( blk.Blktype, dname, lname, p, lblType, code );
                  bl.ColumnIndex = pscr.Index;
                  bl.BlockIndex = index;
                  bl.StackCode = code;
                  pscr.BlockLayouts.Add( bl );
               }

               // Every call in this class passes a null callback, so nothing is drawn from here;
               // the null-conditional call avoids an exception in that case.
               drawcallback?.Invoke( p, 0, dname, lname, 0.09F, 0 );
            }
         }
      }

      /// <summary>
      /// Both "CHr" and "CHl" place the CH0 half-cap block and differ only in the code written.
      /// When CH0 is missing, the C0D block is used and "C0D" is written. When neither exists, or
      /// the code is anything else, nothing is appended at all.
      /// </summary>
      public void PlaceLeftRightCap( ref VELNONORStackedCodeRecord pscr, string code, double xoff, double thisy )
      {
         if ( code == "CHr" )
         {
            if ( VELNONORStackedRoutines.Tags.CH0 >= 0 )
               PlaceBlock( ref pscr, "CHr", null, xoff, thisy, VELNONORStackedRoutines.Tags.CH0, SRWLayer.Cap );
            else if ( VELNONORStackedRoutines.Tags.C0D >= 0 ) // If there is no half cap width, then check for corner
               PlaceBlock( ref pscr, "C0D", null, xoff, thisy, VELNONORStackedRoutines.Tags.C0D, SRWLayer.Cap );
         }

         if ( code == "CHl" )
         {
            if ( VELNONORStackedRoutines.Tags.CH0 >= 0 )
               PlaceBlock( ref pscr, "CHl", null, xoff, thisy, VELNONORStackedRoutines.Tags.CH0, SRWLayer.Cap );
            else if ( VELNONORStackedRoutines.Tags.C0D >= 0 ) // If there is no half cap width, then check for corner
               PlaceBlock( ref pscr, "C0D", null, xoff, thisy, VELNONORStackedRoutines.Tags.C0D, SRWLayer.Cap );
         }
      }

      // Create a block wall layout using a stack code
      public void CreateStackCode( ref VELNONORStackedCodeRecord pscr, bool analysis )
      {
         // drawcallback is never assigned, so PlaceBlock here only appends codes and, when
         // pscr.BlockLayouts is set, records layouts.
         DrawVELNONORStackedBlock drawcallback = null;
         // In analysis mode a joint row is written as "F", otherwise as "-". Only the "-" form can
         // trigger the SHeight correction at the end of the method.
         string blks = analysis ? "F" : "-";

         double halfw = pscr.BlockWidth / 2.0;
         double wallh = pscr.BlockHeight;
         double halfh = pscr.BlockHeight / 2.0;
         double capheight = pscr.CapBlockHeight;
         double topheight = pscr.TopBlockHeight;
         double thisy = 0;
         double maxh;
         double ytop;
         double leftTop;
         double rightTop;
         double tcheck = 0;
         bool sp = pscr.Spacer;
         // Stays true until the existing-structure loop meets its first joint row or a row where
         // CheckHalfVisibleBase holds, and it is never set back. While it is true, middle columns
         // place base or top blocks instead of the normal row choice.
         bool base_inv = true;
         bool dofulltop = false;
         bool atcaplft = false;
         bool atcaprte = false;
         // True only for the first row processed, which is where a BH base block replaces FH when
         // the BH0 tag exists.
         bool dolft = true;

         bool dowholewall;
         bool dohalftop;

         // This is true if a cap is needed as the maximum item
         bool tcap = ( pscr.TopOption == VELNONORStackedTopOptionType.TopCap );

         // Need to calculate correct base height
         if ( pscr.First )
         {
            // For the first column, the bottom starts at MinBase plus the vertical offset.
            pscr.Bottom = pscr.MinBase + pscr.VerticalOffset;

            // The two loops move Bottom by whole block heights to the highest such value not above
            // MinBase. Example: MinBase 0, offset 0.25 and BlockHeight 0.5 end at -0.25, while an
            // offset of 0.5 ends at 0. BlockHeight must be positive for these loops to finish.
            while ( pscr.Bottom < pscr.MinBase )
               pscr.Bottom += pscr.BlockHeight;

            while ( pscr.Bottom > pscr.MinBase )
               pscr.Bottom -= pscr.BlockHeight;

            thisy = pscr.Bottom;
            pscr.LeftSHeight = pscr.LeftYTop - thisy;
            pscr.RightSHeight = pscr.RightYTop - thisy;

            // The column is filled while the row's bottom is at or below the highest of the three
            // top elevations.
            maxh = Math.Max( Math.Max( pscr.LeftYTop, pscr.RightYTop ), pscr.CenterYTop );
            ytop = thisy;
            pscr.PrevY = ytop;
            pscr.TopStackY = ytop;
            pscr.BottomStackY = ytop;
            // The column stores the opposite of its starting phase; the next column reads it in
            // the parity test below to decide its own starting phase.
            pscr.Spacer = !sp;
            // The stack string begins with the bottom elevation formatted to two decimals, and
            // each row then appends ",code".
            pscr.StackCode = ytop.ToString( "F2" );
            pscr.DesignHeight = pscr.CenterYTop - thisy;
            while ( ytop <= maxh )
            {
               // A joint row writes the joint code, adds one block height to both running heights,
               // and records a placeholder "-" layout.
               if ( sp )
               {
                  pscr.StackCode += "," + blks;
                  pscr.TopStackY += wallh;
                  pscr.SHeight += wallh;
                  sp = false;

                  BlockLayout toplay1 = new BlockLayout( "-", "", "", null, BlockLabelType.Normal, blks );

                  toplay1.ColumnIndex = pscr.Index;
                  toplay1.StackCode = "-";

                  pscr.BlockLayouts?.Add( toplay1 );
               }
               else
               {
                  // half block offset when there is an outside corner on the left
                  double hoff = pscr.OutsideCornerLeft ? ( pscr.BlockWidth / 2.0 ) : 0;

                  // With a cap, a half cap is placed once both side tops fall below this row plus
                  // the cap height; that placement adds nothing to TopStackY or SHeight, and the
                  // loop goes on.
                  if ( tcap )
                  {
                     if ( pscr.LeftYTop < ytop + capheight && pscr.RightYTop < ytop + capheight )
                        PlaceLeftRightCap( ref pscr, "CHr", hoff, ytop );
                     else
                     {
                        // The first row uses the BH base block when the BH0 tag exists; every
                        // other row, or a missing BH0, uses the FH wall block.
                        if ( dolft && VELNONORStackedRoutines.Tags.BH0 >= 0 )
                           PlaceBlock( ref pscr, "BH", drawcallback, hoff, ytop, VELNONORStackedRoutines.Tags.BH0, SRWLayer.Base );
                        else
                           PlaceBlock( ref pscr, "FH", drawcallback, hoff, ytop, VELNONORStackedRoutines.Tags.FH0, SRWLayer.Wall );

                        pscr.TopStackY += wallh;
                        pscr.SHeight += wallh;
                     }
                  }
                  else
                  {
                     // A half top fits when both side tops are below mid-row; placing it ends the
                     // column without adding height.
                     if ( pscr.TopHalf && ( ( pscr.LeftYTop < ( ytop + halfh ) && pscr.RightYTop < ( ytop + halfh ) ) ) )
                     {
                        PlaceBlock( ref pscr, "TH1", drawcallback, hoff, ytop, VELNONORStackedRoutines.Tags.THH, SRWLayer.Top );
                        break;
                     }
                     else if ( pscr.TopFull && ( ( pscr.LeftYTop < ( ytop + wallh ) && pscr.RightYTop < ( ytop + wallh ) ) ) )
                     {
                        PlaceBlock( ref pscr, "TH2", drawcallback, hoff, ytop, VELNONORStackedRoutines.Tags.TH0, SRWLayer.Top );
                        break;
                     }
                     else
                     {
                        if ( dolft && VELNONORStackedRoutines.Tags.BH0 >= 0 )
                           PlaceBlock( ref pscr, "BH", drawcallback, hoff, ytop, VELNONORStackedRoutines.Tags.BH0, SRWLayer.Base );
                        else
                           PlaceBlock( ref pscr, "FH", drawcallback, hoff, ytop, VELNONORStackedRoutines.Tags.FH0, SRWLayer.Wall );

                        pscr.TopStackY += wallh;
                        pscr.SHeight += wallh;
                     }
                  }

                  // A block row is always followed by a joint row.
                  sp = true;
               }

               ytop += pscr.BlockHeight;
               dolft = false;
            }
         }
         else
         {
            // -------------------------- Existing Structure -----------------------

            // if the bottom elevation is not a multiple of the block height above the base, adjust it
            double leftBase = pscr.Bottom;

            // leftBase becomes the highest level not above RightYBase2 that is a whole number of
            // block heights from Bottom.
            while ( leftBase < pscr.RightYBase2 )
               leftBase += pscr.BlockHeight;

            while ( leftBase > pscr.RightYBase2 )
               leftBase -= pscr.BlockHeight;

            // When that level is not Bottom itself, Bottom is snapped toward MinBase instead, and
            // ElevationIndex counts the net block steps. Example: Bottom 0, RightYBase2 1.2,
            // BlockHeight 0.5 and MinBase 0.6 give leftBase 1.0, and then Bottom goes 0.5, 1.0,
            // 0.5 for a net ElevationIndex change of +1.
            if ( leftBase != pscr.Bottom )
            {
               while ( pscr.Bottom < pscr.MinBase )
               {
                  pscr.Bottom += pscr.BlockHeight;
                  pscr.ElevationIndex++;
               }

               while ( pscr.Bottom > pscr.MinBase )
               {
                  pscr.Bottom -= pscr.BlockHeight;
                  pscr.ElevationIndex--;
               }
            }

            thisy = pscr.Bottom;
            pscr.LeftSHeight = pscr.LeftYTop - thisy;
            pscr.RightSHeight = pscr.RightYTop - thisy;

            // With a cap, the second top elevations on each side also count toward the column's
            // maximum height.
            if ( pscr.TopOption == VELNONORStackedTopOptionType.TopCap )
            {
               leftTop = Math.Max( pscr.LeftYTop, pscr.LeftYTop2 );
               rightTop = Math.Max( pscr.RightYTop, pscr.RightYTop2 );
            }
            else
            {
               leftTop = pscr.LeftYTop;
               rightTop = pscr.RightYTop;
            }

            maxh = Math.Max( Math.Max( leftTop, rightTop ), pscr.CenterYTop );

            // The number of block heights between the previous column's start and this one decides
            // the starting phase. Example: PrevY 1.0, thisy 0.5 and BlockHeight 0.5 give test 1,
            // which is odd, so sp takes the previous column's starting phase; an even difference
            // takes its opposite, so columns starting at the same level alternate.
            double diff = pscr.PrevY - thisy;
            int test = (int) Math.Round( diff / pscr.BlockHeight );

            // Math.Abs is needed because C# gives a negative remainder for a negative difference,
            // such as -1 % 2 = -1.
            if ( Math.Abs( test % 2 ) == 1 )
               sp = !pscr.Spacer;
            else
               sp = pscr.Spacer;

            // start
            ytop = thisy;
            pscr.PrevY = ytop;
            pscr.TopStackY = ytop;
            pscr.BottomStackY = ytop;
            pscr.Spacer = !sp;
            pscr.StackCode = ytop.ToString( "F2" );
            pscr.DesignHeight = pscr.CenterYTop - thisy;

            // -------------------------- Existing Structure -----------------------
            dolft = true;
            while ( ytop <= maxh )
            {
               // Once the row sits between the two sides' bases, base placement ends for the rest
               // of the column.
               if ( CheckHalfVisibleBase( pscr.LeftYBase2, pscr.LeftYBase, pscr.RightYBase, pscr.RightYBase2, ytop ) )
                  base_inv = false;

               // These flags are worked out again for every row.
               dowholewall = false;
               dohalftop = false;
               dofulltop = false;

               if ( pscr.TopOption == VELNONORStackedTopOptionType.TopCap )
               {
                  // The cap fits on this row when every relevant top is at or below the row bottom
                  // plus the cap height.
                  double wall = ytop + capheight;

                  // just a cap
                  dowholewall = pscr.LeftYTop <= wall && pscr.CenterYTop <= wall && pscr.RightYTop <= wall;

                  // if an outside corner then also check for the presence of cap near the corner or no top wall height after
                  if ( pscr.OutsideCornerLeft )
                     dowholewall = dowholewall && pscr.RightYTop2 <= wall;

                  if ( pscr.OutsideCornerRight )
                     dowholewall = dowholewall && pscr.LeftYTop2 <= wall;
               }
               else
               {
                  // just label height
                  tcheck = ytop + wallh;
                  // tcheck keeps its last value on cap rows, where it is not recomputed; it is
                  // read below only when the top option is not a cap.
                  double testv = ytop + halfh; // mid block is the right height for lower left and upper right
                  // A half top needs both sides below mid-row, while a full top needs only one
                  // side below the top of the row.
                  dohalftop = pscr.TopHalf && ( ( testv > pscr.LeftYTop && testv > pscr.RightYTop ) );
                  dofulltop = pscr.TopFull && ( ( tcheck > pscr.LeftYTop || tcheck > pscr.RightYTop ) ); // full block is the right height

                  // check for only the center point being high
                  if ( dofulltop && pscr.CenterYTop >= tcheck )
                     dofulltop = false;
               }

               // left side first
               if ( sp )
               // if this is a joint row
               {
                  // Besides adding height, a joint row clears base_inv and dolft, so base blocks
                  // stop after the first joint row.
                  pscr.StackCode += "," + blks;
                  pscr.TopStackY += wallh;
                  pscr.SHeight += wallh;
                  sp = false; // next row is a block row
                  base_inv = false;
                  dolft = false;

                  BlockLayout toplay1 = new BlockLayout( "-", "", "", null, BlockLabelType.Normal, blks );

                  toplay1.ColumnIndex = pscr.Index;
                  pscr.BlockLayouts?.Add( toplay1 );
               }
               else
               {
                  // this left and right
                  if ( pscr.Last )
                  // this is the last column
                  {
                     // The last column repeats the first column's rules at x offset 0 and writes
                     // "CHl" for its cap.
                     if ( pscr.TopOption == VELNONORStackedTopOptionType.TopCap )
                     {
                        if ( pscr.LeftYTop < ytop + capheight && pscr.RightYTop < ytop + capheight )
                           PlaceLeftRightCap( ref pscr, "CHl", 0, ytop );
                        else
                        {
                           if ( dolft && VELNONORStackedRoutines.Tags.BH0 >= 0 )
                              PlaceBlock( ref pscr, "BH", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.BH0, SRWLayer.Base );
                           else
                              PlaceBlock( ref pscr, "FH", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.FH0, SRWLayer.Wall );

                           pscr.TopStackY += wallh;
                           pscr.SHeight += wallh;
                        }
                     }
                     else
                     {
                        if ( pscr.TopHalf && ( ( pscr.LeftYTop < ( ytop + halfh ) && pscr.RightYTop < ( ytop + halfh ) ) ) )
                        {
                           PlaceBlock( ref pscr, "TH1", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.THH, SRWLayer.Top );
                           break;
                        }
                        else if ( pscr.TopFull && ( ( pscr.LeftYTop < ( ytop + wallh ) && pscr.RightYTop < ( ytop + wallh ) ) ) )
                        {
                           PlaceBlock( ref pscr, "TH2", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.TH0, SRWLayer.Top );
                           break;
                        }
                        else
                        {
                           if ( dolft && VELNONORStackedRoutines.Tags.BH0 >= 0 )
                              PlaceBlock( ref pscr, "BH", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.BH0, SRWLayer.Base );
                           else
                              PlaceBlock( ref pscr, "FH", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.FH0, SRWLayer.Wall );

                           pscr.TopStackY += wallh;
                           pscr.SHeight += wallh;
                        }
                     }

                     dolft = false;
                  }
                  else
                  // middle columns
                  {
                     // While bases are still being placed: without a cap, once tcheck passes the
                     // column maximum, a T2 top is placed that adds only to TopStackY and does not
                     // end the loop. Otherwise a B base is placed, or F when the B00 tag is
                     // missing.
                     if ( base_inv )
                     {
                        if ( pscr.TopOption != VELNONORStackedTopOptionType.TopCap && tcheck > maxh )
                        {
                           PlaceBlock( ref pscr, "T2", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.T00, SRWLayer.Top );
                           pscr.TopStackY += wallh;
                        }
                        else
                        {
                           if ( VELNONORStackedRoutines.Tags.B00 >= 0 )
                              PlaceBlock( ref pscr, "B", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.B00, SRWLayer.Base );
                           else
                              PlaceBlock( ref pscr, "F", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.F00, SRWLayer.Base );

                           pscr.TopStackY += wallh;
                           pscr.SHeight += wallh;
                        }
                     }
                     else if ( dowholewall )
                     {
                        // The cap fits, so the column stops here; the closing cap logic below
                        // places it.
                        break;
                     }
                     else if ( dohalftop )
                     {
                        // The half top and full top each end the column after they are placed.
                        PlaceBlock( ref pscr, "T1", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.T0H, SRWLayer.Top );
                        break;
                     }
                     else if ( dofulltop )
                     {
                        PlaceBlock( ref pscr, "T2", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.T00, SRWLayer.Top );
                        break;
                     }
                     else
                     {
                        // An ordinary middle-column row gets a full F wall block.
                        PlaceBlock( ref pscr, "F", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.F00, SRWLayer.Wall );
                        pscr.TopStackY += wallh;
                        pscr.SHeight += wallh;
                     }
                  }

                  sp = true; // next row is a joint row
               }

               // ytop advances only when the loop does not break, so after a top-block break it
               // still holds that row's bottom.
               ytop += pscr.BlockHeight; // next row's height
            }
         }

         // Both SectionStackCode and CreateLayoutBlocks pass analysis true, so with a cap they
         // always end with a C00 block at ytop, or C0D when C00 is missing.
         if ( analysis && pscr.TopOption == VELNONORStackedTopOptionType.TopCap )
         {
            // None of the remaining blocks were high enough, so place a corner/cap block
            if ( VELNONORStackedRoutines.Tags.C00 >= 0 )
               PlaceBlock( ref pscr, "C00", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.C00, SRWLayer.Cap );
            else if ( VELNONORStackedRoutines.Tags.C0D >= 0 ) // If there is no normal cap width, then check for corner
               PlaceBlock( ref pscr, "C0D", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.C0D, SRWLayer.Cap );
         }
         else if ( !sp && pscr.TopOption == VELNONORStackedTopOptionType.TopCap )
         {
            // The cap sits on the last row, one block height below ytop. Example: ytop 3.0, wallh
            // 0.5 and a 0.3 cap give caph 2.8.
            double caph = ytop - wallh + capheight;

            // if the top elevation is in the cap, then see if the corners need to be set
            bool cheklft2 = pscr.LeftYTop2 >= caph;
            bool cheklft = pscr.LeftYTop >= caph;
            bool cheklctr = pscr.CenterYTop >= caph;
            bool chekrte = pscr.RightYTop >= caph;
            bool chekrte2 = pscr.RightYTop2 >= caph;

            // If nothing to the right or left goes into the cap height, no cap needed
            if ( !cheklft2 && !cheklft && !cheklctr && !chekrte && !chekrte2 )
               tcap = false;

            // When no top reaches the cap level, no cap is placed.
            if ( tcap )
            {
               // A left-only cap needs a left top at the cap level, a center top no higher than
               // it, and neither right top reaching it; the right-only case is the mirror image.
               atcaplft = ( cheklft || cheklft2 ) && pscr.CenterYTop <= caph && !chekrte && !chekrte2;
               atcaprte = !cheklft && !cheklft2 && pscr.CenterYTop <= caph && ( chekrte || chekrte2 );

               // First and last columns always take the left half cap. A right-only cap is shifted
               // by half a block width, and any other mix gets a full C00 cap, or C0D when C00 is
               // missing.
               if ( ( pscr.First || pscr.Last ) || atcaplft )
                  PlaceLeftRightCap( ref pscr, "CHl", 0, ytop );
               else if ( atcaprte )
                  PlaceLeftRightCap( ref pscr, "CHr", pscr.BlockWidth / 2.0, ytop );
               else
               {
                  if ( VELNONORStackedRoutines.Tags.C00 >= 0 )
                     PlaceBlock( ref pscr, "C00", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.C00, SRWLayer.Cap );
                  else if ( VELNONORStackedRoutines.Tags.C0D >= 0 ) // If there is no normal cap width, then check for corner
                     PlaceBlock( ref pscr, "C0D", drawcallback, 0, ytop, VELNONORStackedRoutines.Tags.C0D, SRWLayer.Cap );
               }
            }
         }

         // A trailing joint row adds no wall, so its height is taken back out of SHeight.
         if ( pscr.StackCode.EndsWith( "-" ) )
            pscr.SHeight -= pscr.BlockHeight;
      }

      /// <summary>
      /// Scans the available blocks in list order. The first C00 or C0D found sets the cap height,
      /// selects TopCap, clears both top flags, and stops, so T00 or T0H blocks seen earlier do not
      /// survive. When there is no cap block, topoption keeps the caller's value and only the flags
      /// change.
      /// </summary>
      public void SetTopOption( ref VELNONORStackedTopOptionType topoption, ref double capheight, ref bool topfull, ref bool tophalf )
      {
         foreach ( WallBlocks blk in GlobalVar.BlocksAvailable )
         {
            if ( blk.Blktype == "C00" || blk.Blktype == "C0D" )
            {
               capheight = Util.ConvertUnits_ft_in( blk.Height_M );
               topoption = VELNONORStackedTopOptionType.TopCap;
               topfull = false;
               tophalf = false;
               break;
            }
            else if ( blk.Blktype == "T00" )
               topfull = true;
            else if ( blk.Blktype == "T0H" )
               tophalf = true;
         }
      }

      /// <summary>
      /// Returns the analysis stack code for one column whose three tops all equal designht and
      /// whose bases are all 0.
      /// </summary>
      public override string SectionStackCode( double designht )
      {
         VELNONORStackedCodeRecord pscr = new VELNONORStackedCodeRecord();
         double blockHeight = Util.ConvertUnits_ft_in( GlobalVar.FaceBlockHeight );
         double wallW = Util.ConvertUnits_ft_in( GlobalVar.FaceBlockWidth );

         pscr.Inches = GlobalVar.Preferences.DrawingUnitsUS == 0 && Util.EngUnits ? true : false;
         pscr.Millimeters = GlobalVar.Preferences.DrawingUnitsSI == 0 && !Util.EngUnits ? true : false;
         pscr.BlockHeight = blockHeight;
         pscr.BlockWidth = wallW;
         pscr.VerticalOffset = 0;
         pscr.TopOption = VELNONORStackedTopOptionType.TopBlock2412;
         pscr.CapBlockHeight = 0;
         pscr.TopFull = false;
         pscr.TopHalf = false;
         SetTopOption( ref pscr.TopOption, ref pscr.CapBlockHeight, ref pscr.TopFull, ref pscr.TopHalf );
         // Reading BlocksAvailable[0] requires a non-empty block list.
         pscr.TopBlockOffset = Util.ConvertUnits_ft_in( GlobalVar.BlocksAvailable[ 0 ].Height_M - GlobalVar.BlocksAvailable[ 0 ].TopExpose );
         pscr.TopBlockHeight = Util.ft_mt( GlobalVar.BlocksAvailable[ 0 ].Height_M );
         pscr.Spacer = true;
         pscr.Bottom = 0;
         pscr.PrevY = 0;
         pscr.SHeight = 0;
         pscr.DesignHeight = 0;
         pscr.LeftSHeight = 0;
         pscr.RightSHeight = 0;
         pscr.First = false;
         pscr.Last = false;
         pscr.Column = false;
         pscr.StackCode = "";
         pscr.TopStackY = 0;
         pscr.BottomStackY = 0;
         pscr.LeftX = 0;
         pscr.RightX = wallW;
         // All top elevations equal the design height, which gives a flat-topped column.
         pscr.LeftYTop = designht;
         pscr.RightYTop = pscr.LeftYTop;
         pscr.CenterYTop = pscr.LeftYTop;
         pscr.LeftYTop2 = pscr.LeftYTop;
         pscr.RightYTop2 = pscr.LeftYTop;
         pscr.LeftYTop3 = pscr.LeftYTop;
         pscr.RightYTop3 = pscr.LeftYTop;
         pscr.LeftYBase = 0;
         pscr.RightYBase = 0;
         pscr.LeftYBase2 = 0;
         pscr.RightYBase2 = 0;
         pscr.MinBase = 0;
         pscr.InsideCornerLeft = false;
         pscr.InsideCornerRight = false;
         pscr.OutsideCornerLeft = false;
         pscr.OutsideCornerRight = false;
         pscr.NextOutsideCornerLeft = false;
         pscr.PrevOutsideCornerRight = false;
         pscr.DesignHeight = 0;
         pscr.Index = 0;
         // A null layout list means CreateStackCode builds only the string.
         pscr.BlockLayouts = null;
         pscr.ElevationIndex = 0;

         // First and Last are both false, so CreateStackCode takes its existing-structure branch.
         // With PrevY and all bases at 0, the first row is a joint row, written as "F" in analysis
         // mode.
         CreateStackCode( ref pscr, true );

         return pscr.StackCode;
      }

      /// <summary>
      /// Builds the same single-column analysis code as SectionStackCode, using the wall height
      /// less the cap offset as the top. It stores the result on the section's design and writes it
      /// to the stack-code file.
      /// </summary>
      public override void CreateLayoutBlocks( Section section, double textHt, bool drawAll )
      {
         VELNONORStackedCodeRecord pscr = new VELNONORStackedCodeRecord();
         double blockHeight = Util.ConvertUnits_ft_in( GlobalVar.FaceBlockHeight );
         double wallW = Util.ConvertUnits_ft_in( GlobalVar.FaceBlockWidth );

         pscr.Inches = GlobalVar.Preferences.DrawingUnitsUS == 0 && Util.EngUnits ? true : false;
         pscr.Millimeters = GlobalVar.Preferences.DrawingUnitsSI == 0 && !Util.EngUnits ? true : false;
         pscr.BlockHeight = blockHeight;
         pscr.BlockWidth = wallW;
         pscr.VerticalOffset = 0;
         pscr.TopOption = VELNONORStackedTopOptionType.TopBlock2412;
         pscr.CapBlockHeight = 0;
         pscr.TopFull = false;
         pscr.TopHalf = false;
         SetTopOption( ref pscr.TopOption, ref pscr.CapBlockHeight, ref pscr.TopFull, ref pscr.TopHalf );
         pscr.TopBlockOffset = Util.ConvertUnits_ft_in( GlobalVar.BlocksAvailable[ 0 ].Height_M - GlobalVar.BlocksAvailable[ 0 ].TopExpose );
         pscr.TopBlockHeight = Util.ft_mt( GlobalVar.BlocksAvailable[ 0 ].Height_M );
         pscr.Spacer = true;
         pscr.Bottom = 0;
         pscr.PrevY = 0;
         pscr.SHeight = 0;
         pscr.DesignHeight = 0;
         pscr.LeftSHeight = 0;
         pscr.RightSHeight = 0;
         pscr.First = false;
         pscr.Last = false;
         pscr.Column = false;
         pscr.StackCode = "";
         pscr.TopStackY = 0;
         pscr.BottomStackY = 0;
         pscr.LeftX = 0;
         pscr.RightX = wallW;
         double offset = Util.ConvertUnits_ft_in( section.WallStructure.Geometry.CapOffset );

         // Example: Ht 3.0 and CapOffset 0.1, after conversion, give tops of 2.9.
         pscr.LeftYTop = Util.ConvertUnits_ft_in( section.WallStructure.Geometry.Ht ) - offset;
         pscr.RightYTop = pscr.LeftYTop;
         pscr.CenterYTop = pscr.LeftYTop;
         pscr.LeftYTop2 = pscr.LeftYTop;
         pscr.RightYTop2 = pscr.LeftYTop;
         pscr.LeftYTop3 = pscr.LeftYTop;
         pscr.RightYTop3 = pscr.LeftYTop;
         pscr.LeftYBase = 0;
         pscr.RightYBase = 0;
         pscr.LeftYBase2 = 0;
         pscr.RightYBase2 = 0;
         pscr.MinBase = 0;
         pscr.InsideCornerLeft = false;
         pscr.InsideCornerRight = false;
         pscr.OutsideCornerLeft = false;
         pscr.OutsideCornerRight = false;
         pscr.NextOutsideCornerLeft = false;
         pscr.PrevOutsideCornerRight = false;
         pscr.DesignHeight = 0;
         pscr.Index = 0;
         pscr.BlockLayouts = null;
         pscr.ElevationIndex = 0;

         CreateStackCode( ref pscr, true );
         // The code is stored through the section's own block system design, not through this
         // instance's Design.
         section.BlockSystem.Design.Section.BlockStackCode = pscr.StackCode;
         PrintStackCode( pscr );
      }

      private void PrintStackCode( VELNONORStackedCodeRecord pscr )
      {
         // The StreamWriter(string) constructor creates or overwrites the file, so each call
         // leaves only a header line and the latest code.
         StreamWriter sw = new StreamWriter( GlobalVar.DefaultPath + @"\StackCodes.txt" );
         sw.WriteLine( "Stack Codes" );
         sw.WriteLine( pscr.StackCode );
         sw.Flush();
         sw.Close();
      }

      /// <summary>
      /// Replaces a trailing oldcode with newcode, or else appends newcode after a comma. Example:
      /// ("F,F", "F", "T00") gives "F,T00", and ("", "F", "C0D") gives "C0D".
      /// </summary>
      private string ReplaceCode( string sc, string oldcode, string newcode )
      {
         int oldlen = oldcode.Length;

         if ( sc.EndsWith( oldcode ) )
            return sc.Remove( sc.Length - oldlen, oldlen ) + newcode;

         return sc == "" ? newcode : sc + "," + newcode;
      }

      private double GetBlockHeight( int tag )
      {
         // Returns -1 for a missing block tag; SingleColumnStackCode keeps that -1 in its height
         // comparisons.
         return tag >= 0 ? Util.ConvertUnits_ft_in( GlobalVar.BlocksAvailable[ tag ].Height_M ) : -1;
      }

      /// <summary>
      /// Builds a comma-separated code with no elevation prefix: as many whole F rows as fit, then
      /// a cap or top code chosen from the blocks present. It also publishes the chosen top option
      /// in VELNONORStackedRoutines.TopOption, which SystemLayout reads when matching top codes.
      /// </summary>
      private string SingleColumnStackCode( double height )
      {
         string stack = "";
         double blockHeight = Util.ConvertUnits_ft_in( GlobalVar.FaceBlockHeight );
         double wallW = Util.ConvertUnits_ft_in( GlobalVar.FaceBlockWidth );
         double h0 = 0, h0H = 0, th = 0, thH = 0;
         VELNONORStackedTopOptionType topoption = VELNONORStackedTopOptionType.None;

         // With either cap block present, h0 holds the C00 height and h0H the C0D height, each -1
         // when that block is missing.
         if ( VELNONORStackedRoutines.Tags.C00 >= 0 || VELNONORStackedRoutines.Tags.C0D >= 0 )
         {
            topoption = VELNONORStackedTopOptionType.TopCap;
            h0 = GetBlockHeight( VELNONORStackedRoutines.Tags.C00 );
            h0H = GetBlockHeight( VELNONORStackedRoutines.Tags.C0D );
         }
         else if ( VELNONORStackedRoutines.Tags.T00 >= 0 )
         {
            // With a T00 block, the option is Half when the F0H tag exists and Full otherwise.
            topoption = VELNONORStackedRoutines.Tags.F0H >= 0 ? VELNONORStackedTopOptionType.Half : VELNONORStackedTopOptionType.Full;
            th = GetBlockHeight( VELNONORStackedRoutines.Tags.T00 );
            thH = GetBlockHeight( VELNONORStackedRoutines.Tags.T0H );
         }

         VELNONORStackedRoutines.TopOption = topoption;

         // Example: height 2.3 and blockHeight 0.5 give 4 F rows, cheight 2.0 and a 0.3 remainder.
         // A height below one block gives no F rows.
         int nblk = (int) Math.Truncate( height / blockHeight );
         double cheight = 0;

         for ( int i = 0; i < nblk; i++ )
         {
            stack += stack == "" ? "F" : ",F";
            cheight += blockHeight;
         }

         // With both caps, a remainder taller than C0D gets C0D and otherwise C00. Example: a 0.3
         // remainder with a 0.2 C0D gives "F,F,F,F,C0D".
         if ( VELNONORStackedRoutines.Tags.C00 >= 0 && VELNONORStackedRoutines.Tags.C0D >= 0 )
         {
            if ( height - cheight > h0H )
               stack += stack == "" ? "C0D" : ",C0D";
            else
               stack += stack == "" ? "C00" : ",C00";
         }
         else if ( VELNONORStackedRoutines.Tags.C00 >= 0 && VELNONORStackedRoutines.Tags.C0D < 0 )
         {
            // With only C00, a remainder taller than the cap first gets one more F row and then
            // the cap.
            if ( height - cheight > h0 )
            {
               stack += stack == "" ? "F" : ",F";
               stack += stack == "" ? "C00" : ",C00";
               cheight += blockHeight;
            }
            else
               stack += stack == "" ? "C00" : ",C00";
         }
         else if ( VELNONORStackedRoutines.Tags.C00 < 0 && VELNONORStackedRoutines.Tags.C0D >= 0 )
         {
            // With only C0D, a height equal to whole rows according to Routines.EQ turns the last
            // F into C0D; otherwise C0D is appended.
            if ( Routines.Routines.EQ( height, nblk * blockHeight ) )
               stack = ReplaceCode( stack, "F", "C0D" );
            else
               stack += stack == "" ? "C0D" : ",C0D";
         }
         else if ( VELNONORStackedRoutines.Tags.T00 >= 0 )
         {
            // With top blocks, an exact whole-row height turns the last F into T00 in every case.
            // Otherwise T00 is appended when the remainder exceeds the T0H height or there is no
            // T0H, and T0H is appended when the remainder is smaller.
            if ( VELNONORStackedRoutines.Tags.T0H >= 0 )
            {
               if ( height - cheight > thH )
               {
                  if ( Routines.Routines.EQ( height, nblk * blockHeight ) )
                     stack = ReplaceCode( stack, "F", "T00" );
                  else
                     stack += stack == "" ? "T00" : ",T00";
               }
               else
               {
                  if ( Routines.Routines.EQ( height, nblk * blockHeight ) )
                     stack = ReplaceCode( stack, "F", "T00" );
                  else
                     stack += stack == "" ? "T0H" : ",T0H";
               }
            }
            else
            {
               if ( Routines.Routines.EQ( height, nblk * blockHeight ) )
                  stack = ReplaceCode( stack, "F", "T00" );
               else
                  stack += stack == "" ? "T00" : ",T00";
            }
         }
         else if ( Routines.Routines.GT( height, nblk * blockHeight ) )
         {
            // With no cap or top blocks, a bare "T" marks a height above the whole rows according
            // to Routines.GT.
            stack += stack == "" ? "T" : ",T";
         }

         return stack;
      }

      public override void SystemLayout( TCalcMode calc )
      {
         if ( Design == null )
            return;

         // A recalculation, or a missing wall structure, first rebuilds the wall through
         // GravityDesign.ReBuildWall.
         if ( calc == TCalcMode.cmReCalc || Design.Section.WallStructure == null )
         {
            ( Design as GravityDesign ).ReBuildWall( Design.Section.WallStructure );
         }

         // Need to build the entire wall
         if ( calc == TCalcMode.cmNewCalc )
         {
            double wallHeight = Design.Section.WallStructure.Geometry.Ht;
            double wallBatter = Math.Tan( Design.WallStructureRef.Geometry.Batter );
            double capOffset = Design.Section.WallStructure.Geometry.CapOffset;

            // The tangent of batter plus tilt is the horizontal setback per unit height, and each
            // row's X origin is its Y times this value.
            wallBatter = Math.Tan( Design.WallStructureRef.Geometry.Batter + Design.WallStructureRef.Geometry.Tilt );

            // get stack code for top of wall every time not just on creation
            string stackCode = SingleColumnStackCode( Util.ConvertUnits_ft_in( wallHeight - capOffset ) );
            string[] stack = stackCode.Split( ',' );
            // After reversing, index 0 is the top row. Example: "F,F,F,C00" becomes C00, F, F, F,
            // and rowY starts at 3 face-block heights.
            Array.Reverse( stack );
            double rowY = ( stack.Length - 1 ) * GlobalVar.FaceBlockHeight; // used for calculating block Y origins

            // blockIndex carries AdjustForMinLH's choice into NewCalcMethod. k counts rows
            // actually placed and is also the index of both the new structure and the new row.
            // minDepth keeps each lower row at least as deep as the row above.
            int blockIndex = 0;
            int k = 0;
            double minDepth = 0;

            for ( int j = 0; j < stack.Length; j++ )
            {
               string rowCode = stack[ j ];

               // An empty height yields an empty code, and splitting it gives a single empty entry
               // that is skipped here.
               if ( string.IsNullOrEmpty( rowCode ) )
                  continue;

               // take last block from top to bottom
               if ( j == stack.Length - 1 )
                  rowCode = "B";

               // First deciding if this stack code label is a "C" or "T"
               // because "C" codes are only one character, they do not have any length.
               string prefix = rowCode.Substring( 0, 1 );
               // The bottom row was just forced to "B", so a base block is tried first, and the
               // else branch below falls back to F when no B block matches.
               Row newRow = null;

               // Full top codes such as "T00" or "T0H" are matched on their whole text only when
               // the top option is Full or Half; a bare "T" goes to the else branch.
               if ( prefix == "T" && ( VELNONORStackedRoutines.TopOption == VELNONORStackedTopOptionType.Full || VELNONORStackedRoutines.TopOption == VELNONORStackedTopOptionType.Half ) )
               {
                  newRow = FindBlock( rowCode, minDepth ); // search for a stack code label in the blocks list
               }
               else if ( prefix == "C" )
               {
                  newRow = FindBlock( rowCode, minDepth );
               }
               else // for all other cases
               {
                  // For Front, Base or Top code, find block.
                  newRow = FindBlock( prefix, minDepth );

                  // Changing rowCode as well as prefix makes the later F/B tests treat this row as
                  // a wall row.
                  if ( newRow == null )
                  {
                     rowCode = "F";
                     prefix = "F";
                     newRow = FindBlock( prefix, minDepth );
                  }
               }

               // A row with no matching block is skipped, and k does not advance.
               if ( newRow != null )
               {
                  // The value of k would be set to one for the front block
                  if ( k == 0 && prefix == "C" ) // check for corner block first
                  {
                     // X needs to be the PortWallHeight not the actual design height
                     newRow.BlockOrigin = new PointF( (float) ( ( rowY - GlobalVar.FaceBlockHeight ) * wallBatter ), (float) rowY );
                     newRow.Blocks[ 0 ].BlockOrigin = newRow.BlockOrigin;

                     newRow.Slope = newRow.Blocks[ 0 ].Slope;
                     newRow.Intercept_M = newRow.Blocks[ 0 ].Intercept_M;
                     newRow.StoneSlope = newRow.Blocks[ 0 ].StoneSlope;
                     newRow.StoneIntercept_M = newRow.Blocks[ 0 ].StoneIntercept_M;
                     newRow.Concrete_Density = newRow.Blocks[ 0 ].Concrete_Density;
                     newRow.Granular_M = newRow.Blocks[ 0 ].Granular_M;

                     // Rows go into WallStructures[0], while WallStructureRef points at the last
                     // structure in the list.
                     Design.Section.WallStructures.Add( new WallStructure( Design.Section.WallStructure, Design.Section.DesignMethod ) );
                     Design.Section.WallStructures[ 0 ].WallRows.Add( newRow );
                     Design.Section.WallStructures[ 0 ].WallRows[ 0 ].Blocks[ 0 ].Vendor = GlobalVar.AllVendors[ Routines.Routines.FindVendor( GlobalVar.BlockVendor.CompanyName ) ];
                     Design.Section.WallStructures[ 0 ].WallRows[ 0 ].CopyBlock( newRow.Blocks[ 0 ] );
                     Design.WallStructureRef = Design.Section.WallStructures[ Design.Section.WallStructures.Count - 1 ];
                     // DesignHt is the wall height above this row's origin.
                     Design.WallStructureRef.Geometry.DesignHt = Design.WallStructureRef.Geometry.Ht - newRow.BlockOrigin.Y;

                     if ( GlobalVar.Gravity )
                        Design.Calculate( TCalcMode.cmNewCalc );

                     // A cap's depth does not bind the rows below it; the later minDepth update
                     // skips "C" rows, so 0 stays in effect.
                     minDepth = 0;
                  }
                  else if ( k == 0 && ( prefix == "T" || prefix == "F" || prefix == "B" ) )
                  {
                     // An uncapped top row sits at rowY, and unlike the cap case it also becomes
                     // the section's current wall structure.
                     newRow.Blocks[ 0 ].BlockOrigin = new PointF( (float) ( rowY * wallBatter ), (float) rowY );
                     newRow.BlockOrigin = newRow.Blocks[ 0 ].BlockOrigin;
                     newRow.Height_M = newRow.Blocks[ 0 ].Height_M;
                     newRow.Length = newRow.Blocks[ 0 ].Depth_M;
                     newRow.Intercept_M = newRow.Blocks[ 0 ].Intercept_M;
                     newRow.StoneSlope = newRow.Blocks[ 0 ].StoneSlope;
                     newRow.StoneIntercept_M = newRow.Blocks[ 0 ].StoneIntercept_M;
                     newRow.Concrete_Density = newRow.Blocks[ 0 ].Concrete_Density;
                     newRow.Granular_M = newRow.Blocks[ 0 ].Granular_M;

                     Design.Section.WallStructures.Add( new WallStructure( Design.Section.WallStructure, Design.Section.DesignMethod ) );
                     Design.Section.WallStructures[ 0 ].WallRows.Add( newRow );
                     Design.Section.WallStructures[ 0 ].WallRows[ 0 ].Blocks[ 0 ].Vendor = GlobalVar.AllVendors[ Routines.Routines.FindVendor( GlobalVar.BlockVendor.CompanyName ) ];
                     Design.Section.WallStructures[ 0 ].WallRows[ 0 ].CopyBlock( newRow.Blocks[ 0 ] );
                     Design.Section.WallStructure = Design.Section.WallStructures[ Design.Section.WallStructures.Count - 1 ];
                     Design.WallStructureRef = Design.Section.WallStructure;
                     Design.WallStructureRef.Geometry.DesignHt = Design.WallStructureRef.Geometry.Ht - newRow.BlockOrigin.Y;

                     if ( GlobalVar.Gravity )
                        Design.Calculate( TCalcMode.cmNewCalc );

                     minDepth = newRow.Depth_M;
                  }
                  else // for the rest of the rows below the top rows
                  {
                     double wallarea = 0;
                     double totdepth = 0;

                     // rowY drops by this block's height before the origin is set, so each lower
                     // row sits directly beneath the one above.
                     rowY -= newRow.Blocks[ 0 ].Height_M;
                     newRow.BlockOrigin = new PointF( (float) ( rowY * wallBatter ), (float) rowY );
                     newRow.Blocks[ 0 ].BlockOrigin = newRow.BlockOrigin;

                     totdepth += newRow.Blocks[ 0 ].Depth_M;
                     newRow.Granular_V = newRow.Blocks[ 0 ].Granular_V;
                     // With one block, Density_M works out to the block density times its height
                     // over the row's Height_M, which is the block density when those heights
                     // match.
                     wallarea += newRow.Blocks[ 0 ].Density_M * newRow.Blocks[ 0 ].Depth_M * newRow.Blocks[ 0 ].Height_M;
                     newRow.CenterOfGravity_M = newRow.Blocks[ 0 ].CenterOfGravity_M;
                     newRow.Concrete_Vol = newRow.Blocks[ 0 ].Concrete_Vol;
                     newRow.Concrete_Density = newRow.Blocks[ 0 ].Concrete_Density;
                     newRow.Granular_M = newRow.Blocks[ 0 ].Granular_M;
                     newRow.Slope = GlobalVar.FaceBlocks[ 0 ].Slope;
                     newRow.Intercept_M = GlobalVar.FaceBlocks[ 0 ].Intercept_M;
                     newRow.StoneSlope = Math.Atan( GlobalVar.Preferences.LevelingPadInteraction );
                     newRow.StoneIntercept_M = GlobalVar.FaceBlocks[ 0 ].StoneIntercept_M;
                     //Only need for front blocks
                     newRow.Density_M = wallarea / ( totdepth * newRow.Height_M );
                     newRow.Length = totdepth;
                     newRow.BlockName = newRow.Blocks[ 0 ].BlockName;
                     newRow.LongName = newRow.Blocks[ 0 ].LongName;
                     newRow.MetricName = newRow.Blocks[ 0 ].MetricName;
                     newRow.Slope = newRow.Blocks[ 0 ].Slope;
                     newRow.Intercept_M = newRow.Blocks[ 0 ].Intercept_M;
                     newRow.StoneSlope = newRow.Blocks[ 0 ].StoneSlope;
                     newRow.StoneIntercept_M = newRow.Blocks[ 0 ].StoneIntercept_M;

                     // Each placed row gets a new structure holding copies of all earlier rows
                     // plus the new one. Example: structure 2 copies rows 0 and 1 from structure 1
                     // and then adds row 2. The indexing relies on the list holding one structure
                     // per placed row, so the new one sits at index k.
                     Design.Section.WallStructures.Add( new WallStructure( Design.Section.WallStructure, Design.Section.DesignMethod ) );
                     Design.Section.WallStructure = Design.Section.WallStructures[ Design.Section.WallStructures.Count - 1 ];
                     Design.WallStructureRef = Design.Section.WallStructure;

                     Design.Section.WallStructures[ k ].WallRows = Routines.Routines.CopyRows( Design.Section.WallStructures[ k - 1 ].WallRows );
                     newRow.Vendor = GlobalVar.AllVendors[ Routines.Routines.FindVendor( GlobalVar.BlockVendor.CompanyName ) ];
                     Design.Section.WallStructures[ k ].WallRows.Add( newRow );

                     // Example: Ht 3.0 and a row origin Y of 1.0 give 2.0 of wall above the row,
                     // which AdjustForMinLH uses as its height.
                     double y = Design.WallStructureRef.Geometry.Ht - Design.Section.WallStructures[ k ].WallRows[ k ].BlockOrigin.Y;

                     if ( GlobalVar.Gravity )
                     {
                        if ( rowCode.Substring( 0, 1 ) == "F" )
                           blockIndex = AdjustForMinLH( "F", k, newRow, y, minDepth );
                        else if ( rowCode.Substring( 0, 1 ) == "B" )
                           blockIndex = AdjustForMinLH( "B", k, newRow, y, minDepth );
                     }

                     // The same zero is passed to CopyWallStructures and as NewCalcMethod's
                     // starting attempt count.
                     int calcFrontWall = 0;
                     ( Design as GravityDesign ).CopyWallStructures( k, calcFrontWall );

                     if ( GlobalVar.Gravity && ( rowCode.Substring( 0, 1 ) == "F" || rowCode.Substring( 0, 1 ) == "B" ) )
                        NewCalcMethod( rowCode.Substring( 0, 1 ), blockIndex, k, calcFrontWall );
                  }

                  // The next row must be at least as deep as this row's final length, so depth
                  // never decreases down the wall.
                  if ( prefix != "C" )
                     minDepth = Design.Section.WallStructures[ k ].WallRows[ k ].Length;

                  k++;
               }
            }

            // For Wall Structure Calculations
            int n = Design.Section.WallStructures.Count - 1; // this is just the last row in the set.

            Design.Section.WallStructure.GeoPts.Copy( Design.Section.WallStructures[ n ].GeoPts ); // this might be useful in any case for the frames and membranes.

            // Soil blocks are copied with or without a leveling pad, according to the wall
            // structure's setting.
            if ( Routines.Routines.GetCalcLevelingPad( Design.WallStructureRef ) )
               ( Design as GravityDesign ).CopySoilBlocksLevelingPad();
            else
               ( Design as GravityDesign ).CopySoilBlocks();

            Design.Section.WallStructure = Design.Section.WallStructures[ Design.Section.WallStructures.Count - 1 ];
            // The final design height runs from the wall top down to the origin of the last row in
            // WallStructureRef.
            Design.Section.WallStructure.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht - Design.WallStructureRef.WallRows[ Design.WallStructureRef.WallRows.Count - 1 ].BlockOrigin.Y;

            //*************** REINFORCED CHECK LOGIC *****************
            if ( !GlobalVar.Gravity )
            {
               // Reinforced walls are first checked as a gravity design. If that passes,
               // reinforcing is not forced, and the base-to-height check holds, the method returns
               // here, before FinishLayout.
               Design gravityDesign = new GravityDesign( Design.Section );
               bool gravityOk = gravityDesign.Calculate( TCalcMode.cmNewCalc );

               if ( Design.Section.ForceReinforcing || !Routines.Routines.CheckBaseToHeight( Design.Section.WallStructure ) )
                  gravityOk = false;

               if ( gravityOk )
                  return;

               GlobalVar.Gravity = false;
               Design.WallStructureRef = Design.Section.WallStructure;

               // Reinforcing is updated before the new calculation. The calculation then runs
               // again in recalc mode at the full wall height, and the geometry is derived last.
               foreach ( Reinforcing r in Design.WallStructureRef.Reinforcing )
                  Routines.Routines.UpdateReinforcing( r );

               Design.WallStructureRef.CalcMode = TCalcMode.cmNewCalc;
               Design.Calculate( TCalcMode.cmNewCalc, Design.WallStructureRef.Reinforcing );
               Routines.Routines.CheckTopOfWall( Design.Section, Design.WallStructureRef );
               Design.WallStructureRef.CalcMode = TCalcMode.cmReCalc;
               Design.WallStructureRef.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht;
               Design.Calculate( TCalcMode.cmReCalc, Design.WallStructureRef.Reinforcing );
               Design.CalcGeometry( Design.Section.WallStructure.Geometry.Ht );
            }
         }
         else
         {
            // A recalculation reuses the existing structures rather than rebuilding rows.
            Design.WallStructureRef = Design.Section.WallStructure;

            // For Wall Structure Calculations
            if ( !GlobalVar.Gravity )
            {
               Design.WallStructureRef.CalcMode = TCalcMode.cmReCalc;
               Routines.Routines.CheckTopOfWall( Design.Section, Design.WallStructureRef );
               Design.WallStructureRef.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht;
               Design.Calculate( TCalcMode.cmReCalc, Design.WallStructureRef.Reinforcing );
               Design.CalcGeometry( Design.Section.WallStructure.Geometry.Ht );
            }

            else
            {
               // Each structure is recalculated with its own row's design height, and the loop
               // leaves the last structure as the current one.
               for ( int k = 0; k < Design.Section.WallStructures.Count; k++ )
               {
                  Design.Section.WallStructure = Design.Section.WallStructures[ k ];
                  Design.WallStructureRef = Design.Section.WallStructure;
                  Design.WallStructureRef.Geometry.DesignHt = Design.Section.WallStructure.Geometry.Ht - Design.WallStructureRef.WallRows[ k ].BlockOrigin.Y;

                  Design.Calculate( TCalcMode.cmReCalc );
               }
            }
         }

         // The cast matches the layout mode: gravity layouts finish through GravityDesign, and the
         // rest through ReinforcedDesign.
         if ( GlobalVar.Gravity )
            ( Design as GravityDesign ).FinishLayout();
         else
            ( Design as ReinforcedDesign ).FinishLayout();
      }

      /// <summary>
      /// Recalculates the design and, while it fails, swaps row k's block and tries again, with j
      /// counting attempts up to 4. Calculate runs in the loop test before j is checked, so from j
      /// = 0 it runs at most five times with at most four swaps. Example: F depths 0.3, 0.45 and
      /// 0.6 followed by a non-extender step 0.3 to 0.45 to 0.6 and then stay at 0.6.
      /// </summary>
      private void NewCalcMethod( string prefix, int blocki, int k, int j )
      {
         if ( Design == null )
            return;

         for ( ; !Design.Calculate( TCalcMode.cmNewCalc ) && j < 4; j++ )
         {
            // The row's origin is saved so each replacement block keeps the row's position.
            PointF origin = Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].BlockOrigin;

            if ( blocki < GlobalVar.BlocksAvailable.Count - 1 && StackedSystemRoutines.CheckForExtender( GlobalVar.BlocksAvailable[ blocki + 1 ].Blktype, prefix[ 0 ] ) ) // if this if statement is not true then the calc will not solve and go in an endless loop
            {
               blocki = blocki + 1;

               // adjust the row for this block value
               Design.Section.WallStructures[ k ].WallRows[ k ].Length -= Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Depth_M;
               Design.Section.WallStructures[ k ].WallRows[ k ].Density_M -= Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Density_M;
               Design.Section.WallStructures[ k ].WallRows[ k ].Blocks.Remove( Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ] );

               Design.Section.WallStructures[ k ].WallRows[ k ].Blocks.Add( new WallBlocks( GlobalVar.BlocksAvailable[ blocki ] ) );
               Design.Section.WallStructures[ k ].WallRows[ k ].BlockName = GlobalVar.BlocksAvailable[ blocki ].BlockName;
               Design.Section.WallStructures[ k ].WallRows[ k ].Length += Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Depth_M;
               Design.Section.WallStructures[ k ].WallRows[ k ].Density_M += Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Density_M;
            }
            else // no extender blocks available, increase depth.
            {
               Design.Section.WallStructures[ k ].WallRows[ k ].Length -= Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Depth_M;
               Design.Section.WallStructures[ k ].WallRows[ k ].Density_M -= Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Density_M;
               Design.Section.WallStructures[ k ].WallRows[ k ].Blocks.Remove( Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ] );

               Design.Section.WallStructures[ k ].WallRows[ k ].Blocks.Add( new WallBlocks( GlobalVar.BlocksAvailable[ blocki ] ) );
               Design.Section.WallStructures[ k ].WallRows[ k ].Length += Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Depth_M;
               Design.Section.WallStructures[ k ].WallRows[ k ].Density_M += Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Density_M;
            }

            // The saved origin is restored, and the row is refreshed from its new Blocks[0] before
            // the next Calculate in the loop test.
            Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].BlockOrigin = origin;
            Design.Section.WallStructures[ k ].WallRows[ k ].CopyBlock( Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ] );
            Design.Section.WallStructures[ k ].WallRows[ k ].Granular_V = Design.Section.WallStructures[ k ].WallRows[ k ].Blocks[ 0 ].Granular_V;
         }
      }
   }
}
