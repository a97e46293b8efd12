namespace CydaZo
{
    /// <summary>
    /// Design options of the program. The defaults are the standard design: no passive
    /// resistance, actual backslope, Coulomb pressures with the method's own wall friction.
    /// </summary>
    public class Preferences
    {
        /// <summary>
        /// Count passive resistance in front of the wall.
        /// </summary>
        public bool PassiveResistance = false;
        /// <summary>
        /// Passive resistance starts at DepthForPassive (m) below grade instead of at the embedment.
        /// </summary>
        public bool PassiveDepth = false;
        public double DepthForPassive = 0.0;
        /// <summary>
        /// Passive resistance at the leveling pad counts from the embedment down, not the pad alone.
        /// </summary>
        public bool PassiveAtLevelingPad = false;
        /// <summary>
        /// Check base sliding on the foundation soil also under a gravel leveling pad.
        /// </summary>
        public bool SlidingOnFoundation = false;
        /// <summary>
        /// Replace a broken backslope by its equivalent infinite slope.
        /// </summary>
        public bool UseEquivalentSlope = false;
        /// <summary>
        /// Let the AASHTO internal checks use the trial wedge.
        /// </summary>
        public bool TrialWedge = true;
        /// <summary>
        /// Take the full-height Ka and failure plane for the maximum grid loads.
        /// </summary>
        public bool FullDepthTMax = false;
        /// <summary>
        /// Seismic inertia of a gravity wall includes the soil over the units (Weight[2]).
        /// </summary>
        public bool PifGravity = false;
        /// <summary>
        /// Take the forces to the base of a concrete leveling pad.
        /// </summary>
        public bool ForcesToBaseOfConcretePad = false;
        /// <summary>
        /// Use wall friction Delta x phi instead of the method's rule.
        /// </summary>
        public bool SpecDelta = false;
        public double Delta = 2.0 / 3.0;
        /// <summary>
        /// Rankine design: the wall friction is the equivalent backslope angle.
        /// </summary>
        public bool RankineDesign = false;
        /// <summary>
        /// Keep the grid spacing as laid out instead of closing it up where a layer fails.
        /// </summary>
        public bool FixedReinforcingSpacing = false;
        /// <summary>
        /// Largest spacing from the base to the lowest grid (m); 0 takes the grid spacing.
        /// </summary>
        public double MaxBottomSpacing = 0.0;
        /// <summary>
        /// Least base length of a gravity wall as a share of its height; the layout gives a course
        /// shorter than that share of the height above it a deeper unit.
        /// </summary>
        public double MinLh = 0.0;
        /// <summary>
        /// Reinforced design: friction on the base takes load off a grid at the base (BaseFriction);
        /// the shear of the facing is left out of internal sliding (ExcludeFaceShear); every grid
        /// is as long as the longest (MakeGridsEqualLength); the minimum grid length also reaches
        /// through the base unit (O7HDepth); the base shear of the units counts in the total pullout
        /// (BlockShearInTotalPullout); no embedment in the bearing capacity (ZeroEmbedment); live
        /// surcharges are factored as vertical earth, not live load (NhiDesign).
        /// </summary>
        public bool BaseFriction = false;
        public bool ExcludeFaceShear = false;
        public bool MakeGridsEqualLength = false;
        public bool O7HDepth = false;
        public bool BlockShearInTotalPullout = false;
        public bool ZeroEmbedment = false;
        public bool NhiDesign = false;
        /// <summary>
        /// Lay out with the units not tagged "NoAT" (GlobalVar.BlocksAvailableNoAT).
        /// </summary>
        public bool DesignWithFullAnchors = false;
        /// <summary>
        /// Friction coefficient of a course on the leveling pad.
        /// </summary>
        public double LevelingPadInteraction = 0.0;
        /// <summary>
        /// Drawing units: 0 is inches (US) and millimetres (SI).
        /// </summary>
        public int DrawingUnitsUS = 0;
        public int DrawingUnitsSI = 0;

        public Preferences()
        {
        }//End Create

        public Preferences(cSaveItems items)
        {
            if (items == null) return;
            PassiveResistance = items.GetValue("PassiveResistance", PassiveResistance);
            PassiveDepth = items.GetValue("PassiveDepth", PassiveDepth);
            DepthForPassive = items.GetValue("DepthForPassive", DepthForPassive);
            PassiveAtLevelingPad = items.GetValue("PassiveAtLevelingPad", PassiveAtLevelingPad);
            SlidingOnFoundation = items.GetValue("SlidingOnFoundation", SlidingOnFoundation);
            UseEquivalentSlope = items.GetValue("UseEquivalentSlope", UseEquivalentSlope);
            TrialWedge = items.GetValue("TrialWedge", TrialWedge);
            FullDepthTMax = items.GetValue("FullDepthTMax", FullDepthTMax);
            PifGravity = items.GetValue("PifGravity", PifGravity);
            ForcesToBaseOfConcretePad = items.GetValue("ForcesToBaseOfConcretePad", ForcesToBaseOfConcretePad);
            SpecDelta = items.GetValue("SpecDelta", SpecDelta);
            Delta = items.GetValue("Delta", Delta);
            RankineDesign = items.GetValue("RankineDesign", RankineDesign);
            FixedReinforcingSpacing = items.GetValue("FixedReinforcingSpacing", FixedReinforcingSpacing);
            MaxBottomSpacing = items.GetValue("MaxBottomSpacing", MaxBottomSpacing);
            MinLh = items.GetValue("MinLh", MinLh);
            DesignWithFullAnchors = items.GetValue("DesignWithFullAnchors", DesignWithFullAnchors);
            LevelingPadInteraction = items.GetValue("LevelingPadInteraction", LevelingPadInteraction);
            DrawingUnitsUS = items.GetValue("DrawingUnitsUS", DrawingUnitsUS);
            DrawingUnitsSI = items.GetValue("DrawingUnitsSI", DrawingUnitsSI);
            BaseFriction = items.GetValue("BaseFriction", BaseFriction);
            ExcludeFaceShear = items.GetValue("ExcludeFaceShear", ExcludeFaceShear);
            MakeGridsEqualLength = items.GetValue("MakeGridsEqualLength", MakeGridsEqualLength);
            O7HDepth = items.GetValue("O7HDepth", O7HDepth);
            BlockShearInTotalPullout = items.GetValue("BlockShearInTotalPullout", BlockShearInTotalPullout);
            ZeroEmbedment = items.GetValue("ZeroEmbedment", ZeroEmbedment);
            NhiDesign = items.GetValue("NhiDesign", NhiDesign);
        }//End Create
    }
}
