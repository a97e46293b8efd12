using System.Collections.Generic;

namespace CydaZo
{
    /// <summary>
    /// The walls of a project; grid layers of every wall line up on the first wall's reference
    /// elevation.
    /// </summary>
    public class ProjectInfo
    {
        public List<ProjectWall> WallData = new List<ProjectWall>();
    }
}
