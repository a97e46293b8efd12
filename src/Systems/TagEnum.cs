namespace CydaZo.Systems
{
    /// <summary>
    /// Positions in StackData.Tags, in the order CreateTags adds them, with the stack code of
    /// each; the End forms are the half units used at a wall end.
    /// </summary>
    public enum TagEnum
    {
        Dash = 0,           // "-"     spacer course
        C00 = 1,            // "C"     cap
        BlockCapsEnd = 2,   // "CH"    half cap at a wall end
        CU = 3,             // "CU"    cap with an upper half cap
        CHl = 4,            // "CHl"   half cap, left
        CHr = 5,            // "CHr"   half cap, right
        CDC = 6,            // "CD"    stepped cap
        BlockCaps = 7,      // "C,C"   two caps
        CDL = 8,            // "C,CHl" cap with a half cap on the left
        CDR = 9,            // "C,CHr" cap with a half cap on the right
        CLC = 10,           // "C"     left corner cap
        CRC = 11,           // "C"     right corner cap
        B4 = 12,            // "F"     face unit
        B4e = 13,           // "FH"    half face unit at a wall end
        HEndT0 = 14,        // "T"     top unit
        TH0 = 15,           // "TH"    half top unit
        T2 = 16,            // "T2"    top unit
        HEndT0End = 17,     // "TH2"   half top unit at a wall end
        TH8 = 18,           // "T1"    low top unit
        TH7 = 19,           // "TH1"   low half top unit
        B4T5 = 20,          // "B"     base unit
        B4T5e = 21,         // "BH"    half base unit at a wall end
    }
}
