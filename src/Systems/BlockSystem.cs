/*
 * Base for block systems. Subclasses supply the stack-code, layout-block and system-layout steps,
 * and the protected constructor picks the Design calculator for a section from its design method
 * and a gravity flag. That constructor also stores the flag in GlobalVar.Gravity, so building a
 * system changes that global for all later code.
 */
namespace CydaZo.Systems
{
    public abstract class BlockSystem
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, or when the section's design
        /// method matches none of the branches below.
        /// </summary>
        public Design Design;

        public abstract string SectionStackCode(double designht);
        public abstract void CreateLayoutBlocks(Section section, double textHt, bool drawAll);

        public abstract void SystemLayout(TCalcMode calc);

        protected BlockSystem()
        {
            Design = null;
        }

        protected BlockSystem(Section section, bool gravity)
        {
            Design = null;

            // Set before any Design is built, so the value is already in place when the calculator
            // constructors run.
            GlobalVar.Gravity = gravity;

            // Each recognised design method maps to a pair of calculators: the gravity one when
            // gravity is true, otherwise the reinforced one. For example, AASHTO_2002 with gravity
            // false gives ReinDesignAASHTO2002.
            if (section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
            {
                if (gravity)
                    Design = new GravityNCMA97(section);
                else
                    Design = new ReinDesignNCMA09(section);
            }
            else if (section.DesignMethod == TDesignMethod.AASHTO_2002)
            {
                if (gravity)
                    Design = new GravityAASHTO96(section);
                else
                    Design = new ReinDesignAASHTO2002(section);
            }
            else if (section.DesignMethod == TDesignMethod.AASHTO_LRFD_2012)
            {
                if (gravity)
                    Design = new GravityLRFD2012Design(section);
                else
                    Design = new ReinDesignAASHTOLRFD2012(section);
            }
            else if (section.DesignMethod == TDesignMethod.AASHTO_LRFD_2014)
            {
                if (gravity)
                    Design = new GravityLrfd2014Design(section);
                else
                    Design = new ReinDesignAASHTOLRFD2014(section);
            }
            else if (section.DesignMethod == TDesignMethod.AASHTO_LRFD_2020)
            {
                if (gravity)
                    Design = new GravityLrfd2020Design(section);
                else
                    Design = new ReinDesignAASHTOLRFD2020(section);
            }
            else if (section.DesignMethod == TDesignMethod.CAN_CSA_S6)
            {
                if (gravity)
                    Design = new GravityCsa2012Design(section);
                else
                    Design = new ReinDesignCSA2012LRFD(section);
            }
        }
    }
}
