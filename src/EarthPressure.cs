/*
 * Computes lateral earth pressures for one zone of a retaining wall. That covers Coulomb and
 * Mononobe-Okabe coefficients, the soil, cohesion, surcharge, water and seismic thrust components,
 * and passive resistance at the toe. CalcEarthPressure is the entry point. It asks DoTrialWedge
 * whether the closed form will do (CalcFailurePlane, then CalcPa) or whether CalcMaxPa must sweep
 * failure-plane angles one degree apart and keep the largest total thrust. Results land in this
 * object's F-prefixed properties. They are also pushed into shared state: the wall's InternalEP,
 * the object from GetEarthPressureExternal, and GlobalVar fields and print lists. Ka and the
 * failure plane must be set before the surcharge and water terms are derived from them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace CydaZo
{
    public class EarthPressure
    {
        public double fpp;

        /// <summary>
        /// Backing store for FPaT. It may hold a negative sum of components; the property getter
        /// turns any negative into 0 when read.
        /// </summary>
        private double fpat;

        /// <summary>
        /// Backing store for FPaT_rein, with the same floor at 0 on read.
        /// </summary>
        private double fpat_rein;

        /// <summary>
        /// Backing store for FPaTSeismic, with the same floor at 0 on read.
        /// </summary>
        private double fpatSeismic;

        public static double FAlpha;

        /// <summary>
        /// Section under analysis. Its VertInterface, DesignMethod and TrialWedge flags steer many
        /// branches below. The constructor that takes only a WallStructure leaves it unset, so it
        /// must be assigned before CalcPa, either CalcKae or DoTrialWedge run.
        /// </summary>
        public Section Section { get; set; }

        /// <summary>
        /// Wall whose geometry, geometry points, soils, reinforcement and seismic settings feed
        /// every calculation. Several methods also write back into it, such as
        /// Geometry.DesignHtExt, InternalEP.FRho and GeoPts.FPLinesExt.
        /// </summary>
        public WallStructure WallStructure { get; set; }

        /// <summary>
        /// Boussinesq surcharge thrust. CalcPa and CalcPaTrialWedge add it into FPaT, while the
        /// totals built in CalcMaxPa leave it out.
        /// </summary>
        public double FBousq { get; set; }

        /// <summary>
        /// True for the internal zone, false for the external zone. The constructors set it as the
        /// negation of their external argument. It picks the height, the reference point and the
        /// shared object that the methods below use.
        /// </summary>
        public bool FZoneInternal { get; set; }

        /// <summary>
        /// Label set by CalcEarthPressure for the external zone: "Horizontal" for a slope angle of
        /// 0, otherwise "Broken" or "Sloping" depending on how the crest-line angle compares with
        /// FRho.
        /// </summary>
        public string FCase { get; set; }

        /// <summary>
        /// Height of the wall portion under analysis. Internal-zone thrusts use it as H in
        /// 0.5·γ·H²·Ka and q·Ka·H. CalcEarthPressure also uses it for the crest-line angle.
        /// </summary>
        public double FLocalHeight { get; set; }

        /// <summary>
        /// Soil friction angle in radians. Besides feeding the coefficients, it is the lower stop
        /// of the trial-angle sweep in CalcMaxPa.
        /// </summary>
        public double FPhi { get; set; }

        // Property only used for reporting of Local H Reinforced External Ka/Kah/Pa
        public double FFactoredPhi { get; set; }

        /// <summary>
        /// Cohesion. Every path subtracts a cohesion thrust c·√Ka·H from the total; example: c 100,
        /// Ka 0.25, H 10 gives 100·0.5·10 = 500.
        /// </summary>
        public double FCoh { get; set; }

        public double FCoh_rein { get; set; }

        /// <summary>
        /// Unit weight for the soil thrust 0.5·γ·H²·Ka, and for the dry part above the water line
        /// in GetWaterValues.
        /// </summary>
        public double FGamma { get; set; }

        /// <summary>
        /// Unit weight applied to the submerged part below the water line in GetWaterValues.
        /// </summary>
        public double FGammaSub { get; set; }

        public double FGammaTW { get; set; }

        /// <summary>
        /// Wall face angle in radians. CalcKa and CalcMaxPa add it to 90 degrees to get the back
        /// angle from horizontal, so 0 means a vertical back.
        /// </summary>
        public double FFaceAngle { get; set; }

        /// <summary>
        /// Backslope angle in radians, read by both CalcKae overloads and by the case label in
        /// CalcEarthPressure. CalcKa and CalcFailurePlane read the wall geometry's slope instead.
        /// </summary>
        public double FSlopeAngle { get; set; }

        /// <summary>
        /// Wall friction angle in radians. CalcMaxPa throws for a gravity wall whose back angle is
        /// at or below it.
        /// </summary>
        public double FDelta { get; set; }

        /// <summary>
        /// Angle of the critical failure plane from horizontal, in radians. It is set by
        /// CalcFailurePlane or by the selection in CalcMaxPa, and FindSlopeIntercept turns it into
        /// a ground intercept.
        /// </summary>
        public double FRho { get; set; }

        public double FRho_rein { get; set; }

        /// <summary>
        /// Set to the design height on the wall's InternalEP by CalcPa and CalcPaTrialWedge.
        /// </summary>
        public double InternalDepth { get; set; }

        /// <summary>
        /// Copy of the failure-plane angle kept under seismic analysis, written by CalcFailurePlane
        /// and by the selection in CalcMaxPa.
        /// </summary>
        public double FRho_S { get; set; }

        public double FndnFRho { get; set; }

        /// <summary>
        /// Static active coefficient. CalcKa floors it at 0.001 so later square roots stay real.
        /// CalcMaxPa overwrites it with the value recorded for the selected trial wedge.
        /// </summary>
        public double FKa { get; set; }

        public double FKa_rein { get; set; }

        /// <summary>
        /// False after CalcPa and true after CalcMaxPa, so later code can tell which path produced
        /// FKa. SetPaExternal copies it to the shared external object.
        /// </summary>
        public bool FKaTrialWedge { get; set; }

        /// <summary>
        /// Seismic coefficient kept beside FKa. CalcPa fills it from the parameterless CalcKae;
        /// CalcSeismicPa and CalcEarthPressure set it to the static Ka.
        /// </summary>
        public double FKa_seis { get; set; }

        public double FKa_seis_rein { get; set; }

        /// <summary>
        /// Soil thrust. In closed form it is 0.5·γ·H²·Ka; example: γ 120, H 10, Ka 1/3 gives 2000.
        /// </summary>
        public double FPa { get; set; }

        public double FPqSL { get; set; }

        /// <summary>
        /// Thrust from the first live-load strip. The LL2, DL and DL2 fields hold the second live
        /// strip and the two dead strips, each applied in full or prorated by how much of the strip
        /// lies over the failure wedge.
        /// </summary>
        public double FPqLL { get; set; }

        public double FPqLL2 { get; set; }

        // Uniform Surcharge
        public double FPaSUniform { get; set; }

        public double FPqDL { get; set; }

        public double FPqDL2 { get; set; }

        /// <summary>
        /// Cohesion thrust, subtracted from every total and floored at 0 in each trial row of
        /// CalcMaxPa.
        /// </summary>
        public double FPaC { get; set; }

        /// <summary>
        /// The _rein fields repeat the internal results using FKa_rein or InternalEP.FKa and the
        /// local intercept. Only the internal-zone branches assign them.
        /// </summary>
        public double FPa_rein { get; set; }

        public double FPqSL_rein { get; set; }

        public double FPqLL_rein { get; set; }

        public double FPqLL2_rein { get; set; }

        // Uniform Surcharge
        public double FPaSUniform_rein { get; set; }

        public double FPqDL_rein { get; set; }

        public double FPqDL2_rein { get; set; }

        public double FPaC_rein { get; set; }

        /// <summary>
        /// Soil thrust split at the water line by GetWaterValues. FPaw1 is the dry triangle above
        /// the line, FPaw2 the rectangle the dry overburden adds below it, and FPaw3 the submerged
        /// triangle.
        /// </summary>
        public double FPaw1 { get; set; }

        public double FPaw2 { get; set; }

        public double FPaw3 { get; set; }

        /// <summary>
        /// Driving water thrust behind the wall, 0.5·γw·h², set by CalcHydrostaticPressure.
        /// </summary>
        public double FPwd { get; set; }

        /// <summary>
        /// Water thrust in front of the wall. CalcHydrostaticPressure stores it as a negative
        /// number, so adding it to FPwd gives the net.
        /// </summary>
        public double FPwr { get; set; }

        public double FRu { get; set; }

        public double FPaw1_rein { get; set; }

        public double FPaw2_rein { get; set; }

        public double FPaw3_rein { get; set; }

        public double FPwd_rein { get; set; }

        public double FPwr_rein { get; set; }

        public double FRu_rein { get; set; }

        /// <summary>
        /// Total active thrust. Reads pass through the floor at 0 below, so a negative stored sum
        /// is reported as 0.
        /// </summary>
        public double FPaT
        {
            get 
            {
                if(fpat < 0)
                {
                    return 0;
                }
                else
                {
                    return fpat;
                }

            }
            set => fpat = value;
        }

        public double FPaT_rein
        {
            get { if(fpat_rein < 0)
                {
                    return 0;
                }
                else
                {
                    return fpat_rein;
                }
            }

            set => fpat_rein = value;
        }

        public double FPaTSeismic
        {
            get { if(fpatSeismic < 0)
                {
                    return 0;
                }
                else
                {
                    return fpatSeismic;
                }
                 }
            set => fpatSeismic = value;
        }

        /// <summary>
        /// Seismic inertia forces. CalcSeismicPa fills them from GetSeismicMass times a horizontal
        /// coefficient: FPif from wall mass, FPir from internal soil, FPis from sloping soil, and
        /// FPidl and FPidl2 from the dead strips. FP_ir is their sum.
        /// </summary>
        public double FPir { get; set; }

        public double FPif { get; set; }

        public double FPis { get; set; }

        public double FPib { get; set; }

        public double FPidl { get; set; }

        public double FPidl2 { get; set; }

        public double FP_ir { get; set; }

        /// <summary>
        /// Seismic active coefficient. FD_Kae is its increment over the static Ka, floored at 0,
        /// and FPae is the thrust from that increment.
        /// </summary>
        public double FKae { get; set; }

        public double FD_Kae { get; set; }

        public double FPae { get; set; }

        /// <summary>
        /// Passive coefficient tan²(45° + φ/2) of the foundation soil; example: φ 30° gives 3.0.
        /// </summary>
        public double FKp { get; set; }

        /// <summary>
        /// Passive thrust from CalcPp: the trapezoid (FPp1 + FPp2)/2 over the band from FPdepth1 to
        /// FPdepth2, with FPpDepth as the band thickness.
        /// </summary>
        public double FPp { get; set; }

        public double FPp1 { get; set; }

        public double FPp2 { get; set; }

        public double FPdepth1 { get; set; }

        public double FPdepth2 { get; set; }

        public double FPpDepth { get; set; }

        /// <summary>
        /// Passive resistance from CalcPpWall, the same trapezoid but measured down to the base
        /// row.
        /// </summary>
        public double FPpassiveWall { get; set; }

        public double ResultAngle { get; set; }

        public bool FaashtoFace { get; set; }

        public string FFillType { get; set; }

        public double FPhor { get; set; }

        public double FPhor_rein { get; set; }

        /// <summary>
        /// Height used by the latest thrust calculation: FLocalHeight for the internal zone, the
        /// back height for the external zone.
        /// </summary>
        public double DepthExternal { get; set; }

        /// <summary>
        /// Weight recorded in each trial row of CalcMaxPa and restored from the selected row.
        /// </summary>
        public double Weight { get; set; }

        // global results
        public double Lngth { get; set; }

        /// <summary>
        /// Trial wedges built by CalcMaxPa, one per recorded angle. Copy empties it, while
        /// CalcMaxPa only appends.
        /// </summary>
        protected List<TrialWedge> Wedge = new List<TrialWedge>();

        /// <summary>
        /// Second wedge list, emptied together with Wedge in Copy.
        /// </summary>
        protected List<TrialWedge> SWedge = new List<TrialWedge>();

        public EarthPressure()
        {
        }

        /// <summary>
        /// Builds the object for a section; the wall is taken from that section.
        /// </summary>
        public EarthPressure(Section section, bool external)
        {
            FZoneInternal = !external;
            Section = section;
            WallStructure = section.WallStructure;
        }

        /// <summary>
        /// Builds the object for a wall alone, with every static and _rein thrust result zeroed;
        /// Section stays unassigned.
        /// </summary>
        public EarthPressure(WallStructure wallStructure, bool external)
        {
            WallStructure = wallStructure;
            FPa = 0;
            FPqLL = 0;
            FPqLL2 = 0;
            FPqDL = 0;
            FPqDL2 = 0;
            FPaSUniform = 0;
            FPaC = 0;
            FPaT = 0;
            FPa_rein = 0;
            FPqLL_rein = 0;
            FPqLL2_rein = 0;
            FPqDL_rein = 0;
            FPqDL2_rein = 0;
            FPaSUniform_rein = 0;
            FPaC_rein = 0;
            FPaT_rein = 0;
            FPaw1 = 0;
            FPaw2 = 0;
            FPaw3 = 0;
            FPwr = 0;
            FPwd = 0;
            FRu = 0;
            FPhor = 0;
            FPaw1_rein = 0;
            FPaw2_rein = 0;
            FPaw3_rein = 0;
            FPwr_rein = 0;
            FPwd_rein = 0;
            FRu_rein = 0;
            FPhor_rein = 0;
            FZoneInternal = !external;
        }

        /// <summary>
        /// Builds the object for a section plus a separately supplied wall. It zeroes only the
        /// static results; the _rein fields keep their default of 0.
        /// </summary>
        public EarthPressure(Section section, WallStructure wallStructure, bool external)
        {
            Section = section;
            WallStructure = wallStructure;
            FPa = 0;
            FPqLL = 0;
            FPqLL2 = 0;
            FPqDL = 0;
            FPqDL2 = 0;
            FPaSUniform = 0;
            FPaC = 0;
            FPaT = 0;
            FPaw1 = 0;
            FPaw2 = 0;
            FPaw3 = 0;
            FPwr = 0;
            FPwd = 0;
            FRu = 0;
            FPhor = 0;
            FZoneInternal = !external;
        }

        ~EarthPressure()
        {
        }

        /// <summary>
        /// Copies soil inputs, coefficients and thrust results from source into this object.
        /// WallStructure and the _rein results are not copied, so the target keeps its own. The
        /// wedge lists are emptied rather than copied, so a copy never carries the source's trial
        /// wedges.
        /// </summary>
        public virtual void Copy(EarthPressure source)
        {
            Section = source.Section;
            FZoneInternal = source.FZoneInternal;
            FCase = source.FCase;
            FPhi = source.FPhi;
            FFactoredPhi = source.FFactoredPhi;
            FCoh = source.FCoh;
            FGamma = source.FGamma;
            FGammaSub = source.FGammaSub;
            FFaceAngle = source.FFaceAngle;
            FSlopeAngle = source.FSlopeAngle;
            FDelta = source.FDelta;
            FRho = source.FRho;
            FndnFRho = source.FndnFRho;
            FKa = source.FKa;
            FKaTrialWedge = source.FKaTrialWedge;
            FKae = source.FKae;
            FPa = source.FPa;
            FPae = source.FPae;
            FPqLL = source.FPqLL;
            FPqLL2 = source.FPqLL2;
            FPaw1 = source.FPaw1;
            FPaw2 = source.FPaw2;
            FPaw3 = source.FPaw3;
            FPwd = source.FPwd;
            FPwr = source.FPwr;
            FRu = source.FRu;
            FBousq = source.FBousq;
            FPaSUniform = source.FPaSUniform;
            FPqDL = source.FPqDL;
            FPqDL2 = source.FPqDL2;
            FPaC = source.FPaC;
            // FPaT is read through its getter, so a negative stored total arrives here as 0.
            FPaT = source.FPaT;
            FPaTSeismic = source.FPaTSeismic;
            FPir = source.FPir;
            FPif = source.FPif;
            FPis = source.FPis;
            FPib = source.FPib;
            FP_ir = source.FP_ir;
            FKae = source.FKae;
            FKa_seis = source.FKa_seis;
            FD_Kae = source.FD_Kae;
            FPae = source.FPae;
            FKp = source.FKp;
            FPp = source.FPp;
            FPp1 = source.FPp1;
            FPp2 = source.FPp2;
            FPdepth1 = source.FPdepth1;
            FPdepth2 = source.FPdepth2;
            FPpDepth = source.FPpDepth;
            ResultAngle = source.ResultAngle;
            FaashtoFace = source.FaashtoFace;
            FLocalHeight = source.FLocalHeight;
            FPhor = source.FPhor;
            // The lists are created when null and emptied otherwise, so a later sweep starts with
            // no wedges.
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
        /// Stores pa as this object's FPa, copies soil, water and cohesion results into the shared
        /// external object, and rebuilds that object's total. Surcharge components come from the
        /// wall's ExternalEP_lvlpad or ExternalEP, as GetCalcLevelingPad selects, not from this
        /// object.
        /// </summary>
        public virtual void SetPaExternal(double pa)
        {
            FPa = pa;
            EarthPressure ext = CydaZo.Routines.Routines.GetEarthPressureExternal(WallStructure);
            ext.FRho = FRho;
            ext.FPaw1 = FPaw1;
            ext.FPaw2 = FPaw2;
            ext.FPaw3 = FPaw3;
            ext.FPwd = FPwd;
            ext.FPwr = FPwr;
            ext.FPa = FPa;
            ext.FPaC = FPaC;

            bool calcLvlPd = CydaZo.Routines.Routines.GetCalcLevelingPad(WallStructure);
            if (calcLvlPd)
            {
                ext.FPqLL = WallStructure.ExternalEP_lvlpad.FPqLL;
                ext.FPqLL2 = WallStructure.ExternalEP_lvlpad.FPqLL2;
                ext.FPqDL = WallStructure.ExternalEP_lvlpad.FPqDL;
                ext.FPqDL2 = WallStructure.ExternalEP_lvlpad.FPqDL2;
                ext.FPaSUniform = WallStructure.ExternalEP_lvlpad.FPaSUniform;
            }
            else
            {
                ext.FPqLL = WallStructure.ExternalEP.FPqLL;
                ext.FPqLL2 = WallStructure.ExternalEP.FPqLL2;
                ext.FPqDL = WallStructure.ExternalEP.FPqDL;
                ext.FPqDL2 = WallStructure.ExternalEP.FPqDL2;
                ext.FPaSUniform = WallStructure.ExternalEP.FPaSUniform;
            }

            // With water and a positive front water elevation, the total uses the split soil
            // components FPaw1 to FPaw3 instead of FPa. In both cases cohesion is subtracted, and
            // the getter floors a negative result at 0. Example without water: FPa 2000, FPqLL
            // 300, FPaC 500 gives 1800.
            if(WallStructure.Geometry.Water && WallStructure.Geometry.ElevFront > 0)
            {
                ext.FPaT = ext.FPaw1 + ext.FPaw2 + ext.FPaw3 + ext.FPqLL + ext.FPqLL2 + ext.FPqDL +
                    ext.FPqDL2 + ext.FPaSUniform - ext.FPaC;
            }
            else
            {
                ext.FPaT = ext.FPa + ext.FPqLL + ext.FPqLL2 + ext.FPqDL + ext.FPqDL2 + ext.FPaSUniform - ext.FPaC;
            }

            // The external object learns which path produced the coefficient.
            ext.FKaTrialWedge = FKaTrialWedge;

            // Seismic results are copied only under seismic analysis; otherwise the external
            // object keeps its previous FKae, FPae and FPir.
            if (WallStructure.Seismic.SeismicOn)
            {
                ext.FKae = FKae;
                ext.FPae = FPae;
                ext.FPir = FPir;

            }
        }

        /// <summary>
        /// Publishes this object's Ka and failure-plane angle to the wall's InternalEP, so the
        /// internal zone's shared object reflects the latest search.
        /// </summary>
        public virtual void SetPaInternal(double pa)
        {
            // use full depth Ka in lieu of local depth Ka for LH condition, but only when local height if full depth
            // otherwise the program attempts to use full depth Ka for every local height causing the failure plane
            // for every Local H to push higher up into retained soil.
            if (GlobalVar.Preferences.FullDepthTMax && WallStructure.Geometry.DesignHt == WallStructure.Geometry.Ht)
            {
                // In the full-depth case, the angle is also published as GlobalVar.global_rho, its
                // ground intercept X as global_lf_p, and Ka as global_local_Ka. CalcPa and
                // CalcPaTrialWedge read these for the full-depth surcharge terms at later local
                // heights.
                WallStructure.InternalEP.FKa = FKa;
                WallStructure.InternalEP.FRho = FRho;
                GlobalVar.global_rho = WallStructure.InternalEP.FRho;
                GlobalVar.global_lf_p = FindSlopeIntercept(WallStructure, WallStructure.InternalEP.FRho, true).X;
                GlobalVar.global_local_Ka = WallStructure.InternalEP.FKa;
            }
            else
            {
                // Otherwise only InternalEP is updated and the globals keep the values from the
                // last full-height pass. FRho_rein receives this object's FRho.
                WallStructure.InternalEP.FKa = FKa;
                WallStructure.InternalEP.FRho = FRho;
                WallStructure.InternalEP.FKa_rein = FKa_rein;
                WallStructure.InternalEP.FRho_rein = FRho;
            }
        }

        /// <summary>
        /// Coulomb active coefficient for the back angle, FPhi, FDelta and a backslope chosen
        /// below; the result is stored in FKa and returned. Example: FPhi 30°, FDelta 0, vertical
        /// back, level slope gives theta = sin²120° = 0.75, psi = 1, dep1 = 0.25, dep2 = 2.25, so
        /// Ka = 0.333.
        /// </summary>
        public virtual double CalcKa()
        {
            double facangle, ka, psi, theta, dep1, dep2;

            // Back angle measured from horizontal: 90 degrees plus the face angle, in radians.
            facangle = 90.0 * Math.PI / 180.0 + FFaceAngle;

            double slopeAngleApplied;

            // Gravity walls always use the full backslope of the geometry.
            if (GlobalVar.Gravity)
            {
                slopeAngleApplied = WallStructure.Geometry.SlopeAngle;
            }
            else if (GlobalVar.Preferences.UseEquivalentSlope)
            {
                // Under the equivalent-slope preference, the internal zone uses the internal
                // equivalent angle. The external zone uses the external equivalent angle, unless
                // the reinforcement's bottom end (or the leveling pad's bottom back when there is
                // no reinforcement) lies at or beyond the slope crest SlopeOff; then the backfill
                // counts as level and 0 is used.
                if (FZoneInternal)
                {
                    slopeAngleApplied = WallStructure.Geometry.InternalEquivalentSlopeAngle;
                }
                else
                {
                    if (WallStructure.Reinforcing.Count > 0)
                    {
                        slopeAngleApplied = WallStructure.GeoPts.ReinEndBottom.X >= WallStructure.GeoPts.SlopeOff.X ? 0 : WallStructure.Geometry.ExternalEquivalentSlopeAngle;
                    }
                    else
                    {
                        slopeAngleApplied = WallStructure.GeoPts.BottomBackLvlPd.X >= WallStructure.GeoPts.SlopeOff.X ? 0 : WallStructure.Geometry.ExternalEquivalentSlopeAngle;
                    }
                }
            }
            else
            {
                // Without the preference the actual slope angle applies. It is again replaced by 0
                // for the external zone when the reinforcement end, or the bottom back of an
                // unreinforced wall, is at or past the crest.
                if (WallStructure.Reinforcing.Count > 0)
                {
                    slopeAngleApplied = !FZoneInternal && WallStructure.GeoPts.ReinEndBottom.X >= WallStructure.GeoPts.SlopeOff.X ? 0 : WallStructure.Geometry.SlopeAngle;
                }
                else
                {
                    slopeAngleApplied = !FZoneInternal && WallStructure.GeoPts.BottomBack.X >= WallStructure.GeoPts.SlopeOff.X ? 0 : WallStructure.Geometry.SlopeAngle;
                }
            }

            // If the slope exceeds FPhi, sin(FPhi − slope) is negative, dep1 goes negative and its
            // square root is NaN. Double arithmetic never throws, so the try below does not
            // intercept this case.
            theta = Util.Square(Math.Sin(facangle + FPhi));
            psi = Util.Square(Math.Sin(facangle)) * Math.Sin(facangle - FDelta);
            dep1 = Math.Sin(FPhi + FDelta) * Math.Sin(FPhi - slopeAngleApplied) / (Math.Sin(facangle - FDelta) * Math.Sin(facangle + slopeAngleApplied));
            dep2 = Util.Square(1.0 + Math.Sqrt(dep1));

            try
            {
                // With doubles, a zero denominator yields infinity rather than an exception.
                ka = theta / (psi * dep2);
                FKa = ka;
            }
            catch
            {
            }

            // A zero or negative coefficient is replaced by 0.001 so the square roots taken from
            // FKa later stay real; a NaN fails this test and is returned as it is.
            if (FKa <= 0)
            {
                FKa = 0.001f;
            }

            return FKa;
        }

        /// <summary>
        /// Mononobe-Okabe seismic coefficient. It uses the external soil's friction and wall
        /// friction from the wall's ExternalEP, this object's face and slope angles, the design
        /// horizontal coefficient fKh_d and the external vertical coefficient. The result is
        /// returned without being stored, and floored at 0.001. Section must be set, because the
        /// wall is taken from it.
        /// </summary>
        public virtual double CalcKae()
        {
            WallStructure ws = this.Section.WallStructure;

            double psi, phi, delta, kae;
            double theta, inertiaAngle, facangle, slopeangle, eq, kh;

            kae = 0;
            phi = ws.ExternalEP.FPhi;
            delta = ws.ExternalEP.FDelta;

            theta = 0;
            psi = 0;
            facangle = 90.0 * Util.Pi() / 180.0 + FFaceAngle;
            slopeangle = FSlopeAngle;
            // ws.ExternalSoil.SlopedWall has not been calculated yet.
            kh = ws.Seismic.fKh_d;
            // Seismic inertia angle atan(kh / (1 − kv)); example: kh 0.1, kv 0 gives about 5.71
            // degrees.
            inertiaAngle = Math.Atan(kh / (1.0 - ws.Seismic.fKvext));
            // When FPhi is smaller than the inertia angle plus the slope, the product under the
            // root is negative and theta becomes NaN.
            theta = Util.Square(1.0 + Math.Sqrt(Math.Sin(phi + delta) * Math.Sin(phi - inertiaAngle - slopeangle) / (Math.Cos(delta + slopeangle + inertiaAngle) * Math.Cos(slopeangle - FFaceAngle))));
            psi = Util.Square(Math.Cos(phi - inertiaAngle - FFaceAngle));
            eq = Math.Cos(inertiaAngle) * Util.Square(Math.Cos(FFaceAngle)) * Math.Cos(delta + FFaceAngle + inertiaAngle);

            try
            {
                kae = psi / (eq * theta);
            }
            catch
            {
            }

            // Same floor as CalcKa, so the result stays positive for later products.
            if (kae <= 0)
            {
                kae = 0.001f;
            }

            return kae;
        }

        /// <summary>
        /// Area of the soil wedge between the back of the wall or reinforcement and the failure
        /// plane; CalcPa and CalcPaTrialWedge pass it to CalcRuRatio. The plane angle comes from
        /// InternalEP for the internal zone and from the shared external object otherwise. The
        /// depth is the effective height in both zones.
        /// </summary>
        public virtual double CalcSoilArea()
        {
            double alpha, zeta, gamma, psi, soilArea, planeLength, triangleHeight, depth = 0, depth_ext = 0;

            psi = 0.0;
            soilArea = 0.0;
            depth = 0.0;

            EarthPressure ext = CydaZo.Routines.Routines.GetEarthPressureExternal(WallStructure);
            double rho;
            if (FZoneInternal)
            {
                rho = WallStructure.InternalEP.FRho;
                depth = CydaZo.Routines.Routines.GetEffectiveHeight(WallStructure, Section.VertInterface);
            }
            else
            {
                rho = ext.FRho;
                depth = CydaZo.Routines.Routines.GetEffectiveHeight(WallStructure, Section.VertInterface);
            }
            // alpha is the angle of the line from the bottom back point (gravity) or the
            // reinforcement's bottom end up to the slope crest. On level ground it falls back to
            // the face angle.
            if (WallStructure.Geometry.SlopeAngle > 0)
            {
                if (GlobalVar.Gravity)
                {
                    alpha = Math.Atan((WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.BottomBack.Y) /
                                          (WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.BottomBack.X));
                }
                else
                {
                    alpha = Math.Atan((WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.ReinEndBottom.Y) /
                                          (WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.ReinEndBottom.X));
                }
            }
            else
            {
                alpha = FFaceAngle;
            }

            // The test reads the external object's FRho in both zones. A plane steeper than the
            // crest line meets the slope before the crest, so a single triangle covers the wedge.
            if (ext.FRho > alpha)
            {
                // Triangle by the law of sines: zeta, gamma and psi are its angles, planeLength is
                // the side along the plane, and triangleHeight is the height over it. Example:
                // vertical back, level ground, rho 60°, depth 10 gives zeta 30°, gamma 60°, psi
                // 90°, planeLength 11.55, height 5, area 28.87. That equals 0.5·10·10/tan 60°.
                zeta = Math.PI / 2.0 - rho - FFaceAngle;
                gamma = rho - WallStructure.Geometry.SlopeAngle;
                psi = Math.PI / 2.0 + FFaceAngle + WallStructure.Geometry.SlopeAngle;

                // depth_ext is the slant length of the back face, depth / cos(face angle).
                depth_ext = depth / Math.Cos(FFaceAngle);
                planeLength = depth_ext * Math.Sin(psi) / Math.Sin(gamma);
                triangleHeight = depth_ext * Math.Sin(zeta);
                soilArea = 0.5 * planeLength * triangleHeight;

                // A negative area from unusual angles is floored at 0.
                if (soilArea < 0)
                {
                    soilArea = 0;
                }
            }
            else
            {
                // Flatter plane: the triangle up to the crest line is computed as above with alpha
                // in place of rho. It is kept in psi, which is reused here as a running area.
                zeta = Math.PI / 2.0 - alpha - FFaceAngle;
                gamma = alpha - WallStructure.Geometry.SlopeAngle;
                psi = Math.PI / 2.0 + FFaceAngle + WallStructure.Geometry.SlopeAngle;
                depth_ext = depth / Math.Cos(FFaceAngle);
                planeLength = depth_ext * Math.Sin(psi) / Math.Sin(gamma);
                triangleHeight = depth_ext * Math.Sin(zeta);
                psi = 0.5 * planeLength * triangleHeight;

                // The first triangle is floored at 0 before the second is added.
                if (psi < 0)
                {
                    psi = 0;
                }

                // Second triangle, between the crest line and the failure plane, added to the
                // first. Both side lengths use the height at the crest: depth plus the slope rise
                // over the horizontal run to SlopeOff.
                zeta = alpha - rho;
                planeLength = (depth + (WallStructure.GeoPts.SlopeOff.X - depth * Math.Tan(FFaceAngle)) * Math.Tan(WallStructure.Geometry.SlopeAngle)) / Math.Sin(rho);
                depth_ext = (depth + (WallStructure.GeoPts.SlopeOff.X - depth * Math.Tan(FFaceAngle)) * Math.Tan(WallStructure.Geometry.SlopeAngle)) / Math.Sin(alpha);
                triangleHeight = depth_ext * Math.Sin(zeta);
                soilArea = 0.5 * planeLength * triangleHeight + psi;

                // The combined area is floored at 0 as well.
                if (soilArea < 0)
                {
                    soilArea = 0;
                }
            }

            return soilArea;
        }

        /// <summary>
        /// Closed-form thrust for the current zone. It computes Ka, fixes the failure plane,
        /// derives ru when there is water, then builds the soil, cohesion and surcharge thrusts and
        /// their total in this object's fields. Surcharge fields are reset first, so a strip that
        /// never qualifies below stays at 0.
        /// </summary>
        public virtual void CalcPa(WallStructure wallStructure)
        {
            // Under seismic analysis, FKa_seis is also filled from the parameterless CalcKae; the
            // static FKa comes from CalcKa in both branches.
            if (wallStructure.Seismic.SeismicOn)
            {
                FKa = CalcKa();
                FKa_seis = CalcKae();
            }
            else
            {
                FKa = CalcKa();
            }

            FKaTrialWedge = false;
            FPqLL = 0;
            FPqLL2 = 0;
            FPqDL = 0;
            FPqDL2 = 0;
            FPaSUniform = 0;
            FPhor = 0;
            double ru = 1.0;
            //1. find plane of failure for unrestricted equilibrium.
            //this is used to determine the depth of water at this condition, the proper unit weight, etc.
            if (GlobalVar.Gravity)
            {
                // Gravity walls keep the plane angle on this object. Other walls store it on the
                // wall's InternalEP whatever the zone, and record the design height as the
                // internal depth.
                FRho = CalcFailurePlane(wallStructure, wallStructure.Geometry, false);
            }
            else
            {
                wallStructure.InternalEP.FRho = CalcFailurePlane(wallStructure, wallStructure.Geometry, true);
                wallStructure.InternalEP.InternalDepth = wallStructure.Geometry.DesignHt;
            }
            //2. calc ru for the resulting failure plane
            if (wallStructure.Geometry.Water)
            {
                // ru stays 1 without water. Only the water-above-base external branch uses it,
                // through SetPaExternal(ru·FPa).
                if (FZoneInternal)
                {
                    ru = CydaZo.Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), wallStructure.InternalEP.FRho, wallStructure.InternalSoil.Gamma,
                        wallStructure.InternalSoil.GammaSat, Section.VertInterface);
                }
                else if (GlobalVar.Gravity)
                {
                    ru = CydaZo.Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), FRho, wallStructure.ExternalSoil.Gamma,
                        wallStructure.ExternalSoil.GammaSat, Section.VertInterface);
                }
                else
                {
                    ru = CydaZo.Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), FRho, wallStructure.ExternalSoil.Gamma,
                        wallStructure.ExternalSoil.GammaSat, Section.VertInterface);
                }
            }
            //3. calc ah,slp and ah,lp from usual methods
            //4. locate plane of failure for restricted conditions (trial wedge)
            wallStructure.Geometry.DesignHtExt = FLocalHeight;
            // Horizontal coordinates of the start and far end of each surcharge strip, used for
            // proration below.
            double xLlOffset = wallStructure.GeoPts.LLOffset.X;
            double xDlOffset = wallStructure.GeoPts.DLOffset.X;
            double xLl2Offset = wallStructure.GeoPts.LL2Offset.X;
            double xDl2Offset = wallStructure.GeoPts.DL2Offset.X;
            double xLlWidth = wallStructure.GeoPts.LLWidth.X;
            double xLl2Width = wallStructure.GeoPts.LL2Width.X;
            double xDlWidth = wallStructure.GeoPts.DLWidth.X;
            double xDl2Width = wallStructure.GeoPts.DL2Width.X;

            // tmpRho holds a horizontal coordinate, not an angle: the X where the failure plane
            // meets the ground surface.
            double tmpRho;
            if (GlobalVar.Gravity)
            {
                // DesignHtExt has just been set to FLocalHeight, so this intercept uses that
                // height; GetBackHeight replaces it later in the external branch.
                tmpRho = FindSlopeIntercept(wallStructure, FRho, false).X;
            }
            else
            {
                // The internal zone measures from the internal plane on InternalEP at the design
                // height. The external zone uses this object's FRho.
                tmpRho = FZoneInternal ? FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X : FindSlopeIntercept(wallStructure, FRho, false).X;
            }

            if (FZoneInternal)
            {
                // Commercial program T-Wall Style FullDepth on LH 
                if (GlobalVar.Preferences.FullDepthTMax &&
                    CydaZo.Routines.Routines.GTE(wallStructure.Geometry.DesignHt, wallStructure.Geometry.Ht))

                {
                    // Full-height pass: the internal plane and its intercept are published as
                    // globals, so later local-height passes reuse the full-depth intercept for
                    // their surcharge terms.
                    FKa = CalcKa();
                    GlobalVar.global_rho = wallStructure.InternalEP.FRho;
                    GlobalVar.global_lf_p = FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X;
                    FKaTrialWedge = false;
                }
                else
                {
                    // Local-height pass: the intercept is recomputed from InternalEP.FRho, while
                    // global_lf_p keeps the value from the last full-height pass.
                    FKa = CalcKa();
                    tmpRho = FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X;
                }

                DepthExternal = FLocalHeight;
                // Example: FGamma 120, FLocalHeight 10, FKa 1/3 gives 0.5·120·100/3 = 2000.
                FPa = 0.5 * FGamma * Math.Pow(FLocalHeight, 2) * FKa;
                FPaC = FCoh * Math.Sqrt(FKa) * FLocalHeight;
                // A uniform surcharge counts only when both live loads are zero; otherwise it is
                // set to 0, so it is not added on top of them. When UniformLoad is at or below 0,
                // the field keeps the 0 set at the start.
                if (wallStructure.Geometry.UniformLoad > 0)
                {
                    if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                    {
                        FPaSUniform = wallStructure.Geometry.UniformLoad * FKa * FLocalHeight;
                    }
                    else
                    {
                        FPaSUniform = 0.0;
                    }
                }
                // The plain terms use the full-depth intercept global_lf_p, and the _rein terms
                // the local intercept tmpRho. GetLiveLoads prorates by where the strip sits
                // relative to that intercept.
                FPqLL = GetLiveLoad(wallStructure, GlobalVar.global_lf_p, FKa);
                FPqLL_rein = GetLiveLoad(wallStructure, tmpRho, FKa);
                FPqLL2 = GetLiveLoad2(wallStructure, GlobalVar.global_lf_p, FKa);
                FPqLL2_rein = GetLiveLoad2(wallStructure, tmpRho, FKa_rein);

                // Dead loads are passed the plane angle rather than an intercept. The true or
                // false flag selects the full-depth or the local geometry in FindFootingIntercept.
                FPqDL = GetDeadLoad(wallStructure, FKa, wallStructure.InternalEP.FRho, true);
                FPqDL_rein = GetDeadLoad(wallStructure, FKa_rein, wallStructure.InternalEP.FRho, false);
                FPqDL2 = GetDead2Load(wallStructure, FKa, wallStructure.InternalEP.FRho, true);
                FPqDL2_rein = GetDead2Load(wallStructure, FKa_rein, wallStructure.InternalEP.FRho, false);

                // Same soil, cohesion and uniform terms, this time with FKa_rein.
                FPa_rein = 0.5 * FGamma * Math.Pow(FLocalHeight, 2) * FKa_rein;
                FPaC_rein = FCoh * Math.Sqrt(FKa_rein) * FLocalHeight;
                if (wallStructure.Geometry.UniformLoad > 0)
                {
                    if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                    {
                        FPaSUniform_rein = wallStructure.Geometry.UniformLoad * FKa_rein * FLocalHeight;
                    }
                    else
                    {
                        FPaSUniform_rein = 0.0;
                    }
                }
            }
            else  // External condition
            {
                // External zone: the height becomes the back height, including any slope rise over
                // the reinforcement or heel, and DepthExternal records it.
                wallStructure.Geometry.DesignHtExt = GetBackHeight(wallStructure);
                DepthExternal = wallStructure.Geometry.DesignHtExt;
                // With water above the base, the thrust is split at the water level. FPa scaled by
                // ru is then published to this and the external shared object.
                if (CydaZo.Routines.Routines.CheckForWaterAboveBase(wallStructure))
                {
                    // Water above the base: GetWaterValues splits the soil thrust at the water
                    // line, and the total uses those pieces plus the water pressures.
                    FPa = 0.5 * FGamma * Math.Pow(wallStructure.Geometry.DesignHtExt, 2) * FKa;
                    GetWaterValues(wallStructure, FKa, FPa);
                    FPaC = FCoh * Math.Sqrt(FKa) * FLocalHeight;
                    if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevMSEBack.Y >= 0)
                    {
                        CalcHydrostaticPressure();
                    }
                    if (wallStructure.Geometry.Water)
                    {
                        FPaT = FPaw1 + FPaw3 + FPqLL + FPqLL2 + FPqDL + FPqDL2 + FPaSUniform + FBousq - FPaC + FPwd + FPwr;
                    }
                    // The floors keep the total and the surcharge terms from going negative before
                    // they are published.
                    if (FPaT <= 0)
                    {
                        FPaT = 0;
                    }
                    if (FPqLL < 0)
                    {
                        FPqLL = 0;
                    }
                    if (FPqDL < 0)
                    {
                        FPqDL = 0;
                    }
                    if (FPqDL2 < 0)
                    {
                        FPqDL2 = 0;
                    }
                    if (FPaT < 0)
                    {
                        FPaT = 0;
                    }

                    // SetPaExternal also stores ru·FPa as this object's FPa, so the total at the
                    // end of this branch uses the ru-scaled soil thrust. Example: ru 0.8 and FPa
                    // 2000 give 1600.
                    SetPaExternal(ru * FPa);
                }
                else
                {
                    // Dry case: thrust and cohesion over the back height. Example: γ 120, H 12, Ka
                    // 0.3 gives 0.5·120·144·0.3 = 2592.
                    FPa = 0.5 * FGamma * Math.Pow(wallStructure.Geometry.DesignHtExt, 2) * FKa;
                    FPaC = FCoh * Math.Sqrt(FKa) * wallStructure.Geometry.DesignHtExt;
                }
                // Same uniform-surcharge rule as the internal zone, applied over the back height.
                if (wallStructure.Geometry.UniformLoad > 0)
                {
                    if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                    {
                        FPaSUniform = wallStructure.Geometry.UniformLoad * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else
                    {
                        FPaSUniform = 0.0;
                    }
                }
                // Gravity walls: each strip is loaded by the Boussinesq helper, applied in full,
                // or prorated by the share of the wedge's top width it covers.
                if (GlobalVar.Gravity)
                {
                    // Calculations using internal opposite end geom lines (0 Batter Legacy)
                    Boussinesq bouss = new Boussinesq(this, Section, FZoneInternal, GlobalVar.Gravity);
                    // With a vertical interface, a live strip counts in full when its typed offset
                    // lies before the bottom back point and the intercept lies beyond it. There is
                    // no partial case here.
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.LiveLoadBoussinesq)
                        {
                            bouss.CalcBoussinesqLL1();
                        }
                        else
                        {
                            //If user typed distance is > BottomBack then distance do not take slope into account.
                            if (wallStructure.Geometry.LiveOffset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.LiveOffset)
                            {
                                FPqLL = wallStructure.Geometry.LiveLoad * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.LiveLoadBoussinesq)
                        {
                            bouss.CalcBoussinesqLL1();
                        }
                        else
                        {
                            // Sloped interface: a typed offset of 0 counts in full; otherwise the
                            // fraction (tmpRho − start)/tmpRho applies, with start taken from the
                            // geometry point. Example: tmpRho 8, start 2 gives 0.75·q·Ka·H.
                            if (wallStructure.Geometry.LiveOffset == 0 && tmpRho > wallStructure.Geometry.LiveOffset)
                            {
                                FPqLL = wallStructure.Geometry.LiveLoad * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                            else
                            {
                                if (tmpRho > xLlOffset)
                                {
                                    FPqLL = wallStructure.Geometry.LiveLoad * (tmpRho - xLlOffset) / (tmpRho) * FKa * wallStructure.Geometry.DesignHtExt;
                                }
                            }
                        }
                    }
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.LiveLoad2Boussinesq)
                        {
                            bouss.CalcBoussinesqLL2();
                        }
                        else
                        {
                            //live LL2Br is defined from face of wall and not top of block
                            if (wallStructure.Geometry.LiveLoad2Offset < wallStructure.GeoPts.BottomBack.X
                                && tmpRho > wallStructure.Geometry.LiveLoad2Offset)
                            {
                                FPqLL2 = wallStructure.Geometry.LiveLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.LiveLoad2Boussinesq)
                        {
                            bouss.CalcBoussinesqLL2();
                        }
                        else
                        {
                            // The second live strip applies in full whenever it is positive and
                            // the intercept lies beyond its typed offset; the prorated form runs
                            // only when that test fails.
                            if (wallStructure.Geometry.LiveLoad2 > 0 && tmpRho > wallStructure.Geometry.LiveLoad2Offset
                                )
                            {
                                FPqLL2 = wallStructure.Geometry.LiveLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                            else
                            {
                                if (wallStructure.Geometry.LiveLoad2 > 0 && tmpRho > xLl2Offset)
                                {
                                    FPqLL2 = wallStructure.Geometry.LiveLoad2 * (tmpRho - xLl2Offset) / (tmpRho) * FKa * wallStructure.Geometry.DesignHtExt;
                                }
                            }
                        }
                    }
                    // Dead strips follow the same full or prorated rules, with no Boussinesq
                    // option.
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.DeadOffset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.DeadOffset)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.DeadLoad > 0 && wallStructure.Geometry.DeadOffset == 0
                            && tmpRho > wallStructure.Geometry.DeadOffset)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            if (tmpRho > xDlOffset)
                            {
                                FPqDL = wallStructure.Geometry.DeadLoad * (tmpRho - xDlOffset) / (tmpRho) * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                        }
                    }
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.Dead2Offset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.Dead2Offset)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.Dead2Offset == 0 && tmpRho > wallStructure.Geometry.Dead2Offset)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            if (tmpRho > xDl2Offset)
                            {
                                FPqDL2 = wallStructure.Geometry.DeadLoad2 * (tmpRho - xDl2Offset) / (tmpRho) * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                        }
                    }
                    // The uniform surcharge covers the whole surface, so it is not prorated, and it
                    // counts only when both live loads are zero, as above.
                    if (Section.VertInterface)
                    {
                        // With a vertical interface and a nonzero live load, FPaSUniform keeps the
                        // value from the block above, which is 0 in that case.
                        if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                        {
                            FPaSUniform = wallStructure.Geometry.UniformLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                        {
                            FPaSUniform = wallStructure.Geometry.UniformLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPaSUniform = 0.0;
                        }
                    }
                }
                else
                {
                    // Reinforced walls: proration is measured from the reinforcement's top end
                    // CalcReinEndTop. The load is 0 when the intercept is at or before the strip
                    // start. It is full when the strip starts within the reinforced top and
                    // extends past the intercept.
                    if (tmpRho <= xLlOffset)
                    {
                        FPqLL = 0;
                    }
                    else if (xLlOffset <= wallStructure.GeoPts.CalcReinEndTop.X &&
                             xLlWidth > tmpRho)
                    {
                        FPqLL = wallStructure.Geometry.LiveLoad * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else
                    {
                        // Otherwise x is the part of the strip beyond the reinforcement end, taken
                        // as a fraction of the span from that end to the intercept. Example: end
                        // 10, intercept 16, strip end 13 gives x = 3 and fraction 3/6 = 0.5.
                        double x = xLlWidth - wallStructure.GeoPts.CalcReinEndTop.X;
                        if (x <= 0)
                        {
                            FPqLL = 0;
                        }
                        else if (x > tmpRho - wallStructure.GeoPts.CalcReinEndTop.X)
                        {
                            FPqLL = wallStructure.Geometry.LiveLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPqLL = wallStructure.Geometry.LiveLoad * (x) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }

                    // Second live strip, under the same three rules.
                    if (tmpRho <= xLl2Offset)
                    {
                        FPqLL2 = 0;
                    }
                    else if (xLl2Offset <= wallStructure.GeoPts.CalcReinEndTop.X &&
                             xLl2Width > tmpRho)
                    {
                        FPqLL2 = wallStructure.Geometry.LiveLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else
                    {
                        double x = xLl2Width - wallStructure.GeoPts.CalcReinEndTop.X;
                        if (x <= 0)
                        {
                            FPqLL2 = 0;
                        }
                        else if (x > tmpRho - wallStructure.GeoPts.CalcReinEndTop.X)
                        {
                            FPqLL2 = wallStructure.Geometry.LiveLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPqLL2 = wallStructure.Geometry.LiveLoad2 * (x) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                }

                // Gravity dead loads are set again under only the full-strip conditions; when none
                // holds, the values from the block above stay.
                if (GlobalVar.Gravity)
                {
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.DeadOffset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.DeadOffset)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        if (wallStructure.Geometry.Dead2Offset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.Dead2Offset)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.DeadOffset == 0 && tmpRho > wallStructure.Geometry.DeadOffset)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        if (wallStructure.Geometry.Dead2Offset == 0 && tmpRho > wallStructure.Geometry.Dead2Offset)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                }
                else
                {
                    // Reinforced dead loads follow the live-load rules. A strip ending at or
                    // before the reinforcement end matches no case and keeps the 0 set at the
                    // start.
                    if (tmpRho <= xDlOffset)
                    {
                        FPqDL = 0;
                    }
                    else if (xDlOffset <= wallStructure.GeoPts.CalcReinEndTop.X && xDlWidth > tmpRho)
                    {
                        FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else if (xDlWidth > wallStructure.GeoPts.CalcReinEndTop.X)
                    {
                        double x = xDlWidth - wallStructure.GeoPts.CalcReinEndTop.X;
                        if (x > tmpRho - wallStructure.GeoPts.CalcReinEndTop.X)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * (x) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }

                    if (tmpRho <= xDl2Offset)
                    {
                        FPqDL2 = 0;
                    }
                    else if (xDl2Offset <= wallStructure.GeoPts.CalcReinEndTop.X && xDl2Width > tmpRho)
                    {
                        FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else if (xDl2Width > wallStructure.GeoPts.CalcReinEndTop.X)
                    {
                        double x = xDl2Width - wallStructure.GeoPts.CalcReinEndTop.X;
                        if (x > tmpRho - wallStructure.GeoPts.CalcReinEndTop.X)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * (x) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                }

                // Water pressures are added only when the back water point is at or above 0.
                if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y >= 0)
                {
                    CalcHydrostaticPressure();
                }
                // The horizontal load is recorded in FPhor but is not added to FPaT.
                FPhor = wallStructure.Geometry.HorizontalLoad;
                // Total: soil, surcharges and Boussinesq thrust minus cohesion, with no water
                // terms in this sum. The floors below then set negative totals and surcharge terms
                // to 0.
                FPaT = FPa + FPqLL + FPqLL2 + FPqDL + FPqDL2 + FPaSUniform + FBousq - FPaC;
                if (FPaT <= 0)
                {
                    FPaT = 0;
                }
                if (FPa <= 0)
                {
                    FPa = 0;
                }
                if (FPqLL < 0)
                {
                    FPqLL = 0;
                }
                if (FPqDL < 0)
                {
                    FPqDL = 0;
                }
                if (FPqDL2 < 0)
                {
                    FPqDL2 = 0;
                }
                if (FPaT < 0)
                {
                    FPaT = 0;
                }
            }
        }

        /// <summary>
        /// Mononobe-Okabe coefficient for a given kh, using this object's own FPhi, FDelta and
        /// FSlopeAngle and the zone's vertical coefficient. The face angle is negated before use.
        /// The result is stored in FKae and floored at 0, not 0.001. Example: FPhi 30°, FDelta 0,
        /// vertical face, level ground, kh 0.1, kv 0 gives inertia 5.71°, psi 0.831, eq 0.990,
        /// theta 2.116, Kae 0.397.
        /// </summary>
        public virtual double CalcKae(double kh)
        {
            double psi, theta, eq;
            double phi, delta, facangle, slopeangle, inertiaAngle, kv;
            inertiaAngle = 0.0;
            psi = 0.0;
            theta = 0.0;
            eq = 0.0;
            phi = FPhi;
            delta = FDelta;
            facangle = FFaceAngle;
            slopeangle = FSlopeAngle;
            // The external vertical coefficient applies unless this is the internal zone.
            kv = WallStructure.Seismic.fKvext;
            if (FZoneInternal)
                kv = WallStructure.Seismic.fKvint;

            inertiaAngle = Math.Atan(kh / (1 - kv));
            facangle = -facangle;
            psi = Util.Square(Math.Cos(phi - inertiaAngle - facangle));
            eq = Math.Cos(inertiaAngle) * Util.Square(Math.Cos(facangle)) * Math.Cos(delta + facangle + inertiaAngle);

            // A negative radicand means the slope plus the inertia angle exceeds FPhi. theta is
            // then set to 0 and FKae to 0, instead of taking a NaN root.
            if (Math.Sin(phi + delta) * Math.Sin(phi - inertiaAngle - slopeangle) / (Math.Cos(delta + facangle + inertiaAngle) * Math.Cos(slopeangle - facangle)) >= 0)
                theta = Util.Square(1 + Math.Sqrt(Math.Sin(phi + delta) * Math.Sin(phi - inertiaAngle - slopeangle) / (Math.Cos(delta + facangle + inertiaAngle) * Math.Cos(slopeangle - facangle))));
            else
                theta = 0;

            try
            {
                if (theta == 0)
                {
                    FKae = 0;
                }
                else
                {
                    FKae = (psi / (eq * theta));
                }

            }
            catch
            {
            }

            if (FKae <= 0)
            {
                FKae = 0;
            }

            return FKae;
        }

        /// <summary>
        /// Rebuilds the component thrusts after the CalcMaxPa sweep, reusing the Ka and plane
        /// already on this object and InternalEP instead of computing new ones. CalcEarthPressure
        /// calls it right after CalcMaxPa for the internal zone when FullDepthTMax or the
        /// NCMA_09_3rd_Ed method is selected.
        /// </summary>
        public virtual void CalcPaTrialWedge(WallStructure wallStructure)
        {
            double ru = 1.0;
            // tmpRho starts at 0 and is assigned only in the internal branch, so every tmpRho test
            // in the external branch compares against 0.
            double xLlOffset, xLl2Offset, xDlOffset, xDl2Offset, xLlWidth, xLl2Width, xDlWidth, xDl2Width, tmpRho = 0;
            wallStructure.InternalEP.InternalDepth = wallStructure.Geometry.DesignHt;
            // ru is derived as in CalcPa and used only in the water-above-base external branch.
            if (wallStructure.Geometry.Water)
            {
                if (FZoneInternal)
                {
                    ru = CydaZo.Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), wallStructure.InternalEP.FRho, wallStructure.InternalSoil.Gamma,
                        wallStructure.InternalSoil.GammaSat, Section.VertInterface);
                }
                else if (GlobalVar.Gravity)
                {
                    ru = CydaZo.Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), FRho, wallStructure.ExternalSoil.Gamma,
                        wallStructure.ExternalSoil.GammaSat, Section.VertInterface);
                }
                else
                {
                    ru = CydaZo.Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), FRho, wallStructure.ExternalSoil.Gamma,
                        wallStructure.ExternalSoil.GammaSat, Section.VertInterface);
                }
            }

            xLlOffset = wallStructure.GeoPts.LLOffset.X;
            xDlOffset = wallStructure.GeoPts.DLOffset.X;
            xLl2Offset = wallStructure.GeoPts.LL2Offset.X;
            xDl2Offset = wallStructure.GeoPts.DL2Offset.X;
            xLlWidth = wallStructure.GeoPts.LLWidth.X;
            xLl2Width = wallStructure.GeoPts.LL2Width.X;
            xDlWidth = wallStructure.GeoPts.DLWidth.X;
            xDl2Width = wallStructure.GeoPts.DL2Width.X;

            if (FZoneInternal)
            {
                // At full height, the intercept and InternalEP's Ka are published to the globals.
                // At local heights only global_rho is refreshed, and global_lf_p and
                // global_local_Ka keep their full-height values.
                if (CydaZo.Routines.Routines.GTE(wallStructure.Geometry.DesignHt, wallStructure.Geometry.Ht))
                {
                    GlobalVar.global_rho = wallStructure.InternalEP.FRho;
                    tmpRho = FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X;
                    GlobalVar.global_lf_p = FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X;
                    GlobalVar.global_local_Ka = wallStructure.InternalEP.FKa;
                }
                else
                {
                    GlobalVar.global_rho = wallStructure.InternalEP.FRho;
                    tmpRho = FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X;
                }

                // The plain terms use the full-depth Ka from global_local_Ka. The _rein terms use
                // InternalEP.FKa or FKa_rein with the local intercept.
                FPa = 0.5 * FGamma * Math.Pow(FLocalHeight, 2) * GlobalVar.global_local_Ka;
                FPaC = FCoh * Math.Sqrt(GlobalVar.global_local_Ka) * FLocalHeight;
                if (wallStructure.Geometry.UniformLoad > 0)
                {
                    if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                    {
                        FPaSUniform = wallStructure.Geometry.UniformLoad * GlobalVar.global_local_Ka * FLocalHeight;
                    }
                    else
                    {
                        FPaSUniform = 0.0;
                    }
                }

                FPqLL = GetLiveLoad(wallStructure, GlobalVar.global_lf_p, GlobalVar.global_local_Ka);
                FPqLL_rein = GetLiveLoad(wallStructure, tmpRho, wallStructure.InternalEP.FKa);
                FPqLL2 = GetLiveLoad2(wallStructure, GlobalVar.global_lf_p, GlobalVar.global_local_Ka);
                FPqLL2_rein = GetLiveLoad2(wallStructure, tmpRho, wallStructure.InternalEP.FKa);

                FPqDL = GetDeadLoad(wallStructure, GlobalVar.global_local_Ka, GlobalVar.global_rho, true);
                FPqDL_rein = GetDeadLoad(wallStructure, wallStructure.InternalEP.FKa, GlobalVar.global_rho, false);
                FPqDL2 = GetDead2Load(wallStructure, GlobalVar.global_local_Ka, GlobalVar.global_rho, true);
                FPqDL2_rein = GetDead2Load(wallStructure, wallStructure.InternalEP.FKa, GlobalVar.global_rho, false);

                FPa_rein = 0.5 * FGamma * Math.Pow(FLocalHeight, 2) * FKa_rein;
                FPaC_rein = FCoh * Math.Sqrt(FKa_rein) * FLocalHeight;

                if (wallStructure.Geometry.UniformLoad > 0)
                {
                    if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                    {
                        FPaSUniform_rein = wallStructure.Geometry.UniformLoad * FKa_rein * FLocalHeight;
                    }
                    else
                    {
                        FPaSUniform_rein = 0.0;
                    }
                }
            }
            else // External condition
            {
                wallStructure.Geometry.DesignHtExt = GetBackHeight(wallStructure);
                DepthExternal = wallStructure.Geometry.DesignHtExt;
                // FPa is not recomputed before the water split here; GetWaterValues uses the FKa
                // and FPa left by the sweep.
                if (CydaZo.Routines.Routines.CheckForWaterAboveBase(wallStructure))
                {
                    GetWaterValues(wallStructure, FKa, FPa);
                    FPaC = FCoh * Math.Sqrt(FKa) * FLocalHeight;
                    if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevMSEBack.Y >= 0)
                    {
                        CalcHydrostaticPressure();
                    }
                    if (wallStructure.Geometry.Water)
                    {
                        FPaT = FPaw1 + FPaw3 + FPqLL + FPqLL2 + FPqDL + FPqDL2 + FPaSUniform + FBousq - FPaC + FPwd + FPwr;
                    }
                    if (FPaT <= 0)
                    {
                        FPaT = 0;
                    }
                    if (FPqLL < 0)
                    {
                        FPqLL = 0;
                    }
                    if (FPqDL < 0)
                    {
                        FPqDL = 0;
                    }
                    if (FPqDL2 < 0)
                    {
                        FPqDL2 = 0;
                    }
                    if (FPaT < 0)
                    {
                        FPaT = 0;
                    }

                    // As in CalcPa, this also replaces this object's FPa with ru·FPa.
                    SetPaExternal(ru * FPa);
                }
                else
                {
                    // Dry case: FPa is recomputed over the back height with the FKa from the
                    // sweep.
                    FPa = 0.5 * FGamma * Math.Pow(wallStructure.Geometry.DesignHtExt, 2) * FKa;
                    FPaC = FCoh * Math.Sqrt(FKa) * wallStructure.Geometry.DesignHtExt;
                }
                if (wallStructure.Geometry.UniformLoad > 0)
                {
                    if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                    {
                        FPaSUniform = wallStructure.Geometry.UniformLoad * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else
                    {
                        FPaSUniform = 0.0;
                    }
                }
                if (GlobalVar.Gravity)
                {
                    // Calculations using internal opposite end geom lines (0 Batter Legacy)
                    Boussinesq bouss = new Boussinesq(this, Section, FZoneInternal, GlobalVar.Gravity);
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.LiveLoadBoussinesq)
                        {
                            bouss.CalcBoussinesqLL1();
                        }
                        else
                        {
                            //If user typed distance is > BottomBack then distance do not take slope into account.
                            if (wallStructure.Geometry.LiveOffset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.LiveOffset)
                            {
                                FPqLL = wallStructure.Geometry.LiveLoad * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.LiveLoadBoussinesq)
                        {
                            bouss.CalcBoussinesqLL1();
                        }
                        else
                        {
                            if (wallStructure.Geometry.LiveOffset == 0 && tmpRho > wallStructure.Geometry.LiveOffset)
                            {
                                FPqLL = wallStructure.Geometry.LiveLoad * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                            else
                            {
                                if (tmpRho > xLlOffset)
                                {
                                    FPqLL = wallStructure.Geometry.LiveLoad * (tmpRho - xLlOffset) / (tmpRho) * FKa * wallStructure.Geometry.DesignHtExt;
                                }
                            }
                        }
                    }
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.LiveLoad2Boussinesq)
                        {
                            bouss.CalcBoussinesqLL2();
                        }
                        else
                        {
                            //live LL2Br is defined from face of wall and not top of block
                            if (wallStructure.Geometry.LiveLoad2Offset < wallStructure.GeoPts.BottomBack.X &&
                                tmpRho > wallStructure.Geometry.LiveLoad2Offset)
                            {
                                FPqLL2 = wallStructure.Geometry.LiveLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.LiveLoad2Boussinesq)
                        {
                            bouss.CalcBoussinesqLL2();
                        }
                        else
                        {
                            if (wallStructure.Geometry.LiveLoad2 > 0 && wallStructure.Geometry.LiveLoad2Offset == 0
                                && tmpRho > wallStructure.Geometry.LiveLoad2Offset)
                            {
                                FPqLL2 = wallStructure.Geometry.LiveLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                            else
                            {
                                if (wallStructure.Geometry.LiveLoad2 > 0 && tmpRho > xLl2Offset)
                                {
                                    FPqLL2 = wallStructure.Geometry.LiveLoad2 * (tmpRho - xLl2Offset) / (tmpRho) * FKa * wallStructure.Geometry.DesignHtExt;
                                }
                            }
                        }
                    }
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.DeadOffset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.DeadOffset)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.DeadLoad > 0 && wallStructure.Geometry.DeadOffset == 0
                            && tmpRho > wallStructure.Geometry.DeadOffset)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            if (tmpRho > xDlOffset)
                            {
                                FPqDL = wallStructure.Geometry.DeadLoad * (tmpRho - xDlOffset) / (tmpRho) * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                        }
                    }
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.Dead2Offset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.Dead2Offset)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.Dead2Offset == 0 && tmpRho > wallStructure.Geometry.Dead2Offset)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            if (tmpRho > xDl2Offset)
                            {
                                FPqDL2 = wallStructure.Geometry.DeadLoad2 * (tmpRho - xDl2Offset) / (tmpRho) * FKa * wallStructure.Geometry.DesignHtExt;
                            }
                        }
                    }
                    // The uniform surcharge covers the whole surface, so it is not prorated, and it
                    // counts only when both live loads are zero, as above.
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                        {
                            FPaSUniform = wallStructure.Geometry.UniformLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.LiveLoad == 0.0 && wallStructure.Geometry.LiveLoad2 == 0.0)
                        {
                            FPaSUniform = wallStructure.Geometry.UniformLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPaSUniform = 0.0;
                        }
                    }
                }
                else
                {
                    // Reinforced live strips: the partial cases here prorate the loaded length,
                    // (tmpRho − start) or (end − start), over the span from the reinforcement end
                    // to the intercept. Example: start 11, end 13, reinforcement end 10, intercept
                    // 16 gives x = 3, which is not beyond 6, so (13 − 11)/6 = 1/3.
                    if (tmpRho <= xLlOffset)
                    {
                        FPqLL = 0;
                    }
                    else if (xLlOffset <= wallStructure.GeoPts.CalcReinEndTop.X &&
                             xLlWidth > tmpRho)
                    {
                        FPqLL = wallStructure.Geometry.LiveLoad * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else
                    {
                        double x = xLlWidth - wallStructure.GeoPts.CalcReinEndTop.X;
                        if (x <= 0)
                        {
                            FPqLL = 0;
                        }
                        else if (x > tmpRho - wallStructure.GeoPts.CalcReinEndTop.X)
                        {
                            FPqLL = wallStructure.Geometry.LiveLoad * (tmpRho - xLlOffset) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPqLL = wallStructure.Geometry.LiveLoad * (xLlWidth - xLlOffset) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }

                    if (tmpRho <= xLl2Offset)
                    {
                        FPqLL2 = 0;
                    }
                    else if (xLl2Offset <= wallStructure.GeoPts.CalcReinEndTop.X &&
                             xLl2Width > tmpRho)
                    {
                        FPqLL2 = wallStructure.Geometry.LiveLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else
                    {
                        double x = xLl2Width - wallStructure.GeoPts.CalcReinEndTop.X;
                        if (x <= 0)
                        {
                            FPqLL2 = 0;
                        }
                        else if (x > tmpRho - wallStructure.GeoPts.CalcReinEndTop.X)
                        {
                            FPqLL2 = wallStructure.Geometry.LiveLoad2 * (tmpRho - xLl2Offset) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPqLL2 = wallStructure.Geometry.LiveLoad2 * (xLl2Width - xLl2Offset) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                }

                if (GlobalVar.Gravity)
                {
                    if (Section.VertInterface)
                    {
                        if (wallStructure.Geometry.DeadOffset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.DeadOffset)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        if (wallStructure.Geometry.Dead2Offset < wallStructure.GeoPts.BottomBack.X && tmpRho > wallStructure.Geometry.Dead2Offset)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                    else
                    {
                        if (wallStructure.Geometry.DeadOffset == 0 && tmpRho > wallStructure.Geometry.DeadOffset)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        if (wallStructure.Geometry.Dead2Offset == 0 && tmpRho > wallStructure.Geometry.Dead2Offset)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                }
                else
                {
                    // Reinforced dead strips use the same proration. FPqDL is not reset in this
                    // method, so a strip matching no case keeps the value left by CalcMaxPa.
                    if (tmpRho <= xDlOffset)
                    {
                        FPqDL = 0;
                    }
                    else if (xDlOffset <= wallStructure.GeoPts.CalcReinEndTop.X && xDlWidth > tmpRho)
                    {
                        FPqDL = wallStructure.Geometry.DeadLoad * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else if (xDlWidth > wallStructure.GeoPts.CalcReinEndTop.X)
                    {
                        double x = xDlWidth - wallStructure.GeoPts.CalcReinEndTop.X;
                        if (x > tmpRho - wallStructure.GeoPts.CalcReinEndTop.X)
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * (tmpRho - xDlOffset) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPqDL = wallStructure.Geometry.DeadLoad * (x) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }

                    if (tmpRho <= xDl2Offset)
                    {
                        FPqDL2 = 0;
                    }
                    else if (xDl2Offset <= wallStructure.GeoPts.CalcReinEndTop.X && xDl2Width > tmpRho)
                    {
                        FPqDL2 = wallStructure.Geometry.DeadLoad2 * FKa * wallStructure.Geometry.DesignHtExt;
                    }
                    else if (xDl2Width > wallStructure.GeoPts.CalcReinEndTop.X)
                    {
                        double x = xDl2Width - wallStructure.GeoPts.CalcReinEndTop.X;
                        if (x > tmpRho - wallStructure.GeoPts.CalcReinEndTop.X)
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * (tmpRho - xDl2Offset) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                        else
                        {
                            FPqDL2 = wallStructure.Geometry.DeadLoad2 * (x) / (tmpRho - wallStructure.GeoPts.CalcReinEndTop.X) * FKa * wallStructure.Geometry.DesignHtExt;
                        }
                    }
                }

                if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y >= 0)
                {
                    CalcHydrostaticPressure();
                }
                // Total as in CalcPa: FPhor is recorded but not summed, and water terms are not
                // included.
                FPhor = wallStructure.Geometry.HorizontalLoad;
                FPaT = FPa + FPqLL + FPqLL2 + FPqDL + FPqDL2 + FPaSUniform + FBousq - FPaC;
     
                if (FPaT <= 0)
                {
                    FPaT = 0;
                }
                if (FPa <= 0)
                {
                    FPa = 0;
                }
                if (FPqLL < 0)
                {
                    FPqLL = 0;
                }
                if (FPqDL < 0)
                {
                    FPqDL = 0;
                }
                if (FPqDL2 < 0)
                {
                    FPqDL2 = 0;
                }
                if (FPaT < 0)
                {
                    FPaT = 0;
                }
            }
        }

        /// <summary>
        /// Trial-wedge search. It sweeps the failure-plane angle down from just under the back
        /// angle in one-degree steps until it reaches FPhi, builds a TrialWedge at each angle,
        /// records this object's thrust fields, and keeps the angle with the largest total. The
        /// selection sets FRho, FKa, FPa and the surcharges; water and totals are then rebuilt and
        /// published to the internal or external shared object.
        /// </summary>
        public virtual void CalcMaxPa(Section section, WallStructure wallStructure)
        {
            Section = section;
            WallStructure = wallStructure;
            double backAngle;
            double backHeight = 0;
            double alpha, inc, startDegrees;
            double maxTotal = 0;
            int count, lastIndex, i;
            Pressure[] vals;
            TrialWedge tw = default;

            // determine local limit and reset local trial wedge  value
            if (!FZoneInternal) // external condition
            {
                // External zone: one print entry is appended per call, whether or not a matching
                // height exists; a match only decides which Add call runs.
                bool found = false;
                if (wallStructure.Seismic.SeismicOn && GlobalVar.TrialWedgeExternalSeismic != null)
                {

                    // Each Add inside the foreach is followed at once by break, so the enumerator
                    // is never advanced after the list changes.
                    foreach (GlobalVar.TrialWedgePrintSeismic pr in GlobalVar.TrialWedgeExternalSeismic)
                    {
                        if (CydaZo.Routines.Routines.EQ(pr.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                        {
                            GlobalVar.TrialWedgeExternalSeismic.Add(new GlobalVar.TrialWedgePrintSeismic("Seismic: ",
                                "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        GlobalVar.TrialWedgeExternalSeismic.Add(new GlobalVar.TrialWedgePrintSeismic("Seismic: ",
                            "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                    }
                }
                else if (GlobalVar.TrialWedgeExternal != null) // need this statement to prevent a crash or will get a null object error
                {
                    // Static list: non-gravity walls add on the first item. Gravity walls add on a
                    // height match, using DesignHt as the height when CheckTopOfWall is set. An
                    // empty list goes to the !found branch.
                    foreach (GlobalVar.TrialWedgePrint pr in GlobalVar.TrialWedgeExternal)
                    {
                        if (GlobalVar.Gravity)
                        {
                            if (GlobalVar.CheckTopOfWall)
                            {
                                if (CydaZo.Routines.Routines.EQ(pr.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                                {
                                    GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint(
                                        "Static: ", "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.DesignHt));
                                    found = true;
                                    break;
                                }
                            }
                            else if (CydaZo.Routines.Routines.EQ(pr.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                            {
                                GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint(
                                    "Static: ", "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                                found = true;
                                break;
                            }
                        }
                        else
                        {
                            GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint(
                                "Static: ", "External ", wallStructure.GeoPts.CalcReinEndBottom.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                            found = true;
                            break;

                        }
                    }
                    if (!found)
                    {
                        if (GlobalVar.Gravity)
                        {
                            GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint(
                                "Static: ", "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                        }
                        else
                            GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint(
                                "Static: ", "External ", wallStructure.GeoPts.CalcReinEndBottom.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                    }
                }
            }
            else
            {
                // Internal zone: the seismic list follows the same single-append pattern. The
                // static list gets an entry unless the wall is in its top design check.
                try
                {
                    bool found = false;
                    if (wallStructure.Seismic.SeismicOn && GlobalVar.TrialWedgeInternalSeismic != null)
                    {
                        foreach (GlobalVar.TrialWedgePrintSeismic pr in GlobalVar.TrialWedgeInternalSeismic)
                        {
                            if (CydaZo.Routines.Routines.EQ(pr.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                            {
                                GlobalVar.TrialWedgeInternalSeismic.Add(new GlobalVar.TrialWedgePrintSeismic("Seismic: ",
                                    "Internal ", wallStructure.GeoPts.BottomBack.X,
                                    wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y
                                ));
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            GlobalVar.TrialWedgeInternalSeismic.Add(new GlobalVar.TrialWedgePrintSeismic("Seismic: ",
                            "Internal ", wallStructure.GeoPts.BottomBack.X,
                            wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y
                            ));
                        }
                    }
                    else if (GlobalVar.TrialWedgeInternal != null)
                    {
                        if (!wallStructure.TopDesignCheck)
                        {
                            GlobalVar.TrialWedgeInternal.Add(new GlobalVar.TrialWedgePrint("Static: ", "Internal ",
                            wallStructure.GeoPts.BottomBack.X,
                            wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure, GlobalVar.sw is closed and cleared and the trial-wedge text file
                    // in DefaultPath is deleted; then the message is shown and the exception
                    // rethrown.
                    GlobalVar.sw.Close();
                    GlobalVar.sw = null;
                    if (File.Exists(GlobalVar.DefaultPath + "\\" + "Trial Wedge.txt"))
                    {
                        File.Delete(GlobalVar.DefaultPath + "\\" + "Trial Wedge.txt");
                    }

                    MessageBox.Show("Error " + ex.Message);
                    throw;
                }

            }

            // FPa starts at a small positive value and the surcharge thrusts at 0 before the first
            // trial wedge is built.
            FPa = 0.001f;
            FPqLL = 0;
            FPqLL2 = 0;
            FPqDL = 0;
            FPqDL2 = 0;
            if (GlobalVar.Gravity == false)
            {
                // Reinforced walls take the back angle from the geometry's Alpha. Gravity walls
                // use 90 degrees plus the face angle, which must exceed FDelta.
                backAngle = wallStructure.Geometry.Alpha;
            }
            else
            {
                backAngle = 90.0 * Util.Pi() / 180.0 + FFaceAngle;
                if (checkConditions(backAngle, FDelta))
                {
                    throw new Exception("Wall face angle cannot exceed the delta angle" + Environment.NewLine +
                                        "Increase than angle or Reduce the friction angle of the soil.");
                } 
            }

            inc = Util.Radians(1.0);
            // With a vertical gravity face (FFaceAngle 0), backAngle is 90 degrees, so the first trial
            // angle is 180 - 90 - 1 = 89 degrees.
            alpha = Util.Pi() - backAngle - inc;
            // Sweep height: the back height for a gravity wall with a vertical interface, the
            // design height for other gravity walls, and Routines.GetBackHeight for reinforced
            // walls. It is stored as DesignHtExt for the trial wedges.
            if (GlobalVar.Gravity)
            {
                if (section.VertInterface)
                    backHeight = GetBackHeight(wallStructure);
                else
                    backHeight = wallStructure.Geometry.DesignHt;
            }
            else
            {
                backHeight = CydaZo.Routines.Routines.GetBackHeight(wallStructure, Section.VertInterface);
            }


            wallStructure.Geometry.DesignHtExt = backHeight;
            count = 0;
            // Fixed capacity of 200 rows; the count equals the whole degrees between the start
            // angle and FPhi. Example: start 89°, FPhi 30° gives trials 89 down to 31, about 59
            // rows.
            vals = new Pressure[200];
            tw = null;
            // The start is rounded to a whole degree, so every trial falls on a whole degree.
            startDegrees = Math.Round(Util.Degrees(alpha));
            alpha = Util.Radians(startDegrees);

            while (alpha > FPhi)
            {
                FindSlopeIntercept(wallStructure, alpha, FZoneInternal);

                // Internal wedges start at the block depth at wall height. External ones start at
                // the bottom back point (gravity) or the reinforcement's bottom end.
                if (FZoneInternal)
                {
                    tw = new TrialWedge(this, Section, new PointF((float)CydaZo.Routines.Routines.GetBlockDepth(), (float)wallStructure.Geometry.Ht),
                        alpha, count, false, false);
                }
                else
                {
                    if (GlobalVar.Gravity)
                    {
                        tw = new TrialWedge(this, Section, wallStructure.GeoPts.BottomBack, alpha, count, true, true);
                    }
                    else
                    {
                        tw = new TrialWedge(this, Section, wallStructure.GeoPts.CalcReinEndBottom, alpha, count, true, false);
                    }
                }

                if (tw == null)
                {
                    alpha -= inc;
                }
                else 
                {
                    // The row records this object's fields as they stand right after the
                    // TrialWedge for this angle is built.
                    Wedge.Add(tw);
                    vals[count].lngth = 0;
                    vals[count].upper = alpha;
                    vals[count].ka = FKa;
                    vals[count].pa = FPa;

                    vals[count].pae = FPae;
                    vals[count].pas = FPqLL;
                    vals[count].pas2 = FPqLL2;
                    vals[count].pasUniform = FPaSUniform;
                    vals[count].pasd = FPqDL;
                    vals[count].pasd2 = FPqDL2;
                    vals[count].pac = FPaC;
                    vals[count].Weight = Weight;
                    // A negative cohesion thrust is stored as 0 in the row.
                    if (FPaC < 0)
                    {
                        vals[count].pac = 0;
                    }

                    // The ranking total is soil plus surcharges, with cohesion and water left out;
                    // a negative sum is stored as 0.
                    vals[count].total = FPa + FPqLL + FPqLL2 + FPaSUniform + FPqDL + FPqDL2;
                    if (vals[count].total < 0)
                        vals[count].total = 0;

                    // The seismic total swaps FPa for FPae and is recorded only under seismic
                    // analysis.
                    if (wallStructure.Seismic.SeismicOn)
                    {
                        vals[count].kae = FKae;
                        vals[count].totalSeismic = FPae + FPqLL + FPqLL2 + FPaSUniform + FPqDL + FPqDL2;
                        if (vals[count].totalSeismic < 0)
                            vals[count].totalSeismic = 0;
                    }

                    // Angles at or below 0.001 rad are recorded as exactly 0.
                    if (alpha > 0.001)
                    {
                        vals[count].angle = alpha;
                    }
                    else
                    {
                        vals[count].angle = 0;
                    }

                    alpha -= inc;
                    count++;
                }
            }

            lastIndex = count - 1;
            maxTotal = 0;
            // FRho first holds the angle the sweep stopped at, the first one at or below FPhi. It
            // is replaced only if an entry is selected.
            FRho = alpha;
            i = 0;

            while (i <= lastIndex)
            {
                // The test uses >= from a start of 0 and totals are never negative, so every row
                // qualifies at least once and ties go to the later, flatter angle. When all totals
                // are 0, the last trial wins.
                if ((vals[i].total >= maxTotal))
                {
                    maxTotal = vals[i].total;
                    FPa = vals[i].pa;
                    Weight = vals[i].Weight;

                    DepthExternal = FLocalHeight;
                    // Calculations using internal opposite end geom lines (0 Batter Legacy)
                    Boussinesq bouss = new Boussinesq(this, Section, FZoneInternal, GlobalVar.Gravity);
                    // Live strips come from the selected row, or are recomputed by the Boussinesq
                    // helper when that option is on for the strip.
                    if (!wallStructure.Geometry.LiveLoadBoussinesq)
                    {
                        FPqLL = vals[i].pas;
                    }
                    else
                    {
                        if (wallStructure.Geometry.LiveLoadBoussinesq)
                            bouss.CalcBoussinesqLL1();      // calculation inside the brackets
                    }
                    if (!wallStructure.Geometry.LiveLoad2Boussinesq)
                    {
                        FPqLL2 = vals[i].pas2;
                    }
                    else
                    {
                        if (wallStructure.Geometry.LiveLoad2Boussinesq)
                            bouss.CalcBoussinesqLL2();      // calculation inside the brackets
                    }

                    FPaSUniform = vals[i].pasUniform;
                    FPqDL = vals[i].pasd;
                    FPqDL2 = vals[i].pasd2;
                    FPaC = vals[i].pac;
                    // FRho takes the selected angle, also copied to FRho_S under seismic analysis.
                    FRho = vals[i].angle;
                    if (wallStructure.Seismic.SeismicOn)
                    {
                        FRho_S = FRho;
                    }

                    // this gets overwritten later in the calling function if wanted
                    FKa = vals[i].ka;
                    FPaT = vals[i].total;
                    if (wallStructure.Seismic.SeismicOn)
                    {
                        FKae = vals[i].kae;
                        FPae = vals[i].pae;
                        FPaTSeismic = vals[i].totalSeismic;
                    }
                }
                i = i + 1;
            }

            // With the back water point above 0, the water pressures are derived and the soil
            // thrust is split with the selected Ka and FPa. The total then uses the split pieces
            // plus water; otherwise it is soil and surcharges minus cohesion.
            if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y > 0)
            {
                CalcHydrostaticPressure();
            }
            if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y > 0)
            {
                GetWaterValues(wallStructure, FKa, FPa);
                FPaT = FPaw1 + FPaw2 + FPaw3 + FPqLL + FPqLL2 + FPqDL + FPqDL2 + FPaSUniform - FPaC + FPwd + FPwr;

            }
            else
            {
                FPaT = FPa + FPqLL + FPqLL2 + FPqDL + FPqDL2 + FPaSUniform - FPaC;
            }

            if (FPaT < 0)
            {
                FPaT = 0;
            }
            // Results go to the external shared object for the external zone or during a top
            // design check, otherwise to InternalEP.
            if (!FZoneInternal || wallStructure.TopDesignCheck)
            {
                SetPaExternal(FPa);
            }
            else
            {
                SetPaInternal(FPa);
            }

            if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y > 0)
            {
                CalcHydrostaticPressure();
            }
            // Marks that FKa now comes from the sweep.
            FKaTrialWedge = true;
        }

        /// <summary>
        /// Thrust of the second dead strip. It gathers the strip's start point, end X and load,
        /// finds the reinforcing layer at the design height, and delegates to GetDeadLoads; the
        /// "DL2" tag selects this strip's elevation in FindFootingIntercept.
        /// </summary>
        public double GetDead2Load(WallStructure wallStructure, double ka, double fp_angle, bool @global)
        {
            PointF dl2Offset;
            double dl2Width;
            double load;

            dl2Offset = wallStructure.GeoPts.DL2Offset;
            dl2Width = wallStructure.GeoPts.DL2Width.X;
            load = wallStructure.Geometry.DeadLoad2;
            int idx = CydaZo.Routines.Routines.FindReinforcingIndex(wallStructure, wallStructure.Geometry.DesignHt, wallStructure.Reinforcing);
            return GetDeadLoads(wallStructure, idx, dl2Offset, dl2Width, load, ka, fp_angle, @global, "DL2");
        }

        /// <summary>
        /// Same as GetDead2Load for the first dead strip, tagged "DL".
        /// </summary>
        public double GetDeadLoad(WallStructure wallStructure, double ka, double fp_angle, bool @global)
        {
            PointF dlOffset;
            double dlWidth;
            double load;

            dlOffset = wallStructure.GeoPts.DLOffset;
            dlWidth = wallStructure.GeoPts.DLWidth.X;
            load = wallStructure.Geometry.DeadLoad;
            int idx = CydaZo.Routines.Routines.FindReinforcingIndex(wallStructure, wallStructure.Geometry.DesignHt, wallStructure.Reinforcing);
            return GetDeadLoads(wallStructure, idx, dlOffset, dlWidth, load, ka, fp_angle, @global, "DL");
        }

        /// <summary>
        /// Thrust of the second live strip via GetLiveLoads; lf_p is the X where the failure plane
        /// meets the ground.
        /// </summary>
        public double GetLiveLoad2(WallStructure wallStructure, double lf_p, double ka)
        {
            double ll2Offset, ll2Width, load;
            ll2Offset = wallStructure.GeoPts.LL2Offset.X;
            ll2Width = wallStructure.GeoPts.LL2Width.X;
            load = wallStructure.Geometry.LiveLoad2;
            int idx = CydaZo.Routines.Routines.FindReinforcingIndex(wallStructure, wallStructure.Geometry.DesignHt, wallStructure.Reinforcing);
            return GetLiveLoads(wallStructure, idx, ll2Offset, ll2Width, load, lf_p, ka);
        }

        /// <summary>
        /// Thrust of the first live strip; returns 0 when no reinforcing layer is found at the
        /// design height.
        /// </summary>
        public double GetLiveLoad(WallStructure wallStructure, double lf_p, double ka)
        {
            int idx = 0;
            double llOffset, llWidth, load;
            llOffset = wallStructure.GeoPts.LLOffset.X;
            llWidth = wallStructure.GeoPts.LLWidth.X;
            load = wallStructure.Geometry.LiveLoad;
            idx = CydaZo.Routines.Routines.FindReinforcingIndex(wallStructure, wallStructure.Geometry.DesignHt, wallStructure.Reinforcing);
            if(idx < 0)
            {
                return 0.0;
            }
            return GetLiveLoads(wallStructure, idx, llOffset, llWidth, load, lf_p, ka);
        }

        /// <summary>
        /// Prorated dead-strip thrust for the internal zone. The external zone, an empty
        /// reinforcement list or a negative index give 0. The plane's X at the strip elevation,
        /// blockOffsetBot, is compared with the strip's start and end X.
        /// </summary>
        public double GetDeadLoads(WallStructure wallStructure, int idx, PointF offset1, double offsetWidth, double load, double ka,
            double fp_angle, bool @global, string dlIndex)
        {
            double dload = 0.0;
            if (wallStructure.Reinforcing.Count > 0 && idx >= 0)
            {

                double blockOffsetBot;
                PointF reinOrigin;

                reinOrigin = wallStructure.Reinforcing[idx].Origin;


                // Only the X of the intercept is used here.
                Tuple<double, double> footingIntercept = FindFootingIntercept(wallStructure, idx, fp_angle, @global, dlIndex);
                blockOffsetBot = footingIntercept.Item1;

                if (FZoneInternal)
                {
                    // A strip whose start Y is below the layer origin's Y gives 0.
                    if (offset1.Y < reinOrigin.Y)
                    {
                        return 0.0;
                    }
                    else
                    {
                        // The plane at or before the strip start gives 0. A strip extending past
                        // the plane counts in full from the bottom back point, otherwise prorated
                        // from its start. A strip ending inside the wedge is prorated by its own
                        // length. Example: bottom back 2, start 4, plane X 10, end 8 gives (8 −
                        // 4)/(10 − 2) = 0.5 of q·Ka·H.
                        if (blockOffsetBot <= offset1.X)
                        {
                            dload = 0;
                        }
                        else if (offsetWidth > blockOffsetBot)
                        {
                            if (offset1.X <= wallStructure.GeoPts.BottomBack.X)
                            {
                                dload = load * ka * FLocalHeight;
                            }
                            else
                            {
                                dload = (blockOffsetBot - offset1.X) /
                                       (blockOffsetBot - wallStructure.GeoPts.BottomBack.X) * load *
                                       ka * FLocalHeight;
                            }
                        }
                        else
                        {
                            dload = (offsetWidth - offset1.X) /
                                   (blockOffsetBot - wallStructure.GeoPts.BottomBack.X) * load *
                                   ka * FLocalHeight;
                        }
                    }
                }
            }

            return dload;
        }

        /// <summary>
        /// Point where a failure plane at fp_angle reaches the elevation of a dead strip; the run
        /// is that height divided by tan(fp_angle). Item1 is the run plus a base offset, Item2 the
        /// height. Example in the global case: strip Y 10, angle 60° gives a run of 10/1.732 =
        /// 5.77, plus the block depth.
        /// </summary>
        private Tuple<double, double> FindFootingIntercept(WallStructure wallStructure, int idx, double fp_angle, bool @global, string dlIndex)
        {
            double b_offset = 0;            
            double fpSlope = Math.Tan(fp_angle);
            double fp_off;
            double fp_Y;

            PointF reinOrigin = wallStructure.Reinforcing[idx].Origin;

            double yBack = wallStructure.Geometry.Ht - wallStructure.Geometry.DesignHt;
            double yReinOrigin = wallStructure.Geometry.Ht - reinOrigin.Y;
            double dlOffset = dlIndex == "DL" ? wallStructure.GeoPts.DLOffset.Y : wallStructure.GeoPts.DL2Offset.Y;

            // The local case measures from the local base at Ht − DesignHt and shifts the origin
            // by the batter over that height. The global case measures from the full base plus the
            // block depth.
            if (!@global)
            {
                b_offset = yBack * Math.Tan(wallStructure.Geometry.Batter);
                fp_off = (dlOffset - yBack) / fpSlope;
                fp_Y = dlOffset - yBack;

            }
            else
            {
                fp_off = dlOffset / fpSlope;
                b_offset = CydaZo.Routines.Routines.GetBlockDepth();
                fp_Y = dlOffset;
            }
            double x = fp_off + b_offset;
            double y = fp_Y;
            return new Tuple<double, double>(x, y);
            
        }

        /// <summary>
        /// Prorated live-strip thrust for the internal zone; 0 for the external zone. Measured from
        /// GradeTop: 0 if the intercept fp_p is at or before the strip start; full if the strip
        /// starts at or before GradeTop and reaches past the intercept; otherwise the covered
        /// length over the span to the intercept. Example: grade 0, start 2, end 6, intercept 8
        /// gives (6 − 2)/8 = 0.5.
        /// </summary>
        public double GetLiveLoads(WallStructure wallStructure, int idx, double offset1, double offsetWidth, double load, double fp_p, double ka)
        {
            double lload = 0;
            if (FZoneInternal)
            {
                if (fp_p <= offset1)
                {
                    lload = 0;
                }
                else if (offsetWidth > fp_p)
                {
                    if (offset1 <= wallStructure.GeoPts.GradeTop.X)
                    {
                        lload = load * ka * FLocalHeight;
                    }
                    else
                    {
                        lload = (fp_p - offset1) /
                               (fp_p - wallStructure.GeoPts.GradeTop.X) *
                               load * ka * FLocalHeight;
                    }
                }
                else
                {
                    lload = (offsetWidth - offset1) /
                           (fp_p - wallStructure.GeoPts.GradeTop.X) *
                           load * ka * FLocalHeight;
                }
            }

            return lload;
        }

        /// <summary>
        /// Height of soil acting on the back of the wedge: the design height plus the rise of any
        /// backslope above the back point. CheckTopOfWall forces the design height in the external
        /// zone.
        /// </summary>
        public virtual double GetBackHeight(WallStructure wallStructure)
        {
            double backHeight;
            if (!FZoneInternal)
            {
                //Auto test additions
                if (GlobalVar.CheckTopOfWall)
                    backHeight = wallStructure.Geometry.DesignHt;
                else if (Section.VertInterface)
                {
                    // Vertical interface: level ground, or a toe past the bottom back, adds
                    // nothing. A crest at or before the bottom back adds the full slope rise.
                    // Otherwise the rise is taken from the toe to a point DesignHt·tan(Batter)
                    // beyond the bottom back.
                    if (wallStructure.Geometry.SlopeAngle == 0 || wallStructure.GeoPts.SlopeToe.X > wallStructure.GeoPts.BottomBack.X)
                        backHeight = wallStructure.Geometry.DesignHt;
                    else if (wallStructure.GeoPts.SlopeOff.X <= wallStructure.GeoPts.BottomBack.X)
                        backHeight = wallStructure.Geometry.DesignHt + wallStructure.GeoPts.SlopeOff.Y - wallStructure.GeoPts.SlopeToe.Y;
                    else
                    {
                        //Take the toe intersect and assume it starts at zero back-intercept
                        double extra = (wallStructure.GeoPts.BottomBack.X + wallStructure.Geometry.DesignHt*Math.Tan(wallStructure.Geometry.Batter) - wallStructure.GeoPts.SlopeToe.X)
                           * Math.Tan(wallStructure.Geometry.SlopeAngle);
                        backHeight = wallStructure.Geometry.DesignHt + extra;
                    }
                }
                else if (wallStructure.Reinforcing.Count > 0)
                {
                    double extra;
                    // Reinforced walls without a vertical interface add the slope rise from the
                    // toe to the reinforcement's bottom end; the second form also adds the batter
                    // run over DesignHtExt, as the design-method bit test chooses. No toe or crest
                    // check is made here. Example: end X 8, toe X 0, tan slope 0.5 gives 4.
                    if (((int)Section.DesignMethod & 188) > 0) // NCMA 
                        extra = (wallStructure.GeoPts.CalcReinEndBottom.X - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
                    else  // AASHTO
                        extra = (wallStructure.GeoPts.CalcReinEndBottom.X + wallStructure.Geometry.DesignHtExt * Math.Tan(wallStructure.Geometry.Batter) - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
                    backHeight = wallStructure.Geometry.DesignHt + extra;
                }
                else
                {
                    backHeight = wallStructure.Geometry.DesignHt;
                }
            }
            else
            {
                // Internal zone: the same three cases as the vertical interface, measured at the
                // reinforcement's bottom end, with the batter run over DesignHt in the second
                // form.
                if (wallStructure.Geometry.SlopeAngle == 0 || wallStructure.GeoPts.SlopeToe.X > wallStructure.GeoPts.CalcReinEndBottom.X)
                    backHeight = wallStructure.Geometry.DesignHt;
                else if (wallStructure.GeoPts.SlopeOff.X <= wallStructure.GeoPts.CalcReinEndBottom.X)
                    backHeight = wallStructure.Geometry.DesignHt + (wallStructure.GeoPts.SlopeOff.Y - wallStructure.GeoPts.SlopeToe.Y);
                else
                {
                    double extra;
                    if (((int)Section.DesignMethod & 188) > 0) // NCMA 
                        extra = (wallStructure.GeoPts.CalcReinEndBottom.X - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
                    else  // AASHTO
                        extra = (wallStructure.GeoPts.CalcReinEndBottom.X + wallStructure.Geometry.DesignHt * Math.Tan(wallStructure.Geometry.Batter) - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
                    backHeight = wallStructure.Geometry.DesignHt + extra;
                }
            }
            return backHeight;
        }

        /// <summary>
        /// Passive resistance in front of the wall down to the base row, as a trapezoid of
        /// pressures between FPdepth1 and FPdepth2. Returns 0 when the passive-depth preference is
        /// off, or when passive resistance is off and no leveling pad applies. With a leveling pad
        /// and passive resistance off, FPdepth1 keeps its previous value.
        /// </summary>
        public virtual double CalcPpWall(WallStructure wallStructure, bool levelingPad)
        {
            if (GlobalVar.Preferences.PassiveDepth == false)
            {
                FPpassiveWall = 0;
                return FPpassiveWall;
            }
            if (GlobalVar.Preferences.PassiveResistance)
            {
                if (GlobalVar.Preferences.PassiveDepth == true)
                {
                    // The top of the band is the lesser of the user's passive depth and the
                    // embedment.
                    FPdepth1 = GlobalVar.Preferences.DepthForPassive < wallStructure.Geometry.Embed ? GlobalVar.Preferences.DepthForPassive : wallStructure.Geometry.Embed;
                }
                else
                {
                    FPdepth1 = wallStructure.Geometry.Embed;
                }
            }
            else if (levelingPad == false)
            {
                FPpassiveWall = 0;
                return FPpassiveWall;
            }

            // Rankine passive coefficient tan²(45° + φ/2); φ 30° gives 3.0.
            FKp = Util.Square(Math.Tan(Util.Pi() / 4.0 + wallStructure.FoundationSoil.Phi / 2.0));
            // Both pressures take the unit weight at FPdepth1. Example: γ 110, Kp 3, depths 1 and
            // 3 give p1 330, p2 990, and (330 + 990)/2·2 = 1320.
            FPp1 = Get_DensityOfFoundation(wallStructure, FPdepth1) * FPdepth1 * FKp;
            double slopedTilt = wallStructure.WallRows[wallStructure.WallRows.Count - 1].Length * Math.Tan(wallStructure.Geometry.Tilt); 
            int i = CydaZo.Routines.Routines.GetBaseIndex(wallStructure);
            // The bottom depth is the embedment below the base row's origin plus the drop from
            // tilt across the last row's length.
            FPdepth2 = (wallStructure.Geometry.Embed - wallStructure.WallRows[i].BlockOrigin.Y) + slopedTilt;
            FPp2 = Get_DensityOfFoundation(wallStructure, FPdepth1) * FPdepth2 * FKp;
            FPpDepth = FPdepth2 - FPdepth1;
            FPpassiveWall = (FPp1 + FPp2) / 2.0 * FPpDepth;
            // A negative result, for a band whose bottom lies above its top, is floored at 0.
            if (FPpassiveWall < 0)
            {
                FPpassiveWall = 0;
            }

            return FPpassiveWall;
        }

        /// <summary>
        /// Passive resistance at the leveling pad or foundation. It counts only with a concrete
        /// leveling pad or when sliding on the foundation is checked; other cases return 0. With
        /// passive resistance off, FKp is cleared but FPp is returned as last stored.
        /// </summary>
        public virtual double CalcPp(WallStructure wallStructure)
        {
            // If leveling pad
            if (!(wallStructure.LevelingPad == LevelingPdTypes.lpConcrete))
            {
                // if Standard condition
                if (!GlobalVar.Preferences.SlidingOnFoundation)
                    return 0;
            }

            if (GlobalVar.Preferences.PassiveResistance)
            {
                double depth1, depth2;
                // Depth band: only the pad thickness from the surface, or from a start depth down
                // to the embedment plus pad thickness. The start depth is the user's passive depth
                // when that is less than the embedment, else the embedment itself.
                if (!GlobalVar.Preferences.PassiveAtLevelingPad)
                {
                    depth1 = 0;
                    depth2 = wallStructure.Geometry.LpThickness;
                }
                else
                {
                    //Check if Passive depth is user-defined ... PassiveDepth==true
                    if (GlobalVar.Preferences.PassiveDepth == true && GlobalVar.Preferences.DepthForPassive >= 0)
                    {
                        if (GlobalVar.Preferences.DepthForPassive < wallStructure.Geometry.Embed)
                        {
                            depth1 = GlobalVar.Preferences.DepthForPassive;
                            depth2 = wallStructure.Geometry.Embed + wallStructure.Geometry.LpThickness;
                        }
                        else
                        {
                            depth1 = wallStructure.Geometry.Embed;
                            depth2 = wallStructure.Geometry.Embed + wallStructure.Geometry.LpThickness;
                        }
                    }
                    else
                    {
                        depth1 = wallStructure.Geometry.Embed;
                        depth2 = wallStructure.Geometry.Embed + wallStructure.Geometry.LpThickness;
                    }

                }

                // Same trapezoid as CalcPpWall; the bottom depth adds the tilt drop over the last
                // row's length.
                FKp = Util.Square(Math.Tan(Util.Pi() / 4.0 + wallStructure.FoundationSoil.Phi / 2.0));
                FPdepth1 = depth1;
                FPp1 = Get_DensityOfFoundation(wallStructure, FPdepth1) * FPdepth1 * FKp;
                double slopedTilt = wallStructure.WallRows[wallStructure.WallRows.Count - 1].Length * Math.Tan(wallStructure.Geometry.Tilt);
                FPdepth2 = depth2+slopedTilt;
                FPp2 = Get_DensityOfFoundation(wallStructure, FPdepth1) * FPdepth2 * FKp;
                FPpDepth = FPdepth2 - FPdepth1;
                FPp = (FPp1 + FPp2) / 2.0 * FPpDepth;
            }
            else
            {
                FKp = 0;
            }

            return FPp;
        }

        /// <summary>
        /// Foundation unit weight for passive pressure at a given depth. Dry ground, or water
        /// points below 0, use the moist weight. A front water elevation at or above 0 uses the
        /// buoyant weight γsat − γw.
        /// </summary>
        public virtual double Get_DensityOfFoundation(WallStructure wallStructure, double depth)
        {
            if (wallStructure == null)
            {
                throw new Exception("Wall Structure is null");
            }

            if ((wallStructure.Geometry.Water == false ||
                 (wallStructure.GeoPts.W_ElevBack.Y < 0 && wallStructure.GeoPts.W_ElevBack.Y < 0)))
            {
                return wallStructure.FoundationSoil.Gamma;
            }

            double elevFront = wallStructure.Geometry.ElevFront;

            if (elevFront >= 0)
            {
                return wallStructure.FoundationSoil.GammaSat - GlobalVar.GammaWater;
            }
            else
            {
                // A depth greater than ElevFront uses the moist weight. Other depths get a
                // depth-weighted mix of moist and buoyant weights, or 0 when the depth is 0 or
                // less.
                if (depth > wallStructure.Geometry.ElevFront)
                {
                    return wallStructure.FoundationSoil.Gamma;
                }
                else
                {
                    double dryCase = (depth - elevFront) * wallStructure.FoundationSoil.Gamma;
                    double submergedCase = elevFront * (wallStructure.FoundationSoil.GammaSat - GlobalVar.GammaWater);
                    if (depth <= 0)
                        return 0;
                    return (dryCase + submergedCase) / depth;
                }
            }
        }

        /// <summary>
        /// Closed-form angle from horizontal of the critical failure plane, allowing for backslope,
        /// wall friction FDelta and face angle. Example: FPhi 30 degrees, FDelta 0, vertical face,
        /// level ground gives tan_rho1 = 0.577, cotPhi = 1.732, f2 = 1.333, f3 = 1,
        /// atan(-0.577 + 1.155) = 30 degrees, so FRho = 60 degrees.
        /// </summary>
        public virtual double CalcFailurePlane(WallStructure wallStructure, Geometry geom, bool zinternal)
        {
            double slp_angle;
            double tanDelta;
            double tan_rho1;
            double f1, f2, f3;
            // The internal zone uses the internal equivalent slope; the external zone uses the
            // actual slope.
            if (zinternal)
            {
                slp_angle = geom.InternalEquivalentSlopeAngle;
            }
            else
            {
                slp_angle = geom.SlopeAngle;
            }

            // A slope steeper than FPhi makes tan_rho1 negative. It is clamped to 0, which zeroes
            // f1 and f2 and leaves FRho equal to FPhi.
            tan_rho1 = Math.Tan(FPhi - slp_angle);
            if (tan_rho1 < 0.0)
            {
                tan_rho1 = 0;
            }

            tanDelta = Math.Tan(FDelta - FFaceAngle);
            double cotPhi = 1 / Math.Tan(FPhi + FFaceAngle);
            // what if the face angle is -? - set to tan(Fdelta - 0) and set cotPhi to Fphi + 0;
            if (-FFaceAngle >= FPhi)
            {
                tanDelta = Math.Tan(FDelta - 0);
                cotPhi = 1 / Math.Tan(FPhi + 0);
            }
            f1 = -tan_rho1;
            f2 = tan_rho1* (tan_rho1 + cotPhi) * (1 + tanDelta * cotPhi);
            f3 = (1 + tanDelta * (tan_rho1 + cotPhi));
            FRho = Math.Atan((f1 + Math.Sqrt(f2)) / f3) + FPhi;
            // Under seismic analysis the angle is also stored in FRho_S and returned from there;
            // the value is the same.
            if (wallStructure.Seismic.SeismicOn)
            {
                FRho_S = FRho;
                return FRho_S;
            }

            return FRho;
        }

        public virtual double GetRho()
        {
            return FRho;
        }

        /// <summary>
        /// Splits the soil thrust at the water line into FPaw1 to FPaw3 using the given ka. It runs
        /// only with water and when the average of the front and MSE-back water points is above 0.
        /// dz is Ht minus the back water point's Y, the dry depth above the water.
        /// </summary>
        public void GetWaterValues(WallStructure wallStructure, double ka, double pa)
        {
            double dz = 0;
            if (wallStructure.Geometry.Water && ((wallStructure.GeoPts.W_ElevFront.Y + wallStructure.GeoPts.W_ElevMSEBack.Y) / 2.0) > 0)
            {
                if (FZoneInternal)
                {
                    dz = wallStructure.Geometry.Ht - wallStructure.GeoPts.W_ElevBack.Y;
                    // The local height lies entirely above the water, so the whole thrust is dry.
                    if (FLocalHeight <= dz)
                    {
                        FPaw1 = 0.5 * FGamma * Math.Pow(FLocalHeight, 2) * ka;
                        FPaw2 = 0;
                        FPaw3 = 0;
                    }
                    else
                    {
                        // Dry triangle above the line, then the overburden rectangle and submerged
                        // triangle below it, over the design height. Example: γ 120, γsub 57.6, Ka
                        // 1/3, DesignHt 10, dz 6 gives 720, 960 and 153.6.
                        FPaw1 = 0.5 * FGamma * Math.Pow(dz, 2) * ka;
                        FPaw2 = FGamma * dz * ka * (wallStructure.Geometry.DesignHt - dz);
                        FPaw3 = 0.5 * FGammaSub * Math.Pow((wallStructure.Geometry.DesignHt - dz), 2) * ka;
                    }
                }
                else
                {
                    // Externally, dz also gains the back height's excess over the design height,
                    // and the lower parts use DesignHtExt.
                    double diff = wallStructure.Geometry.DesignHtExt - wallStructure.Geometry.DesignHt;
                    dz = wallStructure.Geometry.Ht + diff - wallStructure.GeoPts.W_ElevBack.Y;
                    if (FLocalHeight <= dz)
                    {
                        FPaw1 = 0.5 * FGamma * Math.Pow(FLocalHeight, 2) * ka;
                        FPaw2 = 0;
                        FPaw3 = 0;
                    }
                    else
                    {
                        FPaw1 = 0.5 * FGamma * Math.Pow(dz, 2) * ka;
                        FPaw2 = FGamma * dz * ka * (wallStructure.Geometry.DesignHtExt - dz);
                        FPaw3 = 0.5 * FGammaSub * Math.Pow((wallStructure.Geometry.DesignHtExt - dz), 2) * ka;
                    }
                }

                if (dz < 0)
                {
                    dz = 0;
                }
            }
        }

        /// <summary>
        /// True when the back angle alpha is at or below the field FDelta; CalcMaxPa throws in that
        /// case.
        /// </summary>
        public bool checkConditions(double alpha, double fDelta)
        {
            if (alpha <= FDelta)
                return true;
            
            return false;
        }

        /// <summary>
        /// Point where a plane rising at angle rho from the reference point meets the ground: the
        /// grade before the slope toe, the crest level past SlopeOff, or the slope in between.
        /// Height is DesignHt for the internal zone and DesignHtExt otherwise. The reference X is
        /// the bottom back point, or for a reinforced wall's external zone, the reinforcement's
        /// bottom end.
        /// </summary>
        public virtual PointF FindSlopeIntercept(WallStructure structure, double rho, bool zoneInternal)
        {
            double slope_lat;
            double tan_rho = Math.Tan(rho);
            double toeDistance;
            double height = structure.Geometry.Ht;
            if (zoneInternal)
            {
                height = structure.Geometry.DesignHt;
                slope_lat = Math.Tan(structure.Geometry.SlopeAngle);
            }
            else
            {
                height = structure.Geometry.DesignHtExt;
                slope_lat = Math.Tan(structure.Geometry.SlopeAngle);
            }

            // Total rise of the slope, used when the plane must clear the crest.
            double slopeRise = structure.GeoPts.SlopeOff.Y - structure.GeoPts.SlopeToe.Y;

            double refPoint;
            if (zoneInternal)
            {
                refPoint = structure.GeoPts.BottomBack.X; //2nd line on the chart int analysis
            }
            else
            {
                if (GlobalVar.Gravity)
                {
                    refPoint = structure.GeoPts.BottomBack.X; // 2nd line on chart ext analysis
                }
                else
                {
                    refPoint = structure.GeoPts.CalcReinEndBottom.X; // 2nd line on chart ext analysis
                }
            }

            double x1 = height / tan_rho;
            float fpX;
            float fpY;

            // First case: the run height/tan(rho) from the reference stays at or before the toe.
            // Example: height 10, rho 60° gives a run of 5.77.
            if (slope_lat >= 0)
            {
                if (height / tan_rho + refPoint <= (structure.GeoPts.SlopeToe.X))
                {
                    //intercept with slope toe
                    x1 = height / tan_rho;
                    fpX = (float)(x1 + refPoint);
                    fpY = structure.GeoPts.SlopeToe.Y;
                }
                else if (((slopeRise + height) / tan_rho + (refPoint)) >= (structure.GeoPts.SlopeOff.X))
                {
                    //intercept with slope off
                    x1 = (slopeRise + height) / tan_rho;
                    // Past the crest the plane must also climb the full slope rise, so the run is
                    // (rise + height)/tan(rho) and Y is the crest's.
                    fpX = (float)(x1 + refPoint);
                    fpY = structure.GeoPts.SlopeOff.Y;
                }
                else
                {
                    // On the slope, solve (x − ref)·tan(rho) = height + (x − toe)·tan(slope) for
                    // x. Example: height 10, ref 8, toe 4, tan slope 0.5, tan rho 1.732 gives x =
                    // 8 + 12/1.232 = 17.74 and Y = toe Y + 6.87.
                    if (structure.GeoPts.SlopeToe.X <= refPoint)
                    {
                        fpX = (float)((height + ((refPoint) - (structure.GeoPts.SlopeToe.X)) * slope_lat) / (tan_rho - slope_lat) +
                         (refPoint));
                    }
                    else
                    {
                        // When the toe lies beyond the reference, the height is reduced by a
                        // batter term and by the toe's offset from GradeTop.
                        fpX = (float)((height * (1 - Math.Tan(structure.Geometry.Batter) * slope_lat) -
                        ((structure.GeoPts.SlopeToe.X) - (structure.GeoPts.GradeTop.X)) * slope_lat)
                        / (tan_rho - slope_lat) +
                        (refPoint));
                    }

                    if (fpX <= (structure.GeoPts.SlopeToe.X))
                    {
                        fpY = structure.GeoPts.SlopeToe.Y;
                    }
                    else
                    {
                        fpY = (float)((fpX - (structure.GeoPts.SlopeToe.X)) * slope_lat + structure.GeoPts.SlopeToe.Y);
                    }
                }
            }
            else if (slope_lat < 0)
            {
                // Falling slope: the same three cases. Past the crest, Y is adjusted from the
                // crest by the slope times the distance beyond it.
                if (height / tan_rho + refPoint <= (structure.GeoPts.SlopeToe.X))
                {
                    x1 = height / tan_rho;
                    fpX = (float)(x1 + refPoint);
                    fpY = structure.GeoPts.SlopeToe.Y;
                }
                else if (((slopeRise + height) / tan_rho + (refPoint)) >= (structure.GeoPts.SlopeOff.X))
                {
                    x1 = (slopeRise + height) / tan_rho;
                    fpX = (float)(x1 + refPoint);
                    fpY = (float)(structure.GeoPts.SlopeOff.Y - (fpX - structure.GeoPts.SlopeOff.X) * slope_lat);

                }
                else
                {
                    if (structure.GeoPts.SlopeToe.X <= refPoint)
                    {
                        fpX = (float)((height - ((refPoint) - (structure.GeoPts.SlopeToe.X)) * slope_lat) / (tan_rho - slope_lat) +
                         (refPoint));
                    }
                    else
                    {
                        toeDistance = (structure.GeoPts.SlopeToe.X) - (refPoint);
                        fpX = (float)((height - toeDistance * slope_lat) / (tan_rho - slope_lat) + (refPoint));
                    }
                    if (fpX <= (structure.GeoPts.SlopeToe.X))
                    {
                        fpY = structure.GeoPts.SlopeToe.Y;
                    }
                    else
                    {
                        fpY = (float)((fpX - (structure.GeoPts.SlopeToe.X)) * slope_lat + structure.GeoPts.SlopeToe.Y);
                    }
                }

            }
            else
            {
                fpX = (float)(x1 + refPoint);
                fpY = structure.GeoPts.SlopeToe.Y;
            }
            return new PointF(fpX, fpY);
        }

        /// <summary>
        /// Same intercept geometry as FindSlopeIntercept, with the design height throughout. For a
        /// gravity wall's external zone the reference is moved back by the crushed-stone offset.
        /// Level ground skips the slope cases and returns the run DesignHt/tan(rho) at the toe's Y.
        /// </summary>
        public virtual PointF FindGravelSlopeIntercept(WallStructure structure, double rho)
        {
            PointF gravSlpIntercept = new PointF(0, 0);
            double tan_rho = Math.Tan(rho);
            double slope_lat = Math.Tan(structure.Geometry.SlopeAngle);
            double slopeRise = structure.GeoPts.SlopeOff.Y - structure.GeoPts.SlopeToe.Y;
            double refPoint = 0;
            if (FZoneInternal)
            {
                refPoint = structure.GeoPts.BottomBack.X;
            }
            else
            {
                if (GlobalVar.Gravity)
                {
                    refPoint = structure.GeoPts.BottomBack.X + structure.InternalSoil.CrushedStoneOffset;
                }
                else
                {
                    refPoint = structure.GeoPts.CalcReinEndBottom.X;
                }
            }

            float fpX, fpY;
            double x1 = structure.Geometry.DesignHt / tan_rho;

            if (slope_lat > 0)
            {
                if ((structure.Geometry.DesignHt / tan_rho + refPoint) <= (structure.GeoPts.SlopeToe.X))
                {
                    x1 = structure.Geometry.DesignHt / tan_rho;
                    fpX = (float)(x1 + refPoint);
                    fpY = structure.GeoPts.SlopeToe.Y;
                }
                else if (((slopeRise + structure.Geometry.DesignHt) / tan_rho + refPoint) >= (structure.GeoPts.SlopeOff.X))
                {
                    x1 = (slopeRise + structure.Geometry.DesignHt) / tan_rho;
                    fpX = (float)(x1 + refPoint);
                    fpY = structure.GeoPts.SlopeOff.Y;
                }
                else
                {
                    if (structure.GeoPts.SlopeToe.X <= refPoint)
                    {
                        fpX = (float)((structure.Geometry.DesignHt + ((refPoint) - (structure.GeoPts.SlopeToe.X)) * slope_lat) / (tan_rho - slope_lat) +
                         (refPoint));
                    }
                    else
                    {
                        fpX = (float)((structure.Geometry.DesignHt * (1 - Math.Tan(structure.Geometry.Batter) * slope_lat) -
                         ((structure.GeoPts.SlopeToe.X) - (structure.GeoPts.GradeTop.X)) * slope_lat)
                         / (tan_rho - slope_lat) +
                         (refPoint));
                    }

                    if (fpX <= structure.GeoPts.SlopeToe.X)
                    {
                        fpY = structure.GeoPts.SlopeToe.Y;
                    }
                    else
                    {
                        fpY = (float)((fpX - (structure.GeoPts.SlopeToe.X)) * slope_lat + structure.GeoPts.SlopeToe.Y);
                    }
                }
            }
            else if (slope_lat < 0)
            {
                if (structure.Geometry.DesignHt / tan_rho + refPoint <= (structure.GeoPts.SlopeToe.X))
                {
                    x1 = structure.Geometry.DesignHt / tan_rho;
                    fpX = (float)(x1 + refPoint);
                    fpY = structure.GeoPts.SlopeToe.Y;
                }
                else if (((slopeRise + structure.Geometry.DesignHt) / tan_rho + refPoint) >= (structure.GeoPts.SlopeOff.X))
                {
                    x1 = (slopeRise + structure.Geometry.DesignHt) / tan_rho;
                    fpX = (float)(x1 + refPoint);
                    fpY = (float)(structure.GeoPts.SlopeOff.Y - (fpX - structure.GeoPts.SlopeOff.X) * slope_lat);

                }
                else
                {
                    if (structure.GeoPts.SlopeToe.X <= refPoint)
                    {
                        fpX = (float)((structure.Geometry.DesignHt + ((refPoint) - (structure.GeoPts.SlopeToe.X)) * slope_lat) / (tan_rho - slope_lat) +
                         (refPoint));
                    }
                    else
                    {
                        // A toe beyond the reference on a falling slope uses a separate closed
                        // form involving the batter and the typed SlopeToeOffset.
                        fpX = (float)((structure.Geometry.DesignHt * (Math.Tan(structure.Geometry.Batter) * tan_rho - 1) + (structure.Geometry.SlopeToeOffset) * tan_rho)
                        / (slope_lat - tan_rho) + (refPoint));
                    }
                    if (fpX <= structure.GeoPts.SlopeToe.X)
                    {
                        fpY = structure.GeoPts.SlopeToe.Y;
                    }
                    else
                    {
                        fpY = (float)((fpX - (structure.GeoPts.SlopeToe.X)) * slope_lat + structure.GeoPts.SlopeToe.Y);
                    }
                }

            }
            else
            {
                fpX = (float)(x1 + refPoint);
                fpY = structure.GeoPts.SlopeToe.Y;
            }

            return new PointF(fpX, fpY);
        }

        /// <summary>
        /// Decides whether the failure plane must come from trial wedges instead of the closed
        /// form, and sets GlobalVar.TrialWedge to match. Each height that needs one is recorded as
        /// a string in a TWRow list, with a parallel true in trialWedge; heights already listed are
        /// skipped. A negative backslope returns false without further checks.
        /// </summary>
        public virtual bool DoTrialWedge(bool fZoneInternal)
        {
            double inertiaAngle;
            bool found;
            int rowIndex;
            bool retval;
            int i = 0;
            string heightText;
            // Per article 8.8.3.2.1 of ASCE GI  - Always use equivalent slope:
            if (fZoneInternal)
            {
                // With the equivalent-slope preference, the internal zone never uses trial wedges.
                if (GlobalVar.Preferences.UseEquivalentSlope)
                    return false;
            }
            GlobalVar.TrialWedge = false;
            if (WallStructure.Geometry.SlopeAngle >= 0)
            {
                // Water above the base always forces trial wedges, without recording a height.
                if (CydaZo.Routines.Routines.CheckForWaterAboveBase(WallStructure))
                {
                    GlobalVar.TrialWedge = true;
                    return true;
                }
                else if (Section.TrialWedge)
                {
                    // A section flagged for trial wedges records reinforcement heights: the top
                    // layer when the list is empty, otherwise each layer whose height matches the
                    // design height within 0.001 and is not yet listed.
                    found = false;
                    if ((WallStructure.Reinforcing.Count > 0))
                    {
                        if (GlobalVar.trialWedgeExt.TWRow.Count == 0)
                        {
                            GlobalVar.trialWedgeExt.trialWedge.Add(true);
                            GlobalVar.trialWedgeExt.TWRow.Add((WallStructure.Geometry.Ht -
                                                               WallStructure
                                                                   .Reinforcing[
                                                                       WallStructure.Reinforcing.Count - 1
                                                                   ].Origin.Y).ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            for (i = WallStructure.Reinforcing.Count - 1; i >= 0; i += -1)
                            {
                                if (Math.Abs(Math.Abs(WallStructure.Geometry.Ht - WallStructure.Reinforcing[i].Origin.Y) -
                                    WallStructure.Geometry.DesignHt) < 0.001)
                                {
                                    foreach (string ts in GlobalVar.trialWedgeExt.TWRow)
                                    {
                                        heightText = (WallStructure.Geometry.Ht -
                                                                               WallStructure
                                                                                   .Reinforcing[
                                                                                       i
                                                                                   ].Origin.Y).ToString("F2");

                                        if (heightText == ts)
                                        {
                                            found = true;
                                        }
                                    }
                                    if (found)
                                    {
                                        continue;
                                    }

                                    GlobalVar.trialWedgeExt.trialWedge.Add(true);
                                    GlobalVar.trialWedgeExt.TWRow.Add((WallStructure.Geometry.Ht -
                                                                       WallStructure
                                                                           .Reinforcing[
                                                                               i
                                                                           ].Origin.Y).ToString("F2"));
                                }
                            }
                        }

                        retval = true;
                    }
                    else
                    {
                        retval = true;
                    }

                    return retval;
                }
                else
                {
                    // Internal heuristics: AASHTO without the trial-wedge preference opts out. A
                    // toe beyond the grade top, a crest within 3·Ht, a slope above the external φ,
                    // or φ − slope − inertia below 0 triggers trial wedges. So does a live or dead
                    // strip starting past the grade top or ending within 2·Ht, unless Boussinesq
                    // is used.
                    if (fZoneInternal)
                    {

                        if (CydaZo.Routines.Routines.IsAASHTOMethod(Section))
                        {
                            if (!GlobalVar.Preferences.TrialWedge)
                            {
                                GlobalVar.TrialWedge = false;

                                return false;
                            }
                        }

                        // VERY IMPORTANT IF THIS CONDITION DUES NOT EXISTS THEN THE ALGORITHM FOR DETERMINING STABILITY
                        // DOES NOT USE THE SLOPE AND GROSLY UNDERESTIMATES THE SOIL LOAD!
                        // IT IS ALREADY TAKEN INTO ACCOUNT IN A CALC WHERE IT IS IN THE LEVEL NOT LOGICAL!
                        if (WallStructure.Geometry.SlopeAngle > 0 && !GlobalVar.TrialWedge)
                        {
                            if (WallStructure.GeoPts.SlopeToe.X > WallStructure.GeoPts.GradeTop.X || WallStructure.GeoPts.SlopeOff.X < 3 * WallStructure.Geometry.Ht)
                            {
                                GlobalVar.TrialWedge = true;
                            }
                            if ((WallStructure.Geometry.SlopeAngle > WallStructure.ExternalSoil.Phi || WallStructure.GeoPts.SlopeOff.X < 3 * WallStructure.Geometry.Ht)
                                && !GlobalVar.TrialWedge)
                            {
                                GlobalVar.TrialWedge = true;
                            }
                            if (WallStructure.Seismic.SeismicOn)
                            {
                                // Internal inertia angle atan(kh / (1 − kv)) from the internal
                                // seismic coefficients.
                                inertiaAngle = Math.Atan(WallStructure.Seismic.fKhint / (1.0 - WallStructure.Seismic.fKvint));
                                if (WallStructure.ExternalSoil.Phi - WallStructure.Geometry.SlopeAngle - inertiaAngle < 0 && !GlobalVar.TrialWedge)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }
                        }

                        if (!WallStructure.Geometry.LiveLoadBoussinesq && !WallStructure.Geometry.LiveLoad2Boussinesq)
                        {
                            if (WallStructure.Geometry.LiveLoad > 0 && !GlobalVar.TrialWedge)
                            {
                                if (WallStructure.GeoPts.LLOffset.X > WallStructure.GeoPts.GradeTop.X ||
                                    WallStructure.GeoPts.LLOffset.X + WallStructure.GeoPts.LLWidth.X < 2 * WallStructure.Geometry.Ht)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }
                            if (WallStructure.Geometry.LiveLoad2 > 0 && !GlobalVar.TrialWedge)
                            {
                                if (WallStructure.GeoPts.LL2Offset.X > WallStructure.GeoPts.GradeTop.X ||
                                    WallStructure.GeoPts.LL2Offset.X + WallStructure.GeoPts.LL2Width.X < 2 * WallStructure.Geometry.Ht)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }
                            if (WallStructure.Geometry.DeadLoad > 0 && !GlobalVar.TrialWedge)
                            {
                                if (WallStructure.GeoPts.DLOffset.X > WallStructure.GeoPts.GradeTop.X ||
                                    WallStructure.GeoPts.DLOffset.X + WallStructure.GeoPts.DLWidth.X < 2 * WallStructure.Geometry.Ht)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }
                        }


                    }
                    else if (Math.Abs(WallStructure.Geometry.SlopeAngle) > 0)
                    {
                        // External zone with a nonzero slope: a crest within about three heights,
                        // a toe behind the wall or reinforcement, a slope steeper than φ, or φ −
                        // slope below 0 triggers trial wedges. Under seismic analysis the inertia
                        // angle is also subtracted in that last test.
                        if (GlobalVar.Gravity)
                        {
                            if ((WallStructure.GeoPts.SlopeOff.X > WallStructure.GeoPts.GradeTop.X &&
                                 WallStructure.GeoPts.SlopeOff.X < 3 * FLocalHeight) || WallStructure.GeoPts.SlopeToe.X > WallStructure.GeoPts.GradeTop.X)
                            {
                                GlobalVar.TrialWedge = true;
                            }

                            if (WallStructure.Geometry.SlopeAngle > WallStructure.ExternalSoil.Phi)
                            {
                                GlobalVar.TrialWedge = true;
                            }
                        }
                        else
                        {
                            if ((WallStructure.GeoPts.SlopeOff.X > WallStructure.GeoPts.ReinEndBottom.X &&
                                 WallStructure.GeoPts.SlopeOff.X < 3f * WallStructure.GeoPts.GradeTop.Y + WallStructure.GeoPts.ReinEndBottom.X)
                                || WallStructure.GeoPts.SlopeToe.X > WallStructure.GeoPts.ReinEndBottom.X)
                            {
                                GlobalVar.TrialWedge = true;
                            }

                            if (WallStructure.Geometry.SlopeAngle > WallStructure.ExternalSoil.Phi)
                            {
                                GlobalVar.TrialWedge = true;
                            }
                        }


                        if (WallStructure.Seismic.SeismicOn)
                        {
                            inertiaAngle = Math.Atan(WallStructure.Seismic.fKhext / (1 - WallStructure.Seismic.fKvext));
                            if (WallStructure.ExternalSoil.Phi - WallStructure.Geometry.SlopeAngle - inertiaAngle < 0)
                            {
                                GlobalVar.TrialWedge = true;
                            }
                        }
                        else
                        {
                            if (WallStructure.ExternalSoil.Phi - WallStructure.Geometry.SlopeAngle < 0)
                            {
                                GlobalVar.TrialWedge = true;
                            }
                        }
                    }

                    // Surcharges for either zone: a first live strip starting more than the
                    // Util.ft_mt(0.1) margin past the grade top or the reinforcement end triggers
                    // it, as does any strip ending within 3·DesignHt, unless Boussinesq is used.
                    // Inside the gravity branch, only the end position of the dead and second live
                    // strips decides.
                    if (GlobalVar.Gravity)
                    {
                        if (!WallStructure.Geometry.LiveLoadBoussinesq && !WallStructure.Geometry.LiveLoad2Boussinesq)
                        {
                            if (WallStructure.Geometry.LiveLoad > 0)
                            {
                                if ((WallStructure.GeoPts.LLOffset.X > (WallStructure.GeoPts.GradeTop.X + Util.ft_mt(0.1))) ||
                                    WallStructure.GeoPts.LLOffset.X + WallStructure.GeoPts.LLWidth.X < 3 * WallStructure.Geometry.DesignHt)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }

                            if (WallStructure.Geometry.DeadLoad > 0 && !GlobalVar.TrialWedge)
                            {
                                if ((!GlobalVar.Gravity &&
                                     WallStructure.GeoPts.DLOffset.X > (WallStructure.GeoPts.GradeTop.X + Util.ft_mt(0.1))) ||
                                    WallStructure.GeoPts.DLOffset.X + WallStructure.GeoPts.DLWidth.X < 3 * WallStructure.Geometry.DesignHt)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }

                            if (WallStructure.Geometry.LiveLoad2 > 0 && !GlobalVar.TrialWedge)
                            {
                                if ((!GlobalVar.Gravity &&
                                     WallStructure.GeoPts.LL2Offset.X >
                                     (WallStructure.GeoPts.GradeTop.X + Util.ft_mt(0.1))) ||
                                    WallStructure.GeoPts.LL2Offset.X + WallStructure.GeoPts.LL2Width.X < 3 * WallStructure.Geometry.DesignHt)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        //extra offset 0.1 only causes a incorrect analysis when the the reinforcing is 0.1 feet from the wall.
                        if (!WallStructure.Geometry.LiveLoadBoussinesq && !WallStructure.Geometry.LiveLoad2Boussinesq)
                        {
                            if (WallStructure.Geometry.LiveLoad > 0)
                            {
                                if ((WallStructure.GeoPts.LLOffset.X > (WallStructure.GeoPts.ReinEndTop.X + Util.ft_mt(0.1))) ||
                                    WallStructure.GeoPts.LLOffset.X + WallStructure.GeoPts.LLWidth.X < 3 * WallStructure.Geometry.DesignHt)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }

                            if (WallStructure.Geometry.DeadLoad > 0 && !GlobalVar.TrialWedge)
                            {
                                if ((!GlobalVar.Gravity &&
                                     (WallStructure.GeoPts.DLOffset.X >
                                      (WallStructure.GeoPts.ReinEndTop.X + Util.ft_mt(0.1)))) ||
                                    WallStructure.GeoPts.DLOffset.X + WallStructure.GeoPts.DLWidth.X < 3 * WallStructure.Geometry.DesignHt)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }

                            if (WallStructure.Geometry.LiveLoad2 > 0 && !GlobalVar.TrialWedge)
                            {
                                if ((!GlobalVar.Gravity &&
                                     (WallStructure.GeoPts.LL2Offset.X >
                                      (WallStructure.GeoPts.ReinEndTop.X + Util.ft_mt(0.1)))) ||
                                    WallStructure.GeoPts.LL2Offset.X + WallStructure.GeoPts.LL2Width.X < 3 * WallStructure.Geometry.DesignHt)
                                {
                                    GlobalVar.TrialWedge = true;
                                }
                            }
                        }
                    }

                    // When triggered, the height is recorded: reinforced internal zones write to
                    // trialWedge, all others to trialWedgeExt. A full-height pass records the
                    // design height directly; other passes go through the matching reinforcement
                    // layers or, for gravity walls, each block row not at the design height.
                    if (!GlobalVar.TrialWedge)
                    {
                        return false;
                    }
                    else
                    {
                        found = false;
                        rowIndex = 0;
                        if (fZoneInternal && !GlobalVar.Gravity)
                        {
                            if (CydaZo.Routines.Routines.EQ(WallStructure.Geometry.Ht, WallStructure.Geometry.DesignHt))
                            {
                                foreach (string ts in GlobalVar.trialWedge.TWRow)
                                {
                                    // Heights are compared as two-decimal strings, so values equal
                                    // to two decimals count as the same row.
                                    if (WallStructure.Geometry.DesignHt.ToString("F2") == ts)
                                    {
                                        found = true;
                                    }
                                }

                                if (!found)
                                {
                                    GlobalVar.trialWedge.trialWedge.Add(true);
                                    GlobalVar.trialWedge.TWRow.Add((WallStructure.Geometry.DesignHt.ToString("F2")));
                                }
                            }
                            else
                            {
                                if ((GlobalVar.trialWedge.TWRow.Count > 0))
                                {
                                    for (i = WallStructure.Reinforcing.Count - 1; i >= 0; i += -1)
                                    {
                                        if (CydaZo.Routines.Routines.EQ(WallStructure.Geometry.Ht - WallStructure.Reinforcing[i].Origin.Y,
                                            WallStructure.Geometry.DesignHt))
                                        {
                                            rowIndex = i;
                                            foreach (string ts in GlobalVar.trialWedge.TWRow)
                                            {
                                                heightText = (WallStructure.Geometry.Ht - WallStructure.Reinforcing[i].Origin.Y).ToString("F2");

                                                if (heightText == ts)
                                                {
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    for (i = WallStructure.Reinforcing.Count - 1; i >= 0; i += -1)
                                    {
                                        if (CydaZo.Routines.Routines.EQ(WallStructure.Geometry.Ht - WallStructure.Reinforcing[i].Origin.Y,
                                            WallStructure.Geometry.DesignHt))
                                        {
                                            rowIndex = i;
                                        }
                                    }

                                }

                                if (!found)
                                {
                                    GlobalVar.trialWedge.trialWedge.Add(true);
                                    heightText = (WallStructure.Geometry.Ht -
                                                                           WallStructure
                                                                               .Reinforcing[
                                                                                   rowIndex
                                                                               ].Origin.Y).ToString("F2");

                                    GlobalVar.trialWedge.TWRow.Add(heightText);
                                }
                            }
                        }
                        else
                        {
                            if (CydaZo.Routines.Routines.EQ(WallStructure.Geometry.Ht, WallStructure.Geometry.DesignHt) && GlobalVar.trialWedgeExt != null)
                            {
                                foreach (string ts in GlobalVar.trialWedgeExt.TWRow)
                                {
                                    if (WallStructure.Geometry.DesignHt.ToString("F2") == ts)
                                    {
                                        found = true;
                                    }
                                }

                                if (!found)
                                {
                                    GlobalVar.trialWedgeExt.trialWedge.Add(true);
                                    GlobalVar.trialWedgeExt.TWRow.Add(
                                       (WallStructure.Geometry.DesignHt.ToString("F2")));
                                }
                            }
                            else
                            {
                                if (!GlobalVar.Gravity)
                                {
                                    for (i = WallStructure.Reinforcing.Count - 1; i >= 0; i += -1)
                                    {
                                        if (CydaZo.Routines.Routines.EQ(WallStructure.Geometry.DesignHt,
                                            WallStructure.Geometry.Ht - WallStructure.Reinforcing[i].Origin.Y))
                                        {
                                            continue;
                                        }

                                        rowIndex = i;
                                        foreach (string ts in GlobalVar.trialWedgeExt.TWRow)
                                        {
                                            heightText =
                                                (WallStructure.Geometry.Ht -
                                                              WallStructure.Reinforcing[i].Origin.Y).ToString("F2");
                                            if (heightText == ts)
                                            {
                                                found = true;
                                            }
                                        }

                                        if (found)
                                        {
                                            continue;
                                        }

                                        GlobalVar.trialWedgeExt.trialWedge.Add(true);
                                        GlobalVar.trialWedgeExt.TWRow.Add(
                                            (WallStructure.Geometry.Ht -
                                                          WallStructure
                                                              .Reinforcing[
                                                                  rowIndex
                                                              ].Origin.Y).ToString("F2"));
                                    }
                                }
                                else
                                {
                                    // Gravity walls reset found for each row, so each unlisted row
                                    // height is appended once.
                                    for (i = 0; i < WallStructure.WallRows.Count; i++)
                                    {
                                        found = false;
                                        if (CydaZo.Routines.Routines.EQ(WallStructure.Geometry.DesignHt,
                                            WallStructure.Geometry.Ht - WallStructure.WallRows[i].BlockOrigin.Y))
                                        {
                                            continue;
                                        }

                                        rowIndex = i;
                                        foreach (string ts in GlobalVar.trialWedgeExt.TWRow)
                                        {
                                            heightText =
                                                (WallStructure.Geometry.Ht -
                                                 WallStructure.WallRows[i].BlockOrigin.Y).ToString("F2");
                                            if (heightText == ts)
                                            {
                                                found = true;
                                            }
                                        }

                                        if (found)
                                        {
                                            continue;
                                        }

                                        GlobalVar.trialWedgeExt.trialWedge.Add(true);
                                        GlobalVar.trialWedgeExt.TWRow.Add(
                                            (WallStructure.Geometry.Ht -
                                             WallStructure.WallRows[i].BlockOrigin.Y).ToString("F2"));
                                    }
                                }
                            }
                        }

                        return GlobalVar.TrialWedge; // we always want the trial wedge value to be displayed if no other condition exists...
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Entry point for one height: runs the trial-wedge sweep or the closed form for the
        /// current zone and, for the external zone, classifies the backslope case in FCase.
        /// </summary>
        public virtual void CalcEarthPressure(double localHt)
        {
            EarthPressure ext = CydaZo.Routines.Routines.GetEarthPressureExternal(WallStructure);
           
            double dz;

            // The shared external object is attached to this wall if it has none yet.
            if (ext.WallStructure == null)
                ext.WallStructure = WallStructure;
            // dz is the rise from the top grade point to the slope crest, used for the crest-line
            // angle.
            dz = WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.GradeTop.Y;

            if (FZoneInternal)
            {
                // Internal zone: FKa_seis starts from the current Ka. With FullDepthTMax or the
                // NCMA_09_3rd_Ed method, the sweep is followed by CalcPaTrialWedge to rebuild the
                // components; otherwise the sweep or CalcPa runs alone.
                FKa_seis = FKa;
                if (GlobalVar.Preferences.FullDepthTMax || Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
                {
                    if (DoTrialWedge(FZoneInternal))
                    {
                        CalcMaxPa(Section, WallStructure);
                        CalcPaTrialWedge(WallStructure);
                    }
                    else
                    {
                        CalcPa(WallStructure);
                    }
                }
                else
                {
                    if (DoTrialWedge(FZoneInternal))
                    {
                        CalcMaxPa(Section, WallStructure);
                    }
                    else
                    {
                        CalcPa(WallStructure);
                    }
                }
            }
            else
            {
                // External zone: the external object's plane is set from the actual slope before
                // either path runs.
                ext.FRho = ext.CalcFailurePlane(WallStructure, WallStructure.Geometry, false);

                // gr is 90 degrees minus the angle whose tangent is the run FLocalHeight·tan(face)
                // + SlopeLength over the rise FLocalHeight + dz. Example: height 10, vertical
                // face, SlopeLength 10, dz 5 gives tan 0.667 and gr 56.3°; with FRho 60° the case
                // is "Sloping".
                double tan_psi_gr = (FLocalHeight * Math.Tan(FFaceAngle) + WallStructure.Geometry.SlopeLength )
                    / (FLocalHeight + dz);
                double gr = Math.PI / 2.0 - Math.Atan(tan_psi_gr);

                // Reinforced walls compute only at full height or above one block height; lower
                // heights run nothing and keep their previous results. After CalcPa, the external
                // plane is recomputed with the internal equivalent slope.
                if (GlobalVar.Gravity == false)  //Comply with AASHTO figure 3.11.5.4-1 (SLOPING EXTERNAL CONDITION)
                {
                    if (CydaZo.Routines.Routines.GTE(WallStructure.Geometry.DesignHt, (WallStructure.Geometry.Ht)))
                    {
                        if (DoTrialWedge(FZoneInternal))
                        {
                            CalcMaxPa(Section, WallStructure);
                        }
                        else
                        {
                            CalcPa(WallStructure);
                            ext.FRho = ext.CalcFailurePlane(WallStructure, WallStructure.Geometry, true);
                        }
                    }
                    else if (WallStructure.Geometry.DesignHt > CydaZo.Routines.Routines.GetBlockHeight())
                    {
                        if (DoTrialWedge(FZoneInternal))
                        {
                            CalcMaxPa(Section, WallStructure);
                        }
                        else
                        {
                            CalcPa(WallStructure);
                            ext.FRho = ext.CalcFailurePlane(WallStructure, WallStructure.Geometry, true);
                        }
                    }

                }
                else
                {
                    // Gravity walls without trial wedges also get CalcSeismicPa under seismic
                    // analysis.
                    if (DoTrialWedge(FZoneInternal))
                    {
                        CalcMaxPa(Section, WallStructure);
                    }
                    else
                    {

                        CalcPa(WallStructure);

                        ext.FRho = ext.CalcFailurePlane(WallStructure, WallStructure.Geometry, true);
                        if (WallStructure.Seismic.SeismicOn)
                        {
                            CalcSeismicPa();
                        }
                    }
                }

                // A slope angle equal to 0 within tolerance is "Horizontal"; otherwise gr above
                // FRho gives "Broken", else "Sloping".
                if (!CydaZo.Routines.Routines.EQ(FSlopeAngle, 0))
                {
                    if (gr > FRho)
                    {
                        FCase = "Broken";
                    }
                    else
                    {
                        FCase = "Sloping";
                    }
                }
                else
                {
                    FCase = "Horizontal";
                }
            }
        }

        /// <summary>
        /// Seismic increment thrust and inertia forces; returns at once when seismic analysis is
        /// off. At full height the five inertia forces are GetSeismicMass results times the
        /// internal kh. The Kae increment over Ka then gives FPae = 0.5·γ·H²·(Kae − Ka). The
        /// plane's intercept is stored in the wall's FPLinesExt or FPLinesInt.
        /// </summary>
        public virtual void CalcSeismicPa()
        {
            if (!WallStructure.Seismic.SeismicOn)
            {
                return;
            }

            if ((CydaZo.Routines.Routines.EQ(WallStructure.Geometry.DesignHt, WallStructure.Geometry.Ht)))
            {
                FPif = GetSeismicMass(1) * WallStructure.Seismic.fKhint;
                FPir = GetSeismicMass(2) * WallStructure.Seismic.fKhint;
                FPis = GetSeismicMass(3) * WallStructure.Seismic.fKhint;
                FPidl = GetSeismicMass(4) * WallStructure.Seismic.fKhint;
                FPidl2 = GetSeismicMass(5) * WallStructure.Seismic.fKhint;
                FP_ir = FPif + FPir + FPis + FPidl + FPidl2;
            }

            double ka1;
            if (FZoneInternal)
            {
                FKa = ka1 = CalcKa();
                FKa_seis = ka1;
                // KaeCalc returns 0 near a slope, which makes the increment 0 here. Example: γ
                // 120, H 10, Kae 0.397, Ka 0.333 gives 0.5·120·100·0.064 = 384.
                FKae = KaeCalc(WallStructure.Seismic.fKhint, WallStructure.GeoPts.BottomBack.X, true);
                if (FKae >= FKa_seis)
                {
                    FD_Kae = FKae - FKa_seis;
                }
                else
                {
                    FD_Kae = 0;
                }

                FPae = 0.5 * WallStructure.InternalSoil.Gamma * Util.Square(WallStructure.Geometry.DesignHt) * FD_Kae;
            }
            else
            {
                // do default seismic analysis if there is no trial wedge...
                if (!DoTrialWedge(FZoneInternal))
                {
                    // External zone without trial wedges recomputes Ka and Kae; with trial wedges,
                    // the FKae from CalcMaxPa is kept.
                    FKa = ka1 = CalcKa();
                    FKa_seis = ka1;
                    FKae = KaeCalc(WallStructure.Seismic.fKhext, GlobalVar.Gravity
                        ? WallStructure.GeoPts.BottomBack.X
                        : WallStructure.GeoPts.CalcReinEndBottom.X, true);
                }

                // The increment is floored at 0, so a Kae below Ka adds no seismic thrust.
                FD_Kae = FKae - FKa;
                if (FD_Kae < 0)
                {
                    FD_Kae = 0;
                }

                // Reinforced walls use the mechanical height; gravity walls use FLocalHeight.
                if (!GlobalVar.Gravity)
                {
                    FPae = 0.5 * WallStructure.ExternalSoil.Gamma *
                           Util.Square(WallStructure.GetMechanicalHt()) * FD_Kae;
                }
                else
                {
                    FPae = 0.5 * WallStructure.ExternalSoil.Gamma * Util.Square(FLocalHeight) * FD_Kae;
                }

                if (GlobalVar.Gravity)
                {
                    // Gravity inertia covers the first two weight entries, or three with the
                    // PifGravity preference; the other inertia terms are 0.
                    if (GlobalVar.Preferences.PifGravity)
                    {
                        FPif = (WallStructure.ResultData.Weight[0] + WallStructure.ResultData.Weight[1] + WallStructure.ResultData.Weight[2]) *
                               WallStructure.Seismic.fKhext;
                    }
                    else
                    {
                        FPif = (WallStructure.ResultData.Weight[0] + WallStructure.ResultData.Weight[1]) * WallStructure.Seismic.fKhext;
                    }

                    FPir = 0;
                    FPis = 0;
                    FPidl = 0;
                    FPidl2 = 0;
                }

                FP_ir = FPif + FPir + FPis + FPidl + FPidl2;
                // Water pressures are refreshed when the back water point is above 0.
                if (WallStructure.Geometry.Water && (WallStructure.GeoPts.W_ElevBack.Y > 0 || WallStructure.GeoPts.W_ElevBack.Y > 0))
                {
                    CalcHydrostaticPressure();
                }
            }

            if (!FZoneInternal)
                WallStructure.GeoPts.FPLinesExt = FindSlopeIntercept(WallStructure, FRho, FZoneInternal);
            else
                WallStructure.GeoPts.FPLinesInt = FindSlopeIntercept(WallStructure, FRho, FZoneInternal);
        }

        /// <summary>
        /// Mass or weight term for one inertia force, chosen by idx: 1 wall, 2 internal soil, 3
        /// sloping soil, 4 and 5 the two dead strips. Any other idx gives 0, and a wall with fewer
        /// than two rows gives 0 for every idx.
        /// </summary>
        public virtual double GetSeismicMass(int idx)
        {
            if (!(WallStructure.WallRows.Count > 1))
            {
                return 0;
            }

            double wallMass = 0;
            double faceAngle;
            double mass;

            // Gravity walls sum row density × height × length, plus each soil block as a triangle,
            // or as a trapezoid when its top width stays positive after subtracting height ×
            // sin(face + tilt). Reinforced walls take the first two vertical results instead.
            if (GlobalVar.Gravity)
            {
                foreach (Row row in WallStructure.WallRows)
                {
                    wallMass += row.Density_M * row.Height_M * row.Length;
                }

                faceAngle = WallStructure.ExternalEP.FFaceAngle;
                foreach (SoilBlock block in WallStructure.SoilBlocks)
                {
                    if (!(WallStructure.SoilBlocks.Count > 0))
                    {
                    }
                    else
                    {
                        double tip;
                        double @base;
                        double area;
                        if (block.BottomWidth - block.Height * Math.Sin(Math.Abs(faceAngle) + WallStructure.Geometry.Tilt) <= 0)
                        {
                            tip = 0;
                            @base = block.BottomWidth;
                            area = 0.5 * @base * block.Height;
                            wallMass += area * block.Density;
                        }
                        else
                        {
                            tip = block.BottomWidth - block.Height * Math.Sin(Math.Abs(faceAngle) + WallStructure.Geometry.Tilt);
                            @base = block.BottomWidth;
                            area = 0.5 * (tip + @base) * block.Height;
                            wallMass += area * block.Density;
                        }
                    }
                }
            }
            else
            {
                wallMass = WallStructure.ResultData.Vert[0] + WallStructure.ResultData.Vert[1];
            }

            mass = 0;
            switch (idx)
            {
                case 1:
                    {
                        mass = wallMass;
                        break;
                    }

                case 2:
                    {
                        {
                            // Soil mass within half the mechanical height behind the face, for
                            // reinforced walls only; gravity walls get 0. Example: H 10, batter 0,
                            // γ 120 gives (0 + 5·10)·120 = 6000.
                            if (!GlobalVar.Gravity)
                            {
                                mass = (0.5 * WallStructure.GetMechanicalHt() * Math.Tan(WallStructure.Geometry.Batter) * WallStructure.GetMechanicalHt() +
                                      (0.5 * WallStructure.GetMechanicalHt() - WallStructure.GetMechanicalHt() * Math.Tan(WallStructure.Geometry.Batter)) * WallStructure.GetMechanicalHt()) *
                                     WallStructure.InternalSoil.Gamma;

                            }
                        }
                        break;
                    }

                case 3:
                    {
                        // Level ground has no sloping soil mass.
                        if (WallStructure.Geometry.SlopeAngle == 0)
                        {
                            mass = 0;
                            return mass;
                        }

                        // Sloping soil over half the mechanical height. A long slope gives a
                        // triangle over that width less the second row's length; a shorter slope
                        // gives its own triangle plus the rectangle beyond it.
                        if (WallStructure.Geometry.SlopeLength > WallStructure.GetMechanicalHt() / 2)
                        {
                            mass = 0.5 * WallStructure.InternalSoil.Gamma * Util.Square(WallStructure.GetMechanicalHt() / 2 - WallStructure.WallRows[1].Length) *
                                            Math.Tan(WallStructure.Geometry.SlopeAngle);
                        }
                        else
                        {
                            mass = 0.5 * WallStructure.ExternalSoil.Gamma * Util.Square(WallStructure.Geometry.SlopeLength) *
                                            Math.Tan(WallStructure.Geometry.SlopeAngle) + WallStructure.Geometry.SlopeLength * Math.Tan(WallStructure.Geometry.SlopeAngle) *
                                            (WallStructure.GetMechanicalHt() / 2 - WallStructure.Geometry.SlopeLength) * WallStructure.ExternalSoil.Gamma;
                        }

                        break;
                    }

                case 4:
                    {
                        // Dead strip within half the mechanical height: 0 if it starts beyond that
                        // mark or is unloaded; the part up to the mark if it extends past it;
                        // otherwise its own length times the load, floored at 0. A start or width
                        // exactly at the mark matches no case and gives 0.
                        if (WallStructure.Geometry.DeadOffset > WallStructure.GetMechanicalHt() / 2 || WallStructure.Geometry.DeadLoad == 0)
                        {
                            mass = 0;
                        }
                        else if (WallStructure.Geometry.DeadOffset < WallStructure.GetMechanicalHt() / 2 && WallStructure.Geometry.DeadWidth > WallStructure.GetMechanicalHt() / 2)
                        {
                            mass = WallStructure.Geometry.DeadLoad * (WallStructure.GetMechanicalHt() / 2 - WallStructure.Geometry.DeadOffset);
                        }
                        // should be correct.. but this value not used in seismic mass anywheyway..
                        else if (WallStructure.Geometry.DeadOffset < WallStructure.GetMechanicalHt() / 2 && WallStructure.Geometry.DeadWidth < WallStructure.GetMechanicalHt() / 2)
                        {
                            if (WallStructure.Geometry.DeadLoad * (WallStructure.Geometry.DeadWidth - WallStructure.Geometry.DeadOffset) < 0)
                            {
                                mass = 0;
                            }
                            else
                            {
                                mass = WallStructure.Geometry.DeadLoad * (WallStructure.Geometry.DeadWidth - WallStructure.Geometry.DeadOffset);
                            }
                        }

                        break;
                    }

                case 5:
                    {
                        if (WallStructure.Geometry.Dead2Offset > WallStructure.GetMechanicalHt() / 2 || WallStructure.Geometry.DeadLoad2 == 0)
                        {
                            mass = 0;
                        }
                        else if (WallStructure.Geometry.Dead2Offset < WallStructure.GetMechanicalHt() / 2 && WallStructure.Geometry.Dead2Width > WallStructure.GetMechanicalHt() / 2)
                        {
                            mass = WallStructure.Geometry.DeadLoad2 * (WallStructure.GetMechanicalHt() / 2 - WallStructure.Geometry.Dead2Offset);
                        }
                        // should be correct.. but this value not used in seismic mass anywheyway..
                        else if (WallStructure.Geometry.Dead2Offset < WallStructure.GetMechanicalHt() / 2 && WallStructure.Geometry.Dead2Width < WallStructure.GetMechanicalHt() / 2)
                        {

                            if (WallStructure.Geometry.DeadLoad2 * (WallStructure.Geometry.Dead2Width - WallStructure.Geometry.Dead2Offset) < 0)
                            {
                                mass = 0;
                            }
                            else
                            {
                                mass = WallStructure.Geometry.DeadLoad2 * (WallStructure.Geometry.Dead2Width - WallStructure.Geometry.Dead2Offset);
                            }
                        }

                        break;
                    }
            }
            return mass;

        }

        /// <summary>
        /// Mononobe-Okabe coefficient using the zone's kh and kv from the wall's seismic settings;
        /// the internal zone first refreshes InternalEP.FRho. Returns 0 when a positive slope has
        /// its crest within 2·DesignHt or its toe more than the Util.ft_mt(0.5) margin past the
        /// grade top.
        /// </summary>
        public virtual double KaeCalc(double kh, double baselen, bool ext)
        {
            double inertiaAngle = 0;

            if (FZoneInternal)
            {
                inertiaAngle = Math.Atan(WallStructure.Seismic.fKhint / (1.0 - WallStructure.Seismic.fKvint));
            }
            else
            {
                inertiaAngle = Math.Atan(WallStructure.Seismic.fKhext / (1.0 - WallStructure.Seismic.fKvext));
            }
            double slopeAngle = WallStructure.Geometry.SlopeAngle;
            if (FZoneInternal)
            {
                WallStructure.InternalEP.FRho = CalcFailurePlane(WallStructure, WallStructure.Geometry, true);
            }
            FindSlopeIntercept(WallStructure, GetRho(), FZoneInternal);
            bool toeBeyondTop = WallStructure.GeoPts.SlopeToe.X > WallStructure.GeoPts.GradeTop.X + Util.ft_mt(0.5);

            bool nearSlope = false;
            if (slopeAngle > 0)
            {
                nearSlope = (WallStructure.GeoPts.SlopeOff.X < 2 * WallStructure.Geometry.DesignHt || toeBeyondTop);
            }
            if (!nearSlope)
            {
                double theta = Util.Square(Math.Cos(FPhi - inertiaAngle + FFaceAngle));
                double fAngle = Math.Cos(inertiaAngle) * Util.Square(Math.Cos(FFaceAngle)) *
                                Math.Cos(FDelta - FFaceAngle + inertiaAngle);
                double d1 = Math.Cos(FDelta - FFaceAngle + inertiaAngle) * Math.Cos(slopeAngle + FFaceAngle);
                double d2;
                // When FPhi minus inertia and slope is not positive, d2 is 0, the root term
                // vanishes, and the result is theta/fAngle.
                d2 = FPhi - inertiaAngle - slopeAngle > 0
                    ? Math.Sin(FPhi + FDelta) * Math.Sin(FPhi - inertiaAngle - slopeAngle)
                    : 0;

                double c = theta / (fAngle * Util.Square(1.0 + Math.Sqrt(d2 / d1)));

                return c;

            }
            else
                return 0.0;
        }

        /// <summary>
        /// Water heights above the local base, back (y2) and front (y1), floored at 0, give FPwd =
        /// 0.5·γw·y2² and FPwr = −0.5·γw·y1². Example: γw 62.4, y2 4 gives FPwd 499.2.
        /// </summary>
        public virtual void CalcHydrostaticPressure()
        {
            double y1, y2;

            // Both pressures are 0 when the front and MSE-back water points are below 0.
            if (WallStructure.GeoPts.W_ElevFront.Y < 0 && WallStructure.GeoPts.W_ElevMSEBack.Y < 0)
            {
                FPwd = 0;
                FPwr = 0;
            }
            else if (GlobalVar.Gravity)
            {
                y2 = WallStructure.GeoPts.W_ElevBack.Y - (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt);
                y1 = WallStructure.GeoPts.W_ElevFront.Y - (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt);
                if (y2 < 0)
                {
                    y2 = 0;
                }
                if (y1 < 0)
                {
                    y1 = 0;
                }
                FPwd = 0.5 * GlobalVar.GammaWater * Util.Square(y2);
                FPwr = -0.5 * GlobalVar.GammaWater * Util.Square(y1);
            }
            else if (!FZoneInternal) // External condition
            {
                // A reinforced wall's external zone uses the MSE-back water point; the gravity and
                // internal cases use the back point.
                y2 = WallStructure.GeoPts.W_ElevMSEBack.Y - (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt);
                y1 = WallStructure.GeoPts.W_ElevFront.Y - (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt);
                if (y2 < 0)
                {
                    y2 = 0;
                }
                if (y1 < 0)
                {
                    y1 = 0;
                }
                FPwd = 0.5 * GlobalVar.GammaWater * Util.Square(y2);
                FPwr = -0.5 * GlobalVar.GammaWater * Util.Square(y1);
            }
            else
            {
                y2 = WallStructure.GeoPts.W_ElevBack.Y - (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt);
                y1 = WallStructure.GeoPts.W_ElevFront.Y - (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt);
                if (y2 < 0)
                {
                    y2 = 0;
                }
                if (y1 < 0)
                {
                    y1 = 0;
                }
                FPwd = 0.5 * GlobalVar.GammaWater * Util.Square(y2);
                FPwr = -0.5 * GlobalVar.GammaWater * Util.Square(y1);
            }
        }

        /// <summary>
        /// One row per trial angle in CalcMaxPa: the angle, the coefficients, each thrust component
        /// and the totals used to rank the trials.
        /// </summary>
        public struct Pressure
        {
            public double angle;
            public double lngth;
            public double upper;
            public double ka;
            public double kae;
            public double pa;
            public double paw1;
            public double paw2;
            public double paw3;
            public double pae;
            public double pas;
            public double pas2;
            public double pasUniform;
            public double pasd;    //dead load below from cob
            public double pasd2;
            public double pac;
            public double total;
            public double totalSeismic;
            public double Weight;
        }

        public struct seismicpress
        {
            public double kae;
            public double angle;
        }
    }
}
