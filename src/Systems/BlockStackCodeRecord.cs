/*
 * Groups the settings and running values for one block stack: unit flags, block size, top-block
 * settings, left and right coordinates, and heights. It is a struct with only public fields and no
 * methods, so every assignment or pass by value copies it, and changes made to a copy do not reach
 * the original.
 */
using System;
namespace CydaZo.Systems
{
    public struct BlockStackCodeRecord
    {
        /// <summary>
        /// Inches and Millimeters are separate flags, so nothing here stops both, or neither, from
        /// being set.
        /// </summary>
        public bool Inches;
        public bool Millimeters;
        public double BlockHeight;
        public double BlockWidth;
        public GravixTopBlockType TopBlock;

        public double VerticalOffset;
        public double TopBlockOffset;
        public double TopBlockHeight;
        public bool UseXFirst;      // start from x for ledges
        public bool XBlockWall;      // need to interpret height for Top block
        public double LeftX;
        public double RightX;
        public double LeftYTop;
        public double RightYTop;
        public double MinBase;
        
        public int Index;             // current index
        public bool First;

        public double Bottom;
        public double PrevY;
        public double LastY;
        /// <summary>
        /// In a default-initialized record this is null, not empty.
        /// </summary>
        public string StackCode;
        public double SHeight;
        public double DesignHeight;
        public double LeftSHeight;
        public double RightSHeight;
    }
}
