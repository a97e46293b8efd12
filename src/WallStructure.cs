/*
 * Models a retaining wall's inputs (geometry, soils, rows, soil blocks, reinforcing, safety
 * factors and seismic data) and computes two derived values from them. Three constructors build
 * it: empty defaults, a deep copy whose earth-pressure classes depend on the design method, or a
 * load from saved items; Copy then overwrites an existing instance in place. SaveObjectData and
 * LoadObjectData use the same key names, so a change to one needs the matching change to the
 * other. GetMechanicalHt and GetBaseShear read Geometry, GeoPts, WallRows and the leveling pad,
 * and GetBaseShear also reads the global block vendor's stack method.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CydaZo
{
   public class WallStructure : EarthStructure
   {
     /// <summary>
     /// Set to 0 by the first two constructors and left at its default by the load constructor; no
     /// method here reads or changes it.
     /// </summary>
     public int SectionIdx;

     /// <summary>
     /// Allocates an object for every member, so this instance can be handed straight to Copy,
     /// whose in-place Copy calls need non-null targets; static safety-factor sets are built with
     /// false and seismic ones with true.
     /// </summary>
     public WallStructure()
     {
       this.SectionIdx = 0;
       this.InternalEP = new EarthPressure();
       this.ExternalEP = new EarthPressure();
       this.ExternalEP_lvlpad = new EarthPressure();
       this.SurchargeEP = new EarthPressure();
       this.Geometry = new Geometry();
       this.GeoPts = new GeometryPoints();
       this.InternalSoil = new Soils();
       this.ExternalSoil = new Soils();
       this.FoundationSoil = new Soils();
       this.SurchargeSoil = new Soils();
       this.LevelingPadSoil = new Soils();
       this.InFillSoil = new Soils();
       this.DrainZoneSoil = new Soils();
       this.ZeroSoil = new Soils();
       this.WallRows = new List<Row>();
       this.SoilBlocks = new List<SoilBlock>();
       this.SoilBlocksLvlpad = new List<SoilBlock>();
       this.HingeHeight = 0.0f;
       this.CenterOfMass = new PointD(0.0f, 0.0f);
       this.CenterOfMassBlocks = new PointD(0.0f, 0.0f);
       this.CenterOfMassSoil = new PointD(0.0f, 0.0f);
       this.CenterOfMassSoilWedge = new PointD(0.0f, 0.0f);
       this.OFoS = new FactorsOfSafety(false);
       this.IFoS = new FactorsOfSafety(false);
       this.seisOFoS = new FactorsOfSafety(true);
       this.seisIFoS = new FactorsOfSafety(true);
       this.Factors = new Factors();
       this.Seismic = new Seismic();
       this.Reinforcing = new List<Reinforcing>();
       this.WallRows = new List<Row>();
       this.ResultData = new Results();
       this.ResultData_LvlPd = new Results();
       this.TopDesignCheck = false;
     }//End Create

     /// <summary>
     /// Builds an independent copy: soils, rows, soil blocks and reinforcing are rebuilt through
     /// their copy constructors, while result data, centers of mass, hinge height and both outer
     /// safety-factor sets start fresh instead of being copied.
     /// </summary>
     public WallStructure(WallStructure wallStructure, TDesignMethod dm)
     {
       this.SectionIdx = 0;

       // A bitwise test on the design-method flags: if the AASHTO bit is set the AASHTO
       // earth-pressure classes are used, otherwise the base ones; each is built from the source
       // wall, not this one.
       if ((dm & TDesignMethod.gsAASHTO) > 0)
       {
         this.InternalEP = new EarthPressureAASHTO(wallStructure, GlobalVar.Gravity);
         this.ExternalEP = new EarthPressureAASHTO(wallStructure, true);
         this.ExternalEP_lvlpad = new EarthPressureAASHTO(wallStructure, true);
         this.SurchargeEP = new EarthPressureAASHTO(wallStructure, true);
       }
       else
       {
         this.InternalEP = new EarthPressure(wallStructure, GlobalVar.Gravity);
         this.ExternalEP = new EarthPressure(wallStructure, true);
         this.ExternalEP_lvlpad = new EarthPressure(wallStructure, true);
         this.SurchargeEP = new EarthPressure(wallStructure, true);
       }//End if

       this.Geometry = new Geometry(wallStructure.Geometry);
       this.GeoPts = new GeometryPoints();
       this.GeoPts.Copy(wallStructure.GeoPts);
       this.InternalSoil = new Soils(wallStructure.InternalSoil);
       this.ExternalSoil = new Soils(wallStructure.ExternalSoil);
       this.FoundationSoil = new Soils(wallStructure.FoundationSoil);
       this.SurchargeSoil = new Soils(wallStructure.SurchargeSoil);
       this.LevelingPadSoil = new Soils(wallStructure.LevelingPadSoil);
       this.InFillSoil = new Soils(wallStructure.InFillSoil);
       this.DrainZoneSoil = new Soils(wallStructure.DrainZoneSoil);
       // ZeroSoil is a new empty Soils here and is not copied from the source.
       this.ZeroSoil = new Soils();
       this.SelectFill = wallStructure.SelectFill;
       this.CrushStoneOverBlock = wallStructure.CrushStoneOverBlock;
       this.LevelingPad = wallStructure.LevelingPad;
       this.WallRows = new List<Row>();
       foreach (Row row in wallStructure.WallRows)
         this.WallRows.Add(new Row(row));
       this.SoilBlocks = new List<SoilBlock>();
       foreach (SoilBlock sblock in wallStructure.SoilBlocks)
         this.SoilBlocks.Add(new SoilBlock(sblock));

       // A null leveling-pad soil-block list on the source still gives this copy an empty list, so
       // later code can iterate it without a null check.
       if (wallStructure.SoilBlocksLvlpad != null)
       {
         this.SoilBlocksLvlpad = new List<SoilBlock>();
         foreach (SoilBlock sblock in wallStructure.SoilBlocksLvlpad)
           this.SoilBlocksLvlpad.Add(new SoilBlock(sblock));
       }
       else
         this.SoilBlocksLvlpad = new List<SoilBlock>();
       
       this.Reinforcing = new List<Reinforcing>();
       foreach (Reinforcing reinf in wallStructure.Reinforcing)
         this.Reinforcing.Add(new Reinforcing(reinf));
       this.HingeHeight = 0.0f;
       this.CenterOfMass = new PointD(0.0f, 0.0f);
       this.CenterOfMassBlocks = new PointD(0.0f, 0.0f);
       this.CenterOfMassSoil = new PointD(0.0f, 0.0f);
       this.CenterOfMassSoilWedge = new PointD(0.0f, 0.0f);
       this.OFoS = new FactorsOfSafety();
       this.IFoS = new FactorsOfSafety(wallStructure.IFoS);
       this.seisOFoS = new FactorsOfSafety();
       this.seisIFoS = new FactorsOfSafety(wallStructure.seisIFoS);
       this.Factors = new Factors(wallStructure.Factors);
       this.Seismic = new Seismic(wallStructure.Seismic);       
       this.ResultData = new Results();
       this.ResultData_LvlPd = new Results();
       this.TopDesignCheck = false;
       this.BlkVendor = wallStructure.BlkVendor;
       this.GrdVendor = wallStructure.GrdVendor;
     }//End Create wallstructure

     /// <summary>
     /// Overwrites this wall in place from source and does nothing when source is null; existing
     /// members are filled through their own Copy methods, so they must be non-null. OFoS,
     /// seisOFoS, SoilBlocks, Reinforcing, the earth-pressure objects and the result data are left
     /// unchanged.
     /// </summary>
     public virtual void Copy(WallStructure source)
     {
       if (source == null) return;
       this.Geometry.Copy(source.Geometry);
       this.GeoPts.Copy(source.GeoPts);
       InternalSoil.Copy(source.InternalSoil);
       ExternalSoil.Copy(source.ExternalSoil);
       FoundationSoil.Copy(source.FoundationSoil);
       SurchargeSoil.Copy(source.SurchargeSoil);
       LevelingPadSoil.Copy(source.LevelingPadSoil);
       this.LevelingPad = source.LevelingPad;
       InFillSoil.Copy(source.InFillSoil);
       DrainZoneSoil.Copy(source.DrainZoneSoil);
       this.SelectFill = source.SelectFill;
       this.CrushStoneOverBlock = source.CrushStoneOverBlock;
       // The four centers of mass are assigned from source directly rather than through a Copy
       // call.
       this.CenterOfMass = source.CenterOfMass;
       this.CenterOfMassBlocks = source.CenterOfMassBlocks;
       this.CenterOfMassSoil = source.CenterOfMassSoil;
       this.CenterOfMassSoilWedge = source.CenterOfMassSoilWedge;
       this.IFoS.Copy(source.IFoS);
       this.seisIFoS.Copy(source.seisIFoS);
       this.Factors.Copy(source.Factors);
       this.Seismic.Copy(source.Seismic);

     
       {
         // Rows are replaced by index and share the source's Row objects; rows past this list's
         // end are added, and any extra rows beyond the source count are kept (a partial wall
         // copied from the one above keeps its own bottom row).
         for (int iBlkIndex = 0; iBlkIndex < source.WallRows.Count; iBlkIndex++)
           if (iBlkIndex < this.WallRows.Count)
             this.WallRows[iBlkIndex] = source.WallRows[iBlkIndex];
           else
             this.WallRows.Add(source.WallRows[iBlkIndex]);
       }
       this.HingeHeight = source.HingeHeight;
       this.BlkVendor = source.BlkVendor;
       this.GrdVendor = source.GrdVendor;
     }//End Copy

      ~WallStructure() 
      {
      
      }

     /// <summary>
     /// Only LoadObjectData runs here, so members it does not read, such as GeoPts, the
     /// earth-pressure objects, SoilBlocksLvlpad and the result data, are not assigned by this
     /// constructor; a null items leaves every member unassigned.
     /// </summary>
     public WallStructure(cSaveItems items)
     {
       LoadObjectData(items);
     }//End create

    /// <summary>
    /// Rebuilds the wall from the keys written by SaveObjectData; a null items returns without
    /// changing anything.
    /// </summary>
    public virtual void LoadObjectData(cSaveItems items)
    {
      if (items == null) return;

      this.Geometry = new Geometry(items.GetObjectItems("Geom"));
      this.InternalSoil = new Soils(items.GetObjectItems("IntSoil"));
      this.ExternalSoil = new Soils(items.GetObjectItems("ExtSoil"));
      this.FoundationSoil = new Soils(items.GetObjectItems("FndSoil"));
      this.SurchargeSoil = new Soils(items.GetObjectItems("SurchargeSoil"));
      this.LevelingPadSoil = new Soils(items.GetObjectItems("LevelingPadSoil"));
      this.InFillSoil = new Soils(items.GetObjectItems("InFillSoil"));
      this.DrainZoneSoil = new Soils(items.GetObjectItems("DrainZoneSoil"));
      // The pad type is stored as an integer: 0 reads as gravel and any other value as concrete.
      if (items.GetValue("LevelingPad", 0) == 0)
        this.LevelingPad = LevelingPdTypes.lpGravel;
      else
        this.LevelingPad = LevelingPdTypes.lpConcrete;
      this.SelectFill = items.GetValue("SelectFill", false);
      this.CrushStoneOverBlock = items.GetValue("CrushStoneOverBlock", false);
      this.IFoS = new FactorsOfSafety(items.GetObjectItems("FactorsOfSafety"));
      // Unlike the other safety-factor sets, the seismic internal set is first constructed with
      // true and then filled through LoadObjectData.
      this.seisIFoS = new FactorsOfSafety(true);
      this.seisIFoS.LoadObjectData(items.GetObjectItems("SeisFactorsOfSafety"));
      this.OFoS = new FactorsOfSafety(items.GetObjectItems("OFoS"));
      this.seisOFoS = new FactorsOfSafety(items.GetObjectItems("seisOFoS"));
      this.Factors = new Factors(items.GetObjectItems("Factors"));
      this.Seismic = new Seismic(items.GetObjectItems("Seismic"));

      this.WallRows = new List<Row>();
      // Rows are stored as a count under WallBlocks plus one entry per row keyed WallBlocks_0,
      // WallBlocks_1 and so on; a count of 3 reads those three keys in order, so the list order
      // matches the saved order.
      for (int iRowIndex = 0; iRowIndex < items.GetValue("WallBlocks", 0); iRowIndex++)
      {
        string sKey = "WallBlocks_" + iRowIndex.ToString();
        this.WallRows.Add(new Row(items.GetObjectItems(sKey)));
      }//End for each row

      this.SoilBlocks = new List<SoilBlock>();
      for (int iSoilBlockIndex = 0; iSoilBlockIndex < items.GetValue("SoilBlocks", 0); iSoilBlockIndex++)
      {
        string sKey = "SoilBlocks_" + iSoilBlockIndex.ToString();
        SoilBlock sblock = new SoilBlock(items.GetObjectItems(sKey));
        this.SoilBlocks.Add(sblock);
      }//End for each SoilBlock

      this.Reinforcing = new List<Reinforcing>();
      for (int iReinforceIndex = 0; iReinforceIndex < items.GetValue("Reinforcing", 0); iReinforceIndex++)
      {
        string sKey = "Reinforcing_" + iReinforceIndex.ToString();
        Reinforcing reinf = new Reinforcing( items.GetObjectItems(sKey));
        this.Reinforcing.Add(reinf);
      }//End for each reinforcing
      // GrdVendor is read from the key GridVendor, the name SaveObjectData writes it under.
      this.BlkVendor = items.GetValue("BlkVendor", "");
      this.GrdVendor = items.GetValue("GridVendor", "");
    }//End load object item

    /// <summary>
    /// Writes the wall under the keys LoadObjectData reads; GeoPts, the earth-pressure objects,
    /// SoilBlocksLvlpad, the centers of mass, hinge height and result data are not written, so they
    /// do not survive a save and load.
    /// </summary>
    public virtual void SaveObjectData(cSaveItems items)
    {
      if (items == null) return;
      this.Geometry.SaveObjectData(items.AddObject("Geom"));
      InternalSoil.SaveObjectData(items.AddObject("IntSoil"));
      ExternalSoil.SaveObjectData(items.AddObject("ExtSoil"));
      FoundationSoil.SaveObjectData(items.AddObject("FndSoil"));
      SurchargeSoil.SaveObjectData(items.AddObject("SurchargeSoil"));
      LevelingPadSoil.SaveObjectData(items.AddObject("LevelingPadSoil"));
      InFillSoil.SaveObjectData(items.AddObject("InFillSoil"));
      DrainZoneSoil.SaveObjectData(items.AddObject("DrainZoneSoil"));
      // Concrete is written as 1 and every other pad type as 0, which LoadObjectData reads back as
      // gravel.
      if (this.LevelingPad == LevelingPdTypes.lpConcrete)
        items.AddValue("LevelingPad", 1);
      else
        items.AddValue("LevelingPad", 0);
      items.AddValue("SelectFill", this.SelectFill);
      items.AddValue("CrushStoneOverBlock", this.CrushStoneOverBlock);
      IFoS.SaveObjectData(items.AddObject("FactorsOfSafety"));
      seisIFoS.SaveObjectData(items.AddObject("SeisFactorsOfSafety"));
      OFoS.SaveObjectData(items.AddObject("OFoS"));
      seisOFoS.SaveObjectData(items.AddObject("seisOFoS"));
      Factors.SaveObjectData(items.AddObject("Factors"));
      Seismic.SaveObjectData(items.AddObject("Seismic"));

      //--------- Wall Rows -------------
      items.AddValue("WallBlocks", WallRows.Count);
      string sKey;
      for (int iRowIndex = 0; iRowIndex < WallRows.Count; iRowIndex++)
      {
        sKey = "WallBlocks_" + iRowIndex.ToString();
        this.WallRows[iRowIndex].SaveObjectData(items.AddObject(sKey));
      }//End saving row

      //--------- Soil Blocks -------------
      items.AddValue("SoilBlocks", this.SoilBlocks.Count);
      for (int iSBlkIndex = 0; iSBlkIndex < this.SoilBlocks.Count; iSBlkIndex++)
      {
        sKey = "SoilBlocks_" + iSBlkIndex.ToString();
        this.SoilBlocks[iSBlkIndex].SaveObjectData(items.AddObject(sKey));
      }//End saving Soil block

      //--------- Reinforcing -------------
      items.AddValue("Reinforcing", this.Reinforcing.Count);
      for (int iReinfIndex = 0; iReinfIndex < this.Reinforcing.Count; iReinfIndex++)
      {
        sKey = "Reinforcing_" + iReinfIndex.ToString();
        this.Reinforcing[iReinfIndex].SaveObjectData(items.AddObject(sKey));
      }//End saving reinforcing
      items.AddValue("BlkVendor", BlkVendor);
      items.AddValue("GridVendor", GrdVendor);
    }//End save object 

    /// <summary>
     /// Gets the mechanical height of either the design height, or the design height + extension of slope point.
     /// </summary>
     public virtual double GetMechanicalHt()
     {
       // Chooses one of three cases. An angle of exactly 0 gives DesignHt. A slope shorter than
       // half of DesignHt adds the rise over the horizontal run from SlopeToe.X to SlopeOff.X.
       // Otherwise, with DesignHt 4, a tangent of 0.5 and SlopeToe.X 1, the last formula gives 4 +
       // (0.5·0.5·4 − 1·0.5)/(1 − 0.5·0.5) = 4 + 0.5/0.75 ≈ 4.67. The angle is in radians, as
       // Math.Tan expects.
       if (this.Geometry.SlopeAngle == 0.0f)
         return this.Geometry.DesignHt;
       else if (this.Geometry.SlopeLength < 0.5f * this.Geometry.DesignHt)
         return this.Geometry.DesignHt + (GeoPts.SlopeOff.X - GeoPts.SlopeToe.X) * Math.Tan(this.Geometry.SlopeAngle);
       else
         return this.Geometry.DesignHt + ((Math.Tan(this.Geometry.SlopeAngle) * 0.5f * this.Geometry.DesignHt) - (GeoPts.SlopeToe.X * Math.Tan(this.Geometry.SlopeAngle))) / (1.0f - 0.5f * Math.Tan(this.Geometry.SlopeAngle));
     }//End get mechanical height

     #region Find Values

     /// <summary>
     /// Used to return an external based shear.  This allows the walls to be hand calculated using FHWAs method.
     /// </summary>
     public virtual double GetBaseShear(double normal)
     {
        // A normal load of exactly 0 shows a message box and returns -1, the same value a zero
        // friction result gives below, so callers must treat -1 as a failure rather than as a
        // shear.
        if (normal == 0.0f)
        {
           MessageBox.Show("No normal load calculated");
          return -1.0f;
        }

        //Sum of the resistance:
       //CASE I 1
       //Top layer friction
        //Slope to internal soil
       int iBaseRowIndex = this.WallRows.Count - 1;
       // The base row is the last entry in WallRows, so the list must not be empty.
       double dSlpFriction;
       // The base row's stone slope and intercept take precedence; with no slope, the result
       // depends on the pad type: a friction factor on the pad soil for gravel, a flat 0.6 for
       // concrete.
       if (this.WallRows[this.WallRows.Count - 1].StoneSlope > 0)
         dSlpFriction = normal * Math.Tan(this.WallRows[this.WallRows.Count - 1].StoneSlope) + this.WallRows[iBaseRowIndex].StoneIntercept_M;
       else if (this.LevelingPad == LevelingPdTypes.lpGravel)
       {
         // For a normal load of 100 on a gravel pad whose Phi has tangent 0.6, the SRW stack
         // method gives 100 × 0.7 × 0.6 = 42 and any other method 48; a concrete pad gives 60
         // whatever the soil. The stack method comes from the global block vendor, not from
         // BlkVendor.
         if (GlobalVar.BlockVendor.BlockType.StackMethod == TStackMethod.SRW)
           dSlpFriction = normal * 0.7 * Math.Tan(this.LevelingPadSoil.Phi);
         else
           dSlpFriction = normal * 0.8 * Math.Tan(this.LevelingPadSoil.Phi);
       }
       else
         dSlpFriction = normal * 0.6;
      
       // A zero result, for example a gravel pad whose Phi is 0, is reported by message box and
       // returns -1, as a zero normal load does.
       if (dSlpFriction == 0.0f)
       {
          MessageBox.Show("error in shear, check friction angles");
          return -1.0f;
        }
       return dSlpFriction;
     }//End get base shear
     #endregion

   }//End Class WallStructure
}//End namespace
