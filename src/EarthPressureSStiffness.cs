/*
 * Specializes earth pressure for the simplified stiffness method by tying each instance to a
 * SectionSimplifiedStiffness and its WallStructureSStiffness. The constructors set those two
 * references, either from a stiffness section directly or by building or updating one from a plain
 * Section. Copy takes over another instance's soil and pressure values and shares its references.
 * CalcKa, CalcKavh and CalcKabh derive active pressure coefficients from the friction angle, the
 * wall friction and the wall's batter.
 */
using System;
using System.Collections.Generic;

namespace CydaZo
{
    /// <summary>
    /// Summary description for EarthPressure.
    /// </summary>
    public class EarthPressureSStiffness : EarthPressure
    {

        /// <summary>
        /// Null until a constructor or Copy assigns it; CalcKabh reads Ka from it.
        /// </summary>
        public SectionSimplifiedStiffness SectionStiffness = null;
        /// <summary>
        /// Holds the wall whose Geometry.Batter CalcKa and CalcKabh read, so it must be set before
        /// either runs.
        /// </summary>
        public WallStructureSStiffness WallStructureStiffness;

        public EarthPressureSStiffness InternalSStiffnessEp = null;
        public EarthPressureSStiffness ExternalStiffnessEP = null;
        public EarthPressureSStiffness ExternalStiffnessEP_lvlpad = null;
        public EarthPressureSStiffness SurchargeStiffnessEP = null;

        /// <summary>
        /// EarthPressure Construction
        /// </summary>
        public EarthPressureSStiffness()
        {
        }

        /// <summary>
        /// EarthPressure constructor
        /// </summary>
        /// <param name="sectionStiffness"></param>		
        /// <param name="external"></param>
        public EarthPressureSStiffness(SectionSimplifiedStiffness sectionStiffness, bool external) : base(sectionStiffness, external)
        {
            // The internal-zone flag is the inverse of external, so each instance describes
            // exactly one side of the wall.
            FZoneInternal = !external;
            this.SectionStiffness = sectionStiffness;
            WallStructureStiffness = sectionStiffness.WallStructureStiffness;
        }

        /// <summary>
        /// EarthPressure constructor
        /// </summary>
        /// <param name="sectionStiffness"></param>		
        /// <param name="structureStiffness"></param>	
        /// <param name="external"></param>
        public EarthPressureSStiffness (SectionSimplifiedStiffness sectionStiffness, WallStructureSStiffness structureStiffness, bool external)
	 : base(sectionStiffness, structureStiffness, external)
        {
            this.SectionStiffness = sectionStiffness;
            // The wall is taken from sectionStiffness, while the structureStiffness argument
            // reaches only the base constructor.
            WallStructureStiffness = sectionStiffness.WallStructureStiffness;
        }

        /// <summary>
        /// EarthPressure constructor
        /// </summary>
        /// <param name="section"></param>		
        /// <param name="external"></param>
        public EarthPressureSStiffness(Section section, bool external) : base(section, external)
        {
            // If SectionStiffness is still null after the base constructor, a new stiffness
            // section is built from section; otherwise the existing one is updated in place with
            // section's values.
            if (this.SectionStiffness == null)
                this.SectionStiffness = new SectionSimplifiedStiffness(section);
            else
            {
                this.SectionStiffness.Copy(section);

            }
            // Read after the branch so the wall matches whichever stiffness section is now held.
            WallStructureStiffness = this.SectionStiffness.WallStructureStiffness;
        }

        /// <summary>
        /// EarthPressure constructor
        /// </summary>
        /// <param name="section"></param>		
        /// <param name="wallStructure"></param>	
        /// <param name="external"></param>
        public EarthPressureSStiffness(Section section, WallStructure wallStructure, bool external)
            : base(section,wallStructure,external)
        {

            // This overload leaves SectionStiffness and WallStructureStiffness unassigned, so they
            // must be set, for example through Copy, before CalcKa, CalcKavh or CalcKabh run.
            FZoneInternal = !external;
        }

        /// <summary>
        /// Copy one EarthPressure to another
        /// </summary>
        /// <param name="earthPressureStiffness"></param>		
        public void Copy (EarthPressureSStiffness earthPressureStiffness)
        {
            // The section and wall references are shared with the source, not cloned, so later
            // edits to them show through both objects.
            SectionStiffness = earthPressureStiffness.SectionStiffness;
            WallStructureStiffness = earthPressureStiffness.WallStructureStiffness;

            // Copies the zone flag, soil parameters, coefficients and pressures field by field;
            // any inherited state not listed keeps this object's previous value.
            FZoneInternal = earthPressureStiffness.FZoneInternal;
            FCase = earthPressureStiffness.FCase;
            FPhi = earthPressureStiffness.FPhi;
            FFactoredPhi = earthPressureStiffness.FFactoredPhi;
            FCoh = earthPressureStiffness.FCoh;
            FGamma = earthPressureStiffness.FGamma;
            FGammaSub = earthPressureStiffness.FGammaSub;
            FFaceAngle = earthPressureStiffness.FFaceAngle;
            FSlopeAngle = earthPressureStiffness.FSlopeAngle;
            FDelta = earthPressureStiffness.FDelta;
            FRho = earthPressureStiffness.FRho;
            FndnFRho = earthPressureStiffness.FndnFRho;
            FKa = earthPressureStiffness.FKa;
            FKaTrialWedge = earthPressureStiffness.FKaTrialWedge;
            FKae = earthPressureStiffness.FKae;
            FPa = earthPressureStiffness.FPa;
            FPae = earthPressureStiffness.FPae;
            FPaS = earthPressureStiffness.FPaS;
            FPaS2 = earthPressureStiffness.FPaS2;
            FPaw1 = earthPressureStiffness.FPaw1;
            FPaw2 = earthPressureStiffness.FPaw2;
            FPaw3 = earthPressureStiffness.FPaw3;
            FPwd = earthPressureStiffness.FPwd;
            FPwr = earthPressureStiffness.FPwr;
            FRu = earthPressureStiffness.FRu;
            FBousq = earthPressureStiffness.FBousq;
            FPaSUniform = earthPressureStiffness.FPaSUniform;
            FPaSD = earthPressureStiffness.FPaSD;
            FPaC = earthPressureStiffness.FPaC;
            FPaT = earthPressureStiffness.FPaT;
            FPir = earthPressureStiffness.FPir;
            FPif = earthPressureStiffness.FPif;
            FPis = earthPressureStiffness.FPis;
            FPib = earthPressureStiffness.FPib;
            FP_ir = earthPressureStiffness.FP_ir;
            FKae = earthPressureStiffness.FKae;
            FKa_seis = earthPressureStiffness.FKa_seis;
            FD_Kae = earthPressureStiffness.FD_Kae;
            FPae = earthPressureStiffness.FPae;
            FKp = earthPressureStiffness.FKp;
            FPp = earthPressureStiffness.FPp;
            FPp1 = earthPressureStiffness.FPp1;
            FPp2 = earthPressureStiffness.FPp2;
            FPdepth1 = earthPressureStiffness.FPdepth1;
            FPdepth2 = earthPressureStiffness.FPdepth2;
            FPpDepth = earthPressureStiffness.FPpDepth;
            ResultAngle = earthPressureStiffness.ResultAngle;
            FaashtoFace = earthPressureStiffness.FaashtoFace;
            FLocalHeight = earthPressureStiffness.FLocalHeight;
            FPhor = earthPressureStiffness.FPhor;

            // The trial wedge lists are not copied from the source. They are created if missing,
            // or emptied otherwise, so both are empty after Copy and the wedges must be
            // recomputed.
            if (Wedge == null)
            {
                Wedge = new List<TrialWedge>();
            }
            else
            {
                Wedge.Clear();
            }
            
            if (SWedge == null)
            {
                SWedge = new List<TrialWedge>();
            }
            else
            {
                SWedge.Clear();
            }

        }

        /// <summary>
        /// Calculation of an active coefficient of pressure acc. to Coulomb theory for vertical walls or angled Walls and
        /// gravel backfill with a batter angle.
        /// </summary>
        /// <returns></returns>
        public override double CalcKa()
        {
            double Ka = 0;

            // = ((COS(Friction Angle (radians)+ Wall Angle (radians)))^2/(COS(Wall Angle (radians)))^3 * (1+sin(Friction Angle (radians))/COS(Wall Angle (radians)))^2))

            double A1 = Math.Pow(Math.Cos(this.FPhi + WallStructureStiffness.Geometry.Batter), 2);
            // Coulomb form with FPhi and the batter in radians. For example, FPhi = 30° and batter
            // 0 give A1 = cos²30° = 0.75, A2 = 1 × (1 + 0.5)² = 2.25 and Ka = 0.333.
            double A2 = Math.Pow(Math.Cos(WallStructureStiffness.Geometry.Batter), 3)* Math.Pow(1 + (Math.Sin(FPhi) / Math.Cos(WallStructureStiffness.Geometry.Batter)), 2);
            try
            {
                Ka = A1 / A2;
            }
            catch
            {
            }
            // Any result at or below zero becomes 0.001, keeping the returned coefficient
            // positive.
            if (Ka <= 0)
            {
                Ka = 0.001f;
            }
            return Ka;
        }

        #region Internal code
        internal double CalcKavh()
        {
            double Kavh = 0;
            // The standard Coulomb expression with the back-face angle fixed at π/2 (vertical) and
            // the backfill slope beta fixed at 0. The wall's real batter therefore does not enter,
            // and only FPhi and the wall friction FDelta vary.
            double batter = Math.PI / 2;
            double beta = 0;
            double j1 = Util.Square(Math.Sin(batter + FPhi));
            double j2 = Util.Square(Math.Sin(batter)) * Math.Sin(batter - FDelta);
            double j3 = Util.Square(1 + Math.Sqrt(Math.Sin(FPhi + FDelta) * Math.Sin(FPhi - beta) / (Math.Sin(batter - FDelta) * Math.Sin(batter + beta))));
            try
            {
                // Example: FPhi = 30° and FDelta = 0 give j1 = sin²120° = 0.75, j2 = 1 and j3 = (1
                // + √(0.5 × 0.5))² = 2.25. So Kavh = 0.333, the same as CalcKa gives for a
                // vertical wall.
                Kavh = j1 / (j2 * j3);
            }
            catch
            {
            }
            // Same floor as CalcKa: non-positive results become 0.001.
            if (Kavh <= 0)
            {
                Kavh = 0.001f;
            }
            return Kavh;
        }

        internal double CalcKabh()
        {
            double Kabh = 0;
            // Uses the section's stored Ka property, not FKa or a fresh CalcKa, so
            // SectionStiffness.Ka must be set first. For example, Ka = 0.333 and a batter of 10°
            // (0.1745 rad) give 0.333 × 0.985 = 0.328.
            Kabh = SectionStiffness.Ka * Math.Cos (WallStructureStiffness.Geometry.Batter);
            return Kabh;
        }
        #endregion
    }
}
