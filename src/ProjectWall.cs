namespace CydaZo
{
    /// <summary>
    /// One wall of a project (ProjectInfo.WallData).
    /// </summary>
    public class ProjectWall
    {
        /// <summary>
        /// Elevation the grid layers of the project's walls are spaced from (m).
        /// </summary>
        public double ReferenceElevation;
    }
}
