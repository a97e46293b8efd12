using System;

namespace CydaZo
{
    /// <summary>
    /// Design methods as flags: the NCMA methods use bits of the mask 188, and every method of
    /// the AASHTO family (AASHTO 2002, the LRFD editions, CSA S6) carries the gsAASHTO bit.
    /// </summary>
    [Flags]
    public enum TDesignMethod
    {
        NCMA_09_3rd_Ed = 4,
        /// <summary>
        /// NCMA without the hinge height: the facing weight over the whole depth loads a
        /// connection. No design class of the build uses it.
        /// </summary>
        dmStandard = 8,
        gsAASHTO = 64,
        AASHTO_2002 = gsAASHTO | 256,
        AASHTO_LRFD = gsAASHTO | 512,
        AASHTO_LRFD_2012 = gsAASHTO | 1024,
        AASHTO_LRFD_2014 = gsAASHTO | 2048,
        AASHTO_LRFD_2020 = gsAASHTO | 4096,
        CAN_CSA_S6 = gsAASHTO | 8192,
        /// <summary>
        /// The simplified stiffness method, whose classes are kept out of the build.
        /// </summary>
        SIMPLIFIED_STIFFNESS = gsAASHTO | 16384,
    }
}
