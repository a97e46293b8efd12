/*
 * Records an elevation index, a tag and a set of Y values, where -1 in any numeric field marks it
 * as unset; the constructors and both Set overloads only assign fields.
 */
namespace CydaZo.Systems
{
  public class StackBlock
  {
    public int ElevationIndex { get; set; }
    public TagEnum TagIndex { get; set; }
    public double BlockY { get; set; }
    public double LeftY { get; set; }
    public double RightY { get; set; }
    public double LeftY2 { get; set; }
    public double RightY2 { get; set; }
    public double CenterY { get; set; }
    public StackBlock()
    {
      ElevationIndex = -1;
      TagIndex = TagEnum.Dash;
      BlockY = -1;
      LeftY = -1;
      RightY = -1;
      LeftY2 = -1;
      RightY2 = -1;
      CenterY = -1;
    }
    public StackBlock(int eindex, TagEnum tindex)
    {
      ElevationIndex = eindex;
      TagIndex = tindex;
      BlockY = -1;
      LeftY = -1;
      RightY = -1;
      LeftY2 = -1;
      RightY2 = -1;
      CenterY = -1;
    }
    /// <summary>
    /// Resets every Y value to -1 as well, so a reused block never keeps coordinates from its
    /// previous use.
    /// </summary>
    public void Set(int eindex, TagEnum tindex)
    {
      ElevationIndex = eindex;
      TagIndex = tindex;
      BlockY = -1;
      LeftY = -1;
      RightY = -1;
      LeftY2 = -1;
      RightY2 = -1;
      CenterY = -1;
    }
    /// <summary>
    /// Sets all eight fields at once; no Y value is checked against -1 or against the others.
    /// </summary>
    public void Set(int eindex, TagEnum tindex, double blocky, double lefty, double righty, double lefty2, double righty2, double centery)
    {
      ElevationIndex = eindex;
      TagIndex = tindex;
      BlockY = blocky;
      LeftY = lefty;
      RightY = righty;
      LeftY2 = lefty2;
      RightY2 = righty2;
      CenterY = centery;
    }
  }
}
