using System;
using System.Collections.Generic;

namespace CydaZo
{
    /// <summary>
    /// Base of every wall design: the section it designs and the wall, or partial wall, it checks.
    /// The block systems and GlobalVar hold designs through this type.
    /// </summary>
    public abstract class Design
    {
        public Section Section;
        public WallStructure WallStructureRef;

        protected Design()
        {
        }

        protected Design(Section section)
        {
            Section = section;
            WallStructureRef = section.WallStructure;
        }

        /// <summary>
        /// The wall being checked; the same object as WallStructureRef.
        /// </summary>
        public WallStructure WallStructure
        {
            get { return WallStructureRef; }
            set { WallStructureRef = value; }
        }

        /// <summary>
        /// Checks WallStructureRef at its Geometry.DesignHt; false when a check fails.
        /// </summary>
        public abstract bool Calculate(TCalcMode calcMode);

        /// <summary>
        /// Checks the wall with its reinforcing layers; a design without reinforcing (gravity)
        /// checks the wall as it stands. The reinforced designs lay out and check the layers.
        /// </summary>
        public virtual bool Calculate(TCalcMode calcMode, List<Reinforcing> reinforcing)
        {
            return Calculate(calcMode);
        }

        /// <summary>
        /// Lays out the geometry of WallStructureRef for the given design height.
        /// </summary>
        public abstract void CalcGeometry(double designHt);
    }
}
