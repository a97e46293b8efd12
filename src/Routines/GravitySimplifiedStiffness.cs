/*
 * Declares an abstract Design subclass that only passes its section to the Design constructor and
 * adds no members.
 */
using CydaZo.Graph;
using CydaZo.Systems;

namespace CydaZo.Routines
{
    internal abstract class GravitySimplifiedStiffness : Design
    {
        #region Constructors
        public GravitySimplifiedStiffness(Section section) : base(section)
        {
        }
        #endregion Constructors
    }
}
