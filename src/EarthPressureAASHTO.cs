/*
 * Computes active earth pressure on a retaining wall for either the internal or the external zone,
 * as set by FZoneInternal. CalcKa gives a Coulomb-form coefficient, with the back angle and
 * backfill slope picked from global preferences and wall geometry. CalcEarthPressure is the entry
 * point: it fixes a failure plane, then routes to CalcMaxPa, CalcPaTrialWedge or the base CalcPa
 * depending on gravity mode, design height against total height, and trial-wedge preferences.
 * CalcMaxPa sweeps trial failure angles in one-degree steps and keeps the largest total thrust.
 * Results pass through inherited fields and GlobalVar statics, so the order of calls matters.
 */
using System;
using System.Linq;

namespace CydaZo
   {
   public class EarthPressureAASHTO : EarthPressure
      {
      public EarthPressureAASHTO InternalEP;
      public EarthPressureAASHTO ExternalEP;
      public EarthPressureAASHTO ExternalEP_lvlpad;
      public EarthPressureAASHTO SurchargeEP;
      /// <summary>
      /// True exactly when this object handles the internal zone; it is a read-only view of
      /// FZoneInternal.
      /// </summary>
      public bool AASHTOfPlane
         {
         get { return FZoneInternal; }
         }

      /// <summary>
      /// Reading this getter has a side effect: for the internal zone it also stores its answer in
      /// FaashtoFace. A 5° batter gives true and a 12° batter gives false; the external zone
      /// returns false and leaves FaashtoFace untouched.
      /// </summary>
      public bool AASHTOBatter
         {
         get
            {
            if (FZoneInternal)
               {
               if (WallStructure.Geometry.Batter < Util.Radians(10.0))
                  {
                  FaashtoFace = true;
                  return FaashtoFace;
                  }
               else
                  {
                  FaashtoFace = false;
                  return FaashtoFace;
                  }
               }
            return false;
            }
         }
      public EarthPressureAASHTO() { ; }

      /// <summary>
      /// Each constructor forwards its arguments to the matching base constructor and adds no setup
      /// of its own.
      /// </summary>
      public EarthPressureAASHTO(Section section, bool external)
         : base(section, external)
      { ; }

      public EarthPressureAASHTO(WallStructure wallStructure, bool external)
         : base(wallStructure, external)
      { ; }


      public EarthPressureAASHTO(Section section, WallStructure wallStructure, bool external)
         : base(section, wallStructure, external)
      {
      }


      #region CalcKa
      /// <summary>
      /// Calculates the coefficient of active earth pressure for AASHTO
      /// </summary>
      /// <returns>Returns the coeff. of active earth pressure</returns>
      public override double CalcKa()
         {
         double Ka = 0.0;
         double Num;
         double Den;
         // Alpha is the back-face angle from the horizontal: 90° plus the face angle, so a
         // vertical face gives π/2.
         double alpha = Util.PIDiv2 + FFaceAngle;
         double slope;

         // Outside gravity mode, the equivalent-slope preference treats a batter under 10° as a
         // vertical back, so a 6° batter gives alpha of exactly 90°. In gravity mode the default
         // above stands.
         if (!GlobalVar.Gravity)
            {
            if (GlobalVar.Preferences.UseEquivalentSlope)
               {
               if (WallStructure.Geometry.Batter < Util.Radians(10.0))
                  alpha = Util.PIDiv2;
               else
                  alpha = Util.PIDiv2 + FFaceAngle;
               }
            else
               {
               alpha = Util.PIDiv2 + FFaceAngle;
               }
            }
         // Gravity walls use the real slope. With the equivalent-slope preference, the internal
         // zone is taken as level, and a reinforced wall picks the real or the equivalent slope by
         // how far away the crest lies.
         if (GlobalVar.Gravity)
            slope = WallStructure.Geometry.SlopeAngle;
         else
            if (FZoneInternal && GlobalVar.Preferences.UseEquivalentSlope)
               {
               slope = 0.0;
               }
            else
               if ((WallStructure.Reinforcing.Count > 0) && GlobalVar.Preferences.UseEquivalentSlope)
                  {
                  // The threshold is twice the wall height plus one block depth. Ht 6 and block
                  // depth 0.5 give 12.5, so a crest offset of 15 uses the real slope and an offset
                  // of 10 uses the equivalent slope.
                  double w = 2.0 * WallStructure.Geometry.Ht + Routines.Routines.GetBlockDepth();
                  if (WallStructure.GeoPts.SlopeOff.X > w)
                     slope = WallStructure.Geometry.SlopeAngle;
                  else
                     slope = WallStructure.Geometry.AASHTOEquivalentSlopeAngle;
                  }
               else
                  slope = WallStructure.Geometry.SlopeAngle;

         // Ka = sin²(α+φ) / [sin²α·sin(α−δ)·(1 + √(sin(φ+δ)·sin(φ−β) / (sin(α−δ)·sin(α+β))))²].
         // With α 90°, φ 30°, δ 0 and β 0, the numerator is 0.75 and the denominator is 1.5² =
         // 2.25, so Ka ≈ 0.333.
         Num = Util.Square(Math.Sin(alpha + FPhi));
         Den = Util.Square(Math.Sin(alpha)) * Math.Sin(alpha - FDelta);
         // The root argument is non-negative only while FPhi is at least the chosen slope angle.
         Den = Den * Util.Square(1 + Math.Sqrt((Math.Sin(FPhi + FDelta) * Math.Sin(FPhi - slope)) / (Math.Sin(alpha - FDelta) * Math.Sin(alpha + slope))));

         try
            {
            Ka = Num / Den;
            }
         catch
            {
            }
         // A zero or negative result is replaced by a floor of 0.001.
         if (Ka <= 0.0)
            {
            Ka = 0.001f;
            }

         return Ka;
         }
      #endregion

      #region CalcEarthPressure
      /// <summary>
      /// Fixes the failure angle for the zone, then chooses how the thrust is computed.
      /// </summary>
      public override void CalcEarthPressure(double localHt)
         {
         EarthPressure ep = null;

         // ep is the external pressure object from Routines; its WallStructure is filled in only
         // when it is empty, so an existing link is kept.
         ep = Routines.Routines.GetEarthPressureExternal(WallStructure);
         if (ep.WallStructure == null)
            ep.WallStructure = WallStructure;

         // This is the vertical rise from the top of grade to the slope crest, and only the
         // external branch uses it, for crestAngle.
         double slopeRise = WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.GradeTop.Y;
         if (FZoneInternal)
            {
            // With seismic on, FKa_seis is computed first and the internal plane comes from
            // CalcFailurePlane. Otherwise the plane is the Rankine angle π/4 + φ/2, so φ = 30°
            // gives 60°. The plane is written to WallStructure.InternalEP.
            if (WallStructure.Seismic.SeismicOn)
               {
               FKa_seis = CalcKae();
               WallStructure.InternalEP.FRho = WallStructure.InternalEP.CalcFailurePlane(WallStructure, WallStructure.Geometry, true);
               }
            else
               WallStructure.InternalEP.FRho = Math.PI / 4.0 + WallStructure.InternalSoil.Phi / 2;

            // With FullDepthTMax and a trial wedge, the sweep runs only once DesignHt has reached
            // Ht, and CalcPaTrialWedge follows it in either case.
            if (GlobalVar.Preferences.FullDepthTMax)
               {
               if (DoTrialWedge(FZoneInternal))
                  {
                  if (Routines.Routines.GTE(WallStructure.Geometry.DesignHt, WallStructure.Geometry.Ht))
                     {
                     CalcMaxPa(Section, WallStructure);
                     }

                  CalcPaTrialWedge(WallStructure);
                  }
               else
                  CalcPa(WallStructure);
               }
            else
               {
               // Without FullDepthTMax, a trial wedge means only the sweep; otherwise the base
               // CalcPa runs.
               if (DoTrialWedge(FZoneInternal))
                  {
                  CalcMaxPa(Section, WallStructure);
                  }
               else
                  CalcPa(WallStructure);
               }

            // Stores where the internal failure plane meets the ground.
            if (this.FZoneInternal)
               WallStructure.GeoPts.FPLinesInt = FindSlopeIntercept(WallStructure, WallStructure.InternalEP.FRho, true);
            else
               {
               WallStructure.GeoPts.FPLinesExt = FindSlopeIntercept(WallStructure, WallStructure.ExternalEP.FRho, false);
               }
            }
         else
            {
            // ep's plane is first set with the false flag; the branches below that fall back to
            // CalcPa overwrite it with the true-flag plane.
            ep.FRho = ep.CalcFailurePlane(WallStructure, WallStructure.Geometry, false);
            // Angle from the heel to the crest of the slope. FCase below compares it with FRho: a
            // plane steeper than this exits beyond the slope crest (Broken), otherwise on the
            // slope (Sloping).
            double crestAngle = Util.PIDiv2 + -Math.Atan((FLocalHeight * Math.Tan(FFaceAngle) + WallStructure.Geometry.SlopeLength) / (FLocalHeight + slopeRise));

            if (!GlobalVar.Gravity)
               {
               if (Routines.Routines.GTE(WallStructure.Geometry.DesignHt, WallStructure.Geometry.Ht))
                  {
                  if (DoTrialWedge(FZoneInternal))
                     {
                     CalcMaxPa(Section, WallStructure);
                     }
                  else
                     {
                     CalcPa(WallStructure);
                     // Replaces the plane set above with the one from the true flag.
                     ep.FRho = ep.CalcFailurePlane(WallStructure, WallStructure.Geometry, true);
                     }

                  // Within this method, seismic thrust is added only on this non-gravity,
                  // full-height path.
                  if (WallStructure.Seismic.SeismicOn)
                     {
                     CalcSeismicPa();
                     }
                  }
               else // If Design Height is < than Total Height
                  {
                  // Below full height, the sweep also needs the TrialWedge preference.
                  if (DoTrialWedge(FZoneInternal) && GlobalVar.Preferences.TrialWedge)
                     {
                     CalcMaxPa(Section, WallStructure);
                     }
                  else
                     {
                     CalcPa(WallStructure);
                     ep.FRho = ep.CalcFailurePlane(WallStructure, WallStructure.Geometry, true);
                     }
                  }
               }
            else
               if (DoTrialWedge(FZoneInternal))
               {
               // Gravity walls use either the sweep or CalcPa plus the true-flag plane, whatever
               // the height.
               CalcMaxPa(Section, WallStructure);
               }
            else
               {
               CalcPa(WallStructure);
               ep.FRho = ep.CalcFailurePlane(WallStructure, WallStructure.Geometry, true);
               }

            // Any non-zero slope gets Broken when crestAngle exceeds this object's FRho, and
            // Sloping otherwise. For example, H 3, no face tilt, slope length 4 and rise 1 give
            // crestAngle = 90° − atan(4/4) = 45°, so FRho 40° is Broken and FRho 50° is Sloping.
            if (!Routines.Routines.EQ(FSlopeAngle, 0.0))
               {
               FCase = crestAngle > FRho ? "Broken" : "Sloping";
               }
            else
               {
               FCase = "Horizontal";
               }
            }
         }
      #endregion

      // Calculate the back wall height from the back of the wall to the grade
      public override double GetBackHeight(WallStructure wallStructure)
         {
         // The height returned is computed below, not taken from this base call.
         base.GetBackHeight(wallStructure);
         double backWallHeight;         //From bottom of wall to slopeoff

         if (!FZoneInternal)
            {
            if (Section.VertInterface)
               {
               // There are three cases about the reference X. Level fill, or a slope toe behind
               // it, gives DesignHt. A crest at or before it adds the full rise. Otherwise only
               // the rise over the run from the toe is added.
               if (wallStructure.Geometry.SlopeAngle == 0 || wallStructure.GeoPts.SlopeToe.X > wallStructure.GeoPts.BottomBack.X)
                  {
                  backWallHeight = wallStructure.Geometry.DesignHt;
                  }
               else if (wallStructure.GeoPts.SlopeOff.X <= wallStructure.GeoPts.BottomBack.X)
                  {
                  backWallHeight = wallStructure.Geometry.DesignHt + wallStructure.GeoPts.SlopeOff.Y - wallStructure.GeoPts.SlopeToe.Y;
                  }
               else
                  {
                  // Worked case: BottomBack.X 2, DesignHt 4, no batter, SlopeToe.X 1 and
                  // tan(slope) 0.5 give an offset of (2 − 1)·0.5 = 0.5 and a height of 4.5.
                  double backSlopeOffset = ((wallStructure.GeoPts.BottomBack.X + wallStructure.Geometry.DesignHt * Math.Tan(wallStructure.Geometry.Batter) - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle));
                  backWallHeight = wallStructure.Geometry.DesignHt + backSlopeOffset;
                  }
               }
            else // If it does not have a vertical interface (R Walls)
               {
               // Reinforced walls measure from the reinforcement end and use DesignHtExt for the
               // batter shift, a value that CalcMaxPa overwrites with the back height.
               if (wallStructure.Reinforcing.Count > 0)
                  {
                  double backSlopeOffset = ((wallStructure.GeoPts.CalcReinEndBottom.X + wallStructure.Geometry.DesignHtExt * Math.Tan(wallStructure.Geometry.Batter) - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle));
                  backWallHeight = wallStructure.Geometry.DesignHt + backSlopeOffset;
                  }
               else
                  {
                  backWallHeight = wallStructure.Geometry.DesignHt;
                  }
               }
            }
         else
            {
            // Same three cases as the vertical-interface branch, measured from the reinforcement
            // end.
            if (wallStructure.Geometry.SlopeAngle == 0 || wallStructure.GeoPts.SlopeToe.X > wallStructure.GeoPts.CalcReinEndBottom.X)
               {
               backWallHeight = wallStructure.Geometry.DesignHt;
               }
            else if (wallStructure.GeoPts.SlopeOff.X <= wallStructure.GeoPts.CalcReinEndBottom.X)
               {
               backWallHeight = wallStructure.Geometry.DesignHt + wallStructure.GeoPts.SlopeOff.Y - wallStructure.GeoPts.SlopeToe.Y;
               }
            else
               {
               double backSlopeOffset = ((wallStructure.GeoPts.CalcReinEndBottom.X + wallStructure.Geometry.DesignHt * Math.Tan(wallStructure.Geometry.Batter) - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle));
               backWallHeight = wallStructure.Geometry.DesignHt + backSlopeOffset;
               }
            }
         return backWallHeight;
         }

      #region CalcPaTrialWedge
      /// <summary>
      /// Only the internal zone gets thrust values here, built from the internal plane and the Ka
      /// kept in GlobalVar, plus a second set for reinforcement that uses FKa_rein.
      /// </summary>
      public override void CalcPaTrialWedge(WallStructure wallStructure)
         {

         double local_Ru_Ratio = 1.0;
         double PSlopeOffset = 0.0;
         wallStructure.InternalEP.InternalDepth = wallStructure.Geometry.DesignHt;

         // With water, the Ru ratio uses the soil area under the plane, with internal soil weights
         // for the internal zone and external weights otherwise.
         if (wallStructure.Geometry.Water)
         {
            if (FZoneInternal)
            {
               local_Ru_Ratio = Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), wallStructure.InternalEP.FRho, wallStructure.InternalSoil.Gamma, wallStructure.InternalSoil.GammaSat, Section.VertInterface);
            }
            else if (GlobalVar.Gravity)
            {
               local_Ru_Ratio = Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), FRho, wallStructure.ExternalSoil.Gamma, wallStructure.ExternalSoil.GammaSat, Section.VertInterface);
            }
            else
            {
               local_Ru_Ratio = Routines.Routines.CalcRuRatio(wallStructure, CalcSoilArea(), FRho, wallStructure.ExternalSoil.Gamma, wallStructure.ExternalSoil.GammaSat, Section.VertInterface);
            }
         }

         if (FZoneInternal)
         {
            // At full design height, the plane, its ground intercept X and the internal FKa are
            // published to GlobalVar for the formulas below.
            if (Routines.Routines.GTE(wallStructure.Geometry.DesignHt, wallStructure.Geometry.Ht))  // wall is at design height
            {
               GlobalVar.global_rho = wallStructure.InternalEP.FRho;

               PSlopeOffset = FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X;
               GlobalVar.global_lf_p = FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X;

               GlobalVar.global_local_Ka = wallStructure.InternalEP.FKa;

            }
            else
            {
               // Below full height, only global_rho and PSlopeOffset are refreshed; global_lf_p
               // and global_local_Ka keep whatever was last stored in them.
               GlobalVar.global_rho = wallStructure.InternalEP.FRho;
               PSlopeOffset = FindSlopeIntercept(wallStructure, wallStructure.InternalEP.FRho, true).X;
            }

            // Soil thrust is 0.5·γ·H²·Ka, so γ 18, H 5 and Ka 0.333 give about 75; the cohesion
            // term c·√Ka·H is kept separate.
            FPa = 0.5 * FGamma * Math.Pow(FLocalHeight, 2.0) * GlobalVar.global_local_Ka;
            FPaC = FCoh * Math.Sqrt(GlobalVar.global_local_Ka) * FLocalHeight;

            // Uniform surcharge counts only when both live loads are zero, so q 10, Ka 0.333 and H
            // 5 give about 16.7. If UniformLoad is not positive, FPaSUniform keeps its previous
            // value.
            if (wallStructure.Geometry.UniformLoad > 0.0)
            {
               if (wallStructure.Geometry.LiveLoad == 0 && wallStructure.Geometry.LiveLoad2 == 0)
               {
                  FPaSUniform = wallStructure.Geometry.UniformLoad * GlobalVar.global_local_Ka * FLocalHeight;
               }
               else
               {
                  FPaSUniform = 0.0;
               }
            }

            // Live and dead loads are computed once with the global intercept and Ka. The *_rein
            // copies reuse those values under FullDepthTMax, and otherwise are recomputed with
            // PSlopeOffset and the internal FKa.
            FPqLL = GetLiveLoad(wallStructure, GlobalVar.global_lf_p, GlobalVar.global_local_Ka);

            if (GlobalVar.Preferences.FullDepthTMax)
               FPqLL_rein = FPqLL;
            else
               FPqLL_rein = GetLiveLoad(wallStructure, PSlopeOffset, wallStructure.InternalEP.FKa);

            FPqLL2 = GetLiveLoad2(wallStructure, GlobalVar.global_lf_p, GlobalVar.global_local_Ka);

            if (GlobalVar.Preferences.FullDepthTMax)
               FPqLL2_rein = FPqLL2;
            else
               FPqLL2_rein = GetLiveLoad2(wallStructure, PSlopeOffset, wallStructure.InternalEP.FKa);


            FPqDL = GetDeadLoad(wallStructure, GlobalVar.global_local_Ka, GlobalVar.global_rho, true);
            if (GlobalVar.Preferences.FullDepthTMax)
               FPqDL_rein = FPqDL;
            else
               FPqDL_rein = GetDeadLoad(wallStructure, wallStructure.InternalEP.FKa, GlobalVar.global_rho, false);

            FPqDL2 = GetDead2Load(wallStructure, GlobalVar.global_local_Ka, GlobalVar.global_rho, true);
            if (GlobalVar.Preferences.FullDepthTMax)
               FPqDL2_rein = FPqDL2;
            else
               FPqDL2_rein = GetDead2Load(wallStructure, wallStructure.InternalEP.FKa, GlobalVar.global_rho, false);
            #region Reinforced

            // Calculations for Pa - Reinforced.
            FPa_rein = 0.5 * FGamma * Math.Pow(FLocalHeight, 2.0) * FKa_rein;
            // Same formulas and uniform-load rule as above, with FKa_rein in place of the global
            // Ka.
            FPaC_rein = FCoh * Math.Sqrt(FKa_rein) * FLocalHeight;

            if (wallStructure.Geometry.UniformLoad > 0.0)
            {
               if (wallStructure.Geometry.LiveLoad == 0 && wallStructure.Geometry.LiveLoad2 == 0)
               {
                  FPaSUniform_rein = wallStructure.Geometry.UniformLoad * FKa_rein * FLocalHeight;
               }
               else
               {
                  FPaSUniform_rein = 0.0;
               }
            }
            #endregion
         }

      }
      #endregion

      #region CalcMaxPa
      /// <summary>
      /// Logs a print record, then builds a TrialWedge at each whole-degree angle from near the
      /// back face down to φ. It reads this object's FKa, FPa and load fields right after each
      /// wedge is built, and keeps the wedge with the largest total thrust.
      /// </summary>
      public override void CalcMaxPa(Section section, WallStructure wallStructure)
         {
         // Use the following variables to calculate the failure angle  
         this.Section = section;
         // These are set first because GetBackHeight, TrialWedge and Boussinesq read them from
         // this object.
         this.WallStructure = wallStructure;


         double backHeight;

         // Each branch appends one record to the matching GlobalVar list when that list exists;
         // the loops only decide the coordinates.
         if (!FZoneInternal)
            {
            bool copyTW = false;
            if (wallStructure.Seismic.SeismicOn && GlobalVar.TrialWedgeExternalSeismic != null)
               {
               foreach (GlobalVar.TrialWedgePrintSeismic tw in GlobalVar.TrialWedgeExternalSeismic)
                  {
                  // The match and no-match paths append the same seismic record.
                  if (Routines.Routines.EQ(tw.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                     {
                     // Breaking right after Add stops the foreach from resuming over the
                     // collection it just changed.
                     GlobalVar.TrialWedgeExternalSeismic.Add(new GlobalVar.TrialWedgePrintSeismic("Seismic: ",
                        "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                     copyTW = true;
                     break;
                     }
                  }
               if (!copyTW)
                  {
                  GlobalVar.TrialWedgeExternalSeismic.Add(new GlobalVar.TrialWedgePrintSeismic("Seismic: ",
                     "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                  }
               }
            else if (GlobalVar.TrialWedgeExternal != null)
               {
               foreach (GlobalVar.TrialWedgePrint tw in GlobalVar.TrialWedgeExternal)
                  {
                  // Gravity walls with CheckTopOfWall and a matching entry record DesignHt as the
                  // Y value; the other gravity cases use Ht − BottomBack.Y.
                  if (GlobalVar.Gravity)
                     {
                     if (GlobalVar.CheckTopOfWall)
                        {
                        if (Routines.Routines.EQ(tw.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                           {
                           GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint("Static: ",
                              "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.DesignHt));
                           copyTW = true;
                           break;
                           }
                        }
                     else
                        {
                        if (Routines.Routines.EQ(tw.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                           {
                           GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint("Static: ",
                              "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                           copyTW = true;
                           break;
                           }

                        }
                     }
                  else
                     {
                     // Non-gravity walls append on the first element, at the reinforcement end;
                     // for an empty list the branch below adds the same record.
                     GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint("Static: ",
                        "External ", wallStructure.GeoPts.CalcReinEndBottom.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                     copyTW = true;
                     break;
                     }

                  }
               if (!copyTW)
                  {
                  if (GlobalVar.Gravity)
                     {
                     GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint("Static: ",
                        "External ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                     }
                  else
                     GlobalVar.TrialWedgeExternal.Add(new GlobalVar.TrialWedgePrint("Static: ",
                        "External ", wallStructure.GeoPts.CalcReinEndBottom.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                  }
               }
            }
         else
            {
            // -----------------------------------------  Copy Trial Wedge for Viper File -------------------------------------------//
            try
               {
               bool copyTW = false;
               if (wallStructure.Seismic.SeismicOn && GlobalVar.TrialWedgeInternalSeismic != null)
                  {
                  foreach (GlobalVar.TrialWedgePrintSeismic tw in GlobalVar.TrialWedgeInternalSeismic)
                     {
                     if (Routines.Routines.EQ(tw.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                        {
                        GlobalVar.TrialWedgeInternalSeismic.Add(new GlobalVar.TrialWedgePrintSeismic("Seismic: ",
                           "Internal ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                        copyTW = true;
                        break;
                        }
                     }
                  if (!copyTW)
                     {
                     GlobalVar.TrialWedgeInternalSeismic.Add(new GlobalVar.TrialWedgePrintSeismic("Seismic: ",
                        "Internal ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                     }
                  }
               else if (GlobalVar.TrialWedgeInternal != null)
                  {
                  foreach (GlobalVar.TrialWedgePrint tw in GlobalVar.TrialWedgeInternal)
                     {
                     if (Routines.Routines.EQ(tw.YDistance, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y))
                        {
                        GlobalVar.TrialWedgeInternal.Add(new GlobalVar.TrialWedgePrint("Static: ",
                           "Internal ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                        copyTW = true;
                        break;
                        }
                     }
                  if (!copyTW)
                     {
                     GlobalVar.TrialWedgeInternal.Add(new GlobalVar.TrialWedgePrint("Static: ",
                        "Internal ", wallStructure.GeoPts.BottomBack.X, wallStructure.Geometry.Ht - wallStructure.GeoPts.BottomBack.Y));
                     }
                  }
               }
            catch (System.Exception err)
               {
               // On failure, the writer is closed and cleared, Trial Wedge.txt under DefaultPath
               // is deleted, the error is shown, and the exception is rethrown.
               GlobalVar.sw.Close();
               GlobalVar.sw = null;
               if (System.IO.File.Exists(GlobalVar.DefaultPath + "\\Trial Wedge.txt"))
                  {
                  System.IO.File.Delete(GlobalVar.DefaultPath + "\\Trial Wedge.txt");
                  }
               System.Windows.Forms.MessageBox.Show("Error " + err.Message);
               throw;
               }
            }

         // Components are reset before the sweep, and FPa starts at the same 0.001 floor that
         // CalcKa uses.
         FPa = 0.001f;
         FPqLL = 0.0;
         FPqLL2 = 0.0;
         FPqDL = 0.0;

         double alpha;
         // Non-gravity AASHTO and LRFD designs use a vertical back, other non-gravity designs take
         // Geometry.Alpha, and gravity walls use 90° plus the face angle, subject to
         // checkConditions.
         if (!GlobalVar.Gravity)
            {
            if (Section.DesignType == TDesign.AASHTO || Section.DesignType == TDesign.LRFD)
               {
               alpha = Util.PIDiv2;
               }
            else
               {
               alpha = wallStructure.Geometry.Alpha;
               }
            }
         else
            {
            alpha = Util.PIDiv2 + FFaceAngle;
            if (checkConditions(alpha, this.FDelta))
               {
               throw new Exception("Wall face angle cannot exceed the delta angle" + Environment.NewLine +
                  "Increase than angle or Reduce the friction angle of the soil.");
               }
            }

         double dTheta = Util.Radians(1.0);
         // Vertical back: start at 89°. Rounded to a whole degree below. With phi 30°, the
         // sweep covers 89°…31°, which is 59 wedges against the 200 slots in px.
         double theta = Math.PI - alpha - Util.Radians(1.0);  // Failure angle is measured towards the fill

         // The chosen back height is also written to DesignHtExt, which the reinforced branch of
         // GetBackHeight reads.
         if (GlobalVar.Gravity)
            {
            if (section.VertInterface)
               backHeight = GetBackHeight(wallStructure);
            else
               backHeight = wallStructure.Geometry.DesignHt;
            }
         else
            {
            backHeight = Routines.Routines.GetBackHeight(wallStructure, Section.VertInterface);
            }

         wallStructure.Geometry.DesignHtExt = backHeight;

         int i = 0;
         // Holds one entry per built wedge, indexed by i.
         Pressure[] px = new Pressure[200];
         TrialWedge wdg = null;

         // Math.Round rounds half to even, so a start of 86.5° becomes 86° and every later angle
         // is a whole degree.
         double startDegrees = Math.Round(Util.Degrees(theta), 0);
         theta = Util.Radians(startDegrees);

         // The flattest wedge tried is the last whole degree above φ; the result of
         // FindSlopeIntercept is not kept here.
         while (theta > FPhi)
            {
            FindSlopeIntercept(wallStructure, theta, FZoneInternal);

            if (FZoneInternal)
               {
               // Internal wedges and gravity external wedges start at the wall's bottom back, and
               // non-gravity external wedges start at the reinforcement end.
               wdg = new TrialWedge(this, Section, wallStructure.GeoPts.BottomBack, theta, i, false, GlobalVar.Gravity);
               }
            else if (GlobalVar.Gravity)
               {
               wdg = new TrialWedge(this, Section, wallStructure.GeoPts.BottomBack, theta, i, true, GlobalVar.Gravity);
               }
            else // so it must be on the external zone
               {
               wdg = new TrialWedge(this, Section, wallStructure.GeoPts.CalcReinEndBottom, theta, i, true, GlobalVar.Gravity);
               }

            if (wdg == null)
               {
               theta -= dTheta;
               }
            else
               {
               Wedge.Add(wdg);

               // Save trial wedge numbers in array
               px[i].lngth = 0.0;
               px[i].upper = theta;
               px[i].ka = FKa;
               px[i].kae = FKae;
               px[i].pa = FPa;
               px[i].pae = FPae;

               px[i].pas = FPqLL;
               px[i].pas2 = FPqLL2;
               px[i].pasUniform = FPaSUniform;
               px[i].pasd = FPqDL;
               px[i].pasd2 = FPqDL2;
               px[i].pac = FPaC;
               // A negative cohesion term is stored as 0.
               if (FPaC < 0.0)
                  {
                  px[i].pac = 0.0;
                  }


               // The ranking total leaves out cohesion and is clamped at 0, so pa 70, live load 10
               // and dead load 5 give 85.
               px[i].total = FPa + FPqLL + FPqLL2 + FPaSUniform + FPqDL + FPqDL2;

               if (px[i].total < 0.0)
                  px[i].total = 0.0;

               if (wallStructure.Seismic.SeismicOn)
                  {
                  px[i].totalSeismic = FPae + FPqLL + FPqLL2 + FPaSUniform + FPqDL + FPqDL2;
                  if (px[i].totalSeismic < 0.0)
                     px[i].totalSeismic = 0.0;
                  }

               // Angles at or below 0.001 rad are stored as exactly 0.
               if (theta > 0.001)  // store 0 if zero is on the ground surface  //
                  {
                  px[i].angle = theta;
                  }
               else
                  {
                  px[i].angle = 0.0;
                  }

               theta -= dTheta;
               i = i + 1;
               }
            }

         int lastIndex = i - 1;
         double maxTotal;

         maxTotal = 0.0;
         // If no wedge was built, FRho stays at the angle where the sweep stopped and FPa stays at
         // 0.001.
         FRho = theta;

         i = 0;

         while (i <= lastIndex)
            {
            // Totals are never negative and the test is >=, so the first entry always qualifies
            // and a tie goes to the later, flatter wedge; totals 80, 85, 85 pick the third.
            if (px[i].total >= maxTotal)
               {
               maxTotal = px[i].total;
               FPa = px[i].pa;

                DepthExternal = FLocalHeight;

                // A new Boussinesq object is built at each new maximum, and a live load flagged
                // for Boussinesq runs its calculation instead of copying the px value.
                Boussinesq bs = new Boussinesq(this, Section, FZoneInternal, GlobalVar.Gravity);

                if (!wallStructure.Geometry.LiveLoadBoussinesq)
                {
                    FPqLL = px[i].pas;
                }
                else if (wallStructure.Geometry.LiveLoadBoussinesq)
                    bs.CalcBoussinesqLL1();

                if (!wallStructure.Geometry.LiveLoad2Boussinesq)
                {
                    FPqLL2 = px[i].pas2;
                }
                else if (wallStructure.Geometry.LiveLoad2Boussinesq)
                    bs.CalcBoussinesqLL2();

                FPaSUniform = px[i].pasUniform;
                FPqDL = px[i].pasd;
                FPqDL2 = px[i].pasd2;
                FPaC = px[i].pac;

                FRho = px[i].angle;
                if (wallStructure.Seismic.SeismicOn)
                  {
                  FRho_S = FRho;
                  }
               FKa = px[i].ka;

                FPaT = px[i].total;
                if (wallStructure.Seismic.SeismicOn)
                  {
                  FKae = px[i].kae;
                  FPae = px[i].pae;
                  FPaTSeismic = px[i].totalSeismic;
                  }
               }
            i = i + 1;
            }

         // With water above zero at the back, hydrostatic pressure is computed before
         // GetWaterValues, and again after the zone setter below.
         if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y > 0f)
            {
            CalcHydrostaticPressure();
            }

         if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y > 0f)
            {
            GetWaterValues(wallStructure, FKa, FPa);

            // With water, FPaw1 to FPaw3 take the place of FPa, FPwd and FPwr are added, and
            // cohesion is subtracted.
            FPaT = FPaw1 + FPaw2 + FPaw3 + FPqLL + FPqLL2 + FPqDL + FPqDL2 + FPaSUniform - FPaC + FPwd + FPwr;
            }
         else
            {
            // Unlike the ranking total, this one subtracts cohesion, so FPa 70, loads 15 and FPaC
            // 5 give 80; a negative result becomes 0.
            FPaT = FPa + FPqLL + FPqLL2 + FPqDL + FPqDL2 + FPaSUniform - FPaC;
            }

         if (FPaT < 0.0)
            {
            FPaT = 0.0;
            }

         if (!FZoneInternal)
            {
            SetPaExternal(FPa);
            }
         else
            {
            SetPaInternal(FPa);
            }

         #region Water
         if (wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y > 0f)
            {
            CalcHydrostaticPressure();
            }

         #endregion
         // Marks that the Ka and thrusts on this object came from the sweep.
         FKaTrialWedge = true;
         }
      #endregion
      }
   }
