/*
 * Builds a shared static list of tag records, each pairing a stack code with a block-type name and
 * two offset flags, plus four static corner-tag indices that start at -1. CreateTags must run
 * before Tags holds anything.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace CydaZo.Systems
{
  public class TagRecord
  {
    public string StackCode { get; set; }
    public string BlockType { get; set; } //name from file
    public int BlockIndex { get; set; }
    public int BlockIndexU { get; set; }
    public bool BlockXOffset { get; set; }
    public bool BlockXOffsetU { get; set; }

    /// <summary>
    /// Both block indices start at -1 and are not set by this constructor; only the codes and the
    /// two offset flags come from the arguments.
    /// </summary>
    public TagRecord(string scode, string btype, bool xoffset, bool xoffsetu)
    {
      StackCode = scode;
      BlockType = btype;
      BlockIndex = -1;
      BlockIndexU = -1;
      BlockXOffset = xoffset;
      BlockXOffsetU = xoffsetu;
    }
  }

  public static class StackData
  {
    public static List<TagRecord> Tags = new List<TagRecord>();

    /// <summary>
    /// Clears the list first, so calling it again rebuilds the same 22 records instead of appending
    /// to them; each record's list index follows the order of the Add calls, and some stack codes,
    /// such as C, appear more than once.
    /// </summary>
    public static void CreateTags()
    {
      Tags.Clear();
      Tags.Add(new TagRecord("-", "", false, false));
      Tags.Add(new TagRecord("C", "C00", false, false));
      Tags.Add(new TagRecord("CH", "C00", false, false));
      Tags.Add(new TagRecord("CU", "C0H", false, true));
      Tags.Add(new TagRecord("CHl", "C00", false, false));
      Tags.Add(new TagRecord("CHr", "C00", true, false));
      Tags.Add(new TagRecord("CD", "C0D", false, false));
      Tags.Add(new TagRecord("C,C", "C00", false, false));
      Tags.Add(new TagRecord("C,CHl", "C00", false, false));
      Tags.Add(new TagRecord("C,CHr", "C00", false, true));
      Tags.Add(new TagRecord("C", "C00", false, false));
      Tags.Add(new TagRecord("C", "C00", false, false));
      Tags.Add(new TagRecord("F", "F00", false, false));
      Tags.Add(new TagRecord("FH", "FH0", false, false));
      Tags.Add(new TagRecord("T", "T00", false, false));
      Tags.Add(new TagRecord("TH", "TH0", false, false));
      Tags.Add(new TagRecord("T2", "T00", false, false));
      Tags.Add(new TagRecord("TH2", "TH0", false, false));
      Tags.Add(new TagRecord("T1", "T0H", false, false));
      Tags.Add(new TagRecord("TH1", "THH", false, false));
      Tags.Add(new TagRecord("B", "B00", false, false));
      Tags.Add(new TagRecord("BH", "BH0", false, false));
    }//End CreateTags

    public static int LeftTopCornerTag = -1;
    public static int RightTopCornerTag = -1;
    public static int LeftFaceCornerTag = -1;
    public static int RightFaceCornerTag = -1;
  }
}
